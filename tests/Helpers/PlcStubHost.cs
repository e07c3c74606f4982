// Shared in-process PLC stand-in for the whole test run: Modbus TCP on 127.0.0.1:502 and MC 3E ASCII on
// 127.0.0.1:8000 over one PlcMemory, seeded with Home's start values and the shipped machine set-up
// (stubs/PlcStub/MachineSetup.txt, copied beside the tests), never with D1510..D1519.
// The channels keep their socket and poll thread in statics, so tests run one at a time (attribute below).
using System;
using System.Diagnostics;
using System.Threading;
using PLCCommunicateTool;
using PlcStub;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PCRPrepare.Tests
{
    public static class PlcStubHost
    {
        public const int ModbusPort = 502;
        public const int McPort = 8000;

        private static readonly object s_gate = new object();
        private static ModbusServer s_modbus;
        private static McServer s_mc;

        /// <summary>Starts both servers once per process and returns the Modbus one (its Memory is shared with Mc).</summary>
        public static ModbusServer EnsureStarted()
        {
            lock (s_gate)
            {
                if (s_modbus == null)
                {
                    PlcMemory memory = new PlcMemory();
                    foreach (string seed in PlcMemory.HomeSeeds)
                        memory.Seed(seed);
                    memory.SeedFile("MachineSetup.txt");
                    ModbusServer modbus = new ModbusServer(memory, ModbusPort);
                    modbus.Start();
                    s_mc = new McServer(memory, McPort);
                    s_mc.Start();
                    s_modbus = modbus;
                }
                return s_modbus;
            }
        }

        public static PlcMemory Memory => EnsureStarted().Memory;

        public static McServer Mc
        {
            get { EnsureStarted(); return s_mc; }
        }

        /// <summary>Starts the stand-in if needed and connects the channel to 127.0.0.1.</summary>
        public static T Connect<T>(T channel) where T : CommunicateBase
        {
            EnsureStarted();
            channel.Connect(127, 0, 0, 1);
            return channel;
        }

        /// <summary>
        /// Closes the channel and waits for its poll thread to end: the channel classes keep the poll thread in a
        /// static field, and a thread still ending when the next test connects aborts that connection's thread.
        /// </summary>
        public static void Close(CommunicateBase channel)
        {
            Thread poll = (Thread)channel.GetType().GetField("m_KeepCommunicate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            channel.Close();
            poll?.Join(3000);
        }

        /// <summary>Polls the condition every 20 ms; false if it is still not met after timeoutMs.</summary>
        public static bool WaitUntil(Func<bool> condition, int timeoutMs = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
