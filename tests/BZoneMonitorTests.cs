// BZoneProcessMonitor against the PLC stand-in: a B zone command block sent and started, the step status and the
// user check passed on while it runs, and the finish read back with the NG flags per output and per sample.
using System;
using System.Collections.Generic;
using MODBUSTest;
using PLCCommunicateTool;
using PlcStub;
using Xunit;

namespace PCRPrepare.Tests
{
    public class BZoneMonitorTests
    {
        [Fact]
        public void RunIsSentStartedAndFinishesWithNgFlags()
        {
            PlcMemory mem = PlcStubHost.Memory;
            ModbusManager.Init();
            FX35ModbusCommunicateChannel ch = ModbusManager.modbusChannels[0];
            ch.ThreadingCMDList.Add(new ReadCMD(CMDType.MValue, 0, 200, "MonitorStatus"));
            ch.ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, 10, 1, "MonitorCurrentBasicFunction"));
            ch.ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, 70, 3, "MonitorIDStatus"));
            mem.Coil[PlcMemory.MBase + 112] = true;   // an A zone run before
            mem.HR[5001] = 1;                         // output 2 NG
            mem.HR[5096] = 1;                         // sample 1 NG
            mem.HR[5123] = 1;                         // output 124 (on the second plate) NG
            TimeSpan? finished = null;
            int[] status = null;
            bool userCheck = false;
            try
            {
                PlcStubHost.EnsureStarted();
                ModbusManager.Connect(0, 127, 0, 0, 1);
                ProcessMonitor.Init();
                BZoneProcessMonitor.Init();
                BZoneProcessMonitor.Finished += t => finished = t;
                BZoneProcessMonitor.ProcessStatusChanged += (s, sub) => status = new[] { s, sub };
                BZoneProcessMonitor.RequireUserCheck += () => userCheck = true;

                List<int[]> block = FunctionProcessor.ConvertListFunciotnBaseToIntArray(BZoneFunctionProcessor.GotoZero());
                Assert.True(BZoneProcessMonitor.SendCmdCodeToPLC(block));
                BZoneProcessMonitor.TotalCommand = block;
                ch.WriteDValue(7, block.Count);
                BZoneProcessMonitor.CycleStart();
                mem.HR[70] = (int)BZoneFunctionProcessor.PCRStatus.PutPreMix;
                mem.HR[62] = 2;
                // D10 is the word the MonitorCurrentBasicFunction poll reads; this code there is
                // what raises RequireUserCheck.
                mem.HR[10] = (int)BasicFunction.USER_CODE_PremixCheck;

                Assert.True(PlcStubHost.WaitUntil(() => finished != null && status != null && status[0] == 2 && userCheck, 10000));
                // Rows go in 10 words apiece from R0 (HR 9000), so the first row's first word sits
                // there.
                Assert.Equal(block[0][0], mem.HR[PlcMemory.RBase]);
                Assert.False(mem.Coil[PlcMemory.MBase + 112]);
                // D5001 comes back as output index 1, D5096 as sample index 0 and D5123 as output
                // index 123.
                Assert.Equal(new[] { false, true }, new[] { BZoneProcessMonitor.isOutputRunNG[0], BZoneProcessMonitor.isOutputRunNG[1] });
                Assert.True(BZoneProcessMonitor.isSampleRunNG[0]);
                Assert.Equal(192, BZoneProcessMonitor.isOutputRunNG.Length);
                Assert.True(BZoneProcessMonitor.isOutputRunNG[123]);
                Assert.Equal(new[] { 2, 2 }, status);
                Assert.True(userCheck);
            }
            finally
            {
                BZoneProcessMonitor.isRunFinished = false;
                if (ch.IsConnected)
                    PlcStubHost.Close(ch);
                mem.HR[5001] = 0;
                mem.HR[5096] = 0;
                mem.HR[5123] = 0;
                mem.HR[70] = 0;
                mem.HR[62] = 0;
                mem.HR[10] = 0;
            }
        }
    }
}
