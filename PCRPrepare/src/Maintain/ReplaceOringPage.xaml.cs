/*
 * Drives a two-stage O-ring replacement screen. Starting sends a divider move plus the step-one
 * script to the PLC through ProcessMonitor. When that run completes, the page shows the
 * instruction panel, and pressing Finished sends the step-two script; when the second run
 * completes, the page returns to the maintenance screen. m_isExcute decides which completion
 * events are handled and m_isFirstRunFinished records which stage has ended. Loading and unloading
 * the page set and clear PLC M bit 79.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PCRPrepare.Maintain;
using MODBUSTest;

namespace PCRPrepare.Maintain
{
    /// <summary>
    /// ReplaceOringPage.xaml 的交互逻辑
    /// </summary>
    public partial class ReplaceOringPage : Page
    {
        private delegate void FinishedInvoker();

        /// <summary>
        /// True only between sending a sequence and handling its completion. Completions arriving
        /// while it is false are ignored, which is how Abort keeps a late finish from advancing the
        /// stages.
        /// </summary>
        private bool m_isExcute = false;
        /// <summary>
        /// False before and during step one, and true from step-one completion through the step-two
        /// run. A completion seen while true ends step two.
        /// </summary>
        private bool m_isFirstRunFinished = false;
        private bool m_isAllFinished = false;

        public ReplaceOringPage()
        {
            InitializeComponent();
            // Handlers attach to static ProcessMonitor events for every page instance created,
            // whether or not it is on screen. The IsLoaded checks limit their UI effects.
            ProcessMonitor.MaintainTestFinished += new ProcessMonitor.MaintainTestFinishedHandle(ProcessMonitor_MaintainTestFinished);
            ProcessMonitor.AbortingFinished += new ProcessMonitor.AbortingFinishedHandle(ProcessMonitor_AbortingFinished);
            Loaded += ReplaceOringPage_Loaded;
            Unloaded += ReplaceOringPage_Unloaded;
        }

        private delegate void AbortingFinishedInvoker();
        /// <summary>
        /// Abort按鈕執行結束事件
        /// </summary>
        private void ProcessMonitor_AbortingFinished()
        {
            // The event may be raised off the UI thread, so the handler re-enters itself through
            // Dispatcher.Invoke, which blocks the caller until the UI thread has run it.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new AbortingFinishedInvoker(ProcessMonitor_AbortingFinished), null);
            }
            else
            {
                // With the stage flag cleared, a later Finished press returns to the maintenance
                // page instead of starting step two.
                m_isFirstRunFinished = false;
                if (this.IsLoaded)
                {
                    CanvasAborting.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 頁面卸載時的事件
        /// </summary>
        private void ReplaceOringPage_Unloaded(object sender, RoutedEventArgs e)
        {
            ModbusManager.modbusChannels[0].WriteMValue(79, false);
        }

        /// <summary>
        /// 頁面載入時的事件
        /// </summary>
        private void ReplaceOringPage_Loaded(object sender, RoutedEventArgs e)
        {
            ModbusManager.modbusChannels[0].WriteMValue(79, true);
        }

        /// <summary>
        /// 完成事件
        /// </summary>
        void ProcessMonitor_MaintainTestFinished()
        {
            // Checked on the raising thread before marshalling, and checked again when the call
            // re-enters on the UI thread.
            if (!m_isExcute)
            {
                return;
            }

            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new FinishedInvoker(ProcessMonitor_MaintainTestFinished), null);
            }
            else
            {
                m_isExcute = false;
                if (this.IsLoaded)
                {
                    ProcessMonitor.isRunFinished = false;
                }
                // The first completion finds this flag false, sets it and shows the instructions.
                // After Finished starts step two, the next completion finds it true, resets it and
                // leaves for the maintenance page.
                if (m_isFirstRunFinished)
                {
                    m_isFirstRunFinished = false;
                    ShowOringExcute(false);
					ScreenManager.ToMaintain();
                }
                else
                {
                    m_isFirstRunFinished = true;
                    ShowReplaceOringSOP(true);
                }
            }
        }

        //回上一頁
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
			ScreenManager.ToMaintain();
        }

        //o-ring更換流程
        private void ShowOringExcute(bool isExcute)
        {
            btnPause.Visibility = isExcute ? Visibility.Visible : Visibility.Hidden;
            CanvasExcuteORingReplace.Visibility = isExcute ? Visibility.Visible : Visibility.Hidden;
        }

        //暫停
        private void ShowOringPause(bool isPause)
        {
            CanvasPause.Visibility = isPause ? Visibility.Visible : Visibility.Hidden;
            btnContinue.Visibility = isPause ? Visibility.Visible : Visibility.Hidden;
            btnAbort.Visibility = isPause ? Visibility.Visible : Visibility.Hidden;
        }

        private void BtnExcuteORingReplace_Click(object sender, RoutedEventArgs e)
        {
            // Starting always begins again at step one.
            m_isFirstRunFinished = false;
            List<FunctionBase> listFunctionsBase = new List<FunctionBase>();
            listFunctionsBase.Add(new FunctionDevider("Divider_Right"));  //Divider移到定位孔
            listFunctionsBase.AddRange(FunctionProcessor.GetBaseFunctionFromFile("Maintainance\\ReplaceOring\\O-Ring step1.rsp", null, null));
            List<int[]> cmdCodeConverted = FunctionProcessor.ConvertListFunciotnBaseToIntArray(listFunctionsBase);  //將BaseFunction轉換為int[]
            ProcessMonitor.SendCmdCodeToPLC(cmdCodeConverted);
            ProcessMonitor.RunMaintain();

            m_isExcute = true;
            lblReplaceOring.Content = "Moving to O-Ring replace position";
            ShowOringExcute(true);
        }

        //暫停
        private void BtnPause_Click(object sender, RoutedEventArgs e)
        {
            // Swaps the running panel for the pause panel, whose Continue and Abort buttons decide
            // the next step.
            ProcessMonitor.Pause();
            ShowOringExcute(false);
            ShowOringPause(true);
        }

        //繼續
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            ProcessMonitor.Continue();
            lblReplaceOring.Content = "Moving to O-Ring replace position";
            ShowOringPause(false);
            ShowOringExcute(true);
        }

        //中止
        private void btnAbort_Click(object sender, RoutedEventArgs e)
        {
            // Clearing both flags makes any completion from the aborted run be ignored and makes
            // the next start begin at step one.
            ProcessMonitor.Abort();
            m_isExcute = false;
            m_isFirstRunFinished = false;
            ShowOringExcute(false);
            ShowOringPause(false);
        }

        //Replace O-Ring顯示作業流程說明
        private void ShowReplaceOringSOP(bool isFinished)
        {
            CanvasReplaceOringSOP.Visibility = isFinished ? Visibility.Visible : Visibility.Hidden;
            btnFinished.Visibility = isFinished ? Visibility.Visible : Visibility.Hidden;
        }

        //作業流程完成編譯,按完成鈕後執行測試功能
        private void btnFinished_Click(object sender, RoutedEventArgs e)
        {
            ShowReplaceOringSOP(false);

            // Only after step one has completed does Finished send step two, with the same divider
            // move in front. Otherwise it just returns to the maintenance page.
            if (m_isFirstRunFinished)
            {
                List<FunctionBase> listFunctionsBase = new List<FunctionBase>();
                listFunctionsBase.Add(new FunctionDevider("Divider_Right"));  //Divider移到定位孔
                listFunctionsBase.AddRange(FunctionProcessor.GetBaseFunctionFromFile("Maintainance\\ReplaceOring\\O-Ring step2.rsp", null, null));
                List<int[]> cmdCodeConverted = FunctionProcessor.ConvertListFunciotnBaseToIntArray(listFunctionsBase);  //將BaseFunction轉換為int[]
                ProcessMonitor.SendCmdCodeToPLC(cmdCodeConverted);
                ProcessMonitor.RunMaintain();

                m_isExcute = true;
                lblReplaceOring.Content = "Moving to initial position";
                ShowOringExcute(true);
            }
            else
            {
				ScreenManager.ToMaintain();
            }
        }

        private void btnTest_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Calls the completion handler directly, as if the PLC run had ended. It has an effect
            // only while m_isExcute is true.
            ProcessMonitor_MaintainTestFinished();
        }
    }
}
