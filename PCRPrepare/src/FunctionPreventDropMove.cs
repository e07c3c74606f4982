/*
 * Turns a PreventDropPosition into one ten-int command with opcode 60, sending the enum's integer
 * value as its only parameter.
 */
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionPreventDropMove:FunctionBase
    {
        public int Direction;
        public FunctionPreventDropMove(PreventDropPosition preventDropPosition)
        {
            // Stored as the underlying integer, so PrintData shows a number rather than the member
            // name.
            Direction = (int)preventDropPosition;
        }

        public override List<int[]> GetCommand()
        {
            List<int[]> CommandList = new List<int[]>();

            CommandList.Add(new int[] { 60, Direction, 0, 0, 0, 0, 0, 0, 0, 0 });

            return CommandList;
        }

        public override string PrintData()
        {
            return "FunctionPreventDropMove：" + Direction.ToString();
        }
    }
}
