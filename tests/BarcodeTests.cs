// Barcodes from the scanner: BarcodeFunction listens where HandBarcode points it (127.0.0.1 here, port 500) and
// raises each CRLF-ended code the scanner stand-in sends; in blood-tube mode HandBarcode checks each read against
// the PLC's tube count in D158 (the stand-in's scan count rule).
using System.Collections.Generic;
using System.Net.Sockets;
using BarcodeTest;
using MODBUSTest;
using PLCCommunicateTool;
using Xunit;

namespace PCRPrepare.Tests
{
    public class BarcodeTests
    {
        // Kept open for the rest of the run: a scanner stays connected, and BarcodeFunction accepts only one.
        private static TcpClient s_scanner;

        private static TcpClient ConnectScanner()
        {
            if (s_scanner == null)
            {
                BarcodeFunction.Connect("127.0.0.1");
                Assert.True(PlcStubHost.WaitUntil(() =>
                {
                    try { s_scanner = Scanner.Program.Connect("127.0.0.1", 500); return true; }
                    catch (SocketException) { return false; }
                }));
            }
            return s_scanner;
        }

        [Fact]
        public void EachScannedCodeArrives()
        {
            List<string> codes = new List<string>();
            BarcodeFunction.ScanBarcodeHappened += codes.Add;
            try
            {
                TcpClient scanner = ConnectScanner();
                Scanner.Program.Send(scanner, "S0001");
                Scanner.Program.Send(scanner, "000000000000012");
                Assert.True(PlcStubHost.WaitUntil(() => codes.Count == 2));
                Assert.Equal(new[] { "S0001", "000000000000012" }, codes);
            }
            finally
            {
                BarcodeFunction.ScanBarcodeHappened -= codes.Add;
            }
        }

        /// <summary>
        /// HandBarcode's primary-tube scan, its steps followed on the program's channel (the handler lives in the WPF
        /// page): Loaded writes M418 on; each read raises the PC count and compares it with D158 ("Please Slow Down
        /// and ReScan again" when they differ), else fills the focused tube and focus moves to the next; every read is
        /// answered with M417 off; Rescan writes D158 = 0 and M417 off, zeroes the count and focuses tube 1.
        /// </summary>
        [Fact]
        public void PrimaryTubeCodesLandInConsecutiveTubes()
        {
            ModbusManager.Init();
            FX35ModbusCommunicateChannel ch = PlcStubHost.Connect(ModbusManager.modbusChannels[0]);
            SampleSourceData.InitSampleData(2);
            int nBarcodeIbitCount = 0, nTube = 0, nReads = 0;
            List<string> messages = new List<string>();
            BarcodeFunction.ScanBarcodeDelegate onScan = text =>
            {
                nBarcodeIbitCount++;
                int nIbit = ch.ReadDValue(158, 1)[0];
                if (nIbit != nBarcodeIbitCount)
                    messages.Add("Please Slow Down and ReScan againIbit=" + nIbit + "PC COUNT" + nBarcodeIbitCount);
                else
                    SampleSourceData.Members[nTube++].BloodTubeBarcode = text;
                ch.WriteMValue(417, false);
                nReads++;
            };
            BarcodeFunction.ScanBarcodeHappened += onScan;
            try
            {
                TcpClient scanner = ConnectScanner();
                ch.WriteMValue(418, true);
                Scanner.Program.Send(scanner, "P0001");
                Scanner.Program.Send(scanner, "P0002");
                Assert.True(PlcStubHost.WaitUntil(() => nReads == 2));
                Assert.Empty(messages);
                Assert.Equal(new[] { "P0001", "P0002" }, new[] { SampleSourceData.Members[0].BloodTubeBarcode, SampleSourceData.Members[1].BloodTubeBarcode });

                ch.WriteDValue(158, 0);
                ch.WriteMValue(417, false);
                nBarcodeIbitCount = nTube = 0;
                Scanner.Program.Send(scanner, "P0003");
                Assert.True(PlcStubHost.WaitUntil(() => nReads == 3));
                Assert.Empty(messages);
                Assert.Equal("P0003", SampleSourceData.Members[0].BloodTubeBarcode);
            }
            finally
            {
                BarcodeFunction.ScanBarcodeHappened -= onScan;
                ch.WriteMValue(418, false);
                PlcStubHost.Close(ch);
            }
        }
    }
}
