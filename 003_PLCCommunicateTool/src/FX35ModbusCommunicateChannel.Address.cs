// SCAFFOLD (temporary, replaced by the issue-7 owner)
namespace PLCCommunicateTool
{
    public partial class FX35ModbusCommunicateChannel
    {
        public enum AxisD_Address { BZone_C_GOTO_VALUE, BZone_C_GOTO_VELOCITY, BZone_C_PITCH, BZone_C_RESULOTION, BZone_CalibrationPosition_C_1_D, BZone_CalibrationPosition_C_2_D, BZone_CalibrationPosition_C_3_D, BZone_CalibrationPosition_X_1_D, BZone_CalibrationPosition_X_2_D, BZone_CalibrationPosition_X_3_D, BZone_CalibrationPosition_Y_1_D, BZone_CalibrationPosition_Y_2_D, BZone_CalibrationPosition_Y_3_D, BZone_DetectHeight_D, BZone_HumuleTowerSolenoid_TotalTime_1, BZone_HumuleTowerSolenoid_TotalTime_2, BZone_Mix10xVolume_D, BZone_Mix2xVolume_D, BZone_Mix4xVolume_D, BZone_PrepareDrawPosition_1_D, BZone_SENSOR_AVE_D, BZone_SENSOR_AVE_SET_D, BZone_SENSOR_BEAT_D, BZone_SENSOR_BEAT_SET_D, BZone_SENSOR_HIGH_THRESHOLD_D, BZone_SENSOR_HIGH_THRESHOLD_SET_D, BZone_SENSOR_HISTORY_MAX_D, BZone_SENSOR_HISTORY_MIN_D, BZone_SENSOR_LOW_THRESHOLD_D, BZone_SENSOR_LOW_THRESHOLD_SET_D, BZone_SENSOR_RETURN_D, BZone_SensorValue_D, BZone_SpitAllPosition_1_D, BZone_TempCoeA_D, BZone_TempCoeB_D, BZone_UVLight_TotalTime_1, BZone_UVLight_TotalTime_2, BZone_V_GOTO_VALUE, BZone_V_GOTO_VELOCITY, BZone_V_PITCH, BZone_V_RESULOTION, BZone_X_GOTO_VALUE, BZone_X_GOTO_VELOCITY, BZone_X_PITCH, BZone_X_RESULOTION, BZone_Y_GOTO_VALUE, BZone_Y_GOTO_VELOCITY, BZone_Y_PITCH, BZone_Y_RESULOTION, Total_Opration_Time_1, Total_Opration_Time_2 }
        public enum AxisM_Address { BZone_C_BACK_TO_ZERO, BZone_C_JOG_NEGTIVE, BZone_C_JOG_POSITIVE, BZone_V_BACK_TO_ZERO, BZone_V_JOG_NEGTIVE, BZone_V_JOG_POSITIVE, BZone_X_BACK_TO_ZERO, BZone_X_JOG_NEGTIVE, BZone_X_JOG_POSITIVE, BZone_Y_BACK_TO_ZERO, BZone_Y_JOG_NEGTIVE }
        public enum PLC_M_Address { BZone_AUTO_CYCLE_MODE, BZone_COOLER, BZone_IsHighTriggerValue, BZone_IsLowTriggerValue, BZone_SENSOR_SET, BZone_SHUTTER, BZone_SOLENOID_ARM, BZone_SPILL_PREVENT_CENTER, BZone_SPILL_PREVENT_LEFT, BZone_SPILL_PREVENT_RIGHT, BZone_STATIC_PRESSURE_MONITOR, BZone_T_DIVIDE_CENTER, BZone_T_DIVIDE_LEFT, BZone_T_DIVIDE_RIGHT, BZone_UV, SingePipetNext, SingleStepMode }
        public enum AxisPositionFeedback_D_Address { BZone_X_CMD, BZone_Y_CMD, BZone_V_CMD, BZone_C_CMD }
        public enum AxisFeedBackPosition_D_Address { BZone_X_FEEDBACK, BZone_Y_FEEDBACK, BZone_V_FEEDBACK, BZone_C_FEEDBACK }
    }
}
