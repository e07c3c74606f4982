/*
 * Parses a loop step: the text "END" yields a FOREND marker, and anything else yields a FOR whose
 * bound is a literal count or a named FORVarible. GetCommand emits one ten-int row with the
 * function code, the count in slot 1 and, for FOR rows, the variable code in slot 2.
 */
using PLCCommunicateTool;
using System;
using System.Collections.Generic;
namespace PCRPrepare
{
    class FunctionFOR:FunctionBase
    {
        public enum FORVarible:int
        {
            Time= 11,
        }
        public int TargetValue;
        public FORVarible FORVaribleType;
        public FunctionFOR(string szEndValue)
        {
            if (szEndValue == "END")
            {
             BaseFunctionName = BasicFunction.FOREND;
            }
            else
            {
                BaseFunctionName = BasicFunction.FOR;
                TargetValue = 0;
                // Example: "3" gives TargetValue 3 and variable code 0, the enum default, which
                // names no member; "Time" gives TargetValue 0 and code 11. Text matching neither
                // leaves both at 0.
                if (int.TryParse(szEndValue, out TargetValue))
                {
                    FORVaribleType = default(FORVarible);
                }
                else if (Enum.TryParse(szEndValue, out FORVaribleType))
                {
                    TargetValue = 0;
                 }
            }
               

        }
       public override List<int[]> GetCommand() 
       {
           List<int[]> getBack = new List<int[]>();
           int[] arg = new int[10];
           if (BaseFunctionName == BasicFunction.FOR)
           {
               arg[0] = (int)BaseFunctionName;
               arg[1] = TargetValue;
               arg[2] = (int)FORVaribleType;
               arg[3] = 0;
               arg[4] = 0;
               getBack.Add(arg);
           }
           else
           {
               arg[0] = (int)BaseFunctionName;
               arg[1] = TargetValue;
               arg[2] = 0;
               arg[3] = 0;
               arg[4] = 0;
               getBack.Add(arg);

           }
           return getBack;
       }
       
    }
}
