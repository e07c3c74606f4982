// Home's PLC polling: the commands Home adds to ModbusManager's channel come back through
// ThreadingCMDResponseCallback holding what the PLC (stand-in) holds, under the Message texts Home switches on.
using System.Collections.Concurrent;
using MODBUSTest;
using PLCCommunicateTool;
using PlcStub;
using Xunit;

namespace PCRPrepare.Tests
{
    public class HomeTests
    {
        [Fact]
        public void PollingDeliversAlarmStatusAndDoor()
        {
            PlcMemory mem = PlcStubHost.Memory;
            int door = PlcMemory.MBase + (int)DeviceChannel.M_Address.DoorSensor;
            mem.HR[474] = 12;
            mem.HR[475] = 3;
            mem.Coil[PlcMemory.MBase + 142] = true;
            mem.Coil[door] = true;

            ModbusManager.Init();
            CommunicateBase ch = ModbusManager.modbusChannels[(int)BasePage.ModelType.AZone];
            ch.ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, 474, 1, "MonitorAlarm"));
            ch.ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, 475, 1, "MonitorWarning"));
            // Reads M0..M199, so index 142 of the result is M142.
            ch.ThreadingCMDList.Add(new ReadCMD(CMDType.MValue, 0, 200, "MonitorStatus"));
            ch.ThreadingCMDList.Add(new ReadCMD(CMDType.MValue, (int)DeviceChannel.M_Address.DoorSensor, 1, "MonitorDoorStatus"));
            ConcurrentDictionary<string, object> got = new ConcurrentDictionary<string, object>();
            // The callback runs on the channel's poll thread, hence the concurrent dictionary.
            // Keying by Message lets repeated polls overwrite, so Count reaches 4 only once every
            // command has answered.
            ch.ThreadingCMDResponseCallback += cmd => got[cmd.Message] = cmd.result;
            try
            {
                // Connecting starts the poll thread that runs the four queued reads.
                ModbusManager.Connect((int)BasePage.ModelType.AZone, 127, 0, 0, 1);
                Assert.True(ch.IsConnected);
                Assert.True(PlcStubHost.WaitUntil(() => got.Count == 4));
                Assert.Equal(12, ((int[])got["MonitorAlarm"])[0]);
                Assert.Equal(3, ((int[])got["MonitorWarning"])[0]);
                Assert.True(((bool[])got["MonitorStatus"])[142]);
                Assert.True(((bool[])got["MonitorDoorStatus"])[0]);
            }
            finally
            {
                // Close also waits for the poll thread, so the next test's connection is not
                // disturbed.
                if (ch.IsConnected)
                    PlcStubHost.Close(ch);
                mem.HR[474] = 0;
                mem.HR[475] = 0;
                mem.Coil[PlcMemory.MBase + 142] = false;
                mem.Coil[door] = false;
            }
        }
    }
}
