/*
 * Runs a tip-ejection maintenance routine for one of two zones from a WPF page. Execute reveals
 * the A-zone and B-zone buttons. A-zone sends EjectTip.rsp behind a Divider_Right entry through
 * ProcessMonitor. B-zone reads the current X, C and Y positions from PLC parameters, stores them
 * in BZoneFunctionProcessor, and sends a Divider_Left, drop-tip and return-to-zero sequence
 * through BZoneProcessMonitor. m_isExcute marks a run started by this page; the
 * MaintainTestFinished handler uses it to show the finished panel once, and Abort clears it. The
 * M79 bit on channel 0 is set while the page is loaded and cleared when it unloads.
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
	/// EjectTipPage.xaml 的交互逻辑
	/// </summary>
	public partial class EjectTipPage : Page
	{
		private bool m_isExcute = false;

		/// <summary>
		/// 运行完成委托
		/// </summary>
		private delegate void FinishedInvoker();

		/// <summary>
		/// 点击Abort后运行完成委托
		/// </summary>
		private delegate void AbortingFinishedInvoker();
		/// <summary>
		/// Parameter numbers passed to ReadParam to get the X, Y and C feedback positions.
		/// </summary>
		private const int X_FEEDBACK_POSITION =  825;
		private const int Y_FEEDBACK_POSITION = 625;
		private const int C_FEEDBACK_POSITION = 925;
		public EjectTipPage()
		{
			InitializeComponent();
			ProcessMonitor.MaintainTestFinished += ProcessMonitor_MaintainTestFinished;
			ProcessMonitor.AbortingFinished += ProcessMonitor_AbortingFinished;
			this.Loaded += EjectTipPage_Loaded;
			this.Unloaded += EjectTipPage_Unloaded;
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
			if (this.IsLoaded)
			{
				CanvasAborting.Visibility = Visibility.Hidden;
			}
		}

		private void EjectTipPage_Unloaded(object sender, RoutedEventArgs e)
		{
			ModbusManager.modbusChannels[0].WriteMValue(M.M79, false);
		}

		private void EjectTipPage_Loaded(object sender, RoutedEventArgs e)
		{
			ModbusManager.modbusChannels[0].WriteMValue(M.M79, true);
		}

		//结束
		private void ProcessMonitor_MaintainTestFinished()
		{
			// Drops completions for runs this page did not start or that were aborted.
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
			// Cleared before the panels change so a second finished event for the same run does
			// nothing.
			m_isExcute = false;
			if (this.IsLoaded)
			{
				ProcessMonitor.isRunFinished = false;
			}
			CanvasEjectFinished.Visibility = Visibility.Visible;
			CanvasExcuteEjectTip.Visibility = Visibility.Hidden;
		}

		private void BtnCancel_Click(object sender, RoutedEventArgs e)
		{
			ScreenManager.ToSettingPage();
		}

		private void ShowExcute(bool isExcute)
		{
			CanvasExcuteEjectTip.Visibility = isExcute ? Visibility.Visible : Visibility.Hidden;
			btnPause.Visibility = isExcute ? Visibility.Visible : Visibility.Hidden;
		}

		private void ShowPause(bool isPause)
		{
			CanvasPause.Visibility = isPause ? Visibility.Visible : Visibility.Hidden;
			btnContinue.Visibility = isPause ? Visibility.Visible : Visibility.Hidden;
			btnAbort.Visibility = isPause ? Visibility.Visible : Visibility.Hidden;
		}

		private void BtnPause_Click(object sender, RoutedEventArgs e)
		{
			// Only swaps the visible panels; no pause command is sent to the controller here.
			ShowExcute(false);
			ShowPause(true);
		}

		private void btnContinue_Click(object sender, RoutedEventArgs e)
		{
			ShowPause(false);
			ShowExcute(true);
		}

		private void btnAbort_Click(object sender, RoutedEventArgs e)
		{
			// The abort bits and the Abort.rsp commands go out only while ProcessMonitor reports
			// busy; the panels change either way.
			if (ProcessMonitor.isBusy)
			{
				ModbusManager.modbusChannels[0].WriteMValue(M.M56, true);
				ModbusManager.modbusChannels[0].WriteMValue(M.M56, true);
				List<FunctionBase> lstCmd = FunctionProcessor.GetBaseFunctionFromFile("Abort\\Abort.rsp", null, null);
				List<int[]> lstCmdCodeToSend = FunctionProcessor.ConvertListFunciotnBaseToIntArray(lstCmd);
				ProcessMonitor.SendCmdCodeToPLC(lstCmdCodeToSend);
				Abort();
			}
			btnAbort.Visibility = Visibility.Hidden;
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

		private void btnFinished_Click(object sender, RoutedEventArgs e)
		{
			CanvasEjectFinished.Visibility = Visibility.Hidden;
			ScreenManager.ToSettingPage();
		}

	

		private void btnTest_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			// Moving the mouse over btnTest runs the finished handler directly; it does nothing
			// unless m_isExcute is set.
			ProcessMonitor_MaintainTestFinished();
		}

		private void BtnExcuteEjectTip_Click(object sender, RoutedEventArgs e)
		{
			// The zone buttons stay hidden from Page_Loaded until Execute is clicked.
			BtnRunAZoneEject.Visibility = Visibility.Visible;
			BtnRunBZoneEject.Visibility = Visibility.Visible;
		}

		private void BtnRunAZoneEject_Click(object sender, RoutedEventArgs e)
		{
			List<FunctionBase> lstCmdNeedleDrop=new List<FunctionBase>();
			lstCmdNeedleDrop.Add(new FunctionDevider("Divider_Right"));
			lstCmdNeedleDrop.AddRange(FunctionProcessor.GetBaseFunctionFromFile("Maintainance\\EjectTip\\EjectTip.rsp", null,null));
			List<int[]> lstCmdCodeNeedleDrop = FunctionProcessor.ConvertListFunciotnBaseToIntArray(lstCmdNeedleDrop);
			ProcessMonitor.SendCmdCodeToPLC(lstCmdCodeNeedleDrop);
			ProcessMonitor.RunMaintain();
			m_isExcute = true;
			ShowExcute(true);
		}

		private void BtnRunBZoneEject_Click(object sender, RoutedEventArgs e)
		{
			// UpdateParam runs before any BZoneFunctionProcessor value is read below.
			BZoneFunctionProcessor.UpdateParam();
			// Each raw reading is scaled by 0.01 and shifted by its origin offset: a raw 12345
			// with offset 20.5 gives 123.45 - 20.5 = 102.95. OffsetOrigin is indexed X=0, C=1,
			// Y=2, which is not X, Y, C order.
			double posX = ModbusManager.modbusChannels[0].ReadParam(X_FEEDBACK_POSITION) * 0.01 - BZoneFunctionProcessor.OffsetOrigin[0];
			double posC = ModbusManager.modbusChannels[0].ReadParam(C_FEEDBACK_POSITION) * 0.01 - BZoneFunctionProcessor.OffsetOrigin[1];
			double posY = ModbusManager.modbusChannels[0].ReadParam(Y_FEEDBACK_POSITION) * 0.01 - BZoneFunctionProcessor.OffsetOrigin[2];
			// The computed positions are stored before the command list, including GotoZero's
			// part, is built.
			BZoneFunctionProcessor.CurrentX = posX;
			BZoneFunctionProcessor.CurrentC = posC;
			BZoneFunctionProcessor.CurrentY = posY;

			List<FunctionBase> lstCmdNeedleDrop = new List<FunctionBase>();
			lstCmdNeedleDrop.Add(new FunctionDevider("Divider_Left"));
			// Drops the tip at the tray center stored at index 9, moving at XCSpeed; GotoZero's
			// commands follow it.
			lstCmdNeedleDrop.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0],
				TrayManager.TrayCenterPosition[9][1],BZoneFunctionProcessor.XCSpeed));
			lstCmdNeedleDrop.AddRange(BZoneFunctionProcessor.GotoZero());
			List<int[]> lstCmdCodeNeedleDrop = FunctionProcessor.ConvertListFunciotnBaseToIntArray(lstCmdNeedleDrop);
			// This run is sent and started through BZoneProcessMonitor, not ProcessMonitor.
			BZoneProcessMonitor.SendCmdCodeToPLC(lstCmdCodeNeedleDrop);
			BZoneProcessMonitor.RunMaintain();
			m_isExcute = true;
			ShowExcute(true);

		}

		/// <summary>
		/// Hides both zone buttons each time the page loads, so a revisit starts again from the
		/// Execute step.
		/// </summary>
		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			BtnRunAZoneEject.Visibility = Visibility.Hidden;
			BtnRunBZoneEject.Visibility = Visibility.Hidden;
		}
	}
}
