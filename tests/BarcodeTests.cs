// Barcodes from the scanner: BarcodeFunction listens where HandBarcode points it (127.0.0.1 here, port 500) and
// raises each CRLF-ended code the scanner stand-in sends.
using System.Collections.Generic;
using System.Net.Sockets;
using BarcodeTest;
using Xunit;

namespace PCRPrepare.Tests
{
    public class BarcodeTests
    {
        // Kept open for the rest of the run: a scanner stays connected, and BarcodeFunction accepts only one.
        private static TcpClient s_scanner;

        [Fact]
        public void EachScannedCodeArrives()
        {
            List<string> codes = new List<string>();
            BarcodeFunction.ScanBarcodeHappened += codes.Add;
            try
            {
                BarcodeFunction.Connect("127.0.0.1");
                Assert.True(PlcStubHost.WaitUntil(() =>
                {
                    try { s_scanner = Scanner.Program.Connect("127.0.0.1", 500); return true; }
                    catch (SocketException) { return false; }
                }));
                Scanner.Program.Send(s_scanner, "S0001");
                Scanner.Program.Send(s_scanner, "000000000000012");
                Assert.True(PlcStubHost.WaitUntil(() => codes.Count == 2));
                Assert.Equal(new[] { "S0001", "000000000000012" }, codes);
            }
            finally
            {
                BarcodeFunction.ScanBarcodeHappened -= codes.Add;
            }
        }
    }
}
