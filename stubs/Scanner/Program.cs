// Barcode scanner stand-in, run as a process: a TCP client that connects to the address and port the program
// listens on (HandBarcode/BarcodeFunction: appSettings BarcodeListenIp, port 500) and sends each code given on
// the command line as "CODE\r\n", one write per code with a pause between, as a scanner sends one code per scan.
// Usage: Scanner.exe HOST PORT CODE...
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Scanner
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("Usage: Scanner.exe HOST PORT CODE...");
                return 2;
            }
            using (TcpClient client = Connect(args[0], int.Parse(args[1])))
            {
                for (int i = 2; i < args.Length; i++)
                    Send(client, args[i]);
            }
            return 0;
        }

        public static TcpClient Connect(string host, int port)
        {
            return new TcpClient(host, port);
        }

        /// <summary>Sends one code with its CRLF, then waits as between two scans.</summary>
        public static void Send(TcpClient client, string code)
        {
            byte[] data = Encoding.ASCII.GetBytes(code + "\r\n");
            client.GetStream().Write(data, 0, data.Length);
            Thread.Sleep(200);
        }
    }
}
