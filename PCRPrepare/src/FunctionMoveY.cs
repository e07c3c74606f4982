/*
 * Encodes a Y-axis move as one ten-int command starting 1, 6. Constructing it also keeps
 * BZoneFunctionProcessor.CurrentY in program coordinates.
 */
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionMoveY : FunctionBase
    {
        public int Position;
        public int Velocity;

        public int[] PositionCode;
        public int[] VelocityCode;

        public FunctionMoveY(double Yposition, double YVelocity,MoveMode moveMode)
        {
            if (moveMode == MoveMode.Mechanical)
            {
                Position = (int)System.Math.Round(Yposition * 100);
                // Mechanical input is stored back as program Y by subtracting the third origin
                // offset.
                BZoneFunctionProcessor.CurrentY = Yposition - BZoneFunctionProcessor.OffsetOrigin[2];
            }
            else
            {
                // Program input becomes mechanical by adding the same offset: with offset 5 and Y
                // 10, Position is 1500 and CurrentY is 10.
                Position = (int)System.Math.Round((Yposition + BZoneFunctionProcessor.OffsetOrigin[2]) * 100);
                BZoneFunctionProcessor.CurrentY = Yposition;
            }
            // Velocity is truncated while position is rounded.
            Velocity = (int)(YVelocity * 100);

            PositionCode = FunctionProcessor.ConvetIntTo2Words(Position);
            VelocityCode = FunctionProcessor.ConvetIntTo2Words(Velocity);
        }


        public override List<int[]> GetCommand()
        {
            List<int[]> CommandList = new List<int[]>();
            CommandList.Add(new int[] { 1, 6, PositionCode[0], PositionCode[1], VelocityCode[0], VelocityCode[1], 0, 0, 0, 0 });

            return CommandList;
        }

        public override string PrintData()
        {
            return "MoveY：" + Position.ToString();
        }
    }
}
