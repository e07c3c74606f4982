/*
 * Defines the shared enums and the abstract base for steps that turn string arguments into integer
 * command arrays, plus three mix steps built on it. Each mix constructor parses a volume, a repeat
 * count, a wait and two VelocityV names. The volume is either an integer run through
 * FunctionProcessor.CalculateVollume or a PreDefineVolume name. GetCommand then writes these
 * fields into one ten-slot Int32 array addressed by FunctionComPos. It packs the two speeds and
 * any named volume into Data4 with FunctionProcessor.ConvertIntArrayToAInt. Construction must come
 * first, since GetCommand only reads fields the constructor set.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    /// <summary>
    /// Base for a command step: a subclass sets BaseFunctionName in its constructor and overrides
    /// GetCommand to emit its arrays, casting the nested enums below into array slots as plain
    /// integers.
    /// </summary>
    public abstract class FunctionBase
    {
        /// <summary>
        /// Zero-based speed choices, VSLOW = 0 through SPARE4 = 9; VelocityY, VelocityC and
        /// VelocityV repeat the same names with the same numbers, so a value means the same speed
        /// name in all four.
        /// </summary>
        public enum VelocityX
        {
            VSLOW,
            SLOW,
            SPEED_V,
            ELSLOW,
            VELSLOW,
            Mspeed_1,
            Mspeed_2,
            OELSLOW,
            SPARE3,
            SPARE4,
        }

        /// <summary>
        /// Members here carry explicit parameter numbers rather than indexes, so the cast value is
        /// the number itself, e.g. (int)X_OFFSET_SPEED is 2416.
        /// </summary>
        public enum BZoneXVelocityParam
        {
            X_OFFSET_SPEED = 2416,
        }

        /// <summary>
        /// The X and C position blocks and the C velocity block follow the Y and V ones
        /// (X 4000, Y 4200, V 4400, C 4600; velocities X 2400 ... C 2700).
        /// </summary>
        public enum BZoneXParam
        {
            /// <summary>
            /// Sits 4 above the X block start, the same offset Y_ZERO_POSITION (4204) and
            /// C_ZERO_POSITION (4604) have within their own blocks.
            /// </summary>
            X_ZERO_POSITION = 4004,//mm
        }

        public enum BZoneCParam
        {
            C_ZERO_POSITION = 4604,//degree
        }

        public enum BZoneCVelocityParam
        {
            /// <summary>
            /// Like X_OFFSET_SPEED (2416) and V_OFFSET_VELOCITY (2616), this sits 16 above the
            /// start of its velocity block.
            /// </summary>
            C_OFFSET_SPEED = 2716,
        }

        public enum VelocityY
        {
            VSLOW,
            SLOW,
            SPEED_V,
            ELSLOW,
            VELSLOW,
            Mspeed_1,
            Mspeed_2,
            OELSLOW,
            SPARE3,
            SPARE4,
        }
        /// <summary>
        /// Y speed parameters run in steps of 2 from 2512 to 2524.
        /// </summary>
        public enum BZoneYVelocityParam
        {
            Y_GET_TIP_SPEED = 2512,//mm/s
            Y_GET_TIP_SLOW_SPEED = 2514,//mm/s
            Y_DROP_TIP_SPEED = 2516,//mm/s
            Y_SPIT_DRAW_SPEED = 2518,//mm/s
            Y_DETECT_SPEED = 2520,//mm/s
            Y_MOVE_SPEED = 2522,//mm/s
            Y_MIX_SPEED = 2524,//mm/s
        }

        public enum VelocityC
        {
            VSLOW,
            SLOW,
            SPEED_V,
            ELSLOW,
            VELSLOW,
            Mspeed_1,
            Mspeed_2,
            OELSLOW,
            SPARE3,
            SPARE4,
        }

        public enum VelocityV
        {
            VSLOW,
            SLOW,
            SPEED_V,
            ELSLOW,
            VELSLOW,
            Mspeed_1,
            Mspeed_2,
            OELSLOW,
            SPARE3,
            SPARE4,
        }

        /// <summary>
        /// Unlike VelocityX, VelocityY, VelocityC and VelocityV this starts at 1, so each shared
        /// name is one higher: SLOW is 2 here but 1 in VelocityV; converting between the two by
        /// number shifts the meaning by one.
        /// </summary>
        public enum Velocity2
        {
            VSLOW = 1,
            SLOW,
            SPEED_V,
            ELSLOW,
            VELSLOW,
            Mspeed_1,
            Mspeed_2,
            OELSLOW,
            SPARE_1,
            SPARE_2,
        }

        /// <summary>
        /// V velocity parameters, 2612 to 2620 in steps of 2.
        /// </summary>
        public enum BZoneVVelocityParam
        {
            V_DROP_TIP_VELOCITY = 2612,//uL/s
            V_DRAW_VELOCITY = 2614,//uL/s
            V_OFFSET_VELOCITY = 2616,//uL/s
            V_MIX_SPIT_VELOCITY = 2618,//uL/s
            V_PREPARE_SPIT_VELOCITY = 2620,//uL/s
        }

        /// <summary>
        /// Zero-based Y position indexes, Y_0 = 0 through Y_ELER_LOW = 49; inserting a member
        /// renumbers every member after it.
        /// </summary>
        public enum YPosition
        {
            Y_0,
            Y_TIP2_GET,
            Y_WELL_BOTTOM,
            Y_TIP2_REJECT,
            Y_SAMPLE_BOTTOM,
            Y_SAMPLE_500,
            Y_SAMPLE_MIX,
            Y_BIG_BOTTOM,
            Y_BIG_MIX,
            Y_MG_HIGH,
            Y_WELL_MIX,
            Y_WELL_LOW,
            Y_WELL_500,
            Y_WELL_750,
            Y_WELL_1000,
            Y_WELL_HIGH,
            Y_MG_BOTTOM,
            Y_MG_RINSE,
            Y_MG_MIX,
            Y_MG_MIX_HIGH,
            Y_EL_RINSE,
            Y_EL_BOTTOM,
            Y_P_DOWN,
            Y_P_UP,
            Y_TIP_GETUP_5,
            Y_Heater_BOTTOM,
            Y_PRODUCT_200_LOW,
            Y_WELL_200_LOW,
            Y_TIP3_GET,
            Y_TIP4_GET,
            Y_TIP3_REJECT,
            Y_TIP4_REJECT,
            Y_TIP_3_4_REJECT_UP,
            Y_OPTICS_200_BOTTOM,
            Y_OPTICS_200_60,
            Y_GET_200_REFERENCE,
            Y_OPTICS_1200_BOTTOM,
            Y_OPTICS_1200_60,
            Y_WAIT_GET_TIP,
            Y_PRODUCT_BOTTOM,
            Y_OPTICS_200_100,
            Y_PRODUCT_200_BOTTOM,
            Y_PRODUCT_200_500,
            Y_TIP3_TEACH_POSITION,
            Y_200_MG_RINSE,
            Y_200_BOTTOM,
            Y_200_MG_MIX,
            Y_200_MG_CENTRI,
            Y_EREL,
            Y_ELER_LOW,
        }

        /// <summary>
        /// Numbers here are not contiguous: they jump from 4206 to 4236, so each member must keep
        /// the value written for it.
        /// </summary>
        public enum BZoneYParam
        {
            Y_GET_TIP_POSITION = 4200,//mm
            Y_GET_TIP_LOW_BOUND = 4202,//mm
            Y_ZERO_POSITION = 4204,//mm
            Y_SPIT_RETURN_HEIGHT = 4206,//mm
            Y_1500UL_DRAW_OFFSET = 4236,//mm
            Y_5000UL_DRAW_OFFSET = 4238,//mm
        }

        /// <summary>
        /// Starts at 6, so ELUTE_1 through ELUTE_4 are 6 through 9; 0 is no named member, yet it is
        /// what default(PreDefineVolume) and a failed Enum.TryParse leave, and the mix steps then
        /// send 0 as the volume byte.
        /// </summary>
        public enum PreDefineVolume
        {
            ELUTE_1 = 6,
            ELUTE_2,
            ELUTE_3,
            ELUTE_4
        }

        public enum MoveMode
        {
            Mechanical,
            Program
        }

        /// <summary>
        /// Zero-based X position indexes, X_0 = 0 through X_UserDefine7 = 48, numbered in the order
        /// written.
        /// </summary>
        public enum XPosition
        {
            X_0,
            X_Dnase,
            X_TIP_2,
            X_SAMPLE,
            X_PRODUCT,
            X_HEATER_1,
            X_HEATER_2,
            X_WELL_10,
            X_WELL_9,
            X_WELL_8,
            X_WELL_7,
            X_WELL_6,
            X_WELL_5,
            X_WELL_4,
            X_WELL_3,
            X_WELL_2,
            X_WELL_1,
            X_MG_BOTTOM,
            X_MG_MIX,
            X_MG_RINSE,
            X_EL_RINSE,
            X_EL_CENTRI,
            X_EL_BOTTOM,
            X_EL_SPILT,
            X_P_10,
            X_P_9,
            X_P_8,
            X_P_7,
            X_P_6,
            X_P_5,
            X_P_4,
            X_P_3,
            X_P_2,
            X_P_1,
            X_SPACE,
            X_OPTICS,
            X_TIP_3,
            X_TIP_4,
            X_REJECT_CENTER,
            X_REJECT_FRONT,
            X_ER,
            X_EL,
            X_ER_SPILT,
            X_UserDefine2,
            X_UserDefine3,
            X_UserDefine4,
            X_UserDefine5,
            X_UserDefine6,
            X_UserDefine7,
        }

        /// <summary>
        /// Zero-based V position indexes, V_0 = 0 through Spare = 18.
        /// </summary>
        public enum VPosition
        {
            V_0,
            V_PERFORATE,
            V_TIP_REJECT,
            V_INITIAL_1,
            V_BLOW,
            V_Get_TIP,
            V_INITIAL_2,
            V_P_DOWN,
            V_P_UP,
            V_Draw2_180,
            V_Draw2_120,
            V_SPILT_MAX,
            V_INITIAL_3,
            V_Draw3_120,
            V_200_10ul_POS,
            V_200_100ul_POS,
            V_200_55ul_POS,
            V_200_spit_45ul_POS,
            Spare,
        }

        /// <summary>
        /// Twelve V parameters from 4400 to 4422 in steps of 2.
        /// </summary>
        public enum BZoneVParam
        {
            V_DROP_TIP_POSITION = 4400,//uL
            V_DROP_TIP_FINISH = 4402,//uL
            V_PREPARE_DRAW_POSITION = 4404,//uL
            V_PREPARE_DRAW_OFFSET_POSITION = 4406,//uL
            V_DRAW_FINISH_OFFSET = 4408,//uL
            V_PREPARE_SPIT_OFFSET_POSITION = 4410,//uL
            V_FINISH_SPIT_OFFSET_POSITION = 4412,//uL
            V_SPIT_ALL_POSITION = 4414,//uL
            V_DRAW_FULL_PULSE = 4416,//UL
            V_DRAW_DILUTE_FULL_PULSE = 4418,//UL
            V_DRAW_FULL_VOLUME = 4420,//UL
            V_DILUTE_DRAW_FULL_VOLUME = 4422,
        }

        /// <summary>
        /// Each tray has an X and a C entry 2 apart, tray n's X at 4800 + 4 × (n − 1): tray 3 gives
        /// X 4808 and C 4810; the ELER pair and three general settings follow, from 4840 to 4848.
        /// </summary>
        public enum BZoneSystemParam
        {
            TRAY_1_CENTER_X = 4800,
            TRAY_1_CENTER_C = 4802,
            TRAY_2_CENTER_X = 4804,
            TRAY_2_CENTER_C = 4806,
            TRAY_3_CENTER_X = 4808,
            TRAY_3_CENTER_C = 4810,
            TRAY_4_CENTER_X = 4812,
            TRAY_4_CENTER_C = 4814,
            TRAY_5_CENTER_X = 4816,
            TRAY_5_CENTER_C = 4818,
            TRAY_6_CENTER_X = 4820,
            TRAY_6_CENTER_C = 4822,
            TRAY_7_CENTER_X = 4824,
            TRAY_7_CENTER_C = 4826,
            TRAY_8_CENTER_X = 4828,
            TRAY_8_CENTER_C = 4830,
            TRAY_9_CENTER_X = 4832,
            TRAY_9_CENTER_C = 4834,
            TRAY_10_CENTER_X = 4836,
            TRAY_10_CENTER_C = 4838,
            TRAY_ELER_CENTER_X = 4840,
            TRAY_ELER_CENTER_C = 4842,
            XC_WORKING_SPEED = 4844,
            MINIMUM_MEASURE_VOL = 4846,
            ESTIMATE_OVER_CALCULATE = 4848
        }

        /// <summary>
        /// All is 0 and Slot_1 through Slot_24 equal their slot numbers, so C_0 comes after them as
        /// 25.
        /// </summary>
        public enum CPosition
        {
            All = 0,
            Slot_1,
            Slot_2,
            Slot_3,
            Slot_4,
            Slot_5,
            Slot_6,
            Slot_7,
            Slot_8,
            Slot_9,
            Slot_10,
            Slot_11,
            Slot_12,
            Slot_13,
            Slot_14,
            Slot_15,
            Slot_16,
            Slot_17,
            Slot_18,
            Slot_19,
            Slot_20,
            Slot_21,
            Slot_22,
            Slot_23,
            Slot_24,
            C_0,
        }

        /// <summary>
        /// Zero-based: Center 0, Left 1, Right 2; PreventDropPosition keeps the same order.
        /// </summary>
        public enum DividerPosition
        {
            Divider_Center,
            Divider_Left,
            Divider_Right
        }

        public enum PreventDropPosition
        {
            PreventDrop_Center,
            PreventDrop_Left,
            PreventDrop_Right
        }
        /// <summary>
        /// Command id that GetCommand casts into the CommandName slot; the three mix steps set it
        /// in their constructors and leave BZoneBaseFunctionName unset.
        /// </summary>
        public BasicFunction BaseFunctionName
        {
            get;
            set;
        }

        public BZoneBasicFunction BZoneBaseFunctionName
        {
            get;
            set;
        }


        public string[] FuntionArguments
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the arrays for one step; each subclass here builds a new list holding exactly
        /// one array per call.
        /// </summary>
        public abstract List<Int32[]> GetCommand();

        /// <summary>
        /// Text form defaults to an empty string; the subclasses below keep this default.
        /// </summary>
        public virtual String PrintData()
        {
            return "";
        }
    }

    /// <summary>
    /// Elution mix step; of the three mix steps it alone puts its wait time into the command, in
    /// Data3.
    /// </summary>
    class FunctionElutionMixAPI : FunctionBase
    {
        /// <summary>
        /// Volume after FunctionProcessor.CalculateVollume; stays 0 when the volume argument is not
        /// an integer, and GetCommand takes 0 to mean the named volume applies.
        /// </summary>
        public int nCalculatedVollume;
        public FunctionBase.PreDefineVolume preDefineVollume = default(FunctionBase.PreDefineVolume);
        public int nTime;
        public int nWait = 0;
        public int nDelayTime;
        public VelocityV velocity1;
        public VelocityV velocity2;

        /// <summary>
        /// Throws from Int32.Parse if times or Wait is not an integer, but bad volume or speed
        /// names do not throw: Enum.TryParse leaves those fields at 0.
        /// </summary>
        public FunctionElutionMixAPI(String volume, String times,String Wait, String Mspeed_1, String Mspeed_2)
        {
            BaseFunctionName = BasicFunction.ELUTION_MIX;
            // An integer string such as "150" takes this branch; a name such as "ELUTE_2" fails
            // integer parsing and sets preDefineVollume to 7, while "elute_2" fails the
            // case-sensitive match and leaves 0.
            if (int.TryParse(volume, out nCalculatedVollume))
            {
                nCalculatedVollume = FunctionProcessor.CalculateVollume(nCalculatedVollume);
            }
            else
            {
                Enum.TryParse<PreDefineVolume>(volume, out preDefineVollume);
            }
            nTime = Int32.Parse(times);
            nDelayTime = Int32.Parse(Wait);
            // Names match case-sensitively and numeric strings are accepted too: "Mspeed_1" and
            // "5" both give Mspeed_1 (5), while "mspeed_1" leaves VSLOW (0).
            Enum.TryParse<VelocityV>(Mspeed_1, out velocity1);
            Enum.TryParse<VelocityV>(Mspeed_2, out velocity2);

        }

        /// <summary>
        /// Builds a single ten-slot array; every slot not written below stays 0.
        /// </summary>
        public override List<int[]> GetCommand()
        {
            List<Int32[]> oReturn = new List<Int32[]>();

            Int32[] com = new Int32[10];
            com[(int)FunctionComPos.CommandName] = (Int32)BaseFunctionName;
            // Data1 ends up as the computed volume on either branch, which is 0 when the volume
            // came as a name.
            if (nCalculatedVollume != 0)
            {
                com[(int)FunctionComPos.Data1] = nCalculatedVollume;
            }
            else
            {
                com[(int)FunctionComPos.Data1] = 0;
            }
            com[(int)FunctionComPos.Data2] = nTime;
            // Branch picks the third Data4 byte: 0 after a numeric volume, the PreDefineVolume
            // value after a named one; with Mspeed_1, SLOW and ELUTE_2 the bytes are 5, 1, 7.
            if (nCalculatedVollume != 0)
            {
                com[(int)FunctionComPos.Data3] = nDelayTime;
                // ConvertIntArrayToAInt alone decides how the three bytes sit inside the Int32;
                // the speed values 0 to 9 each fit in one byte.
                com[(int)FunctionComPos.Data4] = FunctionProcessor.ConvertIntArrayToAInt(new Byte[] { (byte)velocity1, (byte)velocity2, 0 });
            }
            else
            {
                com[(int)FunctionComPos.Data3] = nDelayTime;
                com[(int)FunctionComPos.Data4] = FunctionProcessor.ConvertIntArrayToAInt(new Byte[] { (byte)velocity1, (byte)velocity2, (Byte)preDefineVollume });

            }

            oReturn.Add(com);
            return oReturn;
        }
    }
    /// <summary>
    /// MG mix step, with the same fields and parsing as the elution mix but command id MG_MIX and
    /// Data3 fixed at 0.
    /// </summary>
    class FunctionMGMixAPI : FunctionBase
    {
        public int nCalculatedVollume;
        public PreDefineVolume preDefineVollume = default(PreDefineVolume);
        public int nTime;
        public int nWait = 0;
        public int nDelayTime;
        public VelocityV velocity2;
        public VelocityV velocity1;

        /// <summary>
        /// Parses like FunctionElutionMixAPI, so Wait must still be an integer or Int32.Parse
        /// throws.
        /// </summary>
        public FunctionMGMixAPI(String volume, String times,String Wait, String Mspeed_1, String Mspeed_2)
        {
            BaseFunctionName = BasicFunction.MG_MIX;
            if (int.TryParse(volume, out nCalculatedVollume))
            {
                nCalculatedVollume = FunctionProcessor.CalculateVollume(nCalculatedVollume);
            }
            else
            {
                Enum.TryParse<PreDefineVolume>(volume, out preDefineVollume);
            }
            nTime = Int32.Parse(times);
            nDelayTime = Int32.Parse(Wait);
            Enum.TryParse<VelocityV>(Mspeed_1, out velocity1);
            Enum.TryParse<VelocityV>(Mspeed_2, out velocity2);

        }

        public override List<int[]> GetCommand()
        {
            List<Int32[]> oReturn = new List<Int32[]>();

            Int32[] com = new Int32[10];
            com[(int)FunctionComPos.CommandName] = (Int32)BaseFunctionName;
            if (nCalculatedVollume != 0)
            {
                com[(int)FunctionComPos.Data1] = nCalculatedVollume;
            }
            else
            {
                com[(int)FunctionComPos.Data1] = 0;
            }
            com[(int)FunctionComPos.Data2] = nTime;
            // Same packing rule as the elution mix: the third byte is 0 after a numeric volume and
            // the named volume otherwise.
            if (nCalculatedVollume != 0)
            {
                // Data3 is 0 on both branches of this step.
                com[(int)FunctionComPos.Data3] = 0;
                com[(int)FunctionComPos.Data4] = FunctionProcessor.ConvertIntArrayToAInt(new Byte[] { (byte)velocity1, (byte)velocity2, 0 });
            }
            else
            {
                com[(int)FunctionComPos.Data3] = 0;
                com[(int)FunctionComPos.Data4] = FunctionProcessor.ConvertIntArrayToAInt(new Byte[] { (byte)velocity1, (byte)velocity2, (Byte)preDefineVollume });

            }

            oReturn.Add(com);
            return oReturn;
        }
    }

    /// <summary>
    /// MG/EL mix step, laid out like FunctionMGMixAPI except for the command id MG_EL_MIX.
    /// </summary>
    class FunctionMGMGElMixAPI : FunctionBase
    {
        public int nCalculatedVollume;
        public PreDefineVolume preDefineVollume = default(PreDefineVolume);
        public int nTime;
        public int nWait = 0;
        public int nDelayTime;
        public VelocityV velocity1;
        public VelocityV velocity2;

        /// <summary>
        /// Same parsing and the same exceptions as the other two mix constructors.
        /// </summary>
        public FunctionMGMGElMixAPI(String volume, String times,String Wait, String Mspeed_1, String Mspeed_2)
        {
            BaseFunctionName = BasicFunction.MG_EL_MIX;
            if (int.TryParse(volume, out nCalculatedVollume))
            {
                nCalculatedVollume = FunctionProcessor.CalculateVollume(nCalculatedVollume);
            }
            else
            {
                Enum.TryParse<PreDefineVolume>(volume, out preDefineVollume);
            }
            nTime = Int32.Parse(times);
            nDelayTime = Int32.Parse(Wait);
            Enum.TryParse<VelocityV>(Mspeed_1, out velocity1);
            Enum.TryParse<VelocityV>(Mspeed_2, out velocity2);

        }

        public override List<int[]> GetCommand()
        {
            List<Int32[]> oReturn = new List<Int32[]>();

            Int32[] com = new Int32[10];
            com[(int)FunctionComPos.CommandName] = (Int32)BaseFunctionName;
            if (nCalculatedVollume != 0)
            {
                com[(int)FunctionComPos.Data1] = nCalculatedVollume;
            }
            else
            {
                com[(int)FunctionComPos.Data1] = 0;
            }
            com[(int)FunctionComPos.Data2] = nTime;
            // Only the third Data4 byte depends on the branch here; Data3 is 0 either way.
            if (nCalculatedVollume != 0)
            {
                com[(int)FunctionComPos.Data3] = 0;
                com[(int)FunctionComPos.Data4] = FunctionProcessor.ConvertIntArrayToAInt(new Byte[] { (byte)velocity1, (byte)velocity2, 0 });
            }
            else
            {
                com[(int)FunctionComPos.Data3] = 0;
                com[(int)FunctionComPos.Data4] = FunctionProcessor.ConvertIntArrayToAInt(new Byte[] { (byte)velocity1, (byte)velocity2, (Byte)preDefineVollume });

            }

            oReturn.Add(com);
            return oReturn;
        }
    }
}
