/*
 * Builds one Read_OPTIC_Data command row with the function code in slot 0 and the CPosition code
 * parsed from the slot name in slot 1.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionReadOptic:FunctionBase
    {
        CPosition cPosition;
        public FunctionReadOptic(string szSlot)
        {
            this.BaseFunctionName = BasicFunction.Read_OPTIC_Data;
            // An unrecognised slot name leaves cPosition at its zero default, which is then sent.
            if (Enum.TryParse(szSlot, out this.cPosition))
            {
            }
        }
        public override List<int[]> GetCommand()
        {
            List<int[]> getBack = new List<int[]>();
            int[] arg = new int[10];
            arg[0]= (int)BaseFunctionName;    ;
            arg[1] = (int)cPosition;
            arg[2] = 0;
            arg[3] = 0;
            arg[4] = 0;
            getBack.Add(arg);
            return getBack;
        }
    }
}
