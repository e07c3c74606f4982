/*
 * Builds the command that moves to an anti-drip position. The text names a PreventDropPosition,
 * whose numeric value goes out in slot 1 under MOVE_PreventDropPosition, with slots 2 onward at 0.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    /// <summary>
    /// 防滴防漏位置
    /// </summary>
    internal   class FunctionPreventDrop : FunctionBase
    {
        PreventDropPosition m_PositionID;

        /// <summary>
        /// 放滴防漏位置函数
        /// </summary>
        /// <param name="szPreventDropPositiion"></param>
        public FunctionPreventDrop(string szPreventDropPositiion)
        {
            BaseFunctionName = BasicFunction.MOVE_PreventDropPosition;
            // Text that does not parse leaves m_PositionID at the enum default of 0.
            Enum.TryParse(szPreventDropPositiion, out m_PositionID);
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
