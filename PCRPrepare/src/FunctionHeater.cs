/*
 * Builds one Heater command row from a set temperature, a leave temperature and a time. Both
 * temperatures go through the linear calibration ProcessMonitor.TempCoeA and TempCoeB and are sent
 * in tenths in slots 2 and 3; the time, also multiplied by 10, goes in slot 4.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionHeater : FunctionBase
    {
        public int SetTemp;
        public int LeaveTemp;
        public int Times;

        public FunctionHeater(string setTemp, string leaveTemp, string szTimes)
        {
            BaseFunctionName = BasicFunction.Heater;
            // The calibrated value is scaled by 10 to tenths of a degree. With A = 1 and B = 0, "65.7" gives
            // 657.
            SetTemp = (int)Math.Round((double.Parse(setTemp) * ProcessMonitor.TempCoeA + ProcessMonitor.TempCoeB)*10);
            LeaveTemp = (int)Math.Round((double.Parse(leaveTemp) * ProcessMonitor.TempCoeA + ProcessMonitor.TempCoeB)*10); 
            // int.Parse accepts whole numbers only, so "30" becomes 300 while "1.5" throws.
            Times = int.Parse(szTimes)*10;
        }
        public override List<int[]> GetCommand()
        {
            List<int[]> getBack = new List<int[]>();
            int[] arg = new int[10];
            arg[0] = (int)BaseFunctionName;
            arg[1] = 0;
            arg[2] = SetTemp;
            arg[3] = LeaveTemp;
            arg[4] = Times;
            arg[5] = 0;
            getBack.Add(arg);
            return getBack;
        }
    }
}
