/*
 * Builds the command that moves to a divider position. The constructor parses the text as a
 * DividerPosition, and GetCommand sends its numeric value in slot 1 under MOVE_DividerPosition.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    /// <summary>
    /// 接样品的位置
    /// </summary>
    internal class FunctionDevider:FunctionBase
    {

        DividerPosition m_PositionID;

        /// <summary>
        /// 接样品位置函数
        /// </summary>
        /// <param name="szDividerPositiion"></param>
        public FunctionDevider(string szDividerPositiion)
        {
            BaseFunctionName = BasicFunction.MOVE_DividerPosition;        
            // Text that does not parse leaves m_PositionID at the enum default of 0.
            Enum.TryParse(szDividerPositiion, out m_PositionID);
        }

        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            temp[0] = (int)BaseFunctionName;
            temp[1] = (int)m_PositionID;
            temp[2] = 0;
            temp[3] = 0;
            temp[4] = 0;
            ret.Add(temp);
            return ret;
        }
    }
}
