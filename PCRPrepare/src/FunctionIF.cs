/*
 * Represents an IF step or its closing IFEND marker. For IF, the constructor maps the variable
 * name to an IFVarible code and parses the comparison value. GetCommand emits one ten-int row with
 * the value in slot 1 and the variable code in slot 2, while IFEND rows carry only the function
 * code. PrintData renders the step as text.
 */
using PLCCommunicateTool;
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionIF:FunctionBase
    {
        public enum IFVarible:int
        {
            DNase = 3,
            SAMPLE = 4,
            BUFFER = 5,
            OPTICS_Mode = 18,
            Internal_Control = 19,
            SENCOND_RUN =20,
            IS_SAMPLE_NG = 21,
            MOTOR_TEST = 20000

        }
        public int Value;
        IFVarible m_iFVarible;
        public IFVarible IFVaribleType
        { 
            get{return m_iFVarible;}
        }
        public FunctionIF(string szVariable,string szValue)
        {
            if (szVariable == "END")
            { 
                BaseFunctionName = BasicFunction.IFEND;
            }
            else
            {
                BaseFunctionName = BasicFunction.IF;
                // Enum.TryParse also takes numeric text, so "4" selects SAMPLE. An unknown name
                // leaves the variable code 0 and skips parsing, so Value stays 0.
                if (Enum.TryParse(szVariable, out m_iFVarible))
                {
                    Value = int.Parse(szValue);
                }
            }
        }
        public override List<int[]> GetCommand()
       {
           List<int[]> getBack = new List<int[]>();
           int[] arg = new int[10];
           if (BaseFunctionName == BasicFunction.IF)
           {
               arg[0] = (int)BaseFunctionName;
               arg[1] = Value;
               arg[2] = (int)IFVaribleType;
               arg[3] = 0;
               arg[4] = 0;
               getBack.Add(arg);
           }
           else
           {
               arg[0] = (int)BaseFunctionName;
               arg[1] = 0;
               arg[2] = 0;
               arg[3] = 0;
               arg[4] = 0;
               getBack.Add(arg);
           }
           return getBack;
       }
        public override string PrintData()
        {
            // Example: variable SAMPLE with value 1 prints "IF SAMPLE 1".
            return "IF " + this.m_iFVarible.ToString() + " " + this.Value.ToString();
        }
    }
}
