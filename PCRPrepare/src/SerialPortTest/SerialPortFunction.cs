/*
 * Talks to a serial device with CRC-checked frames. ConnectToComPort opens the named port at
 * 115200 baud, 8 data bits, no parity and one stop bit. SendData appends a two-byte CRC to a frame
 * and writes it. GetData sends a command, then polls until the reply gathered by PortDataReceived
 * stops growing. m_ReceivedData is shared between the caller's thread and the port's event thread,
 * and GetData clears it before each send.
 */
using System;
using System.IO.Ports;
using System.Linq;

namespace SerialPortTest
{
    public static class SerialPortFunction
    {
        private static SerialPort m_SerialPortList;
        static private byte[] m_ReceivedData = null;
        static private bool m_isReceive = false;

        public static string[] GetSerialPorts()
        {
            return SerialPort.GetPortNames();
        }

        public static Boolean ConnectToComPort(string szComPort)
        {
            try
            {
                // The old port is closed before a new one is opened, so only one port is held at a
                // time. If Open throws, the field keeps the new, unopened port and false is
                // returned.
                if (m_SerialPortList != null)
                    m_SerialPortList.Close();
                m_SerialPortList = new SerialPort(szComPort, (int)115200, Parity.None, (int)8, StopBits.One);
                m_SerialPortList.DataReceived += new SerialDataReceivedEventHandler(PortDataReceived);
                m_SerialPortList.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void SendData(byte[] DataInput)
        {
            byte[] Result = GetModbusCrc16(DataInput);

            byte[] Output = new byte[DataInput.Length + Result.Length];

            for (int i = 0; i < DataInput.Length; i++)
            {
                Output[i] = DataInput[i];
            }

            Output[DataInput.Length] = Result[0];
            Output[DataInput.Length + 1] = Result[1];

            // ConnectToComPort must have run first, since until then the field is null. On a
            // closed port the frame is not written and nothing is reported.
            if (m_SerialPortList.IsOpen)
            {
                m_SerialPortList.Write(Output, 0, Output.Length);
            }

        }

        public static byte[] GetData(byte[] Command)
        {
            m_isReceive = false;
            m_ReceivedData = null;
            SendData(Command);
            // A reply may come in several pieces: it is whole once 20 ms pass with no new byte. With no reply at
            // all the wait ends after one second and null is returned.
            int nLength = -1;
            // Example trace: while nothing has arrived, the loop runs up to 50 rounds of 20 ms. If
            // 5 bytes arrive, 5 != -1, so nLength becomes 5 and the loop sleeps again. If 3 more
            // bytes arrive, 8 != 5 and nLength becomes 8. If nothing else arrives, 8 == 8 and the
            // loop exits. Once any data has arrived, the one-second limit no longer applies.
            for (int nWait = 0; m_ReceivedData == null ? nWait < 1000 : m_ReceivedData.Length != nLength; nWait += 20)
            {
                nLength = m_ReceivedData == null ? -1 : m_ReceivedData.Length;
                System.Threading.Thread.Sleep(20);
            }

            return m_ReceivedData;
        }

        /// <summary>
        /// Runs on a serial-port worker thread and adds the bytes buffered at that moment to the reply.
        /// </summary>
        private static void PortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;

            int n = sp.BytesToRead;

            byte[] Byte2 = new byte[n];

            sp.Read(Byte2, 0, n);

            // Concat builds a new array each time, so a reply split across several events arrives
            // whole and in order.
            m_ReceivedData = m_ReceivedData == null ? Byte2 : m_ReceivedData.Concat(Byte2).ToArray();
            m_isReceive = true;
        }

        private static byte[] GetModbusCrc16(byte[] bytes)
        {
            // This is the CRC-16 used by Modbus: a 16-bit register that starts at 0xFFFF with
            // reflected polynomial 0xA001, kept here as a high byte and a low byte.
            byte bufCrcHigh = 0xFF;
            byte bufCrcLow = 0xFF;
            byte polyCrcHigh = 0xA0;
            byte polyCrcLow = 0x01;

            for (int i = 0; i < bytes.Length; i++)
            {
                bufCrcLow ^= bytes[i];
                for (int j = 0; j < 8; j++)
                {
                    var tempBufCrcHigh = bufCrcHigh;
                    var tempBufCrcLow = bufCrcLow;

                    // These steps shift the 16-bit register right by one across both bytes: the
                    // bit leaving the high byte enters the top of the low byte.
                    bufCrcHigh >>= 1;
                    bufCrcLow >>= 1;
                    if ((tempBufCrcHigh & 0x01) == 0x01)
                        bufCrcLow |= 0x80;
                    // The bit tested is the one shifted out of the whole register, taken from the
                    // low byte before the shift.
                    if ((tempBufCrcLow & 0x01) == 0x01)
                    {
                        // Only if bit0 == 1.
                        bufCrcHigh ^= polyCrcHigh;
                        bufCrcLow ^= polyCrcLow;
                    }
                }
            }

            // The CRC is returned low byte first, which is the order SendData appends it.
            var result = new[]
                            {
                                bufCrcLow,
                                bufCrcHigh
                            };

            return result;
        }
    }
}
