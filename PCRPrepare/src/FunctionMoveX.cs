/*
 * Encodes an X-axis move as one ten-int command: 1, 5, position words, velocity words, then zero
 * padding. The target is a machine coordinate scaled by 100. The constructor also updates
 * BZoneFunctionProcessor.CurrentX, so the order in which moves are constructed decides the shared
 * coordinate state.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionMoveX:FunctionBase
    {
        public int Position;
        public int Velocity;

        public int[] PositionCode;
        public int[] VelocityCode;

        public FunctionMoveX(double Xposition, double XVelocity,MoveMode moveMode)
        {
            if (moveMode == MoveMode.Program)//程序坐标
            {
                // The conversion takes a full point, so the C and Y values left by earlier
                // constructed moves take part in it.
                double currentC = BZoneFunctionProcessor.CurrentC;
                double currentY = BZoneFunctionProcessor.CurrentY;
                double[] realPos = BZoneFunctionProcessor.ConvertFormOriginPointToRealMachine(new double[] { Xposition, currentC, currentY });

                Position = (int)Math.Round(realPos[0] * 100);
                BZoneFunctionProcessor.CurrentX = Xposition;
            }
            else
            {
                Position = (int)Math.Round(Xposition * 100);
                // Any mode other than Program treats the input as mechanical and records program X
                // by subtracting the first origin offset.
                BZoneFunctionProcessor.CurrentX = Xposition - BZoneFunctionProcessor.OffsetOrigin[0];
            }
            Velocity = (int)(XVelocity * 100);

            PositionCode = FunctionProcessor.ConvetIntTo2Words(Position);
            VelocityCode = FunctionProcessor.ConvetIntTo2Words(Velocity);
        }

        public override List<int[]> GetCommand()
        {
            List<int[]> CommandList = new List<int[]>();

            CommandList.Add(new int[] { 1, 5, PositionCode[0], PositionCode[1], VelocityCode[0], VelocityCode[1], 0, 0, 0, 0 });

            return CommandList;
        }

        public override string PrintData()
        {
            return "MoveX：" + Position.ToString();
        }
    }
}
