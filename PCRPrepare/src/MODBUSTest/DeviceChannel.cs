/*
 * Gathers numeric addresses as enums nested in DeviceChannel, which holds no state and has an
 * empty constructor. The enums whose names end in M_Address and D_Address hold the two address
 * sets those names mark, and the other enums split D addresses by purpose. Most per-axis members
 * follow one layout. Each axis of AZone and BZone owns a block of 100 numbers, with X, Y, V and C
 * in that order; AZone starts at 2000 and BZone at 2400. Every block repeats the same offsets.
 */
namespace MODBUSTest
{
    public class DeviceChannel
    {

        public DeviceChannel()
        {
        }

        /// <summary>
        /// Member order does not follow value order (BUSY 0x8E comes before FINISHED 6), so look
        /// members up by name. Values 401 to 418 are all used except 403.
        /// </summary>
        public enum M_Address
        {
            E_STOP_STATUS = 0x2,
            IS_ALARM = 0x3,
            BUSY = 0x8E,
            FINISHED = 0x6,
            PAUSE_STATUS = 0x8,
            DOOR_PASS = 0x2E,
            ALARM_RESET = 0x32,
            E_STOP = 0x34,
            CYCLE_START = 0x37,
            ABORT = 0x38,
            PAUSE = 0x3A,
            CONTINUE = 0x3B,
            SET_TEMP = 70,
            ABORT_FINISHED = 0x48,
            ABORTING = 0x49,
            ALL_FINISHED = 0x4A,
            HEATER_ON = 0x4B,
            GO_HOME = 0x4D,
            MOTOR_TEST = 0x4F,
            MAINTAIN_RUNNUNG = 80,
            IS_RUN_AZONE = 0x70,
            MOTOR_TEST_FINISH = 190,
            D2_LAMP = 0x1A0,
            /// <summary>
            /// Axis members here sit at +2 (REL_GOTO), +3 (ABS_GOTO) and +4 (HOME) of their block.
            /// For example, 0x900 is 2304, which is the C block at 2300 plus 4.
            /// </summary>
            AZone_C_HOME = 0x900,
            AZone_V_HOME = 2204,
            AZone_Y_HOME = 2104,
            AZone_X_HOME = 2004,
            SET_OPTICS_PARAM = 0x19F,
            BARCODE_FINISHED = 0x1A1,
            BARCODE_ENABLE = 0x1A2,
            AZone_X_ABS_GOTO = 0x7d3,
            AZone_X_REL_GOTO = 0x7d2,
            AZone_Y_ABS_GOTO = 0x837,
            AZone_Y_REL_GOTO = 0x836,
            AZone_V_ABS_GOTO = 2203,
            AZone_V_REL_GOTO = 2202,
            AZone_C_ABS_GOTO = 0x8ff,
            AZone_C_REL_GOTO = 0x8fe,
            SET_LIQUID_THRESHOLD = 0x61,
            STATIC_PRESSURE_MONITOR = 0x191,
            RD_DRAW_MODE = 0x192,
            TIP_SENSOR_BYPASS = 0x9d,
            ME_UP = 0x194,
            ME_DOWN = 0x195,
            DIVIDER_MID = 0x196,
            DIVIDER_LEFT = 0x197,
            DIVIDER_RIGHT = 0x198,
            PREVENT_MID = 0x199,
            PREVENT_LEFT = 410,
            PREVENT_RIGHT = 0x19b,
            COOLER = 0x19c,
            UV_LIGHT = 0x19d,
            WHITE_LIGHT = 414,
            /// <summary>
            /// The BZone blocks are 2400, 2500, 2600 and 2700 for X, Y, V and C, with the same
            /// +2/+3/+4 offsets as AZone.
            /// </summary>
            BZone_X_ABS_GOTO = 2403,
            BZone_X_REL_GOTO = 2402,
            BZone_Y_ABS_GOTO = 2503,
            BZone_Y_REL_GOTO = 2502,
            BZone_V_ABS_GOTO = 2603,
            BZone_V_REL_GOTO = 2602,
            BZone_C_ABS_GOTO = 2703,
            BZone_C_REL_GOTO = 2702,
            BZone_C_HOME = 2704,
            BZone_V_HOME = 2604,
            BZone_Y_HOME = 2504,
            BZone_X_HOME = 2404,
            /// <summary>
            /// 0xbb8 is 3000, the same number as D_Address.Optics230nm. Each enum is its own type,
            /// so the two do not clash.
            /// </summary>
            SAMPLE_DETECT_ERROR = 0xbb8,
            DoorSensor = 7016,
            DevideAtLeft = 7025,
            DevideAtRight = 7026,
            DevideAtHome = 7027,
            PreventDropHome1 = 7032,
            PreventDropHome2 = 7035,
            PreventDropLeft1 = 7030,
            PreventDropLeft2 = 7033,
            PreventDropRight1 = 7031,
            PreventDropRight2 = 7034,
            AZoneDraw = 7040,
            ELERDraw = 7041,
            BZoneDraw = 7042,
            LeftDraw = 7320,
            CenterDraw = 7321,
            RightDraw = 7322
        }

        /// <summary>
        /// Members are ten apart: 1480 to 1510 in one group, 7500 and 7510 in another, and 430 on
        /// its own.
        /// </summary>
        public enum VersionDevice
        {
            PLCVersion = 0x1d4c,
            OpticsVersion = 0x1d56,
            SerialNumber = 0x5c8,
            PickICVersion = 0x5d2,
            PCBVersion = 0x5dc,
            MACAddress = 0x5e6,
            PressureVersion = 430
        }

        /// <summary>
        /// Jog, stop and reset use offsets +0 (JOGP), +1 (JOGN), +6 (STOP) and +7 (RESET) in the
        /// same axis blocks. So AZone_Y_JOGP, 0x834, is 2100, and BZone_C_RESET, 0xa93, is 2707.
        /// </summary>
        public enum AxisJOG_M_Address
        {
            AZone_X_JOGP = 0x7d0,
            AZone_X_JOGN = 0x7d1,
            AZone_Y_JOGP = 0x834,
            AZone_Y_JOGN = 0x835,
            AZone_V_JOGP = 0x898,
            AZone_V_JOGN = 0x899,
            AZone_C_JOGP = 0x8fc,
            AZone_C_JOGN = 0x8fd,
            AZone_X_STOP = 0x7d6,
            AZone_X_RESET = 0x7d7,
            AZone_Y_STOP = 0x83a,
            AZone_Y_RESET = 0x83b,
            AZone_V_STOP = 0x89e,
            AZone_V_RESET = 0x89f,
            AZone_C_STOP = 0x902,
            AZone_C_RESET = 0x903,
            BZone_X_JOGP = 0x960,
            BZone_X_JOGN = 0x961,
            BZone_Y_JOGP = 0x9c4,
            BZone_Y_JOGN = 0x9c5,
            BZone_V_JOGP = 0xa28,
            BZone_V_JOGN = 0xa29,
            BZone_C_JOGP = 0xa8c,
            BZone_C_JOGN = 0xa8d,
            BZone_X_STOP = 0x966,
            BZone_X_RESET = 0x967,
            BZone_Y_STOP = 0x9ca,
            BZone_Y_RESET = 0x9cb,
            BZone_V_STOP = 0xa2e,
            BZone_V_RESET = 0xa2f,
            BZone_C_STOP = 0xa92,
            BZone_C_RESET = 0xa93
        }

        /// <summary>
        /// Several values repeat numbers used in other enums of this class, for example
        /// CURRENT_STATUS_ID 70 and M_Address.SET_TEMP 70. Each enum is a separate type, so this is
        /// harmless.
        /// </summary>
        public enum D_Address
        {
            CURRENT_RECIPE = 0x4,
            CURRENT_ERROR_LINE = 0x6,
            TOTALCOMMAND_LINE = 7,
            CURRENT_LINE = 9,
            CURRENT_BASIC_FUNCTION = 10,
            SETTEMP = 11,
            TARGET_DELAY = 0x18,
            CURRENT_DELAY = 0x19,
            RUN_SEQUENCE = 0x1a,
            TOTAL_SAMPLE_NUMBER = 0x1c,
            RESTIME = 30,
            WORKINGTIME = 0x20,
            CURRENT_TIMES = 0x26,
            TARGET_TIMES = 0x2a,
            CURRENT_HEATER_TEMP = 0x2e,
            TARGET_HEATER_TEMP = 0x2f,
            CURRENT_COOLER_TEMP = 0x30,
            TARGET_COOLER_TEMP = 0x31,
            UV_REMAINTIME = 0x3b,
            DISPLAY = 100,
            SUBDISPLAY = 500,
            ERROR = 0x1da,
            WARNING = 0x1db,
            /// <summary>
            /// PARAM_START is 2800, and the members after it count up by one to INTERNAL_CONTROL at
            /// 2811. CONTROL_MODE, OPTICS_TACT_TIME and PRODUCT_MODE follow at 2815, 2818 and 2826.
            /// </summary>
            PARAM_START = 0xaf0,
            ELUTION = 0xaf1,
            TACT_TIME = 0xaf2,
            DNASE = 0xaf3,
            SAMPLE_VOLUME = 0xaf4,
            BUFFER = 0xaf5,
            ELUTION1 = 0xaf6,
            ELUTION2 = 0xaf7,
            ELUTION3 = 0xaf8,
            ELUTION4 = 0xaf9,
            OPTICS = 0xafa,
            INTERNAL_CONTROL = 0xafb,
            CONTROL_MODE = 0xaff,
            OPTICS_TACT_TIME = 0xb02,
            PRODUCT_MODE = 0xb0a,
            BARCODE_DATA = 0x1518,
            OPTICS_COEFFICIENT = 0x170c,
            /// <summary>
            /// These six start at 6000 and rise in steps of 200 to 7000, first the First set and
            /// then the Second set.
            /// </summary>
            Dark_First = 0x1770,
            Ref_First = 6200,
            Sample_First = 6400,
            Dark_Second = 6600,
            Ref_Second = 6800,
            Sample_Second = 7000,
            /// <summary>
            /// Optics230nm through OpticsAverageParam run from 3000 to 3010 in steps of two.
            /// </summary>
            Optics230nm = 0xbb8,
            Optics260nm = 0xbba,
            Optics280nm = 0xbbc,
            Optics320nm = 0xbbe,
            OpticsIntergrateParam = 0xbc0,
            OpticsAverageParam = 0xbc2,
            /// <summary>
            /// The four coefficient members are two apart, from 7908 to 7914.
            /// </summary>
            Heater_TEMP_CoeA = 7908,
            Heater_TEMP_CoeB = 7910,
            Cooler_TEMP_CoeA = 7912,
            Cooler_TEMP_CoeB = 7914,
            /// <summary>
            /// Within each axis block, D offsets are +32 feedback position, +36 command position,
            /// +50 target position and +52 target speed. For AZone_X that gives 2032, 2036, 2050
            /// and 2052.
            /// </summary>
            AZone_X_TARGET_POSITION = 2050,
            AZone_X_TARGET_SPEED = 2052,
            AZone_Y_TARGET_POSITION = 2150,
            AZone_Y_TARGET_SPEED = 2152,
            AZone_V_TARGET_POSITION = 2250,
            AZone_V_TARGET_SPEED = 2252,
            AZone_C_TARGET_POSITION = 2350,
            AZone_C_TARGET_SPEED = 2352,
            AZone_X_FEEDBACK_POSITION = 2032,
            AZone_X_CMD_POSITION = 2036,
            AZone_Y_FEEDBACK_POSITION = 2132,
            AZone_Y_CMD_POSITION = 2136,
            AZone_V_FEEDBACK_POSITION = 2232,
            AZone_V_CMD_POSITION = 2236,
            AZone_C_FEEDBACK_POSITION = 2332,
            AZone_C_CMD_POSITION = 2336,
            /// <summary>
            /// Position start members are 200 apart: 0xc80 is 3200, followed by 3400, 3600 and 3800
            /// for Y, V and C.
            /// </summary>
            AZone_X_POSITION_START = 0xc80,
            AZone_Y_POSITION_START = 0xd48,
            AZone_V_POSITION_START = 0xe10,
            AZone_C_POSITION_START = 0xed8,
            /// <summary>
            /// Each speed start is its axis block plus 12 (0x7dc is 2012). It equals the VSLOW
            /// member of the matching Azone speed enum below.
            /// </summary>
            AZone_X_SPEED_START = 0x7dc,
            AZone_Y_SPEED_START = 0x840,
            AZone_V_SPEED_START = 0x8a4,
            AZone_C_SPEED_START = 0x908,
            CURRENT_STATUS_ID = 70,
            CURRENT_SUBSTATUS_ID = 0x3e,
            MixVolume2x = 0x115c,
            MixVolume4x = 0x115e,
            MixVolume10x = 0x1160,
            BARCODE_COUNT = 0x9e,
            TOTAL_POWER_ONTIME = 0x5e,
            TOTAL_UV_TIME = 0x60,
            BV_TIME = 0xa4,
            OUTPUT_RESULT = 0x1388,
            OUTPUT_SAMPLEID_RECORD = 0x1450,
            TOTAL_D2_TIME = 7498,
            /// <summary>
            /// The BZone members use the same +32/+36/+50/+52 offsets from 2400, 2500, 2600 and
            /// 2700.
            /// </summary>
            BZone_X_TARGET_POSITION = 2450,
            BZone_X_TARGET_SPEED = 2452,
            BZone_Y_TARGET_POSITION = 2550,
            BZone_Y_TARGET_SPEED = 2552,
            BZone_V_TARGET_POSITION = 2650,
            BZone_V_TARGET_SPEED = 2652,
            BZone_C_TARGET_POSITION = 2750,
            BZone_C_TARGET_SPEED = 2752,
            BZone_X_FEEDBACK_POSITION = 2432,
            BZone_X_CMD_POSITION = 2436,
            BZone_Y_FEEDBACK_POSITION = 2532,
            BZone_Y_CMD_POSITION = 2536,
            BZone_V_FEEDBACK_POSITION = 2632,
            BZone_V_CMD_POSITION = 2636,
            BZone_C_FEEDBACK_POSITION = 2732,
            BZone_C_CMD_POSITION = 2736
        }

        public enum Liquid_D_Address
        {
            /// <summary>
            /// The values 56, 64, 66 and 68 lie below the *_SET members at 76 to 82. The two
            /// threshold members stand apart at 7228 and 7230.
            /// </summary>
            DETECT_HEIGHT_PREMIX_0 = 310,
            LIQUID_SENSOR = 0x33,
            LIQUID_SERSOR_AVE_TIME = 0x38,
            LIQUID_SERSOR_H_THRESHOLD = 0x1c3c,
            LIQUID_SERSOR_L_THRESHOLD = 0x1c3e,
            LIQUID_SERSOR_AMP = 0x40,
            LIQUID_SERSOR_MAX = 0x42,
            LIQUID_SERSOR_MIN = 0x44,
            LIQUID_SENSOR_H_THRESHOLD_SET = 0x4c,
            LIQUID_SERSOR_L_THRESHOLD_SET = 0x4e,
            LIQUID_SERSOR_AVE_TIME_SET = 80,
            LIQUID_SERSOR_AMP_SET = 0x52,
            LIQUID_SENSOR_TRIGGER = 98
        }

        public enum Liquid_M_Address
        {
            LIQUILD_SENSOR_HIGHTRIGGER = 20,
            LIQUILD_SENSOR_LOWTRIGGER = 21
        }

        /// <summary>
        /// Each axis has ten entries, two apart, from block+12 to block+30. X runs from 0x7dc to
        /// 0x7ee, that is 2012 to 2030. The Y, V and C enums below repeat this from 2112, 2212 and
        /// 2312.
        /// </summary>
        public enum AzoneRecipeParamXSpeed_D_Address
        {
            VSLOW = 0x7dc,
            SLOW = 0x7de,
            SPEED_V = 0x7e0,
            ELSLOW = 0x7e2,
            VELSLOW = 0x7e4,
            Mspeed_1 = 0x7e6,
            Mspeed_2 = 0x7e8,
            OELSLOW = 0x7ea,
            SPARE3 = 0x7ec,
            SPARE4 = 0x7ee
        }

        public enum AzoneRecipeParamYSpeed_D_Address
        {
            VSLOW = 0x840,
            SLOW = 0x842,
            SPEED_V = 0x844,
            ELSLOW = 0x846,
            VELSLOW = 0x848,
            Mspeed_1 = 0x84a,
            Mspeed_2 = 0x84c,
            OELSLOW = 0x84e,
            SPARE3 = 0x850,
            SPARE4 = 0x852
        }

        public enum AzoneRecipeParamVSpeed_D_Address
        {
            VSLOW = 0x8a4,
            SLOW = 0x8a6,
            SPEED_V = 0x8a8,
            ELSLOW = 0x8aa,
            VELSLOW = 0x8ac,
            Mspeed_1 = 0x8ae,
            Mspeed_2 = 0x8b0,
            OELSLOW = 0x8b2,
            SPARE3 = 0x8b4,
            SPARE4 = 0x8b6
        }

        public enum AzoneRecipeParamCSpeed_D_Address
        {
            VSLOW = 0x908,
            SLOW = 0x90a,
            SPEED_V = 0x90c,
            ELSLOW = 0x90e,
            VELSLOW = 0x910,
            Mspeed_1 = 0x912,
            Mspeed_2 = 0x914,
            OELSLOW = 0x916,
            SPARE3 = 0x918,
            SPARE4 = 0x91a
        }

        /// <summary>
        /// Each axis has a pair of members at +46 and +48 of its block, for example 2046 and 2048
        /// for AZone_X and 2746 and 2748 for BZone_C.
        /// </summary>
        public enum AxisMechanicalParam_D_Address
        {
            AZone_X_PITCH = 2046,
            AZone_X_RESULOTION = 2048,
            AZone_Y_PITCH = 2146,
            AZone_Y_RESULOTION = 2148,
            AZone_V_PITCH = 2246,
            AZone_V_RESULOTION = 2248,
            AZone_C_PITCH = 2346,
            AZone_C_RESULOTION = 2348,
            BZone_X_PITCH = 2446,
            BZone_X_RESULOTION = 2448,
            BZone_Y_PITCH = 2546,
            BZone_Y_RESULOTION = 2548,
            BZone_V_PITCH = 2646,
            BZone_V_RESULOTION = 2648,
            BZone_C_PITCH = 2746,
            BZone_C_RESULOTION = 2748
        }

        /// <summary>
        /// JOGSPEED is at +54 and HOMESPEED at +56 of each block. The BZone *_TARGET_SPEED members
        /// repeat the +52 values also found in D_Address, so either enum gives the same number.
        /// </summary>
        public enum AxisSpeed_D_Address
        {
            AZone_X_HOMESPEED = 2056,
            AZone_Y_HOMESPEED = 2156,
            AZone_V_HOMESPEED = 2256,
            AZone_C_HOMESPEED = 2356,
            AZone_X_JOGSPEED = 2054,
            AZone_Y_JOGSPEED = 2154,
            AZone_V_JOGSPEED = 2254,
            AZone_C_JOGSPEED = 2354,
            BZone_X_TARGET_SPEED = 2452,
            BZone_Y_TARGET_SPEED = 2552,
            BZone_V_TARGET_SPEED = 2652,
            BZone_C_TARGET_SPEED = 2752,

            BZone_X_JOGSPEED = 2454,
            BZone_Y_JOGSPEED = 2554,
            BZone_V_JOGSPEED = 2654,
            BZone_C_JOGSPEED = 2754,

            BZone_X_HOMESPEED = 2456,
            BZone_Y_HOMESPEED = 2556,
            BZone_V_HOMESPEED = 2656,
            BZone_C_HOMESPEED = 2756
        }

        /// <summary>
        /// ACC is at +42 and DEC at +44 of each BZone block, for example 2442 and 2444 for X.
        /// </summary>
        public enum BzoneAxisAccParam_D_Address
        {
            BZone_X_ACC = 2442,
            BZone_X_DEC = 2444,
            BZone_Y_ACC = 2542,
            BZone_Y_DEC = 2544,
            BZone_V_ACC = 2642,
            BZone_V_DEC = 2644,
            BZone_C_ACC = 2742,
            BZone_C_DEC = 2744
        }

        public enum BzoneMechanicalCalibration_D_Address
        {
            /// <summary>
            /// There are three sets of X, C and Y at +0, +2 and +4, starting at 4044, 4244 and
            /// 4644. The third set is 400 after the second, not 200.
            /// </summary>
            CALIBRATE_X1 = 4044,
            CALIBRATE_C1 = 4046,
            CALIBRATE_Y1 = 4048,
            CALIBRATE_X2 = 4244,
            CALIBRATE_C2 = 4246,
            CALIBRATE_Y2 = 4248,
            CALIBRATE_X3 = 4644,
            CALIBRATE_C3 = 4646,
            CALIBRATE_Y3 = 4648
        }
    }
}
