/*
 * Builds one Start_OPTIC_MEASURE command row from a light-type name, a slot name, a delay and a
 * next-or-finish name. Both constructors parse the same arguments, and the second also stores a
 * manual flag. GetCommand writes the slot code to slot 1, the light-type code (15, 16 or 17 for
 * the named types) to slot 2 and the delay to slot 3.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionOpticMeasure : FunctionBase
    {
        enum LightType : int
        {
            GET_DARK = 15,
            GET_REFERENCE = 16,
            GET_SAMPLE = 17
        }
        enum NextOrFinshed : int
        {
            NEXT = 0,
            FINISH = 1
        }
        private LightType lightType;
        private CPosition cPosition;
        private NextOrFinshed nextOrFinshed;
        private int nDelay;
        private bool m_ismanual = false;
        public FunctionOpticMeasure(string szLightType,string szSlot,string arg3,string szNextOrFinish)
        {
            this.BaseFunctionName = BasicFunction.Start_OPTIC_MEASURE;
            // An unknown name leaves each enum at its zero default, which for lightType names no
            // member. Only the delay is strict, because int.Parse throws on non-numeric text.
            Enum.TryParse(szLightType, out this.lightType);
            Enum.TryParse(szSlot,out this.cPosition);
            Enum.TryParse(szNextOrFinish, out this.nextOrFinshed);
            this.nDelay = int.Parse(arg3);
        }
        public FunctionOpticMeasure(string szLightType, string szSlot, string arg3, string szNextOrFinish, bool isMaunal)
        {
            this.BaseFunctionName = BasicFunction.Start_OPTIC_MEASURE;
            Enum.TryParse(szLightType, out this.lightType);
            Enum.TryParse(szSlot, out this.cPosition);
            Enum.TryParse(szNextOrFinish, out this.nextOrFinshed);
            this.nDelay = int.Parse(arg3);
            this.m_ismanual = isMaunal;
        }
        public override List<int[]> GetCommand()
        {
            List<int[]> getBack = new List<int[]>();
            int[] arg = new int[10];
            arg[0] = (int)BaseFunctionName;
            arg[1] = (int)cPosition;
            arg[2] = (int)lightType;
            arg[3] = nDelay;
            arg[4] = 0;
            getBack.Add(arg);
            return getBack;
        }
    }
}
