/*
 * Builds a D2 lamp switching step from two strings, an on/off enum name and a delay. GetCommand
 * packs them into one ten-int frame.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionD2Lamp:FunctionBase
    {
        public int DelayTime = 0; 
        public int LampOnOffCode = 0;
        LAMPOnOff m_LampOnOff = new LAMPOnOff();


        public FunctionD2Lamp(string LampOnOff, string LampDelayTime)
        {
            // If the name does not parse, none of the fields are assigned here, so the frame
            // carries whatever defaults remain. int.Parse throws on a non-numeric delay.
            if (Enum.TryParse<LAMPOnOff>(LampOnOff, out m_LampOnOff))
            {
                BaseFunctionName = BasicFunction.D2Lamp;
                LampOnOffCode = (int)m_LampOnOff;
                DelayTime = int.Parse(LampDelayTime);
            }
        }
        public override List<int[]> GetCommand()
        {
            List<int[]> FuntionCommand = new List<int[]>();
            int[] a1 = new int[10];
            a1[0] = (int)BaseFunctionName;
            // Slot 1 holds the enum's numeric value and slot 2 holds the delay as parsed.
            a1[1] = LampOnOffCode;
            a1[2] = DelayTime;
            a1[3] = 0;
            a1[4] = 0;
            
            FuntionCommand.Add(a1);
            return FuntionCommand;
        }
    }
}
