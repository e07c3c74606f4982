/*
 * Builds the UV command: the on-time text is parsed with int.Parse, which throws on non-numeric
 * input, and sent unscaled in slot 1 under the UV code.
 */
using System.Collections.Generic;

namespace PCRPrepare
{
    internal class FunctionUV:FunctionBase
    {
        public int OnTime;
        public FunctionUV(string szOnTime)
        {
            BaseFunctionName = BasicFunction.UV;
            OnTime = int.Parse(szOnTime);
        }

        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            temp[0] = (int)BaseFunctionName;
            temp[1] = OnTime;
            temp[2] = 0;
            temp[3] = 0;
            temp[4] = 0;
            ret.Add(temp);
            return ret;
        }
    }
}
