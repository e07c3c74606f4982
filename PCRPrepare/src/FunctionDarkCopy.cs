/*
 * Builds the single command row for the dark copy step: a ten-int array whose slot 0 holds the
 * DARK_COPYALL function code and whose other slots stay zero.
 */
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionDarkCopy:FunctionBase
    {
        public FunctionDarkCopy(string szSlot)
        {
            BaseFunctionName = BasicFunction.DARK_COPYALL;
         }
        public override List<int[]> GetCommand()
        {
            List<int[]> getBack = new List<int[]>();
            int[] arg = new int[10];
			arg[0] = (int)BaseFunctionName;
			arg[1] = 0;
			arg[2] = 0;
			arg[3] = 0;
			arg[4] = 0;
			getBack.Add(arg);
            return getBack;
        }
    }
}
