/*
 * Encodes display text as five command rows. The text is converted to ASCII, cut or space-padded
 * to 90 bytes and split into five 18-byte chunks. Row i carries the function code plus i in slot 0
 * and nine words in slots 1 to 9, each packing two characters with the first in the high byte.
 */
using System.Collections.Generic;
using System.Text;

namespace PCRPrepare
{
    class FunctionSubDisplay : FunctionBase
    {
        public string DisplayText
        {
            get;
            set;
        }
        public FunctionSubDisplay(string szDisplayContent)
        {
            BaseFunctionName = BasicFunction.SUBDISPLAY;
            DisplayText = szDisplayContent;
        }
        public override List<int[]> GetCommand()
        {
            byte[] displayByte = new byte[90];
            // Encoding.ASCII turns non-ASCII characters into '?', and a null DisplayText throws
            // here.
            byte[] textByte=Encoding.ASCII.GetBytes(DisplayText);
            List<int[]> getBack = new List<int[]>();
            for(int i=0;i<displayByte.Length;i++)
            {
                displayByte[i] = (byte)' ';
            }
            for(int i=0;i<textByte.Length && i<displayByte.Length;i++)
            {
                displayByte[i] = textByte[i];
            }
            for (int i = 0; i < 5; i++)
            {
                int[] arg = new int[10];
				for (int j = 0; j < arg.Length; j++)
				{
					arg[j] = 8224;
				}
				arg[0] = (int)BaseFunctionName + i;
				// Row i reads bytes 18*i to 18*i+17; for example, a chunk beginning "AB" gives 65
				// * 256 + 66 = 16706 in slot 1.
				arg[1] = displayByte[i * 18] * 256 + displayByte[18 * i + 1];
				arg[2] = displayByte[i * 18 + 2] * 256 + displayByte[18 * i + 3];
				arg[3] = displayByte[i * 18 + 4] * 256 + displayByte[18 * i + 5];
				arg[4] = displayByte[i * 18 + 6] * 256 + displayByte[18 * i + 7];
				arg[5] = displayByte[i * 18 + 8] * 256 + displayByte[18 * i + 9];
				arg[6] = displayByte[i * 18 + 10] * 256 + displayByte[18 * i + 11];
				arg[7] = displayByte[i * 18 + 12] * 256 + displayByte[18 * i + 13];
				arg[8] = displayByte[i * 18 + 14] * 256 + displayByte[18 * i + 15];
				arg[9] = displayByte[i * 18 + 16] * 256 + displayByte[18 * i + 17];
                getBack.Add(arg);
            }
            return getBack;
        }
    }
}
