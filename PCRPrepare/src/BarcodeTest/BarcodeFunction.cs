/*
 * Receives barcode text over TCP. Connect stores an IP and starts a thread that listens on port
 * 500 at that address and accepts one client. For each received chunk, the thread raises
 * ScanBarcodeHappened with the text before the chunk's first CRLF. When the client closes or any
 * exception occurs, ScannerDisconnected is raised and both sockets are closed. Disconnect aborts
 * the thread and disposes the sockets. Both events are raised on the listening thread, not on the
 * caller's thread.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BarcodeTest
{
    public static class BarcodeFunction
    {
        public delegate void ScanBarcodeDelegate(string text);
        public delegate void ScannerDisconnect();

        public static event ScanBarcodeDelegate ScanBarcodeHappened;
        public static event ScannerDisconnect ScannerDisconnected;

        private static IPAddress serverIP = IPAddress.Parse("127.0.0.1");
        private static IPEndPoint serverFullAddr;
        private static Thread listenThread = null;
        private static Socket sock;
        private static Socket newSocket;

        private static string m_szIP = null;

        public static void Connect(string szIP)
        {
            m_szIP = szIP;
            listenThread = new Thread(new ThreadStart(BeginListen));
            listenThread.Start();
        }

        public static void Disconnect()
        {
            if (listenThread != null)
            {
                listenThread.Abort();
                listenThread = null;
                if (sock != null && sock.Connected) sock.Disconnect(true);
                sock?.Dispose();
                if (newSocket != null && newSocket.Connected) newSocket.Disconnect(true);
                newSocket?.Dispose();
                sock = null;
                newSocket = null;
            }
        }

        static void BeginListen()
        {
            try
            {
                // Parse throws on a malformed m_szIP, and the catch then reports it as a
                // disconnect.
                serverIP = IPAddress.Parse(m_szIP);
                serverFullAddr = new IPEndPoint(serverIP, 500);
                sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                sock.Bind(serverFullAddr);
                string receiveString = String.Empty;

                sock.Listen(5);

                newSocket = sock.Accept();

                while (true)
                {
                    Byte[] temBytes = new Byte[1024];
                    int index = newSocket.Receive(temBytes);
                    // Receive returns 0 when the client shuts down its side, which ends the loop
                    // normally.
                    if (index == 0) break;

                    // Each read of up to 1024 bytes is decoded on its own. Text after the first
                    // CRLF, and any chunk with no CRLF, is dropped. For example,
                    // "AB12\r\nCD34\r\n" arriving in one read raises only "AB12".
                    receiveString = System.Text.Encoding.Default.GetString(temBytes, 0, index);

                    int tail = receiveString.IndexOf("\r\n");
                    if ((receiveString != null) && (tail != -1))
                    {
                        ScanBarcodeHappened?.Invoke(receiveString.Substring(0, tail));
                    }
                }
                if (ScannerDisconnected != null) ScannerDisconnected();
            }
            catch
            {
                if (ScannerDisconnected != null) ScannerDisconnected();
            }
            finally
            {
                newSocket?.Close();
                sock?.Close();
            }
        }

    }
}
