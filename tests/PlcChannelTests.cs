// The three PLC channel classes against the in-process stand-in (PlcStubHost): each job through the channel,
// checked at the address the channel's own map gives in the stand-in's memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PLCCommunicateTool;
using PlcStub;
using Xunit;

namespace PCRPrepare.Tests
{
    public class PlcChannelTests
    {
        /// <summary>A connected channel of one kind, with where it puts each device in the stand-in's memory.</summary>
        private sealed class Link : IDisposable
        {
            public readonly CommunicateBase Ch;
            public readonly PlcMemory Mem = PlcStubHost.Memory;
            public readonly List<bool> Reports = new List<bool>();
            public readonly bool Delta;
            /// <summary>Device numbers used by this kind start here, so kinds sharing a map don't see each other's values.</summary>
            public readonly int O;
            private bool m_closed;

            /// <summary>fillPollLists runs before Connect, as Home fills its poll lists before connecting.</summary>
            public Link(string kind, Action<Link> fillPollLists = null)
            {
                Delta = kind == "delta";
                PlcStubHost.EnsureStarted().Delta = Delta;
                Ch = NewChannel(kind);
                Ch.ConnectChangeCallback += Reports.Add;
                O = kind == "modbus" ? 0 : Delta ? 1000 : 2000;
                fillPollLists?.Invoke(this);
                PlcStubHost.Connect(Ch);
            }

            public static CommunicateBase NewChannel(string kind) => kind == "modbus" ? new FX35ModbusCommunicateChannel()
                : kind == "delta" ? (CommunicateBase)new DELTACommunicateChannel() : new FX35CommunicateChannel();

            public int D(int n) => Delta ? (n < 4096 ? 4096 : 32768) + n : n;
            public int R(int n) => PlcMemory.RBase + n;
            public int M(int n) => Delta ? (n < 1536 ? 2048 : 43520) + n : PlcMemory.MBase + n;
            public bool[] XTable => Delta ? Mem.Coil : Mem.DI;
            public int X(int n) => Delta ? 1024 + n : n;
            public int Y(int n) => Delta ? 1280 + n : n;

            public void Close()
            {
                if (!m_closed)
                    PlcStubHost.Close(Ch);
                m_closed = true;
            }

            public void Dispose()
            {
                Close();
                PlcStubHost.EnsureStarted().Delta = false;
            }
        }

        [Theory]
        [InlineData("modbus")]
        [InlineData("delta")]
        [InlineData("mc")]
        public void Connect_reports_the_connection_through_ConnectChangeCallback_and_Close_ends_it(string kind)
        {
            using (Link l = new Link(kind))
            {
                Assert.True(l.Ch.IsConnected);
                Assert.Equal(new[] { true }, l.Reports);
                PlcServer server = kind == "mc" ? (PlcServer)PlcStubHost.Mc : PlcStubHost.EnsureStarted();
                l.Ch.ReadDValue(l.O, 1); // answered, so the stand-in counts this client
                int clients = server.ClientCount;
                l.Close();
                Assert.False(l.Ch.IsConnected);
                Assert.True(PlcStubHost.WaitUntil(() => server.ClientCount < clients));
            }
        }

        /// <summary>MC: a refused connection was reported connected. Modbus and Delta: Close after a failed Connect threw.
        /// Delta: ReadParamList threw while not connected.</summary>
        [Theory]
        [InlineData("modbus")]
        [InlineData("delta")]
        [InlineData("mc")]
        public void A_refused_Connect_is_reported_and_the_channel_can_still_be_read_and_closed(string kind)
        {
            PlcStubHost.EnsureStarted();
            CommunicateBase ch = Link.NewChannel(kind);
            List<bool> reports = new List<bool>();
            ch.ConnectChangeCallback += reports.Add;
            ch.Connect(127, 0, 0, 2); // this machine, where nothing listens: the stand-in listens on 127.0.0.1 alone
            Assert.False(ch.IsConnected);
            Assert.Equal(new[] { false }, reports);
            Assert.Equal(new int[2], ch.ReadParamList(0, 2));
            PlcStubHost.Close(ch);
        }

        /// <summary>Delta: a list write (base 4096) was not seen by a read (base 46001). MC: a negative word went out as 8 hex digits and was lost, and read back unsigned.</summary>
        [Theory]
        [InlineData("modbus")]
        [InlineData("delta")]
        [InlineData("mc")]
        public void D_and_R_words_read_and_write(string kind)
        {
            using (Link l = new Link(kind))
            {
                int o = l.O;
                l.Ch.WriteDValue(o + 20, 1234);
                Assert.Equal(1234, l.Mem.HR[l.D(o + 20)]);
                l.Ch.WriteDValueList(o + 21, new[] { 5, 6 });
                Assert.Equal(new[] { 1234, 5, 6 }, l.Ch.ReadDValue(o + 20, 3));
                l.Mem.HR[l.D(o + 30)] = 777;
                Assert.Equal(777, l.Ch.ReadDValue(o + 30, 1)[0]);
                l.Ch.WriteDValue(o + 24, -5);
                l.Ch.WriteDValueList(o + 25, new[] { -6, 7 });
                Assert.Equal(new[] { -5, -6, 7 }, l.Ch.ReadDValue(o + 24, 3));
                if (l.Delta)
                    return; // the Delta channel has no R
                l.Ch.WriteRValue(o + 1, 11);
                l.Ch.WriteRValueList(o + 2, new[] { 12, 13 });
                Assert.Equal(new ushort[] { 11, 12, 13 }, l.Mem.HR.Skip(l.R(o + 1)).Take(3));
                l.Mem.HR[l.R(o + 5)] = 99;
                Assert.Equal(99, l.Ch.ReadRValue(o + 5, 1)[0]);
            }
        }

        /// <summary>MC: writing M100 wrote a whole word and cleared M101..M115.</summary>
        [Theory]
        [InlineData("modbus")]
        [InlineData("delta")]
        [InlineData("mc")]
        public void M_X_Y_bits_read_and_write(string kind)
        {
            using (Link l = new Link(kind))
            {
                int o = l.O;
                l.Mem.Coil[l.M(o + 101)] = true;
                l.Ch.WriteMValue(o + 100, true);
                Assert.True(l.Mem.Coil[l.M(o + 100)]);
                Assert.True(l.Mem.Coil[l.M(o + 101)]);
                Assert.Equal(new[] { true, true, false }, l.Ch.ReadMValue(o + 100, 3).Take(3));
                l.Ch.WriteMValue(o + 100, false);
                Assert.Equal(new[] { false, true }, new[] { l.Mem.Coil[l.M(o + 100)], l.Mem.Coil[l.M(o + 101)] });

                l.XTable[l.X(o + 3)] = true;
                l.Mem.Coil[l.Y(o + 5)] = true;
                Assert.Equal(new[] { false, false, false, true, false }, l.Ch.ReadXValue(o, 5).Take(5));
                Assert.Equal(new[] { false, false, false, false, false, true }, l.Ch.ReadYValue(o, 6).Take(6));
            }
        }

        /// <summary>Delta and MC: ReadParamList gave 13392 for 210000 and was wrong below 0; MC WriteParam sent 210000 in a malformed frame;
        /// WriteParam and WriteParamList did not split a negative value (Delta read -5 back as 65531, MC lost the write).
        /// With the poll lists empty, as a library caller may leave them, MC calls waited up to minutes for the poll thread.</summary>
        [Theory]
        [InlineData("modbus")]
        [InlineData("delta")]
        [InlineData("mc")]
        public void Params_32bit_single_and_list(string kind)
        {
            using (Link l = new Link(kind))
            {
                int o = l.O;
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                l.Ch.WriteParam(o + 40, 210000);
                Assert.Equal(210000, l.Ch.ReadParam(o + 40));
                int[] values = { 210000, 100000, 70000, 5 };
                l.Ch.WriteParamList(o + 42, values);
                Assert.Equal(values, l.Ch.ReadParamList(o + 42, 4));
                l.Mem.HR[l.D(o + 50)] = 0xFFFB; // -5, low word first
                l.Mem.HR[l.D(o + 51)] = 0xFFFF;
                Assert.Equal(-5, l.Ch.ReadParam(o + 50));
                Assert.Equal(new[] { 5, -5 }, l.Ch.ReadParamList(o + 48, 2));
                l.Ch.WriteParam(o + 52, -5);
                Assert.Equal(-5, l.Ch.ReadParam(o + 52));
                int[] negatives = { -210000, 5, -1 };
                l.Ch.WriteParamList(o + 54, negatives);
                Assert.Equal(negatives, l.Ch.ReadParamList(o + 54, 3));
                Assert.InRange(watch.ElapsedMilliseconds, 0, 1000);
            }
        }

        [Theory]
        [InlineData("modbus")]
        [InlineData("delta")]
        [InlineData("mc")]
        public void Strings_in_D_and_R(string kind)
        {
            using (Link l = new Link(kind))
            {
                int o = l.O;
                l.Ch.WriteStringToD(o + 60, 4, "AB12");
                Assert.Equal('A' | 'B' << 8, l.Mem.HR[l.D(o + 60)]);
                Assert.Equal("AB12", l.Ch.ReadStringFromD(o + 60, 4));
                if (l.Delta)
                    return; // the Delta channel has no R
                l.Ch.WriteStringToR(o + 20, "XY", 2);
                Assert.Equal('X' << 8 | 'Y', l.Mem.HR[l.R(o + 20)]);
                Assert.Equal("XY  ", l.Ch.ReadStringFromR(o + 20, 2));
            }
        }

        [Theory]
        [InlineData("modbus")]
        [InlineData("delta")]
        [InlineData("mc")]
        public void Polling_lists_raise_their_callbacks_until_Close(string kind)
        {
            ReadCMD polled = null, single = null, param = null, x = null;
            // The lists are filled before Connect, as Home does: an Add while the poll thread runs can hand it a null entry.
            Action<Link> fillPollLists = l =>
            {
                l.Mem.HR[l.D(l.O + 70)] = 42;
                l.Mem.Coil[l.M(l.O + 71)] = true;
                l.Mem.HR[l.D(l.O + 74)] = 0xFFFB; // -5, low word first
                l.Mem.HR[l.D(l.O + 75)] = 0xFFFF;
                l.XTable[l.X(l.O + 6)] = true;
                l.Ch.ThreadingCMDResponseCallback += c => { if (c.Message == "poll") polled = c; else if (c.Message == "param") param = c; else x = c; };
                l.Ch.SingleCMDResponseCallback += c => single = c;
                l.Ch.ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, l.O + 70, 1, "poll"));
                l.Ch.ThreadingCMDList.Add(new ReadCMD(CMDType.Param, l.O + 74, 1, "param"));
                l.Ch.ThreadingCMDList.Add(new ReadCMD(CMDType.XValue, l.O + 6, 1, "x"));
                l.Ch.SingleCMDList.Add(new ReadCMD(CMDType.MValue, l.O + 71, 1, "once"));
                l.Ch.SingleWriteCMDList.Add(new WriteCMD(CMDType.DValue, l.O + 72, new[] { 9 }, "write"));
            };
            using (Link l = new Link(kind, fillPollLists))
            {
                int o = l.O;

                Assert.True(PlcStubHost.WaitUntil(() => polled != null && single != null && l.Mem.HR[l.D(o + 72)] == 9));
                Assert.Equal(42, ((int[])polled.result)[0]);
                Assert.True(PlcStubHost.WaitUntil(() => param != null && x != null));
                Assert.Equal(new[] { -5 }, (int[])param.result);
                Assert.True(((bool[])x.result)[0]);
                Assert.True(((bool[])single.result)[0]);
                Assert.True(PlcStubHost.WaitUntil(() => l.Ch.SingleCMDList.Count == 0 && l.Ch.SingleWriteCMDList.Count == 0));
                Assert.Equal(3, l.Ch.ThreadingCMDList.Count);

                l.Close();
                l.Ch.SingleWriteCMDList.Add(new WriteCMD(CMDType.DValue, o + 73, new[] { 8 }, "after close"));
                Thread.Sleep(1500);
                Assert.Equal(0, l.Mem.HR[l.D(o + 73)]);
            }
        }
    }
}
