/*
 * Builds a step that moves the ME up or down. The constructor parses an MEUpDown enum name, and
 * GetCommand emits one ten-int frame with its numeric value in slot 1.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionMEupdown:FunctionBase
    {
        public int MEUpDownPositionCode = 0;
        MEUpDown m_MEUpDown = new MEUpDown();


        public FunctionMEupdown(string MEUpDown)
        {
            // If the name does not parse, neither BaseFunctionName nor the position code is
            // assigned here.
            if (Enum.TryParse(MEUpDown, out m_MEUpDown))
            {
                BaseFunctionName = BasicFunction.ME_UP_Down;
                MEUpDownPositionCode = (int)m_MEUpDown;
            }

        }
        public override List<int[]> GetCommand()
        {
            List<int[]> FuntionCommand = new List<int[]>();

            int[] a1 = new int[10];
            a1[0] = (int)BaseFunctionName;
            a1[1] = MEUpDownPositionCode;
            a1[2] = 0;
            a1[3] = 0;
            a1[4] = 0;
            
            FuntionCommand.Add(a1);
            return FuntionCommand;

        }
    }
}
