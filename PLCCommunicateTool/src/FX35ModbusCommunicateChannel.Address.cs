namespace PLCCommunicateTool
{
    /// <summary>
    /// B-zone addresses used by the B-zone R&amp;D page. This library cannot reference the main program, so the
    /// numbers are copied from the look-alike members of MODBUSTest.DeviceChannel named in each comment;
    /// change both together. Members marked "unused address" had no look-alike and take an address nothing
    /// else in the program uses.
    /// </summary>
    public partial class FX35ModbusCommunicateChannel
    {
        public enum AxisD_Address
        {
            BZone_DetectHeight_D = 310,                 // Liquid_D_Address.DETECT_HEIGHT_PREMIX_0
            BZone_SENSOR_RETURN_D = 0x33,               // Liquid_D_Address.LIQUID_SENSOR
            BZone_SENSOR_AVE_D = 0x38,                  // Liquid_D_Address.LIQUID_SERSOR_AVE_TIME
            BZone_SENSOR_BEAT_D = 0x40,                 // Liquid_D_Address.LIQUID_SERSOR_AMP
            BZone_SENSOR_HISTORY_MAX_D = 0x42,          // Liquid_D_Address.LIQUID_SERSOR_MAX
            BZone_SENSOR_HISTORY_MIN_D = 0x44,          // Liquid_D_Address.LIQUID_SERSOR_MIN
            BZone_SENSOR_HIGH_THRESHOLD_D = 0x1c3c,     // Liquid_D_Address.LIQUID_SERSOR_H_THRESHOLD
            BZone_SENSOR_LOW_THRESHOLD_D = 0x1c3e,      // Liquid_D_Address.LIQUID_SERSOR_L_THRESHOLD
            BZone_SENSOR_HIGH_THRESHOLD_SET_D = 0x4c,   // Liquid_D_Address.LIQUID_SENSOR_H_THRESHOLD_SET
            BZone_SENSOR_LOW_THRESHOLD_SET_D = 0x4e,    // Liquid_D_Address.LIQUID_SERSOR_L_THRESHOLD_SET
            BZone_SENSOR_AVE_SET_D = 80,                // Liquid_D_Address.LIQUID_SERSOR_AVE_TIME_SET
            BZone_SENSOR_BEAT_SET_D = 0x52,             // Liquid_D_Address.LIQUID_SERSOR_AMP_SET
            BZone_SensorValue_D = 98,                   // Liquid_D_Address.LIQUID_SENSOR_TRIGGER
            BZone_X_PITCH = 2446,                       // AxisMechanicalParam_D_Address
            BZone_X_RESULOTION = 2448,
            BZone_Y_PITCH = 2546,
            BZone_Y_RESULOTION = 2548,
            BZone_V_PITCH = 2646,
            BZone_V_RESULOTION = 2648,
            BZone_C_PITCH = 2746,
            BZone_C_RESULOTION = 2748,
            BZone_X_GOTO_VALUE = 2450,                  // D_Address.BZone_*_TARGET_POSITION / _TARGET_SPEED
            BZone_X_GOTO_VELOCITY = 2452,
            BZone_Y_GOTO_VALUE = 2550,
            BZone_Y_GOTO_VELOCITY = 2552,
            BZone_V_GOTO_VALUE = 2650,
            BZone_V_GOTO_VELOCITY = 2652,
            BZone_C_GOTO_VALUE = 2750,
            BZone_C_GOTO_VELOCITY = 2752,
            BZone_TempCoeA_D = 7912,                    // D_Address.Cooler_TEMP_CoeA (ProcessMonitor scales the cooler reading by the B-zone coefficients)
            BZone_TempCoeB_D = 7914,                    // D_Address.Cooler_TEMP_CoeB
            BZone_PrepareDrawPosition_1_D = 4050,       // unused address
            BZone_Mix2xVolume_D = 0x115c,               // D_Address.MixVolume2x
            BZone_Mix4xVolume_D = 0x115e,               // D_Address.MixVolume4x
            BZone_Mix10xVolume_D = 0x1160,              // D_Address.MixVolume10x
            BZone_CalibrationPosition_X_1_D = 4044,     // BzoneMechanicalCalibration_D_Address.CALIBRATE_*
            BZone_CalibrationPosition_C_1_D = 4046,
            BZone_CalibrationPosition_Y_1_D = 4048,
            BZone_CalibrationPosition_X_2_D = 4244,
            BZone_CalibrationPosition_C_2_D = 4246,
            BZone_CalibrationPosition_Y_2_D = 4248,
            BZone_CalibrationPosition_X_3_D = 4644,
            BZone_CalibrationPosition_C_3_D = 4646,
            BZone_CalibrationPosition_Y_3_D = 4648,
            Total_Opration_Time_1 = 0x5e,               // D_Address.TOTAL_POWER_ONTIME (two words)
            Total_Opration_Time_2 = 0x5f,
            BZone_UVLight_TotalTime_1 = 0x60,           // D_Address.TOTAL_UV_TIME (two words)
            BZone_UVLight_TotalTime_2 = 0x61,
            BZone_HumuleTowerSolenoid_TotalTime_1 = 0xa4, // D_Address.BV_TIME (two words)
            BZone_HumuleTowerSolenoid_TotalTime_2 = 0xa5
        }

        public enum AxisM_Address
        {
            BZone_X_BACK_TO_ZERO = 2404,                // M_Address.BZone_*_HOME
            BZone_Y_BACK_TO_ZERO = 2504,
            BZone_V_BACK_TO_ZERO = 2604,
            BZone_C_BACK_TO_ZERO = 2704,
            BZone_X_JOG_POSITIVE = 0x960,               // AxisJOG_M_Address.BZone_*_JOGP / _JOGN
            BZone_X_JOG_NEGTIVE = 0x961,
            BZone_Y_JOG_POSITIVE = 0x9c4,
            BZone_Y_JOG_NEGTIVE = 0x9c5,
            BZone_V_JOG_POSITIVE = 0xa28,
            BZone_V_JOG_NEGTIVE = 0xa29,
            BZone_C_JOG_POSITIVE = 0xa8c,
            BZone_C_JOG_NEGTIVE = 0xa8d
        }

        public enum PLC_M_Address
        {
            BZone_IsHighTriggerValue = 20,              // Liquid_M_Address.LIQUILD_SENSOR_HIGHTRIGGER
            BZone_IsLowTriggerValue = 21,               // Liquid_M_Address.LIQUILD_SENSOR_LOWTRIGGER
            BZone_SENSOR_SET = 0x61,                    // M_Address.SET_LIQUID_THRESHOLD
            BZone_STATIC_PRESSURE_MONITOR = 0x191,      // M_Address.STATIC_PRESSURE_MONITOR
            BZone_T_DIVIDE_CENTER = 0x196,              // M_Address.DIVIDER_MID
            BZone_T_DIVIDE_LEFT = 0x197,                // M_Address.DIVIDER_LEFT
            BZone_T_DIVIDE_RIGHT = 0x198,               // M_Address.DIVIDER_RIGHT
            BZone_SPILL_PREVENT_CENTER = 0x199,         // M_Address.PREVENT_MID
            BZone_SPILL_PREVENT_LEFT = 410,             // M_Address.PREVENT_LEFT
            BZone_SPILL_PREVENT_RIGHT = 0x19b,          // M_Address.PREVENT_RIGHT
            BZone_COOLER = 0x19c,                       // M_Address.COOLER
            BZone_UV = 0x19d,                           // M_Address.UV_LIGHT
            SingleStepMode = 13,                        // the M13 BZoneMonitorPage's single-step button toggles
            SingePipetNext = 135,                       // the M135 BZoneMonitorPage's single-step Next sets
            BZone_AUTO_CYCLE_MODE = 419,                // unused address
            BZone_SHUTTER = 420,                        // unused address
            BZone_SOLENOID_ARM = 421                    // unused address
        }

        public enum AxisPositionFeedback_D_Address
        {
            BZone_X_CMD = 2436,                         // D_Address.BZone_*_CMD_POSITION
            BZone_Y_CMD = 2536,
            BZone_V_CMD = 2636,
            BZone_C_CMD = 2736
        }

        public enum AxisFeedBackPosition_D_Address
        {
            BZone_X_FEEDBACK = 2432,                    // D_Address.BZone_*_FEEDBACK_POSITION
            BZone_Y_FEEDBACK = 2532,
            BZone_V_FEEDBACK = 2632,
            BZone_C_FEEDBACK = 2732
        }
    }
}
