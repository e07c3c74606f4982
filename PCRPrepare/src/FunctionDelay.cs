/*
 * Turns a delay step into one ten-int command row carrying the Delay function code in slot 0 and
 * the parsed delay time in slot 1.
 */
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionDelay:FunctionBase
    {
        public int DelayTime;
        public int nWait = 0;
        public FunctionDelay(string szDelayTime)
        {
            BaseFunctionName = BasicFunction.Delay;
            // int.Parse throws on empty or non-numeric text, so a bad delay fails at construction.
            DelayTime = int.Parse(szDelayTime);
        }
        public override List<int[]> GetCommand()
        {
            List<int[]> getBack = new List<int[]>();
			int[] arg = new int[10];
			arg[0] = (int)(BaseFunctionName);
			arg[1] = DelayTime;
			arg[2] = 0;
			arg[3] = 0;
			arg[4] = 0;
			getBack.Add(arg);
            return getBack;
        }
    }
}
