/*
 * Runs UV sterilization for 15, 30 or 60 minutes and shows its progress. Each duration button
 * sends one FunctionUV command to the PLC through BZoneProcessMonitor and starts a maintenance
 * run. The completion, pause, continue and abort paths switch the running and pause panels. A
 * background thread started in the constructor polls a PLC D register once a second while
 * m_isContinue is true and pushes the value to the remaining-time label on the UI thread. Loading
 * and unloading the page also set and clear PLC M bit 79.
 */
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using MODBUSTest;

namespace PCRPrepare.Maintain
{
    /// <summary>
    /// UVSterilizationPage.xaml 的交互逻辑
    /// </summary>
    public partial class UVSterilizationPage : Page
    {
        private delegate void FinishedInvoker();
        private delegate void RemainTimeChangeInvoker(int nRemainTime);

        /// <summary>
        /// Started once per page instance. It loops forever and, being a background thread, ends
        /// only with the process.
        /// </summary>
        private Thread m_GetRemainTime = null;
        /// <summary>
        /// Written on the UI thread by Page_Loaded and Page_Unloaded, and read by the polling
        /// thread to decide whether to query the PLC.
        /// </summary>
        bool m_isContinue = false;

        /// <summary>
        /// True from a duration button press until that run completes or is aborted. Completion
        /// events while it is false are ignored.
        /// </summary>
        private bool m_isExcute = false;

        public UVSterilizationPage()
        {
            InitializeComponent();
            // The event is static, so each page instance created keeps receiving it.
            BZoneProcessMonitor.MaintainTestFinished += BZoneProcessMonitor_MaintainTestFinished;
            m_GetRemainTime = new Thread(KeepCommunicate);
            m_GetRemainTime.IsBackground = true;
            m_GetRemainTime.Start();
            Loaded += UVSterilizationPage_Loaded;
            Unloaded += UVSterilizationPage_Unloaded;
        }

        /// <summary>
        /// 正常完成事件
        /// </summary>
        void BZoneProcessMonitor_MaintainTestFinished()
        {
            if (!m_isExcute)
            {
                return;
            }

            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new FinishedInvoker(BZoneProcessMonitor_MaintainTestFinished), null);
            }
            else
            {
                if (this.IsLoaded)
                {
                    // Resets the shared run-finished flag only while this page is displayed.
                    BZoneProcessMonitor.isRunFinished = false;
                }
                m_isExcute = false;
                // Hiding the pause panel as well covers a run that ends while paused.
                ShowUVPause(false);
                ShowUVExcute(false);
            }
        }

        /// <summary>
        /// 頁面卸載時的處理
        /// </summary>
        private void UVSterilizationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            ModbusManager.modbusChannels[0].WriteMValue(79, false);
        }

        /// <summary>
        /// 頁面載入時的處理
        /// </summary>
        private void UVSterilizationPage_Loaded(object sender, RoutedEventArgs e)
        {
            ModbusManager.modbusChannels[0].WriteMValue(79, true);
        }

        void KeepCommunicate()
        {
            while (true)
            {
                // While polling is off, the thread only wakes every 100 ms to recheck the flag.
                if (!m_isContinue)
                {
                    Thread.Sleep(100);
                    continue;
                }

                try
                {
                    // Reads register 59 through ReadDValue and takes the first element as the
                    // remaining time. The UI update is synchronous, so the 1 s sleep begins only
                    // after the label has changed.
                    int nRemainTime = ModbusManager.modbusChannels[0].ReadDValue(59, 1)[0];
                    UpdateRemainTimeToUI(nRemainTime);
                }
                catch
                {
                    // A failed read or update skips the 1 s sleep, so the next attempt follows at
                    // once.
                    continue;                   
                }
                Thread.Sleep(1000);
            }
        }

        private void UpdateRemainTimeToUI(int nRemainTime)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new RemainTimeChangeInvoker(UpdateRemainTimeToUI), nRemainTime);
            }
            else
            {
                // The raw integer is shown as read, with no unit conversion.
                lblRemainTime.Content = nRemainTime;
            }
        }

        //回Setting
        private void btnBackToSetting_Click(object sender, RoutedEventArgs e)
        {
			ScreenManager.ToSettingPage();
        }


        //15分鐘 UV消毒
        private void btnUV15min_Click(object sender, RoutedEventArgs e)
        {
            // The label and the FunctionUV argument carry the same number of minutes. The 30 and
            // 60 minute handlers differ only in that number.
            lblUVTotalTime.Content = 15;
            System.Collections.Generic.List<FunctionBase> listFunctionsBase = new System.Collections.Generic.List<FunctionBase>();
            listFunctionsBase.Add(new FunctionUV("15"));  //uvon 15
            System.Collections.Generic.List<int[]> cmdCodeConverted = FunctionProcessor.ConvertListFunciotnBaseToIntArray(listFunctionsBase);  //將BaseFunction轉換為int[]
            // Frames are sent to the PLC before RunMaintain is called.
            BZoneProcessMonitor.SendCmdCodeToPLC(cmdCodeConverted);
            BZoneProcessMonitor.RunMaintain();

            m_isExcute = true;
            ShowUVExcute(true);
        }

        //30分鐘 UV消毒
        private void btnUV30min_Click(object sender, RoutedEventArgs e)
        {
            lblUVTotalTime.Content = 30;
            System.Collections.Generic.List<FunctionBase> listFunctionsBase = new System.Collections.Generic.List<FunctionBase>();
            listFunctionsBase.Add(new FunctionUV("30"));  //uvon 30
            System.Collections.Generic.List<int[]> cmdCodeConverted = FunctionProcessor.ConvertListFunciotnBaseToIntArray(listFunctionsBase);  //將BaseFunction轉換為int[]
            BZoneProcessMonitor.SendCmdCodeToPLC(cmdCodeConverted);
            BZoneProcessMonitor.RunMaintain();

            m_isExcute = true;
            ShowUVExcute(true);
        }

        //60分鐘 UV消毒
        private void btnUV60min_Click(object sender, RoutedEventArgs e)
        {
            lblUVTotalTime.Content = 60;
            System.Collections.Generic.List<FunctionBase> listFunctionsBase = new System.Collections.Generic.List<FunctionBase>();
            listFunctionsBase.Add(new FunctionUV("60"));  //uvon 60
            System.Collections.Generic.List<int[]> cmdCodeConverted = FunctionProcessor.ConvertListFunciotnBaseToIntArray(listFunctionsBase);  //將BaseFunction轉換為int[]
            BZoneProcessMonitor.SendCmdCodeToPLC(cmdCodeConverted);
            BZoneProcessMonitor.RunMaintain();

            m_isExcute = true;
            ShowUVExcute(true);
        }

        //UV消毒執行中顯示部分
        private void ShowUVExcute(bool isExcute)
        {
            btnPause.Visibility = isExcute ? Visibility.Visible : Visibility.Hidden;
            CanvasUVRemainTime.Visibility = isExcute ? Visibility.Visible : Visibility.Hidden;
            CanvasUVWarning.Visibility = isExcute ? Visibility.Visible : Visibility.Hidden;
        }

        //暫停部分
        private void ShowUVPause(bool isPause)
        {
            CanvasPause.Visibility = isPause ? Visibility.Visible : Visibility.Hidden;
            btnContinue.Visibility = isPause ? Visibility.Visible : Visibility.Hidden;
            btnAbort.Visibility = isPause ? Visibility.Visible : Visibility.Hidden;
        }

        //暫停
        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the completion and abort paths, Pause leaves the running panel visible and
            // only adds the pause panel.
            BZoneProcessMonitor.Pause();
            ShowUVPause(true);
        }

        //繼續
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            BZoneProcessMonitor.Continue();
            ShowUVPause(false);
            ShowUVExcute(true);
        }

        //結束
        private void btnAbort_Click(object sender, RoutedEventArgs e)
        {
            // Clearing m_isExcute makes the completion handler ignore any finish raised for the
            // aborted run.
            BZoneProcessMonitor.Abort();
            m_isExcute = false;
            ShowUVPause(false);
            ShowUVExcute(false);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Enables remaining-time polling while the page is shown; Page_Unloaded turns it off
            // again.
            m_isContinue = true;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            m_isContinue = false;
        }

        private void btnTest_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Calls the completion handler directly, as if the run had ended. It does nothing
            // unless m_isExcute is true.
            BZoneProcessMonitor_MaintainTestFinished();
        }
    }
}
