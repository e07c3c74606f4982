/*
 * Talks to a PLC over Modbus TCP on port 502. The X, Y, M and D methods build a request from byte
 * pieces joined by ConvetListBytesInToByteArray, with the device number shifted by a base address,
 * then send it and receive the reply into a 1024-byte buffer under m_locker. All fields are
 * static, so every instance shares one socket, one lock and the D and M bases that each call sets
 * just before building its frame. Connect must succeed before reads return data; it starts a
 * background thread running KeepCommunicate, which Close stops. The Param methods sit on the D
 * methods, joining or splitting 32-bit values into two 16-bit registers, low word first.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PLCCommunicateTool
{
  public class DELTACommunicateChannel : CommunicateBase
  {
    // 相關的變數設定
    private static int[] m_IP = { 127, 0, 0, 1 };
    /// <summary>
    /// Five zero bytes that open every frame this class sends. With the one-byte length that
    /// follows, they make the Modbus TCP transaction id, protocol id and length fields, so the
    /// transaction id and the high byte of the length are always 0.
    /// </summary>
    private static byte[] MBAP_HEADER = new byte[5];
    private static int m_Port = 502;
    /// <summary>
    /// Offset added to a D number to form its register address. ReadDValue, WriteDValue and
    /// WriteDValueList reset it on each call: 4096 below D4096 and 32768 from D4096 on.
    /// </summary>
    private static int nDBASE = 32768;
    /// <summary>
    /// Offset added to an M number. ReadMValue and WriteMValue set it to 2048 below M1536 and to
    /// 43520 from M1536 on.
    /// </summary>
    private static int nMBASE = 2048;
    /// <summary>
    /// X and Y offsets never change, so X5 is addressed at 1029 and Y5 at 1285.
    /// </summary>
    private static int nXBASE = 1024;
    private static int nYBASE = 1280;
    private static int[] m_nMonitorDevice;
    private static int[] m_nCurrenMonitorDeviceValue;
    private static bool m_isConnected = false;
    /// <summary>
    /// Set at the start of each exchange method and cleared at the end.
    /// </summary>
    private static bool m_isSendingData = false;
    /// <summary>
    /// Serialises each send/receive pair on the shared socket, so a reply is read by the thread
    /// that sent its request. Close takes it too.
    /// </summary>
    private static readonly object m_locker = new object();
    private static System.Net.Sockets.Socket m_socket;
    private static System.Threading.Thread m_KeepCommunicate;
    /// <summary>
    /// Modbus function codes. This class uses 02 (read discrete inputs), 03 (read holding
    /// registers), 05 (write single coil), 06 (write single register) and 16 (write multiple
    /// registers).
    /// </summary>
    private enum FunctionCode
    {
      FUNCTION_01 = 0x01,
      FUNCTION_02 = 0x02,
      FUNCTION_03 = 0x03,
      FUNCTION_04 = 0x04,
      FUNCTION_05 = 0x05,
      FUNCTION_06 = 0x06,
      FUNCTION_15 = 0x0f,
      FUNCTION_16 = 0x10,
      FUNCTION_17 = 0x11,
    }
    public delegate void ConnectChangeDelegate(bool isConnect);

    public delegate void MonitorValueDelegate(int[] nMonitorDevice, int[] nValue);
    public static event MonitorValueDelegate MonitorValueCallback;
    /// <summary>
    /// 無參數Summary
    /// </summary>
    public override void Close()
    {
      // IsConnected is cleared first, so the read and write methods that check it afterwards skip
      // the exchange.
      IsConnected = false;
      // Under the lock, so that no send or receive is under way: the poll thread then stops outside one. Closed
      // before the abort, which ends Close when the poll thread itself calls it.
      lock (m_locker)
      {
        if (m_socket != null)
          m_socket.Close();
        if (m_KeepCommunicate != null)
          m_KeepCommunicate.Abort();
      }
    }

    /// <summary>
    /// 連上PLC
    /// </summary>
    /// <param name="nIP1"></param>
    /// <param name="nIP2"></param>
    /// <param name="nIP3"></param>
    /// <param name="nIP4"></param>
    public override void Connect(int nIP1, int nIP2, int nIP3, int nIP4)//四個ip
    {
      m_socket = new System.Net.Sockets.Socket(System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
      m_IP = new int[] { nIP1, nIP2, nIP3, nIP4 };
      byte ip1 = (byte)nIP1;
      byte ip2 = (byte)nIP2;
      byte ip3 = (byte)nIP3;
      byte ip4 = (byte)nIP4;
      // Casting to byte keeps only the low 8 bits of each part, so each part is expected to lie
      // between 0 and 255.
      System.Net.IPAddress ipAddress = new System.Net.IPAddress(new byte[] { ip1, ip2, ip3, ip4 });
      System.Net.IPEndPoint ipPort = new System.Net.IPEndPoint(ipAddress, m_Port);//主机的連線IP和port
      try
      {
        System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping();
        // The TCP connect is tried only after a ping answers within 120 ms. No answer, or any
        // exception from the ping or the connect, leaves IsConnected false.
        System.Net.NetworkInformation.PingReply reply = p.Send(nIP1.ToString() + "." + nIP2.ToString() + "." + nIP3.ToString() + "." + nIP4.ToString(), 120);//發送ip判斷網路有無連通
        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
        {
          m_socket.Connect(ipPort);
          IsConnected = true;
          // The poll thread starts only after the connect succeeds. As a background thread, it
          // does not keep the process alive.
          m_KeepCommunicate = new System.Threading.Thread(KeepCommunicate);
          m_KeepCommunicate.IsBackground = true;
          m_KeepCommunicate.Start();

        }
        else
        {
          IsConnected = false;
        }
        //通信
      }
      catch
      {
        IsConnected = false;
      }
      // Listeners hear the outcome on every path, success or failure.
      ConnectStatusChange(IsConnected);
    }



    /// <summary>
    /// 讀取多個X物件的值
    /// </summary>
    /// <param name="nIDevice">起始位置</param>
    /// <param name="nAmount">數量</param>
    /// <returns>bool*/</returns>
    public override bool[] ReadXValue(int nIDevice, int nAmount)
    {
      // Reads nAmount X bits with function 02, starting at nIDevice + 1024. For example, X0 to X9
      // is a request for 10 bits at address 1024.
      m_isSendingData = true;
      byte[] MBAP_LENGTH = { 0x06 };
      byte[] MBAP_UNIT_ID = { 0x01 };
      byte[] FUNCTION_CODE = { (byte)FunctionCode.FUNCTION_02 };//功能代碼

      //起始使用XN設定 為 DVP_NEO_23_11_25_EH3_V20_X000-X377
      byte[] m_statX = ConvetIntTo2Bytes(nAmount);//數量,取出幾個bit,
      byte[] m_statXN = ConvetIntTo2Bytes(nIDevice + nXBASE);//起始使用XN設定,EH3為1024

      List<byte[]> tmp = new List<byte[]>();
      tmp.Add(MBAP_HEADER);
      tmp.Add(MBAP_LENGTH);
      tmp.Add(MBAP_UNIT_ID);
      tmp.Add(FUNCTION_CODE);
      tmp.Add(m_statXN);
      tmp.Add(m_statX);
      byte[] data = ConvetListBytesInToByteArray(tmp);

      byte[] buffer = new byte[1024];
      //確認連線後才讀
      if (IsConnected)
      {
        // Send and receive run as one step under the lock. One Receive call is taken as the whole
        // reply.
        lock (m_locker) { m_socket.Send(data); m_socket.Receive(buffer); }

        // Bits arrive packed 8 to a byte, so the byte count is nAmount / 8 rounded up: 10 bits
        // give 2 bytes, 16 bits give 2 bytes.
        int nLength = 0;
        if (nAmount % 8 != 0)
        {
          nLength = nAmount / 8 + 1;
        }
        else
        {
          nLength = nAmount / 8;
        }
        // The array holds whole bytes of bits, so it can be longer than nAmount. For 10 bits it
        // has 16 entries, and the last 6 come from the unused bits of the second byte.
        bool[] nValueBool = new bool[nLength*8];

        for (int n = 0; n < nLength; n++)
        {
          // Data starts at index 9, after the 7-byte MBAP header, the function code and the byte
          // count.
          byte nValue = buffer[9 + n];
          for (int i = 0; i < 8; i++)
          {
            // Bit i of byte n, least significant bit first, becomes entry n*8 + i. A byte of 0x05
            // sets entries 0 and 2.
            int bitValue = nValue & (1 << i);
            if (bitValue == 0)
            {
              nValueBool[n * 8 + i] = false;
            }
            else
            {
              nValueBool[n * 8 + i] = true;
            }

          }
        }
        m_isSendingData = false;
        return nValueBool;
      }
      else
      {
        m_isSendingData = false;
        // When not connected, the result is one false entry, not nAmount entries.
        return new bool[1];
      }
    }

    /// <summary>
    /// 讀取多個Y物件的值
    /// </summary>
    /// <param name="nIDevice">起始位置</param>
    /// <param name="nAmount">數量</param>
    /// <returns>bool*/</returns>
    public override bool[] ReadYValue(int nIDevice, int nAmount)
    {
      m_isSendingData = true;
      byte[] MBAP_LENGTH = { 0x06 };
      byte[] MBAP_UNIT_ID = { 0x01 };
      byte[] FUNCTION_CODE = { (byte)FunctionCode.FUNCTION_02 };//功能代碼

      //起始使用XN設定 為 DVP_NEO_23_11_25_EH3_V20_Y000-Y377
      byte[] m_statX = ConvetIntTo2Bytes(nAmount);//數量,取出幾個bit,
      // Same request and unpacking as ReadXValue, with base 1280 and function 02. Y5 goes to
      // address 1285.
      byte[] m_statXN = ConvetIntTo2Bytes(nIDevice + nYBASE);//起始使用XN設定,EH3為1280

      List<byte[]> tmp = new List<byte[]>();
      tmp.Add(MBAP_HEADER);
      tmp.Add(MBAP_LENGTH);
      tmp.Add(MBAP_UNIT_ID);
      tmp.Add(FUNCTION_CODE);
      tmp.Add(m_statXN);
      tmp.Add(m_statX);
      byte[] data = ConvetListBytesInToByteArray(tmp);

      byte[] buffer = new byte[1024];
      //確認連線後才讀
      if (IsConnected)
      {
        lock (m_locker) { m_socket.Send(data); m_socket.Receive(buffer); }

        int nLength = 0;
        if (nAmount % 8 != 0)
        {
          nLength = nAmount / 8 + 1;
        }
        else
        {
          nLength = nAmount / 8;
        }
        bool[] nValueBool = new bool[nLength * 8];

        for (int n = 0; n < nLength; n++)
        {
          byte nValue = buffer[9 + n];
          for (int i = 0; i < 8; i++)
          {
            int bitValue = nValue & (1 << i);
            if (bitValue == 0)
            {
              nValueBool[n * 8 + i] = false;
            }
            else
            {
              nValueBool[n * 8 + i] = true;
            }

          }
        }
        m_isSendingData = false;
        return nValueBool;
      }
      else
      {
        m_isSendingData = false;
        return new bool[1];
      }
    }

    /// <summary>
    /// 讀取多個D物件的值
    /// </summary>
    /// <param name="nStarD">起始位置,ex:0</param>
    /// <param name="nAmount">數量</param> 
    /// <returns>int[]</returns>
    public override int[] ReadDValue(int nStarD, int nAmount)
    {
      m_isSendingData = true;
      //判斷是否在D8000內
      if (nStarD < 4096)
      {
        nDBASE = 4096;
      }
      else if (nStarD >= 4096)
      {
        nDBASE = 32768;
      }
      byte[] MBAP_LENGTH = { 0x06 };
      byte[] MBAP_UNIT_ID = { 0x01 };
      // Function 03 reads nAmount 16-bit registers from the computed address.
      byte[] FUNCTION_CODE = { (byte)FunctionCode.FUNCTION_03 };//功能代碼

      // The address and the count are sent big-endian, so 4196 (0x1064) goes out as 0x10 0x64.
      byte[] statD = ConvetIntTo2Bytes(nStarD + nDBASE);
      byte[] m_statDN = ConvetIntTo2Bytes(nAmount);

      //將byte陣列合併
      List<byte[]> tmp = new List<byte[]>();
      tmp.Add(MBAP_HEADER);
      tmp.Add(MBAP_LENGTH);
      tmp.Add(MBAP_UNIT_ID);
      tmp.Add(FUNCTION_CODE);
      tmp.Add(statD);
      tmp.Add(m_statDN);
      byte[] data = ConvetListBytesInToByteArray(tmp);

      byte[] buffer = new byte[1024];
      //確認連線後才讀
      if (IsConnected)
      {
        lock (m_locker) { m_socket.Send(data); m_socket.Receive(buffer); }

        if (buffer.Length < data.Length)
        {
          m_isSendingData = false;
          return null;
        }
        else
        {
          int[] day = new int[nAmount];
          // Byte 8 of the reply is the byte count, two per register. The loop takes two bytes per
          // pass (the extra i + 1 below) and stops at that count or at nAmount values, whichever
          // comes first.
          int m_nLen1 = buffer[8];

          int nIndex = 0;
          for (int i = 0; i < m_nLen1 && nIndex < day.Length; i++)
          {
            int nShow = 0;
            //02轉0002,取出實際值
            byte[] m_show = new byte[2];
            // Registers arrive high byte first. Swapping them into m_show lets BitConverter read a
            // little-endian short on little-endian hardware, so 0x01 0x2C gives 300 and 0xFF 0xFE
            // gives -2.
            m_show[1] = buffer[9 + i];
            m_show[0] = buffer[9 + i + 1];
            i = i + 1;

            //16進位轉10進位
            nShow = ConvetBytesToInt(m_show);
            day[nIndex] = nShow;
            nIndex++;
          }
          m_isSendingData = false;
          return day;
        }
      }
      else
      {
        // When not connected the result is null, which ReadParam and ReadParamList test for.
        return null;
      }
    }

    /// <summary>
    /// 讀取多個內部物件M的值
    /// </summary>
    /// <param name="nMDevice">要讀的位置</param>
    /// <param name="nAmount">讀取個數</param>
    /// <returns></returns>
    public override bool[] ReadMValue(int nMDevice, int nAmount)
    {
      m_isSendingData = true;
      byte[] MBAP_LENGTH = { 0x06 };
      byte[] MBAP_UNIT_ID = { 0x01 };
      byte[] FUNCTION_CODE = { (byte)FunctionCode.FUNCTION_02 };//功能代碼

      //起始使用XN設定 為 DVP_NEO_23_11_25_EH3_V20_M000-M4607
      byte[] m_statX = ConvetIntTo2Bytes(nAmount);//數量,取出幾個bit,
      // M numbers below 1536 use base 2048, and later ones use base 43520: M10 goes to 2058 and
      // M1600 to 45120. The reply is unpacked as in ReadXValue.
      if (nMDevice < 1536)
      {
        nMBASE = 2048;
      }
      else if (nMDevice >= 1536)
      {
        nMBASE = 43520;
      }
      byte[] m_statXN = ConvetIntTo2Bytes(nMDevice + nMBASE);//起始使用XN設定,EH3為2048

      List<byte[]> tmp = new List<byte[]>();
      tmp.Add(MBAP_HEADER);
      tmp.Add(MBAP_LENGTH);
      tmp.Add(MBAP_UNIT_ID);
      tmp.Add(FUNCTION_CODE);
      tmp.Add(m_statXN);
      tmp.Add(m_statX);
      byte[] data = ConvetListBytesInToByteArray(tmp);

      byte[] buffer = new byte[1024];
      //確認連線後才讀
      if (IsConnected)
      {
        lock (m_locker) { m_socket.Send(data); m_socket.Receive(buffer); }

        int nLength = 0;
        if (nAmount % 8 != 0)
        {
          nLength = nAmount / 8 + 1;
        }
        else
        {
          nLength = nAmount / 8;
        }
        bool[] nValueBool = new bool[nLength * 8];

        for (int n = 0; n < nLength; n++)
        {
          byte nValue = buffer[9 + n];
          for (int i = 0; i < 8; i++)
          {
            int bitValue = nValue & (1 << i);
            if (bitValue == 0)
            {
              nValueBool[n * 8 + i] = false;
            }
            else
            {
              nValueBool[n * 8 + i] = true;
            }

          }
        }
        m_isSendingData = false;
        return nValueBool;
      }
      else
      {
        m_isSendingData = false;
        return new bool[1];
      }
    }

    /// <summary>
    /// 讀取多個R物件的值
    /// </summary>
    /// <param name="nStarD"></param>
    /// <param name="nAmount"></param> 
    /// <returns></returns>
    public override int[] ReadRValue(int nStarD, int nAmount)
    {
      return null;
    }

    public override void WriteMValue(int nMDevice, bool isOn)
    {
      m_isSendingData = true;
      byte[] MBAP_LENGTH = { 0x06 };
      byte[] MBAP_UNIT_ID = { 0x01 };
      // Function 05 writes one bit. The two value bytes are 0xFF 0x00 for on and 0x00 0x00 for
      // off; the address uses the same M bases as ReadMValue.
      byte[] FUNCTION_CODE = { (byte)FunctionCode.FUNCTION_05 };//功能代碼

      if (nMDevice < 1536)
      {
        nMBASE = 2048;
      }
      else if (nMDevice >= 1536)
      {
        nMBASE = 43520;
      }

      byte[] m_statXN = ConvetIntTo2Bytes(nMDevice + nMBASE);//起始使用XN設定,EH3為2048
      byte tmpIsOn = 0x00;
      if (isOn)
      {
        tmpIsOn = 0xff;
      }
      byte[] m_data = new byte[] { tmpIsOn, 0x00 };

      List<byte[]> tmp = new List<byte[]>();
      tmp.Add(MBAP_HEADER);
      tmp.Add(MBAP_LENGTH);
      tmp.Add(MBAP_UNIT_ID);
      tmp.Add(FUNCTION_CODE);
      tmp.Add(m_statXN);
      tmp.Add(m_data);
      byte[] data = ConvetListBytesInToByteArray(tmp);

      byte[] buffer = new byte[1024];
      //確認連線後才讀
      if (IsConnected)
      {
        // The reply is received so that the next request on the socket does not read it, but its
        // content is not examined.
        lock (m_locker) { m_socket.Send(data); m_socket.Receive(buffer); }
        m_isSendingData = false;
      }
      else
      {
        m_isSendingData = false;
      }
    }

    public override void WriteRValue(int nDevice, int nValue)
    {
    }

    public override void WriteRValueList(int nDevice, int[] nValue)
    {
    }


    ///<summary>
    ///寫D物件的值
    /// </summary>
    /// <param name="nDevice"></param>
    /// <param name="nValue"></param> 
    public override void WriteDValue(int nDevice, int nValue)
    {
      m_isSendingData = true;
      //判斷是否在D8000內
      if (nDevice < 4096)
      {
        nDBASE = 4096;
      }
      else if (nDevice >= 4096)
      {
        nDBASE = 32768;
      }
      byte[] MBAP_LENGTH = { 0x06 };
      byte[] MBAP_UNIT_ID = { 0x01 };
      // Function 06 writes one register. The value goes through ConvetIntTo2Bytes, so only its low
      // 16 bits are sent: -2 becomes 0xFF 0xFE and 70000 becomes 0x11 0x70.
      byte[] FUNCTION_CODE = { (byte)FunctionCode.FUNCTION_06 };//功能代碼

      byte[] statD = ConvetIntTo2Bytes(nDevice + nDBASE);
      byte[] m_statDN = ConvetIntTo2Bytes(nValue);

      //將byte陣列合併
      List<byte[]> tmp = new List<byte[]>();
      tmp.Add(MBAP_HEADER);
      tmp.Add(MBAP_LENGTH);
      tmp.Add(MBAP_UNIT_ID);
      tmp.Add(FUNCTION_CODE);
      tmp.Add(statD);
      tmp.Add(m_statDN);
      byte[] data = ConvetListBytesInToByteArray(tmp);

      byte[] buffer = new byte[1024];
      //確認連線後才讀
      if (IsConnected)
      {
        lock (m_locker) { m_socket.Send(data); m_socket.Receive(buffer); }
        m_isSendingData = false;
      }
      else
      {
        m_isSendingData = false;
      }
    }

    /// <summary>
    /// 連續寫多位址,會自動判斷是否加上DBA值與自動判斷需要幾位,觀察後發現[20,8] =word 位置20,寫2個值 = 00 28 00 08為16/FixD-136.
    /// </summary>
    /// <param name="nDevice">要寫的位置</param>
    /// <param name="data">要寫的值</param>
    public override void WriteDValueList(int nDevice, int[] data)
    {
      m_isSendingData = true;
      //判斷是否在D8000內
      if (nDevice < 4096)
      {
        nDBASE = 4096;
      }
      else if (nDevice >= 4096)
      {
        nDBASE = 32768;
      }

      byte[] MBAP_UNIT_ID = { 0x01 };
      byte[] FUNCTION_CODE = { (byte)FunctionCode.FUNCTION_16 };//功能代碼

      byte[] statD = ConvetIntTo2Bytes(nDevice + nDBASE);//C200起始位置
      // The register count comes next, then a byte count and each value as two big-endian bytes,
      // in the order the frame is assembled below.
      byte[] m_statDN = ConvetIntTo2Bytes(data.Length);

      List<byte[]> tmp = new List<byte[]>();
      for (int i = 0; i < data.Length; i++)
      {
        byte[] inputByte = ConvetIntTo2Bytes(data[i]);
        tmp.Add(inputByte);
      }
      //拼出第二個位置的ValueList
      byte[] FunctionCode16 = ConvetListBytesInToByteArray(tmp);//功能16才需要用到
      // The byte count is two bytes per value, so 4 for two values.
      byte[] LENTH = new byte[] { (byte)FunctionCode16.Length };

      // The length field counts every byte after it: unit id, function, address, quantity, byte
      // count and data. For two values that is 1+1+2+2+1+4 = 11, held in the single byte after the
      // five zero header bytes.
      byte[] MBAP_LENGTH = new byte[] { (byte)(MBAP_UNIT_ID.Length + FUNCTION_CODE.Length + statD.Length + m_statDN.Length + LENTH.Length + FunctionCode16.Length) };//功能16才需要用到
      List<byte[]> tmp2 = new List<byte[]>();
      tmp2.Add(MBAP_HEADER);
      tmp2.Add(MBAP_LENGTH);
      tmp2.Add(MBAP_UNIT_ID);
      tmp2.Add(FUNCTION_CODE);
      tmp2.Add(statD);
      tmp2.Add(m_statDN);
      tmp2.Add(LENTH);
      tmp2.Add(FunctionCode16);
      byte[] DataWithLength = ConvetListBytesInToByteArray(tmp2);//功能16才需要用到
      byte[] buffer = new byte[1024];

      //確認連線後才讀
      if (IsConnected)
      {
        lock (m_locker) { m_socket.Send(DataWithLength); m_socket.Receive(buffer); }
        m_isSendingData = false;
      }
      else
      {
        m_isSendingData = false;
      }
    }


    /// <summary>
    /// 讀取Param值,兩個W現成的值,W(H) + W(L)
    /// </summary>
    /// <param name="nDevice"></param> 
    /// <returns></returns>
    public override int ReadParam(int nDevice)
    {
      // Two consecutive registers form one 32-bit value. The first is its low 16 bits and the
      // second its high 16 bits.
      int[] tempDValue = ReadDValue(nDevice, 2);
      int nReturn = 0;
      // A null result from a disconnected ReadDValue gives 0.
      if (tempDValue == null || tempDValue.Length == 0)
      {
        return 0;
      }
      int nLow = tempDValue[1];
      int nHigh = tempDValue[0];
      // A negative first register is a low word of 0x8000 or more that was read as signed, and
      // adding 65536 restores it. For example, registers [-31072, 1] give 34464 + 65536 = 100000.
      if (nHigh < 0)
      {
        nReturn = nHigh + 65535 + 1;
        nReturn += nLow * 65536;
      }
      else
      {

        nReturn = nHigh + nLow * 65536;
      }
      return nReturn;
    }

    /// <summary>
    /// 讀取2長度*Param值,兩個W現成的值,W(H) + W(L) [D:0/Length:5]接收[21萬, 32767, 0, 0, 0, 0]
    /// </summary>
    /// <param name="nDevice"></param>
    /// <param name="nLength"></param>
    /// <returns></returns>
    public override int[] ReadParamList(int nDevice, int nLength)
    {
      // Reads two registers per value in one request, then pairs them low word first, as ReadParam
      // does.
      int[] tempDValue = ReadDValue(nDevice, nLength * 2);
      int[] retunN = new int[nLength];
      // Not connected: zeros, as ReadParam gives 0.
      if (tempDValue == null)
      {
        return retunN;
      }

      for (int i = 0; i < nLength; i++)
      {
        int nLow = tempDValue[2 * i + 1];
        int nHigh = tempDValue[2 * i];
        int nReturn = 0;
        if (nHigh < 0)
        {
          nReturn = nHigh + 65535 + 1;
        }
        else
        {
          nReturn = nHigh;
        }
        // For example, the pair [13392, 3] gives 13392 + 3 * 65536 = 210000.
        retunN[i] = nReturn + nLow * 65536;
      }
      return retunN;
    }

    public override void WriteParam(int nDevice, int nData)
    {
      int[] dValue = new int[2];
      int nLow = 0;
      int nHigh = nData;

      // Values from 0 to 65535 fit in one word and go out as [value, 0]. Other values are split:
      // nLow receives the high word by shifting, and subtracting 65536 leaves the lower 16 bits
      // unchanged, which are the only bits ConvetIntTo2Bytes sends. So 200000 goes out as 0x0D40
      // then 3, and -1 as 0xFFFF then 0xFFFF.
      if (nData >= 65536 || nData < 0)
      {
        nLow = nData >> 16;
        nHigh = nData - 65535 - 1;
      }

      dValue[0] = nHigh;
      dValue[1] = nLow;
      // Both words go in one function 16 request, low word first, the same order ReadParam
      // expects.
      WriteDValueList(nDevice, dValue);
    }

    public override void WriteParamList(int nDevice, int[] nData)
    {
      // Each value is split as in WriteParam, and all values are written in one request. For
      // example, [100000, 5] becomes the words [34464, 1, 5, 0].
      int[] dValue = new int[nData.Length * 2];
      for (int i = 0; i < nData.Length; i++)
      {
        int nLow = 0;
        int nHigh = nData[i];
        if (nData[i] >= 65536 || nData[i] < 0)
        {
          nLow = nData[i] >> 16;
          nHigh = nData[i] - 65535 - 1;
        }
        dValue[2 * i] = nHigh;
        dValue[2 * i + 1] = nLow;
      }
      WriteDValueList(nDevice, dValue);
    }


    /// <summary>
    /// int轉2個byte
    /// </summary>
    /// <param name="nInput"></param>
    /// <returns></returns>
    private static byte[] ConvetIntTo2Bytes(int nInput)
    {
      // BitConverter gives the int's bytes in machine order. On little-endian hardware bytes 0 and
      // 1 are the low and high byte, and swapping them gives the big-endian pair Modbus uses.
      // Higher bytes are dropped: 4196 (0x1064) gives {0x10, 0x64} and 70000 gives {0x11, 0x70}.
      byte[] Dayconvet = BitConverter.GetBytes(nInput);
      byte[] nOutPut = new byte[2];

      nOutPut[0] = Dayconvet[1];
      nOutPut[1] = Dayconvet[0];

      return nOutPut;
    }

    /// <summary>
    /// 2個byte轉int
    /// </summary>
    /// <param name="nInputByte"></param>
    /// <returns></returns>
    private static int ConvetBytesToInt(byte[] nInputByte)
    {
      // Reads the pair as a signed 16-bit value, so results lie between -32768 and 32767. Callers
      // pass the bytes already swapped.
      int nOutPut = BitConverter.ToInt16(nInputByte, 0);

      return nOutPut;
    }

    /// <summary>
    /// 列表2個byte輸入(都是2個byte)插入到ByteArray,因為發送端都是byte陣列
    /// </summary>
    /// <param name="inputByteList"></param>
    /// <returns></returns>
    private static byte[] ConvetListBytesInToByteArray(List<byte[]> inputByteList)
    {
      //先試算array要多大
      int arrayLength = 0;

      //計算反回來空間所以開空間要多大,用單位
      for (int i = 0; i < inputByteList.Count; i++)
      {
        //計算長度
        arrayLength += inputByteList[i].Length;
      }
      //宣告放回來的空間
      byte[] outByteArray = new byte[arrayLength];
      //預備要回來在第幾BOX放值用
      int nAddIn = 0;

      //從InputByteList取出來
      for (int i = 0; i < inputByteList.Count; i++)
      {
        //InputByteList陣列內一個個分開取出來放到BOX
        for (int j = 0; j < inputByteList[i].Length; j++)
        {
          //取出BOX陣列(0,i)值,放入outByteArray空間
          outByteArray[nAddIn] = inputByteList[i][j];
          // nAddIn keeps running across all pieces, so the pieces are laid back to back in list
          // order, and that order is the frame's field order.
          nAddIn++;
        }
      }
      //回傳合併資料
      return outByteArray;

    }
  }
}
