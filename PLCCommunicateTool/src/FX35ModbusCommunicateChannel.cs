/*
 * Implements the PLC link as Modbus TCP over one socket. Connect pings the target, opens port 502
 * and starts the inherited KeepCommunicate loop on a background thread. Every read and write
 * builds a request from a five-byte zero header, a length byte, unit byte 0x01, a function code
 * and big-endian fields, then sends it through SendAndReceive. SendAndReceive serialises all
 * traffic on one lock, so a request and its reply from the UI and the polling thread are never
 * interleaved. Each device kind maps to a Modbus address by adding a per-kind base offset. The
 * socket, thread, lock and offsets are static, so every instance shares one connection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;

namespace PLCCommunicateTool
{
    /*
     * 定义PLC通信相关的信息
     */
    public partial class FX35ModbusCommunicateChannel : CommunicateBase
    {
        //socket and Thread
        private static Socket m_socket;
        /// <summary>
        /// The polling thread running KeepCommunicate; Close aborts it.
        /// </summary>
        private static Thread m_KeepCommunicate;

        /// <summary>
        /// Modbus function codes: 01 reads coils, 02 reads discrete inputs, 03 reads holding
        /// registers, 05 writes one coil, 06 writes one register, 16 writes several registers.
        /// </summary>
        private enum FunctionCode
        {
            FUNCTION_01 = 0x01,
            FUNCTION_02 = 0x02,
            FUNCTION_03 = 0x03,
            FUNCTION_04 = 0x04,
            FUNCTION_05 = 0x05,
            FUNCTION_06 = 0x06,
            FUNCTION_15 = 0x0F,
            FUNCTION_16 = 0x10,
            FUNCTION_17 = 0x11
        }

        //读写公用
        static object locker = new object();

        public override void Close()
        {
            // Cleared first so the read and write methods stop issuing requests before the socket
            // is closed.
            this.IsConnected = false;
            // Under the lock, so that no send or receive is under way: the poll thread then stops
            // outside one. The socket is closed first, since the poll thread itself calls Close when
            // a read fails and aborting itself ends Close there.
            lock (locker)
            {
                if (m_socket != null)
                    m_socket.Close();
                if (m_KeepCommunicate != null)
                    m_KeepCommunicate.Abort();
            }
            m_KeepCommunicate = null;
        }

        /// <summary>
        /// Modbus TCP header up to the length field: transaction id 0, protocol id 0 and the
        /// length's high byte 0. Each request appends the length's low byte next, so the frame body
        /// after it must fit in 255 bytes.
        /// </summary>
        private static byte[] MBAP_HEADER = new byte[5];
        private static int m_Port = 502;

        /// <summary>
        /// Offsets added to a device number to form its Modbus address. The D methods do not add
        /// nDBASE and send the number as is.
        /// </summary>
        private static int nDBASE = 0x0000;
        private static int nMBASE = 0x2000;
        private static int nXBASE = 0x0000;
        private static int nYBASE = 0x0000;
        private static int nRBASE = 0x2328;

        public override void Connect(int nIP1, int nIP2, int nIP3, int nIP4)
        {
            lock (locker) m_socket = new Socket(SocketType.Stream, ProtocolType.Tcp); // not while a poll thread is between Send and Receive

            byte b1 = (byte)nIP1;
            byte b2 = (byte)nIP2;
            byte b3 = (byte)nIP3;
            byte b4 = (byte)nIP4;
            IPAddress ipadd = new IPAddress(new byte[] { b1, b2, b3, b4 });
            IPEndPoint point = new IPEndPoint(ipadd, m_Port);

            try
            {
                Ping ping = new Ping();
                // A ping with a 120 ms timeout gates the TCP connect, so a host that does not
                // answer the ping is reported disconnected without a connect attempt.
                PingReply reply = ping.Send(nIP1.ToString() + "." + nIP2.ToString() + "." + nIP3.ToString() + "." + nIP4.ToString(), 120);

                if (reply.Status == IPStatus.Success)
                {
                    m_socket.Connect(point);

                    // Set before the thread starts, so KeepCommunicate's first pass serves the
                    // queues instead of sleeping.
                    this.IsConnected = true;
                    m_KeepCommunicate = new Thread(new ThreadStart(KeepCommunicate));
                    // As a background thread it does not keep the process alive on exit.
                    m_KeepCommunicate.IsBackground = true;
                    m_KeepCommunicate.Start();
                }
                else
                {
                    this.IsConnected = false;
                }
            }
            catch
            {
                this.IsConnected = false;
            }
            // Reports the final state on every path, including a failed ping or connect.
            ConnectStatusChange(this.IsConnected);
        }

        /// <summary>
        /// 读取连接KX点位值
        /// </summary>
        /// <param name="nIDevice"></param>
        /// <returns></returns>
        public override bool[] ReadXValue(int nIDevice, int nAmount)
        {
            // 0x06 counts the bytes after the length: unit byte, function code, two address bytes
            // and two quantity bytes.
            byte[] Length = { 0x06 };
            byte[] NeedReply = { 0x01 };
            // Function 02 reads X points as discrete inputs.
            byte[] Function = { (byte)FunctionCode.FUNCTION_02 };
            byte[] AddressAmount = ConvetIntTo2Bytes(nAmount);
            byte[] StartAddress = ConvetIntTo2Bytes(nIDevice + nXBASE);

            List<byte[]> BytesList = new List<byte[]>();
            BytesList.Add(MBAP_HEADER);
            BytesList.Add(Length);
            BytesList.Add(NeedReply);
            BytesList.Add(Function);
            BytesList.Add(StartAddress);
            BytesList.Add(AddressAmount);
            byte[] sendByte = ConvetListBytesInToByteArray(BytesList);

            byte[] recBytes = new byte[1024];

            if (this.IsConnected == false)
            {
                // A disconnected link or a failed exchange yields nAmount false values rather than
                // an exception.
                return new bool[nAmount];
            }
            if (!SendAndReceive(sendByte, out recBytes))
            {
                return new bool[nAmount];
            }
            // Bits arrive packed eight per byte, so the byte count rounds up: an nAmount of 10
            // needs 2 bytes.
            int nByteAmount = 0;
            if (nAmount % 8 != 0)
            {
                nByteAmount = nAmount / 8 + 1;
            }
            else
            {
                nByteAmount = nAmount / 8;
            }

            // The result holds whole bytes of bits and can be longer than nAmount: asking for 10
            // gives 16 entries, the last 6 taken from padding bits.
            bool[] result = new bool[nByteAmount * 8];

            for (int i = 0; i < nByteAmount; i++)
            {
                // Reply bytes 0 to 6 are the header, byte 7 is the function code and byte 8 the
                // byte count. Data starts at 9, lowest bit first, so bit j of data byte i is point
                // i*8+j.
                int currentInt = recBytes[9 + i];
                for (int j = 0; j < 8; j++)
                {
                    int m = currentInt & (1 << j);
                    if (m == 0)
                    {
                        result[i * 8 + j] = false;
                    }
                    else
                    {
                        result[i * 8 + j] = true;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// 读取连接KY点位值
        /// </summary>
        /// <param name="nIDevice"></param>
        /// <returns></returns>
        public override bool[] ReadYValue(int nIDevice, int nAmount)
        {
            byte[] Length = { 0x06 };
            byte[] NeedReply = { 0x01 };
            // Y points are read as coils with function 01 at nYBASE; decoding matches ReadXValue.
            byte[] Function = { (byte)FunctionCode.FUNCTION_01 };
            byte[] AddressAmount = ConvetIntTo2Bytes(nAmount);
            byte[] StartAddress = ConvetIntTo2Bytes(nIDevice + nYBASE);

            List<byte[]> BytesList = new List<byte[]>();
            BytesList.Add(MBAP_HEADER);
            BytesList.Add(Length);
            BytesList.Add(NeedReply);
            BytesList.Add(Function);
            BytesList.Add(StartAddress);
            BytesList.Add(AddressAmount);
            byte[] sendByte = ConvetListBytesInToByteArray(BytesList);

            byte[] recBytes = new byte[1024];

            if (this.IsConnected == false)
            {
                return new bool[nAmount];
            }
            if (!SendAndReceive(sendByte, out recBytes))
            {
                return new bool[nAmount];
            }
            int nByteAmount = 0;
            if (nAmount % 8 != 0)
            {
                nByteAmount = nAmount / 8 + 1;
            }
            else
            {
                nByteAmount = nAmount / 8;
            }

            bool[] result = new bool[nByteAmount * 8];

            for (int i = 0; i < nByteAmount; i++)
            {
                int currentInt = recBytes[9 + i];
                for (int j = 0; j < 8; j++)
                {
                    int m = currentInt & (1 << j);
                    if (m == 0)
                    {
                        result[i * 8 + j] = false;
                    }
                    else
                    {
                        result[i * 8 + j] = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 读取D寄存器值
        /// </summary>
        /// <param name="nStarD"></param>
        /// <param name="nAmount"></param>
        /// <returns></returns>
        public override int[] ReadDValue(int nStarD, int nAmount)
        {
            byte[] Length = { 0x06 };
            byte[] NeedReply = { 0x01 };
            // Function 03 reads holding registers, with the D number sent unchanged as the start
            // address.
            byte[] ReadDValueFunc = { (byte)FunctionCode.FUNCTION_03 };
            byte[] StartD = ConvetIntTo2Bytes(nStarD);
            byte[] nPlcAmount = ConvetIntTo2Bytes(nAmount);

            List<byte[]> BytesList = new List<byte[]>();
            BytesList.Add(MBAP_HEADER);
            BytesList.Add(Length);
            BytesList.Add(NeedReply);
            BytesList.Add(ReadDValueFunc);
            BytesList.Add(StartD);
            BytesList.Add(nPlcAmount);
            byte[] SendByte = ConvetListBytesInToByteArray(BytesList);

            byte[] recBytes = new byte[1024];

            if (!this.IsConnected)
            {
                return new int[nAmount];
            }
            if (!SendAndReceive(SendByte, out recBytes))
            {
                return new int[nAmount];
            }
            if (recBytes.Length < SendByte.Length)
            {
                return new int[nAmount];
            }
            int[] result = new int[nAmount];
            // Byte 8 is the reply's byte count, two per register. The loop advances i by two, its
            // own i++ plus the loop's, while nCount walks result. Example: 4 data bytes give two
            // registers, from bytes 9-10 and 11-12.
            int DValueNum = recBytes[8];
            int nCount = 0;
            for (int i = 0; i < DValueNum; i++)
            {
                int DValue = 0;
                byte[] ValueBytes = new byte[2];
                // Registers arrive big-endian; placing the high byte at index 1 lets BitConverter
                // read it on a little-endian host.
                ValueBytes[1] = recBytes[9 + i];
                ValueBytes[0] = recBytes[9 + i + 1];
                i++;
                // Read as a signed short, so 0xFFFE comes back as -2.
                DValue = ConvetBytesToInt(ValueBytes);
                result[nCount] = DValue;
                nCount++;
            }
            return result;
        }

        public override int[] ReadRValue(int nStarD, int nAmount)
        {
            byte[] Length = { 0x06 };
            byte[] NeedReply = { 0x01 };
            byte[] ReadDValueFunc = { (byte)FunctionCode.FUNCTION_03 };
            // Same frame as ReadDValue, with the R number shifted by nRBASE.
            byte[] StartD = ConvetIntTo2Bytes(nStarD + nRBASE);
            byte[] nPlcAmount = ConvetIntTo2Bytes(nAmount);

            List<byte[]> BytesList = new List<byte[]>();
            BytesList.Add(MBAP_HEADER);
            BytesList.Add(Length);
            BytesList.Add(NeedReply);
            BytesList.Add(ReadDValueFunc);
            BytesList.Add(StartD);
            BytesList.Add(nPlcAmount);
            byte[] SendByte = ConvetListBytesInToByteArray(BytesList);

            byte[] recBytes = new byte[1024];

            if (!this.IsConnected)
            {
                return new int[nAmount];
            }
            if (!SendAndReceive(SendByte, out recBytes))
            {
                return new int[nAmount];
            }
            if (recBytes.Length < SendByte.Length)
            {
                return new int[nAmount];
            }
            int[] result = new int[nAmount];
            int DValueNum = recBytes[8];
            int nCount = 0;
            for (int i = 0; i < DValueNum; i++)
            {
                int DValue = 0;
                byte[] ValueBytes = new byte[2];
                ValueBytes[1] = recBytes[9 + i];
                ValueBytes[0] = recBytes[9 + i + 1];
                i++;
                DValue = ConvetBytesToInt(ValueBytes);
                result[nCount] = DValue;
                nCount++;
            }
            return result;
        }

        /// <summary>
        /// 读取连接M点位值
        /// </summary>
        /// <param name="nMDevice"></param>
        /// <returns></returns>
        public override bool[] ReadMValue(int nMDevice, int nAmount)
        {
            byte[] Length = { 0x06 };
            byte[] NeedReply = { 0x01 };
            byte[] Function = { (byte)FunctionCode.FUNCTION_01 };
            byte[] AddressAmount = ConvetIntTo2Bytes(nAmount);
            // M points are coils at nMBASE, read with function 01 and decoded like X.
            byte[] StartAddress = ConvetIntTo2Bytes(nMDevice + nMBASE);

            List<byte[]> BytesList = new List<byte[]>();
            BytesList.Add(MBAP_HEADER);
            BytesList.Add(Length);
            BytesList.Add(NeedReply);
            BytesList.Add(Function);
            BytesList.Add(StartAddress);
            BytesList.Add(AddressAmount);
            byte[] sendByte = ConvetListBytesInToByteArray(BytesList);

            byte[] recBytes = new byte[1024];

            if (this.IsConnected == false)
            {
                return new bool[nAmount];
            }
            if (!SendAndReceive(sendByte, out recBytes))
            {
                return new bool[nAmount];
            }
            int nByteAmount = 0;
            if (nAmount % 8 != 0)
            {
                nByteAmount = nAmount / 8 + 1;
            }
            else
            {
                nByteAmount = nAmount / 8;
            }

            bool[] result = new bool[nByteAmount * 8];

            for (int i = 0; i < nByteAmount; i++)
            {
                int currentInt = recBytes[9 + i];
                for (int j = 0; j < 8; j++)
                {
                    int m = currentInt & (1 << j);
                    if (m == 0)
                    {
                        result[i * 8 + j] = false;
                    }
                    else
                    {
                        result[i * 8 + j] = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 向M点位写值
        /// </summary>
        /// <param name="nMDevice"></param>
        /// <param name="isOn"></param>
        public override void WriteMValue(int nMDevice, bool isOn)
        {
            byte[] Length = { 0x06 };
            byte[] NeedReply = { 0x01 };
            byte[] Function = { (byte)FunctionCode.FUNCTION_05 };
            byte[] StartAddress = ConvetIntTo2Bytes(nMDevice + nMBASE);
            byte cIsOn = 0x00;
            if (isOn == true)
            {
                cIsOn = 0xFF;
            }
            // Function 05 takes 0xFF00 for on and 0x0000 for off.
            byte[] WriteData = new byte[] { cIsOn, 0x00 };

            List<byte[]> BytesList = new List<byte[]>();
            BytesList.Add(MBAP_HEADER);
            BytesList.Add(Length);
            BytesList.Add(NeedReply);
            BytesList.Add(Function);
            BytesList.Add(StartAddress);
            BytesList.Add(WriteData);
            byte[] sendByte = ConvetListBytesInToByteArray(BytesList);

            byte[] recBytes = new byte[1024];

            // Writes are skipped while disconnected, and the reply content is not examined.
            if (this.IsConnected)
            {
                SendAndReceive(sendByte, out recBytes);
            }
        }

        public override void WriteRValue(int nDevice, int nValue)
        {
            int[] data = { nValue };
            WriteRValueList(nDevice, data);
        }

        public override void WriteRValueList(int nDevice, int[] data)
        {
            byte[] NeedReply = { 0x01 };
            byte[] Function = { (byte)FunctionCode.FUNCTION_16 };
            // R register numbers are shifted by nRBASE.
            byte[] cTypeCode = ConvetIntTo2Bytes(nDevice + nRBASE);
            byte[] WriteCount = ConvetIntTo2Bytes(data.Length);

            List<byte[]> WriteBytesTobeconverted = new List<byte[]>();
            for (int i = 0; i < data.Length; i++)
            {
                byte[] user = ConvetIntTo2Bytes(data[i]);
                WriteBytesTobeconverted.Add(user);
            }
            byte[] WriteBytes = ConvetListBytesInToByteArray(WriteBytesTobeconverted);
            byte[] nNumRegWriteByte = { (byte)WriteBytes.Length };
            // The length byte counts everything after it: 7 fixed bytes plus 2 per register.
            // Example: three registers give 6 data bytes and a length of 13.
            byte[] length = { (byte)(NeedReply.Length + Function.Length + cTypeCode.Length + WriteCount.Length + nNumRegWriteByte.Length + WriteBytes.Length) };


            List<byte[]> BytesList = new List<byte[]>();
            BytesList.Add(MBAP_HEADER);
            BytesList.Add(length);
            BytesList.Add(NeedReply);
            BytesList.Add(Function);
            BytesList.Add(cTypeCode);
            BytesList.Add(WriteCount);
            BytesList.Add(nNumRegWriteByte);
            BytesList.Add(WriteBytes);
            byte[] SendByte = ConvetListBytesInToByteArray(BytesList);

            byte[] recBytes = new byte[1024];

            if (this.IsConnected)
            {
                SendAndReceive(SendByte, out recBytes);
            }
        }

        public override void WriteDValue(int nDevice, int nValue)
        {
            byte[] Length = { 0x06 };
            byte[] NeedReply = { 0x01 };
            // Function 06 writes one register at the raw D address.
            byte[] Function = { (byte)FunctionCode.FUNCTION_06 };
            byte[] StartD = ConvetIntTo2Bytes(nDevice);
            byte[] ValueToWrite = ConvetIntTo2Bytes(nValue);

            List<byte[]> BytesList = new List<byte[]>();
            BytesList.Add(MBAP_HEADER);
            BytesList.Add(Length);
            BytesList.Add(NeedReply);
            BytesList.Add(Function);
            BytesList.Add(StartD);
            BytesList.Add(ValueToWrite);
            byte[] SendByte = ConvetListBytesInToByteArray(BytesList);

            byte[] recBytes = new byte[1024];

            if (this.IsConnected)
            {
                SendAndReceive(SendByte, out recBytes);
            }
        }

        /// <summary>
        /// D点位连续写值
        /// </summary>
        /// <param name="nDevice"></param>
        /// <param name="data"></param>
        public override void WriteDValueList(int nDevice, int[] data)
        {
            byte[] NeedReply = { 0x01 };
            byte[] Function = { (byte)FunctionCode.FUNCTION_16 };
            // D numbers go out unchanged, unlike the R variant.
            byte[] cTypeCode = ConvetIntTo2Bytes(nDevice);
            byte[] WriteCount = ConvetIntTo2Bytes(data.Length);

            List<byte[]> WriteBytesTobeconverted = new List<byte[]>();
            for (int i = 0; i < data.Length; i++)
            {
                byte[] user = ConvetIntTo2Bytes(data[i]);
                WriteBytesTobeconverted.Add(user);
            }

            byte[] WriteBytes = ConvetListBytesInToByteArray(WriteBytesTobeconverted);
            byte[] nNumRegWriteByte = { (byte)WriteBytes.Length };
            byte[] length = { (byte)(NeedReply.Length + Function.Length + cTypeCode.Length + WriteCount.Length + nNumRegWriteByte.Length + WriteBytes.Length) };


            List<byte[]> BytesList = new List<byte[]>();
            BytesList.Add(MBAP_HEADER);
            BytesList.Add(length);
            BytesList.Add(NeedReply);
            BytesList.Add(Function);
            BytesList.Add(cTypeCode);
            BytesList.Add(WriteCount);
            BytesList.Add(nNumRegWriteByte);
            BytesList.Add(WriteBytes);
            byte[] SendByte = ConvetListBytesInToByteArray(BytesList);

            byte[] recBytes = new byte[1024];

            if (this.IsConnected)
            {
                SendAndReceive(SendByte, out recBytes);
            }
        }

        /*
         * 读写两字节参数值
         */
        /// <summary>
        /// 读取两字节参数值
        /// </summary>
        /// <param name="nDevice"></param>
        /// <returns></returns>
        public override int ReadParam(int nDevice)
        {
            // The low word is at nDevice and the high word at nDevice+1.
            int[] paramTemp = ReadDValue(nDevice, 2);
            if (paramTemp.Length == 0)
            {
                return 0;
            }
            // The masks undo the sign extension from ReadDValue before combining: low -2 and high
            // -1 become 0xFFFFFFFE, which is -2 as an int.
            int HiData = paramTemp[1];
            int LowData = paramTemp[0];

            //转换为Int
            int i_Output = ((LowData & 0xffff) | ((HiData & 0xffff) << 16));
            return i_Output;
        }


        /// <summary>
        /// 读取连续两字节参数值
        /// </summary>
        /// <param name="nDevice"></param>
        /// <returns></returns>
        public override int[] ReadParamList(int nDevice, int nLength)
        {
            // Reads two registers per value; value i comes from register 2i (low) and register
            // 2i+1 (high).
            int[] paramTemp = ReadDValue(nDevice, nLength * 2);
            int[] paramResult = new int[nLength];

            for(int i = 0; i < nLength; i++)
            {
                int HiData = paramTemp[2 * i + 1];
                int LowData = paramTemp[2 * i];

                //转换为Int
                int i_Output = ((LowData & 0xffff) | ((HiData & 0xffff) << 16));
                paramResult[i] = i_Output;
            }
            
            return paramResult;
        }

        /// <summary>
        /// 写两字节参数值
        /// </summary>
        /// <param name="nDevice"></param>
        /// <param name="value"></param>
        public override void WriteParam(int nDevice, int value)
        {
            int[] values = new int[2];
            int HiData;
            // value >> 16 is an arithmetic shift, so it stays negative for negative input; adding
            // 0x10000 turns it into the unsigned high word. Example: -2 gives high 0xFFFF and low
            // 0xFFFE, and 70000 gives high 1 and low 4464.
            if (value < 0)
            {
                HiData = 0x10000 + (value >> 16);   
            }
            else
            {
                HiData = (value >> 16);
            }
            
            int LowData = (value & 0xffff);

            values[0] = LowData;
            values[1] = HiData;

            // Both words go out in one function 16 request, low word first.
            WriteDValueList(nDevice, values);
        }

        /// <summary>
        /// 写连续两字节参数值
        /// </summary>
        /// <param name="nDevice"></param>
        /// <param name="nData"></param>
        public override void WriteParamList(int nDevice, int[] nData)
        {
            // Applies WriteParam's split to each value and lays the words out low, high, low,
            // high.
            int[] values = new int[nData.Length * 2];

            for (int i = 0;i < nData.Length;i++)
            {
                int HiData;
                if (nData[i] < 0)
                {
                    HiData = 0x10000 + (nData[i] >> 16);
                }
                else
                {
                    HiData = (nData[i] >> 16);
                }
                int LowData = (nData[i] & 0xffff);

                values[2 * i] = LowData;
                values[2 * i + 1] = HiData;
            }

            WriteDValueList(nDevice, values);
        }

        private static byte[] ConvetIntTo2Bytes(int nInput)
        {
            // Takes bytes 1 and 0 of the int as laid out on a little-endian host, giving its low
            // 16 bits big-endian. Higher bits are dropped, so 70000 is sent as 0x1170.
            byte[] Values1 = System.BitConverter.GetBytes(nInput);
            byte[] Values2 = new byte[2];
            Values2[0] = Values1[1];
            Values2[1] = Values1[0];
            return Values2;
        }

        private static int ConvetBytesToInt(byte[] nInputByte)
        {
            // A signed 16-bit read, so values from 0x8000 up come back negative.
            int nInt = System.BitConverter.ToInt16(nInputByte, 0);
            return nInt;
        }

        private static byte[] ConvetListBytesInToByteArray(List<byte[]> inputByteList)
        {
            // The first pass sizes the output; the second copies each array in list order.
            int Count = 0;
            for (int i = 0; i < inputByteList.Count; i++)
            {
                Count = Count + inputByteList[i].Length;
            }
            byte[] bsum = new byte[Count];
            int counter = 0;
            for (int j = 0; j < inputByteList.Count; j++)
            {
                for (int i = 0; i < inputByteList[j].Length; i++)
                {
                    bsum[counter] = inputByteList[j][i];
                    counter++;
                }
            }
            return bsum;
        }

        private bool SendAndReceive(byte[] array, out byte[] buffer)
        {
            // A fresh 1024-byte buffer each time, so bytes past whatever one Receive call delivers
            // read as zero.
            buffer = new byte[1024];
            // Holding the lock across Send and Receive keeps each reply paired with its request
            // while the UI and polling threads share the socket.
            lock (locker)
            {
                try
                {
                    m_socket.Send(array);
                    // A single Receive is taken as the whole reply, and its returned byte count is
                    // not used.
                    m_socket.Receive(buffer);

                    return true;
                }
                catch
                {
                    // A failure marks the link down and notifies handlers while the lock is still
                    // held; callers then return their default results.
                    this.IsConnected = false;
                    ConnectStatusChange(this.IsConnected);

                    return false;
                }
            }

        }
    }
}
