/*
 * Lets the operator enter tube barcodes for up to 48 samples, split into two racks of 24. Members
 * 0–23 use the ER sample and elution boxes, and members 24–47 use the EL boxes; all of these boxes
 * are built in code. The constructor builds the controls, collects them into lists and subscribes
 * to the scanner's static scan and disconnect events. Scanner input is moved onto the UI thread
 * and checked against a PLC counter over Modbus. It is then written into the box held in
 * m_inputTextbox, and EditFinished copies it into SampleSourceData and a PLC slot before moving
 * focus to the next box. Loaded picks the active rack from ProcessMonitor, and Confirm checks that
 * each column is either fully filled or fully blank before leaving the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Net.Sockets;

namespace PCRPrepare
{
    /// <summary>
    /// HandBarcode.xaml 的交互逻辑
    /// </summary>
    public partial class HandBarcode : Page
    {
        /// <summary>
        /// True when the ER rack (members 0–23) is the active one. UpdateUI sets it. It decides
        /// where a scan lands when no box is targeted, which lists Confirm checks, and which rack
        /// Exit and Rescan act on.
        /// </summary>
        private bool m_isERMode;
        /// <summary>
        /// The box the next scan is written into. Focus and mouse-up handlers set it, and the scan
        /// handler falls back to box 0 of the active rack while it is null. Because EditFinished
        /// moves focus on, this field follows the focus from box to box.
        /// </summary>
        private TextBox m_inputTextbox;
        /// <summary>
        /// Scans accepted since the last Rescan. It is incremented before being compared with the
        /// PLC's count, so after a reset the first scan expects the PLC to report 1, the second 2,
        /// and so on.
        /// </summary>
        private int m_nBarcodeIbitCount = 0;
        /// <summary>
        /// Holds the 24 placeholder codes built by InitBackgroundBarcode; a scan equal to any of
        /// them is treated as an empty tube position.
        /// </summary>
        private string[] m_szBackgroundBarcode = new string[24];
        /// <summary>
        /// Each box list holds 24 boxes in the order the Init methods added them: the left column
        /// is indexes 0–11 and the right column 12–23. For EL lists, list index i corresponds to
        /// member i + 24.
        /// </summary>
        private List<TextBox> m_tbxSampleEL;
        private List<TextBox> m_tbxSampleER;
        private List<TextBox> m_tbxElutionEL;
        private List<TextBox> m_tbxElutionER;
        /// <summary>
        /// Holds the 48 round indicator buttons: indexes 0–23 form one column and 24–47 the other.
        /// UpdateUI colours them, and button 0 takes the focus whenever entry leaves the last
        /// usable box.
        /// </summary>
        private List<Button> m_SampleButton;
        /// <summary>
        /// Only its Count is read, by UpdateBarcodeArea, to decide how many boxes of the active
        /// rack to enable.
        /// </summary>
        private List<Button> m_selectedSample = new List<Button>();
        /// <summary>
        /// These four stripe brushes alternate by box number: ZERO is used for even numbers and ONE
        /// for odd. The ENABLE pair is applied at creation and on re-enable, and the DISABLE pair
        /// is applied by TextBox_IsEnabledChanged.
        /// </summary>
        System.Windows.Media.SolidColorBrush TBX_ZERO_ENABLE = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFC9D5E8");
        System.Windows.Media.SolidColorBrush TBX_ONE_ENABLE = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFDBE3F0");
        System.Windows.Media.SolidColorBrush TBX_ZERO_DISABLE = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFA9B0BA");
        System.Windows.Media.SolidColorBrush TBX_ONE_DISABLE = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFB3B8BF");
        /// <summary>
        /// 构造函数
        /// </summary>
        public HandBarcode()
        {
            // Must run first, because the Init methods below fill canvases defined in the markup
            // and look up the circleBtn style in this page's resources.
            InitializeComponent();
            // Buttons and boxes are created before the GetChildObjects calls below, which walk the
            // canvases and would otherwise find nothing.
            InitERELSampleSelectButton();
            
            InitERSampleBarcode();
            InitELSampleBarcode();
            InitERElutionBarcode();
            InitELElutionBarcode();
            InitBackgroundBarcode();
            // The lists are gathered here, after every canvas is populated and before
            // UpdateBarcodeArea indexes into them.
            m_tbxSampleEL = GetChildObjects<TextBox>(CanvasSampleEL);
            m_tbxSampleER = GetChildObjects<TextBox>(CanvasSampleER);
            m_tbxElutionEL = GetChildObjects<TextBox>(CanvasElutionEL);
            m_tbxElutionER = GetChildObjects<TextBox>(CanvasElutionER);
            // Only Button children are collected, so the circleBtn buttons end up in creation
            // order, index 0 through 47.
            m_SampleButton = GetChildObjects<Button>(Convas_SelectSample);
            // At this point m_isERMode is false and m_selectedSample is empty, so this call
            // disables all 24 EL boxes. UpdateUI in the Loaded handler then sets the real state.
            UpdateBarcodeArea();
            // Loaded can fire each time the page enters the visual tree, so mode, enabled boxes
            // and texts are refreshed from shared data on every visit.
            this.Loaded += new RoutedEventHandler(HandBarcode_Loaded);

            // The listen address comes from the appSettings key BarcodeListenIp.
            BarcodeTest.BarcodeFunction.Connect(System.Configuration.ConfigurationManager.AppSettings["BarcodeListenIp"] ?? "192.168.5.99");
            // The scanner events are static and can be raised on a thread other than the UI
            // thread, which is why both handlers check the Dispatcher before touching controls.
            BarcodeTest.BarcodeFunction.ScanBarcodeHappened += new BarcodeTest.BarcodeFunction.ScanBarcodeDelegate(BarcodeFunction_ScanBarcodeHappened);
            BarcodeTest.BarcodeFunction.ScannerDisconnected += new BarcodeTest.BarcodeFunction.ScannerDisconnect(BarcodeFunction_ScannerDisconnected);
        }
        /// <summary>
        /// Delegate used to re-invoke the disconnect handler on the UI thread.
        /// </summary>
        private delegate void BarcodeDisConnectInvoker();
        /// <summary>
        /// Re-enters itself synchronously on the UI thread when raised elsewhere. The message box
        /// appears only while this page is loaded, so a disconnect that happens while another
        /// screen is shown is not reported here.
        /// </summary>
        private void BarcodeFunction_ScannerDisconnected()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new BarcodeDisConnectInvoker(BarcodeFunction_ScannerDisconnected), null);
                return;
            }
            if (this.IsLoaded)
            {
                MessageBox.Show("Barcode DisConnected");
            }
        }
        /// <summary>
        /// Delegate used to re-invoke the scan handler on the UI thread, carrying the scanned text.
        /// </summary>
        private delegate void BarcodeInvoker(string szText);
        /// <summary>
        /// Handles one scan in three steps. It checks the PLC's scan count against the local
        /// counter, writes the text (or "Empty") into the target box, then stores it through
        /// EditFinished and writes false to M value 417. Every exit path, including both early
        /// returns, ends by writing that same false.
        /// </summary>
        private void BarcodeFunction_ScanBarcodeHappened(string text)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new BarcodeInvoker(BarcodeFunction_ScanBarcodeHappened), new object[] { text });
                return;
            }
            // Outside primary-tube mode a scan is not stored, but M value 417 is still written
            // false, as on the other paths.
            if (ProcessMonitor.isBloodTube == false)
            {
                MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(417, false);
                return;
            }

            //1.读取IBITi回信号是否正确
            m_nBarcodeIbitCount++;
            // Reads one word at D address 158. For example, after Rescan both sides are zero, so
            // the first scan makes the local count 1 and the PLC must also report 1. On a mismatch
            // the local count keeps its increment, and only Rescan sets both sides back to zero.
            int nIbit = MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue(158, 1)[0];
            if (nIbit != m_nBarcodeIbitCount)
            {
                //程序错误
                MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(417, false);
                MessageBox.Show("Please Slow Down and ReScan againIbit=" + nIbit + "PC COUNT" + m_nBarcodeIbitCount);
                return;
            }

            //2.本描条码文本和已扫到的条码进行比较,
            if (m_inputTextbox == null)
            {
                // When no box has been focused or clicked yet, the scan goes to box 0 of the rack
                // chosen by m_isERMode.
                m_inputTextbox = m_isERMode ? m_tbxSampleER[0] : m_tbxSampleEL[0];
            }
            if (Array.IndexOf(m_szBackgroundBarcode, text) != -1)
            {
                // m_inputTextbox points at a box set by focus or by a click, or else at the first
                // box of the active rack, as Rescan does. A read equal to one of the 24
                // background barcodes is stored as the text "Empty", which CheckInputIsFinished
                // counts as filled, not as empty.
                m_inputTextbox.Text = "Empty";
            }
            else
            {
                // Any other read is stored exactly as received.
                m_inputTextbox.Text = text;
            }
            //2.1保存条码数据到数据库
            TextBox tbxTemp = m_inputTextbox;
            // EditFinished saves the text and moves focus to the next enabled box. GotFocus then
            // makes that box the new m_inputTextbox, so consecutive scans fill consecutive slots.
            EditFinished(tbxTemp);

            //3.发送已扫到条码回信号
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(417, false);
        }

        /// <summary>
        /// Rebuilds the page for the current run. It sets the layout for primary-tube or normal
        /// mode, enables the rack boxes, reloads texts and raises M value 418 while the page is
        /// shown.
        /// </summary>
        private void HandBarcode_Loaded(object sender, RoutedEventArgs e)
        {
            // The kit barcode box is locked only when a run has finished in ER mode; in every
            // other case it stays editable.
            if (ProcessMonitor.isRunFinished && ProcessMonitor.RunMode == ProcessMonitor.MODE.ER)
            {
                tbx_KitBarcode.IsEnabled = false;
            }
            else
            {
                tbx_KitBarcode.IsEnabled = true;
            }

            // Primary-tube mode hides the elution and kit tabs and shows only the sample tab, plus
            // the rescan button and the auto-scan area.
            if (ProcessMonitor.isBloodTube)
            {
                tab_ElutionBarcode.Visibility = Visibility.Hidden;
                tab_KitBrcode.Visibility = Visibility.Hidden;
                tab_SampleBarcode.Header = "Primary Tube Barcode";
                HandBarcodeTabTable.SelectedIndex = 0;
                btnBloodBarcodeRescan.Visibility = Visibility.Visible;
                CanvasAutoPrimaryScan.Visibility = Visibility.Visible;
                lblBarcodeTitle.Content = "Auto Primary Scan";
            }
            else
            {
                tab_ElutionBarcode.Visibility = Visibility.Visible;
                tab_KitBrcode.Visibility = Visibility.Visible;
                tab_SampleBarcode.Header = "Sample Barcode";
                btnBloodBarcodeRescan.Visibility = Visibility.Hidden;
                CanvasAutoPrimaryScan.Visibility = Visibility.Hidden;
                lblBarcodeTitle.Content = "Manual Scan Barcode";
            }

            // Sets the rack mode and which boxes are enabled before the texts are reloaded from
            // SampleSourceData.
            UpdateUI(ProcessMonitor.TotalSampleNumber, ProcessMonitor.isRunFinished);
            UpdateBarcodeDataFromDataBase();
            // Written true on load; Page_Unloaded writes it back to false.
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(418, true);
        }
        /// <summary>
        /// Chooses the active rack and colours the 48 indicator buttons from the sample count. For
        /// fewer than 25 samples, ER is active with that many boxes. For 25 or more on run sequence
        /// 0 before the run finishes, all 24 ER boxes are active. For 25 or more after the run has
        /// finished, EL is active with count − 24 boxes.
        /// </summary>
        private void UpdateUI(int nTotalBarcodeNumber, Boolean isRunFinished)
        {
            if (nTotalBarcodeNumber < 25)
            {
                //全左
                for (int i = 0; i < nTotalBarcodeNumber; i++)
                {
                    // For example, with 10 samples buttons 0–9 turn yellow, ER boxes 0–9 are
                    // enabled, and the loop at the end whitens buttons 10–47.
                    m_SampleButton[i].Background = Brushes.Yellow;
                }
                m_isERMode = true;
                EnableER(true, nTotalBarcodeNumber);
                EnableEL(false, nTotalBarcodeNumber);
            }

            // For example, with 30 samples buttons 0–23 turn yellow, buttons 24–29 light yellow,
            // and buttons 30–47 white. ER stays active with all 24 boxes, and EL is disabled.
            if ((nTotalBarcodeNumber >= 25) && ProcessMonitor.RunSequence==0 && !isRunFinished)
            {
                //左右都有
                for (int i = 0; i < 24; i++)
                {
                    m_SampleButton[i].Background = Brushes.Yellow;
                }
                for (int i = 24; i < nTotalBarcodeNumber; i++)
                {
                    m_SampleButton[i].Background = Brushes.LightYellow;
                }
                m_isERMode = true;
                EnableER(true, 24 );
                EnableEL(false, nTotalBarcodeNumber);
            }
            // For example, with 30 samples after a finished run, the colours swap: buttons 0–23
            // light yellow and 24–29 yellow. EL becomes active with 30 − 24 = 6 boxes, and ER is
            // disabled.
            if ((nTotalBarcodeNumber >= 25) & isRunFinished)
            {
                int nTotalCount = nTotalBarcodeNumber - 24;
                //左右都有
                for (int i = 0; i < 24; i++)
                {
                    m_SampleButton[i].Background =Brushes.LightYellow;
                }
                for (int i = 24; i < nTotalBarcodeNumber; i++)
                {
                    m_SampleButton[i].Background = Brushes.Yellow;
                }
                m_isERMode = false;
                EnableER(false, 24);
                EnableEL(true, nTotalCount);
            }

            // Any positions beyond the sample count, up to button 47, are shown white. With 48
            // samples this loop does not run.
            for (int i = nTotalBarcodeNumber; i < 48; i++)
            {
                m_SampleButton[i].Background = Brushes.White;
            }
        }
        /// <summary>
        /// Disabling the two ER canvases also turns off every child box's effective IsEnabled,
        /// which fires TextBox_IsEnabledChanged and greys their stripes. That is why the per-box
        /// loops run only in the enable branch.
        /// </summary>
        private void EnableER(Boolean isEnable, int nCount)
        {
            CanvasSampleER.IsEnabled = isEnable;
            CanvasElutionER.IsEnabled = isEnable;
            if (isEnable == false)
            {
                ERBorder.Background = Brushes.LightGray;
                CanvasElutionER.Background = Brushes.Gray;
                CanvasSampleER.Background = Brushes.Gray;
            }
            else
            {
                CanvasElutionER.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFB7C7E1");
                CanvasSampleER.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFB7C7E1");
                ERBorder.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF93ACD2");
                // For example, with nCount 5 boxes 0–4 of both ER lists are enabled and boxes 5–23
                // are disabled.
                for (int i = 0; i < nCount; i++)
                {
                    m_tbxSampleER[i].IsEnabled = isEnable;
                    m_tbxElutionER[i].IsEnabled = isEnable;
                }
                for (int i = nCount; i < m_tbxSampleER.Count; i++)
                {
                    m_tbxSampleER[i].IsEnabled = false;
                    m_tbxElutionER[i].IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Works like EnableER for the EL rack, but also gives active boxes a 1-pixel black border
        /// and removes it from inactive ones. The disable branch changes only the border colour and
        /// leaves the canvas backgrounds unchanged.
        /// </summary>
        private void EnableEL(Boolean isEnable, int nCount)
        {
            CanvasSampleEL.IsEnabled = isEnable;
            CanvasElutionEL.IsEnabled = isEnable;
            if (isEnable == false)
            {
                ELBorder.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF888D96");
            }
            else
            {
                ELBorder.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF93ACD2");
                // For example, with nCount 6 EL boxes 0–5 (members 24–29) are enabled and
                // outlined, and boxes 6–23 are disabled with no border.
                for (int i = 0; i < nCount; i++)
                {
                    m_tbxSampleEL[i].IsEnabled = isEnable;
                    m_tbxElutionEL[i].IsEnabled = isEnable;
                    //添加样本的亮色标记
                    m_tbxSampleEL[i].BorderBrush = Brushes.Black;
                    m_tbxSampleEL[i].BorderThickness = new Thickness(1);
                    m_tbxElutionEL[i].BorderBrush = Brushes.Black;
                    m_tbxElutionEL[i].BorderThickness = new Thickness(1);
                }
                for (int i = nCount; i < m_tbxSampleEL.Count; i++)
                {
                    m_tbxSampleEL[i].IsEnabled = false;
                    m_tbxElutionEL[i].IsEnabled = false;
                    //取消样本的亮色标记
                    m_tbxSampleEL[i].BorderBrush = null;
                    m_tbxSampleEL[i].BorderThickness = new Thickness(0);
                    m_tbxElutionEL[i].BorderBrush = null;
                    m_tbxElutionEL[i].BorderThickness = new Thickness(0);
                }
            }
        }

        /// <summary>
        /// Builds the 48 indicator buttons in two passes. j = 0 creates buttons 0–23 at left 98,
        /// and j = 1 creates buttons 24–47 at left 28. Buttons are stacked 21 pixels apart starting
        /// at top 60; for example, button 5 sits at top 5 × 21 + 60 = 165.
        /// </summary>
        private void InitERELSampleSelectButton()
        {
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 24; i++)
                {
                    Button btn = new Button();
                    btn.Width = 20;
                    btn.Height = 20;
                    btn.BorderThickness = new Thickness(0);
                    btn.Style = (Style)this.Resources["circleBtn"];
                    Canvas.SetTop(btn, i * (btn.Height + 1) + 60);
                    Canvas.SetLeft(btn, 98 - j * 70);
                    btn.Name = "btn_Eslot" + (i + j * (int)24).ToString();
                    btn.BorderBrush = null;
                    Convas_SelectSample.Children.Add(btn);
                }
           }
        }

        /// <summary>
        /// Builds 24 ER sample boxes in two columns of 12, where box number = i + 12j, top = i × 48
        /// and left = 50 + 355j. For example, box 13 (j = 1, i = 1) sits at top 48, left 405, next
        /// to a label at left 355 that reads "14".
        /// </summary>
        private void InitERSampleBarcode()
        {
            // Clearing first means the canvas holds only what this method adds, so GetChildObjects
            // later finds exactly 24 boxes.
            CanvasSampleER.Children.Clear();
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 12; i++)
                {
                    TextBox tbxSamples = new TextBox();
                    tbxSamples.Width = 300;
                    tbxSamples.Height = 48;
                    tbxSamples.KeyDown += new KeyEventHandler(Barcode_KeyDown);
                    tbxSamples.LostFocus += new RoutedEventHandler(Barcode_LostFocus);
                    tbxSamples.GotFocus += new RoutedEventHandler(Barcode_GetFocus);
                    tbxSamples.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(Barcode_PreviewMouseLeftButtonUp);
                    tbxSamples.BorderBrush = null;
                    tbxSamples.BorderThickness = new Thickness(0);
                    tbxSamples.VerticalContentAlignment = VerticalAlignment.Center;
                    // Keeps the stripe colour in step with the box's enabled state.
                    // TextBox_IsEnabledChanged relies on the "tbxSampleER" name prefix set below.
                    tbxSamples.IsEnabledChanged += new DependencyPropertyChangedEventHandler(TextBox_IsEnabledChanged);
                    Canvas.SetTop(tbxSamples, i * tbxSamples.Height);
                    Canvas.SetLeft(tbxSamples, 50 + j * 355);
                    int nIndex = i + j * (int)12;
                    tbxSamples.Name = "tbxSampleER" + nIndex.ToString();
                    // Even-numbered boxes get the darker stripe and odd-numbered boxes the lighter
                    // one.
                    tbxSamples.Background = nIndex % 2 == 0 ? TBX_ZERO_ENABLE : TBX_ONE_ENABLE;
                    CanvasSampleER.Children.Add(tbxSamples);
                }
            }

            // The number labels are added after the boxes. Being Labels, they are skipped by
            // GetChildObjects<TextBox>, so they do not shift the box list indexes.
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 12; i++)
                {
                    Label lblSamples = new Label();
                    lblSamples.Width = 50;
                    lblSamples.Height = 48;
                    Canvas.SetTop(lblSamples, i * lblSamples.Height);
                    Canvas.SetLeft(lblSamples, j * 355);
                    int nIndex = i + j * (int)12;
                    lblSamples.Name = "lblSampleER" + nIndex.ToString();
                    lblSamples.Content = (nIndex + 1).ToString();
                    if (nIndex % 2 == 0)
                    {
                        lblSamples.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFA5B9D9");
                    }
                    else
                    {
                        lblSamples.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF93ACD2");
                    }
                    lblSamples.HorizontalContentAlignment = HorizontalAlignment.Center;
                    lblSamples.VerticalContentAlignment = VerticalAlignment.Center;
                    lblSamples.FontSize = 20;
                    CanvasSampleER.Children.Add(lblSamples);
                }
            }
        }
        /// <summary>
        /// Same layout as the ER sample boxes, but box and label numbers are offset by 24. Boxes
        /// are named tbxSampleEL24–47 and labels show 25–48, while their list indexes stay 0–23.
        /// </summary>
        private void InitELSampleBarcode()
        {
            CanvasSampleEL.Children.Clear();
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 12; i++)
                {
                    TextBox tbxSamples = new TextBox();
                    tbxSamples.Width = 300;
                    tbxSamples.Height = 48;
                    tbxSamples.KeyDown += new KeyEventHandler(Barcode_KeyDown);
                    tbxSamples.LostFocus += new RoutedEventHandler(Barcode_LostFocus);
                    tbxSamples.GotFocus += new RoutedEventHandler(Barcode_GetFocus);
                    tbxSamples.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(Barcode_PreviewMouseLeftButtonUp);
                    tbxSamples.BorderBrush = null;
                    tbxSamples.BorderThickness = new Thickness(0);
                    tbxSamples.IsEnabledChanged += new DependencyPropertyChangedEventHandler(TextBox_IsEnabledChanged);
                    tbxSamples.VerticalContentAlignment = VerticalAlignment.Center;
                    Canvas.SetTop(tbxSamples, i * tbxSamples.Height);
                    Canvas.SetLeft(tbxSamples, 50 + j * 355);
                    // Adding 24, which is even, keeps the stripe parity the same as the list
                    // index's parity.
                    int nIndex = i + j * (int)12 + 24;
                    tbxSamples.Name = "tbxSampleEL" + nIndex.ToString();
                    tbxSamples.Background = nIndex % 2 == 0 ? TBX_ZERO_ENABLE : TBX_ONE_ENABLE;
                    CanvasSampleEL.Children.Add(tbxSamples);
                }
            }
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 12; i++)
                {
                    Label lblSamples = new Label();
                    lblSamples.Width = 50;
                    lblSamples.Height = 48;
                    Canvas.SetTop(lblSamples, i * lblSamples.Height);
                    Canvas.SetLeft(lblSamples, j * 355);
                    int nIndex = i + j * (int)12 + 24;
                    lblSamples.Name = "lblSampleER" + nIndex.ToString();
                    lblSamples.Content = (nIndex + 1).ToString();
                    lblSamples.HorizontalContentAlignment = HorizontalAlignment.Center;
                    lblSamples.VerticalContentAlignment = VerticalAlignment.Center;
                    lblSamples.FontSize = 20;
                    if (nIndex % 2 == 0)
                    {
                        lblSamples.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFA5B9D9");
                    }
                    else
                    {
                        lblSamples.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF93ACD2");
                    }
                    CanvasSampleEL.Children.Add(lblSamples);
                }
            }
        }

        /// <summary>
        /// Builds the 24 ER elution boxes and their labels with the same geometry and numbering as
        /// the ER sample boxes.
        /// </summary>
        private void InitERElutionBarcode()
        {
            CanvasElutionER.Children.Clear();
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 12; i++)
                {
                    TextBox tbxSamples = new TextBox();
                    tbxSamples.Width = 300;
                    tbxSamples.Height = 48;
                    tbxSamples.KeyDown += new KeyEventHandler(Barcode_KeyDown);
                    tbxSamples.LostFocus += new RoutedEventHandler(Barcode_LostFocus);
                    tbxSamples.GotFocus += new RoutedEventHandler(Barcode_GetFocus);
                    tbxSamples.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(Barcode_PreviewMouseLeftButtonUp);
                    tbxSamples.IsEnabledChanged += new DependencyPropertyChangedEventHandler(TextBox_IsEnabledChanged);
                    tbxSamples.BorderBrush = null;
                    tbxSamples.BorderThickness = new Thickness(0);
                    tbxSamples.VerticalContentAlignment = VerticalAlignment.Center;
                    Canvas.SetTop(tbxSamples, i * tbxSamples.Height);
                    Canvas.SetLeft(tbxSamples, 50 + j * 355);
                    int nIndex = i + j * (int)12;
                    tbxSamples.Name = "tbxElutionER" + nIndex.ToString();
                    tbxSamples.Background = nIndex % 2 == 0 ? TBX_ZERO_ENABLE : TBX_ONE_ENABLE;
                    CanvasElutionER.Children.Add(tbxSamples);
                }
            }
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 12; i++)
                {
                    Label lblSamples = new Label();
                    lblSamples.Width = 50;
                    lblSamples.Height = 48;
                    Canvas.SetTop(lblSamples, i * lblSamples.Height);
                    Canvas.SetLeft(lblSamples, j * 355);
                    int nIndex = i + j * (int)12;
                    lblSamples.Name = "lblElutionER" + nIndex.ToString();
                    lblSamples.Content = (nIndex + 1).ToString();
                    lblSamples.HorizontalContentAlignment = HorizontalAlignment.Center;
                    lblSamples.VerticalContentAlignment = VerticalAlignment.Center;
                    lblSamples.FontSize = 20;
                    if (nIndex % 2 == 0)
                    {
                        lblSamples.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFA5B9D9");
                    }
                    else
                    {
                        lblSamples.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF93ACD2");
                    }
                    CanvasElutionER.Children.Add(lblSamples);
                }
            }
        }

        /// <summary>
        /// Builds the 24 EL elution boxes, numbered 24–47 like the EL sample boxes, so their
        /// stripes and labels match.
        /// </summary>
        private void InitELElutionBarcode()
        {
            CanvasElutionEL.Children.Clear();
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 12; i++)
                {
                    TextBox tbxSamples = new TextBox();
                    tbxSamples.Width = 300;
                    tbxSamples.Height = 48;
                    tbxSamples.KeyDown += new KeyEventHandler(Barcode_KeyDown);
                    tbxSamples.LostFocus += new RoutedEventHandler(Barcode_LostFocus);
                    tbxSamples.GotFocus += new RoutedEventHandler(Barcode_GetFocus);
                    tbxSamples.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(Barcode_PreviewMouseLeftButtonUp);
                    tbxSamples.IsEnabledChanged += new DependencyPropertyChangedEventHandler(TextBox_IsEnabledChanged);
                    tbxSamples.BorderBrush = null;
                    tbxSamples.BorderThickness = new Thickness(0);
                    tbxSamples.VerticalContentAlignment = VerticalAlignment.Center;
                    Canvas.SetTop(tbxSamples, i * tbxSamples.Height);
                    Canvas.SetLeft(tbxSamples, 50 + j * 355);
                    int nIndex = i + j * (int)12 + 24;
                    tbxSamples.Name = "tbxElutionEL" + nIndex.ToString();
                    tbxSamples.Background = nIndex % 2 == 0 ? TBX_ZERO_ENABLE : TBX_ONE_ENABLE;
                    CanvasElutionEL.Children.Add(tbxSamples);
                }
            }
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 12; i++)
                {
                    Label lblSamples = new Label();
                    lblSamples.Width = 50;
                    lblSamples.Height = 48;
                    Canvas.SetTop(lblSamples, i * lblSamples.Height);
                    Canvas.SetLeft(lblSamples, j * 355);
                    int nIndex = i + j * (int)12 + 24;
                    lblSamples.Name = "lblElutionER" + nIndex.ToString();
                    lblSamples.Content = (nIndex + 1).ToString();
                    lblSamples.HorizontalContentAlignment = HorizontalAlignment.Center;
                    lblSamples.VerticalContentAlignment = VerticalAlignment.Center;
                    lblSamples.FontSize = 20;
                    if (nIndex % 2 == 0)
                    {
                        lblSamples.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFA5B9D9");
                    }
                    else
                    {
                        lblSamples.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF93ACD2");
                    }
                    CanvasElutionEL.Children.Add(lblSamples);
                }
            }
        }

        /// <summary>
        /// Recovers the box number by stripping the prefix from the box's name and uses its parity
        /// to pick the stripe. For example, "tbxSampleEL31" gives 31, which is odd, so it gets the
        /// ONE brush. Only boxes created by the four Init methods subscribe, and each of their
        /// names carries one of these prefixes.
        /// </summary>
        private void TextBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            string szStaticsString = "";
            if (((TextBox)sender).Name.StartsWith("tbxSampleER"))
            {
                szStaticsString = "tbxSampleER";
            }
            else if (((TextBox)sender).Name.StartsWith("tbxSampleEL"))
            {
                szStaticsString = "tbxSampleEL";
            }
            else if (((TextBox)sender).Name.StartsWith("tbxElutionER"))
            {
                szStaticsString = "tbxElutionER";
            }
            else if (((TextBox)sender).Name.StartsWith("tbxElutionEL"))
            {
                szStaticsString = "tbxElutionEL";
            }
            string szNumber = ((TextBox)sender).Name.Remove(0, szStaticsString.Length);
            int nIndex = int.Parse(szNumber);
            // e.NewValue is the boxed bool, so converting it to a string and parsing it back
            // yields the new enabled state.
            if (bool.Parse(e.NewValue.ToString()) == false)
            {
                ((TextBox)sender).Background = (nIndex % 2 == 0 ? TBX_ZERO_DISABLE : TBX_ONE_DISABLE);
            }
            else
            {
                ((TextBox)sender).Background = (nIndex % 2 == 0 ? TBX_ZERO_ENABLE : TBX_ONE_ENABLE);
            }
        }

        /// <summary>
        /// 初始化背景提示条码
        /// </summary>
        private void InitBackgroundBarcode()
        {
            for (int i = 1; i <= 24; i++)
            {
                if (i < 10)
                {
                    m_szBackgroundBarcode[i - 1] = "00000000000000" + i;
                }
                else
                {
                    m_szBackgroundBarcode[i - 1] = "0000000000000" + i;
                }
            }
        }
        /// <summary>
        /// Copies the box text into SampleSourceData when the box loses focus, with no PLC write
        /// and no focus change. The list position gives the member, with EL positions offset by 24;
        /// in primary-tube mode sample boxes write BloodTubeBarcode instead of SampleBarcode.
        /// </summary>
        private void Barcode_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbx = (TextBox)sender;
            if (m_tbxSampleER.IndexOf(tbx) != -1)
            {
                int nIndex = m_tbxSampleER.IndexOf(tbx);
                if (ProcessMonitor.isBloodTube)
                {
                    SampleSourceData.Members[nIndex].BloodTubeBarcode = tbx.Text;
                }
                else
                {
                    SampleSourceData.Members[nIndex].SampleBarcode = tbx.Text;
                }
            }
            else if (m_tbxElutionER.IndexOf(tbx) != -1)
            {
                int nIndex = m_tbxElutionER.IndexOf(tbx);
                SampleSourceData.Members[nIndex].ElutionBarcode = tbx.Text;
            }
            else if (m_tbxSampleEL.IndexOf(tbx) != -1)
            {
                int nIndex = m_tbxSampleEL.IndexOf(tbx);
                if (ProcessMonitor.isBloodTube)
                {
                    SampleSourceData.Members[nIndex + 24].BloodTubeBarcode = tbx.Text;
                }
                else
                {
                    SampleSourceData.Members[nIndex + 24].SampleBarcode = tbx.Text;
                }
            }
            else if (m_tbxElutionEL.IndexOf(tbx) != -1)
            {
                int nIndex = m_tbxElutionEL.IndexOf(tbx);
                SampleSourceData.Members[nIndex + 24].ElutionBarcode = tbx.Text;
            }
        }

        /// <summary>
        /// Clicking a box makes it the scan target and selects its text, so the next scan or typed
        /// entry replaces the text rather than appending to it.
        /// </summary>
        private void Barcode_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_inputTextbox = (TextBox)sender;
            ((TextBox)sender).Select(0, ((TextBox)sender).Text.Length);
        }

        /// <summary>
        /// Focus by keyboard or code, including EditFinished moving on, likewise makes the box the
        /// scan target and selects its text.
        /// </summary>
        private void Barcode_GetFocus(object sender, RoutedEventArgs e)
        {
            m_inputTextbox = (TextBox)sender;
            ((TextBox)sender).Select(0, ((TextBox)sender).Text.Length);
        }

        /// <summary>
        /// Only the Return key commits a manual entry; other keys pass through to the TextBox
        /// unchanged.
        /// </summary>
        private void Barcode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            TextBox tbx = (TextBox)sender;
            EditFinished(tbx);
        }
        /// <summary>
        /// 笔输入条码按下Enter跳转事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbx_KitBarcode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            TextBox tbx = (TextBox)sender;
            // The kit barcode is stored only when Return is pressed; it is not written to the PLC.
            SampleSourceData.KitBarcode = tbx.Text;

            // Moves focus out of the kit box onto indicator button 0.
            m_SampleButton[0].Focus();
        }
        /// <summary>
        /// Walks the visual tree depth-first. Each match is added before its own descendants, and
        /// the walk also descends into matches, so nested elements of the same type are collected
        /// too. The loop bound "&lt;= count − 1" covers the same children as "&lt; count".
        /// </summary>
        public static List<T> GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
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
        /// <summary>
        /// Enables the first m_selectedSample.Count boxes of the active rack, in both its sample
        /// and elution lists, and disables the rest. With a count of 0, all 24 boxes are disabled.
        /// </summary>
        private void UpdateBarcodeArea()
        {
            int nCount = m_selectedSample.Count;
            if (m_isERMode)
            {
                for (int i = 0; i < nCount; i++)
                {
                    m_tbxSampleER[i].IsEnabled = true;
                    m_tbxElutionER[i].IsEnabled = true;
                }
                for (int i = nCount; i < m_tbxElutionER.Count; i++)
                {
                    m_tbxSampleER[i].IsEnabled = false;
                    m_tbxElutionER[i].IsEnabled = false;
                }
            }
            else
            {
                for (int i = 0; i < nCount; i++)
                {
                    m_tbxSampleEL[i].IsEnabled = true;
                    m_tbxElutionEL[i].IsEnabled = true;
                }
                for (int i = nCount; i < m_tbxElutionEL.Count; i++)
                {
                    m_tbxSampleEL[i].IsEnabled = false;
                    m_tbxElutionEL[i].IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Discards the entries of the active rack before returning to the parameter screen. In ER
        /// mode the member loops cover every member, including indexes 24 and up. The EL loops
        /// start at 24. Only the ER normal-mode branch clears the kit barcode.
        /// </summary>
        private void btnBarcodeExit_Click(object sender, RoutedEventArgs e)
        {
            if (m_isERMode)
            {
                if (ProcessMonitor.isBloodTube)
                {
                    ClearTextBoxListData(m_tbxSampleER);
                    for (int i = 0; i < SampleSourceData.Members.Count; i++)
                    {
                        SampleSourceData.Members[i].BloodTubeBarcode = "";
                    }
                }
                else
                {
                    ClearTextBoxListData(m_tbxElutionER);
                    ClearTextBoxListData(m_tbxSampleER);
                    for (int i = 0; i < SampleSourceData.Members.Count; i++)
                    {
                        SampleSourceData.Members[i].SampleBarcode = null;
                        SampleSourceData.Members[i].ElutionBarcode = null;
                    }
                    tbx_KitBarcode.Text = "";
                    SampleSourceData.KitBarcode = "";
                }
            }
            else
            {
                if (ProcessMonitor.isBloodTube)
                {
                    ClearTextBoxListData(m_tbxSampleEL);
                    for (int i = 24; i < SampleSourceData.Members.Count; i++)
                    {
                        SampleSourceData.Members[i].BloodTubeBarcode = null;
                    }
                }
                else
                {
                    ClearTextBoxListData(m_tbxElutionEL);
                    ClearTextBoxListData(m_tbxSampleEL);
                    for (int i = 24; i < SampleSourceData.Members.Count; i++)
                    {
                        SampleSourceData.Members[i].SampleBarcode = null;
                        SampleSourceData.Members[i].ElutionBarcode = null;
                    }
                }
            }
            // Navigates away whichever branch ran; nothing is written to the PLC here.
            ScreenManager.ToAZoneParamSelect();
        }
        private void ClearTextBoxListData(List<TextBox> textBoxes)
        {
            for (int i = 0; i < textBoxes.Count; i++)
            {
                textBoxes[i].Text = "";
            }
        }
        /// <summary>
        /// Clears all four box lists, then refills them from SampleSourceData.Members. Members 0–23
        /// go to ER boxes and members 24 and up go to EL box i − 24, so the loops index correctly
        /// only while Members.Count is at most 48.
        /// </summary>
        private void UpdateBarcodeDataFromDataBase()
        {
            ClearTextBoxListData(this.m_tbxSampleER);
            ClearTextBoxListData(this.m_tbxSampleEL);
            ClearTextBoxListData(this.m_tbxElutionER);
            ClearTextBoxListData(this.m_tbxElutionEL);
            if (ProcessMonitor.isBloodTube)
            {
                for (int i = 0; i < SampleSourceData.Members.Count; i++)
                {
                    if (i < 24)
                    {
                        // In primary-tube mode only the sample boxes are filled, from
                        // BloodTubeBarcode; the elution boxes stay blank.
                        m_tbxSampleER[i].Text = SampleSourceData.Members[i].BloodTubeBarcode;
                    }
                    else
                    {
                        m_tbxSampleEL[i - 24].Text = SampleSourceData.Members[i].BloodTubeBarcode;
                    }
                }
            }
            else
            {
                for (int i = 0; i < SampleSourceData.Members.Count; i++)
                {
                    if (i < 24)
                    {
                        m_tbxSampleER[i].Text = SampleSourceData.Members[i].SampleBarcode;
                        m_tbxElutionER[i].Text = SampleSourceData.Members[i].ElutionBarcode;
                    }
                    else
                    {
                        m_tbxSampleEL[i - 24].Text = SampleSourceData.Members[i].SampleBarcode;
                        m_tbxElutionEL[i - 24].Text = SampleSourceData.Members[i].ElutionBarcode;
                    }
                }
                // The kit barcode is restored only outside primary-tube mode.
                tbx_KitBarcode.Text = SampleSourceData.KitBarcode;
            }
        }
        /// <summary>
        /// Checks the sample and elution columns of the active rack separately and prefixes "*" to
        /// the header of each failing tab. Only when both columns pass does it mark the sample
        /// barcodes finished and leave the page.
        /// </summary>
        private void btnHandBarcodeConfirm_Click(object sender, RoutedEventArgs e)
        {
            bool bSampleFlag, bElutionFlag;
            //Sample check
            if (m_isERMode)
            {
                bSampleFlag = CheckInputIsFinished(m_tbxSampleER);
                bElutionFlag = CheckInputIsFinished(m_tbxElutionER);
            }
            else
            {
                bSampleFlag = CheckInputIsFinished(m_tbxSampleEL);
                bElutionFlag = CheckInputIsFinished(m_tbxElutionEL);
            }
            if (bSampleFlag == false)
            {
                if (ProcessMonitor.isBloodTube)
                {
                    tab_SampleBarcode.Header = "*Primary Tube Barcode";
                }
                else
                {
                    tab_SampleBarcode.Header = "*Sample Barcode";
                }
            }
            else
            {
                if (ProcessMonitor.isBloodTube)
                {
                    tab_SampleBarcode.Header = "Primary Tube Barcode";
                }
                else
                {
                    tab_SampleBarcode.Header = "Sample Barcode";
                }
            }

            if (bElutionFlag == false)
            {
                tab_ElutionBarcode.Header = "*Elution Barcode";
            }
            else
            {
                tab_ElutionBarcode.Header = "Elution Barcode";
            }
            if (bElutionFlag == false || bSampleFlag == false)
            {
                MessageBox.Show("Please check Manual Barcode Scan and Auto Primary Tube Scan to make sure tube numbers match.");
                return;
            }
            ProcessMonitor.isSampleBarcodeFinished = true;
            ScreenManager.ToAZoneParamSelect();
        }
        /// <summary>
        /// Returns true when every enabled box has text and false at the first empty enabled box;
        /// disabled boxes are skipped.
        /// </summary>
        private bool CheckAllInputFinished(List<TextBox> textBoxes)
        {
            for (int i = 0; i < textBoxes.Count; i++)
            {
                if (!textBoxes[i].IsEnabled)
                {
                    continue;
                }
                if (textBoxes[i].Text == "")
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 如果所有输入都正确返回true否则返回false
        /// </summary>
        /// <param name="textBoxes"></param>
        /// <returns></returns>
        private bool CheckInputIsFinished(List<TextBox> textBoxes)
        {
            int nHasInput = 0, nEmptyInput = 0;
            for (int i = 0; i < textBoxes.Count; i++)
            {
                if (!textBoxes[i].IsEnabled)
                {
                    continue;
                }
                if (textBoxes[i].Text != "")
                {
                    nHasInput++;
                }
                else
                {
                    nEmptyInput++;
                }
            }
            if (nHasInput == 0 || nEmptyInput == 0)
            {
                return true;
            }
            return false;
        }
        // 编辑结束
        private void EditFinished(TextBox textBox)
        {
            // 是那一组tbx
            if (m_tbxSampleER.IndexOf(textBox) != -1)
            {
                int nIndex = m_tbxSampleER.IndexOf(textBox);
                if (ProcessMonitor.isBloodTube)
                {
                    SampleSourceData.Members[nIndex].BloodTubeBarcode = textBox.Text;
                }
                else
                {
                    SampleSourceData.Members[nIndex].SampleBarcode = textBox.Text;
                }
                SaveBarcodeToPLC(nIndex, textBox.Text);
                // The short-circuit || checks the last index before reading nIndex + 1, so box 23
                // never indexes past the end. Focus falls back to button 0 when the next box is
                // disabled or this is the last box.
                if (nIndex == (m_tbxSampleER.Count - 1) || m_tbxSampleER[nIndex + 1].IsEnabled == false)
                {
                    m_SampleButton[0].Focus();
                }
                else
                    m_tbxSampleER[nIndex + 1].Focus();
            }
            else if (m_tbxElutionER.IndexOf(textBox) != -1)
            {
                int nIndex = m_tbxElutionER.IndexOf(textBox);
                SampleSourceData.Members[nIndex].ElutionBarcode = textBox.Text;
                SaveBarcodeToPLC(nIndex, textBox.Text);
                if (nIndex == (m_tbxElutionER.Count - 1) || m_tbxElutionER[nIndex + 1].IsEnabled == false)
                {
                    m_SampleButton[0].Focus();
                }
                else
                    m_tbxElutionER[nIndex + 1].Focus();
            }
            else if (m_tbxSampleEL.IndexOf(textBox) != -1)
            {
                // For example, EL sample box 5 writes member 29 and PLC slot 29, then focuses EL
                // sample box 6 if it is enabled.
                int nIndex = m_tbxSampleEL.IndexOf(textBox);
                if (ProcessMonitor.isBloodTube)
                {
                    SampleSourceData.Members[nIndex + 24].BloodTubeBarcode = textBox.Text;
                }
                else
                {
                    SampleSourceData.Members[nIndex + 24].SampleBarcode = textBox.Text;
                }
                SaveBarcodeToPLC(nIndex + 24, textBox.Text);
                if (nIndex == (m_tbxSampleEL.Count - 1) || m_tbxSampleEL[nIndex + 1].IsEnabled == false)
                {
                    m_SampleButton[0].Focus();
                }
                else
                    m_tbxSampleEL[nIndex + 1].Focus();
            }
            else if (m_tbxElutionEL.IndexOf(textBox) != -1)
            {
                int nIndex = m_tbxElutionEL.IndexOf(textBox);
                SampleSourceData.Members[nIndex + 24].ElutionBarcode = textBox.Text;
                SaveBarcodeToPLC(nIndex + 24, textBox.Text);
                if (nIndex == (m_tbxElutionEL.Count - 1) || m_tbxElutionEL[nIndex + 1].IsEnabled == false)
                {
                    m_SampleButton[0].Focus();
                }
                else
                    m_tbxElutionEL[nIndex + 1].Focus();
            }
        }

        /// <summary>
        /// Lowers the M value 418 that the Loaded handler raised.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(418, false);
        }
        /// <summary>
        /// 允许毛细管采血管条码重新扫描
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBloodBarcodeRescan_Click(object sender, RoutedEventArgs e)
        {
            if (m_isERMode)
            {
                m_tbxSampleER[0].Focus();
            }
            else
            {
                m_tbxSampleEL[0].Focus();
            }
            MODBUSTest.ModbusManager.modbusChannels[0].WriteDValue(158, 0);
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(417, false);
            m_nBarcodeIbitCount = 0;
        }

        /// <summary>
        /// Tube nIndex (0 to 47) has its own 10-word slot (20 ASCII characters) from
        /// DeviceChannel.D_Address.BARCODE_DATA: D5400 + 10 * nIndex, so the 48 slots end at D5879,
        /// below OPTICS_COEFFICIENT (D5900).
        /// </summary>
        private void SaveBarcodeToPLC(int nIndex, string szData)
        {
            // Only EditFinished calls this, always with the absolute member index, so ER and EL
            // boxes never share a slot.
            MODBUSTest.ModbusManager.modbusChannels[0].WriteStringToD((int)MODBUSTest.DeviceChannel.D_Address.BARCODE_DATA + nIndex * 10, 10, szData);
        }
    }
}
