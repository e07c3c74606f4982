/*
 * Runs the A-zone setup page, where the user picks a recipe file and then works through a cascade
 * of dependent choices: sample volume, one option row whose meaning depends on the recipe's
 * control mode, elution volume, optics, sample count and cooler. Each selection handler first
 * hides and empties every row after it with HideFrom, then fills and shows the next row through
 * the Show*Area/Show*Array methods, and MoveToUp stacks the visible rows from the top. Recipe
 * parameters and the user's choices are held in the static ProcessMonitor state, which the
 * handlers and the collection methods all read and write. When the check button is pressed, the
 * choices are written into ProcessMonitor, a 10-slot parameter array and the command list are
 * built, and the page moves on. Settings can also be saved to and restored from an AZoneSetting
 * XML element.
 */
using MODBUSTest;

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml;
using System.Windows.Threading;
using PLCCommunicateTool;
using System.Security.Cryptography;
using Point = System.Windows.Point;

namespace PCRPrepare
{
    public partial class AZonePage : Page
    {
        /// <summary>
        /// Fills the recipe list from disk before anything else, so LoadAZoneSetting can select
        /// from it later. It hooks Loaded and applies the page type. Because m_CurrentPage starts
        /// at Normal, passing Normal here leaves the sample-number list unchanged. The four
        /// dependent rows start hidden, so only the recipe and sample-number choices are visible at
        /// first.
        /// </summary>
        public AZonePage(ScreenManager.APageType pageType)
        {
            InitializeComponent();
            UpdateRecipeList();
            
            // Takes the first entry of ModbusManager.modbusChannels.
            m_AZoneModbusChannel = ModbusManager.modbusChannels[0];
            InitialPLC();
            FunctionProcessor.InitVolumeCalculator();
            FunctionProcessor.InitAZoneRecipeDefinition();
            #region modbus
            this.Loaded += new RoutedEventHandler(AZonePage_Loaded);
            #endregion
            // The shared ScreenManager value is set here because AZonePage_Loaded reads it, not
            // the page field, to decide whether ABStatus is shown.
            ScreenManager.APageCurrentType = pageType;
            PageType = pageType;
            
            cboSampleVolume.Visibility = Visibility.Hidden;
            cboDNase.Visibility = Visibility.Hidden;
            cboElution.Visibility = Visibility.Hidden;
            cboOptics.Visibility = Visibility.Hidden;
            lblSampleVolumeTitle.Visibility = Visibility.Hidden;
            lblDNaseTitle.Visibility = Visibility.Hidden;
            lblElutionVolumeTitle.Visibility = Visibility.Hidden;
            lblOpticsTitle.Visibility = Visibility.Hidden;


        }

        /// <summary>
        /// Function list read from the selected recipe file; Btn_CheckParam_Click rebuilds it with
        /// extra entries around the recipe's own functions.
        /// </summary>
        private List<FunctionBase> m_functions = new List<FunctionBase>();
        /// <summary>
        /// Command rows converted from m_functions; both builders append a trailing int[10] of
        /// zeros after the converted rows.
        /// </summary>
        private List<int[]> m_nTotalCommand;

        private FX35ModbusCommunicateChannel m_AZoneModbusChannel;

        private string m_szRecipeName;

        /// <summary>
        /// Top margins for the four stacked option rows. MoveToUp indexes this array by how many
        /// rows are already visible, for example 0 visible gives 222 and 2 visible gives 450.
        /// </summary>
        private double[] Grp_Top = new double[4] { 222, 336, 450, 564 };

        /// <summary>
        /// Last mode applied; SwitchToMode ignores a request for the mode already held.
        /// </summary>
        private ScreenManager.APageType m_CurrentPage = ScreenManager.APageType.Normal;

        /// <summary>
        /// Write-only; every assignment goes through SwitchToMode, so the sample-number list is
        /// resized only on a real mode change.
        /// </summary>
        public ScreenManager.APageType PageType
        {
            set
            {
                SwitchToMode(value);
            }
        }

        /// <summary>
        /// Normal mode grows the sample-number list from 24 to 48 entries, and Constant_Dilute
        /// trims it back to 24 by removing the last 24. The count checks keep repeated switches
        /// from adding or removing twice. For example, at i = 0 the new item text is 1 + 0 + 24 =
        /// "25", and the last one is "48".
        /// </summary>
        private void SwitchToMode(ScreenManager.APageType pageType)
        {
            if (m_CurrentPage == pageType)
            {
                return;
            }
            else
            {
                m_CurrentPage = pageType;
                switch(pageType)
                {
                    case ScreenManager.APageType.Normal:
                        if (cbo_SampleNumber.Items.Count == 24)
                        {
                            for (int i = 0; i < 24; i++)
                            {
                                ComboBoxItem item = new ComboBoxItem();
                                item.Content = (i + 1 + 24).ToString();
                                item.FontSize = 30;
                                cbo_SampleNumber.Items.Add(item);
                            }
                        }
                        break;
                    case ScreenManager.APageType.Constant_Dilute:
                        if (cbo_SampleNumber.Items.Count == 48)
                        {
                            for (int i = 0; i < 24; i++)
                            {
                                cbo_SampleNumber.Items.RemoveAt(cbo_SampleNumber.Items.Count - 1);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Loads the file, takes the first AZoneSetting element under the document's first child
        /// node, and applies its children. A missing element or a malformed file throws before any
        /// control changes.
        /// </summary>
        public void LoadAZoneSetting(string szFilePath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(szFilePath);

            XmlNodeList nodeList = doc.ChildNodes[0].SelectNodes("AZoneSetting")[0].ChildNodes;

            UpdateFileToAzone(nodeList);
        }

        /// <summary>
        /// Applies each child element by name and silently skips unknown names. Each combo is set
        /// to -1 before the value is assigned, so a value equal to the current one still counts as
        /// a change. RecipeName must come before the dependent rows in the file, because the recipe
        /// handler clears and rebuilds those rows.
        /// </summary>
        private void UpdateFileToAzone(XmlNodeList xmlNodeList)
        {
            foreach (XmlNode node in xmlNodeList)
            {
                switch (node.Name)
                {
                    case "RecipeName":
                        this.cboRecipeName.SelectedIndex = -1;
                        this.cboRecipeName.SelectedValue = node.InnerText;
                        // Called directly with null arguments because the handler uses neither of
                        // them; this rebuilds the dependent rows for the restored recipe.
                        cboRecipeName_SelectionChanged(null, null);
                        break;
                    case "SampleCluster":
                        this.cboDNase.SelectedIndex = -1;
                        // The stored text goes through int.Parse, so non-numeric text throws a
                        // FormatException and stops the rest of the load.
                        this.cboSampleVolume.SelectedValue = int.Parse(node.InnerText);
                        break;
                    case "OptionControl":
                        this.cboDNase.SelectedIndex = -1;
                        this.cboDNase.SelectedValue = node.InnerText;
                        break;
                    case "Elution":
                        this.cboElution.SelectedIndex = -1;
                        this.cboElution.SelectedValue = int.Parse(node.InnerText);
                        break;
                    case "Optics":
                        this.cboOptics.SelectedIndex = -1;
                        this.cboOptics.SelectedValue = node.InnerText;
                        break;
                    case "SampleNumber":
                        cbo_SampleNumber.SelectedIndex = -1;
                        // The file stores the 1-based sample number that is displayed, so it is
                        // turned back into a zero-based index; "12" selects index 11.
                        cbo_SampleNumber.SelectedIndex = int.Parse(node.InnerText) - 1;
                        break;
                    case "Cooler":
                        // bool.Parse accepts the "True" and "False" text that CollectAZoneSetting
                        // writes.
                        this.btnCooler.IsChecked = bool.Parse(node.InnerText);
                        break;
                }
            }

        }

        /// <summary>
        /// Resets the recipe, option, elution, optics and sample-number selections and unchecks the
        /// cooler. The item lists themselves are not emptied here.
        /// </summary>
        public void ClearAZoneSettings()
        {
            this.cboRecipeName.SelectedIndex = -1;
            this.cboDNase.SelectedIndex = -1;
            this.cboElution.SelectedIndex = -1;
            this.cboOptics.SelectedIndex = -1;
            this.cbo_SampleNumber.SelectedIndex = -1;
            this.btnCooler.IsChecked = false;
        }

        /// <summary>
        /// Builds an AZoneSetting element in the caller's document without attaching it; the caller
        /// decides where it goes. A row is written only when something is selected in it, while
        /// Cooler is always written. The element names match those read by UpdateFileToAzone, so
        /// the two methods round-trip.
        /// </summary>
        public XmlElement CollectAZoneSetting(XmlDocument doc)
        {
            XmlElement azoneSettingXML = doc.CreateElement("AZoneSetting");

            if (cboRecipeName.SelectedItem != null)
            {
                XmlElement recipeNameXML = doc.CreateElement("RecipeName");
                recipeNameXML.InnerText = cboRecipeName.SelectedItem.ToString();
                azoneSettingXML.AppendChild(recipeNameXML);
            }

            if (cboSampleVolume.SelectedItem != null)
            {
                XmlElement sampleClusterXML = doc.CreateElement("SampleCluster");
                sampleClusterXML.InnerText = cboSampleVolume.SelectedItem.ToString();
                azoneSettingXML.AppendChild(sampleClusterXML);
            }

            if (cboDNase.SelectedItem!=null)
            {
                XmlElement optionControlXML = doc.CreateElement("OptionControl");
                optionControlXML.InnerText = cboDNase.SelectedItem.ToString();
                azoneSettingXML.AppendChild(optionControlXML);
            }

            if (cboElution.SelectedItem != null)
            {
                XmlElement elutionXML = doc.CreateElement("Elution");
                elutionXML.InnerText = cboElution.SelectedItem.ToString();
                azoneSettingXML.AppendChild(elutionXML);
            }

            if (cboOptics.SelectedItem != null)
            {
                XmlElement opticsXML = doc.CreateElement("Optics");
                opticsXML.InnerText = cboOptics.SelectedItem.ToString();
                azoneSettingXML.AppendChild(opticsXML);
            }
            if (cbo_SampleNumber.SelectedItem != null)
            {
                XmlElement sampleNumberXML = doc.CreateElement("SampleNumber");
                // The items added by SwitchToMode are ComboBoxItem objects, so the displayed
                // number is read from SelectionBoxItem; UpdateFileToAzone turns it back into an
                // index.
                sampleNumberXML.InnerText = cbo_SampleNumber.SelectionBoxItem.ToString();
                azoneSettingXML.AppendChild(sampleNumberXML);
            }

            XmlElement coolerXML = doc.CreateElement("Cooler");
            // IsChecked is a nullable bool, so this writes "True", "False", or empty text when it
            // is null.
            coolerXML.InnerText = btnCooler.IsChecked.ToString();
            azoneSettingXML.AppendChild(coolerXML);

            return azoneSettingXML;
        }

        #region 
        /// <summary>
        /// Shows ABStatus only outside Normal mode. If a recipe is already selected, it reloads
        /// Product_Recipe\&lt;name&gt;.rsp and Product_Recipe\Parameter File\&lt;name&gt;_par.prm
        /// and rebuilds the command rows. The paths are relative, so they resolve against the
        /// process's working directory.
        /// </summary>
        private void AZonePage_Loaded(object sender, RoutedEventArgs e)
        {
            if(ScreenManager.APageCurrentType == ScreenManager.APageType.Normal)
            {
                this.ABStatus.Visibility = Visibility.Hidden  ;
            }
            else
            {
                this.ABStatus.Visibility = Visibility.Visible;
            }
            if(cboRecipeName.Items == null || cboRecipeName.SelectedItem == null)
            {
                return;
            }
            string szFileName = cboRecipeName.SelectedItem.ToString();
            m_szRecipeName = szFileName + ".rsp";
            string szParamName = szFileName + "_par.prm";

            m_functions = FunctionProcessor.GetBaseFunctionFromFile("Product_Recipe\\" + m_szRecipeName);
            ProcessMonitor.RecipeParam = FunctionProcessor.GetRecipeParamFromFile("Product_Recipe\\Parameter File\\" + szParamName);
            m_nTotalCommand = FunctionProcessor.ConvertListFunciotnBaseToIntArray(m_functions);
            m_nTotalCommand.Add(new int[10]);
        }

        /// <summary>
        /// Lists the *.rsp files in the relative Product_Recipe folder and adds their names without
        /// the extension, so "ABC.rsp" appears as "ABC". Other code later appends ".rsp" or
        /// "_par.prm" to these names. A missing folder throws DirectoryNotFoundException from the
        /// constructor. Items are appended without clearing first.
        /// </summary>
        private void UpdateRecipeList()
        {
            DirectoryInfo direction = new DirectoryInfo("Product_Recipe");
            FileSystemInfo[] files = direction.GetFiles("*.rsp");

            string[] fileNames = new string[files.Length];

            for (int i = 0; i < files.Length; i++)
            {
                fileNames[i] = System.IO.Path.GetFileNameWithoutExtension(files[i].Name);
            }

            for (int i = 0; i < fileNames.Length; i++)
            {
                cboRecipeName.Items.Add(fileNames[i]);
            }
        }
        #endregion
        #region Modbus 通讯
        private delegate void DeviceChangeInvoker(int[] nDevice, int[] nValue);

        /// <summary>
        /// When called off the UI thread, this re-invokes itself synchronously on the page's
        /// dispatcher; on the UI thread it does nothing more.
        /// </summary>
        private void ModbusChannel_ConnectChangeCallback(bool isConnect)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                ConnectChangedInvoker handelr = new ConnectChangedInvoker(ModbusChannel_ConnectChangeCallback);
                this.Dispatcher.Invoke(handelr, isConnect);
            }
        }

        private delegate void ConnectChangedInvoker(bool isConnected);
        #endregion

        #region 界面显示区域
        /// <summary>
        /// Disables the check button and clears every dependent row before anything else. The
        /// parameter file is reloaded only when the chosen name differs from
        /// RecipeParam.CodeNumber, which CollectSelectResult sets. Reselecting the same recipe
        /// therefore keeps the existing object and leaves m_szRecipeName as it was. The cascade
        /// then starts at the sample-volume row.
        /// </summary>
        private void cboRecipeName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Btn_CheckParam.IsEnabled = false;
            HideFrom(0);
            if (cboRecipeName.SelectedIndex == -1)
            {
                return;
            }

            string szFileName = cboRecipeName.SelectedItem.ToString();
            if (ProcessMonitor.RecipeParam == null || szFileName != ProcessMonitor.RecipeParam.CodeNumber)
            {
                m_szRecipeName = szFileName + ".rsp";
                string szParamName = szFileName + "_par.prm";
                ProcessMonitor.RecipeParam = FunctionProcessor.GetRecipeParamFromFile("Product_Recipe\\Parameter File\\" + szParamName);
            }
            ProcessMonitor.ParamControlMode = ProcessMonitor.RecipeParam.ParamControlMode;
            Show2ndArea();
            
        }

        /// <summary>
        /// Clears the option row and the rows after it. The next row is shown only when a volume is
        /// actually selected, so the -1 raised when the list is cleared stops here.
        /// </summary>
        private void cboSampleVolume_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Btn_CheckParam.IsEnabled = false;
            HideFrom(1);
            int nSelectedIndex = cboSampleVolume.SelectedIndex;

            if (nSelectedIndex == -1)
            {
                return;
            }
            Show3rdArea();
        }

        /// <summary>
        /// Unlike the other row handlers, this one does not check for -1, so the elution row is
        /// rebuilt whenever it runs.
        /// </summary>
        private void cboDNase_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Btn_CheckParam.IsEnabled = false;
            HideFrom(2);
            Show4thArray();
        }

        /// <summary>
        /// When the first three OPTICStime entries are all zero and the elution row is showing,
        /// elution is the last row. In that case the check button turns on once a sample count is
        /// set. Otherwise a chosen elution volume opens the optics row.
        /// </summary>
        private void cboElution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Btn_CheckParam.IsEnabled = false;
            HideFrom(3);
            if (ProcessMonitor.RecipeParam == null)
            {
                return;
            }
            if (ProcessMonitor.RecipeParam.OPTICStime[0] == 0 && ProcessMonitor.RecipeParam.OPTICStime[1] == 0 && ProcessMonitor.RecipeParam.OPTICStime[2] == 0 && cboElution.Visibility == Visibility.Visible)
            {
                if (ProcessMonitor.TotalSampleNumber != 0)
                {
                    Btn_CheckParam.IsEnabled = true;
                }
            }
            else
            {
                Btn_CheckParam.IsEnabled = false;
                int nSelectedIndex = cboElution.SelectedIndex;
                if (nSelectedIndex == -1)
                {
                    return;
                }
                Show5thArray();
            }
        }

        /// <summary>
        /// Re-enables the check button under the same zero-OPTICStime rule, so double-clicking an
        /// already chosen elution value can turn it back on. RecipeParam is not null-checked here.
        /// </summary>
        private void cboElution_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ProcessMonitor.RecipeParam.OPTICStime[0] == 0 && ProcessMonitor.RecipeParam.OPTICStime[1] == 0 && ProcessMonitor.RecipeParam.OPTICStime[2] == 0)
            {
                if (ProcessMonitor.TotalSampleNumber != 0)
                {
                    Btn_CheckParam.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Optics is the last row, so any real choice enables the check button while it is visible
        /// and a sample count is set.
        /// </summary>
        private void cboOptics_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Btn_CheckParam.IsEnabled = false;
            //判定是否没有选择optics
            if (cboOptics.SelectedIndex == -1)
            {
                return;
            }
            //判定是否需要设置optics
            if (this.cboOptics.Visibility == Visibility.Visible && ProcessMonitor.TotalSampleNumber != 0)
            {
                Btn_CheckParam.IsEnabled = true;
            }
        }

        /// <summary>
        /// Double-clicking a chosen optics value re-enables the check button after another row's
        /// handler has turned it off.
        /// </summary>
        private void cboOptics_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ProcessMonitor.TotalSampleNumber != 0 && cboOptics.SelectedIndex != -1)
            {
                Btn_CheckParam.IsEnabled = true;
            }
        }

        /// <summary>
        /// 隐藏区域
        /// </summary>
        /// <param name="nIndex"></param>
        private void HideFrom(int nIndex)
        {
            if (nIndex < 1)
            {
                cboSampleVolume.Visibility = Visibility.Hidden;
                lblSampleVolumeTitle.Visibility = Visibility.Hidden;
                cboSampleVolume.Items.Clear();
            }
            if (nIndex < 2)
            {
                cboDNase.Visibility = Visibility.Hidden;
                lblDNaseTitle.Visibility = Visibility.Hidden;
                cboDNase.Items.Clear();
            }

            if (nIndex < 3)
            {
                cboElution.Visibility = Visibility.Hidden;
                lblElutionVolumeTitle.Visibility = Visibility.Hidden;
                cboElution.Items.Clear();
            }

            if (nIndex < 4)
            {
                cboOptics.Visibility = Visibility.Hidden;
                lblOpticsTitle.Visibility = Visibility.Hidden;
                cboOptics.Items.Clear();
            }
        }

        /// <summary>
        /// Places the given row in the next free slot by counting the rows already visible. The
        /// handlers hide the target row and every later row before this is called, so at most three
        /// are counted. For example, with no sample-volume row and one option row visible, elution
        /// goes to Grp_Top[1] = 336.
        /// </summary>
        private void MoveToUp(ComboBox combobox, Label label)
        {
            int StartIndex = 0;
            if (cboSampleVolume.Visibility == Visibility.Visible)
            {
                StartIndex++;
            }

            if (cboDNase.Visibility == Visibility.Visible)
            {
                StartIndex++;
            }

            if (cboElution.Visibility == Visibility.Visible)
            {
                StartIndex++;
            }

            if (cboOptics.Visibility == Visibility.Visible)
            {
                StartIndex++;
            }

            Thickness thicknessCombobox = combobox.Margin;
            thicknessCombobox.Top = Grp_Top[StartIndex];
            combobox.Margin = thicknessCombobox;

            Thickness thicknessLabel = label.Margin;
            thicknessLabel.Top = Grp_Top[StartIndex];
            label.Margin = thicknessLabel;
        }


        /// <summary>
        /// When the recipe has no SampleVolume array, the row is skipped and the cascade moves
        /// straight to the option row. Otherwise only the non-zero volumes are offered.
        /// </summary>
        private void Show2ndArea()
        {
            if (ProcessMonitor.RecipeParam.SampleVolume == null)
            {
                Show3rdArea();
            }
            else
            {
                MoveToUp(cboSampleVolume, lblSampleVolumeTitle);
                cboSampleVolume.Items.Clear();
                for (int i = 0; i < ProcessMonitor.RecipeParam.SampleVolume.Length; i++)
                {
                    if (ProcessMonitor.RecipeParam.SampleVolume[i] != 0)
                    {
                        cboSampleVolume.Items.Add(ProcessMonitor.RecipeParam.SampleVolume[i]);
                    }
                }
                cboSampleVolume.Visibility = Visibility.Visible;
                lblSampleVolumeTitle.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Normal control mode has no option row and goes straight to elution. Every other mode
        /// shares the cboDNase row and sets its label text, which CollectSelectResult and
        /// CollectParamSelectResultAndUpdateToProcessMonitor compare to decide what the selection
        /// means. Any change to these label strings must be made in those methods too. Lysis and
        /// buffer lists offer only the enum values they recognise, and the default case leaves the
        /// row visible but empty.
        /// </summary>
        private void Show3rdArea()
        {
            if (ProcessMonitor.RecipeParam.ParamControlMode == ControlMode.Normal)
            {
                Show4thArray();
            }
            else
            {
                cboDNase.Items.Clear();
                MoveToUp(cboDNase, lblDNaseTitle);
                cboDNase.Visibility = Visibility.Visible;
                lblDNaseTitle.Visibility = Visibility.Visible;
                switch (ProcessMonitor.RecipeParam.ParamControlMode)
                {
                    case ControlMode.LysisTime:
                        lblDNaseTitle.Content = "Lysis Time";
                        for (int i = 0; i < ProcessMonitor.RecipeParam.LysisTime.Length; i++)
                        {
                            Lysis_Time lysisTime = ProcessMonitor.RecipeParam.LysisTime[i];
                            switch (lysisTime)
                            {
                                case Lysis_Time.TwoHR:
                                    cboDNase.Items.Add("2hr");
                                    break;
                                case Lysis_Time.SixteenHR:
                                    cboDNase.Items.Add("16hr");
                                    break;
                            }
                        }
                        break;
                    case ControlMode.ElutionBuffer:
                        lblDNaseTitle.Content = "Elution Buffer";
                        for (int i = 0; i < ProcessMonitor.RecipeParam.ElutionBuffer.Length; i++)
                        {
                            Elution_Buffer elutionBuffer = ProcessMonitor.RecipeParam.ElutionBuffer[i];
                            switch (elutionBuffer)
                            {
                                case Elution_Buffer.WATER:
                                    cboDNase.Items.Add("WATER");
                                    break;
                                case Elution_Buffer.TRIS:
                                    cboDNase.Items.Add("TRIS");
                                    break;
                            }
                        }
                        break;
                    case ControlMode.InternalControl:
                        lblDNaseTitle.Content = "Internal Control";
                        cboDNase.Items.Add("Yes");
                        cboDNase.Items.Add("No");
                        break;
                    case ControlMode.DNase:
                        lblDNaseTitle.Content = "DNase Treatment";
                        cboDNase.Items.Add("Yes");
                        cboDNase.Items.Add("No");
                        break;
                    default:
                        break;
                }

            }

        }

        /// <summary>
        /// Offers column 0 of the first four ElutionArray rows, so ElutionArray must have at least
        /// four rows. The selected index later picks which row's columns 1 to 4
        /// CollectParamDataForPLC converts.
        /// </summary>
        private void Show4thArray()
        {
            if (ProcessMonitor.RecipeParam == null)
            {
                return;
            }
            MoveToUp(cboElution, lblElutionVolumeTitle);
            cboElution.Visibility = Visibility.Visible;
            lblElutionVolumeTitle.Visibility = Visibility.Visible;
            cboElution.Items.Clear();
            cboElution.Items.Add(ProcessMonitor.RecipeParam.ElutionArray[0][0]);
            cboElution.Items.Add(ProcessMonitor.RecipeParam.ElutionArray[1][0]);
            cboElution.Items.Add(ProcessMonitor.RecipeParam.ElutionArray[2][0]);
            cboElution.Items.Add(ProcessMonitor.RecipeParam.ElutionArray[3][0]);
        }

        /// <summary>
        /// Adds the items without clearing first; its only caller runs HideFrom(3) just before,
        /// which empties the list and prevents duplicates.
        /// </summary>
        private void Show5thArray()
        {
            MoveToUp(cboOptics, lblOpticsTitle);
            cboOptics.Visibility = Visibility.Visible;
            lblOpticsTitle.Visibility = Visibility.Visible;
            cboOptics.Items.Add("Enable");
            cboOptics.Items.Add("Disable");

        }
        #endregion

        #region 参数检查和保存
        /// <summary>
        /// The order matters. Selections are first written into RecipeParam, then the PLC parameter
        /// array is built from them. The recipe's functions are wrapped by a leading
        /// FunctionDevider and a trailing FunctionIF "SENCOND_RUN" block holding an origin separate
        /// move and a centre prevent-drop move, closed by FunctionIF "END". The converted rows get
        /// a trailing zero row and are published to ProcessMonitor.TotalCommand before navigating.
        /// The recipe file comes from m_szRecipeName, as set by the recipe handler or
        /// AZonePage_Loaded.
        /// </summary>
        private void Btn_CheckParam_Click(object sender, RoutedEventArgs e)
        {
            ProcessMonitor.isSampleBarcodeFinished = false;
            CollectSelectResult();
            CollectParamSelectResultAndUpdateToProcessMonitor();
            m_functions = new List<FunctionBase>();
            m_functions.Add(new FunctionDevider("Divider_Right"));

            m_functions.AddRange(FunctionProcessor.GetBaseFunctionFromFile("Product_Recipe\\" + m_szRecipeName));
            m_functions.Add(new FunctionIF("SENCOND_RUN", "0"));
            m_functions.Add(new FunctionSeperateMove(DividerDirection.Origin));
            m_functions.Add(new FunctionPreventDropMove(FunctionBase.PreventDropPosition.PreventDrop_Center));
            m_functions.Add(new FunctionIF("END", ""));
            m_nTotalCommand = FunctionProcessor.ConvertListFunciotnBaseToIntArray(m_functions);
            m_nTotalCommand.Add(new int[10]);
            ProcessMonitor.TotalCommand = m_nTotalCommand;
            ScreenManager.ToAZoneParamSelect();
        }
        #endregion

        /// <summary>
        /// Blanks the three barcodes of every existing sample member and the kit barcode; the
        /// member count is left unchanged.
        /// </summary>
        private void ClearSampleData()
        {
            for (int i = 0; i < SampleSourceData.Members.Count; i++)
            {
                SampleSourceData.Members[i].SampleBarcode = "";
                SampleSourceData.Members[i].ElutionBarcode = "";
                SampleSourceData.Members[i].BloodTubeBarcode = "";
            }
            SampleSourceData.KitBarcode = "";
        }

        #region 整理参数选择结果
        /// <summary>
        /// Writes only the rows that are visible, and interprets the option row by its label text.
        /// A visible sample-volume, elution or optics row with nothing selected throws here.
        /// </summary>
        private void CollectSelectResult()
        {
            ProcessMonitor.RecipeParam.CodeNumber = cboRecipeName.SelectedItem.ToString();
            if (cboSampleVolume.Visibility == Visibility.Visible)
            {
                ProcessMonitor.RecipeParam.SelectedSampleVolume = int.Parse(cboSampleVolume.SelectedItem.ToString());
            }
            if (cboDNase.Visibility == Visibility.Visible)
            {
                if ((string)lblDNaseTitle.Content == "Internal Control" && cboDNase.SelectedValue != null)
                {
                    ProcessMonitor.RecipeParam.SelectedInternalControl = cboDNase.SelectedValue.ToString() == "Yes";
                }
                if ((string)lblDNaseTitle.Content == "DNase Treatment" && cboDNase.SelectedValue != null)
                {
                    ProcessMonitor.RecipeParam.SelectedDNase = cboDNase.SelectedValue.ToString() == "Yes";
                }
                if ((string)lblDNaseTitle.Content == "Elution Buffer" && cboDNase.SelectedValue != null)
                {
                    Elution_Buffer elutionBuffer;
                    // "WATER" and "TRIS" match the enum names listed in Show3rdArea. If parsing
                    // fails, the default Elution_Buffer value is stored.
                    Enum.TryParse<Elution_Buffer>(cboDNase.SelectedItem.ToString(), out elutionBuffer);
                    ProcessMonitor.RecipeParam.SelectedElution_Buffer = elutionBuffer;
                }
                if ((string)lblDNaseTitle.Content == "Lysis Time" && cboDNase.SelectedValue != null)
                {
                    // Maps the displayed lysis text back to the enum; any other text keeps NONE.
                    Lysis_Time lysis_Time = Lysis_Time.NONE;
                    string szLysis = cboDNase.SelectedValue.ToString();
                    if (cboDNase.SelectedValue.ToString() == "2hr")
                    {
                        lysis_Time = Lysis_Time.TwoHR;
                    }
                    if (cboDNase.SelectedValue.ToString() == "16hr")
                    {
                        lysis_Time = Lysis_Time.SixteenHR;
                    }
                    ProcessMonitor.RecipeParam.SelectedLysis_Time = lysis_Time;
                }
            }
            if (cboElution.Visibility == Visibility.Visible)
            {
                ProcessMonitor.RecipeParam.SelectedElution = int.Parse(cboElution.SelectedItem.ToString());
            }
            if (cboOptics.Visibility == Visibility.Visible)
            {
                if (cboOptics.SelectedValue.ToString() == "Enable")
                {
                    ProcessMonitor.RecipeParam.SelectedOptics = true;
                }
                else
                {
                    ProcessMonitor.RecipeParam.SelectedOptics = false;
                }
            }
            ProcessMonitor.RecipeParam.isCoolerOn = (bool)btnCooler.IsChecked;
        }

        /// <summary>
        /// Rebuilds the flat values from the combos, using 0, false or "No" for rows that have no
        /// selection. The option row sets only the field that matches its current label. It then
        /// builds the PLC array and stores it in FunctionProcessor.CurrentSelectParamArray before
        /// copying everything into ProcessMonitor.
        /// </summary>
        private void CollectParamSelectResultAndUpdateToProcessMonitor()
        {
            string szProgramName = ProcessMonitor.RecipeParam.CodeNumber;
            bool isCoolerOn = ProcessMonitor.RecipeParam.isCoolerOn;
            bool isInternalControl = false;
            bool isDNase = false;
            int nSampleVolume = 0;
            int nElutionVolume = 0;
            bool isOptics = false;
            string szElutionBuffer = "No";
            string szLysisTime = "No";

            if ((string)lblDNaseTitle.Content == "Internal Control" && cboDNase.SelectedValue != null)
            {
                if (cboDNase.SelectedValue.ToString() == "Yes")
                {
                    isInternalControl = true;
                }
            }
            if ((string)lblDNaseTitle.Content == "DNase Treatment" && cboDNase.SelectedValue != null)
            {
                if (cboDNase.SelectedValue.ToString() == "Yes")
                {
                    isDNase = true;
                }
            }
            if ((string)lblDNaseTitle.Content == "Elution Buffer" && cboDNase.SelectedValue != null)
            {
                szElutionBuffer = cboDNase.SelectedItem.ToString();
            }
            if ((string)lblDNaseTitle.Content == "Lysis Time" && cboDNase.SelectedValue != null)
            {
                szLysisTime = cboDNase.SelectedItem.ToString();
            }
            if (cboSampleVolume.SelectedValue != null)
            {
                nSampleVolume = int.Parse(cboSampleVolume.SelectedValue.ToString());
            }

            if (cboElution.SelectedValue != null)
            {
                nElutionVolume = int.Parse(cboElution.SelectedValue.ToString());
            }
            if (cboOptics.SelectedValue != null)
            {
                if (cboOptics.SelectedValue.ToString() == "Enable")
                {
                    isOptics = true;
                }
            }
            int[] nParamArray = CollectParamDataForPLC();
            FunctionProcessor.CurrentSelectParamArray = nParamArray;
            UpdateToProcessMonitor(szProgramName, isInternalControl, isDNase, nSampleVolume, nElutionVolume, szElutionBuffer,
                isOptics, nParamArray, szLysisTime,isCoolerOn);
        }

        /// <summary>
        /// Copies the collected values into the static ProcessMonitor fields; isCoolerOn here
        /// overrides whatever the cooler toggle handlers last set.
        /// </summary>
        private void UpdateToProcessMonitor(string szProgramName, bool isInternalControl, bool isDNase, int nSampleVolume, int nElutionVolume, string szElutionBuffer,
            bool isOptics, int[] nParamArray,string szLysisTime, bool isCoolerOn)
        {
            ProcessMonitor.ProgramName = szProgramName;
            ProcessMonitor.isInternalControl = isInternalControl;
            ProcessMonitor.isDNase = isDNase;
            ProcessMonitor.SampleVolume = nSampleVolume;
            ProcessMonitor.ElutionVolume = nElutionVolume;
            ProcessMonitor.ElutionBuffer = szElutionBuffer;
            ProcessMonitor.LysisTime = szLysisTime;
            ProcessMonitor.isOptics = isOptics;
            ProcessMonitor.ParamArray = nParamArray;
            ProcessMonitor.isCoolerOn = isCoolerOn;
        }

        /// <summary>
        /// Requires an elution selection, because its text is parsed without a null check. The tact
        /// index is the sample-volume index when one is chosen, otherwise the elution index. The
        /// tact time comes from TactTime at the sample-volume index, or at the option index when
        /// there is no sample-volume choice.
        /// </summary>
        private int[] CollectParamDataForPLC()
        {
            int nElutionVollume = int.Parse(cboElution.SelectedItem.ToString());
            int nTactVolumeIndex = 0;
            int nTactTime = 0;
            if (cboSampleVolume.SelectedIndex != -1)
            {
                nTactVolumeIndex = cboSampleVolume.SelectedIndex;
                nTactTime = ProcessMonitor.RecipeParam.TactTime[nTactVolumeIndex];
            }
            else if (cboElution.SelectedIndex != -1)
            {
                nTactVolumeIndex = cboElution.SelectedIndex;
            }

            // Worked case: no sample volumes, DNase "No" at index 1, elution at index 2. This
            // gives nTactVolumeIndex 2, nTactTime TactTime[1], nStep3_Script 2 and nSampleVolume
            // 0.
            if (cboSampleVolume.SelectedIndex == -1 && cboDNase.SelectedIndex != -1)
            {
                nTactTime = ProcessMonitor.RecipeParam.TactTime[cboDNase.SelectedIndex];
            }

            int nStep3_Script = 0;
            if (ProcessMonitor.RecipeParam.ParamControlMode == ControlMode.DNase)
            {
                if (cboDNase.SelectedValue.ToString() == "Yes")
                {
                    nStep3_Script = 1;
                }
                else if (cboDNase.SelectedValue.ToString() == "No")
                {
                    nStep3_Script = 2;
                }
            }
            // ElutionBuffer and LysisTime modes share slot 5 because only one control mode is
            // active: WATER or 2hr give 1, TRIS or 16hr give 2, and anything else stays 0.
            int nStep6_Script = 0;
            if (ProcessMonitor.RecipeParam.ParamControlMode == ControlMode.ElutionBuffer)
            {
                if (cboDNase.SelectedValue.ToString() == "WATER")
                {
                    nStep6_Script = 1;
                }
                else if (cboDNase.SelectedValue.ToString() == "TRIS")
                {
                    nStep6_Script = 2;
                }
            }
            if (ProcessMonitor.RecipeParam.ParamControlMode == ControlMode.LysisTime)
            {
                if (cboDNase.SelectedValue.ToString() == "2hr")
                {
                    nStep6_Script = 1;
                }
                else if (cboDNase.SelectedValue.ToString() == "16hr")
                {
                    nStep6_Script = 2;
                }
            }

            int nSampleVolume = 0;
            if (ProcessMonitor.RecipeParam.SampleVolume != null)
            {
                nSampleVolume = ProcessMonitor.RecipeParam.SampleVolume[nTactVolumeIndex];
            }

            int nEluSelected = cboElution.SelectedIndex;

            // Columns 1 to 4 of the chosen elution row are passed through
            // FunctionProcessor.CalculateVollume, and the results fill slots 6 to 9.
            int nStep2_Tip = FunctionProcessor.CalculateVollume(ProcessMonitor.RecipeParam.ElutionArray[nEluSelected][1]);
            int nStep4_Elution1 = FunctionProcessor.CalculateVollume(ProcessMonitor.RecipeParam.ElutionArray[nEluSelected][2]);
            int nStep5_Wash = FunctionProcessor.CalculateVollume(ProcessMonitor.RecipeParam.ElutionArray[nEluSelected][3]);
            int nStep6_Elution2 = FunctionProcessor.CalculateVollume(ProcessMonitor.RecipeParam.ElutionArray[nEluSelected][4]);
            // Fixed layout: slot 0 is always 0, then elution volume, tact time, step 3 script,
            // sample volume, step 6 script and the four converted volumes. Any reader of
            // ParamArray or CurrentSelectParamArray depends on these positions.
            int[] nResult = new int[10];
            nResult[0] = 0;
            nResult[1] = nElutionVollume;
            nResult[2] = nTactTime;
            nResult[3] = nStep3_Script;
            nResult[4] = nSampleVolume;
            nResult[5] = nStep6_Script;
            nResult[6] = nStep2_Tip;
            nResult[7] = nStep4_Elution1;
            nResult[8] = nStep5_Wash;
            nResult[9] = nStep6_Elution2;
            return nResult;
        }

        #endregion
        private void InitialPLC()
        {
        }
        private void Btn_BackToHome_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToHome();
        }

        /// <summary>
        /// The selected index plus one is the sample count, so index 0 means 1 sample and index -1
        /// gives 0. Sample data is reinitialised for that count, and a hint is shown above 24. The
        /// check button is enabled only when a recipe is chosen and every visible row has a
        /// selection. Enabling it also resets the run sequence and the finished flag and clears all
        /// barcodes.
        /// </summary>
        private void cbo_SampleNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int nSampleNumber = ((ComboBox)sender).SelectedIndex + 1;
            ProcessMonitor.TotalSampleNumber = nSampleNumber;
            SampleSourceData.InitSampleData(nSampleNumber);
            if(nSampleNumber>24)
            {
                lbl_SelectOver24Hint.Visibility = Visibility.Visible;
            }
            else
            {
                lbl_SelectOver24Hint.Visibility = Visibility.Hidden;
            }

            if (cboRecipeName.SelectedIndex == -1)
            {
                return;
            }
            if (cboSampleVolume.Visibility == Visibility.Visible && cboSampleVolume.SelectedIndex == -1)
            {
                return;
            }
            if (cboDNase.Visibility == Visibility.Visible && cboDNase.SelectedIndex == -1)
            {
                return;
            }
            if (cboElution.Visibility == Visibility.Visible && cboElution.SelectedIndex == -1)
            {
                return;
            }
            if (cboOptics.Visibility == Visibility.Visible && cboOptics.SelectedIndex == -1)
            {
                return;
            }
           

            Btn_CheckParam.IsEnabled = true;
            ProcessMonitor.isRunFinished = false;
            ProcessMonitor.RunSequence = 0;
            ClearSampleData();
        }

        private void btnAZoneReport_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Updates ProcessMonitor.isCoolerOn straight away; Btn_CheckParam_Click later overwrites
        /// it with the value read from btnCooler.IsChecked.
        /// </summary>
        private void btnCooler_Checked(object sender, RoutedEventArgs e)
        {
            ProcessMonitor.isCoolerOn = true;
        }

        /// <summary>
        /// Mirrors the checked handler; the value is set again from btnCooler.IsChecked when the
        /// check button is pressed.
        /// </summary>
        private void btnCooler_Unchecked(object sender, RoutedEventArgs e)
        {
            ProcessMonitor.isCoolerOn = false;
        }
    }
}
