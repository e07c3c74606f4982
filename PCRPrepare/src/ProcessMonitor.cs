/*
 * Wraps one PLC, reached over Modbus channel 0, as a static run monitor. Init binds the channel,
 * loads the optical and heater coefficients, and subscribes a response callback that turns
 * periodic monitor replies into events for the UI. Most properties read or write PLC D registers
 * and M coils directly, and several fall back to cached fields while the channel is disconnected,
 * so their setters update both. A run is loaded with SendCmdCodeToPLC and then started with
 * CycleStart, while Pause, Continue and Abort set coils. Completion arrives in the MonitorStatus
 * reply and is routed to the abort, maintenance or normal-run event, in that priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Media;
using System.Windows;

using PLCCommunicateTool;
using MODBUSTest;

namespace PCRPrepare
{
    /// <summary>
    /// All state is static, so there is one monitor per process; Init must run before any member
    /// that touches m_AModbusChannel, which stays null until then.
    /// </summary>
    public static class ProcessMonitor
    {
        #region delegates

        /// <summary>
        /// Raised from the MonitorCurrentLine reply with the PLC's current line and the row count
        /// of TotalCommand, and only while TotalCommand is set.
        /// </summary>
        public delegate void CurrentLineChangedHandle(int nCurrentLine, int nTotalLine);
        public static event CurrentLineChangedHandle CurrentLineChanged;

        public delegate void DisplayChangedHandle(string szDisplay);
        public static event DisplayChangedHandle DisplayChanged;

        public delegate void SubDisplayChangedHandle(string szDisplay);
        public static event SubDisplayChangedHandle SubDisplayChanged;

        public delegate void BasicFunctionChangedHandle(string szDisplay);
        public static event BasicFunctionChangedHandle BasicFunctionChanged;

        /// <summary>
        /// Carries the remaining-time reply read as whole minutes, so 95 arrives as 1 hour 35
        /// minutes.
        /// </summary>
        public delegate void ResTimeChangedHandle(TimeSpan szResTime);
        public static event ResTimeChangedHandle ResTimeChanged;

        /// <summary>
        /// Raised on normal run completion with the elapsed minutes read from D32, and by
        /// FinisheTest with a time the caller supplies.
        /// </summary>
        public delegate void FinishedHandle(TimeSpan RealSpendTime);
        public static event FinishedHandle Finished;

        /// <summary>
        /// Raised after an abort completes, once the maintenance coils and M6 have been cleared.
        /// </summary>
        public delegate void AbortingFinishedHandle();
        public static event AbortingFinishedHandle AbortingFinished;

        /// <summary>
        /// Raised when a maintenance run completes, after the same coil resets as the abort path.
        /// </summary>
        public delegate void MaintainTestFinishedHandle();
        public static event MaintainTestFinishedHandle MaintainTestFinished;

        /// <summary>
        /// Both values arrive calibrated: the heater with TempCoeA and TempCoeB, the cooler with
        /// the BZoneProcessMonitor coefficients.
        /// </summary>
        public delegate void TempChangedHandle(double nCurrentHeater, double nCurrentCooler);
        public static event TempChangedHandle TempChanged;

        public delegate void DoorStatusChangedHandle(bool isOpen);
        public static event DoorStatusChangedHandle DoorStatusChanged;

        #endregion

        #region members

        /// <summary>
        /// Last line number received in a MonitorCurrentLine reply, exposed through CurrentLine.
        /// </summary>
        private static int m_nCurrentLine = 0;
        private static string m_szDisplay = "";
        private static string m_subDisplay = "";

        private static List<int[]> m_nTotalCommandList;

        /// <summary>
        /// Fallback for isRunFinished while the channel is disconnected; the setter updates it on
        /// every call.
        /// </summary>
        private static bool m_isFinished = false;
        private static bool m_isManual = false;

        /// <summary>
        /// Each barcode array has 48 entries, all null until assigned.
        /// </summary>
        private static string[] m_szSampleBarcode = new string[48];
        private static string[] m_szElutionBarcode = new string[48];
        private static string[] m_szBloodTubeBarcode = new string[48];

        private static string m_szKitBarcode = "";

        private static DateTime m_StartTime;
        /// <summary>
        /// Caches for TotalSampleNumber and RunSequence; their setters always write these, and
        /// their getters return them only while disconnected.
        /// </summary>
        private static int m_nSampleNumber = 0;
        private static int m_nRunSequence = 0;

        /// <summary>
        /// Fallbacks for isBusy, isPause and isAZoneRunning while disconnected; the isBusy and
        /// isAZoneRunning setters change only these fields, never the PLC.
        /// </summary>
        private static bool m_isBusy = false;
        private static bool m_isPause = false;
        private static bool m_isAZone = false;

        /// <summary>
        /// Last cooler reading that fell strictly between 5 and 30 degrees; readings outside that
        /// range leave it unchanged.
        /// </summary>
        private static double m_CoolerTemp = 0;

        private static bool m_DoorStatus = false;

        private static MODE m_MODE;

        private static List<OpticsCoefficient> m_opticsCoefficients;

        private static List<Member> m_MemberData;

        public enum AZoneStatus
        {
            Ready,
            Pause
        }


        /// <summary>
        /// RunMode maps RunSequence 0 to ER and every other value to EL.
        /// </summary>
        public enum MODE
        {
            ER,
            EL,
        }

        /// <summary>
        /// Set from modbusChannels[0] in Init; most members use this field, while HeaterTemp and
        /// the completion handlers address modbusChannels[0] directly, which after Init is the same
        /// channel.
        /// </summary>
        static PLCCommunicateTool.FX35ModbusCommunicateChannel m_AModbusChannel ;

        #endregion

        /// <summary>
        /// The callback subscription and the optical coefficient load happen before the connection
        /// check, so InitOpticalCalculator reads parameters without testing IsConnected, while the
        /// M79 reset and the heater coefficients happen only when connected. Calling Init again
        /// adds a second subscription of the same handler, so each reply would then be handled
        /// twice.
        /// </summary>
        public static void Init()
        {
            m_AModbusChannel = ModbusManager.modbusChannels[0] ;
            m_AModbusChannel.ThreadingCMDResponseCallback += M_AModbusChannel_ThreadingCMDResponseCallback;
            InitOpticalCalculator();
            if (ModbusManager.modbusChannels[0].IsConnected)
            {
                ModbusManager.modbusChannels[0].WriteMValue(79, false);
                // Both parameters are stored in hundredths, so a raw 105 gives a coefficient of
                // 1.05; when the channel is disconnected both keep their default of 0.
                TempCoeA = ModbusManager.modbusChannels[0].ReadParam(7908) / 100.0;
                TempCoeB = ModbusManager.modbusChannels[0].ReadParam(7910) / 100.0;
            }
        }

        #region member property

        public static List<SampleData> AZoneOpticsData
        {
            get;
            set;
        }

        public static List<int[]> OpticsRawData
        {
            get;
            set;
        }

        /// <summary>
        /// Reads D10 on each access; -1 means the channel was disconnected and is not a PLC value.
        /// </summary>
        public static int CurrentFunction
        {
            get
            {
                if (m_AModbusChannel.IsConnected)
                {
                    int[] temp = m_AModbusChannel.ReadDValue(10, 1);
                    return temp[0];
                }
                else
                    return -1;
            }
        }

        public static string ProgramName
        {
            get;
            set;
        }

        public static bool isInternalControl
        {
            get;
            set;
        }

        public static bool isDNase
        {
            get;
            set;
        }

        public static int SampleVolume
        {
            get;
            set;
        }

        public static int ElutionVolume
        {
            get;
            set;
        }

        public static string ElutionBuffer
        {
            get;
            set;
        }

        public static string LysisTime
        {
            get;
            set;
        }

        public static bool isOptics
        {
            get;
            set;
        }

        public static bool isCoolerOn
        {
            get;
            set;
        }

        public static List<int[]> TotalCommand
        {
            get;
            set;
        }

        public static int[] ParamArray
        {
            get;
            set;
        }

        public static ControlMode ParamControlMode
        {
            get;
            set;
        }

        public static RecipeParam RecipeParam
        {
            get;
            set;
        }

        /// <summary>
        /// The getter prefers D28 when connected; the setter writes D28 only when connected but
        /// always updates the cache, so the cache holds the last locally set value.
        /// </summary>
        public static int TotalSampleNumber
        {
            get
            {
                if (m_AModbusChannel.IsConnected)
                {
                    int[] temp = m_AModbusChannel.ReadDValue(28, 1);
                    return temp[0];
                }
                else
                    return m_nSampleNumber;
            }

            set
            {
                if (m_AModbusChannel.IsConnected)
                {
                    m_AModbusChannel.WriteDValue(28, value);
                }
                m_nSampleNumber = value;
            }
        }

        /// <summary>
        /// Reads M74 when connected and returns false otherwise; the setter writes M74 without a
        /// connection check.
        /// </summary>
        public static bool isAllFinished
        {
            get
            {
                if (m_AModbusChannel.IsConnected)
                {
                    bool[] temp = m_AModbusChannel.ReadMValue(74, 1);
                    return temp[0];
                }
                else
                {
                    return false;
                }
            }

            set
            {
                m_AModbusChannel.WriteMValue(74, value);
            }
        }

        /// <summary>
        /// Backed by D26 with the same connected-or-cached pattern as TotalSampleNumber; RunMode
        /// and the completion messages both read it.
        /// </summary>
        public static int RunSequence
        {
            get
            {
                if (m_AModbusChannel.IsConnected)
                {
                    int[] temp = m_AModbusChannel.ReadDValue(26, 1);
                    return temp[0];
                }
                else
                    return m_nRunSequence;
            }

            set
            {
                if (m_AModbusChannel.IsConnected)
                {
                    m_AModbusChannel.WriteDValue(26, value);
                }

                m_nRunSequence = value;
            }
        }

        public static MODE RunMode
        {
            get
            {
                if (RunSequence == 0)
                    return MODE.ER;
                else
                    return MODE.EL;
            }
        }

        /// <summary>
        /// isAborting, isMainTainFinish and isMainTainRunning use M73, M190 and M80 with no cached
        /// fallback, so every get and set goes to the channel.
        /// </summary>
        public static bool isAborting
        {
            get
            {
                return m_AModbusChannel.ReadMValue(73, 1)[0];
            }

            set
            {
                m_AModbusChannel.WriteMValue(73, value);
            }
        }


        public static bool isMainTainFinish
        {
            get
            {
                return m_AModbusChannel.ReadMValue(190, 1)[0];
            }

            set
            {
                m_AModbusChannel.WriteMValue(190, value);
            }
        }

        public static bool isMainTainRunning
        {
            get
            {
                return m_AModbusChannel.ReadMValue(80, 1)[0];
            }
            set
            {
                m_AModbusChannel.WriteMValue(80, value);
            }
        }

        /// <summary>
        /// Backed by M6 when connected; the abort and maintenance completion paths clear the same
        /// coil directly on channel 0.
        /// </summary>
        public static bool isRunFinished
        {
            get
            {
                if (m_AModbusChannel.IsConnected)
                {
                    bool[] temp = m_AModbusChannel.ReadMValue(6, 1);
                    return temp[0];
                }
                else
                    return m_isFinished;
            }
            set
            {
                if (m_AModbusChannel.IsConnected)
                {
                    m_AModbusChannel.WriteMValue(6, value);
                }
                m_isFinished = value;
            }
        }

        /// <summary>
        /// When connected the value comes from M142, so a locally set value is visible only while
        /// disconnected.
        /// </summary>
        public static bool isBusy
        {
            get
            {
                if (m_AModbusChannel.IsConnected)
                {
                    bool[] temp = m_AModbusChannel.ReadMValue(142, 1);
                    return temp[0];
                }
                else
                    return m_isBusy;
            }

            set
            {
                m_isBusy = value;
            }
        }

        /// <summary>
        /// Reads M112, the coil CycleStart sets; the setter changes only the cached field.
        /// </summary>
        public static bool isAZoneRunning
        {
            get
            {
                if (m_AModbusChannel.IsConnected)
                {
                    bool[] temp = m_AModbusChannel.ReadMValue(112, 1);
                    return temp[0];
                }
                else
                    return m_isAZone;
            }
            set
            {
                m_isAZone = value;
            }
        }

        /// <summary>
        /// Read-only; returns M8 when connected and the cached field otherwise.
        /// </summary>
        public static bool isPause
        {
            get
            {
                if (m_AModbusChannel.IsConnected)
                {
                    bool[] temp = m_AModbusChannel.ReadMValue(8, 1);
                    return temp[0];
                }
                else
                    return m_isPause;
            }
        }

        public static bool isBloodTube
        {
            get;
            set;
        }

        public static bool isSampleBarcodeFinished
        {
            get;
            set;
        }

        /// <summary>
        /// Each access reads 45 registers through UpdateDisplay, and yields an empty string without
        /// reading when TotalCommand is null or empty.
        /// </summary>
        public static string CurrentDisplay
        {
            get
            {
                return UpdateDisplay();
            }
        }

        public static int CurrentLine
        {
            get
            {
                return m_nCurrentLine;
            }
        }

        /// <summary>
        /// Reads D6 on every access; unlike the flag properties it has no disconnected fallback.
        /// </summary>
        public static int CurrentErrorLine
        {
            get
            {
                int ErrorLine = m_AModbusChannel.ReadDValue(6, 1)[0];
                return ErrorLine;
            }
        }

        /// <summary>
        /// Produces the same text as CurrentDisplay, from the same register block.
        /// </summary>
        public static string CurrentErrorDisplay
        {
            get
            {
                string sError = UpdateDisplay();
                return sError;
            }
        }

        /// <summary>
        /// Raw D30 value, with no scaling and no disconnected fallback.
        /// </summary>
        public static int RemainTime
        {
            get
            {
                int nResTime;
                nResTime = m_AModbusChannel.ReadDValue(30, 1)[0];
                return nResTime;
            }
        }

        /// <summary>
        /// D46 holds tenths of a degree, so 375 reads as 37.5; this value is uncalibrated, unlike
        /// HeaterTemp, which applies TempCoeA and TempCoeB to the same register.
        /// </summary>
        public static double CurrentTemp
        {
            get
            {
                int nCurrentTemp;
                nCurrentTemp = m_AModbusChannel.ReadDValue(46, 1)[0];
                return nCurrentTemp / 10.0;
            }
        }

        public static double SetTemp
        {
            get
            {
                int nSetTemp;
                nSetTemp = m_AModbusChannel.ReadDValue(47, 1)[0];
                return nSetTemp / 10.0;
            }
            // The setter scales to tenths and truncates, so 37.56 is written as 375 and reads back
            // as 37.5.
            set
            {
                int nSetTemp = (int)(value * 10);
                m_AModbusChannel.WriteDValue(47, nSetTemp);
            }
        }

        /// <summary>
        /// Heater calibration pair, applied as (raw / 10 - TempCoeB) / TempCoeA by HeaterTemp and
        /// by the MonitorTemp reply.
        /// </summary>
        public static double TempCoeA
        {
            get;
            set;
        }

        public static double TempCoeB
        {
            get;
            set;
        }
        #endregion
        #region member function

        /// <summary>
        /// Builds the main status text from D100 to D144: each 16-bit word holds two characters,
        /// high byte first, so a word of 0x4142 yields "AB" and 45 words give 90 characters. No
        /// trimming is done, so unused byte slots appear in the result as the characters they hold.
        /// </summary>
        private static string UpdateDisplay()
        {
            if (TotalCommand == null)
                return "";
            else if (TotalCommand.Count == 0)
                return "";

            int[] szDisplayArray = m_AModbusChannel.ReadDValue(100, 45);
            string szDisplay = "";

            for (int i = 0; i < szDisplayArray.Length; ++i)
            {
                // Integer division and remainder by 0x100 split the word into its high and low
                // bytes.
                int nChar1 = szDisplayArray[i] / 0x100;
                int nChar2 = szDisplayArray[i] % 0x100;

                string strChar = Convert.ToString((char)nChar1) + Convert.ToString((char)nChar2);

                szDisplay += strChar;
            }

            return szDisplay;
        }



        /// <summary>
        /// Same decoding as UpdateDisplay, applied to D500 through D544.
        /// </summary>
        private static string UpdateSubDisplay()
        {
            if (TotalCommand == null)
                return "";
            else if (TotalCommand.Count == 0)
                return "";

            int[] szDisplayArray = m_AModbusChannel.ReadDValue(500, 45);
            string szDisplay = "";

            for (int i = 0; i < szDisplayArray.Length; ++i)
            {
                int nChar1 = szDisplayArray[i] / 0x100;
                int nChar2 = szDisplayArray[i] % 0x100;

                string strChar = Convert.ToString((char)nChar1) + Convert.ToString((char)nChar2);

                szDisplay += strChar;
            }
            
            return szDisplay;
        }

        /// <summary>
        /// Upper limit on command rows accepted by SendCmdCodeToPLC, checked before the terminating
        /// row is added.
        /// </summary>
        private const int MAX_CMD_COUNT = 1680;


        public static List<OpticsCoefficient> OpticsCoefficients
        {
            get
            {
                return m_opticsCoefficients;
            }

            set
            {
                m_opticsCoefficients = value;
            }
        }

        /// <summary>
        /// Returns false without writing anything when there are more than MAX_CMD_COUNT rows, so a
        /// list of exactly 1680 is accepted and sent as 1681 rows. The all-zero terminating row is
        /// appended to the caller's own list, so passing the same list to another call carries that
        /// row along.
        /// </summary>
        public static bool SendCmdCodeToPLC(List<int[]> command)
        {
            if (command.Count > MAX_CMD_COUNT)
            {
                return false;
            }
            command.Add(new int[10]);  //add the last

            int nCmdAddress = 0;
            // The rows are regrouped by DevideCommandToBiggerArray with 8 as its argument, and
            // each returned array is written at consecutive R addresses starting from 0.
            List<int[]> retList = FunctionProcessor.DevideCommandToBiggerArray(command, 8);

            //Send command to PLC
            for (int i = 0; i < retList.Count; ++i)
            {
                int[] arrCommand = retList[i];
                 m_AModbusChannel.WriteRValueList(nCmdAddress, arrCommand);

                // Advancing by the written length keeps the blocks contiguous, so arrays of 80 and
                // 80 elements go to R0 and R80.
                nCmdAddress += arrCommand.Length;
            }

            return true;
        }

        /// <summary>
        /// Sets M112, which isAZoneRunning reads, then clears the finished flag before setting M55,
        /// so isRunFinished reads false for the new run rather than the previous result. The
        /// recorded start time comes from the local clock, not from the PLC.
        /// </summary>
        public static void CycleStart()
        {
            m_AModbusChannel.WriteMValue(112, true);
            isRunFinished = false;
            m_AModbusChannel.WriteMValue(55, true);  //Start Running
            m_StartTime = DateTime.Now;
        }

        /// <summary>
        /// Setting M80 before starting makes the MonitorStatus completion path raise
        /// MaintainTestFinished instead of Finished.
        /// </summary>
        public static void RunMaintain()
        {
            isMainTainRunning = true;
            CycleStart();
        }

        /// <summary>
        /// Pause, Continue and Abort only set their coils (M58, M59 and M56) to true; nothing here
        /// resets them.
        /// </summary>
        public static void Pause()
        {
            m_AModbusChannel.WriteMValue(58, true);
        }

        public static void Continue()
        {
            m_AModbusChannel.WriteMValue(59, true);
        }

        public static void Abort()
        {
            m_AModbusChannel.WriteMValue(56, true);
        }

        /// <summary>
        /// Writes M190, the same coil that isMainTainFinish reads and writes.
        /// </summary>
        public static void AbortMotorTest()
        {
            m_AModbusChannel.WriteMValue(190, true);
        }
        #endregion

        /// <summary>
        /// Values are explicit and have gaps, so casting an integer that falls in a gap, such as 2,
        /// gives an unnamed ErrorCode.
        /// </summary>
        public enum ErrorCode
        {
            NO_ERROR = 0,
            EM_STOP = 1,
            AY_EXCEED_POSITIVE = 6,
            AY_EXCEED_NAGETIVE = 7,
            AV_EXCEED_POSITIVE = 11,
            AV_EXCEED_NAGETIVE = 12,
            AX_EXCEED_POSITIVE = 16,
            AX_EXCEED_NAGETIVE = 17,
            AC_EXCEED_POSITIVE = 21,
            AC_EXCEED_NAGETIVE = 22,
            BY_EXCEED_POSITIVE = 23,
            BY_EXCEED_NAGETIVE = 24,
            BV_EXCEED_POSITIVE = 25,
            BV_EXCEED_NAGETIVE = 26,
            BX_EXCEED_POSITIVE = 27,
            BX_EXCEED_NAGETIVE = 28,
            BC_EXCEED_POSITIVE = 29,
            BC_EXCEED_NAGETIVE = 30,
            AX_POSITION_ERROR = 31,
            AY_POSITION_ERROR = 32,
            AV_POSITION_ERROR = 33,
            AC_POSITION_ERROR = 34,
            BX_POSITION_ERROR = 35,
            BY_POSITION_ERROR = 36,
            BV_POSITION_ERROR = 37,
            BC_POSITION_ERROR = 38,
            OPTIC_CONNECT_FAILED = 40,
            TEMP_CONTROLLER_CONNECT_FAILED = 41,
            PRESSURE_CONTROL_CONNECT_FAILED = 42,
            DEVIDER_MOVE_ERROR = 43,
            PREVENT_DROP_MOVE_ERROR = 44,
            MG_MOVE_ERROR = 45,
            DROP_TIP_ERROR = 50,
            GET_TIP_ERROR = 51,
            TIP_DROPED = 52,
            REMOVE_TIP_BEFORE_START = 53,
            HOME_NOT_FIINISEHD = 55,
        }

        public enum WarningCode
        {
            DRAWER_OPENED = 1,
            DOOR_OPENED = 2,
        }

        /// <summary>
        /// Reads D46, converts tenths to degrees and applies the heater calibration, so raw 375
        /// with TempCoeB 0.5 and TempCoeA 1.0 gives (37.5 - 0.5) / 1.0 = 37.0. Any exception from
        /// the read is turned into 0, so a result of 0 cannot be told apart from a failed read.
        /// </summary>
        public static double HeaterTemp
        {
            get
            {
                try
                {
                    int nCurrentTemp;
                    nCurrentTemp = ModbusManager.modbusChannels[0].ReadDValue(46, 1)[0];
                    double temp = (nCurrentTemp / 10.0 - TempCoeB) / TempCoeA;
                    return temp;
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Dispatches channel replies by their Message string, and event handlers run synchronously
        /// on whatever thread invokes this callback. Each case casts result to the array type it
        /// expects, so a reply carrying another type throws InvalidCastException here. Several
        /// cases also read more registers while handling the reply.
        /// </summary>
        static void M_AModbusChannel_ThreadingCMDResponseCallback(ReadCMD ThreadingCMD)
        {
            switch (ThreadingCMD.Message)
            {
                case "MonitorRestTime":
                    {
                        int nResTime =  ((int[])ThreadingCMD.result)[0];
                        // The reply is taken as minutes, so 95 becomes 1:35:00.
                        TimeSpan szResTime = new TimeSpan(0, nResTime, 0);
                        if (ResTimeChanged != null)
                            ResTimeChanged(szResTime);
                        break;
                    }
                case "MonitorCurrentBasicFunction":
                    {
                        int nCurrentFunction = ((int[])ThreadingCMD.result)[0];
                        // The raw value is cast to BasicFunction without a range check; a value
                        // with no named member reaches the final else and gives an empty
                        // sub-display.
                        BasicFunction temp = (BasicFunction)nCurrentFunction;

                        string szDisplay = "";

                        if (temp == BasicFunction.Delay)
                        {
                            int[] nSetTime = m_AModbusChannel.ReadDValue(25, 1);
                            int[] nCurrentTime = m_AModbusChannel.ReadDValue(24, 1);

                            // Both times are divided by 10 with integer division, so 125 shows as
                            // 12.
                            szDisplay = (nSetTime[0] /10).ToString() + " / " + (nCurrentTime[0]/10).ToString();
                        }
                        else if (temp == BasicFunction.Heater)
                        {

                            int[] nCurrentTemp = m_AModbusChannel.ReadDValue(46, 1);
                            int[] nSetTemp = m_AModbusChannel.ReadDValue(47, 1);
                            // Integer division drops the tenths and the reading is uncalibrated
                            // here, so raw 375 and 400 show as "Heater  37 / 40".
                            szDisplay = "Heater  " + (nCurrentTemp[0] / 10).ToString() + " / " + ((nSetTemp[0])  / 10).ToString();
                        }
                        else if (temp == BasicFunction.Draw)
                        {
                            szDisplay = "Draw";
                        }
                        else if (temp == BasicFunction.Spit)
                        {
                            szDisplay = "Spit";
                        }
                        else
                        {
                            szDisplay = "";
                        }

                        if (SubDisplayChanged != null)
                            SubDisplayChanged(szDisplay);
                        if (BasicFunctionChanged != null)
                            BasicFunctionChanged(temp.ToString());
                        break;

                    }

                case "MonitorTemp":
                    {
                        int nCurrentHeaterTemp = ((int[])ThreadingCMD.result)[0];
                        // Index 0 carries the heater reading and index 2 the cooler reading; index
                        // 1 is not used.
                        int nCurrentCoolerTemp = ((int[])ThreadingCMD.result)[2];

                        double CoolerTemp = nCurrentCoolerTemp / 10.0;
                        double HeaterTemp = nCurrentHeaterTemp / 10.0;

                        HeaterTemp = (HeaterTemp - TempCoeB) / TempCoeA;
                         // The cooler is calibrated with BZoneProcessMonitor's coefficients rather
                         // than this class's pair.
                         CoolerTemp = (CoolerTemp - BZoneProcessMonitor.TempCoeB) / BZoneProcessMonitor.TempCoeA;
                        if (TempChanged != null)
                            TempChanged(HeaterTemp, CoolerTemp);

                        // TempChanged has already been raised with any value; only readings
                        // strictly between 5 and 30 update m_CoolerTemp, so 4.9 or 30.0 leave the
                        // last in-range reading in place.
                        if (CoolerTemp > 5 && CoolerTemp < 30)
                            m_CoolerTemp = CoolerTemp;
                        break;
                    }

                case "MonitorCurrentLine":
                    {
                        m_nCurrentLine = ((int[])ThreadingCMD.result)[0];

                        // Both checks read the PLC on every reply; while aborting and not yet
                        // finished, the line event is skipped and only the aborting text is shown.
                        if (isAborting && !isRunFinished)
                        {
                            if (DisplayChanged != null)
                            {
                                DisplayChanged("Aborting...");
                                // The sub-display is cleared only inside the DisplayChanged check,
                                // so with no DisplayChanged subscriber it is not cleared.
                                if (SubDisplayChanged != null)
                                    SubDisplayChanged("");
                            }
                        }
                        else
                        {
                            if (CurrentLineChanged != null && TotalCommand != null)
                            {
                                CurrentLineChanged(m_nCurrentLine, TotalCommand.Count);
                            }

                            // Once the run is finished the line event still fires but the display
                            // is left alone, so the completion text set by MonitorStatus stays.
                            if (!isRunFinished)
                            {
                                if (DisplayChanged != null)
                                {
                                    DisplayChanged(UpdateDisplay());
                                    if (SubDisplayChanged != null)
                                        SubDisplayChanged("");
                                }
                            }
                        }


                        break;
                    }
                case "MonitorStatus":
                    {
                        bool[] bFlag = (bool[])ThreadingCMD.result;

                        // Only the seventh flag in the reply is acted on; when it is false, or for
                        // any other flag, nothing changes.
                        if( bFlag[ 6] )
                        {
                            // Abort takes priority over maintenance, so if both flags are set only
                            // AbortingFinished is raised; both maintenance coils and M6 are
                            // cleared before the event, so handlers see the reset state.
                            if (isAborting)
                            {
                                isMainTainRunning = false;
                                isMainTainFinish = false;
                                ModbusManager.modbusChannels[0].WriteMValue(6, false);
                                if (AbortingFinished != null)
                                    AbortingFinished();
                            }
                            else if ( isMainTainRunning)
                            {
                                isMainTainRunning = false;
                                isMainTainFinish = false;
                                ModbusManager.modbusChannels[0].WriteMValue(6, false);

                                if (MaintainTestFinished != null)
                                    MaintainTestFinished();
                            }
                            else
                            {

                                // D32 is taken as elapsed minutes for the Finished event.
                                int nSpendTime = ModbusManager.modbusChannels[0].ReadDValue(32, 1)[0];

                                TimeSpan span = new TimeSpan(0, nSpendTime, 0);
                                // The message depends on RunSequence and TotalSampleNumber: 30
                                // samples in sequence 0 gives "First Run Complete", 30 in sequence
                                // 1 gives "Complete", and sequence 1 with 24 or fewer shows no
                                // message, yet Finished is raised in every case. Unlike the abort
                                // and maintenance branches, this branch does not clear M6.
                                if (RunSequence == 0 && TotalSampleNumber <= 24)
                                {
                                    if (DisplayChanged != null)
                                    {
                                        DisplayChanged("Complete");
                                    }
                                }
                                else if (RunSequence == 0 && TotalSampleNumber > 24)
                                {
                                    if (DisplayChanged != null)
                                        DisplayChanged("First Run Complete");
                                }
                                else if (RunSequence == 1 && TotalSampleNumber > 24)
                                {
                                    if (DisplayChanged != null)
                                    {
                                        DisplayChanged("Complete");
                                    }
                                }
                                if (Finished != null)
                                    Finished(span);
                                
                            }  
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Reads 28 parameters from 5900 as four blocks of seven, one block per wavelength in the
        /// order 230, 260, 280 and 320, and scales each by 1/10000, so raw 12345 becomes 1.2345.
        /// Coefficient Cn of wavelength index i sits at offset 7*i+n, so C3 for 280 is at offset
        /// 17. The finished list replaces m_opticsCoefficients in a single assignment.
        /// </summary>
        private static void InitOpticalCalculator()
        {
            int[] coeff = m_AModbusChannel.ReadParamList(5900, 7 * 4);
            int[] waveLength = { 230, 260, 280, 320};

            List<OpticsCoefficient> opticsCoefficients = new List<OpticsCoefficient>();

            for (int i = 0; i < 4; i++)
            {
                OpticsCoefficient opticsCoefficient = new OpticsCoefficient();
                opticsCoefficient.WaveLength = waveLength[i];
                opticsCoefficient.C0 = coeff[7 * i + 0] / 10000.0;
                opticsCoefficient.C1 = coeff[7 * i + 1] / 10000.0;
                opticsCoefficient.C2 = coeff[7 * i + 2] / 10000.0;
                opticsCoefficient.C3 = coeff[7 * i + 3] / 10000.0;
                opticsCoefficient.C4 = coeff[7 * i + 4] / 10000.0;
                opticsCoefficient.C5 = coeff[7 * i + 5] / 10000.0;
                opticsCoefficient.C6 = coeff[7 * i + 6] / 10000.0;

                opticsCoefficients.Add(opticsCoefficient);
            }

            m_opticsCoefficients = opticsCoefficients;
        }

        /// <summary>
        /// Applies the same completion handling as the MonitorStatus reply to a flag array passed
        /// in directly; nMonitorDevice is not read.
        /// </summary>
        private static void ModbusChannel_StatusValueCallback(int nMonitorDevice, bool[] nValue)
        {

            if (nValue[6])
            {
                if (isAborting)
                {
                    isMainTainRunning = false;
                    isMainTainFinish = false;
                    ModbusManager.modbusChannels[0].WriteMValue(6, false);
                    if (AbortingFinished != null)
                        AbortingFinished();
                }
                else if (isMainTainRunning)
                {
                    isMainTainRunning = false;
                    isMainTainFinish = false;
                    ModbusManager.modbusChannels[0].WriteMValue(6, false);
                    if (MaintainTestFinished != null)
                        MaintainTestFinished();
                }
                else
                {
                    int nSpendTime = ModbusManager.modbusChannels[0].ReadDValue(32, 1)[0];

                    TimeSpan span = new TimeSpan(0, nSpendTime, 0);
                    if (RunSequence == 0 && TotalSampleNumber <= 24)
                    {
                        if (DisplayChanged != null)
                        {
                            DisplayChanged("Complete");
                        }
                    }
                    else if (RunSequence == 0 && TotalSampleNumber > 24)
                    {
                        if (DisplayChanged != null)
                            DisplayChanged("First Run Complete");
                    }
                    else if (RunSequence == 1 && TotalSampleNumber > 24)
                    {
                        if (DisplayChanged != null)
                        {
                            DisplayChanged("Complete");
                        }
                    }
                    if (Finished != null)
                        Finished(span);
                }
            }
            
        }

        /// <summary>
        /// Raises Finished with the given time without reading the PLC or changing any display.
        /// </summary>
        public static void FinisheTest(TimeSpan time)
        {
            if (Finished != null)
                Finished(time);
        }

    }
}
