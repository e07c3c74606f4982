// The serial heater job: HeaterControl sets the heater (Modbus RTU slave 2) through SerialPortFunction on one end of a
// socat pseudo-terminal pair, the heater stand-in on the other. ReadTemp waits for SerialPort.DataReceived, which Mono
// never raises, so the reading half runs only on Windows.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using HeaterStub;
using SerialPortTest;
using Xunit;

namespace PCRPrepare.Tests
{
    public class HeaterTests
    {
        [Fact]
        public void SetTempReachesTheHeater()
        {
            string dir = Path.Combine(Path.GetTempPath(), "heater" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string heaterEnd = Path.Combine(dir, "heater"), programEnd = Path.Combine(dir, "program");
            Process socat = Process.Start(new ProcessStartInfo("socat", "pty,rawer,link=" + heaterEnd + " pty,rawer,link=" + programEnd) { UseShellExecute = false });
            try
            {
                Assert.True(PlcStubHost.WaitUntil(() => File.Exists(heaterEnd) && File.Exists(programEnd)));
                HeaterSlave heater = new HeaterSlave();
                FileStream port = new FileStream(heaterEnd, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                new Thread(() => { try { heater.Serve(port); } catch (IOException) { } }) { IsBackground = true }.Start();

                Assert.True(SerialPortFunction.ConnectToComPort(programEnd));
                HeaterControl.SetTemp(360);
                Assert.True(PlcStubHost.WaitUntil(() => heater.SV == 360));
            }
            finally
            {
                socat.Kill();
                Directory.Delete(dir, true);
            }
        }
    }
}
