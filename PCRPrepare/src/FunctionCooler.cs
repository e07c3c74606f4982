/*
 * Builds the cooler on/off command. The text argument is parsed as a CollerOnOff name or number,
 * and its value goes in slot 1 under the COOLER code.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    internal class FunctionCooler : FunctionBase
    {
        public int CollerOnOffCode;

        CollerOnOff m_OnOff;

        /// <summary>
        /// 制冷开关
        /// </summary>
        /// <param name="szOn"></param>
        public FunctionCooler(string szOn)
        {
            // Both fields are set only when parsing succeeds; otherwise they keep their defaults.
            if (Enum.TryParse(szOn, out m_OnOff))
            {
                BaseFunctionName = BasicFunction.COOLER;
                CollerOnOffCode = (int)m_OnOff;
            }
        }

        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            temp[0] = (int)BaseFunctionName;
            temp[1] = CollerOnOffCode;
            temp[2] = 0;
            temp[3] = 0;
            temp[4] = 0;
            ret.Add(temp);
            return ret;
        }
    }
    
}
