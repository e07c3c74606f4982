/*
 * Builds one ten-int command with opcode 14 that carries a tube-bottom position, a velocity and a
 * point ID. The position and velocity are scaled by 100 and encoded as two words each by
 * FunctionProcessor.ConvetIntTo2Words.
 */
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionFliudDetect:FunctionBase
    {
        public int Velocity;
        public int ID;
        public int TubeBottomPosition;

        private int[] TubeBottomPositionCode;
        private int[] VelocityCode;

        public FunctionFliudDetect(int nPointID, double velocity, double BottomPosition)
        {
            // The cast truncates rather than rounds, so 1.239 gives 123, while the bottom position
            // below would round 1.239 to 124.
            Velocity = (int)(velocity * 100);
            ID = nPointID;
            TubeBottomPosition = (int)System.Math.Round(BottomPosition * 100);
        }

        public override List<int[]> GetCommand()
        {
            TubeBottomPositionCode = FunctionProcessor.ConvetIntTo2Words(TubeBottomPosition);
            VelocityCode = FunctionProcessor.ConvetIntTo2Words(Velocity);

            List<int[]> CommandList = new List<int[]>();
            // Layout: opcode, bottom-position words, velocity words, ID, then four zero words.
            CommandList.Add(new int[] { 14, TubeBottomPositionCode[0], TubeBottomPositionCode[1],
                                        VelocityCode[0], VelocityCode[1],ID, 0, 0, 0, 0});
            return CommandList;
        }

        public override string PrintData()
        {
            return "FliudDetect: ID=" + ID.ToString();
        }
    }
}
