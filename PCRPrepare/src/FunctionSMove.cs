/*
 * Builds the two ten-int controller records for one combined X, Y and V move from three position
 * names and a single speed name. The constructor does all the lookups: each name is parsed into
 * its enum, whose value indexes the matching FunctionProcessor position or speed table, and each
 * result is split into a word pair by ConvetIntTo2Words. It also totals nAxisBit as it goes.
 * GetCommand only copies the stored pairs into the records, so the constructor must have filled
 * all six codes first.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    /// <summary>
    /// Multi-axis move. Word 62 carries the speeds, and word 63 carries the positions. nAxisBit
    /// marks the axes with a position: X = 1, Y = 2, V = 4, so X and V give 5.
    /// </summary>
    class FunctionSMove : FunctionBase
    {
        public int[] XPositionCode;
        public int[] YPositionCode;
        public int[] VPositionCode;
        public int[] XVelocityCode;
        public int[] YVelocityCode;
        public int[] VVelocityCode;
        XPosition m_xPosition;
        YPosition m_yPosition;
        VPosition m_vPosition;
        VelocityX m_Xvelocity;
        VelocityY m_Yvelocity;
        VelocityV m_Vvelocity;
        public int nAxisBit = 0;
        public FunctionSMove(string PositionX,string PositionY,string PositionV,string Velocity)
        {
            // Each matched axis adds its bit exactly once below, so the mask cannot count an axis
            // twice; for example, X and Y matched with V unmatched gives 1 + 2 = 3.
            nAxisBit = 0;
            // The same speed text must parse in all three velocity enums. An axis whose parse
            // fails keeps a null code, and GetCommand then throws NullReferenceException.
            if (Enum.TryParse(Velocity, out m_Xvelocity))
            {
                XVelocityCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AXSpeed[(int)m_Xvelocity]);
            }
            if (Enum.TryParse(Velocity, out m_Yvelocity))
            {
                YVelocityCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AYSpeed[(int)m_Yvelocity]);
            }
            if (Enum.TryParse(Velocity, out m_Vvelocity))
            {
                VVelocityCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVSpeed[(int)m_Vvelocity]);
            }
            // These five V names contain spaces, so VPosition can never parse them. They are
            // mapped here to fixed AVposition slots instead. Any other PositionV leaves
            // VPositionCode null at this point.
            switch (PositionV)
            {
                case "V_Get TIP":
                    VPositionCode=FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVposition[5]);
                    break;
                case "V_200_10ul POS":
                    VPositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVposition[14]);
                    break;
                case "V_200_100ul POS":
                    VPositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVposition[15]);
                    break;
                case "V_200_55ul POS":
                    VPositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVposition[16]);
                    break;
                case "V_200_spit_45ul POS":
                    VPositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVposition[17]);
                    break;
            }
            
            // An axis name that fails to parse sends position 0 with its bit clear.
            if (Enum.TryParse(PositionX, out m_xPosition))
            {
                // The XPosition value is used directly as an index into AXposition, so the enum
                // order and the table order must match.
                XPositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AXposition[(int)m_xPosition]);
                nAxisBit += 1;
            }
            else
            {
                
                // Two zero words give the controller position 0 for this axis, and its bit stays
                // clear.
                XPositionCode = new int[2];
            }
            if (Enum.TryParse(PositionY, out m_yPosition))
            {
                YPositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AYposition[(int)m_yPosition]);
                nAxisBit += 2;
            }
            else
            {
                
                YPositionCode = new int[2];
            }
            if (Enum.TryParse(PositionV, out m_vPosition))
            {
                VPositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVposition[(int)m_vPosition]);
                nAxisBit += 4;
            }
            else
            {
                
                // A non-null code at this point came from the spaced-name switch above. It still
                // marks V as moving, so bit 4 is added here rather than in the parse branch.
                if (VPositionCode == null)
                    VPositionCode = new int[2];
                else
                    nAxisBit += 4;
            }
        }
        /// <summary>
        /// New arrays are built on every call, so repeated calls return equal records that do not
        /// share storage.
        /// </summary>
        public override List<int[]> GetCommand()
        {
            List<int[]> getBack = new List<int[]>();
            // Indexes 8 and 9 of both records are never set and stay 0 by array default.
            int[] args1 = new int[10];
			// Both words carry the same axis mask. Each value fills two consecutive ints.
			args1[0] = 62;
			args1[1] = nAxisBit;
			args1[2] = XVelocityCode[0];
			args1[3] = XVelocityCode[1];
			args1[4] = YVelocityCode[0];
			args1[5] = YVelocityCode[1];
			args1[6] = VVelocityCode[0];
			args1[7] = VVelocityCode[1];
			getBack.Add(args1);
			int[] args2 = new int[10];
			args2[0] = 63;
			args2[1] = nAxisBit;
			args2[2] = XPositionCode[0];
			args2[3] = XPositionCode[1];
			args2[4] = YPositionCode[0];
			args2[5] = YPositionCode[1];
			args2[6] = VPositionCode[0];
			args2[7] = VPositionCode[1];
			getBack.Add(args2);
            return getBack;
        }
    }
}
