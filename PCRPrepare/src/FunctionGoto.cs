/*
 * Builds a jump command: the line-number text is parsed to an int and sent in slot 1 under the
 * GOTO code.
 */
using System.Collections.Generic;

namespace PCRPrepare
{
    internal class FunctionGoto : FunctionBase
    {
        public int nLineNo;    // second parameter means number of line
        public FunctionGoto(string szLineNo)
        {
            BaseFunctionName = BasicFunction.GOTO;
            // int.Parse throws a FormatException for non-numeric text.
            nLineNo = int.Parse(szLineNo);
        }

        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            temp[0] = (int)BaseFunctionName;
            temp[1] = nLineNo;
            temp[2] = 0;
            temp[3] = 0;
            temp[4] = 0;
            ret.Add(temp);
            return ret;
        }
    }
}
