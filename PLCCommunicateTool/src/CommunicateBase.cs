/*
 * Provides the shared polling engine for PLC links. A subclass supplies Connect, Close and the raw
 * register and bit reads and writes, and runs KeepCommunicate as an endless loop that drains three
 * public queues. Callers add ReadCMD objects to ThreadingCMDList to have them re-read every cycle,
 * or to SingleCMDList for a one-shot read, and add WriteCMD objects to SingleWriteCMDList for a
 * one-shot write. SendReadCommand and SendWriteCommand map each command's CMDType onto the
 * abstract methods. Results land in ReadCMD.result and go out through the response events, while
 * link changes go out through ConnectChangeCallback. The string helpers pack two ASCII bytes into
 * each 16-bit register, in opposite byte orders for D and R.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace PLCCommunicateTool
{
    /*
     * 定义PLC通信相关的信息
     */
    public abstract class CommunicateBase
    {
        /// <summary>
        /// IP Array
        /// </summary>
        public int[] IP;

        /// <summary>
        /// Is Device Connected?
        /// RW the Class Property
        /// </summary>
        public bool IsConnected;

        /// <summary>
        /// 建立或关闭通信线程
        /// </summary>
        public List<ReadCMD> ThreadingCMDList = new List<ReadCMD>();

        /// <summary>
        /// 单次读写通信用
        /// </summary>
        public List<ReadCMD> SingleCMDList = new List<ReadCMD>();
        /// <summary>
        /// Each write queued here is sent once in the next service pass, in queue order, and then
        /// removed.
        /// </summary>
        public List<WriteCMD> SingleWriteCMDList = new List<WriteCMD>();

        /*
         * delegate
         */
        public delegate void ConnectChangeDelegate(bool isConnect);
        /// <summary>
        /// Handlers receive the same ReadCMD object that was queued, with result already filled in.
        /// </summary>
        public delegate void SingleCMDResponseDelegate(ReadCMD SingleCMD);
        public delegate void ThreadingCMDResponseDelegate(ReadCMD ThreadingCMD);

        /*
         * Events
         */
        /// <summary>
        /// Event for set io result in UI
        /// </summary>
        public event ConnectChangeDelegate ConnectChangeCallback;
        /// <summary>
        /// Raised on the thread running KeepCommunicate, once per pass for every ThreadingCMDList
        /// entry.
        /// </summary>
        public event ThreadingCMDResponseDelegate ThreadingCMDResponseCallback;
        /// <summary>
        /// A one-shot read leaves SingleCMDList only when this event has a handler; see
        /// UpdateSingleCMDResponse.
        /// </summary>
        public event SingleCMDResponseDelegate SingleCMDResponseCallback;

        /*
         * All Method to close threading, when aplication exit
         */
        /// <summary>
        /// Close The Device Connected
        /// </summary>
        public abstract void Close();

        //PLC Read Related
        //基本固定用代码，禁止动，改变。
        protected void KeepCommunicate()
        {
            // Each pass does one of three things: it waits while disconnected, it probes the link
            // when nothing is queued, or it serves all three queues and then pauses for one
            // second.
            while (true)
            {
                if (this.IsConnected == false)
                {
                    // Polls once a second until Connect sets IsConnected.
                    System.Threading.Thread.Sleep(1000);
                }
                else if (this.ThreadingCMDList.Count == 0 && this.SingleCMDList.Count == 0 && this.SingleWriteCMDList.Count == 0)
                {
                    // With every queue empty, a one-register read of D1 acts as a keep-alive, and
                    // any exception from it is treated as a lost link.
                    try
                    {
                        ReadDValue(1, 1);
                    }
                    catch
                    {
                        this.IsConnected = false;
                        ConnectStatusChange(false);
                        Close();
                    }
                }
                else
                {
                    // Threading reads run first, then one-shot reads, then writes.
                    try
                    {
                        //Threading
                        for (int i = 0; i < this.ThreadingCMDList.Count; i++)
                        {
                            SendReadCommand(ThreadingCMDList[i]);
                            // Threading commands are never removed here, so each is re-read and
                            // reported every pass until a caller takes it out of the list.
                            UpdateThreadindCMDResponse(ThreadingCMDList[i]);
                        }
                        //Read
                        for (int i = 0; i < this.SingleCMDList.Count; i++)
                        {
                            ReadCMD singleCMD = this.SingleCMDList[i];
                            SendReadCommand(singleCMD);
                            UpdateSingleCMDResponse(singleCMD);
                            // The response step may remove the command. Stepping i back then keeps
                            // the next one from being skipped. Example: with three commands,
                            // removing index 0 shifts the second to index 0, and i-- followed by
                            // the loop's i++ reads it next.
                            if (!this.SingleCMDList.Contains(singleCMD))
                            {
                                i--;
                            }
                        }
                        //Write
                        for (int i = 0; i < this.SingleWriteCMDList.Count; i++)
                        {
                            SendWriteCommand(this.SingleWriteCMDList[i]);
                            // Removing at i and stepping back sends every queued write once, front
                            // to back.
                            this.SingleWriteCMDList.Remove(this.SingleWriteCMDList[i]);
                            i--;
                        }
                    }
                    catch
                    {
                        // Any exception drops every queued command, so callers must queue them
                        // again after reconnecting. The loop then reports the disconnection and
                        // calls Close.
                        this.IsConnected = false;
                        this.ThreadingCMDList.Clear();
                        this.SingleCMDList.Clear();
                        this.SingleWriteCMDList.Clear();
                        ConnectStatusChange(false);
                        Close();
                    }
                    // This pause sets the polling period for threading commands.
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }

        private void SendReadCommand(ReadCMD cMD)
        {
            // Stores the reading in cMD.result. Its runtime type depends on the kind: bool[] for
            // M, X and Y; int[] for D, R and Param; string for StringD and StringR. A kind not
            // listed leaves result unchanged.
            switch (cMD.cMDType)
            {
                case CMDType.DValue:
                    cMD.result = ReadDValue(cMD.nStartAddress, cMD.nReadLength);
                    break;
                case CMDType.MValue:
                    cMD.result = ReadMValue(cMD.nStartAddress, cMD.nReadLength);
                    break;
                case CMDType.RValue:
                    cMD.result = ReadRValue(cMD.nStartAddress, cMD.nReadLength);
                    break;
                case CMDType.StringD:
                    cMD.result = ReadStringFromD(cMD.nStartAddress, cMD.nReadLength);
                    break;
                case CMDType.StringR:
                    cMD.result = ReadStringFromR(cMD.nStartAddress, cMD.nReadLength);
                    break;
                case CMDType.XValue:
                    cMD.result = ReadXValue(cMD.nStartAddress, cMD.nReadLength);
                    break;
                case CMDType.YValue:
                    cMD.result = ReadYValue(cMD.nStartAddress, cMD.nReadLength);
                    break;
                case CMDType.Param:
                    // Here nReadLength counts 32-bit parameters, so twice as many registers are
                    // read.
                    cMD.result = ReadParamList(cMD.nStartAddress, cMD.nReadLength);
                    break;
                default:
                    break;
            }
        }

        private void SendWriteCommand(WriteCMD cMD)
        {
            // data must match the kind: int[] for D and R, a bool for M, and any object for the
            // string kinds, which use ToString. A mismatched type makes the cast throw, and
            // KeepCommunicate treats that as a lost link. Kinds not listed here, such as X, Y and
            // Param, are dropped without a write.
            switch (cMD.cMDType)
            {
                case CMDType.DValue:
                    WriteDValueList(cMD.nStartAddress, (int[])cMD.data);
                    break;
                case CMDType.MValue:
                    WriteMValue(cMD.nStartAddress, (bool)cMD.data);
                    break;
                case CMDType.RValue:
                    WriteRValueList(cMD.nStartAddress, (int[])cMD.data);
                    break;
                case CMDType.StringD:
                    // String writes need the five-argument WriteCMD constructor, since only it
                    // sets nWriteLength.
                    WriteStringToD(cMD.nStartAddress, cMD.nWriteLength, cMD.data.ToString());
                    break;
                case CMDType.StringR:
                    // WriteStringToR takes the text before the length, the reverse of
                    // WriteStringToD.
                    WriteStringToR(cMD.nStartAddress, cMD.data.ToString(), cMD.nWriteLength);
                    break;
                default:
                    break;
            }
        }

        /*
         * 以下为公共读值方法
         */
        /// <summary>
        /// 从寄存器中读取ASCII码表示的字符
        /// </summary>
        /// <param name="nDevice"></param>
        /// <param name="nLength"></param>
        /// <returns></returns>
        public string ReadStringFromD(int nDevice, int nLength)
        {
            // Decodes each register as two ASCII characters, low byte first: 0x4241 gives 0x41
            // then 0x42.
            int[] result = ReadDValue(nDevice, nLength);

            string readstring = "";

            for (int i = 0; i < result.Length; i++)
            {
                // Registers equal to 0x2020 or 0 are dropped wherever they occur. A register with
                // only one zero byte still adds a NUL character, so 0x0041 gives 0x41 followed by
                // char 0.
                if (result[i] == 0x2020 || result[i] == 0x0000)   //跳过空的读数
                {
                    continue;
                }
                else
                {
                    int data1 = result[i] % 256;
                    int data2 = result[i] / 256;
                    string string1 = Convert.ToString((char)data1);
                    string string2 = Convert.ToString((char)data2);
                    string string3 = string1 + string2;

                    readstring +=  string3;
                }
                
            }
            return readstring;
        }

        /// <summary>
        /// 写入字符到寄存器中
        /// </summary>
        /// <param name="nDevice"></param>
        /// <param name="szData"></param>
        /// <param name="nLength"></param>
        public void WriteStringToD(int nDevice, int nLength, string szData)
        {
            // Two bytes per register, zero-filled.
            byte[] byte1 = new byte[nLength * 2];
            byte[] getByteData = Encoding.ASCII.GetBytes(szData);  //假如szData字符串的长度是1，nLength寄存器的长度应该是2，剩下1个高字节0在GXworks中显示为空格，赋值为0（空字符）
            int[] data1;

            for (int i = 0; i < byte1.Length; i++)
            {
                byte1[i] = 0;
            }

            // Text longer than nLength*2 bytes is cut off.
            for (int i = 0; i < getByteData.Length && i < byte1.Length; i++)
            {
                byte1[i] = getByteData[i];
            }

            data1 = new int[nLength];

            for (int i = 0; i < data1.Length; i++)
            {
                // Packs each byte pair low byte first, matching ReadStringFromD. Example: ABC with
                // nLength 2 gives bytes 41 42 43 00 and registers 0x4241 and 0x0043.
                data1[i] = byte1[i * 2 + 1] * 256 + byte1[2 * i];
            }

            WriteDValueList(nDevice, data1);
        }

        /// <summary>
        /// 从寄存器中读取未知内容
        /// </summary>
        /// <param name="nDevice"></param>
        /// <param name="nLength"></param>
        /// <returns></returns>
        public string ReadStringFromR(int nDevice, int nLength)
        {
            // Uses the reverse byte order to ReadStringFromD: the high byte is the first
            // character, so 0x4142 yields 0x41 then 0x42.
            int[] result = ReadRValue(nDevice, nLength);

            string readstring = "";

            // Nothing is skipped, so every register adds exactly two characters, padding included.
            for (int i = 0; i < result.Length; i++)
            {
                int data1 = result[i] / 256;
                int data2 = result[i] % 256;
                string string1 = Convert.ToString((char)data1);
                string string2 = Convert.ToString((char)data2);
                string string3 = string1 + string2;

                readstring += string3;
            }

            return readstring;
        }

        /// <summary>
        /// 在变址寄存器里写入未知内容
        /// </summary>
        /// <param name="nDevice"></param>
        /// <param name="szData"></param>
        /// <param name="nLength"></param>
        public void WriteStringToR(int nDevice, string szData, int nLength)
        {
            // Pads with 0x20 spaces rather than zeros and packs the high byte first, mirroring
            // ReadStringFromR. Example: ABC with nLength 2 gives bytes 41 42 43 20 and registers
            // 0x4142 and 0x4320.
            byte[] byte1 = new byte[nLength * 2];
            byte[] getByteData = Encoding.ASCII.GetBytes(szData);
            int[] data1;

            for (int i = 0; i < byte1.Length; i++)
            {
                byte1[i] = 0x20;
            }

            for (int i = 0; i < getByteData.Length; i++)
            {
                byte1[i] = getByteData[i];
            }

            data1 = new int[nLength];

            for (int i = 0; i < data1.Length; i++)
            {
                data1[i] = byte1[i * 2] * 256 + byte1[2 * i + 1];
            }

            WriteRValueList(nDevice, data1);
        }



        /// <summary>
        /// Change Status in UI
        /// </summary>
        /// <param name="isConnected"></param>
        public virtual void ConnectStatusChange(bool isConnected)
        {
            // Handlers run on whichever thread reports the change: the caller of Connect, the
            // polling thread, or any thread whose exchange fails.
            if (ConnectChangeCallback != null)
            {
                ConnectChangeCallback(isConnected);
            }
        }

        /// <summary>
        /// Change Status in UI
        /// </summary>
        /// <param name="cMD"></param>
        public virtual void UpdateThreadindCMDResponse(ReadCMD cMD)
        {
            if (ThreadingCMDResponseCallback != null)
            {
                ThreadingCMDResponseCallback(cMD);
            }
        }

        /// <summary>
        /// Change Status in UI
        /// </summary>
        /// <param name="cMD"></param>
        public virtual void UpdateSingleCMDResponse(ReadCMD cMD)
        {
            if (SingleCMDResponseCallback != null)
            {
                SingleCMDResponseCallback(cMD);
                // Only this removal ends a one-shot read. With no handler attached, the command
                // stays queued and is read again every pass.
                this.SingleCMDList.Remove(cMD);
            }
        }

        /*
         * All Method for Connect Or Close Device
         */

        /// <summary>
        /// 连接
        /// </summary>
        /// <param name="nIP1"></param>
        /// <param name="nIP2"></param>
        /// <param name="nIP3"></param>
        /// <param name="nIP4"></param>
        public abstract void Connect(int nIP1, int nIP2, int nIP3, int nIP4);
 

        /*
         * All method for PLC read or write
         */

        /// <summary>
        /// 读取连接KX点位值
        /// </summary>
        /// <param name="nIDevice"></param>
        /// <returns></returns>
        public abstract bool[] ReadXValue(int nIDevice, int nAmount);


        /// <summary>
        /// 读取连接KY点位值
        /// </summary>
        /// <param name="nIDevice"></param>
        /// <returns></returns>
        public abstract bool[] ReadYValue(int nIDevice, int nAmount);

        /// <summary>
        /// 读取D寄存器值
        /// </summary>
        /// <param name="nStarD"></param>
        /// <param name="nAmount"></param>
        /// <returns></returns>
        public abstract int[] ReadDValue(int nStarD, int nAmount);

        /// <summary>
        /// 读取连接M点位值
        /// </summary>
        /// <param name="nMDevice"></param>
        /// <returns></returns>
        public abstract bool[] ReadMValue(int nMDevice, int nAmount);

        /// <summary>
        /// 向M点位写值
        /// </summary>
        /// <param name="nMDevice"></param>
        /// <param name="isOn"></param>
        public abstract void WriteMValue(int nMDevice, bool isOn);

        /// <summary>
        /// 向连接R点位读值
        /// </summary>
        /// <param name="nStarD"></param>
        /// <param name="nAmount"></param>
        /// <returns></returns>
        public abstract int[] ReadRValue(int nStarD, int nAmount);

        /// <summary>
        /// R点位写值
        /// </summary>
        /// <param name="nDevice"></param>
        /// <param name="nValue"></param>
        public abstract void WriteRValue(int nDevice, int nValue);

        /// <summary>
        /// R点位连续写值
        /// </summary>
        /// <param name="nDevice"></param>
        /// <param name="data"></param>
        public abstract void WriteRValueList(int nDevice, int[] data);


        /// <summary>
        /// Writes a single register; the queue path uses WriteDValueList instead.
        /// </summary>
        public abstract void WriteDValue(int nDevice, int nValue);

        /// <summary>
        /// D点位连续写值
        /// </summary>
        /// <param name="nDevice"></param>
        /// <param name="data"></param>
        public abstract void WriteDValueList(int nDevice, int[] data);



        /*
         * 读写两字节参数值
         */
        /// <summary>
        /// 读取两字节参数值
        /// </summary>
        /// <param name="nDevice"></param>
        /// <returns></returns>
        public abstract int ReadParam(int nDevice);


        /// <summary>
        /// 读取两字节参数值
        /// </summary>
        /// <param name="nDevice"></param>
        /// <returns></returns>
        public abstract int[] ReadParamList(int nDevice, int nAmount);

        /// <summary>
        /// 写值
        /// </summary>
        /// <param name="nDevice"></param>
        /// <param name="nParamData"></param>
        public abstract void WriteParam(int nDevice, int nParamData);

        /// <summary>
        /// 写值
        /// </summary>
        /// <param name="nDevice"></param>
        /// <param name="nData"></param>
        public abstract void WriteParamList(int nDevice, int[] nData);
    }

    /*
     * 一次发送的命令
     */
    public class ReadCMD
    {
        /// <summary>
        /// For Param reads this is a D register number, and nReadLength is a count of two-register
        /// values.
        /// </summary>
        public int nStartAddress;
        public int nReadLength;
        /// <summary>
        /// Set by SendReadCommand before the response event fires, and null until the first read.
        /// </summary>
        public object result;
        public CMDType cMDType;
        /// <summary>
        /// Free text carried with the command to the response handlers.
        /// </summary>
        public string Message;

        public ReadCMD(CMDType Type, int nStart, int nLength, string szForWhat)
        {
            this.cMDType = Type;
            this.nStartAddress = nStart;
            this.nReadLength = nLength;
            this.Message = szForWhat;
        }
    }

    public class WriteCMD
    {
        public int nStartAddress;
        public int nWriteLength;
        /// <summary>
        /// Boxed payload that SendWriteCommand casts according to cMDType.
        /// </summary>
        public object data;
        public CMDType cMDType;
        public string Message;

        /// <summary>
        /// Leaves nWriteLength at 0, so it fits D, R and M writes; string kinds need the other
        /// constructor.
        /// </summary>
        public WriteCMD(CMDType Type, int nStart, object writeData, string szForWhat)
        {
            this.cMDType = Type;
            this.nStartAddress = nStart;
            this.data = writeData;
            this.Message = szForWhat;
        }

        public WriteCMD(CMDType Type, int nStart, object writeData, int nLength, string szForWhat)
        {
            this.cMDType = Type;
            this.nStartAddress = nStart;
            this.data = writeData;
            this.Message = szForWhat;
            this.nWriteLength = nLength;
        }
    }
}
