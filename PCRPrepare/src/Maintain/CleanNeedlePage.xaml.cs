/*
 * Drives a two-stage needle-cleaning routine from a WPF page. Execute puts a Divider_Right entry
 * in front of the commands from CleanNeedle1.rsp, converts them to int arrays and sends them to
 * the PLC through ProcessMonitor, then starts the run. The first MaintainTestFinished event shows
 * the cleaning instructions and a Finished button. Finished sends CleanNeedle2.rsp the same way,
 * and the second completion returns to the maintain screen. m_isExcute and m_isFirstRunFinished
 * carry the stage between the button handlers and the ProcessMonitor events. The M79 bit on
 * channel 0 is set while the page is loaded and cleared when it unloads.
 */
using MODBUSTest;
using PCRPrepare.Func;
using PLCCommunicateTool;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace PCRPrepare.Maintain
{
	/// <summary>
	/// CleanNeedlePage.xaml 的交互逻辑
	/// </summary>
	public partial class CleanNeedlePage : Page
	{
		/// <summary>
		/// Set true when the second run completes and reset on each Execute click.
		/// </summary>
		private bool m_isAllFinished = false;
		/// <summary>
		/// True from the first run's completion until the second run's completion; it decides
		/// whether a finished event shows the instructions or leaves the page, and whether Finished
		/// starts the second run.
		/// </summary>
		private bool m_isFirstRunFinished = false;
		//当前页面是否在执行
		private bool m_isExcute = false;

		/// <summary>
		/// 运行完成委托
		/// </summary>
		private delegate void FinishedInvoker();

		/// <summary>
		/// 点击Abort后运行完成委托
		/// </summary>
		private delegate void AbortingFinishedInvoker();
		public CleanNeedlePage()
		{
			InitializeComponent();
			// These handlers hang on ProcessMonitor events rather than on this page, so each one
			// filters by this page's own flags before reacting.
			ProcessMonitor.MaintainTestFinished += ProcessMonitor_MaintainTestFinished;
			ProcessMonitor.AbortingFinished += ProcessMonitor_AbortingFinished;
			this.Loaded += CleanNeedlePage_Loaded;
			this.Unloaded += CleanNeedlePage_Unloaded;
		}

		private void ProcessMonitor_AbortingFinished()
		{
			// The event may arrive on another thread, so the method re-runs itself synchronously
			// on the UI thread before touching any control.
			if (!this.Dispatcher.CheckAccess())
			{
				this.Dispatcher.Invoke(new AbortingFinishedInvoker(ProcessMonitor_AbortingFinished));
				return;
			}
			// Clearing the stage makes a later Finished click return to the maintain screen
			// instead of starting the second run.
			m_isFirstRunFinished = false;
			if (this.IsLoaded)
			{
				CanvasAborting.Visibility = Visibility.Hidden;
			}

		}

		private void CleanNeedlePage_Unloaded(object sender, RoutedEventArgs e)
		{
			ModbusManager.modbusChannels[0].WriteMValue(M.M79, false);
		}

		private void CleanNeedlePage_Loaded(object sender, RoutedEventArgs e)
		{
			ModbusManager.modbusChannels[0].WriteMValue(M.M79, true);
		}

		private void BtnExcuteCleanNeedle_Click(object sender, RoutedEventArgs e)
		{
			m_isAllFinished = false;
			//转移到清理针头前坐标
			List<FunctionBase> lstCmdNeedleDrop = new List<FunctionBase>();
			lstCmdNeedleDrop.Add(new FunctionDevider("Divider_Right"));
			lstCmdNeedleDrop.AddRange(FunctionProcessor.GetBaseFunctionFromFile("Maintainance\\CleanNeedle\\CleanNeedle1.rsp", null, null));
			List<int[]> lstCmdCodeNeedleDrop = FunctionProcessor.ConvertListFunciotnBaseToIntArray(lstCmdNeedleDrop);
			ProcessMonitor.SendCmdCodeToPLC(lstCmdCodeNeedleDrop);
			ProcessMonitor.RunMaintain();
			m_isExcute = true;
			lblCleanHint.Content = "Moving to clean position";
			ShowExcute(true);
		}

		private void ProcessMonitor_MaintainTestFinished()
		{

			// Ignores completions when this page has no run in progress, for example after Abort
			// cleared the flag.
			if (!m_isExcute)
			{
				return;
			}
			if (!this.Dispatcher.CheckAccess())
			{
				//如果不是在UI线程
				this.Dispatcher.Invoke(new FinishedInvoker(ProcessMonitor_MaintainTestFinished));
				return;
			}
			if (this.IsLoaded)
			{
				ProcessMonitor.isRunFinished = false;
			}
			// Cleared before branching so a repeated finished event for the same run is ignored.
			m_isExcute = false;
			CanvasPause.Visibility = Visibility.Hidden;
			CanvasExcuteCleanNeedle.Visibility = Visibility.Hidden;
			// Second completion (after CleanNeedle2.rsp) leaves for the maintain screen; the first
			// completion instead shows the instructions and waits for Finished.
			if (m_isFirstRunFinished)
			{
				m_isAllFinished = true;
				m_isFirstRunFinished = false;
				ShowCleanNeedleSOP(false);
				ScreenManager.ToMaintain();
				return;
			}
			else
			{
				m_isFirstRunFinished = true;
				ShowCleanNeedleSOP(true);
				return;
			}
			

		}

		private void BtnCancel_Click(object sender, RoutedEventArgs e)
		{
			ScreenManager.ToMaintain();
		}


		private void ShowExcute(bool isExcute)
		{
			CanvasExcuteCleanNeedle.Visibility = isExcute ? Visibility.Visible : Visibility.Hidden;
		}

		private void ShowPause(bool isPause)
		{
			CanvasPause.Visibility = isPause ? Visibility.Visible : Visibility.Hidden;
			btnContinue.Visibility = isPause ? Visibility.Visible : Visibility.Hidden;
		}
		private void BtnPause_Click(object sender, RoutedEventArgs e)
		{
			// Pauses the controller run, then swaps the execute panel for the pause panel with
			// Continue.
			ProcessMonitor.Pause();
			ShowExcute(false);
			ShowPause(true);
		}

		private void btnContinue_Click(object sender, RoutedEventArgs e)
		{
			ProcessMonitor.Continue();
			ShowPause(false);
			ShowExcute(true);
		}

		private void btnAbort_Click(object sender, RoutedEventArgs e)
		{
			//发送M56,为确保能发送，发送两次
			ModbusManager.modbusChannels[0].WriteMValue(M.M56, true);
			ModbusManager.modbusChannels[0].WriteMValue(M.M56, true);
			List<FunctionBase> lstCmd = FunctionProcessor.GetBaseFunctionFromFile("Abort\\Abort.rsp", null, null);
			List<int[]> lstCmdCodeToSend = FunctionProcessor.ConvertListFunciotnBaseToIntArray(lstCmd);
			ProcessMonitor.SendCmdCodeToPLC(lstCmdCodeToSend);
			// Abort clears m_isExcute, so a finished event from the aborted run is ignored; the
			// aborting panel stays until AbortingFinished hides it.
			Abort();
			ShowExcute(false);
			ShowPause(false);
			CanvasAborting.Visibility = Visibility.Visible;
		}

		private void Abort()
		{
			ProcessMonitor.isAborting = true;
			m_isExcute = false;
			ModbusManager.modbusChannels[0].WriteMValue(M.M55, true);
		}



		private void ShowCleanNeedleSOP(bool isFinished)
		{
			CanvasCleanNeedleSOP.Visibility = isFinished ? Visibility.Visible : Visibility.Hidden;
			btnFinished.Visibility = isFinished ? Visibility.Visible : Visibility.Hidden;
		}

		private void btnFinished_Click(object sender, RoutedEventArgs e)
		{
			//回到初始位置
			if (m_isFirstRunFinished)
			{
				List<FunctionBase> lstCmdNeedleDrop = new List<FunctionBase>();
				lstCmdNeedleDrop.Add(new FunctionDevider("Divider_Right"));
				lstCmdNeedleDrop.AddRange(FunctionProcessor.GetBaseFunctionFromFile("Maintainance\\CleanNeedle\\CleanNeedle2.rsp", null, null));
				List<int[]> lstCmdCodeNeedleDrop = FunctionProcessor.ConvertListFunciotnBaseToIntArray(lstCmdNeedleDrop);
				ProcessMonitor.SendCmdCodeToPLC(lstCmdCodeNeedleDrop);
				ProcessMonitor.RunMaintain();
				ShowCleanNeedleSOP(false);
				lblCleanHint.Content = "Moving to initial position";
				ShowExcute(true);
				// Set so the second run's completion is handled and, with m_isFirstRunFinished
				// still true, ends on the maintain screen.
				m_isExcute = true;
			}
			else
			{
				ScreenManager.ToMaintain();
			}

		}

		/// <summary>
		/// Moving the mouse over btnTest runs the abort-completion handler directly, without any
		/// PLC event.
		/// </summary>
		private void btnTest_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			ProcessMonitor_AbortingFinished();
		}


	}
}
