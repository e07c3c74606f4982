/*
 * Code-behind for a WPF page that sets up zone B in one of four page types: Normal, ELER,
 * Serial_Dilute and Constant_Dilute. The constructor builds empty tables and Normal tray defaults,
 * then stores the requested type in m_PageType. Assigning PageType runs SwitchToMode, which
 * reloads tray defaults when the type changes and rebuilds the tab group and panel visibility for
 * the new type. ToFinalReport reads the same m_PageType to choose which canvases go into the
 * report. LoadBZoneSetting pulls saved settings from an XML file and hands them to
 * UpdateFileToBzone.
 */
using MODBUSTest;
using PLCCommunicateTool;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Xml;

namespace PCRPrepare
{
    /// <summary>
    /// BZonePage.xaml 的交互逻辑
    /// </summary>
    public partial class BZonePage : Page
    {
        private DragType m_dragType;
        private Canvas m_DropCanvas;

        /// <summary>
        /// Per-sample colours; the constructor fills this through InitSampleColor before any table
        /// is drawn.
        /// </summary>
        private List<SolidColorBrush> m_SampleBrushes;

        #region 检测每个区域是否设定完毕

        string m_szSelectStandardTubeType;
        string m_szSelectPositiveTubeType;
        string m_szSelectNegativeTubeType;
        string m_szSelectNTCTubeType;
        string m_szSelectSampleTubeType;

        private string m_SelectedTrayName;

        private FX35ModbusCommunicateChannel m_AModbusChannel;
        private FX35ModbusCommunicateChannel m_BModbusChannel;

        ScreenManager.BPageType m_PageType;
        #endregion

        #region 初始化

        private int m_nSampleNumber = 0;
        private int m_nNTCNumber = 0;
        private int m_nReapeatTime = 0;
        private int m_nStandardNumber = 0;
        private int m_nPositiveControlNumber = 0;
        private int m_nNegativeControlNumber = 0;

        private int m_nTotalSampleCount = 0;
        /// <summary>
        /// Both tray selection indexes start at -1, while the count fields above start at 0.
        /// </summary>
        private int m_nTipTraySelectIndex = -1;
        private int m_nPrepareSTraySelectIndex = -1;

        #region 对应Tay行列
        /// <summary>
        /// Starts empty here and is populated later by InitCanvas in the constructor.
        /// </summary>
        private List<Canvas> m_Canvas = new List<Canvas>();//deck
        #endregion

        bool m_isPreMixChanged = false;

        #region Preview - get/set tray
        /// <summary>
        /// ColorConverter.ConvertFromString returns object, so the cast to Color is required; each
        /// page instance creates its own set of these four brushes from fixed ARGB strings.
        /// </summary>
        SolidColorBrush BRUSH_SELECTAREA = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF819DCA"));
        SolidColorBrush BRUSH_UNSELECTAREA = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFB7C7E1"));

        SolidColorBrush BRUSH_PREVIEW_TRAYSET = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF003C96"));
        SolidColorBrush BRUSH_PREVIEW_TRAY_UNSET = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFC9D5E8"));
        #endregion

        #region Run Page合理性

        /// <summary>
        /// Starts at PreMixMode.None until a premix mode is chosen elsewhere on the page.
        /// </summary>
        private PreMixMode m_currentPremixMode = PreMixMode.None;

        #endregion

        #region 置换Tip和液槽（用于向导模式）

        /// <summary>
        /// Starts at TubeUsage.NotDefine, meaning no tube swap is pending.
        /// </summary>
        private TubeUsage m_changeTube = TubeUsage.NotDefine;

        #endregion

        #endregion

        /// <summary>
        /// 专门处理PR的初始界面
        /// </summary>
        /// <param name="bzonePageType"></param>
        public BZonePage(ScreenManager.BPageType bzonePageType)
        {
            // The requested type is stored before any loading, yet the tray calls below always
            // load Normal data. For example, a page built as ELER holds Normal tray defaults, and
            // a later PageType = ELER does not reload them, because SwitchToMode sees no change of
            // type.
            m_PageType = bzonePageType;

            // InitializeComponent must run first, because every call below uses named elements
            // from the XAML.
            InitializeComponent();
            ConnectLayoutEvents();

            InitSampleColor();

            //两个界面公用的初始化
            InitTable(0, 0, 0, 0, 0);
            // Both tables are built with zero counts, so the page starts with no samples laid out.
            InitDiluteTable(0);
            GetTrayDataFromDicAndSetDefaultTray(ScreenManager.BPageType.Normal);
            GetTrayDataFromDicAndSetDefaultTrayToTreeView(ScreenManager.BPageType.Normal);
            InitReactionSetting();
            InitCanvas();

            //初始值通知用
            m_AModbusChannel = ModbusManager.modbusChannels[0];
            m_BModbusChannel = ModbusManager.modbusChannels[0];

            //event
            BZoneProcessMonitor.Finished += BZoneProcessMonitor_Finished;

            // The volume calculator is initialised after the page tables and canvases have been
            // built.
            BZoneFunctionProcessor.InitVolumeCalculator();

            // Set last, so ScreenManager records the type only once the page is fully built.
            ScreenManager.BPageCurrentType = bzonePageType;
        }

        public ScreenManager.BPageType PageType
        {
            // Reading gives the stored field, while writing goes through SwitchToMode, so every
            // assignment also rebuilds tabs and visibility even when the value is unchanged.
            get { return m_PageType; }
            set { SwitchToMode(value); }
        }

        /// <summary>
        /// 输出B区报告
        /// </summary>
        public void ToFinalReport()
        {
            // This branches on m_PageType, the same type the report receives. Any type not
            // listed here produces no report.
            switch (m_PageType)
            {
                // These three types share one report layout: the four reaction canvases A to D, in
                // that order, plus Canvas_Sample.
                case ScreenManager.BPageType.Normal:
                case ScreenManager.BPageType.ELER:
                case ScreenManager.BPageType.Constant_Dilute:
                    List<Canvas> cs = new List<Canvas>();
                    cs.Add(ReactionATable);
                    cs.Add(ReactionBTable);
                    cs.Add(ReactionCTable);
                    cs.Add(ReactionDTable);
                    ScreenManager.ToBZoneReport(this.m_PageType, cs, Canvas_Sample, Canvas_TipSetting, Canvas_TraySetting, Canvas_ELER, Canvas_PremixMeasure);
                    break;
                case ScreenManager.BPageType.Serial_Dilute:
                    // Serial_Dilute has no reaction canvas list, so null is passed, and
                    // Canvas_DiluteSample replaces Canvas_Sample.
                    ScreenManager.ToBZoneReport(this.m_PageType, null, Canvas_DiluteSample, Canvas_TipSetting, Canvas_TraySetting, Canvas_ELER, Canvas_PremixMeasure);
                    break;
            }
        }

        /// <summary>
        /// 转换模式
        /// </summary>
        /// <param name="bzonePageType">页面类型</param>
        private void SwitchToMode(ScreenManager.BPageType bzonePageType)
        {
            // The comparison must use the old m_PageType, so this check has to come before the
            // assignment below; with the order swapped, tray defaults would never be reloaded on a
            // change.
            if (m_PageType != bzonePageType)
            {
                GetTrayDataFromDicAndSetDefaultTray(bzonePageType);
                GetTrayDataFromDicAndSetDefaultTrayToTreeView(bzonePageType);
            }

            // A type not matched in the switch still updates the field and tray data, but leaves
            // the tabs and panels as they were.
            m_PageType = bzonePageType;

            switch (bzonePageType)
            {
                //用于稀释
                case ScreenManager.BPageType.Serial_Dilute:
                    // The tab group is cleared and refilled on every switch, so the tab order is
                    // exactly the order of the Add calls. Serial_Dilute uses tabBZoneSerialSample
                    // and has no assay tab.
                    tabGroupBZoneSettings.Items.Clear();
                    tabGroupBZoneSettings.Items.Add(tabBZoneSerialSample);
                    tabGroupBZoneSettings.Items.Add(tabBZonePremix);
                    tabGroupBZoneSettings.Items.Add(tabBZoneDeckLayout);
                    tabGroupBZoneSettings.Items.Add(tabBZoneExcute);
                    tabGroupBZoneSettings.Items.Add(tabBZonePreRunReport);

                    DiluteOutput.Visibility = Visibility.Visible;
                    cbx_SampleNumber.IsEnabled = true;

                    //隐藏状态
                    btnBackToAZone.Visibility = Visibility.Hidden;
                    ABStatus.Visibility = Visibility.Hidden;

                    //显示状态
                    Rec_Output.Visibility = Visibility.Visible;
                    Canvas_PreMixCheck.Visibility = Visibility.Visible;
                    // Dilute mode shows the water setup panel in place of the premix setup panel.
                    CanvasDiluteWaterSetup.Visibility = Visibility.Visible;
                    CanvasPremixSetup.Visibility = Visibility.Hidden;
                    CanvasDiluteSame.Visibility = Visibility.Hidden;

                    lblBZoneModeTitle.Content = "Dilute Setup";
                    break;
                //测定模式
                case ScreenManager.BPageType.Normal:
                    tabGroupBZoneSettings.Items.Clear();
                    tabGroupBZoneSettings.Items.Add(tabBZoneSample);
                    tabGroupBZoneSettings.Items.Add(tabBZonePremix);
                    tabGroupBZoneSettings.Items.Add(tabBZoneAssay);
                    tabGroupBZoneSettings.Items.Add(tabBZoneDeckLayout);
                    tabGroupBZoneSettings.Items.Add(tabBZoneExcute);
                    tabGroupBZoneSettings.Items.Add(tabBZonePreRunReport);

                    // Normal is the only type here that hides Canvas_ELER.
                    Canvas_ELER.Visibility = Visibility.Hidden;
                    DiluteOutput.Visibility = Visibility.Hidden;
                    cbx_SampleNumber.IsEnabled = true;

                    //隐藏状态
                    btnBackToAZone.Visibility = Visibility.Hidden;
                    ABStatus.Visibility = Visibility.Hidden;

                    //显示状态
                    Rec_Output.Visibility = Visibility.Visible;
                    Canvas_PreMixCheck.Visibility = Visibility.Visible;
                    CanvasDiluteWaterSetup .Visibility= Visibility.Hidden;
                    CanvasPremixSetup.Visibility = Visibility.Visible;
                    CanvasDiluteSame.Visibility = Visibility.Hidden;

                    lblBZoneModeTitle.Content = "Assay Setup";
                    break;
                //快速筛查模式
                case ScreenManager.BPageType.ELER:
                    tabGroupBZoneSettings.Items.Clear();
                    tabGroupBZoneSettings.Items.Add(tabBZoneSample);
                    tabGroupBZoneSettings.Items.Add(tabBZonePremix);
                    tabGroupBZoneSettings.Items.Add(tabBZoneAssay);
                    tabGroupBZoneSettings.Items.Add(tabBZoneDeckLayout);
                    tabGroupBZoneSettings.Items.Add(tabBZoneExcute);
                    tabGroupBZoneSettings.Items.Add(tabBZonePreRunReport);

                    // ELER and Constant_Dilute hide both pre-sample views; no case in this method
                    // sets them visible again.
                    Pre_Sample_24.Visibility = Visibility.Hidden;
                    Pre_Sample_48.Visibility = Visibility.Hidden;

                    DiluteOutput.Visibility = Visibility.Hidden;
                    // Here the sample count is driven by ProcessMonitor rather than by the user,
                    // so the combo box is locked.
                    cbx_SampleNumber.IsEnabled = false;

                    // The combo box index is zero-based, so for example 8 samples select index 7.
                    // A count of 0 or less leaves the current selection alone, so the index never
                    // goes to -1.
                    if (ProcessMonitor.TotalSampleNumber > 0)
                    {
                        cbx_SampleNumber.SelectedIndex = ProcessMonitor.TotalSampleNumber - 1;
                    }

                    Canvas_ELER.Visibility = Visibility.Visible;

                    //A/B界面切换相关
                    btnBackToAZone.Visibility = Visibility.Visible;
                    ABStatus.Visibility = Visibility.Visible;

                    //显示状态
                    Rec_Output.Visibility = Visibility.Visible;
                    Canvas_PreMixCheck.Visibility = Visibility.Visible;
                    CanvasDiluteWaterSetup.Visibility = Visibility.Hidden;
                    CanvasPremixSetup.Visibility = Visibility.Visible;
                    CanvasDiluteSame.Visibility = Visibility.Hidden;

                    lblBZoneModeTitle.Content = "Assay Setup";
                    break;
                // The same setup as ELER except for the last panel change, where CanvasDiluteSame
                // is shown.
                case ScreenManager.BPageType.Constant_Dilute:
                    tabGroupBZoneSettings.Items.Clear();
                    tabGroupBZoneSettings.Items.Add(tabBZoneSample);
                    tabGroupBZoneSettings.Items.Add(tabBZonePremix);
                    tabGroupBZoneSettings.Items.Add(tabBZoneAssay);
                    tabGroupBZoneSettings.Items.Add(tabBZoneDeckLayout);
                    tabGroupBZoneSettings.Items.Add(tabBZoneExcute);
                    tabGroupBZoneSettings.Items.Add(tabBZonePreRunReport);

                    Pre_Sample_24.Visibility = Visibility.Hidden;
                    Pre_Sample_48.Visibility = Visibility.Hidden;

                    DiluteOutput.Visibility = Visibility.Hidden;
                    cbx_SampleNumber.IsEnabled = false;

                    if (ProcessMonitor.TotalSampleNumber > 0)
                    {
                        cbx_SampleNumber.SelectedIndex = ProcessMonitor.TotalSampleNumber - 1;
                    }

                    Canvas_ELER.Visibility = Visibility.Visible;

                    //A/B界面切换相关
                    btnBackToAZone.Visibility = Visibility.Visible;
                    ABStatus.Visibility = Visibility.Visible;

                    //显示状态
                    Rec_Output.Visibility = Visibility.Visible;
                    Canvas_PreMixCheck.Visibility = Visibility.Visible;
                    CanvasDiluteWaterSetup.Visibility = Visibility.Hidden;
                    CanvasPremixSetup.Visibility = Visibility.Visible;
                    // This is the only case in which CanvasDiluteSame becomes visible.
                    CanvasDiluteSame.Visibility = Visibility.Visible;

                    lblBZoneModeTitle.Content = "Assay Setup";
                    break;
            }
        }
        #region 与模式相关的部分函数
        /// <summary>
        /// 从设定文件读取B区设定
        /// </summary>
        /// <param name="szFilePath">设定文件路径</param>
        public void LoadBZoneSetting(string szFilePath)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // XmlDocument.Load throws if the file cannot be read or is not well-formed XML, and
            // this method does not catch it.
            xmlDocument.Load(szFilePath);
            // Takes the first BZoneSetting element under the document's first child node and
            // passes on all of its children, so the file is expected to have that element directly
            // under its first node.
            XmlNodeList xmlNodeList = xmlDocument.ChildNodes[0].SelectNodes("BZoneSetting")[0].ChildNodes;

            UpdateFileToBzone(xmlNodeList);
        }
        #endregion
    }
}
