/*
 * Talks to a PLC with ASCII request frames over TCP port 8000, and has a serial-port branch for
 * when no TCP connection is up. The public read and write methods turn a device letter and number
 * into text such as "D100" and pass it to IO_read or IO_write. Under m_locker, those call the
 * block routines, which use RegRW to build the frame in the shared static strTest, send it with
 * NetWorkStreamIm and parse the hex-text reply into the caller's int array. Bit devices (X, Y, M)
 * are read as 16-bit words and split into booleans, and the Param methods pair two words, low word
 * first. A failed exchange calls GetDataFailed, which closes the client and reports the
 * disconnection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;

namespace PLCCommunicateTool
{

  /// <summary>
  /// FX 5U系列PLC  ====>(使用CPU-model) ===> FX5UCPU
  /// </summary>
  public class FX35CommunicateChannel : CommunicateBase
  {
    // 相關的變數設定
    private static int[] m_IP = { 127, 0, 0, 1 };
    private static byte[] MBAP_HEADER = new byte[5];
    private static int m_Port = 502;
    private static int nDBASE = 32768;
    private static int nMBASE = 2048;
    private static int nXBASE = 1024;
    private static int nYBASE = 1280;
    private static int[] m_nMonitorDevice;
    private static int[] m_nCurrenMonitorDeviceValue;
    private static bool m_isConnected = false;
    private static bool m_isSendingData = false;
    /// <summary>
    /// Held by IO_read and IO_write for a whole exchange, which also covers the shared strTest
    /// buffer and the stream. Close takes it too.
    /// </summary>
    private static readonly object m_locker = new object();
    private static System.Net.Sockets.Socket m_socket;
    private static System.Threading.Thread m_KeepCommunicate;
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

    //新增FX5U相關
    //FX5U PLC模式 LAN
    static string FX5UType;

    /// <summary>
    /// Shared frame buffer: RegRW writes it, and CheckSum and NetWorkStreamIm read it. Building and
    /// sending a frame must therefore stay inside one hold of the lock.
    /// </summary>
    static string strTest;//要發送的全部字符串
    /// <summary>
    /// Holds the parsed device number; only whether the parse succeeds is used.
    /// </summary>
    static int Bol;
    /// <summary>
    /// Four hex characters placed after the length field of each TCP frame and counted in that
    /// length.
    /// </summary>
    static string Time_out = "0010";
    static string DataLegth = "";
    /// <summary>
    /// Serial port name. While it is empty, both serial branches return -1 straight away.
    /// </summary>
    static string PortName = "";
    static string IPAdress = "";

    /// <summary>
    /// _comPorts and _portNames run in parallel: IsNameVaild finds a port's position in _portNames
    /// and stores it in _index for use with _comPorts.
    /// </summary>
    private static SerialPort[] _comPorts;
    static string[] _portNames;
    static int _index;

    private static int m_nWaitCount = 0;

    /// <summary>
    /// Counts reads whose reply parsed completely.
    /// </summary>
    private static int m_nSuccessTimes = 0;
    /// <summary>
    /// Stream of m_myTcpClient. NetWorkStreamIm fetches it again on every send, and the block
    /// routines read the reply from it right after.
    /// </summary>
    private static System.Net.Sockets.NetworkStream myNetworkStream;//通知開始通訊的數據跟開
    private static System.Net.Sockets.TcpClient m_myTcpClient;


    /// <summary>
    /// 無參數Summary
    /// </summary>
    public override void Close()
    {
      // IsConnected is cleared first, so any exchange that checks it after this point takes the
      // non-TCP branch.
      IsConnected = false;
      // Under the lock, so that no send or receive is under way: the poll thread then stops outside one. Closed
      // before the abort, which ends Close when the poll thread itself calls it.
      lock (m_locker)
      {
        if (m_myTcpClient != null)
          m_myTcpClient.Close();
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
      // The IPv4 parts are joined into dotted text for BeginConnect.
      string host = nIP1.ToString() + "." + nIP2.ToString() + "." + nIP3.ToString() + "." + nIP4.ToString();
      
      //如果PLC選Euthernet選擇RJ45
      FX5UType = "500000FF03FF00";
      //連線並接收反應值
      //處理等待的function
      m_myTcpClient = new System.Net.Sockets.TcpClient();
      if (m_myTcpClient != null)
      {
        // BeginConnect with a 1-second wait bounds the connect time. On timeout the client is
        // closed and listeners hear false.
        var result = m_myTcpClient.BeginConnect(host, 8000, null, null);

        var waitHandle = result.AsyncWaitHandle;
        try
        {
          if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(1), false))
          {
            m_myTcpClient.Close();
            IsConnected = false;
            ConnectStatusChange(false);
          }
          else
          {
            // A refused connection also completes the wait: EndConnect throws for it.
            m_myTcpClient.EndConnect(result);
            m_KeepCommunicate = new System.Threading.Thread(KeepCommunicate);
            m_KeepCommunicate.IsBackground = true;
            m_KeepCommunicate.Start();
            IsConnected = true;
          }
        }
        catch (System.Net.Sockets.SocketException)
        {
          // A refused or failed connect reaches here, and GetDataFailed closes the client and
          // reports false.
          GetDataFailed();
        }
        finally
        {
          // True is reported here in finally, and only when the connect went through. The wait
          // handle is closed on every path.
          if (IsConnected)
          {
            ConnectStatusChange(true);
          }
          waitHandle.Close();
        }
      }
    }

    /// <summary>
    /// 讀取多個X物件的值
    /// </summary>
    /// <param name="nIDevice"></param>
    /// <param name="nAmount"></param>
    /// <returns>bool*/</returns>
    public override bool[] ReadXValue(int nIDevice, int nAmount)
    {
      // Bits come in 16-bit words, so nAmount / 16 + 1 words are read: 20 bits give 2 words, and
      // so do 16 bits.
      bool[] bResult = new bool[nAmount];
      int[] iCMDReadXValue = new int[nAmount / 16 + 1];

      // The device number is sent as decimal text that RegRW pads to six digits, so X5 becomes
      // "X*000005" in the frame.
      IO_read("X" + nIDevice.ToString(), iCMDReadXValue);

      int nIndex = 0;
      for (int i = 0; i < iCMDReadXValue.Length; i++)
      {
        for (int j = 0; j < 16; j++)
        {
          if (nIndex + j >= nAmount)
          {
            return bResult;
          }
          // Bit j of word i is entry i*16 + j, least significant bit first, so a word of 0x0005
          // sets entries 0 and 2. The method returns as soon as nAmount entries are filled.
          bResult[nIndex + j] = (iCMDReadXValue[i] >> j & 1) == 1;
        }
        nIndex += 16;
      }
      return bResult;
    }

    /// <summary>
    /// 讀取多個Y物件的值
    /// </summary>
    /// <param name="nIDevice"></param>
    /// <param name="nAmount"></param>
    /// <returns>bool*/</returns>
    public override bool[] ReadYValue(int nIDevice, int nAmount)
    {
      bool[] bResult = new bool[nAmount];
      // Same word-to-bit unpacking as ReadXValue, for Y devices.
      int[] iCMDReadYValue = new int[nAmount / 16 + 1];

      IO_read("Y" + nIDevice.ToString(), iCMDReadYValue);

      int nIndex = 0;
      for (int i = 0; i < iCMDReadYValue.Length; i++)
      {
        for (int j = 0; j < 16; j++)
        {
          if (nIndex + j >= nAmount)
          {
            return bResult;
          }
          bResult[nIndex + j] = (iCMDReadYValue[i] >> j & 1) == 1;
        }
        nIndex += 16;
      }
      return bResult;
    }

    /// <summary>
    /// 讀取多個D物件的值
    /// </summary>
    /// <param name="nStarD">起始位置,ex:0</param>
    /// <param name="nAmount">數量</param> 
    /// <returns>int[]</returns>
    public override int[] ReadDValue(int nStarD, int nAmount)
    {
      //**自己定義陣列物件並預先設值,傳入ref來讓function回寫**
      int[] RawData = new int[nAmount];
      // IO_read fills RawData in place. Entries it does not reach keep their initial 0, so the
      // result always has nAmount entries.
      IO_read("D" + nStarD.ToString(), RawData);
      return RawData;
    }

    /// <summary>
    /// 讀取多個內部物件M的值
    /// </summary>
    /// <param name="nMDevice">要讀的位置</param>
    /// <param name="nAmount">讀取個數</param>
    /// <returns>bool*/</returns>
    public override bool[] ReadMValue(int nMDevice, int nAmount)
    {
      bool[] bResult = new bool[nAmount];
      //一個register 16bit
      int[] iCMDReadMValue = new int[nAmount / 16 + 1];

      IO_read("M" + nMDevice.ToString(), iCMDReadMValue);

      int nIndex = 0;
      // Unpacked as in ReadXValue: bit j of word i is device nMDevice + i*16 + j.
      for (int i = 0; i < iCMDReadMValue.Length; i++)
      {
        for (int j = 0; j < 16; j++)
        {
          if (nIndex + j >= nAmount)
          {
            return bResult;
          }
          //第j個bit抓出來比對是否為1或0
          bResult[nIndex + j] = (iCMDReadMValue[i] >> j & 1) == 1;
        }
        nIndex += 16;
      }

      return bResult;
    }

    /// <summary>
    /// 讀取多個R物件的值
    /// </summary>
    /// <param name="nStarD"></param>
    /// <param name="nAmount"></param>
    /// <returns></returns>
    public override int[] ReadRValue(int nStarD, int nAmount)
    {
      //**自己定義陣列物件並預先設值,傳入ref來讓function回寫**
      int[] RawData = new int[nAmount];
      // R registers are read exactly like D registers, with the letter R in the frame.
      IO_read("R" + nStarD.ToString(), RawData);
      return RawData;
    }

    /// <summary>
    /// 寫入M
    /// </summary>
    /// <param name="nMDevice"></param>
    /// <param name="isOn"></param> 
    public override void WriteMValue(int nMDevice, bool isOn)
    {
      // Read-modify-write. The 16-bit word starting at the M device is read, its bit 0 (the device
      // itself) is set or cleared, and the word is written back, so the 15 following M bits are
      // rewritten with the values just read.
      if (isOn)
      {
        int[] RawData = new int[1];
        IO_read("M" + nMDevice.ToString(), RawData);
        RawData[0] |= 0x01;
        IO_write("M" + nMDevice.ToString(), RawData);
      }
      else
      {
        int[] RawData = new int[1];
        IO_read("M" + nMDevice.ToString(), RawData);
        // 0xFFFE clears only bit 0 of the 16-bit word: 0x0007 becomes 0x0006, and a word read as
        // -1 becomes 0xFFFE.
        RawData[0] &= 0xFFFE;

        //**自己定義陣列物件並預先設值,傳入ref來讓function回寫**
        IO_write("M" + nMDevice.ToString(), RawData);
      }
    }

    /// <summary>
    /// 寫R值
    /// </summary>
    /// <param name="nDevice"></param>
    /// <param name="nValue"></param>
    public override void WriteRValue(int nDevice, int nValue)
    {
      int[] RawData = new int[1];
      RawData[0] = nValue;
      // A one-element array lets the single value go through the same block write used for lists.
      IO_write("R" + nDevice.ToString(), RawData);
    }

    /// <summary>
    /// 寫入多個R位址
    /// </summary>
    /// <param name="nDevice"></param>
    /// <param name="nValue"></param>
    public override void WriteRValueList(int nDevice, int[] nValue)
    {
      IO_write("R" + nDevice.ToString(), nValue);
    }


    ///<summary>
    ///寫D物件的值
    /// </summary>
    /// <param name="nDevice"></param>
    /// <param name="nValue"></param> 
    public override void WriteDValue(int nDevice, int nValue)
    {
      int[] RawData = new int[1];
      RawData[0] = nValue;
      //**自己定義陣列物件並預先設值,傳入ref來讓function回寫**
      IO_write("D" + nDevice.ToString(), RawData);
    }

    /// <summary>
    /// 連續寫多位址
    /// </summary>
    /// <param name="nDevice">要寫的位置</param>
    /// <param name="nValue">要寫的值</param>
    public override void WriteDValueList(int nDevice, int[] nValue)
    {
      // One frame writes all values to consecutive registers starting at nDevice.
      IO_write("D" + nDevice.ToString(), nValue);
    }


    /// <summary>
    /// 讀取Param值,兩個W現成的值,W(H) + W(L)
    /// </summary>
    /// <param name="nDevice"></param> 
    /// <returns></returns>
    public override int ReadParam(int nDevice)
    {
      // Combines two words, low word first, into a 32-bit value. Reads come back as sign-extended
      // shorts, so a negative low word gets 65536 added: [-31072, 1] gives 100000.
      int[] tempDValue = ReadDValue(nDevice, 2);
      int nReturn = 0;
      // ReadDValue always returns two entries here, zeros when the read failed, so a failed read
      // gives 0.
      if (tempDValue.Length == 0)
      {
        return 0;
      }
      int nLow = tempDValue[1];
      int nHigh = tempDValue[0];
      if (nHigh < 0)
      {
        nReturn = nHigh + 65535 + 1;
        nReturn += nLow * 65536;
      }
      else
      {

        nReturn = nHigh + nLow * 65536;
      }
      m_isSendingData = false;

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
      // One request for 2 * nLength words. The pairs are combined as in ReadParam, low word first,
      // so [13392, 3] gives 210000.
      int[] tempDValue = ReadDValue(nDevice, nLength * 2);
      int[] retunN = new int[nLength];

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
        retunN[i] = nReturn + nLow * 65536;
      }
      return retunN;
    }

    public override void WriteParam(int nDevice, int nData)
    {
      int[] dValue = new int[2];
      int nLow = 0;
      int nHigh = nData;

      // Values outside 0 to 65535 are split, with the shift giving the high word and the mask the
      // low word: 200000 gives [0x0D40, 3] and -1 gives [0xFFFF, -1]. RegRW masks each word to 16
      // bits, so -1 goes out as FFFF.
      if (nData >= 65536 || nData < 0)
      {
        nLow = nData >> 16;
        nHigh = nData & 0xFFFF;
      }

      dValue[0] = nHigh;
      dValue[1] = nLow;
      WriteDValueList(nDevice, dValue);
    }

    public override void WriteParamList(int nDevice, int[] nData)
    {
      // Each value is split as in WriteParam, and all are sent as one list of two words per value:
      // [100000, 5] becomes [34464, 1, 5, 0].
      int[] dValue = new int[nData.Length * 2];
      for (int i = 0; i < nData.Length; i++)
      {
        int nLow = 0;
        int nHigh = nData[i];
        if (nData[i] >= 65536 || nData[i] < 0)
        {
          nLow = nData[i] >> 16;
          nHigh = nData[i] & 0xFFFF;
        }
        dValue[2 * i] = nHigh;
        dValue[2 * i + 1] = nLow;
      }
      WriteDValueList(nDevice, dValue);
    }










    #region MCSoft
    //-----------------------對應MCsoftParser---開始-----------------
    private void IO_write(string reg, int[] mRelay)//ipc
    {
      // The lock covers the whole exchange. An exception inside it, such as one from a closed
      // stream, drops the connection through GetDataFailed.
      lock (m_locker)
      try
      {
        // Passing mRelay.Length as the count means the count check in func_WriteBlock_Register
        // always passes.
        func_WriteBlock_Register(reg, mRelay.Length, ref mRelay, 0);
      }
      catch
      {
        GetDataFailed();
      }
    }

    private void IO_read(string reg, int[] dRelay)
    {
      // This lock has no braces, so it covers the try/catch that follows but not the pause below.
      lock (m_locker)
      try
      {
        // A failed read (no response, or a reply that does not parse) is handled as a thrown one; not connected
        // gives -1 and the zeros a disconnected channel reads.
        if (func_ReadBlock_Register(reg, dRelay.Length, ref dRelay, 0) == 0)
          m_nSuccessTimes++;
        else if (IsConnected)
          GetDataFailed();
      }
      catch
      {
        GetDataFailed();
      }
      // The poll thread reads back to back while its lists are empty; a short pause after each of its reads lets a
      // caller waiting on m_locker in, as the first commit's m_isSendingData wait did.
      if (System.Threading.Thread.CurrentThread == m_KeepCommunicate)
        System.Threading.Thread.Sleep(10);
    }
    //-----------------------對應MCsoftParser結束-----------------
    /// <summary>
    /// 單一Function-從PLC讀資料封裝
    /// </summary>
    /// <param name="TagName">暫存器名稱</param>
    /// <param name="TagNum">讀出數量</param>
    /// <param name="RawData">01先預設初始的陣列值來讓程式知道要讀出幾個值出來</param>
    /// <param name="StationNo">連接PLC的編號，預設為0</param>
    /// <returns></returns>
    private int func_ReadBlock_Register(string TagName, int TagNum, ref int[] RawData, int StationNo)//讀資料
    {
      string _tagvalue = "";
      // RawData must have exactly TagNum entries; otherwise the method returns -122 and sends
      // nothing.
      if (TagNum != RawData.Length)
      {
        return -122;//-122:數量與陣列大小不符
      }

      if (IsConnected)
      {
        int myReadBuffsize = m_myTcpClient.ReceiveBufferSize;
        byte[] _readBuffer = new byte[myReadBuffsize];

        // RegRW fills strTest with the TCP frame and NetWorkStreamIm sends it. The reply is then
        // taken with one Read of up to ReceiveBufferSize bytes.
        RegRW(TagName, TagNum, ref RawData, 0, true);//true是TCPrs Mode   -處理正在發送字串
        NetWorkStreamIm();

        if (myNetworkStream.CanRead)
        {
          myNetworkStream.Read(_readBuffer, 0, myReadBuffsize);//開始讀
        }
        else return -888; //PLC無響應，回應時長超時,及嘗試為5次

        // The whole buffer is decoded, unused zero bytes included; only the data slice below is
        // used.
        _tagvalue = System.Text.Encoding.ASCII.GetString(_readBuffer, 0, myReadBuffsize);//處理收到的資料
        // Data starts at character 22 of the reply, four hex characters per word. A reply too
        // short for TagNum words makes Substring throw, and that exception reaches IO_read's
        // catch.
        _tagvalue = _tagvalue.Substring(22, 4 * TagNum);

        try
        {
          for (int i = 0; i < RawData.Length; i++)
          {
            // Each word is parsed as unsigned hex and cast to short, so "FFFE" gives -2 and "0064"
            // gives 100. Any non-hex character returns -102.
            RawData[i] = (short)System.Convert.ToInt32(_tagvalue.Substring(i * 4, 4), 16);//16進位字串轉成數值
          }

          return 0;//0:正常
        }
        catch
        {
          return -102;//連線失敗/ 接收資訊錯誤
        }
      }
      else//COM PORT
      {
        if (PortName != "")
        {
          string _value = "";
          int IndexStr = 0;

          if (IsNameVaild(PortName))
          {
            if (_comPorts[_index] != null)
            {
              RegRW(TagName, TagNum, ref RawData, 0, false);//false是RS Mode  -處理正在發送字串
              strTest += CheckSum().ToUpper();

              _comPorts[_index].DiscardInBuffer();
              _comPorts[_index].Write(Convert.ToString(EIA.ENQ) + strTest);

              while (!_value.Contains("\u0003"))
              {
                string str = Convert.ToChar(_comPorts[_index].ReadChar()).ToString();
                _value += str;
              }
            }
          }
          // The first 11 characters and the final ETX are dropped, leaving the data: a
          // 20-character reply keeps characters 11 to 18.
          IndexStr = _value.Length - 12;
          _value = _value.Substring(11, IndexStr);//處理收到的資料
          try
          {
            for (int i = 0; i < RawData.Length; i++)
            {
              // Unlike the TCP branch, this branch does not cast to short, so "FFFE" gives 65534.
              RawData[i] = System.Convert.ToInt32(_value.Substring(i * 4, 4), 16);//16進位字串轉成數值
            }
            return 0;//0:正常
          }
          catch
          {
            return -102;//連線失敗/ 接收資訊錯誤
          }
        }
        else return -1;
      }
    }

    private int func_WriteBlock_Register(string TagName, int TagNum, ref int[] RawData, int StationNo)//寫資料
    {
      string _tagvalue = "";


      // Same count check as the read routine: a mismatch returns -122 before anything is built.
      if (TagNum != RawData.Length)
      {
        return -122;//-122:數量與陣列大小不符
      }

      if (IsConnected)
      {



        int myReadBuffsize = 0;//設定通訊基本標準長度為0

        // RW 1 makes RegRW append the data words to the frame.
        RegRW(TagName, TagNum, ref RawData, 1, true);//TCPrs Mode   -處理正在發送字串

        try
        {
          NetWorkStreamIm();//開始寫
          myReadBuffsize = m_myTcpClient.ReceiveBufferSize;
        }
        catch
        {
          return -1;//1:connection failed
        }
        finally//處理正在讀字串然後回饋給TPC
        {
          // The reply is read in finally, so it is taken off the stream whether or not the try
          // failed. Its text is kept only in _tagvalue and not examined, and the method returns 0
          // unless the try returned -1.
          byte[] _readBuffer = new byte[myReadBuffsize];
          myNetworkStream.Read(_readBuffer, 0, myReadBuffsize);

          _tagvalue = System.Text.Encoding.ASCII.GetString(_readBuffer, 0, myReadBuffsize);
        }
        return 0;//0:正常
      }
      else//COM PORT
      {
        if (PortName != "")
        {
          if (IsNameVaild(PortName))
          {
            if (_comPorts[_index] != null)
            {
              RegRW(TagName, TagNum, ref RawData, 1, false);//false是RS Mode  -處理正在發送字串
              strTest += CheckSum().ToUpper();
              try
              {
                // Serial writes wait for no reply; the input buffer is cleared right after
                // sending.
                _comPorts[_index].Write(Convert.ToString(EIA.ENQ) + strTest);
                _comPorts[_index].DiscardInBuffer();
                return 0;//0:正常
              }
              catch
              {
                return -999;
              }
            }
            else return -1;
          }
          else return -1;
        }
        else return -1;
      }
    }





    //功能碼設置程序----------
    private int RegRW(string RegNo, int NumOfData, ref int[] RawData, int RW, bool TCPorRS)//(位置,數量,命令列,0R1W,網Port)
    {
      // RegNo is a one-letter device type followed by a decimal number: "D100" gives type D and
      // number 100, which is padded to "000100".
      string RegType = RegNo.Substring(0, 1);//取得要讀取寄存器的類型
      string RelayNo = RegNo.Substring(1);//取得要讀取寄存器的編號
      string Fun_Code = "";//功能類型代碼
      string SubCode = "";//子代碼
      string DataCode = "";//發送數據代碼
      string DataCodeTemp = "";//實際值碼
      string LengthC = "";//長度代碼
      int RawDataNo = 0;

      //FX5U PLC模式 LAN
      strTest = FX5UType;

      RelayNo = RelayNo.PadLeft(6, '0');
      //判斷寄存器的編號是否合法
      try
      {
        // A number that does not parse returns 1 at this point, leaving strTest as just FX5UType.
        Bol = int.Parse(RelayNo);
      }
      catch
      {
        return 1;//使用者輸入致寄存器編號資料格式有問題，回應異常為1
      }
      //判斷數據與數據命令是否合法
      try
      {
        RawDataNo = RawData.Length;
      }
      catch
      {
        return 2;//資料格式有誤，回應異常為2
      }

      //處理功能代碼的轉換
      switch (RW)
      {
        // A read request is command 0401, subcommand 0000, the type, '*', the six-digit number and
        // the word count as four hex digits. For "D100" and 2 words this is
        // "04010000D*0001000002".
        case 0://1.讀取
          Fun_Code = "0401";
          SubCode = "0000";//1點單位->0000，16點單位->0001

          DataCode = Fun_Code + SubCode + RegType + "*" + RelayNo + Convert.ToString(NumOfData, 16).PadLeft(4, '0').ToUpper();
          if (TCPorRS)
          {
            strTest = Time_out + DataCode;//當TCP時須加上監控代碼
            // TCP frames put a length field before Time_out, counting the characters of Time_out
            // plus the request as four hex digits. Here 4 + 20 = 24 gives "0018", so the frame is
            // FX5UType + "0018" + "0010" + "04010000D*0001000002".
            DataLegth = Convert.ToString(strTest.Length, 16).PadLeft(4, '0');//將長度位元轉成16進位
            strTest = FX5UType + DataLegth + strTest;
          }
          else
          {
            // Serial frames have no length field and no Time_out; the caller appends the checksum.
            strTest = FX5UType + DataCode;
          }
          break;
        case 1://2.寫入
          Fun_Code = "1401";
          SubCode = "0000";//1點單位->0000，16點單位

          for (int i = 0; i < RawDataNo; i++) //字組
          {
            // Each word is masked to 16 bits and written as four hex digits: -2 becomes "fffe" and
            // 100 becomes "0064". The TCP frame is uppercased below.
            DataCodeTemp += (Convert.ToString(RawData[i] & 0xFFFF, 16)).PadLeft(4, '0');//不足長度補0
          }
          DataCode = Fun_Code + SubCode + RegType + "*" + RelayNo + Convert.ToString(NumOfData, 16).PadLeft(4, '0').ToUpper()
            + DataCodeTemp;
          if (TCPorRS)
          {
            strTest = Time_out + DataCode;//當TCP時須加上監控代碼
            DataLegth = Convert.ToString(strTest.Length, 16).PadLeft(4, '0');//將長度位元轉成16進位
            strTest = (FX5UType + DataLegth + strTest).ToUpper();
          }
          else
          {
            strTest = FX5UType + DataCode;
          }

          break;
      }

      return 0;
    }
    //發送資料-------------
    private void NetWorkStreamIm()
    {
      // Sends strTest as ASCII on the client's stream and keeps that stream in myNetworkStream for
      // the Read that follows. Any exception is swallowed here.
      try
      {
        byte[] writeBuffer = System.Text.Encoding.ASCII.GetBytes(strTest);
        myNetworkStream = m_myTcpClient.GetStream();
        myNetworkStream.Write(writeBuffer, 0, writeBuffer.Length);
      }
      catch
      {

      }
    }
    private string CheckSum()
    {
      // Adds the character codes of strTest and keeps the last two hex digits of the sum: "AB"
      // gives 65 + 66 = 131 = 0x83, so "83".
      int Sum = 0;
      string _result = strTest.Substring(0, strTest.Length);
      string str = _result;
      foreach (char c in str)
      {
        Sum += System.Convert.ToInt32(c);
      }
      _result = System.Convert.ToString(Sum, 16);

      return _result.Substring(_result.Length - 2);
    }
    bool IsNameVaild(string portName)
    {
      // Linear search. _index is -1 when the name is absent; otherwise it stays set for the caller
      // to use with _comPorts.
      _index = -1;
      for (int i = 0; i < _portNames.Length; i++)
      {
        if (_portNames[i] == portName)
        {
          _index = i;
          break;
        }
      }
      if (_index < 0)
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    #endregion


    /// <summary>
    /// int轉2個byte
    /// </summary>
    /// <param name="nInput"></param>
    /// <returns></returns>
    private static byte[] ConvetIntTo2Bytes(int nInput)
    {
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
          nAddIn++;
        }
      }
      //回傳合併資料
      return outByteArray;
    }

    private void GetDataFailed()
    {
      // Closes the client, clears IsConnected and tells listeners. The read and write routines
      // then take their not-connected branch until Connect runs again.
      m_myTcpClient.Close();
      IsConnected = false;
      ConnectStatusChange(false);
    }
  }
}
