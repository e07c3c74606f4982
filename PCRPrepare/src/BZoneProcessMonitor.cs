using System;
using System.Collections.Generic;
using System.Linq;
using MODBUSTest;
using PLCCommunicateTool;

namespace PCRPrepare
{
    /// <summary>
    /// Static front end of the B zone run. The B zone runs on the same PLC channel (ModbusManager.modbusChannels[0])
    /// and program area as the A zone, so sending, start, pause, continue, abort and the run flags (M6 finished,
    /// M142 busy, M8 pause, M73 aborting) are ProcessMonitor's; a B run is one started with M112 (IS_RUN_AZONE)
    /// cleared, and ProcessMonitor's run events are passed on here only for such a run. B only: the step status
    /// (D70 status, D62 sub-status, polled by Home as "MonitorIDStatus"), the user check (current function D10 at
    /// the premix-check code), the premix heights the liquid detection leaves from D310, and the NG flags per output
    /// (D5000-D5191) and per sample (D5096 on) read when the run finishes. Call after ProcessMonitor.Init.
    /// </summary>
    public static class BZoneProcessMonitor
    {
        // The events ProcessMonitor also has keep its delegate types; they are passed on for a B zone run only.
        public static event ProcessMonitor.CurrentLineChangedHandle CurrentLineChanged;
        public static event ProcessMonitor.SubDisplayChangedHandle SubDisplayChanged;
        public static event ProcessMonitor.ResTimeChangedHandle ResTimeChanged;
        public static event ProcessMonitor.FinishedHandle Finished;
        public static event ProcessMonitor.AbortingFinishedHandle AbortingFinished;
        public static event ProcessMonitor.MaintainTestFinishedHandle MaintainTestFinished;
        public delegate void ProcessStatusChangedHandle(int nStatus, int nSubStatus);
        public static event ProcessStatusChangedHandle ProcessStatusChanged;
        public delegate void RequireUserCheckHandle();
        public static event RequireUserCheckHandle RequireUserCheck;

        const int PREMIX_HEIGHT_COUNT = 24;
        const int NG_COUNT = 96;

        static FX35ModbusCommunicateChannel m_BModbusChannel;
        static int m_nStatus = -1, m_nSubStatus = -1, m_nCurrentFunction;

        public static bool isPremixDetecting { get; set; }
        public static bool[] isOutputRunNG = new bool[2 * NG_COUNT];
        public static bool[] isSampleRunNG = new bool[NG_COUNT];

        public static void Init()
        {
            m_BModbusChannel = ModbusManager.modbusChannels[0];
            m_BModbusChannel.ThreadingCMDResponseCallback -= BModbusChannel_ThreadingCMDResponseCallback;
            m_BModbusChannel.ThreadingCMDResponseCallback += BModbusChannel_ThreadingCMDResponseCallback;
            ProcessMonitor.CurrentLineChanged -= OnCurrentLineChanged;
            ProcessMonitor.CurrentLineChanged += OnCurrentLineChanged;
            ProcessMonitor.SubDisplayChanged -= OnSubDisplayChanged;
            ProcessMonitor.SubDisplayChanged += OnSubDisplayChanged;
            ProcessMonitor.ResTimeChanged -= OnResTimeChanged;
            ProcessMonitor.ResTimeChanged += OnResTimeChanged;
            ProcessMonitor.Finished -= OnFinished;
            ProcessMonitor.Finished += OnFinished;
            ProcessMonitor.AbortingFinished -= OnAbortingFinished;
            ProcessMonitor.AbortingFinished += OnAbortingFinished;
            ProcessMonitor.MaintainTestFinished -= OnMaintainTestFinished;
            ProcessMonitor.MaintainTestFinished += OnMaintainTestFinished;
            if (m_BModbusChannel.IsConnected)
            {
                TempCoeA = m_BModbusChannel.ReadParam((int)DeviceChannel.D_Address.Cooler_TEMP_CoeA) / 100.0;
                TempCoeB = m_BModbusChannel.ReadParam((int)DeviceChannel.D_Address.Cooler_TEMP_CoeB) / 100.0;
            }
        }

        static bool isBZoneRun
        {
            get { return !ProcessMonitor.isAZoneRunning; }
        }

        static void OnCurrentLineChanged(int nCurrentLine, int nTotalLine)
        {
            if (isBZoneRun && CurrentLineChanged != null)
                CurrentLineChanged(nCurrentLine, nTotalLine);
        }

        static void OnSubDisplayChanged(string szDisplay)
        {
            if (isBZoneRun && SubDisplayChanged != null)
                SubDisplayChanged(szDisplay);
        }

        static void OnResTimeChanged(TimeSpan szResTime)
        {
            if (isBZoneRun && ResTimeChanged != null)
                ResTimeChanged(szResTime);
        }

        static void OnFinished(TimeSpan span)
        {
            if (!isBZoneRun)
                return;
            int[] output = m_BModbusChannel.ReadDValue((int)DeviceChannel.D_Address.OUTPUT_RESULT, NG_COUNT);
            int[] sample = m_BModbusChannel.ReadDValue((int)DeviceChannel.D_Address.OUTPUT_RESULT + NG_COUNT, NG_COUNT);
            // One flag per output well the page allows (two plates, the words D5000-D5191 it zeroes), read as two
            // blocks of 96 as Modbus allows: the second plate's flags are the words the sample flags come from.
            isOutputRunNG = Array.ConvertAll(output.Concat(sample).ToArray(), v => v != 0);
            isSampleRunNG = Array.ConvertAll(sample, v => v != 0);
            if (Finished != null)
                Finished(span);
        }

        static void OnAbortingFinished()
        {
            if (isBZoneRun && AbortingFinished != null)
                AbortingFinished();
        }

        static void OnMaintainTestFinished()
        {
            if (isBZoneRun && MaintainTestFinished != null)
                MaintainTestFinished();
        }

        static void BModbusChannel_ThreadingCMDResponseCallback(ReadCMD ThreadingCMD)
        {
            if (ThreadingCMD.Message == "MonitorIDStatus")
            {
                int nStatus = ((int[])ThreadingCMD.result)[0];
                int nSubStatus = m_BModbusChannel.ReadDValue((int)DeviceChannel.D_Address.CURRENT_SUBSTATUS_ID, 1)[0];
                if ((nStatus != m_nStatus || nSubStatus != m_nSubStatus) && isBZoneRun && ProcessStatusChanged != null)
                    ProcessStatusChanged(nStatus, nSubStatus);
                m_nStatus = nStatus;
                m_nSubStatus = nSubStatus;
            }
            else if (ThreadingCMD.Message == "MonitorCurrentBasicFunction")
            {
                int nFunction = ((int[])ThreadingCMD.result)[0];
                if (nFunction == (int)BasicFunction.USER_CODE_PremixCheck && nFunction != m_nCurrentFunction && isBZoneRun)
                    UsercheckTest();
                m_nCurrentFunction = nFunction;
            }
        }

        public static List<int[]> TotalCommand
        {
            get { return ProcessMonitor.TotalCommand; }
            set { ProcessMonitor.TotalCommand = value; }
        }

        public static bool SendCmdCodeToPLC(List<int[]> command)
        {
            return ProcessMonitor.SendCmdCodeToPLC(command);
        }

        /// <summary>
        /// Like ProcessMonitor.CycleStart, but marks the run as the B zone's (M112 cleared).
        /// </summary>
        public static void CycleStart()
        {
            m_BModbusChannel.WriteMValue((int)DeviceChannel.M_Address.IS_RUN_AZONE, false);
            isRunFinished = false;
            m_BModbusChannel.WriteMValue((int)DeviceChannel.M_Address.CYCLE_START, true);
        }

        public static void RunMaintain()
        {
            ProcessMonitor.isMainTainRunning = true;
            CycleStart();
        }

        public static void Pause() { ProcessMonitor.Pause(); }
        public static void Continue() { ProcessMonitor.Continue(); }
        public static void Abort() { ProcessMonitor.Abort(); }
        public static void AbortMotorTest() { ProcessMonitor.AbortMotorTest(); }

        public static bool isRunFinished
        {
            get { return ProcessMonitor.isRunFinished; }
            set { ProcessMonitor.isRunFinished = value; }
        }

        public static bool isBusy
        {
            get { return ProcessMonitor.isBusy; }
        }

        public static bool isPause
        {
            get { return ProcessMonitor.isPause; }
        }

        public static bool isAborting
        {
            get { return ProcessMonitor.isAborting; }
            set { ProcessMonitor.isAborting = value; }
        }

        /// <summary>
        /// Liquid height (mm) the detection left for a premix point (hundredths of mm, two words per point from D310).
        /// </summary>
        public static double GetPreMixHeight(int nIndex)
        {
            return m_BModbusChannel.ReadParam((int)DeviceChannel.Liquid_D_Address.DETECT_HEIGHT_PREMIX_0 + 2 * nIndex) / 100.0;
        }

        public static void ClearPreMixHeight()
        {
            m_BModbusChannel.WriteDValueList((int)DeviceChannel.Liquid_D_Address.DETECT_HEIGHT_PREMIX_0, new int[2 * PREMIX_HEIGHT_COUNT]);
        }

        /// <summary>
        /// Cooler coefficients (Init reads them; the R&amp;D page sets them): raw = A * T + B.
        /// </summary>
        public static double TempCoeA { get; set; }
        public static double TempCoeB { get; set; }

        /// <summary>
        /// Cooler temperature corrected with TempCoeA/B (raw tenths of a degree from D48).
        /// </summary>
        public static double CoolerTemp
        {
            get
            {
                int nRaw = m_BModbusChannel.ReadDValue((int)DeviceChannel.D_Address.CURRENT_COOLER_TEMP, 1)[0];
                return (nRaw / 10.0 - TempCoeB) / TempCoeA;
            }
        }

        /// <summary>
        /// Raises Finished without reading or writing the controller.
        /// </summary>
        public static void FinisheTest(TimeSpan time)
        {
            if (Finished != null)
                Finished(time);
        }

        /// <summary>
        /// Raises RequireUserCheck without the controller.
        /// </summary>
        public static void UsercheckTest()
        {
            if (RequireUserCheck != null)
                RequireUserCheck();
        }

        public enum ErrorCode
        {
            Normal = (int)ProcessMonitor.ErrorCode.NO_ERROR,
            EM_STOP = (int)ProcessMonitor.ErrorCode.EM_STOP,
            BY_EXCEED_POSITIVE = (int)ProcessMonitor.ErrorCode.BY_EXCEED_POSITIVE,
            BY_EXCEED_NAGETIVE = (int)ProcessMonitor.ErrorCode.BY_EXCEED_NAGETIVE,
            BV_EXCEED_POSITIVE = (int)ProcessMonitor.ErrorCode.BV_EXCEED_POSITIVE,
            BV_EXCEED_NAGETIVE = (int)ProcessMonitor.ErrorCode.BV_EXCEED_NAGETIVE,
            BX_EXCEED_POSITIVE = (int)ProcessMonitor.ErrorCode.BX_EXCEED_POSITIVE,
            BX_EXCEED_NAGETIVE = (int)ProcessMonitor.ErrorCode.BX_EXCEED_NAGETIVE,
            BC_EXCEED_POSITIVE = (int)ProcessMonitor.ErrorCode.BC_EXCEED_POSITIVE,
            BC_EXCEED_NAGETIVE = (int)ProcessMonitor.ErrorCode.BC_EXCEED_NAGETIVE,
            BX_POSITION_ERROR = (int)ProcessMonitor.ErrorCode.BX_POSITION_ERROR,
            BY_POSITION_ERROR = (int)ProcessMonitor.ErrorCode.BY_POSITION_ERROR,
            BV_POSITION_ERROR = (int)ProcessMonitor.ErrorCode.BV_POSITION_ERROR,
            BC_POSITION_ERROR = (int)ProcessMonitor.ErrorCode.BC_POSITION_ERROR,
            DROP_TIP_ERROR = (int)ProcessMonitor.ErrorCode.DROP_TIP_ERROR,
            GET_TIP_ERROR = (int)ProcessMonitor.ErrorCode.GET_TIP_ERROR,
            TIP_DROPED = (int)ProcessMonitor.ErrorCode.TIP_DROPED,
            REMOVE_TIP_BEFORE_START = (int)ProcessMonitor.ErrorCode.REMOVE_TIP_BEFORE_START,
            HOME_NOT_FIINISEHD = (int)ProcessMonitor.ErrorCode.HOME_NOT_FIINISEHD,
        }

        public enum WarningCode
        {
            DRAWER_OPENED = (int)ProcessMonitor.WarningCode.DRAWER_OPENED,
            DOOR_OPENED = (int)ProcessMonitor.WarningCode.DOOR_OPENED,
        }
    }
}
