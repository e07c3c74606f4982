/*
 * Turns a DividerDirection into one ten-int command with opcode 61, sending the enum's integer
 * value as its only parameter.
 */
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionSeperateMove:FunctionBase
    {
        /// <summary>
        /// Kept as the enum so PrintData shows the member name; it is cast to int only in
        /// GetCommand.
        /// </summary>
        public DividerDirection Direction;
        public FunctionSeperateMove(DividerDirection dividerDirection)
        {
            Direction = dividerDirection;
        }

        public override List<int[]> GetCommand()
        {
            List<int[]> CommandList = new List<int[]>();

            CommandList.Add(new int[] { 61, (int)Direction, 0, 0, 0, 0, 0, 0, 0, 0 });

            return CommandList;
        }

        public override string PrintData()
        {
            return "FunctionSeperateMove：" + Direction.ToString();
        }
    }
}
