/*
 * Turns an "ON" or "OFF" argument into one OPTICS_TACTTIME_LOG command row with 1 or 0 in slot 1.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionOpticsTactTimeLog:FunctionBase
    {
        enum ONOFF : int
        {
            OFF = 0,
            ON = 1,
        }
        ONOFF onoff;
        public FunctionOpticsTactTimeLog(string szONOFF)
        {
            BaseFunctionName = BasicFunction.OPTICS_TACTTIME_LOG;
            // A failed parse leaves onoff at its default, OFF, so unrecognised text sends 0.
            // Matching is case-sensitive, so "on" also gives OFF.
            if (Enum.TryParse(szONOFF, out onoff))
            {
            }
        }
        public override List<int[]> GetCommand()
        {
            List<int[]> getBack = new List<int[]>();
            int[] arg = new int[10];
            arg[0] = (int)BaseFunctionName;
            arg[1] = (int)onoff;
            arg[2] = 0;
            arg[3] = 0;
            arg[4] = 0;
            getBack.Add(arg);
            return getBack;
        }
    }
}
