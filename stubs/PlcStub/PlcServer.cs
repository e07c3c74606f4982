// PLC stand-in: what the Modbus TCP and MC protocol servers share: a listener on 127.0.0.1, one thread per client,
// and reading an exact number of bytes.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PlcStub
{
    /// <summary>
    /// Start opens the listener and an accept thread; each client joins a locked list, is served on
    /// its own background thread, then closed and removed. Stop, valid only after Start, ends
    /// accepting and closes listed clients.
    /// </summary>
    public abstract class PlcServer
    {
        public readonly PlcMemory Memory;
        private readonly int m_Port;
        private TcpListener m_listener;
        private readonly List<TcpClient> m_clients = new List<TcpClient>();

        protected PlcServer(PlcMemory memory, int port)
        {
            Memory = memory;
            m_Port = port;
        }

        /// <summary>Clients connected now.</summary>
        public int ClientCount
        {
            get { lock (m_clients) return m_clients.Count; }
        }

        public void Start()
        {
            m_listener = new TcpListener(IPAddress.Loopback, m_Port);
            m_listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener.Stop();
            lock (m_clients)
                foreach (TcpClient c in m_clients)
                    c.Close();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    client.NoDelay = true;
                    lock (m_clients)
                        m_clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (System.ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                Serve(client.GetStream());
            }
            catch (IOException) { }
            catch (System.ObjectDisposedException) { }
            finally
            {
                client.Close();
                lock (m_clients)
                    m_clients.Remove(client);
            }
        }

        /// <summary>Answers the client's requests until it closes (a read returns null).</summary>
        protected abstract void Serve(NetworkStream stream);

        protected static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int got = 0; got < count;)
            {
                int n = stream.Read(buffer, got, count - got);
                if (n <= 0)
                    return null;
                got += n;
            }
            return buffer;
        }
    }
}
