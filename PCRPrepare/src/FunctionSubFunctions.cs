/*
 * Represents a call to a sub-routine built from nested steps. Setting Sub_API records the routine
 * and fills argDefine with the argument names it expects, such as volume and times. GetCommand
 * wraps the rows of every step in functionBases, in list order, between a Call_Comment header row
 * and a trailer row whose slot 0 is 26.
 */
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionSubFunctions:FunctionBase
    {
        public FunctionSubFunctions()
        {
            BaseFunctionName = BasicFunction.Call_Comment;
        }
        enum SubFuntionName:int
        { 
            NONE=0,
            WASH_1_API,
            WASH_1_W9_API,
            WASH_2_API,
            WASH_3_API,
            WASH_4_API,
            WASH_5_API,
            WASH_6_API,
            WASH_7_API,
            WASH_8_API,
            WASH_9_API,
            TAKE_BEADS_API,
            ELUTE_HEAT_API,
            ELUTE_VELSLOW_40_API,
            ELUTE_VELSLOW_API,
            ELUTE_W4TIP_TRIS_API,
            ELUTE_W4TIP_WATER_API,
            ELUTE_WATER_API,
            OPTICS_C_Move_S1,
            OPTICS_D2LAMP,
            OPTICS_GET_REFERENCE,
            OPTICS_MEASURE,
            OPTICS_MEASURE_W4T_ELU,
            PERFORATE_API,
            TIP_DANCE_API,
            TIP_REJECT_API,
            TIP2_REJECT_API,
            TIP2_TAKE_API,
            TIP3_REJECT_API,
            TIP3_TAKE_API,
            TIP4_REJECT_API,
            TIP4_TAKE_API,
            WASH_MG_WELL_1000_API,
            WASH_MG_WELL_EB_API,
            ELUTION_API,
            MG_EL_MIX_API,
            MG_MIX_API,
            MG_WASH_API,
            MIX_API,
            MIX_HIGH_API,
            RINSE_API
        }
        /// <summary>
        /// Child steps whose rows go between header and trailer. It must be assigned before
        /// GetCommand, which throws on a null list.
        /// </summary>
        public List<FunctionBase> functionBases { get; set; }
        Sub_API m_sub_API;
        public Sub_API Sub_API
        {
            get { return m_sub_API; }
            set
            {
                m_sub_API = value;
                // The case groups decide the argument list. The long first group and
                // ELUTION_API/ELUTE_HEAT_API take volume and times, and TAKE_BEADS_API takes
                // volume only. MG_EL_MIX_API and MIX_HIGH_API add two speeds, MG_MIX_API,
                // MG_WASH_API and MIX_API add a wait before the speeds, and RINSE_API adds
                // SPEED_V. A value outside these cases leaves argDefine as it was, keeping the
                // list from an earlier assignment.
                switch (value)
                {
                    case PCRPrepare.Sub_API.WASH_MG_WELL_1000_API:
                    case PCRPrepare.Sub_API.WASH_MG_WELL_EB_API:
                    case PCRPrepare.Sub_API.TIP_REJECT_API:
                    case PCRPrepare.Sub_API.TIP2_REJECT_API:
                    case PCRPrepare.Sub_API.TIP2_TAKE_API:
                    case PCRPrepare.Sub_API.TIP3_REJECT_API:
                    case PCRPrepare.Sub_API.TIP3_TAKE_API:
                    case PCRPrepare.Sub_API.TIP4_REJECT_API:
                    case PCRPrepare.Sub_API.TIP4_TAKE_API:
                    case PCRPrepare.Sub_API.ELUTE_WATER_API:
                    case PCRPrepare.Sub_API.ELUTE_W4TIP_TRIS_API:
                    case PCRPrepare.Sub_API.ELUTE_W4TIP_WATER_API:
                    case PCRPrepare.Sub_API.ELUTE_VELSLOW_API:
                    case PCRPrepare.Sub_API.ELUTE_VELSLOW_40_API:
                    case PCRPrepare.Sub_API.OPTICS_C_Move_S1:
                    case PCRPrepare.Sub_API.OPTICS_D2LAMP:
                    case PCRPrepare.Sub_API.OPTICS_GET_REFERENCE:
                    case PCRPrepare.Sub_API.OPTICS_MEASURE:
                    case PCRPrepare.Sub_API.OPTICS_MEASURE_W4T_ELU:
                    case PCRPrepare.Sub_API.WASH_1_API:
                    case PCRPrepare.Sub_API.WASH_1_W9_API:
                    case PCRPrepare.Sub_API.WASH_2_API:
                    case PCRPrepare.Sub_API.WASH_3_API:
                    case PCRPrepare.Sub_API.WASH_4_API:
                    case PCRPrepare.Sub_API.WASH_5_API:
                    case PCRPrepare.Sub_API.WASH_6_API:
                    case PCRPrepare.Sub_API.WASH_7_API:
                    case PCRPrepare.Sub_API.WASH_8_API:
                    case PCRPrepare.Sub_API.WASH_9_API:
                    case PCRPrepare.Sub_API.TIP_DANCE_API:
                    case PCRPrepare.Sub_API.PERFORATE_API:
                        // Each assignment creates a fresh array, so editing argDefine does not
                        // affect later assignments.
                        this.argDefine = new string[2] {"volume", "times"};
                        break;
                    case PCRPrepare.Sub_API.TAKE_BEADS_API:
                        this.argDefine = new string[1] { "volume" };
                        break;
                    case PCRPrepare.Sub_API.ELUTION_API:
                    case PCRPrepare.Sub_API.ELUTE_HEAT_API:
                        this.argDefine = new string[2] { "volume", "times"};
                        break;
                    case PCRPrepare.Sub_API.MG_EL_MIX_API:
                    case PCRPrepare.Sub_API.MIX_HIGH_API:
                        this.argDefine = new string[4] { "volume", "times", "Mspeed_1", "Mspeed_2" };
                        break;
                    case PCRPrepare.Sub_API.MG_MIX_API:
                    case PCRPrepare.Sub_API.MG_WASH_API:
                    case PCRPrepare.Sub_API.MIX_API:
                        this.argDefine = new string[5] { "volume", "times", "Wait", "Mspeed_1", "Mspeed_2" };
                        break;
                    case PCRPrepare.Sub_API.RINSE_API:
                        this.argDefine = new string[3] { "volume", "times", "SPEED_V" };
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Argument names for the current routine, in order; null until Sub_API is set to one of
        /// the listed cases.
        /// </summary>
        public string[] argDefine;
        public override List<int[]> GetCommand()
        {
            List<int[]> getBack = new List<int[]>();
            // The header holds only the Call_Comment code in slot 0; slots 1 to 9 stay at the
            // array's zero default.
            int[] Head=new int[10];
            Head[0] = (int)BaseFunctionName;
            Head[1] = 0;
            Head[2] = 0;
            Head[3] = 0;
            Head[4] = 0;
            getBack.Add(Head);
            // Children may yield several rows each. With one FunctionSubDisplay child, which
            // yields five, the result has seven rows counting header and trailer.
            for(int i=0;i<functionBases.Count;i++)
            {
                List<int[]> data= functionBases[i].GetCommand();
                for(int j=0;j<data.Count;j++)
                {
                    getBack.Add(data[j]);
                }
            }
            // A new array is needed because the header array is already in getBack; writing into
            // it would overwrite the header row.
            Head = new int[10];
            Head[0] = 26;
            Head[1] = 0;
            Head[2] = 0;
            Head[3] = 0;
            Head[4] = 0;
            getBack.Add(Head);
            return getBack;
        }    
    }
}
