// The serial heater job as Home joins it: the PLC channel polls the run's line (D9) and basic function (D10),
// HeaterControl's handler is subscribed to the poll replies, and the heater (Modbus RTU slave 2) on one end of a
// socat pseudo-terminal pair, the heater stand-in on the other, follows them. HeaterControl.ConnectToHeater opens the
// first port GetPortNames lists, which never lists a pty, so the test opens the program's end itself. ReadTemp waits
// for SerialPort.DataReceived, which Mono never raises, so the reading half runs only on Windows.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using HeaterStub;
using MODBUSTest;
using PLCCommunicateTool;
using PlcStub;
using SerialPortTest;
using Xunit;

namespace PCRPrepare.Tests
{
    public class HeaterTests
    {
        [Fact]
        public void HeaterFollowsTheRunThroughHomesPoll()
        {
            string dir = Path.Combine(Path.GetTempPath(), "heater" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string heaterEnd = Path.Combine(dir, "heater"), programEnd = Path.Combine(dir, "program");
            Process socat = Process.Start(new ProcessStartInfo("socat", "pty,rawer,link=" + heaterEnd + " pty,rawer,link=" + programEnd) { UseShellExecute = false });
            PlcMemory mem = PlcStubHost.Memory;
            mem.HR[7] = 5;
            mem.HR[9] = 2;
            mem.HR[10] = (ushort)BasicFunction.Heater;
            mem.HR[11] = 600;
            ModbusManager.Init();
            CommunicateBase ch = ModbusManager.modbusChannels[(int)BasePage.ModelType.AZone];
            ch.ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, 9, 1, "MonitorCurrentLine"));
            ch.ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, 10, 1, "MonitorCurrentBasicFunction"));
            try
            {
                Assert.True(PlcStubHost.WaitUntil(() => File.Exists(heaterEnd) && File.Exists(programEnd)));
                HeaterSlave heater = new HeaterSlave();
                FileStream port = new FileStream(heaterEnd, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                new Thread(() => { try { heater.Serve(port); } catch (IOException) { } }) { IsBackground = true }.Start();

                ModbusManager.Connect((int)BasePage.ModelType.AZone, 127, 0, 0, 1);
                Assert.True(ch.IsConnected);
                Assert.True(SerialPortFunction.ConnectToComPort(programEnd));
                ch.ThreadingCMDResponseCallback += HeaterControl.ModbusChannel_ThreadingCMDResponseCallback;

                // A Heater step sets the heater to D11; the run's line reaching D7 sets it back to 36.0 °C.
                Assert.True(PlcStubHost.WaitUntil(() => heater.SV == 600));
                mem.HR[10] = 0;
                mem.HR[9] = 5;
                Assert.True(PlcStubHost.WaitUntil(() => heater.SV == 360));
            }
            finally
            {
                ch.ThreadingCMDResponseCallback -= HeaterControl.ModbusChannel_ThreadingCMDResponseCallback;
                if (ch.IsConnected)
                    PlcStubHost.Close(ch);
                mem.HR[7] = mem.HR[9] = mem.HR[10] = mem.HR[11] = 0;
                socat.Kill();
                Directory.Delete(dir, true);
            }
        }
    }
}
