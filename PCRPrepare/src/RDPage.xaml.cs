/*
 * Provides a WPF page for reading, editing and commanding PLC settings over a Modbus channel. The
 * constructor builds grids of position and optics text boxes in code. Those boxes are filled from
 * PLC registers through m_AModbusChannel, and edited values, motion commands and toggles are
 * written back as register and M-bit writes. Page_Loaded reads every settings block and starts a
 * background thread that keeps polling axis positions and temperature, pushing them onto the UI
 * thread through Dispatcher.Invoke. Position boxes are matched to PLC registers and to text files
 * only by their order, which InitPosition fixes from enum names, so GetChildObjects must return
 * them in creation order. Optical tests hand one measure function to ProcessMonitor and show
 * Measuring until its Finished event arrives.
 */
using MODBUSTest;
using PLCCommunicateTool;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using static MODBUSTest.DeviceChannel;
using Microsoft.Win32;
using System.IO;
using System.Threading;

namespace PCRPrepare
{
    /// <summary>
    /// RDPage.xaml 的互動邏輯
    /// </summary>
    public partial class RDPage : Page
    {
        /// <summary>
        /// Full path of the recipe or parameter file opened by btnSelectRecipe_Click; it stays null
        /// until one is chosen, and until then btnSaveRecipe_Click does nothing.
        /// </summary>
        private string m_szEditFileName;
        /// <summary>
        /// Setting this rebuilds the tab strip first and then stores the flag, so the getter
        /// reports the new mode only after SwitchMode has run.
        /// </summary>
        public bool isAdvanced
        {
            set
            {
                SwitchMode(value);
                m_isAdvanced = value;
            }
            get
            {
                return m_isAdvanced;
            }
        }

        /// <summary>
        /// Empties the tab control and re-adds the same TabItem instances from the XAML in a fixed
        /// order: nine tabs in advanced mode, six otherwise, leaving out the IO, system and recipe
        /// tabs. Because the items are re-added rather than recreated, values typed into their
        /// boxes survive a mode switch.
        /// </summary>
        private void SwitchMode(bool isAdvanced)
        {
            tabAZoneRD.Items.Clear();
            if (isAdvanced)
            {
                tabAZoneRD.Items.Add(TabAzoneXSetting);
                tabAZoneRD.Items.Add(TabAzoneYSetting);
                tabAZoneRD.Items.Add(TabAzoneVSetting);
                tabAZoneRD.Items.Add(TabAzoneCSetting);
                tabAZoneRD.Items.Add(TabAzoneIO);
                tabAZoneRD.Items.Add(TabOptics);
                tabAZoneRD.Items.Add(TabOpticsRawData);
                tabAZoneRD.Items.Add(TabSystem);
                tabAZoneRD.Items.Add(TabRecipe);
            }
            else
            {
                tabAZoneRD.Items.Add(TabAzoneXSetting);
                tabAZoneRD.Items.Add(TabAzoneYSetting);
                tabAZoneRD.Items.Add(TabAzoneVSetting);
                tabAZoneRD.Items.Add(TabAzoneCSetting);
                tabAZoneRD.Items.Add(TabOptics);
                tabAZoneRD.Items.Add(TabOpticsRawData);
            }
        }
        #region 變數
        /// <summary>
        /// Checked at the top of each polling pass in TimerGetPositionData; when it is true the
        /// polling thread returns.
        /// </summary>
        bool m_isReadingPosition = false;
        /// <summary>
        /// Background polling thread. Page_Loaded starts one only if none exists or the previous
        /// one has ended, and StopGetPosition ends it.
        /// </summary>
        Thread m_KeepGetPostition;
        bool m_isAdvanced = false;
        /// <summary>
        /// The first entry of ModbusManager.modbusChannels, taken once in the constructor. All PLC
        /// access on the page goes through it except the read-and-write toggles in the three
        /// draw-lock click handlers and the door-pass click handler.
        /// </summary>
        private FX35ModbusCommunicateChannel m_AModbusChannel;
        /// <summary>
        /// Optics boxes created by InitOptics, four per slot in 230, 260, 280, 320 order, so slot s
        /// and wavelength k sit at index s * 4 + k, giving 192 boxes for 48 slots. The reference
        /// and sample lists use the same layout, and UpdataOpticRawDataToTextBox and the export
        /// depend on it.
        /// </summary>
        private List<TextBox> m_tbxDarkData = new List<TextBox>();
        private List<TextBox> m_tbxRefData = new List<TextBox>();
        private List<TextBox> m_tbxSampleData = new List<TextBox>();
        /// <summary>
        /// Set by SwithToMeasureMode(true) when a test starts; ProcessMonitor_Finished only resets
        /// the status label while it is true.
        /// </summary>
        private bool m_isMeasuring = false;
        #endregion
        #region 初始化
        /// <summary>
        /// Builds the dynamic controls before anything reads them: one numbered row per enum name
        /// on each axis canvas, plus the 48-slot optics grid. It then subscribes to
        /// ProcessMonitor.Finished, takes the first Modbus channel and shows the configured
        /// software name as the title.
        /// </summary>
        public RDPage()
        {
            InitializeComponent();

            #region Position初始化
            // The enum name order sets both the on-screen order and the register order used by the
            // Load and Write methods. Reordering an enum therefore moves values to different PLC
            // registers.
            string[] ReadXArray = Enum.GetNames(typeof(FunctionBase.XPosition));
            string[] ReadYArray = Enum.GetNames(typeof(FunctionBase.YPosition));
            string[] ReadVArray = Enum.GetNames(typeof(FunctionBase.VPosition));
            string[] ReadCArray = Enum.GetNames(typeof(FunctionBase.CPosition));
            //X
            InitPosition(ReadXArray, CanvasXPosition);

            //Y
            InitPosition(ReadYArray, CanvasYPosition);

            //V
            InitPosition(ReadVArray, CanvasVPosition);

            //C
            InitPosition(ReadCArray, CanvasCPosition);

            //Optics
            InitOptics(CanvasOptics);
            #endregion

            // The handler checks which thread raised the event and marshals itself through the
            // Dispatcher when needed.
            ProcessMonitor.Finished += ProcessMonitor_Finished;


            // Taken once here. If modbusChannels is empty, this indexer throws and the page cannot
            // be constructed.
            m_AModbusChannel = ModbusManager.modbusChannels[0];

            // A missing SoftwareName key makes AppSettings return null, so ToString throws and the
            // empty catch leaves the title text from the XAML.
            try
            {
                tbx_UITitle.Text=System.Configuration.ConfigurationManager.AppSettings["SoftwareName"].ToString();
            }
            catch { }
        }

        /// <summary>
        /// Must touch UI state. When called from another thread, it re-invokes itself synchronously
        /// through the Dispatcher with the same argument, then does nothing further on the calling
        /// thread.
        /// </summary>
        private void ProcessMonitor_Finished(TimeSpan RealSpendTime)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new FinishedInvoker(ProcessMonitor_Finished), RealSpendTime);
            }
            else
            {
                // ProcessMonitor.isRunFinished is cleared only while this page is loaded. The
                // status label returns to Finished only for a test this page started.
                if (this.IsLoaded)
                {
                    ProcessMonitor.isRunFinished = false;
                }
                if (m_isMeasuring)
                {
                    SwithToMeasureMode(false);
                }
            }
        }

        /// <summary>
        /// Matches the signature of ProcessMonitor_Finished so that method can pass itself to
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void FinishedInvoker(TimeSpan timeSpan);

        /// <summary>
        /// Adds one row per name: a number label, a name label and an empty TextBox whose Name is
        /// the enum name. Rows fill a column of 14 before moving 330 units right. For i = 15,
        /// nUpDown = 1 and nLeftRight = 1, so the TextBox sits at left 50 + 330 = 380 and top 1 *
        /// (45 + 15) + 10 = 70.
        /// </summary>
        private void InitPosition(string[] szPosition, Canvas canvas)
        {
            int PositionCount = szPosition.Length;

            for (int i = 0; i < PositionCount; i++)
            {
                int nUpDown = i / 14;
                int nLeftRight = i % 14;

                #region 實際數值
                TextBox tbxXPosition = new TextBox();
                tbxXPosition.Width = 100;
                tbxXPosition.Height = 45;
                tbxXPosition.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFC9D5E8");
                Canvas.SetTop(tbxXPosition, (nLeftRight * (tbxXPosition.Height + 15) + 10));
                Canvas.SetLeft(tbxXPosition, 50 + nUpDown * 330);
                // This Name is what btn_AZoneLoadXDefault_Click and btn_YZoneLoadXDefault_Click
                // match against the keys of their settings files.
                tbxXPosition.Name = szPosition[i];
                #endregion


                #region XGlass
                Label lblXPosition = new Label();
                lblXPosition.Width = 250;
                lblXPosition.Height = 45;
                Canvas.SetTop(lblXPosition, (nLeftRight * (lblXPosition.Height + 15) + 10));
                Canvas.SetLeft(lblXPosition, 150 + nUpDown * 330);
                lblXPosition.BorderBrush = Brushes.Red;
                lblXPosition.HorizontalContentAlignment = HorizontalAlignment.Left;
                lblXPosition.VerticalContentAlignment = VerticalAlignment.Center;
                lblXPosition.FontSize = 16;
                lblXPosition.Style = (Style)Resources["WithUnderLine"];
                lblXPosition.Content = szPosition[i];
                #endregion

                #region 編號
                Label lblXNo = new Label();
                lblXNo.Width = 250;
                lblXNo.Height = 45;
                Canvas.SetTop(lblXNo, (nLeftRight * (lblXNo.Height + 15) + 10));
                Canvas.SetLeft(lblXNo, 10 + nUpDown * 330);
                lblXNo.BorderBrush = Brushes.Red;
                lblXNo.HorizontalContentAlignment = HorizontalAlignment.Left;
                lblXNo.VerticalContentAlignment = VerticalAlignment.Center;
                lblXNo.FontSize = 16;
                // Shows the one-based row number, while the load and write code index the boxes
                // from zero.
                lblXNo.Content = i + 1;
                // Each row adds its TextBox after its labels, so GetChildObjects<TextBox> returns
                // the boxes in the same order as szPosition.
                canvas.Children.Add(lblXNo);
                #endregion
                canvas.Children.Add(lblXPosition);
                canvas.Children.Add(tbxXPosition);

            }
        }

        /// <summary>
        /// Builds the optics grid for 48 slots, each with three rows (D, R, S) of four TextBoxes
        /// for 230, 260, 280 and 320. Slots fill a column of six and then move 460 units right,
        /// giving eight columns. For i = 7, nUpDown = 1 and nLeftRight = 1, so the dark row is at
        /// top 1 * (30 + 92) + 50 = 172, the reference row at 202 and the sample row at 232. The
        /// first box starts at left 50 + 460 = 510.
        /// </summary>
        private void InitOptics(Canvas canvas)
        {
            for (int i = 0; i < 48; i++)
            {

                int nUpDown = i / 6;
                int nLeftRight = i % 6;

                #region DarkData
                TextBox tbx_230_Dark = new TextBox();
                tbx_230_Dark.Width = 100;
                tbx_230_Dark.Height = 30;
                // Slots are 122 units apart vertically (30 box height plus 92). The dark,
                // reference and sample rows are offset by 50, 80 and 110 within a slot.
                Canvas.SetTop(tbx_230_Dark, (nLeftRight * (tbx_230_Dark.Height + 92) + 50));
                Canvas.SetLeft(tbx_230_Dark, 50 + nUpDown * 460);
                tbx_230_Dark.FontSize = 20;
                tbx_230_Dark.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbx_230_Dark.VerticalContentAlignment = VerticalAlignment.Center;
                tbx_230_Dark.Name = "tbx_230_Dark" + i.ToString();

                TextBox tbx_260_Dark = new TextBox();
                tbx_260_Dark.Width = 100;
                tbx_260_Dark.Height = 30;
                Canvas.SetTop(tbx_260_Dark, (nLeftRight * (tbx_260_Dark.Height + 92) + 50));
                Canvas.SetLeft(tbx_260_Dark, 155 + nUpDown * 460);
                tbx_260_Dark.FontSize = 20;
                tbx_260_Dark.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbx_260_Dark.VerticalContentAlignment = VerticalAlignment.Center;
                tbx_260_Dark.Name = "tbx_260_Dark" + i.ToString();

                TextBox tbx_280_Dark = new TextBox();
                tbx_280_Dark.Width = 100;
                tbx_280_Dark.Height = 30;
                Canvas.SetTop(tbx_280_Dark, (nLeftRight * (tbx_280_Dark.Height + 92) + 50));
                Canvas.SetLeft(tbx_280_Dark, 260 + nUpDown * 460);
                tbx_280_Dark.FontSize = 20;
                tbx_280_Dark.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbx_280_Dark.VerticalContentAlignment = VerticalAlignment.Center;
                tbx_280_Dark.Name = "tbx_280_Dark" + i.ToString();

                TextBox tbx_320_Dark = new TextBox();
                tbx_320_Dark.Width = 100;
                tbx_320_Dark.Height = 30;
                Canvas.SetTop(tbx_320_Dark, (nLeftRight * (tbx_320_Dark.Height + 92) + 50));
                Canvas.SetLeft(tbx_320_Dark, 365 + nUpDown * 460);
                tbx_320_Dark.FontSize = 20;
                tbx_320_Dark.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbx_320_Dark.VerticalContentAlignment = VerticalAlignment.Center;
                tbx_320_Dark.Name = "tbx_320_Dark" + i.ToString();


                // Added in wavelength order, so index i * 4 + k in m_tbxDarkData is slot i,
                // wavelength k.
                m_tbxDarkData.Add(tbx_230_Dark);
                m_tbxDarkData.Add(tbx_260_Dark);
                m_tbxDarkData.Add(tbx_280_Dark);
                m_tbxDarkData.Add(tbx_320_Dark);
                #endregion

                #region RefData

                TextBox tbx_230_Ref = new TextBox();
                tbx_230_Ref.Width = 100;
                tbx_230_Ref.Height = 30;
                Canvas.SetTop(tbx_230_Ref, (nLeftRight * (tbx_230_Ref.Height + 92) + 80));
                Canvas.SetLeft(tbx_230_Ref, 50 + nUpDown * 460);
                tbx_230_Ref.FontSize = 20;
                tbx_230_Ref.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbx_230_Ref.VerticalContentAlignment = VerticalAlignment.Center;
                tbx_230_Ref.Name = "tbx_230_Ref" + i.ToString();

                TextBox tbx_260_Ref = new TextBox();
                tbx_260_Ref.Width = 100;
                tbx_260_Ref.Height = 30;
                Canvas.SetTop(tbx_260_Ref, (nLeftRight * (tbx_260_Ref.Height + 92) + 80));
                Canvas.SetLeft(tbx_260_Ref, 155 + nUpDown * 460);
                tbx_260_Ref.FontSize = 20;
                tbx_260_Ref.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbx_260_Ref.VerticalContentAlignment = VerticalAlignment.Center;
                tbx_260_Ref.Name = "tbx_260_Ref" + i.ToString();

                TextBox tbx_280_Ref = new TextBox();
                tbx_280_Ref.Width = 100;
                tbx_280_Ref.Height = 30;
                Canvas.SetTop(tbx_280_Ref, (nLeftRight * (tbx_280_Ref.Height + 92) + 80));
                Canvas.SetLeft(tbx_280_Ref, 260 + nUpDown * 460);
                tbx_280_Ref.FontSize = 20;
                tbx_280_Ref.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbx_280_Ref.VerticalContentAlignment = VerticalAlignment.Center;
                tbx_280_Ref.Name = "tbx_280_Ref" + i.ToString();

                TextBox tbx_320_Ref = new TextBox();
                tbx_320_Ref.Width = 100;
                tbx_320_Ref.Height = 30;
                Canvas.SetTop(tbx_320_Ref, (nLeftRight * (tbx_320_Ref.Height + 92) + 80));
                Canvas.SetLeft(tbx_320_Ref, 365 + nUpDown * 460);
                tbx_320_Ref.FontSize = 20;
                tbx_320_Ref.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbx_320_Ref.VerticalContentAlignment = VerticalAlignment.Center;
                tbx_320_Ref.Name = "tbx_320_Ref" + i.ToString();


                m_tbxRefData.Add(tbx_230_Ref);
                m_tbxRefData.Add(tbx_260_Ref);
                m_tbxRefData.Add(tbx_280_Ref);
                m_tbxRefData.Add(tbx_320_Ref);
                #endregion

                #region SampleData

                TextBox tbx_230_Sample = new TextBox();
                tbx_230_Sample.Width = 100;
                tbx_230_Sample.Height = 30;
                Canvas.SetTop(tbx_230_Sample, (nLeftRight * (tbx_230_Sample.Height + 92) + 110));
                Canvas.SetLeft(tbx_230_Sample, 50 + nUpDown * 460);
                tbx_230_Sample.FontSize = 20;
                tbx_230_Sample.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbx_230_Sample.VerticalContentAlignment = VerticalAlignment.Center;
                tbx_230_Sample.Name = "tbx_230_Sample" + i.ToString();

                TextBox tbx_260_Sample = new TextBox();
                tbx_260_Sample.Width = 100;
                tbx_260_Sample.Height = 30;
                Canvas.SetTop(tbx_260_Sample, (nLeftRight * (tbx_260_Sample.Height + 92) + 110));
                Canvas.SetLeft(tbx_260_Sample, 155 + nUpDown * 460);
                tbx_260_Sample.FontSize = 20;
                tbx_260_Sample.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbx_260_Sample.VerticalContentAlignment = VerticalAlignment.Center;
                tbx_260_Sample.Name = "tbx_260_Sample" + i.ToString();

                TextBox tbx_280_Sample = new TextBox();
                tbx_280_Sample.Width = 100;
                tbx_280_Sample.Height = 30;
                Canvas.SetTop(tbx_280_Sample, (nLeftRight * (tbx_280_Sample.Height + 92) + 110));
                Canvas.SetLeft(tbx_280_Sample, 260 + nUpDown * 460);
                tbx_280_Sample.FontSize = 20;
                tbx_280_Sample.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbx_280_Sample.VerticalContentAlignment = VerticalAlignment.Center;
                tbx_280_Sample.Name = "tbx_280_Sample" + i.ToString();

                TextBox tbx_320_Sample = new TextBox();
                tbx_320_Sample.Width = 100;
                tbx_320_Sample.Height = 30;
                Canvas.SetTop(tbx_320_Sample, (nLeftRight * (tbx_320_Sample.Height + 92) + 110));
                Canvas.SetLeft(tbx_320_Sample, 365 + nUpDown * 460);
                tbx_320_Sample.FontSize = 20;
                tbx_320_Sample.HorizontalContentAlignment = HorizontalAlignment.Center;
                tbx_320_Sample.VerticalContentAlignment = VerticalAlignment.Center;
                tbx_320_Sample.Name = "tbx_320_Sample" + i.ToString();


                m_tbxSampleData.Add(tbx_230_Sample);
                m_tbxSampleData.Add(tbx_260_Sample);
                m_tbxSampleData.Add(tbx_280_Sample);
                m_tbxSampleData.Add(tbx_320_Sample);
                #endregion


                #region 標籤
                // Row labels carry the one-based slot number plus D, R or S; they are not kept in
                // any list.
                Label lblDark = new Label();
                lblDark.Width = 250;
                lblDark.Height = 30;
                Canvas.SetTop(lblDark, (nLeftRight * (lblDark.Height + 92) + 50));
                Canvas.SetLeft(lblDark, 10 + nUpDown * 460);
                lblDark.BorderBrush = Brushes.Red;
                lblDark.HorizontalContentAlignment = HorizontalAlignment.Left;
                lblDark.VerticalContentAlignment = VerticalAlignment.Center;
                lblDark.FontSize = 16;
                lblDark.Content = (i + 1).ToString() + "D";

                Label lblRef = new Label();
                lblRef.Width = 250;
                lblRef.Height = 30;
                Canvas.SetTop(lblRef, (nLeftRight * (lblRef.Height + 92) + 80));
                Canvas.SetLeft(lblRef, 10 + nUpDown * 460);
                lblRef.BorderBrush = Brushes.Red;
                lblRef.HorizontalContentAlignment = HorizontalAlignment.Left;
                lblRef.VerticalContentAlignment = VerticalAlignment.Center;
                lblRef.FontSize = 16;
                lblRef.Content = (i + 1).ToString() + "R";


                Label lblSample = new Label();
                lblSample.Width = 250;
                lblSample.Height = 30;
                Canvas.SetTop(lblSample, (nLeftRight * (lblSample.Height + 92) + 110));
                Canvas.SetLeft(lblSample, 10 + nUpDown * 460);
                lblSample.BorderBrush = Brushes.Red;
                lblSample.HorizontalContentAlignment = HorizontalAlignment.Left;
                lblSample.VerticalContentAlignment = VerticalAlignment.Center;
                lblSample.FontSize = 16;
                lblSample.Content = (i + 1).ToString() + "S";
                #endregion

                canvas.Children.Add(lblDark);
                canvas.Children.Add(lblRef);
                canvas.Children.Add(lblSample);
                canvas.Children.Add(tbx_230_Dark);
                canvas.Children.Add(tbx_260_Dark);
                canvas.Children.Add(tbx_280_Dark);
                canvas.Children.Add(tbx_320_Dark);
                canvas.Children.Add(tbx_230_Ref);
                canvas.Children.Add(tbx_260_Ref);
                canvas.Children.Add(tbx_280_Ref);
                canvas.Children.Add(tbx_320_Ref);
                canvas.Children.Add(tbx_230_Sample);
                canvas.Children.Add(tbx_260_Sample);
                canvas.Children.Add(tbx_280_Sample);
                canvas.Children.Add(tbx_320_Sample);
            }
        }
        #endregion
        #region 讀取PLC參數

        /// <summary>
        /// Coefficients are bound first, even when the PLC is offline. Everything else needs a
        /// connection and is read synchronously on the UI thread, which stays blocked until every
        /// block has been read.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            LoadOpticsSettingFromTxt();
            if (!m_AModbusChannel.IsConnected)
            { return; }
            else
            {
                #region 讀取A-Zone軸
                LoadXPositionFromPLC();

                LoadYPositionFromPLC();

                LoadVPositionFromPLC();

                LoadCPositionFromPLC();

                LoadSpeedSettingFromPLC();
                #endregion
                #region 讀取光學參數
                LoadOpticsSettingFormPLC();
                #endregion
                #region 讀取IO參數
                LoadIOSettingFormPLC();
                #endregion

                #region 讀取溫控參數
                LoadTempSettingFromPLC();
                #endregion
                // Loaded can fire more than once, so a running thread is reused rather than
                // started again. IsBackground lets the process exit without stopping the thread
                // first.
                if (m_KeepGetPostition == null || !m_KeepGetPostition.IsAlive)
                {
                    m_KeepGetPostition = new Thread(TimerGetPositionData);
                    m_KeepGetPostition.IsBackground = true;
                    m_KeepGetPostition.Start();
                }

            }


        }

        /// <summary>
        /// Stops the polling thread with Thread.Abort and does nothing if the thread was never
        /// started.
        /// </summary>
        public void StopGetPosition()
        {
            if (m_KeepGetPostition != null)
            {
                m_KeepGetPostition.Abort();
            }
        }
        /// <summary>
        /// Polls with no delay between passes. Each pass reads command and feedback values for the
        /// four axes, whose addresses are 100 apart per axis, then pushes them and the current
        /// temperature to the UI. Each Update call blocks on Dispatcher.Invoke, so a pass ends only
        /// after the UI has shown its values. Any exception in a pass, including a Modbus failure,
        /// is swallowed and the next pass starts at once.
        /// </summary>
        private void TimerGetPositionData()
        {
            while (true)
            {
                if (m_isReadingPosition)
                {
                    return;
                }
                try
                {
                    int XCmdPosition = m_AModbusChannel.ReadParam(2036);
                    int YCmdPosition = m_AModbusChannel.ReadParam(2136);
                    int VCmdPosition = m_AModbusChannel.ReadParam(2236);
                    int CCmdPosition = m_AModbusChannel.ReadParam(2336);
                    int X_PG_Position = m_AModbusChannel.ReadParam(2032);
                    int Y_PG_Position = m_AModbusChannel.ReadParam(2132);
                    int V_PG_Position = m_AModbusChannel.ReadParam(2232);
                    int C_PG_Position = m_AModbusChannel.ReadParam(2332);

                    UpdatePostionToX(XCmdPosition, X_PG_Position);
                    UpdatePostionToY(YCmdPosition, Y_PG_Position);
                    UpdatePostionToV(VCmdPosition, V_PG_Position);
                    UpdatePostionToC(CCmdPosition, C_PG_Position);

                    // The temperature comes from ProcessMonitor.CurrentTemp, not from a PLC read
                    // in this loop.
                    UpdateTemp(ProcessMonitor.CurrentTemp);
                }
                catch { }
                m_isReadingPosition = false;
            }
        }
        /// <summary>
        /// Both labels change together on the UI thread. Called from the polling thread, the method
        /// re-invokes itself synchronously through PositionUpdateInvoker; the Y, V and C versions
        /// follow the same pattern.
        /// </summary>
        private void UpdatePostionToX(int XCmdPosition, int XFeedBackPosition)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new PositionUpdateInvoker(UpdatePostionToX), XCmdPosition, XFeedBackPosition);
            }
            else
            {
                lblXCommandRead.Content = XCmdPosition;
                lblXFeedbackRead.Content = XFeedBackPosition;

            }

        }
        /// <summary>
        /// Shared signature for all four axis update methods: command value first, feedback value
        /// second.
        /// </summary>
        private delegate void PositionUpdateInvoker(int XCmdPosition, int XFeedBackPosition);
        private void UpdatePostionToY(int YCmdPosition, int YFeedBackPosition)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new PositionUpdateInvoker(UpdatePostionToY), YCmdPosition, YFeedBackPosition);
            }
            else
            {
                lblYCommandRead.Content = YCmdPosition;
                lblYFeedbackRead.Content = YFeedBackPosition;

            }

        }

        private void UpdatePostionToV(int VCmdPosition, int VFeedBackPosition)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new PositionUpdateInvoker(UpdatePostionToV), VCmdPosition, VFeedBackPosition);
            }
            else
            {
                lblVCommandRead.Content = VCmdPosition;
                lblVFeedbackRead.Content = VFeedBackPosition;

            }

        }
        private void UpdatePostionToC(int CCmdPosition, int CFeedBackPosition)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new PositionUpdateInvoker(UpdatePostionToC), CCmdPosition, CFeedBackPosition);
            }
            else
            {
                lblCCommandRead.Content = CCmdPosition;
                lblCFeedbackRead.Content = CFeedBackPosition;
                // The slot is looked up from the command value, not the feedback value.
                int id = GetCurrentSlotID(CCmdPosition);
                if (id != -1)
                {
                    tbxCurrentSlot.Text = id.ToString();
                }
                else
                {
                    tbxCurrentSlot.Text = "-";
                }
            }

        }

        /// <summary>
        /// Shows the raw double with default formatting, after marshalling to the UI thread like
        /// the position updates.
        /// </summary>
        private void UpdateTemp(double CurrentTemp)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new TempUpdateInvoker(UpdateTemp), CurrentTemp);
            }
            else
                lblCurrentTemp.Content = CurrentTemp;

        }
        private delegate void TempUpdateInvoker(double CurrentTemp);

        /// <summary>
        /// Returns the zero-based index of the first C-position box whose value lies within 19 of
        /// nPulse, or -1 if none does. With boxes holding 0, 1000 and 2000, nPulse = 1015 gives
        /// |1015 - 1000| = 15 &lt; 20 and returns 1, while nPulse = 1500 returns -1. A blank or
        /// non-numeric box counts as 0, and when ranges overlap the lower index wins.
        /// </summary>
        private int GetCurrentSlotID(int nPulse)
        {
            // Walks the visual tree on every call, which happens once per polling pass.
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasCPosition);
            int minText = 0;
            for (int i = 0; i < lcol.Count; i++)
            {
                int SlotPosition = 0;
                int.TryParse(lcol[i].Text, out SlotPosition);
                if (Math.Abs(nPulse - SlotPosition) < 20)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reads one value per X box in a single block starting at 3200 and fills the boxes in
        /// creation order. The loop follows the returned length, so a shorter reply leaves the
        /// remaining boxes unchanged. Y, V and C use the same scheme at 3400, 3600 and 3800.
        /// </summary>
        private void LoadXPositionFromPLC()
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasXPosition);
            int[] Value = m_AModbusChannel.ReadParamList(3200, lcol.Count);

            for (int i = 0; i < Value.Length; i++)
            {
                lcol[i].Text = Value[i].ToString();
            }
        }

        /// <summary>
        /// Home and jog speeds come from single reads; the recipe speeds come from one block at
        /// 2012, sized by the number of AzoneRecipeParamXSpeed_D_Address names. That enum needs at
        /// least eight names or the read of element 7 fails. Element 6 is not put into any box
        /// here.
        /// </summary>
        private void LoadXSpeedSettingFromPLC()
        {
            tbx_AZone_X_HOMESPEED.Text = m_AModbusChannel.ReadParam(2056).ToString();
            tbx_AZone_X_JOGSPEED.Text = m_AModbusChannel.ReadParam(2054).ToString();
            int[] paramValue = m_AModbusChannel.ReadParamList(2012, Enum.GetNames(typeof(AzoneRecipeParamXSpeed_D_Address)).Length);
            tbx_X_VSLOW.Text = paramValue[0].ToString();
            tbx_X_SLOW.Text = paramValue[1].ToString();
            tbx_X_SPEED_V.Text = paramValue[2].ToString();
            tbx_X_ELSLOW.Text = paramValue[3].ToString();
            tbx_X_VELSLOW.Text = paramValue[4].ToString();
            tbx_X_Mspeed_1.Text = paramValue[5].ToString();
            tbx_X_OELSLOW.Text = paramValue[7].ToString();
        }
        private void LoadYPositionFromPLC()
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasYPosition);
            int[] Value = m_AModbusChannel.ReadParamList(3400, lcol.Count);

            for (int i = 0; i < Value.Length; i++)
            {
                lcol[i].Text = Value[i].ToString();
            }
        }
        /// <summary>
        /// Same layout as the X version with every address 100 higher; element 6 is likewise not
        /// shown.
        /// </summary>
        private void LoadYSpeedSettingFromPLC()
        {
            tbx_AZone_Y_HOMESPEED.Text = m_AModbusChannel.ReadParam(2156).ToString();
            tbx_AZone_Y_JOGSPEED.Text = m_AModbusChannel.ReadParam(2154).ToString();
            int[] paramValue = m_AModbusChannel.ReadParamList(2112, Enum.GetNames(typeof(AzoneRecipeParamYSpeed_D_Address)).Length);
            tbx_Y_VSLOW.Text = paramValue[0].ToString();
            tbx_Y_SLOW.Text = paramValue[1].ToString();
            tbx_Y_SPEED_V.Text = paramValue[2].ToString();
            tbx_Y_ELSLOW.Text = paramValue[3].ToString();
            tbx_Y_VELSLOW.Text = paramValue[4].ToString();
            tbx_Y_Mspeed_1.Text = paramValue[5].ToString();
            tbx_Y_OELSLOW.Text = paramValue[7].ToString();
        }
        private void LoadVPositionFromPLC()
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasVPosition);
            int[] Value = m_AModbusChannel.ReadParamList(3600, lcol.Count);

            for (int i = 0; i < Value.Length; i++)
            {
                lcol[i].Text = Value[i].ToString();
            }
        }
        /// <summary>
        /// V puts all ten elements of its block at 2212 into boxes, so
        /// AzoneRecipeParamVSpeed_D_Address needs at least ten names.
        /// </summary>
        private void LoadVSpeedSettingFromPLC()
        {
            tbx_AZone_V_HOMESPEED.Text = m_AModbusChannel.ReadParam(2256).ToString();
            tbx_AZone_V_JOGSPEED.Text = m_AModbusChannel.ReadParam(2254).ToString();
            int[] paramValue = m_AModbusChannel.ReadParamList(2212, Enum.GetNames(typeof(AzoneRecipeParamVSpeed_D_Address)).Length);
            tbx_V_VSLOW.Text = paramValue[0].ToString();
            tbx_V_SLOW.Text = paramValue[1].ToString();
            tbx_V_SPEED_V.Text = paramValue[2].ToString();
            tbx_V_ELSLOW.Text = paramValue[3].ToString();
            tbx_V_VELSLOW.Text = paramValue[4].ToString();
            tbx_V_Mspeed_1.Text = paramValue[5].ToString();
            tbx_V_Mspeed_2.Text = paramValue[6].ToString();
            tbx_V_OELSLOW.Text = paramValue[7].ToString();
            tbx_V_SPARE3.Text = paramValue[8].ToString();
            tbx_V_SPARE4.Text = paramValue[9].ToString();
        }
        private void LoadCPositionFromPLC()
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasCPosition);
            int[] Value = m_AModbusChannel.ReadParamList(3800, lcol.Count);

            for (int i = 0; i < Value.Length; i++)
            {
                lcol[i].Text = Value[i].ToString();
            }
        }
        /// <summary>
        /// C shows only the first six elements of its block at 2312.
        /// </summary>
        private void LoadCSpeedSettingFromPLC()
        {
            tbx_AZone_C_HOMESPEED.Text = m_AModbusChannel.ReadParam(2356).ToString();
            tbx_AZone_C_JOGSPEED.Text = m_AModbusChannel.ReadParam(2354).ToString();
            int[] paramValue = m_AModbusChannel.ReadParamList(2312, Enum.GetNames(typeof(AzoneRecipeParamCSpeed_D_Address)).Length);
            tbx_C_VSLOW.Text = paramValue[0].ToString();
            tbx_C_SLOW.Text = paramValue[1].ToString();
            tbx_C_SPEED_V.Text = paramValue[2].ToString();
            tbx_C_ELSLOW.Text = paramValue[3].ToString();
            tbx_C_VELSLOW.Text = paramValue[4].ToString();
            tbx_C_Mspeed_1.Text = paramValue[5].ToString();
        }

        /// <summary>
        /// Runs the axes in X, Y, V, C order; an exception in one stops the rest.
        /// </summary>
        private void LoadSpeedSettingFromPLC()
        {
            LoadXSpeedSettingFromPLC();
            LoadYSpeedSettingFromPLC();
            LoadVSpeedSettingFromPLC();
            LoadCSpeedSettingFromPLC();
        }

        /// <summary>
        /// Takes the coefficient list already held by ProcessMonitor; no file is read here. The
        /// refresh is queued at Background priority, so it runs after pending dispatcher work and
        /// redraws rows whose contents changed in place, which a plain List does not announce.
        /// </summary>
        private void LoadOpticsSettingFromTxt()
        {
            dgv_OpticsCoe.ItemsSource = ProcessMonitor.OpticsCoefficients;
            dgv_OpticsCoe.Dispatcher.BeginInvoke((Action)(() => dgv_OpticsCoe.Items.Refresh()), System.Windows.Threading.DispatcherPriority.Background);
        }
        /// <summary>
        /// Reads six settings, two addresses apart from 3000 to 3010, into their boxes, then
        /// refreshes the lamp button from bit 416.
        /// </summary>
        private void LoadOpticsSettingFormPLC()
        {
            tbx230nm.Text = m_AModbusChannel.ReadParam(3000).ToString();
            tbx260nm.Text = m_AModbusChannel.ReadParam(3002).ToString();
            tbx280nm.Text = m_AModbusChannel.ReadParam(3004).ToString();
            tbx320nm.Text = m_AModbusChannel.ReadParam(3006).ToString();
            tbxIntergrateTime.Text = m_AModbusChannel.ReadParam(3008).ToString();
            tbxAveTimes.Text = m_AModbusChannel.ReadParam(3010).ToString();

            D2LampUpdate();
        }

        /// <summary>
        /// On load, only the door-pass button is refreshed from the PLC.
        /// </summary>
        private void LoadIOSettingFormPLC()
        {
            DoorPassStatusUpdate();
        }

        /// <summary>
        /// The PLC holds each coefficient times 100, so a raw 1234 shows as 12.34;
        /// btnSetTempCoe_Click applies the inverse scaling.
        /// </summary>
        private void LoadTempSettingFromPLC()
        {
            tbxTempCoeA.Text = (m_AModbusChannel.ReadParam(7908) / 100.0).ToString();
            tbxTempCoeB.Text = (m_AModbusChannel.ReadParam(7910) / 100.0).ToString();
        }
        #endregion
        #region 軸位置－讀取
        /// <summary>
        /// Reloads positions and then speeds for X only, overwriting any unsaved edits in those
        /// boxes; the Y, V and C buttons do the same for their axes.
        /// </summary>
        private void btn_ReadXPosition_Click(object sender, RoutedEventArgs e)
        {
            LoadXPositionFromPLC();
            LoadXSpeedSettingFromPLC();

        }

        private void btn_ReadYPosition_Click(object sender, RoutedEventArgs e)
        {
            LoadYPositionFromPLC();
            LoadYSpeedSettingFromPLC();

        }

        private void btn_ReadVPosition_Click(object sender, RoutedEventArgs e)
        {
            LoadVPositionFromPLC();
            LoadVSpeedSettingFromPLC();

        }

        private void btn_ReadCPosition_Click(object sender, RoutedEventArgs e)
        {
            LoadCPositionFromPLC();
            LoadCSpeedSettingFromPLC();

        }
        #endregion
        #region 軸位置－寫入

        /// <summary>
        /// Parses every X box as an integer before writing anything; one blank or non-integer box
        /// ends the handler with no write and no message. On success, the whole block goes to 3200
        /// in box order and FunctionProcessor.UpdateAZoneXPositionAndSpeed is called. The Y, V and
        /// C handlers differ only in canvas, address and update call.
        /// </summary>
        private void btn_WriteXPosition_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasXPosition);
            int[] paramToWrite = new int[lcol.Count];
            for (int i = 0; i < lcol.Count; i++)
            {
                int nValue;
                bool isValid = int.TryParse(lcol[i].Text, out nValue);
                if (!isValid) return;
                paramToWrite[i] = nValue;
            }
            m_AModbusChannel.WriteParamList(3200, paramToWrite);

            // Reached only after the block write has returned without throwing.
            FunctionProcessor.UpdateAZoneXPositionAndSpeed();
        }
        private void btn_WriteYPosition_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasYPosition);
            int[] paramToWrite = new int[lcol.Count];
            for (int i = 0; i < lcol.Count; i++)
            {
                int nValue;
                bool isValid = int.TryParse(lcol[i].Text, out nValue);
                if (!isValid) return;
                paramToWrite[i] = nValue;
            }
            m_AModbusChannel.WriteParamList(3400, paramToWrite);

            FunctionProcessor.UpdateAZoneYPositionAndSpeed();
        }
        private void btn_WriteVPosition_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasVPosition);
            int[] paramToWrite = new int[lcol.Count];
            for (int i = 0; i < lcol.Count; i++)
            {
                int nValue;
                bool isValid = int.TryParse(lcol[i].Text, out nValue);
                if (!isValid) return;
                paramToWrite[i] = nValue;
            }
            m_AModbusChannel.WriteParamList(3600, paramToWrite);

            FunctionProcessor.UpdateAZoneVPositionAndSpeed();
        }
        private void btn_WriteCPosition_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasCPosition);
            int[] paramToWrite = new int[lcol.Count];
            for (int i = 0; i < lcol.Count; i++)
            {
                int nValue;
                bool isValid = int.TryParse(lcol[i].Text, out nValue);
                if (!isValid) return;
                paramToWrite[i] = nValue;
            }
            m_AModbusChannel.WriteParamList(3800, paramToWrite);

            FunctionProcessor.UpdateAZoneCPositionAndSpeed();
        }
        #endregion
        #region 軸位置－HOME

        /// <summary>
        /// Sets the home bit for X; this page only ever writes true to it. Y, V and C use the same
        /// bit offset in blocks 100 apart.
        /// </summary>
        private void btn_XHome_Click(object sender, RoutedEventArgs e)
        {
            m_AModbusChannel.WriteMValue(2004, true);

        }
        private void btn_YHome_Click(object sender, RoutedEventArgs e)
        {
            m_AModbusChannel.WriteMValue(2104, true);
        }
        private void btn_VHome_Click(object sender, RoutedEventArgs e)
        {
            m_AModbusChannel.WriteMValue(2204, true);
        }
        private void btn_CHome_Click(object sender, RoutedEventArgs e)
        {
            m_AModbusChannel.WriteMValue(2304, true);
        }
        #endregion
        #region 軸速度－速度設定

        /// <summary>
        /// Handles Enter in a speed box. The text must parse as an integer, and the box Name must
        /// be tbx_ followed by an exact AxisSpeed_D_Address member name, whose numeric value is
        /// used as the register address. A box named tbx_AZone_X_JOGSPEED, for example, would look
        /// up the member AZone_X_JOGSPEED.
        /// </summary>
        private void tbxVelocity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;

            string strObjectName = ((TextBox)sender).Name;
            string szParamName = "";
            //檢查數值
            int nValue = 100;
            try
            {
                // int.Parse rejects decimals and blank text, which show InputError and write
                // nothing.
                nValue = int.Parse(((TextBox)sender).Text);
            }
            catch
            {
                MessageBox.Show("InputError");
                return;
            }

            if (strObjectName.StartsWith("tbx_"))
            {
                szParamName = strObjectName.Substring("tbx_".Length, strObjectName.Length - "tbx_".Length);
                AxisSpeed_D_Address name;
                Enum.TryParse(szParamName, out name);
                m_AModbusChannel.WriteParam((int)name, nValue);
            }
        }


        /// <summary>
        /// Works like tbxVelocity_KeyDown but picks the enum by axis prefix, checked in X, Y, V, C
        /// order. For example, tbx_X_VSLOW looks up VSLOW in AzoneRecipeParamXSpeed_D_Address. A
        /// name with none of the four prefixes writes nothing.
        /// </summary>
        private void tbxRecipeVelocity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;

            string strObjectName = ((TextBox)sender).Name;
            string szParamName = "";
            //檢查數值
            int nValue = 100;
            try
            {
                nValue = int.Parse(((TextBox)sender).Text);
            }
            catch
            {
                MessageBox.Show("InputError");
                return;
            }
            if (strObjectName.StartsWith("tbx_X_"))
            {
                szParamName = strObjectName.Substring("tbx_X_".Length, strObjectName.Length - "tbx_X_".Length);
                AzoneRecipeParamXSpeed_D_Address name;
                Enum.TryParse(szParamName, out name);
                m_AModbusChannel.WriteParam((int)name, nValue);
            }
            else if (strObjectName.StartsWith("tbx_Y_"))
            {
                szParamName = strObjectName.Substring("tbx_Y_".Length, strObjectName.Length - "tbx_Y_".Length);
                AzoneRecipeParamYSpeed_D_Address name;
                Enum.TryParse(szParamName, out name);
                m_AModbusChannel.WriteParam((int)name, nValue);
            }
            else if (strObjectName.StartsWith("tbx_V_"))
            {
                szParamName = strObjectName.Substring("tbx_V_".Length, strObjectName.Length - "tbx_V_".Length);
                AzoneRecipeParamVSpeed_D_Address name;
                Enum.TryParse(szParamName, out name);
                m_AModbusChannel.WriteParam((int)name, nValue);
            }
            else if (strObjectName.StartsWith("tbx_C_"))
            {
                szParamName = strObjectName.Substring("tbx_C_".Length, strObjectName.Length - "tbx_C_".Length);
                AzoneRecipeParamCSpeed_D_Address name;
                Enum.TryParse(szParamName, out name);
                m_AModbusChannel.WriteParam((int)name, nValue);
            }
        }
        #endregion
        #region 軸速率－按鈕控制
        /// <summary>
        /// Strips a four-character prefix. Because tbx_ and btn_ have the same length, a button
        /// named btn_ plus a member name looks up that AxisJOG_M_Address member and sets its bit.
        /// </summary>
        private void btn_AxisJogControl(object sender, RoutedEventArgs e)
        {
            string strObjectName = ((Button)sender).Name;
            string szParamName = "";
            if (strObjectName.StartsWith("btn_"))
            {
                szParamName = strObjectName.Substring("tbx_".Length, strObjectName.Length - "tbx_".Length);
                AxisJOG_M_Address name;
                Enum.TryParse(szParamName, out name);
                m_AModbusChannel.WriteMValue((int)name, true);
            }
        }

        /// <summary>
        /// Sets the AxisJOG_M_Address bit named after btn_. btn_AxisJogOff clears the same bit, so
        /// the bit stays on until the off handler runs for that button.
        /// </summary>
        private void btn_AxisJogOn(object sender, MouseButtonEventArgs e)
        {
            string strObjectName = ((Button)sender).Name;
            string szParamName = "";
            if (strObjectName.StartsWith("btn_"))
            {
                szParamName = strObjectName.Substring("btn_".Length);
                AxisJOG_M_Address name;
                Enum.TryParse(szParamName, out name);
                m_AModbusChannel.WriteMValue((int)name, true);
            }
        }
        private void btn_AxisJogOff(object sender, MouseButtonEventArgs e)
        {
            string strObjectName = ((Button)sender).Name;
            string szParamName = "";
            if (strObjectName.StartsWith("btn_"))
            {
                szParamName = strObjectName.Substring("btn_".Length);
                AxisJOG_M_Address name;
                Enum.TryParse(szParamName, out name);
                m_AModbusChannel.WriteMValue((int)name, false);
            }
        }
        #endregion

        #region public 通用方法
        /// <summary>
        /// Collects every descendant of type T depth-first in visual-tree order, each element
        /// before its own descendants, and also searches inside matches. For a Canvas whose
        /// children are a Label and then a TextBox, the result starts with that TextBox. Position
        /// and slot code depend on this order matching InitPosition's insertion order.
        /// </summary>
        public static List<T> GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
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

        private void tbx_UITitle_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key!=Key.Enter)
            {
                return;
            }

            // Get the application configuration file.
            System.Configuration.Configuration config =
                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);



            // Get the AppSettings section.
            KeyValueConfigurationCollection AppSettingSection =
                config.AppSettings.Settings;

            // An absent SoftwareName key is created with the value PCR; an existing key receives
            // the typed title. Save with Modified writes only the changed settings to the
            // application's config file.
            if (AppSettingSection["SoftwareName"] == null)
            {
                AppSettingSection.Add("SoftwareName", "PCR");
            }
            else
            {
                AppSettingSection["SoftwareName"].Value =tbx_UITitle.Text;
            }

            // Save the configuration file.
            config.Save(ConfigurationSaveMode.Modified);
        }

        /// <summary>
        /// Moves X to an absolute position. Both boxes are parsed as doubles and truncated, so
        /// 1234.7 sends 1234 and -5.9 sends -5. Target and speed are written before bit 2003 is
        /// set. A parse failure, or any exception from the writes, shows one message.
        /// </summary>
        private void btn_XGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int Position = (int)double.Parse(tbxXGOTO.Text);
                int Speed = (int)double.Parse(tbx_AZone_X_JOGSPEED.Text);

                // 2054 is the same register LoadXSpeedSettingFromPLC reads into the jog-speed box,
                // so a move also stores that speed.
                m_AModbusChannel.WriteParam(2050, Position);
                m_AModbusChannel.WriteParam(2054, Speed);
                m_AModbusChannel.WriteMValue(2003, true);
            }
            catch
            {
                MessageBox.Show("Position input error");
            }
        }

        /// <summary>
        /// Relative X move. A button whose Name does not contain Minus moves by the entered amount;
        /// one containing Minus moves by its negative. The value is truncated before negation, so
        /// 12.9 with a Minus button gives -12. It shares the target and speed registers with the
        /// absolute move but sets bit 2002.
        /// </summary>
        private void btn_XRefGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int ReferenPosition = 0;
                if (((Button)sender).Name.IndexOf("Minus") == -1)
                {
                    ReferenPosition = (int)double.Parse(tbxXGOTO_REL.Text);
                }
                else
                {
                    ReferenPosition = -(int)double.Parse(tbxXGOTO_REL.Text);
                }
                int Speed = (int)double.Parse(tbx_AZone_X_JOGSPEED.Text);

                m_AModbusChannel.WriteParam(2050, ReferenPosition);
                m_AModbusChannel.WriteParam(2054, Speed);
                m_AModbusChannel.WriteMValue(2002, true);
            }
            catch
            {
                MessageBox.Show("Position or Speed input error");
            }
        }

        /// <summary>
        /// Y copies the X pair with every address 100 higher: 2150 and 2154 with bit 2103 for
        /// absolute moves and bit 2102 for relative moves.
        /// </summary>
        private void btn_YGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int Position = (int)double.Parse(tbxYGOTO.Text);
                int Speed = (int)double.Parse(tbx_AZone_Y_JOGSPEED.Text);

                m_AModbusChannel.WriteParam(2150, Position);
                m_AModbusChannel.WriteParam(2154, Speed);
                m_AModbusChannel.WriteMValue(2103, true);
            }
            catch
            {
                MessageBox.Show("Position input error");
            }
        }
        private void btn_YRefGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int ReferenPosition = 0;
                if (((Button)sender).Name.IndexOf("Minus") == -1)
                {
                    ReferenPosition = (int)double.Parse(tbxYGOTO_REL.Text);
                }
                else
                {
                    ReferenPosition = -(int)double.Parse(tbxYGOTO_REL.Text);
                }
                int Speed = (int)double.Parse(tbx_AZone_Y_JOGSPEED.Text);

                m_AModbusChannel.WriteParam(2150, ReferenPosition);
                m_AModbusChannel.WriteParam(2154, Speed);
                m_AModbusChannel.WriteMValue(2102, true);
            }
            catch
            {
                MessageBox.Show("Position or Speed input error");
            }
        }

        /// <summary>
        /// V uses 2250 and 2254, with bit 2203 for absolute and bit 2202 for relative moves.
        /// </summary>
        private void btn_VGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int Position = (int)double.Parse(tbxVGOTO.Text);
                int Speed = (int)double.Parse(tbx_AZone_V_JOGSPEED.Text);

                m_AModbusChannel.WriteParam(2250, Position);
                m_AModbusChannel.WriteParam(2254, Speed);
                m_AModbusChannel.WriteMValue(2203, true);
            }
            catch
            {
                MessageBox.Show("Position input error");
            }
        }
        private void btn_VRefGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int ReferenPosition = 0;
                if (((Button)sender).Name.IndexOf("Minus") == -1)
                {
                    ReferenPosition = (int)double.Parse(tbxVGOTO_REL.Text);
                }
                else
                {
                    ReferenPosition = -(int)double.Parse(tbxVGOTO_REL.Text);
                }
                int Speed = (int)double.Parse(tbx_AZone_V_JOGSPEED.Text);

                m_AModbusChannel.WriteParam(2250, ReferenPosition);
                m_AModbusChannel.WriteParam(2254, Speed);
                m_AModbusChannel.WriteMValue(2202, true);
            }
            catch
            {
                MessageBox.Show("Position or Speed input error");
            }
        }

        /// <summary>
        /// C uses 2350 and 2354, with bit 2303 for absolute and bit 2302 for relative moves; the
        /// slot buttons reuse the absolute set.
        /// </summary>
        private void btn_CGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int Position = (int)double.Parse(tbxCGOTO.Text);
                int Speed = (int)double.Parse(tbx_AZone_C_JOGSPEED.Text);

                m_AModbusChannel.WriteParam(2350, Position);
                m_AModbusChannel.WriteParam(2354, Speed);
                m_AModbusChannel.WriteMValue(2303, true);
            }
            catch
            {
                MessageBox.Show("Position input error");
            }
        }
        private void btn_CRefGOTO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int ReferenPosition = 0;
                if (((Button)sender).Name.IndexOf("Minus") == -1)
                {
                    ReferenPosition = (int)double.Parse(tbxCGOTO_REL.Text);
                }
                else
                {
                    ReferenPosition = -(int)double.Parse(tbxCGOTO_REL.Text);
                }
                int Speed = (int)double.Parse(tbx_AZone_C_JOGSPEED.Text);

                m_AModbusChannel.WriteParam(2350, ReferenPosition);
                m_AModbusChannel.WriteParam(2354, Speed);
                m_AModbusChannel.WriteMValue(2302, true);
            }
            catch
            {
                MessageBox.Show("Position or Speed input error");
            }
        }

        /// <summary>
        /// Each axis's file buttons pass that axis's boxes and enum names to WriteToFile or
        /// WriteReadFromFile, which pair the two lists by index.
        /// </summary>
        private void btn_WriteXPositionToFile_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasXPosition);
            string[] szPositionArray = Enum.GetNames(typeof(FunctionBase.XPosition));
            WriteToFile(lcol, szPositionArray);
        }

        private void btn_ReadXPositionFromFile_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasXPosition);
            string[] szPositionArray = Enum.GetNames(typeof(FunctionBase.XPosition));
            WriteReadFromFile(lcol, szPositionArray);
        }

        private void btn_WriteYPositionToFile_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasYPosition);
            string[] szPositionArray = Enum.GetNames(typeof(FunctionBase.YPosition));
            WriteToFile(lcol, szPositionArray);
        }

        private void btn_ReadYPositionFromFile_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasYPosition);
            string[] szPositionArray = Enum.GetNames(typeof(FunctionBase.YPosition));
            WriteReadFromFile(lcol, szPositionArray);
        }

        private void btn_WriteVPositionToFile_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasVPosition);
            string[] szPositionArray = Enum.GetNames(typeof(FunctionBase.VPosition));
            WriteToFile(lcol, szPositionArray);
        }

        private void btn_ReadVPositionFromFile_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasVPosition);
            string[] szPositionArray = Enum.GetNames(typeof(FunctionBase.VPosition));
            WriteReadFromFile(lcol, szPositionArray);
        }

        private void btn_WriteCPositionToFile_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasCPosition);
            string[] szPositionArray = Enum.GetNames(typeof(FunctionBase.CPosition));
            WriteToFile(lcol, szPositionArray);
        }

        private void btn_ReadCPositionFromFile_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasCPosition);
            string[] szPositionArray = Enum.GetNames(typeof(FunctionBase.CPosition));
            WriteReadFromFile(lcol, szPositionArray);
        }

        /// <summary>
        /// Writes one Name=value line per name, pairing szParamName[i] with tbxSource[i], so a box
        /// holding 1200 under name A produces A=1200. The dialog opens on the All files filter,
        /// since FilterIndex is one-based, and an existing file is overwritten. tbxSource must hold
        /// at least as many boxes as there are names.
        /// </summary>
        private void WriteToFile(List<TextBox> tbxSource, string[] szParamName)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            sfd.FilterIndex = 2;
            sfd.RestoreDirectory = true;
            if (sfd.ShowDialog() == true)
            {
                string fileName = sfd.FileName;
                StreamWriter wr = new StreamWriter(fileName);
                for (int i = 0; i < szParamName.Length; i++)
                {
                    string szRecord = szParamName[i] + "=" + tbxSource[i].Text;
                    wr.WriteLine(szRecord);
                }
                wr.Close();
            }
        }

        /// <summary>
        /// Lines are matched to boxes by the text before the first '='. A line without '=',
        /// including a blank one, is skipped, and text after a second '=' is dropped. Names are
        /// case-sensitive; an unknown name shows a message and the rest of the file still loads.
        /// Values go into the boxes unchecked and reach the PLC only through Write.
        /// </summary>
        private void WriteReadFromFile(List<TextBox> tbxSource, string[] szParamName)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            ofd.FilterIndex = 2;
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialog() == true)
            {
                Stream reader = ofd.OpenFile();
                StreamReader rd = new StreamReader(reader);
                while (!rd.EndOfStream)
                {
                    string szRecord = rd.ReadLine();
                    if (szRecord.IndexOf('=') == -1) continue;
                    string szParamfromFile = szRecord.Split('=')[0];
                    string szValuefromFile = szRecord.Split('=')[1];
                    //Get index
                    int nIndex = Array.IndexOf(szParamName, szParamfromFile);
                    // The position found in szParamName is also the box index, the same pairing
                    // WriteToFile uses when saving.
                    if (nIndex == -1)
                    {
                        MessageBox.Show(szParamfromFile + " is not exist");
                    }
                    else
                        tbxSource[nIndex].Text = szValuefromFile;
                }

                rd.Close();
            }
        }

        /// <summary>
        /// Sets bit 404, while the Down button sets bit 405; neither bit is cleared on this page.
        /// </summary>
        private void btnADCUp_Click(object sender, RoutedEventArgs e)
        {
            m_AModbusChannel.WriteMValue(404, true);
        }

        private void btnADCDown_Click(object sender, RoutedEventArgs e)
        {
            m_AModbusChannel.WriteMValue(405, true);
        }

        #region OpticsData
        private void btn_ReadOpticData_Click(object sender, RoutedEventArgs e)
        {
            UpdataOpticRawDataToTextBox();
        }

        /// <summary>
        /// Reads all three data sets from the PLC (576 single reads) before touching any box, then
        /// fills each list by slot and wavelength: box i shows slot i / 4 and column i % 4. For i =
        /// 9, that is slot index 2, second column, and a value of 12.5 appears as 12.50.
        /// </summary>
        private void UpdataOpticRawDataToTextBox()
        {
            List<double[]> lstDarkData = ReadDarkData();
            List<double[]> lstRefData = ReadRefData();
            List<double[]> lstSampleData = ReadSampleData();
            //DarkData
            for (int i = 0; i < m_tbxDarkData.Count; i++)
            {
                int nRow = i / 4;
                int nColumn = i % 4;
                m_tbxDarkData[i].Text = lstDarkData[nRow][nColumn].ToString("0.00");
            }
            //RefData
            for (int i = 0; i < m_tbxRefData.Count; i++)
            {
                int nRow = i / 4;
                int nColumn = i % 4;
                m_tbxRefData[i].Text = lstRefData[nRow][nColumn].ToString("0.00");
            }
            //SampleData
            for (int i = 0; i < m_tbxSampleData.Count; i++)
            {
                int nRow = i / 4;
                int nColumn = i % 4;
                m_tbxSampleData[i].Text = lstSampleData[nRow][nColumn].ToString("0.00");
            }
        }

        /// <summary>
        /// Writes Export.txt in the current working directory, replacing any earlier file, as nine
        /// lines. For dark, reference and sample in turn, it writes a header naming each value's
        /// slot (Dark1 four times, then Dark2 and so on), a wavelength line repeating 230 260 280
        /// 320 per slot, and the box texts. Every token is followed by a space. It exports what the
        /// boxes show, not fresh PLC data.
        /// </summary>
        private void btn_ExportOpticData_Click(object sender, RoutedEventArgs e)
        {
            StreamWriter writer = new StreamWriter("Export.txt");
            string szLine = "";
            for (int i = 0; i < m_tbxDarkData.Count; i++)
            {
                int nDarkNo = i / 4 + 1;
                szLine += "Dark" + nDarkNo.ToString() + " ";
            }
            writer.WriteLine(szLine);
            szLine = "";
            for (int i = 0; i < m_tbxDarkData.Count / 4; i++)
            {
                szLine += "230 260 280 320 ";
            }
            writer.WriteLine(szLine);
            szLine = "";
            for (int i = 0; i < m_tbxDarkData.Count; i++)
            {
                szLine += m_tbxDarkData[i].Text + " ";
            }
            writer.WriteLine(szLine);

            szLine = "";
            for (int i = 0; i < m_tbxRefData.Count; i++)
            {
                int nRefNo = i / 4 + 1;
                szLine += "Ref" + nRefNo.ToString() + " ";
            }
            writer.WriteLine(szLine);
            szLine = "";
            for (int i = 0; i < m_tbxRefData.Count / 4; i++)
            {
                szLine += "230 260 280 320 ";
            }
            writer.WriteLine(szLine);
            szLine = "";
            for (int i = 0; i < m_tbxRefData.Count; i++)
            {
                szLine += m_tbxRefData[i].Text + " ";
            }
            writer.WriteLine(szLine);

            szLine = "";
            for (int i = 0; i < m_tbxSampleData.Count; i++)
            {
                int nSampleNo = i / 4 + 1;

                szLine += "Sample" + nSampleNo.ToString() + " ";

            }
            writer.WriteLine(szLine);
            szLine = "";
            for (int i = 0; i < m_tbxSampleData.Count / 4; i++)
            {
                szLine += "230 260 280 320 ";
            }
            writer.WriteLine(szLine);
            szLine = "";
            for (int i = 0; i < m_tbxSampleData.Count; i++)
            {
                szLine += m_tbxSampleData[i].Text + " ";
            }
            writer.WriteLine(szLine);
            writer.Close();
        }

        /// <summary>
        /// Reads 48 slots of four values: slots 0 to 23 from the block at 6000 and slots 24 to 47
        /// from 6600. Each slot is 8 addresses wide, with its values at +0, +2, +4 and +6, so slot
        /// 25 reads 6608, 6610, 6612 and 6614. Raw values are divided by 100, so 12345 becomes
        /// 123.45. The 24 slots span 192 addresses, ending before the reference block at 6200.
        /// </summary>
        private List<double[]> ReadDarkData()
        {
            List<double[]> lstData = new List<double[]>();
            for (int i = 0; i < 48; i++)
            {
                int nStation = 6000;
                int nPt = i;
                if (i >= 24)
                {
                    nStation = 6600;
                    nPt = i - 24;
                }
                int nDataW1 = m_AModbusChannel.ReadParam(nStation + nPt * 8);
                int nDataW2 = m_AModbusChannel.ReadParam(nStation + nPt * 8 + 2);
                int nDataW3 = m_AModbusChannel.ReadParam(nStation + nPt * 8 + 4);
                int nDataW4 = m_AModbusChannel.ReadParam(nStation + nPt * 8 + 6);
                double[] arrData = new double[4] { nDataW1 / 100.0, nDataW2 / 100.0, nDataW3 / 100.0, nDataW4 / 100.0 };
                lstData.Add(arrData);
            }
            return lstData;
        }
        /// <summary>
        /// Same layout as ReadDarkData, with blocks at 6200 and 6800.
        /// </summary>
        private List<double[]> ReadRefData()
        {
            List<double[]> lstData = new List<double[]>();
            for (int i = 0; i < 48; i++)
            {
                int nPt = i;
                int nStation = 6200;
                if (i >= 24)
                {
                    nStation = 6800;
                    nPt = i - 24;
                }
                int nDataW1 = m_AModbusChannel.ReadParam(nStation + nPt * 8);
                int nDataW2 = m_AModbusChannel.ReadParam(nStation + nPt * 8 + 2);
                int nDataW3 = m_AModbusChannel.ReadParam(nStation + nPt * 8 + 4);
                int nDataW4 = m_AModbusChannel.ReadParam(nStation + nPt * 8 + 6);
                double[] arrData = new double[4] { nDataW1 / 100.0, nDataW2 / 100.0, nDataW3 / 100.0, nDataW4 / 100.0 };
                lstData.Add(arrData);
            }
            return lstData;
        }
        /// <summary>
        /// Same layout as ReadDarkData, with blocks at 6400 and 7000.
        /// </summary>
        private List<double[]> ReadSampleData()
        {
            List<double[]> lstData = new List<double[]>();
            for (int i = 0; i < 48; i++)
            {
                int nPt = i;
                int nStation = 6400;
                if (i >= 24)
                {
                    nStation = 7000;
                    nPt = i - 24;
                }
                int nDataW1 = m_AModbusChannel.ReadParam(nStation + nPt * 8);
                int nDataW2 = m_AModbusChannel.ReadParam(nStation + nPt * 8 + 2);
                int nDataW3 = m_AModbusChannel.ReadParam(nStation + nPt * 8 + 4);
                int nDataW4 = m_AModbusChannel.ReadParam(nStation + nPt * 8 + 6);
                double[] arrData = new double[4] { nDataW1 / 100.0, nDataW2 / 100.0, nDataW3 / 100.0, nDataW4 / 100.0 };
                lstData.Add(arrData);
            }
            return lstData;
        }
        #endregion

        #region D2Lamp
        /// <summary>
        /// Toggles bit 416 by reading it and writing the opposite, then reads it again to set the
        /// button, so the button shows what the PLC holds after the write.
        /// </summary>
        private void btnD2Lamp_Click(object sender, RoutedEventArgs e)
        {
            if (m_AModbusChannel.ReadMValue(416, 1)[0])
            {
                m_AModbusChannel.WriteMValue(416, false);
            }
            else
            {
                m_AModbusChannel.WriteMValue(416, true);
            }
            D2LampUpdate();
        }

        /// <summary>
        /// A set bit turns the button red with the text D2 Lamp OFF; a clear bit gives the light
        /// background and D2 Lamp ON.
        /// </summary>
        private void D2LampUpdate()
        {
            if (m_AModbusChannel.ReadMValue(416, 1)[0])
            {
                btnD2Lamp.Background = Brushes.Red;
                btnD2Lamp.Content = "D2 Lamp OFF";
            }
            else
            {
                btnD2Lamp.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFE8EEF8");
                btnD2Lamp.Content = "D2 Lamp ON";
            }
        }
        #endregion
        #region 光度測試

        /// <summary>
        /// Starts a reference measurement over all slots. One FunctionOpticMeasure is converted to
        /// register arrays and sent to the PLC, and only then is the cycle started. The label shows
        /// Measuring until ProcessMonitor_Finished sees m_isMeasuring and switches it back. The
        /// other five test buttons differ only in measure type and target.
        /// </summary>
        private void btnAllReferenceTest_Click(object sender, RoutedEventArgs e)
        {
            List<FunctionBase> funcList = new List<FunctionBase>();
            FunctionOpticMeasure func = new FunctionOpticMeasure("GET_REFERENCE", "All", "0", "FINISH", true);
            funcList.Add(func);
            List<int[]> regArrayList = FunctionProcessor.ConvertListFunciotnBaseToIntArray(funcList);
            ProcessMonitor.SendCmdCodeToPLC(regArrayList);
            ProcessMonitor.CycleStart();
            SwithToMeasureMode(true);
        }

        private void btnOneReferenceTest_Click(object sender, RoutedEventArgs e)
        {
            // The target is Slot_ followed by the selected number, 1 to 48 (FunctionBase.CPosition names Slot_1 to Slot_24).
            string szSlotNo = cbxSlotSelect.SelectionBoxItem.ToString();
            List<FunctionBase> funcList = new List<FunctionBase>();
            FunctionOpticMeasure func = new FunctionOpticMeasure("GET_REFERENCE", "Slot_" + szSlotNo, "0", "FINISH", true);
            funcList.Add(func);
            List<int[]> regArrayList = FunctionProcessor.ConvertListFunciotnBaseToIntArray(funcList);
            ProcessMonitor.SendCmdCodeToPLC(regArrayList);
            ProcessMonitor.CycleStart();
            SwithToMeasureMode(true);
        }

        private void btnAllSampleTest_Click(object sender, RoutedEventArgs e)
        {
            List<FunctionBase> funcList = new List<FunctionBase>();
            FunctionOpticMeasure func = new FunctionOpticMeasure("GET_SAMPLE", "All", "0", "FINISH", true);
            funcList.Add(func);
            List<int[]> regArrayList = FunctionProcessor.ConvertListFunciotnBaseToIntArray(funcList);
            ProcessMonitor.SendCmdCodeToPLC(regArrayList);
            ProcessMonitor.CycleStart();
            SwithToMeasureMode(true);
        }

        /// <summary>
        /// Single-slot sample test, using the same combo box selection and start sequence as the
        /// single-slot reference test.
        /// </summary>
        private void btnOneSampleTest_Click(object sender, RoutedEventArgs e)
        {
            string szSlotNo = cbxSlotSelect.SelectionBoxItem.ToString();
            List<FunctionBase> funcList = new List<FunctionBase>();
            FunctionOpticMeasure func = new FunctionOpticMeasure("GET_SAMPLE", "Slot_" + szSlotNo, "0", "FINISH", true);
            funcList.Add(func);
            List<int[]> regArrayList = FunctionProcessor.ConvertListFunciotnBaseToIntArray(funcList);
            ProcessMonitor.SendCmdCodeToPLC(regArrayList);
            ProcessMonitor.CycleStart();
            SwithToMeasureMode(true);
        }

        private void btnAllDarkTest_Click(object sender, RoutedEventArgs e)
        {

            List<FunctionBase> funcList = new List<FunctionBase>();
            FunctionOpticMeasure func = new FunctionOpticMeasure("GET_DARK", "All", "0", "FINISH", true);
            funcList.Add(func);
            List<int[]> regArrayList = FunctionProcessor.ConvertListFunciotnBaseToIntArray(funcList);
            ProcessMonitor.SendCmdCodeToPLC(regArrayList);
            ProcessMonitor.CycleStart();
            SwithToMeasureMode(true);
        }

        /// <summary>
        /// Single-slot dark test, using the same combo box selection and start sequence as the
        /// other single-slot tests.
        /// </summary>
        private void btnOneDarkTest_Click(object sender, RoutedEventArgs e)
        {

            string szSlotNo = cbxSlotSelect.SelectionBoxItem.ToString();
            List<FunctionBase> funcList = new List<FunctionBase>();
            FunctionOpticMeasure func = new FunctionOpticMeasure("GET_DARK", "Slot_" + szSlotNo, "0", "FINISH", true);
            funcList.Add(func);
            List<int[]> regArrayList = FunctionProcessor.ConvertListFunciotnBaseToIntArray(funcList);
            ProcessMonitor.SendCmdCodeToPLC(regArrayList);
            ProcessMonitor.CycleStart();
            SwithToMeasureMode(true);
        }

        /// <summary>
        /// Moves C to the position in box index 1, which GetCurrentSlotID reports as slot 1 because
        /// it shows the zero-based index. It uses the same registers and start bit as
        /// btn_CGOTO_Click. The list is indexed outside the try, so having fewer than two C boxes
        /// throws instead of showing the message.
        /// </summary>
        private void btnMoveToSlot1_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasCPosition);
            TextBox tbxPositionToMove = lcol[1];

            try
            {
                int Position = (int)double.Parse(tbxPositionToMove.Text);
                int Speed = (int)double.Parse(tbx_AZone_C_JOGSPEED.Text);

                m_AModbusChannel.WriteParam(2350, Position);
                m_AModbusChannel.WriteParam(2354, Speed);
                m_AModbusChannel.WriteMValue(2303, true);
            }
            catch
            {
                MessageBox.Show("Position or Speed input error");
            }
        }

        /// <summary>
        /// Index 24 is the box GetCurrentSlotID reports as slot 24, so the C canvas needs at least
        /// 25 boxes.
        /// </summary>
        private void btnMoveToSlot24_Click(object sender, RoutedEventArgs e)
        {
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasCPosition);
            TextBox tbxPositionToMove = lcol[24];

            try
            {
                int Position = (int)double.Parse(tbxPositionToMove.Text);
                int Speed = (int)double.Parse(tbx_AZone_C_JOGSPEED.Text);

                m_AModbusChannel.WriteParam(2350, Position);
                m_AModbusChannel.WriteParam(2354, Speed);
                m_AModbusChannel.WriteMValue(2303, true);
            }
            catch
            {
                MessageBox.Show("Position or Speed input error");
            }
        }

        /// <summary>
        /// Keeps m_isMeasuring and the status label in step. It must run on the UI thread, which
        /// ProcessMonitor_Finished ensures before calling it.
        /// </summary>
        private void SwithToMeasureMode(bool isMeasure)
        {
            m_isMeasuring = isMeasure;
            if (isMeasure)
            {
                lblMeasureStatus.Content = "Measuring";

            }
            else
            {
                lblMeasureStatus.Content = "Finished";
            }
        }

        /// <summary>
        /// Takes back the list the grid is bound to, the same one LoadOpticsSettingFromTxt bound,
        /// saves it encrypted, then sends the first four rows to the PLC. The file is written
        /// before any PLC write, so a Modbus failure still leaves the file updated.
        /// </summary>
        private void btnOpticCoeConfirm_Click(object sender, RoutedEventArgs e)
        {
            //Data
            ProcessMonitor.OpticsCoefficients = (List<OpticsCoefficient>)dgv_OpticsCoe.ItemsSource;

            //Store As File
            StreamWriter wr = new StreamWriter("Product_Recipe\\Parameter File\\OpticalCal.prm");
            //Write
            string szContentToEncrypt = "";
            // Each row becomes WaveLength and C0 to C6 separated by spaces and ended by CRLF,
            // formatted with the current culture. The whole text then goes through
            // StringEncrypt.aesEncryptBase64 as one string.
            for (int i = 0; i < ProcessMonitor.OpticsCoefficients.Count; i++)
            {
                OpticsCoefficient coe = ProcessMonitor.OpticsCoefficients[i];
                szContentToEncrypt += coe.WaveLength.ToString() + " " +
                    coe.C0.ToString() + " " +
                    coe.C1.ToString() + " " +
                    coe.C2.ToString() + " " +
                    coe.C3.ToString() + " " +
                    coe.C4.ToString() + " " +
                    coe.C5.ToString() + " " +
                    coe.C6.ToString() + "\r\n";
            }
            string szContent = StringEncrypt.aesEncryptBase64(szContentToEncrypt);

            wr.Write(szContent);

            wr.Close();

            //PLC data Update
            for (int i = 0; i < 4; i++)
            {
                // Row i goes to seven registers two apart, starting at 5900 + 14 * i, each value
                // scaled by 10000 and truncated. Row 2 fills 5928 to 5940, and C0 = 0.12345678 is
                // sent as 1234. The list needs at least four rows.
                m_AModbusChannel.WriteParam(5900 + 14 * i, (int)(ProcessMonitor.OpticsCoefficients[i].C0 * 10000));
                m_AModbusChannel.WriteParam(5900 + 14 * i + 2, (int)(ProcessMonitor.OpticsCoefficients[i].C1 * 10000));
                m_AModbusChannel.WriteParam(5900 + 14 * i + 4, (int)(ProcessMonitor.OpticsCoefficients[i].C2 * 10000));
                m_AModbusChannel.WriteParam(5900 + 14 * i + 6, (int)(ProcessMonitor.OpticsCoefficients[i].C3 * 10000));
                m_AModbusChannel.WriteParam(5900 + 14 * i + 8, (int)(ProcessMonitor.OpticsCoefficients[i].C4 * 10000));
                m_AModbusChannel.WriteParam(5900 + 14 * i + 10, (int)(ProcessMonitor.OpticsCoefficients[i].C5 * 10000));
                m_AModbusChannel.WriteParam(5900 + 14 * i + 12, (int)(ProcessMonitor.OpticsCoefficients[i].C6 * 10000));

            }
        }

        /// <summary>
        /// Writes each of the six optics settings only if its box holds an integer, leaving the PLC
        /// value unchanged for bad boxes, then always sets bit 415.
        /// </summary>
        private void btnOpticParam_Click(object sender, RoutedEventArgs e)
        {
            int nTmp;
            if (int.TryParse(tbx230nm.Text, out nTmp))
            {
                m_AModbusChannel.WriteDValue(3000, nTmp);
            }
            if (int.TryParse(tbx260nm.Text, out nTmp))
            {
                m_AModbusChannel.WriteDValue(3002, nTmp);
            }
            if (int.TryParse(tbx280nm.Text, out nTmp))
            {
                m_AModbusChannel.WriteDValue(3004, nTmp);
            }
            if (int.TryParse(tbx320nm.Text, out nTmp))
            {
                m_AModbusChannel.WriteDValue(3006, nTmp);
            }
            if (int.TryParse(tbxIntergrateTime.Text, out nTmp))
            {
                m_AModbusChannel.WriteDValue(3008, nTmp);
            }
            if (int.TryParse(tbxAveTimes.Text, out nTmp))
            {
                m_AModbusChannel.WriteDValue(3010, nTmp);
            }
            m_AModbusChannel.WriteMValue(415, true);
        }
        #endregion

        /// <summary>
        /// Toggles bit 7320 through ModbusManager.modbusChannels[0], the entry the constructor
        /// stored in m_AModbusChannel, then refreshes all three lock buttons. The center and right
        /// buttons use bits 7321 and 7322.
        /// </summary>
        private void btnLeftDrawLock_Click(object sender, RoutedEventArgs e)
        {
            if (ModbusManager.modbusChannels[0].ReadMValue(7320, 1)[0])
            {
                ModbusManager.modbusChannels[0].WriteMValue(7320, false);
            }
            else
            {
                ModbusManager.modbusChannels[0].WriteMValue(7320, true);
            }
            DrawLockStatusUpdate();
        }

        private void btnCenterDrawLock_Click(object sender, RoutedEventArgs e)
        {
            if (ModbusManager.modbusChannels[0].ReadMValue(7321, 1)[0])
            {
                ModbusManager.modbusChannels[0].WriteMValue(7321, false);
            }
            else
            {
                ModbusManager.modbusChannels[0].WriteMValue(7321, true);
            }
            DrawLockStatusUpdate();
        }

        private void btnRightDrawLock_Click(object sender, RoutedEventArgs e)
        {
            if (ModbusManager.modbusChannels[0].ReadMValue(7322, 1)[0])
            {
                ModbusManager.modbusChannels[0].WriteMValue(7322, false);
            }
            else
            {
                ModbusManager.modbusChannels[0].WriteMValue(7322, true);
            }
            DrawLockStatusUpdate();
        }

        /// <summary>
        /// Reads each lock bit separately. A set bit shows red with an Off caption; a clear bit
        /// shows the light background with a Lock caption.
        /// </summary>
        private void DrawLockStatusUpdate()
        {
            if (m_AModbusChannel.ReadMValue(7320, 1)[0])
            {
                btnLeftDrawLock.Background = Brushes.Red;
                btnLeftDrawLock.Content = "LeftDraw Off";
            }
            else
            {
                btnLeftDrawLock.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFE8EEF8");
                btnLeftDrawLock.Content = "LeftDraw Lock";
            }

            if (m_AModbusChannel.ReadMValue(7321, 1)[0])
            {
                btnCenterDrawLock.Background = Brushes.Red;
                btnCenterDrawLock.Content = "CenterDraw Off";
            }
            else
            {
                btnCenterDrawLock.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFE8EEF8");
                btnCenterDrawLock.Content = "CenterDraw Lock";
            }

            if (m_AModbusChannel.ReadMValue(7322, 1)[0])
            {
                btnRightDrawLock.Background = Brushes.Red;
                btnRightDrawLock.Content = "RightDraw Off";
            }
            else
            {
                btnRightDrawLock.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFE8EEF8");
                btnRightDrawLock.Content = "RightDraw Lock";
            }
        }

        /// <summary>
        /// Toggles bit 46 by reading and then writing the opposite, and refreshes the button from a
        /// fresh read, as LoadIOSettingFormPLC does on load.
        /// </summary>
        private void btnDoorPass_Click(object sender, RoutedEventArgs e)
        {
            if (ModbusManager.modbusChannels[0].ReadMValue(46, 1)[0])
            {
                ModbusManager.modbusChannels[0].WriteMValue(46, false);
            }
            else
            {
                ModbusManager.modbusChannels[0].WriteMValue(46, true);
            }
            DoorPassStatusUpdate();
        }

        private void DoorPassStatusUpdate()
        {
            if (m_AModbusChannel.ReadMValue(46, 1)[0])
            {
                btnDoorPass.Background = Brushes.Red;
                btnDoorPass.Content = "Door Pass Off";
            }
            else
            {
                btnDoorPass.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFE8EEF8");
                btnDoorPass.Content = "Door Pass On";
            }
        }

        /// <summary>
        /// Stores a parsed temperature in ProcessMonitor.SetTemp and sets bit 70; this method
        /// writes no temperature value to the PLC itself.
        /// </summary>
        private void btnSetTemp_Click(object sender, RoutedEventArgs e)
        {
            double TempToSet;
            if (double.TryParse(tbxSetTemp.Text, out TempToSet))
            {
                ProcessMonitor.SetTemp = TempToSet;
                m_AModbusChannel.WriteMValue(70, true);

            }
            else
            {
                MessageBox.Show("Temperature input error");
            }
        }

        /// <summary>
        /// Handles A and B independently, so a bad A still lets B be saved and two messages can
        /// appear. Each value is stored in ProcessMonitor and written to the PLC times 100,
        /// truncated: 1.239 becomes 123 and reads back as 1.23.
        /// </summary>
        private void btnSetTempCoe_Click(object sender, RoutedEventArgs e)
        {
            double CoeA;
            if (double.TryParse(tbxTempCoeA.Text, out CoeA))
            {
                ProcessMonitor.TempCoeA = CoeA;
                int DataToWrite = (int)(CoeA * 100);
                m_AModbusChannel.WriteParam(7908, DataToWrite);
            }
            else
            {
                MessageBox.Show("Temperature coeA error");
            }
            double CoeB;
            if (double.TryParse(tbxTempCoeB.Text, out CoeB))
            {
                ProcessMonitor.TempCoeB = CoeB;
                int DataToWrite = (int)(CoeB * 100);
                m_AModbusChannel.WriteParam(7910, DataToWrite);
            }
            else
            {
                MessageBox.Show("Temperature coeB error");
            }
        }

        /// <summary>
        /// Encrypts the plain-text files of each folder in turn, with paths relative to the current
        /// directory. A missing folder throws, and the later folders are skipped.
        /// </summary>
        private void btnEncrypt_Click(object sender, RoutedEventArgs e)
        {

            EncryptDic("Product_Recipe", ".rsp");
            EncryptDic("Manual_Recipe", ".rsp");
            EncryptDic("Abort", ".rsp");
            EncryptDic("C-code Command\\Group API", ".rsp");
            EncryptDic("C-code Command\\Sub API", ".rsp");
            EncryptDic("C-code Command\\volume API", ".rsp");
            EncryptDic("C-code Command\\Wash API", ".rsp");
            EncryptDic("Product_Recipe\\Parameter File", ".prm");


        }

        /// <summary>
        /// For each *.txt file, reads the file as Big5, encrypts the whole text and writes it
        /// beside the source under the same base name with the given extension, overwriting any
        /// older copy. For example, A.txt produces A.rsp, and A.txt is left in place. The output is
        /// Base64 text, so the writer's default encoding does not alter it.
        /// </summary>
        private void EncryptDic(string DicPath, string ext)
        {
            DirectoryInfo folder = new DirectoryInfo(DicPath);
            foreach (FileSystemInfo file in folder.GetFiles("*.txt"))
            {
                StreamReader reader = new StreamReader(file.FullName, Encoding.GetEncoding("big5"));
                string szContent = reader.ReadToEnd();
                string szEncryptContent = StringEncrypt.aesEncryptBase64(szContent);
                reader.Close();
                string szFileName = Path.GetFileNameWithoutExtension(file.Name) + ext;
                StreamWriter wr = new StreamWriter(Path.Combine(DicPath, szFileName));
                wr.Write(szEncryptContent);
                wr.Close();
            }
        }

        /// <summary>
        /// Opens a .rsp or .prm file and remembers its path for btnSaveRecipe_Click. It then
        /// decrypts the file and shows the text as a single paragraph, replacing the previous
        /// document.
        /// </summary>
        private void btnSelectRecipe_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = System.Environment.CurrentDirectory + "\\Product_Recipe";
            openFileDialog.Title = "Select File";
            openFileDialog.Filter = "Recipe or Param(*.rsp,*.prm)|*.rsp;*.prm";
            if (openFileDialog.ShowDialog() == true)
            {
                m_szEditFileName = openFileDialog.FileName;
                StreamReader reader = new StreamReader(openFileDialog.FileName, Encoding.GetEncoding("big5"));
                string szContent = StringEncrypt.aesDecryptBase64(reader.ReadToEnd());
                reader.Close();
                rtbRecipeData.Document.Blocks.Clear();
                rtbRecipeData.Document.Blocks.Add(new Paragraph(new Run(szContent)));
            }
        }

        /// <summary>
        /// Encrypts the whole editor text and overwrites the file last opened by
        /// btnSelectRecipe_Click.
        /// </summary>
        private void btnSaveRecipe_Click(object sender, RoutedEventArgs e)
        {
            if (m_szEditFileName == null) return;
            StreamWriter wr = new StreamWriter(m_szEditFileName);
            TextRange textRange = new TextRange(
            // TextPointer to the start of content in the RichTextBox.
            rtbRecipeData.Document.ContentStart,
            // TextPointer to the end of content in the RichTextBox.
            rtbRecipeData.Document.ContentEnd
            );
            string szEncryptContent = StringEncrypt.aesEncryptBase64(textRange.Text);
            wr.Write(szEncryptContent);
            wr.Close();

        }

        /// <summary>
        /// Saves the editor text unencrypted, appending .txt to whatever name is chosen, so picking
        /// notes.txt writes notes.txt.txt. A cancelled dialog leaves FileName empty, and nothing is
        /// written.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            TextRange textRange = new TextRange(
            // TextPointer to the start of content in the RichTextBox.
            rtbRecipeData.Document.ContentStart,
            // TextPointer to the end of content in the RichTextBox.
            rtbRecipeData.Document.ContentEnd
            );

            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.ShowDialog();

            if (saveFile.FileName != null && saveFile.FileName != "")
            {
                StreamWriter wr = new StreamWriter(saveFile.FileName + ".txt");

                wr.Write(textRange.Text);
                wr.Close();
            }
        }

        /// <summary>
        /// Shows the concentration and the two ratios for the selected slot, as returned by
        /// AzoneReport.CollectSingleOpticsData. The concentration label is cleared first so an
        /// early return does not leave an older value; the ratio labels are not cleared.
        /// </summary>
        private void btnReadConcentrate_Click(object sender, RoutedEventArgs e)
        {
            lblConcentrateResult.Content = "-";
            if (cbxSlotSelect.SelectionBoxItem == "")
            {
                MessageBox.Show("Select slot");
                return;
            }
            // int.Parse throws if the selected item's text is not a whole number, and nothing here
            // catches it.
            int nSlotNo = int.Parse(cbxSlotSelect.SelectionBoxItem.ToString());
            SampleData data = AzoneReport.CollectSingleOpticsData(nSlotNo);
            lblConcentrateResult.Content = data.SampleConcentration;
            lblConcentrateResult260over230.Content = data.Ratio260To230;
            lblConcentrateResult260over280.Content = data.Ratio260To280;
        }

        /// <summary>
        /// Fills X positions from offsets in MechnicalSetting\AZoneXAxis.txt. Each line holds a
        /// name and, after the last space, an integer offset; a line without a space maps its name
        /// to a blank offset. The name whose offset is 0 is the reference: its box keeps its value,
        /// and every other box becomes that value plus its own offset, or 0 when its offset is
        /// blank. With lines A, B 0 and C 150 and the B box at 1000, C becomes 1150, A becomes 0
        /// and B stays 1000.
        /// </summary>
        private void btn_AZoneLoadXDefault_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<string, string> dicPositionDefaultOffset = new Dictionary<string, string>();
            //讀取檔案
            StreamReader reader = new StreamReader("MechnicalSetting\\AZoneXAxis.txt");
            string szSpot = "";
            try
            {
                while (!reader.EndOfStream)
                {
                    string szLine = reader.ReadLine();
                    string[] szSplit = szLine.Split(' ');
                    if (szSplit.Length == 1)
                    { dicPositionDefaultOffset.Add(szSplit[0], ""); continue; }
                    // If several lines have offset 0, the last one is the reference. If none does,
                    // szSpot stays empty, no box matches it, and the offsets are added to 0.
                    if (int.Parse(szSplit[szSplit.Length - 1]) == 0)
                    {
                        szSpot = szSplit[0];
                    }
                    // Dictionary.Add throws on a repeated name, and the finally block still closes
                    // the reader.
                    dicPositionDefaultOffset.Add(szSplit[0], szSplit[szSplit.Length - 1]);
                }
            }
            finally
            {
                reader.Close();
            }
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasXPosition);
            int nSpot = 0;
            for (int i = 0; i < lcol.Count; i++)
            {
                if (lcol[i].Name == szSpot)
                {
                    int.TryParse(lcol[i].Text, out nSpot);
                }
            }
            // Boxes are updated one at a time, so a box name missing from the file throws
            // KeyNotFoundException after the earlier boxes have already changed.
            for (int i = 0; i < lcol.Count; i++)
            {
                if (lcol[i].Name == szSpot)
                {
                    continue;
                }
                //在字典找到相對應的offset

                if (dicPositionDefaultOffset[lcol[i].Name] != "")
                {
                    lcol[i].Text = (nSpot + int.Parse(dicPositionDefaultOffset[lcol[i].Name])).ToString();
                }
                else
                {
                    lcol[i].Text = "0";
                }

            }
        }

        /// <summary>
        /// Same procedure for the Y canvas, reading MechnicalSetting\AZoneYAxis.txt.
        /// </summary>
        private void btn_YZoneLoadXDefault_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<string, string> dicPositionDefaultOffset = new Dictionary<string, string>();
            //讀取檔案
            StreamReader reader = new StreamReader("MechnicalSetting\\AZoneYAxis.txt");
            string szSpot = "";
            try
            {
                while (!reader.EndOfStream)
                {
                    string szLine = reader.ReadLine();
                    string[] szSplit = szLine.Split(' ');
                    if (szSplit.Length == 1)
                    { dicPositionDefaultOffset.Add(szSplit[0], ""); continue; }
                    if (int.Parse(szSplit[szSplit.Length - 1]) == 0)
                    {
                        szSpot = szSplit[0];
                    }
                    dicPositionDefaultOffset.Add(szSplit[0], szSplit[szSplit.Length - 1]);
                }
            }
            finally
            {
                reader.Close();
            }
            List<TextBox> lcol = GetChildObjects<TextBox>(CanvasYPosition);
            int nSpot = 0;
            for (int i = 0; i < lcol.Count; i++)
            {
                if (lcol[i].Name == szSpot)
                {
                    int.TryParse(lcol[i].Text, out nSpot);
                }
            }
            for (int i = 0; i < lcol.Count; i++)
            {
                if (lcol[i].Name == szSpot)
                {
                    continue;
                }
                //在字典找到相對應的offset

                if (dicPositionDefaultOffset[lcol[i].Name] != "")
                {
                    lcol[i].Text = (nSpot + int.Parse(dicPositionDefaultOffset[lcol[i].Name])).ToString();
                }
                else
                {
                    lcol[i].Text = "0";
                }

            }
        }
    }
}
