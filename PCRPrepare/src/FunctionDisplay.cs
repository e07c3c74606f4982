/*
 * Turns display text into five command frames. The text is fixed to 90 ASCII bytes and split into
 * five rows of 18 bytes. Each row is packed as nine 16-bit words behind its own function code.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PCRPrepare
{
    class FunctionDisplay:FunctionBase
    {
        public FunctionDisplay(string szDisplayContent)
        {
            BaseFunctionName = BasicFunction.DISPLAY;
            DisplayText = szDisplayContent;
        }
       public String DisplayText { get; set; }

       public override List<int[]> GetCommand()
       {
           byte[] TextBytes = new byte[90];
           byte[] SourceBytes = Encoding.ASCII.GetBytes(DisplayText);
           List<int[]> FuntionCommand = new List<int[]>();

           // Padding with spaces (32) leaves short text with blank cells; any text past 90 bytes
           // is cut off.
           for (int i = 0; i < TextBytes.Length; i++)
               TextBytes[i] = 32;
           for (int i = 0; i < SourceBytes.Length && i < TextBytes.Length; i++)
               TextBytes[i] = SourceBytes[i];

           for (int row = 0; row < 5; row++)
           {
               int[] a1 = new int[10];
               // Each row gets its own code, DISPLAY through DISPLAY+4.
               a1[0] = (int)BaseFunctionName + row;
               for (int word = 1; word < a1.Length; word++)
               {
                   int offset = row * 18 + (word - 1) * 2;
                   // The high byte comes first, so text "AB" gives row 0, word 1 = 65*256+66 =
                   // 16706.
                   a1[word] = TextBytes[offset] * 256 + TextBytes[offset + 1];
               }
               FuntionCommand.Add(a1);
           }
           return FuntionCommand;
       }
    }
}
