/*
 * Runs a WPF settings and test page for the BZone X, Y, V and C axes and their liquid handling,
 * over one Modbus channel to the PLC. Page_Loaded pulls axis, speed, sensor and calibration
 * registers into the controls. It then starts a background thread that keeps polling positions and
 * sensor values and hands them to the UI thread through Dispatcher.Invoke. Buttons and Enter-key
 * handlers write edited values or M bits back. The test buttons build FunctionBase step lists,
 * convert them to integer commands, send them through BZoneProcessMonitor and start a cycle. Many
 * handlers turn control names into enum members, so control names and enum member names must
 * agree.
 */
using static PCRPrepare.FunctionBase;
using MODBUSTest;
using static MODBUSTest.DeviceChannel;
using PLCCommunicateTool;
using static PLCCommunicateTool.FX35ModbusCommunicateChannel;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PCRPrepare
{
    /// <summary>
    /// Interaction logic for BZoneRDPage.xaml
    /// </summary>
    public partial class BZoneRDPage : Page
    {
        /// <summary>
        /// Delegate signatures for Dispatcher.Invoke, so the polling thread can pass position,
        /// liquid-height and sensor readings to the same update methods, which then run again on
        /// the UI thread.
        /// </summary>
        private delegate void PositionUpdateInvoker(int XCmdPosition, int XFeedbackPosition);
        /// <summary>
        /// Carries the detection height, the trigger value and the high and low trigger bits read
        /// at the end of each polling pass.
        /// </summary>
        private delegate void LiquidHeightUpdateInvoker(int nHeight, int nTriggerValue,bool isHighTrigger,bool isLoweTrigger);
        /// <summary>
        /// Carries the seven sensor readings in the order UpdateLiquidSensor shows them.
        /// </summary>
        private delegate void LiquidSensorUpdateInvoker(int nSensorValue, int nSensorValue_High_Threshold, 
            int nSensorValue_Low_Threshold, int nSensorAveTime, int nSensorBeat,
            int nMaxSensorValue, int nMinSensorValue);
        /// <summary>
        /// Polling thread that runs TimerGetPositionData. It is created and started only in
        /// Page_Loaded, after the channel reports it is connected, and StopGetPosition ends it.
        /// </summary>
        private Thread m_KeepGetPostition = null;
        /// <summary>
        /// The PLC channel almost every read and write on this page goes through, taken from
        /// ModbusManager.modbusChannels[0] in the constructor. The version, single-step and
        /// time-reset handlers address modbusChannels[0] directly, which is the same entry.
        /// </summary>
        private FX35ModbusCommunicateChannel m_BModbusChannel = null;
        /// <summary>
        /// Raised by the polling thread for one read pass and lowered after it, also when a read in
        /// that pass throws.
        /// </summary>
        private bool m_isReadingPosition = false;
        private TubeType m_TubeType;
        /// <summary>
        /// Tube chosen through the tray and point combo boxes. It stays null until a point is
        /// selected, and btnSave1500ulTubeCalibration_Click does nothing while it is null.
        /// </summary>
        private Tube m_SelectTube;
        /// <summary>
        /// Set after a liquid-detect cycle is started and cleared by the polling thread once
        /// BZoneProcessMonitor reports the run finished.
        /// </summary>
        private bool m_isDetecting = false;
        /// <summary>
        /// Backing field for isAdvanced, stored only after SwitchMode has applied the visibility.
        /// </summary>
        private bool m_isAdvanced;

        private List<Kit> m_kitDataList = new List<Kit>();

        /// <summary>
        /// Builds the parameter grids before any PLC access. Each parameter enum's member names
        /// become one labelled TextBox per member on the enum's canvas, in GetNames order. The load
        /// and write methods rely on that order: they pair the i-th TextBox of a canvas with the
        /// i-th name of the same enum.
        /// </summary>
        public BZoneRDPage()
        {
            InitializeComponent();

            // Enum.GetNames lists members in ascending order of their values. Element 0 is
            // therefore the member with the lowest value, which the load and write methods turn
            // back into an enum value to use as the block start address.
            string[] BZoneXParamStringArray = System.Enum.GetNames(typeof(BZoneXParam));
            string[] BZoneXVeloParamStringArray = System.Enum.GetNames(typeof(BZoneXVelocityParam));

            string[] BZoneYParamStringArray = System.Enum.GetNames(typeof(BZoneYParam));
            string[] BZoneYVeloParamStringArray = System.Enum.GetNames(typeof(BZoneYVelocityParam));

            string[] BZoneVParamStringArray = System.Enum.GetNames(typeof(BZoneVParam));
            string[] BZoneVVeloParamStringArray = System.Enum.GetNames(typeof(BZoneVVelocityParam));

            string[] BZoneCParamStringArray = System.Enum.GetNames(typeof(BZoneCParam));
            string[] BZoneCVeloParamStringArray = System.Enum.GetNames(typeof(BZoneCVelocityParam));

            string[] BZoneSystemParamStringArray = System.Enum.GetNames(typeof(BZoneSystemParam));

            InitPosition(BZoneXParamStringArray, this.CanvasXPosition);
            InitPosition(BZoneYParamStringArray, this.CanvasYPosition);
            InitPosition(BZoneVParamStringArray, this.CanvasVPosition);
            InitPosition(BZoneCParamStringArray, this.CanvasCPosition);
            InitPosition(BZoneSystemParamStringArray, this.CanvasSystem);

            InitPosition(BZoneXVeloParamStringArray, this.CanvasXVelocity);
            InitPosition(BZoneYVeloParamStringArray, this.CanvasYVelocity);
            InitPosition(BZoneVVeloParamStringArray, this.CanvasVVelocity);
            InitPosition(BZoneCVeloParamStringArray, this.CanvasCVelocity);

            // Fetching the channel does not connect it. Page_Loaded checks IsConnected before any
            // read, and the constructor touches no register.
            m_BModbusChannel = ModbusManager.modbusChannels[0];
        }

        #region Property
        /// <summary>
        /// Setting the property switches the advanced panels' visibility before the flag is stored.
        /// Reading it has no side effects.
        /// </summary>
        public bool isAdvanced
        {
            get { return m_isAdvanced; }
            set { SwitchMode(value); m_isAdvanced = value; }
        }
        #endregion
        #region InitSetup

        /// <summary>
        /// 权限模式切换
        /// </summary>
        /// <param name="isAdvanced">高级权限模式</param>
        private void SwitchMode(bool isAdvanced)
        {
            // Hidden, unlike Collapsed, keeps each element's layout space. Both modes therefore
            // share one layout, and only the mechanical, position, velocity, system, temperature,
            // fluid calibration and version canvases plus the authority tab appear or vanish.
            CanvasXMechanicalParam.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;
            CanvasXPosition.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;
            CanvasXVelocity.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;

            CanvasYMechanicalParam.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;
            CanvasYPosition.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;
            CanvasYVelocity.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;

            CanvasVMechanicalParam.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;
            CanvasVPosition.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;
            CanvasVVelocity.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;

            CanvasCMechanicalParam.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;
            CanvasCPosition.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;
            CanvasCVelocity.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;

            CanvasSystem.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;
            CanvasTempSetting.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;
            CanvasFluidCalibration.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;
            TabAuthorityPage.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;
            CanvasVersionSetting.Visibility = isAdvanced ? Visibility.Visible : Visibility.Hidden;

        }
        /// <summary>
        /// Lays out one row per name: a 1-based number label, the name label and a TextBox named
        /// after the entry. Rows stack in columns 330 units apart. Example: a canvas Height of 300
        /// gives 5 rows per column, and entry i = 7 lands in column 1, row 2. Its tops are at 2 ×
        /// 60 + 10 = 130, the TextBox left is 50 + 330 = 380, the name label left is 480, and the
        /// number label at 340 shows 8.
        /// </summary>
        private void InitPosition(string[] szPosition, Canvas canvas)
        {
            int nHeight = 45;
            int nSpace = 15;
            // Rows per column are the canvas Height divided by the 60-unit row pitch (45 high plus
            // 15 gap). The canvas therefore needs an explicit Height of at least 60, or this count
            // is zero and the division by it below throws.
            int nMaxCount = (int)(canvas.Height / (nHeight + nSpace));
            int nSlotCount = szPosition.Length;
            for (int i = 0; i < nSlotCount; i++)
            {
                // Integer division picks the column and the remainder the row, so entries fill a
                // column top to bottom before starting the next one.
                int nColume = i / nMaxCount;
                int nIndex = i % nMaxCount;
                TextBox tmpTextBox = new TextBox();
                tmpTextBox.Width = 100;
                tmpTextBox.Height = nHeight;
                tmpTextBox.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFC9D5E8");
                Canvas.SetTop(tmpTextBox, (nIndex) * (tmpTextBox.Height + nSpace) + 10);
                Canvas.SetLeft(tmpTextBox, 50 + nColume * 330);
                // The TextBox name is the enum member name, which ties each box to its parameter.
                tmpTextBox.Name = szPosition[i];

                Label tmpLabel = new Label();
                tmpLabel.Width = 250;
                tmpLabel.Height = nHeight;
                Canvas.SetTop(tmpLabel, (nIndex) * (tmpLabel.Height + nSpace) + 10);
                Canvas.SetLeft(tmpLabel, 150 + nColume * 330);
                tmpLabel.BorderBrush = Brushes.Red;
                tmpLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                tmpLabel.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                tmpLabel.FontSize = 12;
                tmpLabel.Style = (Style)Resources["WithUnderLine"];
                tmpLabel.Content = szPosition[i];

                Label tmpPositionLabel = new Label();
                tmpPositionLabel.Width = 250;
                tmpPositionLabel.Height = nHeight;
                Canvas.SetTop(tmpPositionLabel, (nIndex) * (tmpPositionLabel.Height + nSpace) + 10);
                Canvas.SetLeft(tmpPositionLabel, 10 + nColume * 330);
                tmpPositionLabel.BorderBrush = Brushes.Red;
                tmpPositionLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                tmpPositionLabel.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                tmpPositionLabel.FontSize = 12;
                tmpPositionLabel.Content = i+1;
                // The TextBox is added last in each row. The canvas's TextBoxes therefore follow
                // the entry order, which GetChildObjects returns and the load and write methods
                // index by position. Any other TextBox added to these canvases would shift that
                // pairing.
                canvas.Children.Add(tmpPositionLabel);
                canvas.Children.Add(tmpLabel);
                canvas.Children.Add(tmpTextBox);
            }
        }
        /// <summary>
        /// The volume tables come from memory and are bound even when offline. Everything else
        /// needs the PLC, so a disconnected channel stops here, before the polling thread exists.
        /// The one-off loads run on the UI thread before the polling thread starts, so they are not
        /// interleaved with its reads.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            LoadVolumeCalibrationSettingFromTxt();

            if (!m_BModbusChannel.IsConnected)
            {
                return;
            }

            LoadXParamFromPLC();
            LoadYParamFromPLC();
            LoadVParamFromPLC();
            LoadCParamFromPLC();
            LoadSysParamFromPLC();
            LoadSpeedSettingFromPLC();
            LoadLiquidSensorSettingFromPLC();

            // Calibration is loaded last because it also recomputes the coordinate conversion in
            // BZoneFunctionProcessor from the values it has just shown.
            LoadCalibrationSettingFromPLC();

            // Polling starts only after all initial loads have filled the controls.
            m_KeepGetPostition = new Thread(new ThreadStart(TimerGetPositionData));
            m_KeepGetPostition.Start();
            // Auto cycle mode is switched on as the final step and switched off again in
            // Page_Unloaded.
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_AUTO_CYCLE_MODE, true);
        }
        /// <summary>
        /// 绑定体积标定表到页面
        /// </summary>
        private void LoadVolumeCalibrationSettingFromTxt()
        {
            // The grid shows the shared list in BZoneFunctionProcessor itself, so edits in the
            // grid change that list directly. A plain List raises no change notifications, so
            // Items.Refresh is posted at Background priority to redraw the rows after pending
            // layout and binding work.
            dgv_MultiSpitFluidTable.ItemsSource = BZoneFunctionProcessor.MuiltiVolumeCalibrationTable;
            dgv_MultiSpitFluidTable.Dispatcher.BeginInvoke(
            new Action(() => dgv_MultiSpitFluidTable.Items.Refresh()),
            System.Windows.Threading.DispatcherPriority.Background);

            // The single-spit table is bound and refreshed the same way as the multi-spit table.
            dgv_SingleSpitFluidTable.ItemsSource = BZoneFunctionProcessor.SingleVolumeCalibrationTable;
            dgv_SingleSpitFluidTable.Dispatcher.BeginInvoke(
            new Action(() => dgv_SingleSpitFluidTable.Items.Refresh()),
            System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Abort ends the polling loop from outside the thread, because the loop runs until its
        /// flag check returns. The thread field is assigned only in Page_Loaded, once the channel
        /// reports it is connected.
        /// </summary>
        public void StopGetPosition()
        {
            m_KeepGetPostition.Abort();
        }
        #endregion

        #region MonitorPositionData
        /// <summary>
        /// 刷新页面线程
        /// </summary>
        private void TimerGetPositionData()
        {
            // Each pass reads commanded and feedback positions for all four axes, then the
            // detection height, the sensor readings and the trigger bits. It pushes each group to
            // the UI through the Update methods, which block in Dispatcher.Invoke until the UI
            // thread has applied them. There is no delay between passes, so the refresh rate is
            // set by the Modbus round trips and the UI thread.
            while (true)
            {
                if (m_isReadingPosition)
                {
                    return;
                }
                // Any exception from a read or an update is swallowed. The rest of that pass is
                // skipped and the next pass starts over, so a lost connection leaves the last
                // shown values on screen.
                try
                {
                    m_isReadingPosition = true;
                    int XCmdPosition = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisPositionFeedback_D_Address.BZone_X_CMD);

                    int YCmdPosition = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisPositionFeedback_D_Address.BZone_Y_CMD);

                    int VCmdposition = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisPositionFeedback_D_Address.BZone_V_CMD);

                    int CCmdposition = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisPositionFeedback_D_Address.BZone_C_CMD);

                    int XFeedBackPosition = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisFeedBackPosition_D_Address.BZone_X_FEEDBACK);

                    int YFeedBackPosition = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisFeedBackPosition_D_Address.BZone_Y_FEEDBACK);

                    int VFeedBackPosition = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisFeedBackPosition_D_Address.BZone_V_FEEDBACK);

                    int CFeedBackPosition = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisFeedBackPosition_D_Address.BZone_C_FEEDBACK);

                    UpdatePostionToX(XCmdPosition, XFeedBackPosition);
                    UpdatePostionToY(YCmdPosition, YFeedBackPosition);
                    UpdatePostionToV(VCmdposition, VFeedBackPosition);
                    UpdatePostionToC(CCmdposition, CFeedBackPosition);

                    // Read here but shown only at the end of the pass, together with the trigger
                    // value and bits, through UpdateLiquidHeight.
                    int nDetectionHeight = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_DetectHeight_D);

                    #region LiquidSensor
                    int nLiquidSensorValue = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_RETURN_D);
                    int nSenSorHighThreshold = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_HIGH_THRESHOLD_D);
                    int nSenSorLowThreshold = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_LOW_THRESHOLD_D);
                    int nSensorAveTime = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_AVE_D);
                    int nSensorBeat = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_BEAT_D);
                    int nMaxSensorValue = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_HISTORY_MAX_D);
                    int nMinSensorValue = m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_HISTORY_MIN_D);
                    UpdateLiquidSensor(nLiquidSensorValue, nSenSorHighThreshold, nSenSorLowThreshold, nSensorAveTime, nSensorBeat, nMaxSensorValue, nMinSensorValue);
                    #endregion

                    // Ends the detecting state started by BtnTest1500ulHeight_Click once the
                    // process monitor reports the run finished. This is the only place the flag is
                    // cleared.
                    if (BZoneProcessMonitor.isRunFinished&& m_isDetecting == true)
                    {
                        m_isDetecting = false;
                    }

                    // ReadDValue and ReadMValue return arrays. With a count of 1, element 0 is the
                    // single register or bit asked for.
                    int nDetectionValue = m_BModbusChannel.ReadDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SensorValue_D, 1)[0];
                    bool isHighTriggerValue = m_BModbusChannel.ReadMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_IsHighTriggerValue, 1)[0];
                    bool isLowTriggerValue = m_BModbusChannel.ReadMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_IsLowTriggerValue, 1)[0];
                    UpdateLiquidHeight(nDetectionHeight, nDetectionValue, isHighTriggerValue, isLowTriggerValue);
                }
                catch
                {

                }
                // Lowered outside the try block, so an exception in the pass cannot leave the flag
                // raised for the next pass.
                m_isReadingPosition = false;
            }
        }

        /// <summary>
        /// 更新页面X轴运行位置信息
        /// </summary>
        /// <param name="XCmdPosition"></param>
        /// <param name="XFeedBackPosition"></param>
        private void UpdatePostionToX(int XCmdPosition, int XFeedBackPosition)
        {
            // Called from the polling thread, the method calls itself again on the UI thread
            // through the delegate and returns, so the label writes below run only on the UI
            // thread. Raw counts are shown in hundredths with two decimals: 12345 becomes
            // "123.45".
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new PositionUpdateInvoker(UpdatePostionToX), XCmdPosition, XFeedBackPosition);
                return;
            }
            lblXFeedbackRead.Content = (XFeedBackPosition * 0.01).ToString("0.00");
            lblXCommandRead.Content = (XCmdPosition * 0.01).ToString("0.00");
        }
        /// <summary>
        /// 更新页面Y轴运行位置信息
        /// </summary>
        /// <param name="YCmdPosition"></param>
        /// <param name="YFeedBackPosition"></param>
        private void UpdatePostionToY(int YCmdPosition, int YFeedBackPosition)
        {
            // Same thread switch and hundredths scaling as X: a raw -250 shows as "-2.50".
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new PositionUpdateInvoker(UpdatePostionToY), YCmdPosition, YFeedBackPosition);
                return;
            }
            lblYFeedbackRead.Content = (YFeedBackPosition * 0.01).ToString("0.00");
            lblYCommandRead.Content = (YCmdPosition * 0.01).ToString("0.00");
        }
        private void UpdatePostionToV(int VCmdposition, int VFeedBackPosition)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new PositionUpdateInvoker(UpdatePostionToV), VCmdposition, VFeedBackPosition);
                return;
            }
            // The V axis is shown as raw integers without the 0.01 scale. The V goto, V jog speed
            // and V speed handlers also use raw V values.
            lblVFeedbackRead.Content = VFeedBackPosition.ToString();
            lblVCommandRead.Content = VCmdposition.ToString();
        }
        private void UpdatePostionToC(int CCmdposition, int CFeedBackPosition)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new PositionUpdateInvoker(UpdatePostionToC), CCmdposition, CFeedBackPosition);
                return;
            }
            // C uses the same hundredths scale as X and Y.
            lblCFeedbackRead.Content = (CFeedBackPosition * 0.01).ToString("0.00");
            lblCCommandRead.Content = (CCmdposition * 0.01).ToString("0.00");
        }

        /// <summary>
        /// 更新液面检测高度
        /// </summary>
        /// <param name="nLiquidHeight"></param>
        private void UpdateLiquidHeight(int nLiquidHeight, int nTriggerValue,bool isHighTrigger,bool isLowTrigger)
        {
            // The height box is the one DrawTest later parses as the current liquid height, so a
            // detection result feeds straight into the draw test: raw 1234 shows as "12.34". The
            // trigger bits colour their rectangles green when set and white otherwise.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new LiquidHeightUpdateInvoker(UpdateLiquidHeight), nLiquidHeight, nTriggerValue,isHighTrigger, isLowTrigger);
                return;
            }
            tbxTest1500ulHeight.Text = (nLiquidHeight * 0.01).ToString("0.00");
            lblTriggerValue.Content = nTriggerValue;
            RecHighTrigger.Fill = isHighTrigger ? Brushes.Green : Brushes.White;
            RecLowTrigger.Fill = isLowTrigger ? Brushes.Green : Brushes.White;
        }

        private void UpdateLiquidSensor(int nSensorValue, int nSensorValue_High_Threshold,
            int nSensorValue_Low_Threshold, int nSensorAveTime, int nSensorBeat,
            int nMaxSensorValue, int nMinSensorValue)
        {
            // Sensor values are shown unscaled, exactly as read from their registers, after the
            // same thread switch as the position updates.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new LiquidSensorUpdateInvoker(UpdateLiquidSensor), nSensorValue,
                    nSensorValue_High_Threshold, nSensorValue_Low_Threshold, nSensorAveTime,
                       nSensorBeat, nMaxSensorValue, nMinSensorValue);
                return;
            }
            lblSensorValue.Content = nSensorValue;
            lblAve.Content = nSensorAveTime;
            lblBeat.Content = nSensorBeat;
            lblLowThreshold.Content = nSensorValue_Low_Threshold;
            lblHighThreshold.Content = nSensorValue_High_Threshold;
            lblMax.Content = nMaxSensorValue;
            lblMin.Content = nMinSensorValue;
        }
        #endregion

        #region LoadFormPLC

        /// <summary>
        /// 从PLC读取参数，并更新到页面
        /// </summary>
        private void LoadXParamFromPLC()
        {
            // Reads the whole X position block with one ReadParamList call, starting at the lowest
            // member's value, with one entry per member. Entry i goes into the canvas's i-th
            // TextBox, so the PLC block must follow enum order. The velocity block is done the
            // same way, then pitch and resolution are read as single registers.
            string[] XParamStringArray = System.Enum.GetNames(typeof(BZoneXParam));
            if (XParamStringArray.Length != 0)
            {
                BZoneXParam XParam;
                // TryParse of a name just taken from GetNames succeeds, so this only turns the
                // first name back into its enum value to serve as the start address.
                System.Enum.TryParse(
                XParamStringArray[0],
                out XParam);
                int[] XParamValue = m_BModbusChannel.ReadParamList((int)XParam, XParamStringArray.Length);
                List<TextBox> XPositionLeftTextBoxList = GetChildObjects<TextBox>(CanvasXPosition);
                for (int i = 0; i < XParamStringArray.Length; i++)
                {
                    XPositionLeftTextBoxList[i].Text = XParamValue[i].ToString();
                }
            }

            XParamStringArray = System.Enum.GetNames(typeof(BZoneXVelocityParam));
            if (XParamStringArray.Length != 0)
            {
                BZoneXVelocityParam XParam;
                System.Enum.TryParse(
                XParamStringArray[0],
                out XParam);
                int[] XParamValue = m_BModbusChannel.ReadParamList((int)XParam, XParamStringArray.Length);
                List<TextBox> XVelocityLeftTextBoxList = GetChildObjects<TextBox>(CanvasXVelocity);
                for (int i = 0; i < XParamStringArray.Length; i++)
                {
                    XVelocityLeftTextBoxList[i].Text = XParamValue[i].ToString();
                }
            }
            // Pitch and resolution are shown unscaled in their own boxes outside the generated
            // grid.
            tbx_BZone_X_PITCH.Text = m_BModbusChannel.ReadDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_X_PITCH, 1)[0].ToString();
            tbx_BZone_X_RESULOTION.Text = m_BModbusChannel.ReadDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_X_RESULOTION, 1)[0].ToString();

        }
        private void LoadYParamFromPLC()
        {
            // Same pattern as LoadXParamFromPLC for the Y position and velocity canvases, followed
            // by Y pitch and resolution.
            string[] YParamStringArray = System.Enum.GetNames(typeof(BZoneYParam));
            if (YParamStringArray.Length != 0)
            {
                BZoneYParam YParam;
                System.Enum.TryParse(
                YParamStringArray[0],
                out YParam);
                int[] YParamValue = m_BModbusChannel.ReadParamList((int)YParam, YParamStringArray.Length);
                List<TextBox> YPositionLeftTextBoxList = GetChildObjects<TextBox>(CanvasYPosition);
                for (int i = 0; i < YParamStringArray.Length; i++)
                {
                    YPositionLeftTextBoxList[i].Text = YParamValue[i].ToString();
                }
            }

            YParamStringArray = System.Enum.GetNames(typeof(BZoneYVelocityParam));
            if (YParamStringArray.Length != 0)
            {
                BZoneYVelocityParam YParam;
                System.Enum.TryParse(
                YParamStringArray[0],
                out  YParam);
                int[] YParamValue = m_BModbusChannel.ReadParamList((int)YParam, YParamStringArray.Length);
                List<TextBox> YVelocityLeftTextBoxList = GetChildObjects<TextBox>(CanvasYVelocity);
                for (int i = 0; i < YParamStringArray.Length; i++)
                {
                    YVelocityLeftTextBoxList[i].Text = YParamValue[i].ToString();
                }
            }

            tbx_BZone_Y_PITCH.Text = m_BModbusChannel.ReadDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_Y_PITCH, 1)[0].ToString();
            tbx_BZone_Y_RESULOTION.Text = m_BModbusChannel.ReadDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_Y_RESULOTION, 1)[0].ToString();


        }
        private void LoadVParamFromPLC()
        {
            // Same pattern for the V canvases; V values are raw here as everywhere on the page.
            string[] VParamStringArray = System.Enum.GetNames(typeof(BZoneVParam));
            if (VParamStringArray.Length != 0)
            {
                BZoneVParam VParam;
                System.Enum.TryParse(
                VParamStringArray[0],
                out VParam);
                int[] VParamValue = m_BModbusChannel.ReadParamList((int)VParam, VParamStringArray.Length);
                List<TextBox> VPositionLeftTextBoxList = GetChildObjects<TextBox>(CanvasVPosition);
                for (int i = 0; i < VParamStringArray.Length; i++)
                {
                    VPositionLeftTextBoxList[i].Text = VParamValue[i].ToString();
                }
            }

            VParamStringArray = System.Enum.GetNames(typeof(BZoneVVelocityParam));
            if (VParamStringArray.Length != 0)
            {
                BZoneVVelocityParam VParam;
                System.Enum.TryParse(
                VParamStringArray[0],
                out VParam);
                int[] VParamValue = m_BModbusChannel.ReadParamList((int)VParam, VParamStringArray.Length);
                List<TextBox> VVelocityLeftTextBoxList = GetChildObjects<TextBox>(CanvasVVelocity);
                for (int i = 0; i < VParamStringArray.Length; i++)
                {
                    VVelocityLeftTextBoxList[i].Text = VParamValue[i].ToString();
                }
            }
            tbx_BZone_V_PITCH.Text = m_BModbusChannel.ReadDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_V_PITCH, 1)[0].ToString();
            tbx_BZone_V_RESULOTION.Text = m_BModbusChannel.ReadDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_V_RESULOTION, 1)[0].ToString();
        }
        private void LoadCParamFromPLC()
        {
            // Same pattern for the C canvases, followed by C pitch and resolution.
            string[] CParamStringArray = System.Enum.GetNames(typeof(BZoneCParam));
            if (CParamStringArray.Length != 0)
            {
                BZoneCParam CParam;
                System.Enum.TryParse(
                CParamStringArray[0],
                out CParam);
                int[] CParamValue = m_BModbusChannel.ReadParamList((int)CParam, CParamStringArray.Length);
                List<TextBox> CPositionLeftTextBoxList = GetChildObjects<TextBox>(CanvasCPosition);
                for (int i = 0; i < CParamStringArray.Length; i++)
                {
                    CPositionLeftTextBoxList[i].Text = CParamValue[i].ToString();
                }
            }

            CParamStringArray = System.Enum.GetNames(typeof(BZoneCVelocityParam));
            if (CParamStringArray.Length != 0)
            {
                BZoneCVelocityParam CParam;
                System.Enum.TryParse(
                CParamStringArray[0],
                out CParam);
                int[] CParamValue = m_BModbusChannel.ReadParamList((int)CParam, CParamStringArray.Length);
                List<TextBox> CVelocityLeftTextBoxList = GetChildObjects<TextBox>(CanvasCVelocity);
                for (int i = 0; i < CParamStringArray.Length; i++)
                {
                    CVelocityLeftTextBoxList[i].Text = CParamValue[i].ToString();
                }
            }
            tbx_BZone_C_PITCH.Text = m_BModbusChannel.ReadDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_C_PITCH, 1)[0].ToString();
            tbx_BZone_C_RESULOTION.Text = m_BModbusChannel.ReadDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_C_RESULOTION, 1)[0].ToString();
        }

        private void LoadSysParamFromPLC()
        {
            // Fills the system canvas from one block read starting at the lowest BZoneSystemParam
            // value, then reloads the temperature coefficients. The system read button therefore
            // refreshes both.
            string[] sysParamStringArray = System.Enum.GetNames(typeof(BZoneSystemParam));
            if (sysParamStringArray.Length != 0)
            {
                BZoneSystemParam sysParam;
                System.Enum.TryParse(
                sysParamStringArray[0],
                out sysParam);
                int[] sysParamValue = m_BModbusChannel.ReadParamList((int)sysParam, sysParamStringArray.Length);
                List<TextBox> sysParamLeftTextBoxList = GetChildObjects<TextBox>(CanvasSystem);
                for (int i = 0; i < sysParamStringArray.Length; i++)
                {
                    sysParamLeftTextBoxList[i].Text = sysParamValue[i].ToString();
                }
            }
            LoadTempSettingFromPLC();
        }
        private void LoadTempSettingFromPLC()
        {
            // The coefficients are stored in hundredths: raw 123 shows as 1.23. WriteTempCoeToPLC
            // multiplies by 100 again when writing.
            tbxTempCoeA.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_TempCoeA_D) / 100.0).ToString();
            tbxTempCoeB.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_TempCoeB_D) / 100.0).ToString();
        }
        /// <summary>
        /// 更新速度到MMI
        /// </summary>
        private void LoadSpeedSettingFromPLC()
        {
            // Loads home speed, jog speed, acceleration and deceleration for each axis. The read
            // buttons use the per-axis methods directly.
            LoadXSpeedSettingFromPLC();
            LoadYSpeedSettingFromPLC();
            LoadVSpeedSettingFromPLC();
            LoadCSpeedSettingFromPLC();
        }
        private void LoadXSpeedSettingFromPLC()
        {
            // Home and jog speeds are stored in hundredths, so raw 1500 shows as 15. Acceleration
            // and deceleration are shown unscaled.
            tbx_BZone_X_HOMESPEED.Text = (m_BModbusChannel.ReadParam((int)AxisSpeed_D_Address.BZone_X_HOMESPEED) / 100.0).ToString();
            tbx_BZone_X_JOGSPEED.Text = (m_BModbusChannel.ReadParam((int)AxisSpeed_D_Address.BZone_X_JOGSPEED) / 100.0).ToString();
            tbx_BZone_X_ACC.Text = (m_BModbusChannel.ReadDValue((int)BzoneAxisAccParam_D_Address.BZone_X_ACC, 1)[0]).ToString();
            tbx_BZone_X_DEC.Text = (m_BModbusChannel.ReadDValue((int)BzoneAxisAccParam_D_Address.BZone_X_DEC, 1)[0]).ToString();
        }
        private void LoadYSpeedSettingFromPLC()
        {
            tbx_BZone_Y_HOMESPEED.Text = (m_BModbusChannel.ReadParam((int)AxisSpeed_D_Address.BZone_Y_HOMESPEED) / 100.0).ToString();
            tbx_BZone_Y_JOGSPEED.Text = (m_BModbusChannel.ReadParam((int)AxisSpeed_D_Address.BZone_Y_JOGSPEED) / 100.0).ToString();
            tbx_BZone_Y_ACC.Text = (m_BModbusChannel.ReadDValue((int)BzoneAxisAccParam_D_Address.BZone_Y_ACC, 1)[0]).ToString();
            tbx_BZone_Y_DEC.Text = (m_BModbusChannel.ReadDValue((int)BzoneAxisAccParam_D_Address.BZone_Y_DEC, 1)[0]).ToString();


        }
        private void LoadVSpeedSettingFromPLC()
        {
            // V speeds are shown raw, unlike X, Y and C. tbxVelocity_KeyDown writes V speeds back
            // without the ×100 factor, and the V goto handlers parse this jog speed as a raw whole
            // number.
            tbx_BZone_V_HOMESPEED.Text = (m_BModbusChannel.ReadParam((int)AxisSpeed_D_Address.BZone_V_HOMESPEED)).ToString();
            tbx_BZone_V_JOGSPEED.Text = (m_BModbusChannel.ReadParam((int)AxisSpeed_D_Address.BZone_V_JOGSPEED)).ToString();
            tbx_BZone_V_ACC.Text = (m_BModbusChannel.ReadDValue((int)BzoneAxisAccParam_D_Address.BZone_V_ACC, 1)[0]).ToString();
            tbx_BZone_V_DEC.Text = (m_BModbusChannel.ReadDValue((int)BzoneAxisAccParam_D_Address.BZone_V_DEC, 1)[0]).ToString();

        }
        private void LoadCSpeedSettingFromPLC()
        {
            tbx_BZone_C_HOMESPEED.Text = (m_BModbusChannel.ReadParam((int)AxisSpeed_D_Address.BZone_C_HOMESPEED) / 100.0).ToString();
            tbx_BZone_C_JOGSPEED.Text = (m_BModbusChannel.ReadParam((int)AxisSpeed_D_Address.BZone_C_JOGSPEED) / 100.0).ToString();
            tbx_BZone_C_ACC.Text = (m_BModbusChannel.ReadDValue((int)BzoneAxisAccParam_D_Address.BZone_C_ACC, 1)[0]).ToString();
            tbx_BZone_C_DEC.Text = (m_BModbusChannel.ReadDValue((int)BzoneAxisAccParam_D_Address.BZone_C_DEC, 1)[0]).ToString();


        }
        private void LoadLiquidSensorSettingFromPLC()
        {
            // Sensor set values are shown unscaled. Each of these boxes has an Enter handler that
            // writes it back to the same register.
            tbxAveSet.Text= (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_AVE_SET_D)).ToString();
            tbxBeatSet.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_BEAT_SET_D)).ToString();
            tbxHighThresholdSet.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_HIGH_THRESHOLD_SET_D)).ToString();
            tbxLowThresholdSet.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_LOW_THRESHOLD_SET_D)).ToString();

            // Prepare and spit-all positions go into labels, not boxes, and btn_PrepareDraw_Click
            // and btn_SpitAll_Click parse them as V goto targets. The spit-all value comes from a
            // register in EHierarchy0Register rather than AxisD_Address.
            lblPrepare.Content = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_PrepareDrawPosition_1_D)).ToString();
            lblSpitAll.Content = (m_BModbusChannel.ReadParam((int)EHierarchy0Register.ExpansionTravelDistance)).ToString();

            // Mixing volumes are read with ReadDValue, and their Enter handlers write them with
            // WriteDValue.
            tbxMix2xVolume.Text= (m_BModbusChannel.ReadDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_Mix2xVolume_D,1)[0]).ToString();
            tbxMix4xVolume.Text = (m_BModbusChannel.ReadDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_Mix4xVolume_D,1)[0]).ToString();
            tbxMix10xVolume.Text = (m_BModbusChannel.ReadDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_Mix10xVolume_D,1)[0]).ToString();


        }
        private void LoadCalibrationSettingFromPLC()
        {
            // Each calibration point is held as three registers in hundredths and shown divided by
            // 100: raw 12345 shows as 123.45.
            tbxP1X.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_X_1_D) / 100.0).ToString();
            tbxP1C.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_C_1_D) / 100.0).ToString();
            tbxP1Y.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_Y_1_D) / 100.0).ToString();

            tbxP2X.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_X_2_D) / 100.0).ToString();
            tbxP2C.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_C_2_D) / 100.0).ToString();
            tbxP2Y.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_Y_2_D) / 100.0).ToString();

            tbxP3X.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_X_3_D) / 100.0).ToString();
            tbxP3C.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_C_3_D) / 100.0).ToString();
            tbxP3Y.Text = (m_BModbusChannel.ReadParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_Y_3_D) / 100.0).ToString();

            // The coordinates are parsed back from the text just written. Each array holds one
            // point in X, C, Y order, the order CalculateCoordConvertArray receives here and in
            // Btn_Calibrate_Click.
            double[] XcCoord1 = new double[3];
            double[] XcCoord2 = new double[3];
            double[] XcCoord3 = new double[3];

            XcCoord1[0] = double.Parse(tbxP1X.Text);
            XcCoord1[1] = double.Parse(tbxP1C.Text);
            XcCoord1[2] = double.Parse(tbxP1Y.Text);


            XcCoord2[0] = double.Parse(tbxP2X.Text);
            XcCoord2[1] = double.Parse(tbxP2C.Text);
            XcCoord2[2] = double.Parse(tbxP2Y.Text);

            XcCoord3[0] = double.Parse(tbxP3X.Text);
            XcCoord3[1] = double.Parse(tbxP3C.Text);
            XcCoord3[2] = double.Parse(tbxP3Y.Text);

            // Recomputing on every page load keeps the converter in line with the calibration
            // stored in the PLC without pressing Calibrate.
            BZoneFunctionProcessor.CalculateCoordConvertArray(XcCoord1, XcCoord2, XcCoord3);
        }
        #endregion

        #region PageCommandHandler
        /// <summary>
        /// 读取按钮操作，用PLC参数覆盖MMI参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_ReadXPosition_Click(object sender, RoutedEventArgs e)
        {
            // Overwrites any unsaved edits in the X boxes, speeds included, with the PLC values.
            LoadXParamFromPLC();
            LoadXSpeedSettingFromPLC();
        }
        private void btn_ReadYPosition_Click(object sender, RoutedEventArgs e)
        {
            LoadYParamFromPLC();
            LoadYSpeedSettingFromPLC();
        }
        private void btn_ReadVPosition_Click(object sender, RoutedEventArgs e)
        {
            LoadVParamFromPLC();
            LoadVSpeedSettingFromPLC();

        }
        private void btn_ReadCPosition_Click(object sender, RoutedEventArgs e)
        {
            LoadCParamFromPLC();
            LoadCSpeedSettingFromPLC();
        }
        /// <summary>
        /// Also reloads the temperature coefficients, through LoadSysParamFromPLC.
        /// </summary>
        private void btn_ReadSysParam_Click(object sender, RoutedEventArgs e)
        {
            LoadSysParamFromPLC();
        }

        /// <summary>
        /// 点击写入按钮操作，用MMI参数覆盖PLC参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_WriteXParam_Click(object sender, RoutedEventArgs e)
        {
            // Parses every box of a block before writing that block, and any non-integer text ends
            // the whole method. The position block is written before the velocity block is parsed.
            // A bad velocity box therefore leaves the new positions in the PLC and the old
            // velocities. An empty canvas skips its block.
            List<TextBox> tmpXPostionTextBoxList = GetChildObjects<TextBox>(CanvasXPosition);
            int[] tmpXPostionValueArray = new int[tmpXPostionTextBoxList.Count];
            if (tmpXPostionTextBoxList.Count != 0)
            {
                for (int i = 0; i < tmpXPostionTextBoxList.Count; i++)
                {
                    bool isSuccess = int.TryParse(tmpXPostionTextBoxList[i].Text, out int value);
                    if (!isSuccess)
                    {
                        return;
                    }
                    tmpXPostionValueArray[i] = value;
                }
                string[] XParamStringArray = System.Enum.GetNames(typeof(BZoneXParam));
                BZoneXParam XParam;
                System.Enum.TryParse(
                XParamStringArray[0],
                out XParam);
                // One list write starting at the lowest BZoneXParam value. Array entry i comes
                // from the i-th TextBox, which matches the order InitPosition created.
                m_BModbusChannel.WriteParamList((int)XParam, tmpXPostionValueArray);
            }
            List<TextBox> tmpYVelocityTextBoxList = GetChildObjects<TextBox>(CanvasXVelocity);
            int[] tmpVelocityValueArray = new int[tmpYVelocityTextBoxList.Count];
            if (tmpYVelocityTextBoxList.Count != 0)
            {
                for (int i = 0; i < tmpYVelocityTextBoxList.Count; i++)
                {
                    bool isSuccess = int.TryParse(tmpYVelocityTextBoxList[i].Text, out int value);
                    if (!isSuccess)
                    {
                        return;
                    }
                    tmpVelocityValueArray[i] = value;
                }
                string[] XParamStringArray = System.Enum.GetNames(typeof(BZoneXVelocityParam));
                BZoneXVelocityParam XParam;
                System.Enum.TryParse(
                XParamStringArray[0],
                out XParam);
                m_BModbusChannel.WriteParamList((int)XParam, tmpVelocityValueArray);
            }
        }
        private void btn_WriteYParam_Click(object sender, RoutedEventArgs e)
        {
            // Same two-block write as the X handler, for the Y canvases. A parse failure in the
            // velocity block comes after the position block has already been written.
            List<TextBox> tmpPostionTextBoxList = GetChildObjects<TextBox>(CanvasYPosition);
            int[] tmpPostionValueArray = new int[tmpPostionTextBoxList.Count];
            if (tmpPostionTextBoxList.Count != 0)
            {

                for (int i = 0; i < tmpPostionTextBoxList.Count; i++)
                {
                    bool isSuccess = int.TryParse(tmpPostionTextBoxList[i].Text, out int value);
                    if (!isSuccess)
                    {
                        return;
                    }
                    tmpPostionValueArray[i] = value;
                }
                string[] YParamStringArray = System.Enum.GetNames(typeof(BZoneYParam));
                BZoneYParam YParam;
                System.Enum.TryParse(
                YParamStringArray[0],
                out YParam);
                m_BModbusChannel.WriteParamList((int)YParam, tmpPostionValueArray);
            }
            List<TextBox> tmpYVelocityTextBoxList = GetChildObjects<TextBox>(CanvasYVelocity);
            int[] tmpVelocityValueArray = new int[tmpYVelocityTextBoxList.Count];
            if (tmpYVelocityTextBoxList.Count != 0)
            {
                for (int i = 0; i < tmpYVelocityTextBoxList.Count; i++)
                {
                    bool isSuccess = int.TryParse(tmpYVelocityTextBoxList[i].Text, out int value);
                    if (!isSuccess)
                    {
                        return;
                    }
                    tmpVelocityValueArray[i] = value;
                }
                string[] YParamStringArray = System.Enum.GetNames(typeof(BZoneYVelocityParam));
                BZoneYVelocityParam YParam;
                System.Enum.TryParse(
                YParamStringArray[0],
                out YParam);
                m_BModbusChannel.WriteParamList((int)YParam, tmpVelocityValueArray);
            }
        }
        private void btn_WriteVParam_Click(object sender, RoutedEventArgs e)
        {
            // Same two-block write for the V canvases, with raw integer values.
            List<TextBox> tmpPostionTextBoxList = GetChildObjects<TextBox>(CanvasVPosition);
            int[] tmpPostionValueArray = new int[tmpPostionTextBoxList.Count];
            if (tmpPostionTextBoxList.Count != 0)
            {

                for (int i = 0; i < tmpPostionTextBoxList.Count; i++)
                {
                    bool isSuccess = int.TryParse(tmpPostionTextBoxList[i].Text, out int value);
                    if (!isSuccess)
                    {
                        return;
                    }
                    tmpPostionValueArray[i] = value;
                }
                string[] VParamStringArray = System.Enum.GetNames(typeof(BZoneVParam));
                BZoneVParam VParam;
                System.Enum.TryParse(
                VParamStringArray[0],
                out VParam);
                m_BModbusChannel.WriteParamList((int)VParam, tmpPostionValueArray);
            }
            List<TextBox> tmpYVelocityTextBoxList = GetChildObjects<TextBox>(CanvasVVelocity);
            int[] tmpVelocityValueArray = new int[tmpYVelocityTextBoxList.Count];
            if (tmpYVelocityTextBoxList.Count != 0)
            {
                for (int i = 0; i < tmpYVelocityTextBoxList.Count; i++)
                {
                    bool isSuccess = int.TryParse(tmpYVelocityTextBoxList[i].Text, out int value);
                    if (!isSuccess)
                    {
                        return;
                    }
                    tmpVelocityValueArray[i] = value;
                }
                string[] VParamStringArray = System.Enum.GetNames(typeof(BZoneVVelocityParam));
                BZoneVVelocityParam VParam;
                System.Enum.TryParse(
                VParamStringArray[0],
                out VParam);
                m_BModbusChannel.WriteParamList((int)VParam, tmpVelocityValueArray);
            }
        }
        private void btn_WriteCParam_Click(object sender, RoutedEventArgs e)
        {
            // Same two-block write for the C canvases.
            List<TextBox> tmpPostionTextBoxList = GetChildObjects<TextBox>(CanvasCPosition);
            int[] tmpPostionValueArray = new int[tmpPostionTextBoxList.Count];
            if (tmpPostionTextBoxList.Count != 0)
            {
                for (int i = 0; i < tmpPostionTextBoxList.Count; i++)
                {
                    bool isSuccess = int.TryParse(tmpPostionTextBoxList[i].Text, out int value);
                    if (!isSuccess)
                    {
                        return;
                    }
                    tmpPostionValueArray[i] = value;
                }
                string[] CParamStringArray = System.Enum.GetNames(typeof(BZoneCParam));
                BZoneCParam CParam;
                System.Enum.TryParse(
                CParamStringArray[0],
                out CParam);
                m_BModbusChannel.WriteParamList((int)CParam, tmpPostionValueArray);
            }
            List<TextBox> tmpYVelocityTextBoxList = GetChildObjects<TextBox>(CanvasCVelocity);
            int[] tmpVelocityValueArray = new int[tmpYVelocityTextBoxList.Count];
            if (tmpYVelocityTextBoxList.Count != 0)
            {
                for (int i = 0; i < tmpYVelocityTextBoxList.Count; i++)
                {
                    bool isSuccess = int.TryParse(tmpYVelocityTextBoxList[i].Text, out int value);
                    if (!isSuccess)
                    {
                        return;
                    }
                    tmpVelocityValueArray[i] = value;
                }
                string[] CParamStringArray = System.Enum.GetNames(typeof(BZoneCVelocityParam));
                BZoneCVelocityParam CParam;
                System.Enum.TryParse(
                CParamStringArray[0],
                out CParam);
                m_BModbusChannel.WriteParamList((int)CParam, tmpVelocityValueArray);
            }
        }

        private void btn_WriteSysParam_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the axis writes, every system value is parsed before any write, so one bad
            // box writes nothing. Each value is then written with its own WriteParam to the
            // address of the enum member at the same index.
            List<TextBox> sysParamTextBoxList = GetChildObjects<TextBox>(CanvasSystem);
            List<int> sysParamValue = new List<int>();
            for (int i = 0; i < sysParamTextBoxList.Count; i++)
            {
                bool isSuccess = int.TryParse(sysParamTextBoxList[i].Text, out int value);
                if(!isSuccess)
                {
                    return;
                }
                sysParamValue.Add(value);
            }
            string[] sysParamStringArray = System.Enum.GetNames(typeof(BZoneSystemParam));
            for (int i = 0; i < sysParamStringArray.Length; i++)
            {
                BZoneSystemParam sysParam;
                System.Enum.TryParse(
                sysParamStringArray[i],
                out sysParam);
                m_BModbusChannel.WriteParam((int)sysParam, sysParamValue[i]);
            }
            // The temperature coefficients are written after the system values, and each shows its
            // own parse error.
            WriteTempCoeToPLC();
        }

        private void WriteTempCoeToPLC()
        {
            // Each coefficient is handled on its own. The parsed value goes into
            // BZoneProcessMonitor and is written to the PLC as hundredths truncated toward zero,
            // so 1.239 becomes 123. A parse failure shows a message and leaves that coefficient
            // unchanged in both places, and the other one is still processed.
            if (double.TryParse(tbxTempCoeA.Text, out double dA))
            {
                BZoneProcessMonitor.TempCoeA = dA;
                int iA = (int)(dA * 100);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_TempCoeA_D, iA);
            }
            else
            {
                System.Windows.MessageBox.Show("Temperature coeA error");
            }
            if (double.TryParse(tbxTempCoeB.Text, out double dB))
            {
                BZoneProcessMonitor.TempCoeB = dB;
                int iB = (int)(dB * 100);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_TempCoeB_D, iB);
            }
            else
            {
                System.Windows.MessageBox.Show("Temperature coeB error");
            }
        }
        private void btn_XHome_Click(object sender, RoutedEventArgs e)
        {
            // Each home button sets its axis's back-to-zero M bit; Y, V and C below use their own
            // bits.
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_X_BACK_TO_ZERO, true);
        }

        private void btn_YHome_Click(object sender, RoutedEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_Y_BACK_TO_ZERO, true);
        }
        private void btn_VHome_Click(object sender, RoutedEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_V_BACK_TO_ZERO, true);
        }
        private void btn_CHome_Click(object sender, RoutedEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_C_BACK_TO_ZERO, true);
        }
        private void tbxVelocity_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter writes; other keys leave the PLC untouched.
            if (e.Key != Key.Return)
            {
                return;
            }

            // The box name minus "tbx_" is both the parameter name and the AxisSpeed_D_Address
            // member to write, so tbx_BZone_X_JOGSPEED writes BZone_X_JOGSPEED.
            string TextName = ((TextBox)sender).Name;
            string ParamName = TextName.Substring("tbx_".Length);
            int Value = 100;

            try
            {
                // V speeds are stored raw, and the other axes in hundredths, so entering 15 for an
                // X speed writes 1500. Only whole numbers parse; otherwise InputError is shown and
                // nothing is written.
                if (ParamName.StartsWith("BZone_V"))
                {
                    Value = int.Parse(((TextBox)sender).Text);
                }
                else
                {
                    Value = (int.Parse(((TextBox)sender).Text) * 100);
                }
            }
            catch
            {
                System.Windows.MessageBox.Show("InputError");
                return;
            }
            // Names without the prefix write nothing. TryParse needs the name after the prefix to
            // match an enum member exactly, so control names must follow the member names.
            if (TextName.StartsWith("tbx_"))
            {
                ParamName = TextName.Substring("tbx_".Length);
                AxisSpeed_D_Address axisSpeedParam;
                System.Enum.TryParse(
                ParamName,
                out axisSpeedParam);
                m_BModbusChannel.WriteParam((int)axisSpeedParam, Value);
            }

        }
        private void tbxACC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }

            // Same name-to-enum scheme as tbxVelocity_KeyDown, against
            // BzoneAxisAccParam_D_Address. The value is written unscaled for every axis, matching
            // how the acceleration boxes are loaded.
            string TextName = ((TextBox)sender).Name;
            string ParamName = "";
            int Value = 100;

            try
            {
                Value = int.Parse(((TextBox)sender).Text);
            }
            catch
            {
                System.Windows.MessageBox.Show("InputError");
                return;
            }

            if (TextName.StartsWith("tbx_"))
            {
                ParamName = TextName.Substring("tbx_".Length, (TextName.Length - "tbx_".Length));
                BzoneAxisAccParam_D_Address palletAxisAccParam;
                System.Enum.TryParse(
                ParamName,
                out palletAxisAccParam);
                m_BModbusChannel.WriteParam((int)palletAxisAccParam, Value);
            }

        }

        private void tbxMechanicalParam_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }

            // Writes the entered whole number unscaled to the AxisMechanicalParam_D_Address member
            // named by the box's name after "tbx_". Other keys and non-integer text write nothing.
            string TextName = ((TextBox)sender).Name;
            string ParamName = "";
            int Value = 1;

            try
            {
                Value = int.Parse(((TextBox)sender).Text);
            }
            catch
            {
                System.Windows.MessageBox.Show("InputError");
                return;
            }

            if (TextName.StartsWith("tbx_"))
            {
                ParamName = TextName.Substring("tbx_".Length, (TextName.Length - "tbx_".Length));
                AxisMechanicalParam_D_Address palletAxisMechanicalParam;
                System.Enum.TryParse(
                ParamName,
                out palletAxisMechanicalParam);
                m_BModbusChannel.WriteParam((int)palletAxisMechanicalParam, Value);
            }

        }
        private void btn_AxisJogControl(object sender, RoutedEventArgs e)
        {
            // The button name minus "btn_" selects the AxisJOG_M_Address bit. A click only sets
            // it, while btn_AxisJogOn and btn_AxisJogOff set the bit on mouse-down and clear it on
            // mouse-up.
            string BtnName = ((Button)sender).Name;
            string ParamName = "";
            if (BtnName.StartsWith("btn_"))
            {
                ParamName = BtnName.Substring("btn_".Length);
                AxisJOG_M_Address axisJogParam;
                System.Enum.TryParse(
                ParamName,
                out axisJogParam);
                m_BModbusChannel.WriteMValue((int)axisJogParam, true);
            }
        }
        private void btn_AxisJogOn(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Sets the jog bit named by the button while the mouse button is down; btn_AxisJogOff
            // clears the same bit.
            string BtnName = ((Button)sender).Name;
            string ParamName = "";
            if (BtnName.StartsWith("btn_"))
            {
                ParamName = BtnName.Substring("btn_".Length);
                AxisJOG_M_Address axisJogParam;
                System.Enum.TryParse(
                ParamName,
                out axisJogParam);
                m_BModbusChannel.WriteMValue((int)axisJogParam, true);
            }
        }
        private void btn_AxisJogOff(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string BtnName = ((Button)sender).Name;
            string ParamName = "";
            if (BtnName.StartsWith("btn_"))
            {
                ParamName = BtnName.Substring("btn_".Length);
                AxisJOG_M_Address axisJogParam;
                System.Enum.TryParse(
                ParamName,
                out axisJogParam);
                m_BModbusChannel.WriteMValue((int)axisJogParam, false);
            }
        }
        /// <summary>
        /// 辅助函数，用以返回一个Canvas的全部子对象，用于更新画面和下发参数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static List<T> GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
            // Walks the visual tree depth first. A matching child is added before its own
            // descendants, and children are taken in index order, so the result follows the order
            // in which InitPosition added the controls. An element with no visual children gives
            // an empty list. The search also continues inside matched elements.
            DependencyObject child = null;
            List<T> childList = new List<T>();

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                if (child is T)
                {
                    childList.Add((T)child);
                }
                childList.AddRange(GetChildObjects<T>(child));
            }
            return childList;
        }
        #endregion

        #region PageCommandPulse
        private void btn_XJogP_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hold-to-jog: mouse-down sets the direction bit and the matching mouse-up clears it.
            // The tunnelling Preview events are used because a Button handles the bubbling
            // mouse-button events itself, and these still reach the page.
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_X_JOG_POSITIVE, true);
        }
        private void btn_XJogP_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_X_JOG_POSITIVE, false);
        }

        private void btn_XJogN_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_X_JOG_NEGTIVE, true);
        }

        private void btn_XJogN_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_X_JOG_NEGTIVE, false);
        }

        private void btn_YJogN_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_Y_JOG_NEGTIVE, true);

        }

        private void btn_YJogN_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_Y_JOG_NEGTIVE, false);

        }

        private void btn_YJogP_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_Y_JOG_POSITIVE, true);

        }

        private void btn_YJogP_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_Y_JOG_POSITIVE, false);
        }
        private void btn_VJogN_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_V_JOG_NEGTIVE, true);

        }

        private void btn_VJogN_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_V_JOG_NEGTIVE, false);

        }

        private void btn_VJogP_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_V_JOG_POSITIVE, true);
        }

        private void btn_VJogP_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_V_JOG_POSITIVE, false);
        }


        private void btn_CJogN_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_C_JOG_NEGTIVE, true);

        }

        private void btn_CJogN_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_C_JOG_NEGTIVE, false);

        }

        private void btn_CJogP_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_C_JOG_POSITIVE, true);
        }

        private void btn_CJogP_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.AxisM_Address.BZone_C_JOG_POSITIVE, false);
        }

        #endregion

        #region PageCommandGoto

        /// <summary>
        /// X,Y轴定位按钮操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_XGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Target and speed are typed in display units and sent in hundredths: target
                // "12.34" becomes 1234 after rounding, and speed "5.5" becomes 550 by truncation.
                // Both are parsed before any write, so a parse error skips all three writes. The
                // value and velocity registers are written before the goto bit.
                int XGotoValue = (int)Math.Round(double.Parse(tbxXGOTO.Text) * 100);
                int XVeloityValue = (int)(double.Parse(tbx_BZone_X_JOGSPEED.Text) * 100);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_X_GOTO_VALUE, XGotoValue);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_X_GOTO_VELOCITY, XVeloityValue);
                m_BModbusChannel.WriteMValue((int)M_Address.BZone_X_ABS_GOTO, true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Position input error");
            }

        }

        private void btn_XRefGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int XGotoValue = 0;
                // Buttons whose name contains "Minus" send the negated distance, so one handler
                // serves both directions: "2.5" becomes 250 or -250.
                if (((Button)sender).Name.IndexOf("Minus") == -1)
                {
                    XGotoValue = (int)Math.Round(double.Parse(tbxXGOTO_REL.Text) * 100);
                }
                else
                {
                    XGotoValue = -(int)Math.Round(double.Parse(tbxXGOTO_REL.Text) * 100);
                }
                int XVeloityValue = (int)(double.Parse(tbx_BZone_X_JOGSPEED.Text) * 100);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_X_GOTO_VALUE, XGotoValue);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_X_GOTO_VELOCITY, XVeloityValue);
                m_BModbusChannel.WriteMValue((int)M_Address.BZone_X_REL_GOTO, true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Position or Speed input error");
            }

        }
        private void btn_YGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same unit conversion and write order as btn_XGOTO_Click, on the Y registers.
                int YGotoValue = (int)Math.Round(double.Parse(tbxYGOTO.Text) * 100);
                int YVeloityValue = (int)(double.Parse(tbx_BZone_Y_JOGSPEED.Text) * 100);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_Y_GOTO_VALUE, YGotoValue);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_Y_GOTO_VELOCITY, YVeloityValue);
                m_BModbusChannel.WriteMValue((int)M_Address.BZone_Y_ABS_GOTO, true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Position input error");
            }

        }
        private void btn_YRefGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Direction comes from the button name, as for X, with the same hundredths
                // conversion.
                int YGotoValue = 0;
                if (((Button)sender).Name.IndexOf("Minus") == -1)
                {
                    YGotoValue = (int)Math.Round(double.Parse(tbxYGOTO_REL.Text) * 100);
                }
                else
                {
                    YGotoValue = -(int)Math.Round(double.Parse(tbxYGOTO_REL.Text) * 100);
                }
                int YVeloityValue = (int)(double.Parse(tbx_BZone_Y_JOGSPEED.Text) * 100);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_Y_GOTO_VALUE, YGotoValue);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_Y_GOTO_VELOCITY, YVeloityValue);
                m_BModbusChannel.WriteMValue((int)M_Address.BZone_Y_REL_GOTO, true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Position or Speed input error");
            }

        }

        /// <summary>
        /// Holder轴定位按钮操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_VGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // V target and speed are raw whole numbers with no ×100, matching the raw display
                // of V positions and speeds. "1.5" fails to parse and shows the error.
                int VGotoValue = int.Parse(tbxVGOTO.Text);
                int VVeloityValue = int.Parse(tbx_BZone_V_JOGSPEED.Text);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_V_GOTO_VALUE, VGotoValue);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_V_GOTO_VELOCITY, VVeloityValue);
                m_BModbusChannel.WriteMValue((int)M_Address.BZone_V_ABS_GOTO, true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Position input error");
            }
        }
        private void btn_VRefGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int VGotoValue = 0;
                // The sign comes from the button name as for X, and the magnitude stays raw.
                if (((Button)sender).Name.IndexOf("Minus") == -1)
                {
                    VGotoValue = int.Parse(tbxVGOTO_REL.Text);
                }
                else
                {
                    VGotoValue = -int.Parse(tbxVGOTO_REL.Text);
                }
                int VVeloityValue = int.Parse(tbx_BZone_V_JOGSPEED.Text);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_V_GOTO_VALUE, VGotoValue);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_V_GOTO_VELOCITY, VVeloityValue);
                m_BModbusChannel.WriteMValue((int)M_Address.BZone_V_REL_GOTO, true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Position or Speed input error");
            }
        }

        /// <summary>
        /// C轴定位按钮操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_CGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // C uses hundredths like X and Y, with the same rounding for the target and
                // truncation for the speed.
                int CGotoValue = (int)Math.Round(double.Parse(tbxCGOTO.Text) * 100);
                int CVeloityValue = (int)(double.Parse(tbx_BZone_C_JOGSPEED.Text) * 100);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_C_GOTO_VALUE, CGotoValue);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_C_GOTO_VELOCITY, CVeloityValue);
                m_BModbusChannel.WriteMValue((int)M_Address.BZone_C_ABS_GOTO, true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Position input error");
            }
        }
        private void btn_CRefGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int CGotoValue = 0;
                // Direction comes from the button name, with the same hundredths conversion as the
                // absolute C goto.
                if (((Button)sender).Name.IndexOf("Minus") == -1)
                {
                    CGotoValue = (int)Math.Round(double.Parse(tbxCGOTO_REL.Text) * 100);
                }
                else
                {
                    CGotoValue = -(int)Math.Round(double.Parse(tbxCGOTO_REL.Text) * 100);
                }
                int CVeloityValue = (int)(double.Parse(tbx_BZone_C_JOGSPEED.Text) * 100);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_C_GOTO_VALUE, CGotoValue);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_C_GOTO_VELOCITY, CVeloityValue);
                m_BModbusChannel.WriteMValue((int)M_Address.BZone_C_REL_GOTO, true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Position or Speed input error");
            }
        }
        #endregion

        #region Calibration
        /// <summary>
        /// 判定标定并且写入PLC
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Calibrate_Click(object sender, RoutedEventArgs e)
        {
            // Any unparsable point box shows an error before the conversion is computed or
            // anything is written.
            double[] XcCoord1 = new double[3];
            double[] XcCoord2 = new double[3];
            double[] XcCoord3 = new double[3];

            try
            {
                XcCoord1[0] = double.Parse(tbxP1X.Text);
                XcCoord1[1] = double.Parse(tbxP1C.Text);
                XcCoord1[2] = double.Parse(tbxP1Y.Text);


                XcCoord2[0] = double.Parse(tbxP2X.Text);
                XcCoord2[1] = double.Parse(tbxP2C.Text);
                XcCoord2[2] = double.Parse(tbxP2Y.Text);

                XcCoord3[0] = double.Parse(tbxP3X.Text);
                XcCoord3[1] = double.Parse(tbxP3C.Text);
                XcCoord3[2] = double.Parse(tbxP3Y.Text);
            }
            catch
            {
                System.Windows.MessageBox.Show("Position input error");
                return;
            }

            // The conversion is computed from the parsed points before they are written, so the
            // in-memory converter changes even if a later PLC write fails.
            BZoneFunctionProcessor.CalculateCoordConvertArray(XcCoord1, XcCoord2, XcCoord3);

            WriteCalibrationDataToPLC();
        }

        private void WriteCalibrationDataToPLC()
        {
            // Parses the boxes again and sends each coordinate as hundredths rounded to nearest,
            // so 123.456 becomes 12346. Nine single-register writes follow, in the same X, C, Y
            // order per point that LoadCalibrationSettingFromPLC reads.
            int XCalibrationPosition1 = (int)Math.Round(double.Parse(tbxP1X.Text) * 100);
            int CCalibrationPosition1 = (int)Math.Round(double.Parse(tbxP1C.Text) * 100);
            int YCalibrationPosition1 = (int)Math.Round(double.Parse(tbxP1Y.Text) * 100);

            int XCalibrationPosition2 = (int)Math.Round(double.Parse(tbxP2X.Text) * 100);
            int CCalibrationPosition2 = (int)Math.Round(double.Parse(tbxP2C.Text) * 100);
            int YCalibrationPosition2 = (int)Math.Round(double.Parse(tbxP2Y.Text) * 100);

            int XCalibrationPosition3 = (int)Math.Round(double.Parse(tbxP3X.Text) * 100);
            int CCalibrationPosition3 = (int)Math.Round(double.Parse(tbxP3C.Text) * 100);
            int YCalibrationPosition3 = (int)Math.Round(double.Parse(tbxP3Y.Text) * 100);

            m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_X_1_D, XCalibrationPosition1);
            m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_C_1_D, CCalibrationPosition1);
            m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_Y_1_D, YCalibrationPosition1);

            m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_X_2_D, XCalibrationPosition2);
            m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_C_2_D, CCalibrationPosition2);
            m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_Y_2_D, YCalibrationPosition2);

            m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_X_3_D, XCalibrationPosition3);
            m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_C_3_D, CCalibrationPosition3);
            m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_CalibrationPosition_Y_3_D, YCalibrationPosition3);


        }
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            // Feeds one point in X, C, Y order from the InX, InY and InZ boxes through
            // ConvertFormOriginPointToRealMachine and shows the three results, without touching
            // the PLC.
            double InputXPosition = double.Parse(InX.Text);
            double InputCPosition = double.Parse(InY.Text);
            double InputYPsotion = double.Parse(InZ.Text);
            double[] tmpAckResult = BZoneFunctionProcessor.ConvertFormOriginPointToRealMachine(new double[3] { InputXPosition, InputCPosition, InputYPsotion });
            OutX.Text = tmpAckResult[0].ToString();
            OutY.Text = tmpAckResult[1].ToString();
            OutZ.Text = tmpAckResult[2].ToString();
        }
        private void Btn_TestSample_Click(object sender, RoutedEventArgs e)
        {
            BZoneFunctionProcessor.UpdateParam();

            // The current feedback positions, converted from hundredths, minus OffsetOrigin give
            // the start point in recipe coordinates. For example, raw 15000 with an X offset of 20
            // gives 150.00 − 20 = 130. The three results become CurrentX, CurrentC and CurrentY in
            // BZoneFunctionProcessor.
            double XConvertInPLC = m_BModbusChannel.ReadParam((int)AxisFeedBackPosition_D_Address.BZone_X_FEEDBACK) * 0.01;
            double CConvertInPLC = m_BModbusChannel.ReadParam((int)AxisFeedBackPosition_D_Address.BZone_C_FEEDBACK) * 0.01;
            double YConvertInPLC = m_BModbusChannel.ReadParam((int)AxisFeedBackPosition_D_Address.BZone_Y_FEEDBACK) * 0.01;

            double XConverInRecipe = XConvertInPLC - BZoneFunctionProcessor.OffsetOrigin[0];
            double CConvertInRecipe = CConvertInPLC - BZoneFunctionProcessor.OffsetOrigin[1];
            double YConvertInRecipe = YConvertInPLC - BZoneFunctionProcessor.OffsetOrigin[2];

            BZoneFunctionProcessor.CurrentX = XConverInRecipe;
            BZoneFunctionProcessor.CurrentC = CConvertInRecipe;
            BZoneFunctionProcessor.CurrentY = YConvertInRecipe;

            List<FunctionBase> tmpFunctionList = new List<FunctionBase>();

            // The sequence moves the divider left and Y to its zero position in mechanical mode
            // before any X/C move.
            tmpFunctionList.Add(new FunctionSeperateMove(DividerDirection.Left));//隔板收到左管
            tmpFunctionList.Add(new FunctionMoveY(BZoneFunctionProcessor.YZeroPosition, BZoneFunctionProcessor.YSpeed, FunctionBase.MoveMode.Mechanical));//归零

            // Visits tray centre entries 0 to 9 in program mode, with a delay step after each
            // move.
            for (int i = 0; i < 10; i++)
            {
                double XOffset = TrayManager.TrayCenterPosition[i][0];
                double CPosition = TrayManager.TrayCenterPosition[i][1];

                tmpFunctionList.Add(new FunctionMoveXC(XOffset, CPosition, BZoneFunctionProcessor.XCSpeed, FunctionBase.MoveMode.Program));
                tmpFunctionList.Add(new FunctionDelay("10"));

            }
            // The steps are converted and sent before the text dump is written, and CycleStart
            // comes last. RunTray.txt, in the working directory, is replaced on each press and
            // holds one PrintData line per step.
            List<int[]> buffer = FunctionProcessor.ConvertListFunciotnBaseToIntArray(tmpFunctionList);
            BZoneProcessMonitor.SendCmdCodeToPLC(buffer);
            StreamWriter tm = new System.IO.StreamWriter("RunTray.txt");
            for (int i = 0; i < tmpFunctionList.Count; i++)
            {
                tm.WriteLine(tmpFunctionList[i].PrintData());
            }
            tm.Close();

            BZoneProcessMonitor.CycleStart();
        }
        private void BtnDivLeft_Click(object sender, RoutedEventArgs e)
        {
            // Each divider and spill-prevent button only sets its M bit; none of them clears a
            // bit.
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_T_DIVIDE_LEFT, true);
        }
        private void BtnDivCenter_Click(object sender, RoutedEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_T_DIVIDE_CENTER, true);

        }
        private void BtnDivRight_Click(object sender, RoutedEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_T_DIVIDE_RIGHT, true);

        }


        private void btnAddVolumeData_Click(object sender, RoutedEventArgs e)
        {
            // Needs a selected row. The new zero row goes right after it in the shared multi-spit
            // list, so with rows 0 to 2 and row 1 selected, the new row becomes row 2. With no
            // selection nothing happens, so an empty table cannot gain a row here.
            int nIndex = dgv_MultiSpitFluidTable.SelectedIndex;
            if (nIndex == -1)
            {
                return;
            }
            VolumeCalibration tmpVC = new VolumeCalibration();
            tmpVC.Height = 0;
            tmpVC.Volume = 0;
            BZoneFunctionProcessor.MuiltiVolumeCalibrationTable.Insert(nIndex+1, tmpVC);
            dgv_MultiSpitFluidTable.Dispatcher.BeginInvoke(
                    new Action(() => dgv_MultiSpitFluidTable.Items.Refresh()),
                    System.Windows.Threading.DispatcherPriority.Background);
        }
        private void btnAddSingleSpitVolumeData_Click(object sender, RoutedEventArgs e)
        {
            // Same insertion rule for the shared single-spit list.
            int nIndex = dgv_SingleSpitFluidTable.SelectedIndex;
            if (nIndex == -1)
            {
                return;
            }
            VolumeCalibration tmpVC = new VolumeCalibration();
            tmpVC.Height = 0;
            tmpVC.Volume = 0;
            BZoneFunctionProcessor.SingleVolumeCalibrationTable.Insert(nIndex + 1, tmpVC);
            dgv_SingleSpitFluidTable.Dispatcher.BeginInvoke(
                    new Action(() => dgv_SingleSpitFluidTable.Items.Refresh()),
                    System.Windows.Threading.DispatcherPriority.Background);
        }
        private void btnDeleteVolumeData_Click(object sender, RoutedEventArgs e)
        {
            // Removes the selected row from the shared multi-spit list; with no selection nothing
            // happens.
            int nIndex = dgv_MultiSpitFluidTable.SelectedIndex;
            if (nIndex == -1)
            {
                return;
            }
            BZoneFunctionProcessor.MuiltiVolumeCalibrationTable.RemoveAt(nIndex);
            dgv_MultiSpitFluidTable.Dispatcher.BeginInvoke(
                    new Action(() => dgv_MultiSpitFluidTable.Items.Refresh()),
                    System.Windows.Threading.DispatcherPriority.Background);
        }
        private void btnDeleteSingleSpitVolumeData_Click(object sender, RoutedEventArgs e)
        {
            // Removes the selected row from the shared single-spit list under the same rule.
            int nIndex = dgv_SingleSpitFluidTable.SelectedIndex;
            if (nIndex == -1)
            {
                return;
            }
            BZoneFunctionProcessor.SingleVolumeCalibrationTable.RemoveAt(nIndex);
            dgv_SingleSpitFluidTable.Dispatcher.BeginInvoke(
                    new Action(() => dgv_SingleSpitFluidTable.Items.Refresh()),
                    System.Windows.Threading.DispatcherPriority.Background);
        }
        private void btnSaveBVolumeCalibration_Click(object sender, RoutedEventArgs e)
        {
            // The grid's source list is stored back as the shared table, then written as one
            // "Height Volume" line per row with CRLF endings, encrypted with aesEncryptBase64.
            // Rows (1.5, 100) and (3, 200) give "1.5 100\r\n3 200\r\n" before encryption. The path
            // is relative to the working directory, and the file is replaced, not appended to.
            BZoneFunctionProcessor.MuiltiVolumeCalibrationTable = (List<VolumeCalibration>)dgv_MultiSpitFluidTable.ItemsSource;
            StreamWriter sw = new StreamWriter("Product_Recipe\\Parameter File\\VolumeCalB_Multi.prm");
            string strRawData = "";
            for (int i = 0; i < BZoneFunctionProcessor.MuiltiVolumeCalibrationTable.Count; i++)
            {
                VolumeCalibration tmpVC = BZoneFunctionProcessor.MuiltiVolumeCalibrationTable[i];
                strRawData += tmpVC.Height.ToString() + " " + tmpVC.Volume.ToString() + "\r\n";
            }
            string strEncrypt = StringEncrypt.aesEncryptBase64(strRawData);
            sw.Write(strEncrypt);
            sw.Close();
        }
        private void btnSaveBSingleSpitVolumeCalibration_Click(object sender, RoutedEventArgs e)
        {
            // Same line format and encryption as the multi-spit save, into VolumeCalB_Single.prm.
            BZoneFunctionProcessor.SingleVolumeCalibrationTable = (List<VolumeCalibration>)dgv_SingleSpitFluidTable.ItemsSource;
            StreamWriter sw = new StreamWriter("Product_Recipe\\Parameter File\\VolumeCalB_Single.prm");
            string strRawData = "";
            for (int i = 0; i < BZoneFunctionProcessor.SingleVolumeCalibrationTable.Count; i++)
            {
                VolumeCalibration tmpVC = BZoneFunctionProcessor.SingleVolumeCalibrationTable[i];
                strRawData += tmpVC.Height.ToString() + " " + tmpVC.Volume.ToString() + "\r\n";
            }
            string strEncrypt = StringEncrypt.aesEncryptBase64(strRawData);
            sw.Write(strEncrypt);
            sw.Close();
        }

        private void btnSave1500ulTubeCalibration_Click(object sender, RoutedEventArgs e)
        {
            // Saves the tube chosen through the point combo box, which
            // cbx_TrayPointSelect_SelectionChanged keeps in m_SelectTube.
            if (m_SelectTube == null)
            {
                return;
            }
            m_SelectTube.SaveToFile();
        }


        private void btnCooler_Click(object sender, RoutedEventArgs e)
        {
            // Toggles by reading the PLC bit and writing its opposite, so the PLC state, not the
            // button text, decides the direction. UpdateCoolerData then reads the bit again to
            // label the button.
            if (m_BModbusChannel.ReadMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_COOLER, 1)[0])
            {
                m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_COOLER, false);
            }
            else
            {
                m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_COOLER, true);
            }
            UpdateCoolerData();
        }
        private void UpdateCoolerData()
        {
            // The label shows the action the next click takes: "Cooler Off" while the bit is set.
            if (m_BModbusChannel.ReadMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_COOLER, 1)[0])
            {
                btnCooler.Content = "Cooler Off";
                btnCooler.Background = Brushes.LightSkyBlue;
            }
            else
            {
                btnCooler.Content = "Cooler On";
                btnCooler.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFE8EEF8");
            }
        }
        private void btnUVLight_Click(object sender, RoutedEventArgs e)
        {
            // The UV and shutter bits are written together: both cleared when UV reads on, both
            // set when it reads off. Only the UV bit is read to choose.
            if (m_BModbusChannel.ReadMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_UV, 1)[0])
            {
                m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_UV, false);
                m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_SHUTTER, false);
            }
            else
            {
                m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_UV, true);
                m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_SHUTTER, true);

            }
            UpdateLightData();
        }
        private void UpdateLightData()
        {
            // Labels the button from the UV bit alone, the same way the cooler button is labelled.
            if (m_BModbusChannel.ReadMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_UV, 1)[0])
            {
                btnUVLight.Content = "UV Off";
                btnUVLight.Background = Brushes.LightSkyBlue;
            }
            else
            {
                btnUVLight.Content = "UV On";
                btnUVLight.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFE8EEF8");
            }
        }

        private void BtnPreventLeft_Click(object sender, RoutedEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_SPILL_PREVENT_LEFT, true);
        }

        private void BtnPreventCenter_Click(object sender, RoutedEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_SPILL_PREVENT_CENTER, true);
        }

        private void BtnPreventRight_Click(object sender, RoutedEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_SPILL_PREVENT_RIGHT, true);
        }

        private void cbx_TraySelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds the point list as 1-based text for the chosen kit's tray, so point index 0
            // shows as "1". A kit without a tray leaves the list empty.
            int TrayIndex = cbx_TraySelect.SelectedIndex; //tray 索引
            cbx_TrayPointSelect.Items.Clear();
            if (KitManager.Kits[TrayIndex].UseTray==null)
            {
                return;
            }
            int nMaxPointCount = KitManager.Kits[TrayIndex].UseTray.TrayPoints.Count;
            for (int i = 0; i < nMaxPointCount; i++)
            {
                cbx_TrayPointSelect.Items.Add((i + 1)+"");
            }
        }
        private void cbx_OutputTraySelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same rebuild for the output tray's point list.
            int TrayIndex = cbx_OutputTrayID.SelectedIndex; //tray 索引
            cbx_OutputPointID.Items.Clear();
            if (KitManager.Kits[TrayIndex].UseTray==null)
            {
                return;
            }
            int nMaxPointCount = KitManager.Kits[TrayIndex].UseTray.TrayPoints.Count;
            for (int i = 0; i < nMaxPointCount; i++)
            {
                cbx_OutputPointID.Items.Add((i + 1) + "");
            }
        }
        private void cbx_SampleTraySelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same rebuild for the sample tray's point list.
            int TrayIndex = cbx_SampleTrayID.SelectedIndex; //tray 索引
            cbx_SamplePointID.Items.Clear();
            if (KitManager.Kits[TrayIndex].UseTray==null)
            {
                return;
            }
            int nMaxPointCount = KitManager.Kits[TrayIndex].UseTray.TrayPoints.Count;
            for (int i = 0; i < nMaxPointCount; ++i)
            {
                cbx_SamplePointID.Items.Add((i + 1)+ "");
            }
        }
        private void btnTestDrawSampleAndSpit_Click(object sender, RoutedEventArgs e)
        {
            // All four selections and a numeric draw volume are required; otherwise nothing is
            // built or sent.
            if (cbx_SamplePointID.SelectedIndex == -1 || cbx_SampleTrayID.SelectedIndex == -1
                || cbx_OutputTrayID.SelectedIndex == -1 || cbx_OutputPointID.SelectedIndex == -1
                || !double.TryParse(tbxDrawVolume.Text, out _))
            {
                return;
            }
            // Execute mode is set before UpdateParam. The steps are: divider left, the GetTip
            // steps, Y to its zero position, move to the sample point, draw, move to the output
            // point, spit, drop the tip at tray centre entry 9, and the GotoZero steps.
            BZoneFunctionProcessor.isExcuteMode = true;
            BZoneFunctionProcessor.UpdateParam();
            int OutputTrayID = cbx_OutputTrayID.SelectedIndex;
            int OutputPointID = cbx_OutputPointID.SelectedIndex;
            int SampleTrayID = cbx_SampleTrayID.SelectedIndex;
            int SamplePointID = cbx_SamplePointID.SelectedIndex;
            Kit tmpOutputKit = KitManager.Kits[OutputTrayID];
            Kit tmpSampleKit = KitManager.Kits[SampleTrayID];
            List<FunctionBase> tmpFunctionBaseList = new List<FunctionBase>();
            tmpFunctionBaseList.Add(new FunctionSeperateMove(DividerDirection.Left));
            tmpFunctionBaseList.AddRange(BZoneFunctionProcessor.GetTip());
            tmpFunctionBaseList.Add(new FunctionMoveY(BZoneFunctionProcessor.YZeroPosition, BZoneFunctionProcessor.YSpeed, FunctionBase.MoveMode.Mechanical));

            tmpFunctionBaseList.AddRange(MoveToAssignPoint(SampleTrayID, SamplePointID));

            double VolumeToDraw = double.Parse(tbxDrawVolume.Text);
            // The draw end is the sample tube's bottom coordinate minus the height
            // CalculateHeightFromVolume gives for the requested volume in that tube. For example,
            // a bottom of 80 and a height of 12 give 68.
            double YDrawPosition = tmpSampleKit.GetCoord(SamplePointID, Tube.TubeCoord.BottomCoord) - BZoneFunctionProcessor.CalculateHeightFromVolume(VolumeToDraw, tmpSampleKit.Tubes[SamplePointID]);

            tmpFunctionBaseList.Add(new FunctionDrawLiquid(
                tmpSampleKit.GetCoord(SamplePointID, Tube.TubeCoord.TopCoord),
                YDrawPosition,
                0,
                VolumeToDraw,
                BZoneFunctionProcessor.DrawMethod.DetectHeight));

            tmpFunctionBaseList.AddRange(MoveToAssignPoint(OutputTrayID, OutputPointID));
            // Spits at the output tube's SampleCoord and returns to YSpitReturnPosition, with half
            // of that tube's SampleSize as the fourth argument and the single-spit method.
            tmpFunctionBaseList.Add(new FunctionSpitLiquid(tmpOutputKit.GetCoord(OutputPointID, Tube.TubeCoord.SampleCoord),
                BZoneFunctionProcessor.YSpitReturnPosition,
                0,
                tmpOutputKit.Tubes[OutputPointID].SampleSize/2,
                BZoneFunctionProcessor.SpitMethod.SingleSpit));
            // The tip is dropped at tray centre entry 9, the last centre Btn_TestSample_Click
            // visits.
            tmpFunctionBaseList.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], BZoneFunctionProcessor.XCSpeed));           
            tmpFunctionBaseList.AddRange(BZoneFunctionProcessor.GotoZero());

            // The command list is sent, recorded in TotalCommand and only then started.
            List<int[]> cacheCommand = FunctionProcessor.ConvertListFunciotnBaseToIntArray(tmpFunctionBaseList);
            BZoneProcessMonitor.SendCmdCodeToPLC(cacheCommand);
            BZoneProcessMonitor.TotalCommand = cacheCommand;
            BZoneProcessMonitor.CycleStart();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Refreshes a tab's data only when that tab is selected: the point list for the fluid
            // test tab, version data for the version tab, and the three mode check boxes from
            // SystemEnviroment for the authority tab.
            if(((TabControl)sender).SelectedItem== TabFluidTestPage)
            {
                UpdatePointID();
            }
            if (((TabControl)sender).SelectedItem == TabVersion)
            {
                UpdateVersion();
            }
            if(((TabControl)sender).SelectedItem== TabAuthorityPage)
            {
                cbxManual.IsChecked = SystemEnviroment.isManualEnable;
                cbxAutoMode.IsChecked = SystemEnviroment.isAutoModeEnable;
                cbxAgentKit.IsChecked = SystemEnviroment.isAgentKitEnable;
            }

        }

        private void UpdateVersion()
        {
            // The serial number is read as a string from ten D registers starting at 1480, the
            // span btnSetSerialNumber_Click writes. Any failure, such as a missing ProgramVersion
            // setting, is swallowed, and values set before the failure stay on screen.
            try
            {
                lblMacAddress.Content = SystemEnviroment.MacAddress;
                tbxSerialNumber.Text = ModbusManager.modbusChannels[0].ReadStringFromD(1480, 10);
                tbxProgVersion.Text = ConfigurationManager.AppSettings["ProgramVersion"].ToString();
            }
            catch
            {
            }
        }

        private void UpdateAutority()
        {
            // Binds the shared KitManager.KitAuthority list. btn_WriteKitAuthority_Click casts it
            // back to List<KitAuthority> when saving.
            dgv_KitList.ItemsSource = KitManager.KitAuthority;
            dgv_KitList.Dispatcher.BeginInvoke(
                   new Action(() => dgv_KitList.Items.Refresh()),
                   System.Windows.Threading.DispatcherPriority.Background);
        }

        private void btnUpdatePointID_Click(object sender, RoutedEventArgs e)
        {
            UpdatePointID();
        }

        private void UpdatePointID()
        {
            // Skips the rebuild when the list already has one entry per tray point. A current
            // point selection therefore survives switching back to the tab, which Items.Clear
            // would otherwise drop.
            int tmpTrayIndex = cbx_TraySelect.SelectedIndex;
            if (tmpTrayIndex == -1)
            {
                return;
            }
            if(KitManager.Kits[tmpTrayIndex].UseTray==null)
            {
                return;
            }
            if (cbx_TrayPointSelect.Items.Count == KitManager.Kits[tmpTrayIndex].UseTray.TrayPoints.Count)
            {
                return;
            }
            cbx_TrayPointSelect.Items.Clear();
            int nMaxPointCount = KitManager.Kits[tmpTrayIndex].UseTray.TrayPoints.Count;
            for (int i = 0; i < nMaxPointCount; i++)
            {
                cbx_TrayPointSelect.Items.Add((i + 1) + "");
            }
        }
        private void btnGotoPoint_Click(object sender, RoutedEventArgs e)
        {
            // Returns early when no tray or point is chosen or the kit has no tray. The sequence
            // moves the divider left, then Y to 0 and X/C to 0 in mechanical mode, then
            // MoveToAssignPoint moves Y to 0 again before its program-mode X/C move.
            BZoneFunctionProcessor.UpdateParam();
            int TrayIndex = cbx_TraySelect.SelectedIndex;
            int PointIndex = cbx_TrayPointSelect.SelectedIndex;
            if (TrayIndex == -1 ||
                KitManager.Kits[TrayIndex].UseTray == null ||
                PointIndex == -1)
            {
                return;
            }
            List<FunctionBase> tmpFunctionList = new List<FunctionBase>();
            tmpFunctionList.Add(new FunctionSeperateMove(DividerDirection.Left));//隔板收到左管

            tmpFunctionList.Add(new FunctionMoveY(0, BZoneFunctionProcessor.YSpeed, FunctionBase.MoveMode.Mechanical));
            tmpFunctionList.Add(new FunctionMoveXC(0, 0, BZoneFunctionProcessor.XCSpeed, FunctionBase.MoveMode.Mechanical));

            tmpFunctionList.AddRange(MoveToAssignPoint(TrayIndex, PointIndex));
            List<int[]> intArray = FunctionProcessor.ConvertListFunciotnBaseToIntArray(tmpFunctionList);
            BZoneProcessMonitor.SendCmdCodeToPLC(intArray);
            BZoneProcessMonitor.TotalCommand = intArray;
            BZoneProcessMonitor.CycleStart();
        }
        private void BtnTestDraw_Click(object sender, RoutedEventArgs e)
        {
            DrawTest();
        }

        private void BtnTestOnly_Click(object sender, RoutedEventArgs e)
        {
            // The solenoid arm bit is set before DrawTest checks the selection, so it stays set
            // even when DrawTest returns early.
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_SOLENOID_ARM, true);
            DrawTest();
        }

        private void DrawTest()
        {
            // Only a sample or premix tray with a point selected passes isTraySettingOK.
            if (!isTraySettingOK())
            {
                return;
            }
            int TrayIndex = cbx_TraySelect.SelectedIndex;
            int PointIndex = cbx_TrayPointSelect.SelectedIndex;
            Kit tmpKit = KitManager.Kits[TrayIndex];
            BZoneFunctionProcessor.UpdateParam();
            //设置加样功能步骤
            List<FunctionBase> tmpFunctionList = new List<FunctionBase>();
            tmpFunctionList.Add(new FunctionSeperateMove(DividerDirection.Left));//隔板收到左管
            tmpFunctionList.AddRange(MoveToAssignPoint(TrayIndex, PointIndex));

            // Y goes to the tube's top coordinate before the draw step.
            tmpFunctionList.Add(new FunctionMoveY(tmpKit.GetCoord(PointIndex, Tube.TubeCoord.TopCoord), BZoneFunctionProcessor.YSpeed, FunctionBase.MoveMode.Mechanical));

            Tube selectTube = tmpKit.Tubes[PointIndex];
            TubeType tubeType = TubeType.OnePointFive_ml;
            double YPosition = 0;
            double YHeight = 0;
            YPosition = tmpKit.GetCoord(PointIndex,Tube.TubeCoord.BottomCoord);
            // The current liquid height comes from the height box, which the polling thread fills
            // after a detection run. An empty or non-numeric height or draw volume shows
            // InputError, and nothing is sent.
            if (!double.TryParse(tbxTest1500ulHeight.Text, out YHeight) || !double.TryParse(tbxTestDraw.Text, out double VolumeToDraw))
            {
                System.Windows.MessageBox.Show("InputError");
                return;
            }
            //计算抽取的体积
            //计算当前液面高度所在体积
            //加上抽取的体积，重新计算高度
            int nCurrentVolume = BZoneFunctionProcessor.CalculateLiquidVolumeFromHeight(YHeight, selectTube);
            // The draw path is found through volume: the current volume is looked up from the
            // height, the requested volume is subtracted, and the height of the remainder gives
            // how far the surface drops. For example, height 10, current volume 500, a draw of 300
            // and a remaining height of 6 give a drop of 4.
            double tmpDrawEndPosition = YHeight - BZoneFunctionProcessor.CalculateHeightFromVolume(nCurrentVolume - VolumeToDraw, selectTube);//计算新的抽取位置偏转

            // The surface sits at the bottom coordinate minus the liquid height, and the draw ends
            // that drop further along Y: bottom 80 and height 10 give a start of 70 and an end of
            // 74.
            double tmpYPosition1 = YPosition- YHeight;
            double tmpYPosition2 = tmpYPosition1 + tmpDrawEndPosition;

            
            tmpFunctionList.Add(new FunctionDrawLiquid(tmpYPosition1, tmpYPosition2, VolumeToDraw, BZoneFunctionProcessor.DrawMethod.Default));
            List<int[]> cacheCommand = FunctionProcessor.ConvertListFunciotnBaseToIntArray(tmpFunctionList);
            BZoneProcessMonitor.SendCmdCodeToPLC(cacheCommand);
            BZoneProcessMonitor.TotalCommand = cacheCommand;
            BZoneProcessMonitor.CycleStart();
        }
        private void BtnTestSpit_Click(object sender, RoutedEventArgs e)
        {
            // Only an output tray with a point selected passes isOutputSettingOK.
            if(!isOutputSettingOK())
            {
                return;
            }
            BZoneFunctionProcessor.UpdateParam();
            int TrayIndex = cbx_TraySelect.SelectedIndex;
            int PointIndex = cbx_TrayPointSelect.SelectedIndex;
            Kit tmpKit = KitManager.Kits[TrayIndex];

            List<FunctionBase> tmpFunctionList = new List<FunctionBase>();
            tmpFunctionList.Add(new FunctionSeperateMove(DividerDirection.Left));//隔板收到左管
            tmpFunctionList.AddRange(MoveToAssignPoint(TrayIndex, PointIndex));

            // Y moves to the tube's WaterCoord, which is also where the spit starts. The spit
            // returns to YZeroPosition using half the tube's WaterSize and the multi-spit method,
            // and the volume must be a whole number.
            int VolumeToSpit = int.Parse(tbxTestSpitVolume.Text);
            double YPosition = tmpKit.GetCoord(PointIndex,Tube.TubeCoord.WaterCoord);
            tmpFunctionList.Add(new FunctionMoveY(YPosition, BZoneFunctionProcessor.YSpeed, FunctionBase.MoveMode.Mechanical));
            tmpFunctionList.Add(new FunctionSpitLiquid(YPosition, BZoneFunctionProcessor.YZeroPosition, VolumeToSpit, tmpKit.Tubes[PointIndex].WaterSize/2,BZoneFunctionProcessor.SpitMethod.MultiSpit));
            List<int[]> cacheCommand = FunctionProcessor.ConvertListFunciotnBaseToIntArray(tmpFunctionList);
            BZoneProcessMonitor.SendCmdCodeToPLC(cacheCommand);
            BZoneProcessMonitor.TotalCommand = cacheCommand;
            BZoneProcessMonitor.CycleStart();
        }
        private void BtnTestSingleSpit_Click(object sender, RoutedEventArgs e)
        {
            if (!isOutputSettingOK())
            {
                return;
            }
            BZoneFunctionProcessor.UpdateParam();
            int TrayIndex = cbx_TraySelect.SelectedIndex;
            int PointIndex = cbx_TrayPointSelect.SelectedIndex;
            Kit tmpKit = KitManager.Kits[TrayIndex];

            List<FunctionBase> tmpFunctionList = new List<FunctionBase>();
            tmpFunctionList.Add(new FunctionSeperateMove(DividerDirection.Left));//隔板收到左管
            tmpFunctionList.AddRange(MoveToAssignPoint(TrayIndex, PointIndex));

            // Same as BtnTestSpit_Click, but with the single-spit method and its own volume box.
            int VolumeToSpit = int.Parse(tbxTestSingleSpitVolume.Text);
            double YPosition = tmpKit.GetCoord(PointIndex,Tube.TubeCoord.WaterCoord);
            tmpFunctionList.Add(new FunctionMoveY(YPosition, BZoneFunctionProcessor.YSpeed, FunctionBase.MoveMode.Mechanical));
            tmpFunctionList.Add(new FunctionSpitLiquid(YPosition, BZoneFunctionProcessor.YZeroPosition, VolumeToSpit, tmpKit.Tubes[PointIndex].WaterSize/2,BZoneFunctionProcessor.SpitMethod.SingleSpit));
            List<int[]> cacheCommand = FunctionProcessor.ConvertListFunciotnBaseToIntArray(tmpFunctionList);
            BZoneProcessMonitor.SendCmdCodeToPLC(cacheCommand);
            BZoneProcessMonitor.TotalCommand = cacheCommand;
            BZoneProcessMonitor.CycleStart();
        }
        private void BtnTestSpitPulse_Click(object sender, RoutedEventArgs e)
        {
            if(!isOutputSettingOK())
            {
                return;
            }
            BZoneFunctionProcessor.UpdateParam();
            int TrayIndex = cbx_TraySelect.SelectedIndex;
            int PointIndex = cbx_TrayPointSelect.SelectedIndex;
            Kit tmpKit = KitManager.Kits[TrayIndex];

            List<FunctionBase> tmpFunctionList = new List<FunctionBase>();
            tmpFunctionList.Add(new FunctionSeperateMove(DividerDirection.Left));//隔板收到左管
            tmpFunctionList.AddRange(MoveToAssignPoint(TrayIndex, PointIndex));

            double YPosition = tmpKit.GetCoord(PointIndex,Tube.TubeCoord.BottomCoord);
            int VolumeToSpit = int.Parse(tbxTestSpitVolumePulse.Text);
            // Same positions as the other spit tests, but the spit step uses the constructor
            // taking true as its last argument instead of a SpitMethod.
            double XSpitPosition = tmpKit.GetCoord(PointIndex,Tube.TubeCoord.WaterCoord);
            tmpFunctionList.Add(new FunctionMoveY(XSpitPosition, BZoneFunctionProcessor.YSpeed, FunctionBase.MoveMode.Mechanical));
            tmpFunctionList.Add(new FunctionSpitLiquid(XSpitPosition, BZoneFunctionProcessor.YZeroPosition, VolumeToSpit, tmpKit.Tubes[PointIndex].WaterSize/2, true));
            List<int[]> cacheCommand = FunctionProcessor.ConvertListFunciotnBaseToIntArray(tmpFunctionList);
            BZoneProcessMonitor.SendCmdCodeToPLC(cacheCommand);
            BZoneProcessMonitor.TotalCommand = cacheCommand;
            BZoneProcessMonitor.CycleStart();
        }
        private List<FunctionBase> MoveToAssignPoint(int nIndex, int nPoint)
        {
            // The tray point's X and C offsets are added to the tray's centre, so point (5, 30) on
            // a tray centred at (100, 0) gives X 105 and C 30. Y goes to 0 in mechanical mode
            // before the program-mode X/C move. The point-based test sequences all reach their
            // point through this pair of steps.
            double XOffset = KitManager.Kits[nIndex].UseTray.TrayPoints[nPoint].XPosition + KitManager.Kits[nIndex].UseTray.CenterCoord[0];
            double CPosition = KitManager.Kits[nIndex].UseTray.TrayPoints[nPoint].CPosition + KitManager.Kits[nIndex].UseTray.CenterCoord[1];
            List<FunctionBase> tmpFunctionList = new List<FunctionBase>();
            tmpFunctionList.Add(new FunctionMoveY(0, BZoneFunctionProcessor.YSpeed, FunctionBase.MoveMode.Mechanical));
            tmpFunctionList.Add(new FunctionMoveXC(XOffset, CPosition, BZoneFunctionProcessor.XCSpeed, FunctionBase.MoveMode.Program));
            return tmpFunctionList;
        }
        private void BtnTest1500ulHeight_Click(object sender, RoutedEventArgs e)
        {
            if (!isTraySettingOK())
            {
                return;
            }
            int TrayIndex = cbx_TraySelect.SelectedIndex;
            int PointIndex = cbx_TrayPointSelect.SelectedIndex;

            // Clears the previous height, trigger value and indicator colours, so the values shown
            // afterwards come from this detection run.
            tbxTest1500ulHeight.Text = "";
            lblTriggerValue.Content = "";
            RecHighTrigger.Fill = Brushes.White;
            RecLowTrigger.Fill = Brushes.White;

            Kit tmpKit = KitManager.Kits[TrayIndex];

            BZoneFunctionProcessor.UpdateParam();
            List<FunctionBase> tmpFunctionList = new List<FunctionBase>();
            tmpFunctionList.Add(new FunctionSeperateMove(DividerDirection.Left));//隔板收到左管
            tmpFunctionList.AddRange(MoveToAssignPoint(TrayIndex, PointIndex));

            tmpFunctionList.Add(new FunctionMoveY(tmpKit.GetCoord(PointIndex,Tube.TubeCoord.TopCoord), BZoneFunctionProcessor.YSpeed, FunctionBase.MoveMode.Mechanical));

            double YPosition = tmpKit.GetCoord(PointIndex,Tube.TubeCoord.BottomCoord);
            // The detection step searches down to the tube's bottom coordinate at YDetectSpeed.
            // Afterwards Y returns to YZeroPosition and the GotoZero steps follow.
            tmpFunctionList.Add(new FunctionFliudDetect(0, BZoneFunctionProcessor.YDetectSpeed, YPosition));
            tmpFunctionList.Add(new FunctionMoveY(BZoneFunctionProcessor.YZeroPosition, BZoneFunctionProcessor.YSpeed, FunctionBase.MoveMode.Mechanical));
            tmpFunctionList.AddRange(BZoneFunctionProcessor.GotoZero());
            List<int[]> intArray = FunctionProcessor.ConvertListFunciotnBaseToIntArray(tmpFunctionList);
            BZoneProcessMonitor.SendCmdCodeToPLC(intArray);
            BZoneProcessMonitor.TotalCommand = intArray;
            BZoneProcessMonitor.CycleStart();
            // Set after CycleStart. TimerGetPositionData clears it when the monitor reports the
            // run finished.
            m_isDetecting = true;
        }
        private void BtnSetThreshold_Click(object sender, RoutedEventArgs e)
        {
            // Only sets the sensor set bit; the threshold values themselves are written by their
            // Enter handlers.
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_SENSOR_SET, true);
        }
        private bool isTraySettingOK()
        {
            // Needs both a tray and a point selected, and the kit usage must be PreMix, Sample24
            // or Sample48. A missing selection returns false silently, and any other usage shows a
            // message.
            int TrayIndex = cbx_TraySelect.SelectedIndex;
            int PointIndex = cbx_TrayPointSelect.SelectedIndex;
            if (TrayIndex == -1 || PointIndex == -1)
            {
                return false;
            }
            
            Kit tmpKit = KitManager.Kits[TrayIndex];
            if (tmpKit.KitUsage != KitUsage.PreMix &&
                tmpKit.KitUsage != KitUsage.Sample24 &&
                tmpKit.KitUsage != KitUsage.Sample48)
            {
                System.Windows.MessageBox.Show("Please Select Sample or PreMix tray.");
                return false;
            }
            return true;
        }
        private bool isOutputSettingOK()
        {
            // Same selection check, but only Output kits pass.
            int TrayIndex = cbx_TraySelect.SelectedIndex;
            int PointIndex = cbx_TrayPointSelect.SelectedIndex;
            if(TrayIndex==-1||PointIndex==-1)
            {
                return false;
            }
            Kit tmpKit = KitManager.Kits[TrayIndex];
            if(tmpKit.KitUsage !=KitUsage.Output)
            {
                System.Windows.MessageBox.Show("Please Select output tray.");
                return false;
            }
            return true;
        }
        private void tbxAveSet_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter writes the box as a whole number to the sensor averaging set register. The
            // initial 1 is never written, because a parse failure returns first.
            if (e.Key != Key.Return)
            {
                return;
            }
            int nSetValue = 1;
            try
            {
                nSetValue = int.Parse(tbxAveSet.Text);
            }
            catch
            {
                System.Windows.MessageBox.Show("InputError");
                return;
            }
            m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_AVE_SET_D, nSetValue);
        }
        private void tbxBeatSet_KeyDown(object sender, KeyEventArgs e)
        {
            // Same Enter-and-parse pattern as tbxAveSet_KeyDown, for the beat set register.
            if (e.Key != Key.Return)
            {
                return;
            }
            int nSetValue = 1;
            try
            {
                nSetValue = int.Parse(tbxBeatSet.Text);
            }
            catch
            {
                System.Windows.MessageBox.Show("InputError");
                return;
            }
            m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_BEAT_SET_D, nSetValue);

        }
        private void tbxHighThresholdSet_KeyDown(object sender, KeyEventArgs e)
        {
            // Same pattern, for the high threshold set register.
            if (e.Key != Key.Return)
            {
                return;
            }
            int nSetValue = 1;
            try
            {
                nSetValue = int.Parse(tbxHighThresholdSet.Text);
            }
            catch
            {
                System.Windows.MessageBox.Show("InputError");
                return;
            }
            m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_HIGH_THRESHOLD_SET_D, nSetValue);

        }
        private void tbxLowThresholdSet_KeyDown(object sender, KeyEventArgs e)
        {
            // Same pattern, for the low threshold set register.
            if (e.Key != Key.Return)
            {
                return;
            }
            int nSetValue = 1;
            try
            {
                nSetValue = int.Parse(tbxLowThresholdSet.Text);
            }
            catch
            {
                System.Windows.MessageBox.Show("InputError");
                return;
            }
            m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_SENSOR_LOW_THRESHOLD_SET_D, nSetValue);

        }

        private void tbxMix2xVolume_KeyDown(object sender, KeyEventArgs e)
        {
            // Mixing volumes are written with WriteDValue, matching the ReadDValue calls that load
            // them, rather than with WriteParam.
            if (e.Key!= Key.Return)
            {
                return;
            }
            int nSetValue = 0;
            try
            {
                nSetValue = int.Parse(tbxMix2xVolume.Text);
            }
            catch
            {
                System.Windows.MessageBox.Show("InputError");
                return;
            }
            m_BModbusChannel.WriteDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_Mix2xVolume_D, nSetValue);

        }
        private void tbxMix4xVolume_KeyDown(object sender, KeyEventArgs e)
        {
            // Same write as the 2x volume, to the 4x volume register.
            if (e.Key != Key.Return)
            {
                return;
            }
            int nSetValue = 0;
            try
            {
                nSetValue = int.Parse(tbxMix4xVolume.Text);
            }
            catch
            {
                System.Windows.MessageBox.Show("InputError");
                return;
            }
            m_BModbusChannel.WriteDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_Mix4xVolume_D, nSetValue);

        }
        private void tbxMix10xVolume_KeyDown(object sender, KeyEventArgs e)
        {
            // Same write, to the 10x volume register.
            if (e.Key != Key.Return)
            {
                return;
            }
            int nSetValue = 0;
            try
            {
                nSetValue = int.Parse(tbxMix10xVolume.Text);
            }
            catch
            {
                System.Windows.MessageBox.Show("InputError");
                return;
            }
            m_BModbusChannel.WriteDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_Mix10xVolume_D, nSetValue);
        }

        private void cbxStaticPresureMonitor_Checked(object sender, RoutedEventArgs e)
        {
            // Checking and unchecking drive the static pressure monitor bit directly.
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_STATIC_PRESSURE_MONITOR, true);
        }

        private void cbxStaticPresureMonitor_Unchecked(object sender, RoutedEventArgs e)
        {
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_STATIC_PRESSURE_MONITOR, false);
        }

        private void btnSingleStepNext_Click(object sender, RoutedEventArgs e)
        {
            // Sets the next-step bit used with single-step mode.
            ModbusManager.modbusChannels[0].WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.SingePipetNext, true);
        }

        private void btnSingleStep_Click(object sender, RoutedEventArgs e)
        {
            // Toggles single-step mode from the bit's current PLC value. The button turns green
            // when the mode has just been turned on and light grey when it has been turned off.
            if (!ModbusManager.modbusChannels[0].ReadMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.SingleStepMode, 1)[0])
            {
                ModbusManager.modbusChannels[0].WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.SingleStepMode, true);
                btnSingleStep.Background = Brushes.Green;
            }
            else
            {
                ModbusManager.modbusChannels[0].WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.SingleStepMode, false);
                btnSingleStep.Background = Brushes.LightGray;

            }
        }

        private void btn_PrepareDraw_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The target is the label filled by LoadLiquidSensorSettingFromPLC, so it holds
                // the PLC value from the last load. The target and the V jog speed are raw whole
                // numbers, written before the absolute-goto bit.
                int PositionValue = int.Parse(this.lblPrepare.Content.ToString());
                int VeloityValue = int.Parse(this.tbx_BZone_V_JOGSPEED.Text);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_V_GOTO_VALUE, PositionValue);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_V_GOTO_VELOCITY, VeloityValue);
                m_BModbusChannel.WriteMValue((int)M_Address.BZone_V_ABS_GOTO, true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Position input error");
            }
        }

        private void btn_SpitAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same V absolute goto, with the spit-all label as the target.
                int PositionValue = int.Parse(this.lblSpitAll.Content.ToString());
                int VeloityValue = int.Parse(this.tbx_BZone_V_JOGSPEED.Text);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_V_GOTO_VALUE, PositionValue);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_V_GOTO_VELOCITY, VeloityValue);
                m_BModbusChannel.WriteMValue((int)M_Address.BZone_V_ABS_GOTO, true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Position input error");
            }
        }

        private void btn_GotoAssign_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same V absolute goto, with a raw pulse count typed into tbxAssignVpulse.
                int PositionValue = int.Parse(this.tbxAssignVpulse.Text);
                int VeloityValue = int.Parse(this.tbx_BZone_V_JOGSPEED.Text);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_V_GOTO_VALUE, PositionValue);
                m_BModbusChannel.WriteParam((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_V_GOTO_VELOCITY, VeloityValue);
                m_BModbusChannel.WriteMValue((int)M_Address.BZone_V_ABS_GOTO, true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Position input error");
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Turns auto cycle mode off, undoing the write at the end of Page_Loaded.
            m_BModbusChannel.WriteMValue((int)FX35ModbusCommunicateChannel.PLC_M_Address.BZone_AUTO_CYCLE_MODE, false);
        }

        private void btnSetTempCoe_Click(object sender, RoutedEventArgs e)
        {
            // Writes both temperature coefficients without also writing the system parameters.
            WriteTempCoeToPLC();
        }

        private void btnSetProgramVersion_Click(object sender, RoutedEventArgs e)
        {
            // Writes the version into the application's own config file, adding the key if it is
            // absent and otherwise updating it. Save with Modified writes only changed settings.
            // UpdateVersion reads the key back through ConfigurationManager.AppSettings.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            KeyValueConfigurationCollection keys = config.AppSettings.Settings;
            if (keys["ProgramVersion"] == null)
                keys.Add("ProgramVersion", this.tbxProgVersion.Text);
            else
                keys["ProgramVersion"].Value = this.tbxProgVersion.Text;
            config.Save(ConfigurationSaveMode.Modified);
        }

        private void btnSetSerialNumber_Click(object sender, RoutedEventArgs e)
        {
            // Writes the serial text into ten D registers starting at 1480, the span UpdateVersion
            // reads it from.
            ModbusManager.modbusChannels[0].WriteStringToD(1480, 10, this.tbxSerialNumber.Text);
        }

        private void btnSetMacAddress_Click(object sender, RoutedEventArgs e)
        {
            // Writes SystemEnviroment.MacAddress as a string into ten D registers starting at
            // 1510.
            ModbusManager.modbusChannels[0].WriteStringToD(1510, 10, SystemEnviroment.MacAddress);

        }

        private void btnUVTimeReset_Click(object sender, RoutedEventArgs e)
        {
            // Each time reset zeroes both registers of its _1/_2 pair with WriteDValue.
            ModbusManager.modbusChannels[0].WriteDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_UVLight_TotalTime_1,0);
            ModbusManager.modbusChannels[0].WriteDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_UVLight_TotalTime_2,0);

        }
        private void btnTotalTimeReset_Click(object sender, RoutedEventArgs e)
        {
            ModbusManager.modbusChannels[0].WriteDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.Total_Opration_Time_1, 0);
            ModbusManager.modbusChannels[0].WriteDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.Total_Opration_Time_2, 0);
        }
        private void btnBVTimeReset_Click(object sender, RoutedEventArgs e)
        {
            ModbusManager.modbusChannels[0].WriteDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_HumuleTowerSolenoid_TotalTime_1, 0);
            ModbusManager.modbusChannels[0].WriteDValue((int)FX35ModbusCommunicateChannel.AxisD_Address.BZone_HumuleTowerSolenoid_TotalTime_2, 0);

        }

        private void cbx_TrayPointSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The point index is also the tube index in the kit, so the selected point's tube
            // becomes m_SelectTube for the tube calibration save, and its name is shown.
            int nTray = cbx_TraySelect.SelectedIndex;
            int nPoint = cbx_TrayPointSelect.SelectedIndex;
            if (nTray == -1 || nPoint == -1)
            {
                return;
            }
            m_SelectTube = KitManager.Kits[nTray].Tubes[nPoint];
            lblTubeName.Content = m_SelectTube.Name;
        }

        private void Kit_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void Kit_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void btn_WriteKitAuthority_Click(object sender, RoutedEventArgs e)
        {
            #region Save Kit Authority to file
            // Builds three KitMode lines, then one Brand=flag line per kit authority, joined with
            // "\n" and with no newline after the last entry. It encrypts the text with
            // aesEncryptBase64 and replaces Authority\KitAuthority.prm. IsChecked is a nullable
            // bool, so a checked box gives "KitMode:Manual=True", an unchecked one "False" and an
            // indeterminate one an empty value.
            StreamWriter sw = new StreamWriter("Authority\\KitAuthority.prm");
            string strUploadData = "";
            strUploadData += "KitMode:Manual=" + cbxManual.IsChecked.ToString() + "\n";
            strUploadData += "KitMode:AgentKit=" + cbxAgentKit.IsChecked.ToString() + "\n";
            strUploadData += "KitMode:Automatic=" + cbxAutoMode.IsChecked.ToString() + "\n";
            List<KitAuthority> tmpKitAuthority=(List<KitAuthority>)dgv_KitList.ItemsSource;
            for (int i = 0; i < tmpKitAuthority.Count; i++)
            {
                string strUploadManual = tmpKitAuthority[i].KitBrand + "=" + tmpKitAuthority[i].IsAuthorityEnable;
                strUploadData += strUploadManual;
                if (i != tmpKitAuthority.Count - 1)
                {
                    strUploadData += "\n";
                }
            }
            string strEncrypt = StringEncrypt.aesEncryptBase64(strUploadData);
            sw.Write(strEncrypt);
            sw.Close();
            #endregion
        }

        private void dgv_KitList_Loaded(object sender, RoutedEventArgs e)
        {
            // Binds the kit authority list once the grid has loaded.
            UpdateAutority();

        }

        private void btnUVTotalTimeReset_Click(object sender, RoutedEventArgs e)
        {
            // Shares the UV time reset, so both buttons zero the same register pair.
            btnUVTimeReset_Click(sender, e);
        }
    }
    #endregion
}
