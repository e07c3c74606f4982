namespace PCRPrepare
{
    /// <summary>
    /// PLC D addresses of the B zone liquid-handling parameters that BZoneFunctionProcessor reads with ReadParam
    /// (two words each). Where a register already has a name elsewhere its address is reused:
    /// FunctionBase.BZoneSystemParam (XC_WORKING_SPEED, MINIMUM_MEASURE_VOL, ESTIMATE_OVER_CALCULATE),
    /// DeviceChannel.D_Address.MixVolume2x/4x/10x and DeviceChannel.BzoneMechanicalCalibration_D_Address.
    /// The others take the free words 4850-4868 that follow BZoneSystemParam in the same block.
    /// </summary>
    public enum EHierarchy0Register
    {
        SCAxisPositioningMove = (int)FunctionBase.BZoneSystemParam.XC_WORKING_SPEED,
        MminimumMeasureVol = (int)FunctionBase.BZoneSystemParam.MINIMUM_MEASURE_VOL,
        YSpreadEstimate = (int)FunctionBase.BZoneSystemParam.ESTIMATE_OVER_CALCULATE,
        YMaxPositioning = 4850,
        BYAxisPositioningMove = 4852,
        ProbePositioningMove = 4854,
        BYAxisStandbyPositioning = 4856,
        VAxisMixIngSpeed = 4858,
        ExpansionTravelDistance = 4860,
        PostExpansionTravelDistance = 4862,
        PostExpansionDiluteTravelDistance = 4864,
        BExpandVolume = 4866,
        FluBExpandVolume = 4868,
        DiluteMixNum2x = (int)MODBUSTest.DeviceChannel.D_Address.MixVolume2x,
        DiluteMixNum4x = (int)MODBUSTest.DeviceChannel.D_Address.MixVolume4x,
        DiluteMixNum10x = (int)MODBUSTest.DeviceChannel.D_Address.MixVolume10x,
        X1Value = (int)MODBUSTest.DeviceChannel.BzoneMechanicalCalibration_D_Address.CALIBRATE_X1,
        C1Value = (int)MODBUSTest.DeviceChannel.BzoneMechanicalCalibration_D_Address.CALIBRATE_C1,
        Y1Value = (int)MODBUSTest.DeviceChannel.BzoneMechanicalCalibration_D_Address.CALIBRATE_Y1,
        X2Value = (int)MODBUSTest.DeviceChannel.BzoneMechanicalCalibration_D_Address.CALIBRATE_X2,
        C2Value = (int)MODBUSTest.DeviceChannel.BzoneMechanicalCalibration_D_Address.CALIBRATE_C2,
        Y2Value = (int)MODBUSTest.DeviceChannel.BzoneMechanicalCalibration_D_Address.CALIBRATE_Y2,
        X3Value = (int)MODBUSTest.DeviceChannel.BzoneMechanicalCalibration_D_Address.CALIBRATE_X3,
        C3Value = (int)MODBUSTest.DeviceChannel.BzoneMechanicalCalibration_D_Address.CALIBRATE_C3,
        Y3Value = (int)MODBUSTest.DeviceChannel.BzoneMechanicalCalibration_D_Address.CALIBRATE_Y3,
    }
}
