/*
 * Saves, restores and resets the B-zone deck setup of this page as XML, and handles the end of a
 * B-zone run. CollectBZoneSetting reads the combo boxes, tube-type buttons, KitManager kits,
 * reaction settings and BzoneReport dilution data, and builds one "BZoneSetting" element.
 * UpdateFileToBzone takes the child nodes of such an element and pushes each value back into the
 * controls and the shared kit and report state. Because the nodes are applied in document order,
 * the order Collect writes them matters: PageType comes first, and Kit comes before the reaction
 * and premix entries that look up the premix kit. ClearBZoneSettings returns the page to its
 * defaults, and BZoneProcessMonitor_Finished grades measured premix volumes on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;

using PLCCommunicateTool;

namespace PCRPrepare
{
    /// <summary>
    /// Interaction logic for BZonePage.xaml
    /// </summary>
    public partial class BZonePage : Page
    {
        #region Data


        /// <summary>
        /// Applies saved setting nodes one by one, choosing the action by element name. Names with
        /// no case are ignored. Values go straight into controls or shared state in node order, so
        /// a later node sees the effects of earlier ones. For example, a Kit node installs the
        /// trays before a PremixKitSettings node asks KitManager for the premix kit. Numeric and
        /// boolean fields use int.Parse and bool.Parse, so malformed text throws and stops the rest
        /// of the list from loading.
        /// </summary>
        private void UpdateFileToBzone(XmlNodeList xmlNodeList)
        {
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                switch (xmlNode.Name)
                {
                    case "PageType":
                        ScreenManager.BPageType bPageType;
                        // The TryParse result is ignored, so text that is not an enum name leaves
                        // bPageType at the enum's zero value, and the page still switches to that
                        // mode.
                        Enum.TryParse(xmlNode.InnerText, out bPageType);
                        SwitchToMode(bPageType);
                        break;

                    case "SampleCount":
                        // Count values are assigned to the combo box Text as stored. Collect
                        // writes them from SelectionBoxItem, so a round trip puts back the same
                        // displayed string.
                        cbx_SampleNumber.Text = xmlNode.InnerText;
                        break;

                    case "SampleTubeType":
                        // m_changeTube is set before SelectForm_TubeSelect runs, so the tube name
                        // chosen in the next call is applied with this usage in m_changeTube.
                        m_changeTube = TubeUsage.Sample;
                        btnSampleTubeTypeShow.Content = (xmlNode.InnerText);
                        SelectForm_TubeSelect(xmlNode.InnerText);
                        break;

                    case "RepeatTimes":
                        cbx_RepeatTimes.Text = xmlNode.InnerText;
                        break;

                    case "NTCCount":
                        cbx_NTCNumber.Text = xmlNode.InnerText;
                        break;

                    case "WaterTubeType":
                        // In Serial_Dilute mode Collect writes the water button under this name
                        // instead of NTCTubeType.
                        m_changeTube = TubeUsage.Water;
                        btnWaterTubeTypeShow.Content = (xmlNode.InnerText);
                        SelectForm_TubeSelect(xmlNode.InnerText);
                        break;

                    case "NTCTubeType":
                        // NTCTubeType also sets m_changeTube to TubeUsage.Water, the same usage as
                        // the WaterTubeType case.
                        m_changeTube = TubeUsage.Water;
                        btnNTCTubeTypeShow.Content = (xmlNode.InnerText);
                        SelectForm_TubeSelect(xmlNode.InnerText);
                        break;

                    case "PositiveControlCount":
                        cbx_PositiveControlNumber.Text = xmlNode.InnerText;
                        break;

                    case "PositiveTubeType":
                        m_changeTube = TubeUsage.Positive;
                        btnPositiveTubeTypeShow.Content = (xmlNode.InnerText);
                        SelectForm_TubeSelect(xmlNode.InnerText);
                        break;

                    case "NegativeControlCount":
                        cbx_NegativeControlNumber.Text = xmlNode.InnerText;
                        break;

                    case "NegativeTubeType":
                        m_changeTube = TubeUsage.Negative;
                        btnNegativeTubeTypeShow.Content = (xmlNode.InnerText);
                        SelectForm_TubeSelect(xmlNode.InnerText);
                        break;

                    case "StandardCount":
                        cbx_StandardNumber.Text = xmlNode.InnerText;
                        break;

                    case "StandardTubeType":
                        m_changeTube = TubeUsage.Standard;
                        btnStandardTubeTypeShow.Content = (xmlNode.InnerText);
                        SelectForm_TubeSelect(xmlNode.InnerText);
                        break;

                    case "KitMode":
                        PreMixMode mode;
                        // An unparsable mode leaves the enum's zero value. Each listed mode is
                        // then applied by calling the canvas click handler with null event args,
                        // just as a user click would.
                        Enum.TryParse(xmlNode.InnerText, out mode);
                        switch (mode)
                        {
                            case PreMixMode.ManualSetup:
                                CanvasPremixMode_MouseDown(CanvasManualSetup, null);
                                break;

                            case PreMixMode.AutomaticSetup:
                                CanvasPremixMode_MouseDown(CanvasAutomaticSetup, null);
                                break;

                            case PreMixMode.AgentName:
                                CanvasPremixMode_MouseDown(CanvasAgentName, null);
                                break;

                            case PreMixMode.DiluteKitSetup:
                                CanvasPremixMode_MouseDown(CanvasDiluteKitSetup, null);
                                break;
                        }

                        break;

                    case "AgentName":
                        // Matched by SelectedValue. Collect writes SelectedItem.ToString(), so the
                        // restore only works when those two forms of the item agree.
                        cbx_KitList.SelectedValue = xmlNode.InnerText;
                        break;

                    case "Kit":
                        {
                            // The Kit node must contain FileName and KitID children. If either is
                            // missing, the indexer returns null and reading InnerText throws.
                            string fileName = xmlNode.SelectNodes("FileName")[0].InnerText;
                            int kitID = int.Parse(xmlNode.SelectNodes("KitID")[0].InnerText);
                            // The slot gets a fresh Kit before the tray file is placed on its
                            // canvas. Any earlier kit object held at that index in KitManager.Kits
                            // is replaced. Collect only writes slots 4 to 8.
                            KitManager.Kits[kitID] = new Kit();
                            ClearTraySelectFromCanvas(GetCanvasFromIndex(kitID));
                            PutTrayOnCanvas(GetCanvasFromIndex(kitID), fileName);
                        }
                        break;

                    case "ReactionASelect":
                        foreach (XmlNode childNode in xmlNode.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "PremixEnable":
                                    // The premix flag is applied only when a premix kit is loaded
                                    // and has at least one PreMixA prepare entry. Only the first
                                    // entry's IsActivate is set. On save this flag comes from
                                    // BZoneFunctionProcessor.ReactionSettingList[0].isEnable.
                                    if (KitManager.GetTargetKit(KitUsage.PreMix) != null && KitManager.GetTargetKit(KitUsage.PreMix).GetPreMixPrepareList(TubeUsage.PreMixA).Count != 0)
                                    {
                                        KitManager.GetTargetKit(KitUsage.PreMix).GetPreMixPrepareList(TubeUsage.PreMixA)[0].IsActivate = bool.Parse(childNode.InnerText);
                                    }
                                    break;

                                case "TemplateMixAspirate":
                                    // bool.Parse accepts "True" or "False" in any letter case,
                                    // which is what bool.ToString wrote on save. Other text
                                    // throws.
                                    cbxReactionA_TemplateMixAspirate.IsChecked = bool.Parse(childNode.InnerText);
                                    break;

                                case "TemplateMixDispense":
                                    cbxReactionA_TemplateMixDispense.IsChecked = bool.Parse(childNode.InnerText);
                                    break;

                                case "PremixMixAspirate":
                                    // PremixMixAspirate is written on save but ignored here, so
                                    // cbxReactionA_PremixMixAspirate keeps whatever state it had
                                    // before loading.
                                    break;

                                case "TotalVolume":
                                    // Volumes are copied as raw text with no numeric check.
                                    // Collect writes them back from the same text boxes.
                                    tbxReactionA_TotalVolume.Text = childNode.InnerText;
                                    break;

                                case "TemplateVolume":
                                    tbxReactionA_TemplateVolume.Text = childNode.InnerText;
                                    break;

                                case "PremixVolume":
                                    tbxReactionA_PremixVolume.Text = childNode.InnerText;
                                    break;
                            }
                        }
                        break;

                    case "ReactionBSelect":
                        // Same handling as ReactionASelect, but it targets the PreMixB prepare
                        // list and the ReactionB controls. Only children present in the file are
                        // applied.
                        foreach (XmlNode childNode in xmlNode.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "PremixEnable":
                                    // Only the first PreMixB prepare entry receives the flag.
                                    // Nothing happens if there is no premix kit or the list is
                                    // empty.
                                    if (KitManager.GetTargetKit(KitUsage.PreMix) != null && KitManager.GetTargetKit(KitUsage.PreMix).GetPreMixPrepareList(TubeUsage.PreMixB).Count != 0)
                                    {
                                        KitManager.GetTargetKit(KitUsage.PreMix).GetPreMixPrepareList(TubeUsage.PreMixB)[0].IsActivate = bool.Parse(childNode.InnerText);
                                    }
                                    break;

                                case "TemplateMixAspirate":
                                    cbxReactionB_TemplateMixAspirate.IsChecked = bool.Parse(childNode.InnerText);
                                    break;

                                case "TemplateMixDispense":
                                    cbxReactionB_TemplateMixDispense.IsChecked = bool.Parse(childNode.InnerText);
                                    break;

                                case "PremixMixAspirate":
                                    break;

                                case "TotalVolume":
                                    tbxReactionB_TotalVolume.Text = childNode.InnerText;
                                    break;

                                case "TemplateVolume":
                                    tbxReactionB_TemplateVolume.Text = childNode.InnerText;
                                    break;

                                case "PremixVolume":
                                    tbxReactionB_PremixVolume.Text = childNode.InnerText;
                                    break;
                            }
                        }
                        break;

                    case "ReactionCSelect":
                        // Same handling as ReactionASelect, but it targets the PreMixC prepare
                        // list and the ReactionC controls.
                        foreach (XmlNode childNode in xmlNode.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "PremixEnable":
                                    // Only the first PreMixC prepare entry receives the flag.
                                    // Nothing happens if there is no premix kit or the list is
                                    // empty.
                                    if (KitManager.GetTargetKit(KitUsage.PreMix) != null && KitManager.GetTargetKit(KitUsage.PreMix).GetPreMixPrepareList(TubeUsage.PreMixC).Count != 0)
                                    {
                                        KitManager.GetTargetKit(KitUsage.PreMix).GetPreMixPrepareList(TubeUsage.PreMixC)[0].IsActivate = bool.Parse(childNode.InnerText);
                                    }
                                    break;

                                case "TemplateMixAspirate":
                                    cbxReactionC_TemplateMixAspirate.IsChecked = bool.Parse(childNode.InnerText);
                                    break;

                                case "TemplateMixDispense":
                                    cbxReactionC_TemplateMixDispense.IsChecked = bool.Parse(childNode.InnerText);
                                    break;

                                case "PremixMixAspirate":
                                    break;

                                case "TotalVolume":
                                    tbxReactionC_TotalVolume.Text = childNode.InnerText;
                                    break;

                                case "TemplateVolume":
                                    tbxReactionC_TemplateVolume.Text = childNode.InnerText;
                                    break;

                                case "PremixVolume":
                                    tbxReactionC_PremixVolume.Text = childNode.InnerText;
                                    break;
                            }
                        }
                        break;

                    case "ReactionDSelect":
                        // Same handling as ReactionASelect, but it targets the PreMixD prepare
                        // list and the ReactionD controls.
                        foreach (XmlNode childNode in xmlNode.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "PremixEnable":
                                    // Only the first PreMixD prepare entry receives the flag.
                                    // Nothing happens if there is no premix kit or the list is
                                    // empty.
                                    if (KitManager.GetTargetKit(KitUsage.PreMix) != null && KitManager.GetTargetKit(KitUsage.PreMix).GetPreMixPrepareList(TubeUsage.PreMixD).Count != 0)
                                    {
                                        KitManager.GetTargetKit(KitUsage.PreMix).GetPreMixPrepareList(TubeUsage.PreMixD)[0].IsActivate = bool.Parse(childNode.InnerText);
                                    }
                                    break;

                                case "TemplateMixAspirate":
                                    cbxReactionD_TemplateMixAspirate.IsChecked = bool.Parse(childNode.InnerText);
                                    break;

                                case "TemplateMixDispense":
                                    cbxReactionD_TemplateMixDispense.IsChecked = bool.Parse(childNode.InnerText);
                                    break;

                                case "PremixMixAspirate":
                                    break;

                                case "TotalVolume":
                                    tbxReactionD_TotalVolume.Text = childNode.InnerText;
                                    break;

                                case "TemplateVolume":
                                    tbxReactionD_TemplateVolume.Text = childNode.InnerText;
                                    break;

                                case "PremixVolume":
                                    tbxReactionD_PremixVolume.Text = childNode.InnerText;
                                    break;
                            }
                        }
                        break;

                    case "DiluteSampleCount":
                        // In the saved order this node comes before the DiluteData entries. It is
                        // set as combo box text.
                        cbx_SerialSampleCount.Text = xmlNode.InnerText;
                        break;

                    case "DiluteData":
                        // Each DiluteData node must have Dilute, RepeatTime and SampleNo children
                        // that parse as integers.
                        int dilute = int.Parse(xmlNode.SelectNodes("Dilute")[0].InnerText);
                        int repeatTime = int.Parse(xmlNode.SelectNodes("RepeatTime")[0].InnerText);
                        int sampleNo = int.Parse(xmlNode.SelectNodes("SampleNo")[0].InnerText);
                        // SampleNo is 1-based as written by Collect, so SampleNo 3 updates
                        // SampleDiluteData[2]. The list must already hold at least SampleNo
                        // entries, or the indexer throws.
                        BzoneReport.SampleDiluteData[sampleNo - 1].Dilute = dilute;
                        BzoneReport.SampleDiluteData[sampleNo - 1].RepeatTimes = repeatTime;
                        // The entry is marked finished so it counts as a completed dilution
                        // setting.
                        BzoneReport.SampleDiluteData[sampleNo - 1].isSetFinished = true;
                        // The derived sub-data is rebuilt and rebound after every DiluteData node,
                        // so the grid shows every entry loaded so far.
                        BzoneReport.SampleDiluteSubData = GetSubDataFromDiluteSetting(BzoneReport.SampleDiluteData);
                        dgv_SerialSample.ItemsSource = BzoneReport.SampleDiluteSubData;
                        // Clears the repeat-times picker after each load so no leftover selection
                        // remains.
                        cbx_SerialRepeatTimes.SelectedIndex = -1;
                        break;

                    case "PremixKitSettings":
                        // Each PremixMaterial child holds the TubeID index into the premix kit's
                        // PreMixKitSettings and Tubes lists, along with its fields.
                        XmlNodeList nodeList = xmlNode.SelectNodes("PremixMaterial");
                        // Relies on an earlier Kit node having installed a premix kit. If there is
                        // none, preMixKit is null and the first entry throws.
                        Kit preMixKit = KitManager.GetTargetKit(KitUsage.PreMix);

                        foreach (XmlNode kitNode in nodeList)
                        {
                            int tubeID = int.Parse(kitNode.SelectSingleNode("TubeID").InnerText);

                            // An inactive entry only has IsActivate cleared. Its TubeType,
                            // Component and volume keep their current values.
                            if (!bool.Parse(kitNode.SelectSingleNode("IsActivate").InnerText))
                            {
                                preMixKit.PreMixKitSettings[tubeID].IsActivate = false;
                            }
                            else
                            {
                                string tubeType = kitNode.SelectSingleNode("TubeType").InnerText;
                                string component = kitNode.SelectSingleNode("Component").InnerText;
                                string preMixKitVolume = kitNode.SelectSingleNode("PreMixKitVolume").InnerText;
                                preMixKit.PreMixKitSettings[tubeID].TubeType = tubeType;
                                // "-" is kept as the TubeType text but is never looked up in the
                                // tube database, so the entry's tube and the kit's Tubes slot stay
                                // unchanged.
                                if (tubeType != "-")
                                {
                                    preMixKit.PreMixKitSettings[tubeID].tube = TubeManager.GetTubeFromDataBase(tubeType);
                                    preMixKit.Tubes[tubeID] = TubeManager.GetTubeFromDataBase(tubeType);
                                }
                                preMixKit.PreMixKitSettings[tubeID].Component = component;
                                preMixKit.PreMixKitSettings[tubeID].PreMixKitVolume = preMixKitVolume;
                                preMixKit.PreMixKitSettings[tubeID].IsActivate = true;
                            }
                        }

                        // The premix grid is refreshed once, after every material entry has been
                        // applied.
                        LoadPreMixSettingToUI();
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the page to a blank Normal-mode setup. It resets the tables, count pickers,
        /// reaction controls, tube-type names, dilution data and trays. CheckDeckSettingOK runs
        /// last so the deck status reflects the cleared state.
        /// </summary>
        public void ClearBZoneSettings()
        {
            SwitchToMode(ScreenManager.BPageType.Normal);
            // All five counts are reset to zero before the count pickers are cleared.
            InitTable(0, 0, 0, 0, 0);
            cbx_SampleNumber.SelectedIndex = -1;
            cbx_RepeatTimes.SelectedIndex = -1;
            cbx_NTCNumber.SelectedIndex = -1;
            cbx_StandardNumber.SelectedIndex = -1;
            cbx_NegativeControlNumber.SelectedIndex = -1;
            cbx_PositiveControlNumber.SelectedIndex = -1;
            cbxReactionA_TemplateMixAspirate.IsChecked = false;
            cbxReactionA_TemplateMixDispense.IsChecked = false;
            // The default reaction is 20 total, split into 7.5 template plus 12.5 premix, so the
            // two parts add up to the total. The same defaults are applied to reactions A to D.
            tbxReactionA_TotalVolume.Text = "20";
            tbxReactionA_TemplateVolume.Text = "7.5";
            tbxReactionA_PremixVolume.Text = "12.5";

            cbxReactionB_TemplateMixAspirate.IsChecked = false;
            cbxReactionB_TemplateMixDispense.IsChecked = false;
            tbxReactionB_TotalVolume.Text = "20";
            tbxReactionB_TemplateVolume.Text = "7.5";
            tbxReactionB_PremixVolume.Text = "12.5";

            cbxReactionC_TemplateMixAspirate.IsChecked = false;
            cbxReactionC_TemplateMixDispense.IsChecked = false;
            tbxReactionC_TotalVolume.Text = "20";
            tbxReactionC_TemplateVolume.Text = "7.5";
            tbxReactionC_PremixVolume.Text = "12.5";

            cbxReactionD_TemplateMixAspirate.IsChecked = false;
            cbxReactionD_TemplateMixDispense.IsChecked = false;
            tbxReactionD_TotalVolume.Text = "20";
            tbxReactionD_TemplateVolume.Text = "7.5";
            tbxReactionD_PremixVolume.Text = "12.5";

            // Clears the selected tube-type fields together with the button captions below, since
            // both show the tube choice.
            m_szSelectStandardTubeType = "";
            m_szSelectPositiveTubeType = "";
            m_szSelectNegativeTubeType = "";
            m_szSelectNTCTubeType = "";
            m_szSelectSampleTubeType = "";

            cbx_SerialSampleCount.SelectedIndex = -1;
            // A new empty dilution list replaces the shared BzoneReport data. The sub-data derived
            // from it is rebound so the grid shows no rows.
            BzoneReport.SampleDiluteData = new List<SerialDilute>();
            BzoneReport.SampleDiluteSubData = GetSubDataFromDiluteSetting(BzoneReport.SampleDiluteData);
            dgv_SerialSample.ItemsSource = BzoneReport.SampleDiluteSubData;
            cbx_SerialRepeatTimes.SelectedIndex = -1;

            // Empty captions are the "no tube chosen" state. Collect skips any button whose
            // Content text is "".
            btnSampleTubeTypeShow.Content = "";
            btnNegativeTubeTypeShow.Content = "";
            btnNTCTubeTypeShow.Content = "";
            btnPositiveTubeTypeShow.Content = "";
            btnStandardTubeTypeShow.Content = "";
            btnDiluteSampleTubeTypeShow.Content = "";
            btnWaterTubeTypeShow.Content = "";
            // Every tube-type warning icon, plus the premix icon, is made visible again because
            // every tube choice was just cleared.
            imgWarning_SampleTubeType.Visibility = Visibility.Visible;
            imgWarning_NegativeControlTubeType.Visibility = Visibility.Visible;
            imgWarning_NTCTubeType.Visibility = Visibility.Visible;
            imgWarning_PositiveControlTubeType.Visibility = Visibility.Visible;
            imgWarning_StandardTubeType.Visibility = Visibility.Visible;
            imgWarning_DiluteSampleTubeType.Visibility = Visibility.Visible;
            imgWarning_WaterTubeType.Visibility = Visibility.Visible;
            imgWarning_Premix.Visibility = Visibility.Visible;

            // Tip trays, prepare trays and the premix kit selection are cleared after the controls
            // and before the final deck check.
            ClearTipTray();
            ClearPrepareTray(true);
            ClearSelectPreMixKit();

            CheckDeckSettingOK();
        }

        /// <summary>
        /// Builds the "BZoneSetting" element in the caller's document and returns it without
        /// attaching it anywhere. PageType, KitMode and the four Reaction*Select elements are
        /// always written. Counts, tube types, kits, premix materials and dilution data appear only
        /// when set. The write order is the order UpdateFileToBzone later applies them.
        /// </summary>
        public XmlElement CollectBZoneSetting(XmlDocument doc)
        {
            XmlElement root = doc.CreateElement("BZoneSetting");

            // PageType
            XmlElement pageType = doc.CreateElement("PageType");
            // The enum name is stored so Enum.TryParse in UpdateFileToBzone can read it back.
            pageType.InnerText = m_PageType.ToString();
            root.AppendChild(pageType);

            // SampleCount
            if (cbx_SampleNumber.SelectedItem != null)
            {
                XmlElement sampleCount = doc.CreateElement("SampleCount");
                // The element is written only when an item is selected, and SelectionBoxItem gives
                // the displayed value. A cleared picker with SelectedIndex -1 adds no element.
                sampleCount.InnerText = cbx_SampleNumber.SelectionBoxItem.ToString();
                root.AppendChild(sampleCount);
            }

            // SampleTubeType
            if (m_PageType == ScreenManager.BPageType.Serial_Dilute)
            {
                // In Serial_Dilute mode the dilute-sample button is saved under the SampleTubeType
                // name. On load that name fills btnSampleTubeTypeShow with TubeUsage.Sample.
                if (btnDiluteSampleTubeTypeShow.Content.ToString() != "")
                {
                    XmlElement sampleTubeType = doc.CreateElement("SampleTubeType");
                    sampleTubeType.InnerText = btnDiluteSampleTubeTypeShow.Content.ToString();
                    root.AppendChild(sampleTubeType);
                }
            }
            else
            {
                if (btnSampleTubeTypeShow.Content.ToString() != "")
                {
                    XmlElement sampleTubeType = doc.CreateElement("SampleTubeType");
                    sampleTubeType.InnerText = btnSampleTubeTypeShow.Content.ToString();
                    root.AppendChild(sampleTubeType);
                }
            }

            // RepeatTimes
            if (cbx_RepeatTimes.SelectedItem != null)
            {
                XmlElement repeatTimes = doc.CreateElement("RepeatTimes");
                repeatTimes.InnerText = cbx_RepeatTimes.SelectionBoxItem.ToString();
                root.AppendChild(repeatTimes);
            }


            // PositiveControlCount
            if (cbx_PositiveControlNumber.SelectedItem != null)
            {
                XmlElement positiveControlCount = doc.CreateElement("PositiveControlCount");
                positiveControlCount.InnerText = cbx_PositiveControlNumber.SelectionBoxItem.ToString();
                root.AppendChild(positiveControlCount);
            }

            // PositiveTubeType
            if (btnPositiveTubeTypeShow.Content.ToString() != "")
            {
                XmlElement positiveTubeType = doc.CreateElement("PositiveTubeType");
                positiveTubeType.InnerText = btnPositiveTubeTypeShow.Content.ToString();
                root.AppendChild(positiveTubeType);
            }

            // NegativeControlCount
            if (cbx_NegativeControlNumber.SelectedItem != null)
            {
                XmlElement negativeControlCount = doc.CreateElement("NegativeControlCount");
                negativeControlCount.InnerText = cbx_NegativeControlNumber.SelectionBoxItem.ToString();
                root.AppendChild(negativeControlCount);
            }

            // NegativeTubeType
            if (btnNegativeTubeTypeShow.Content.ToString() != "")
            {
                XmlElement negativeTubeType = doc.CreateElement("NegativeTubeType");
                negativeTubeType.InnerText = btnNegativeTubeTypeShow.Content.ToString();
                root.AppendChild(negativeTubeType);
            }

            // NTCCount
            if (cbx_NTCNumber.SelectedItem != null)
            {
                XmlElement nTCCount = doc.CreateElement("NTCCount");
                nTCCount.InnerText = cbx_NTCNumber.SelectionBoxItem.ToString();
                root.AppendChild(nTCCount);
            }

            // NTCTubeType
            if (m_PageType == ScreenManager.BPageType.Serial_Dilute)
            {
                // In Serial_Dilute mode the water tube is saved as WaterTubeType. In other modes
                // the NTC tube is saved as NTCTubeType.
                if (btnWaterTubeTypeShow.Content.ToString() != "")
                {
                    XmlElement nTCTubeType = doc.CreateElement("WaterTubeType");
                    nTCTubeType.InnerText = btnWaterTubeTypeShow.Content.ToString();
                    root.AppendChild(nTCTubeType);
                }
            }
            else
            {
                if (btnNTCTubeTypeShow.Content.ToString() != "")
                {
                    XmlElement nTCTubeType = doc.CreateElement("NTCTubeType");
                    nTCTubeType.InnerText = btnNTCTubeTypeShow.Content.ToString();
                    root.AppendChild(nTCTubeType);
                }
            }

            // StandardCount
            if (cbx_StandardNumber.SelectedItem != null)
            {
                XmlElement standardCount = doc.CreateElement("StandardCount");
                standardCount.InnerText = cbx_StandardNumber.SelectionBoxItem.ToString();
                root.AppendChild(standardCount);
            }

            // StandardTubeType
            if (btnStandardTubeTypeShow.Content.ToString() != "")
            {
                XmlElement standardTubeType = doc.CreateElement("StandardTubeType");
                standardTubeType.InnerText = btnStandardTubeTypeShow.Content.ToString();
                root.AppendChild(standardTubeType);
            }

            // Kit
            for (int kitID = 4; kitID < 9; kitID++)
            {
                // Kit slots 4 to 8 are written, and slots whose usage is NotDefine or Garbage are
                // skipped. KitName is saved as FileName, which UpdateFileToBzone passes to
                // PutTrayOnCanvas for the same KitID.
                if (KitManager.Kits[kitID].KitUsage == KitUsage.NotDefine || KitManager.Kits[kitID].KitUsage == KitUsage.Garbage)
                    continue;

                XmlElement kit = doc.CreateElement("Kit");
                XmlElement fileName = doc.CreateElement("FileName");
                fileName.InnerText = KitManager.Kits[kitID].KitName;
                XmlElement kitIDElement = doc.CreateElement("KitID");
                kitIDElement.InnerText = kitID.ToString();

                kit.AppendChild(fileName);
                kit.AppendChild(kitIDElement);

                root.AppendChild(kit);
            }

            //KitMode
            XmlElement kitMode = doc.CreateElement("KitMode");
            // KitMode is always written as the enum name, whichever mode is active.
            kitMode.InnerText = m_currentPremixMode.ToString();
            root.AppendChild(kitMode);

            // An agent name is stored only in AgentName mode, and it needs a selected item in
            // cbx_KitList.
            if (m_currentPremixMode == PreMixMode.AgentName)
            {
                XmlElement agentName = doc.CreateElement("AgentName");
                agentName.InnerText = cbx_KitList.SelectedItem.ToString();
                root.AppendChild(agentName);
            }

            //ReactionASelect
            XmlElement xmlElementReactionASelect = doc.CreateElement("ReactionASelect");
            // PremixEnable is always written from ReactionSettingList[0], the slot for reaction A.
            // The mix flags and volumes are added only when that reaction is enabled, so loading a
            // disabled reaction leaves its controls as they were.
            XmlElement xmlElementReactionAEnable = doc.CreateElement("PremixEnable");
            xmlElementReactionAEnable.InnerText = BZoneFunctionProcessor.ReactionSettingList[0].isEnable.ToString();
            xmlElementReactionASelect.AppendChild(xmlElementReactionAEnable);
            if (BZoneFunctionProcessor.ReactionSettingList[0].isEnable)
            {
                XmlElement xe_cbxReactionA_TemplateMixAspirate = doc.CreateElement("TemplateMixAspirate");
                xe_cbxReactionA_TemplateMixAspirate.InnerText = cbxReactionA_TemplateMixAspirate.IsChecked.ToString();
                xmlElementReactionASelect.AppendChild(xe_cbxReactionA_TemplateMixAspirate);

                XmlElement xe_cbxReactionA_TemplateMixDispense = doc.CreateElement("TemplateMixDispense");
                xe_cbxReactionA_TemplateMixDispense.InnerText = cbxReactionA_TemplateMixDispense.IsChecked.ToString();
                xmlElementReactionASelect.AppendChild(xe_cbxReactionA_TemplateMixDispense);

                XmlElement xe_tbxReactionA_PremixMixAspirate = doc.CreateElement("PremixMixAspirate");
                // IsChecked is a nullable bool, so an indeterminate check box writes an empty
                // string here.
                xe_tbxReactionA_PremixMixAspirate.InnerText = cbxReactionA_PremixMixAspirate.IsChecked.ToString();
                xmlElementReactionASelect.AppendChild(xe_tbxReactionA_PremixMixAspirate);

                XmlElement xe_tbxReactionA_TotalVolume = doc.CreateElement("TotalVolume");
                xe_tbxReactionA_TotalVolume.InnerText = tbxReactionA_TotalVolume.Text;
                xmlElementReactionASelect.AppendChild(xe_tbxReactionA_TotalVolume);

                XmlElement xe_tbxReactionA_TemplateVolume = doc.CreateElement("TemplateVolume");
                xe_tbxReactionA_TemplateVolume.InnerText = tbxReactionA_TemplateVolume.Text;
                xmlElementReactionASelect.AppendChild(xe_tbxReactionA_TemplateVolume);

                XmlElement xe_tbxReactionA_PremixVolume = doc.CreateElement("PremixVolume");
                xe_tbxReactionA_PremixVolume.InnerText = tbxReactionA_PremixVolume.Text;
                xmlElementReactionASelect.AppendChild(xe_tbxReactionA_PremixVolume);
            }

            root.AppendChild(xmlElementReactionASelect);

            //ReactionBSelect
            XmlElement xmlElementReactionBSelect = doc.CreateElement("ReactionBSelect");
            XmlElement xmlElementReactionBEnable = doc.CreateElement("PremixEnable");
            // ReactionSettingList[1] is reaction B. The rest follows the same pattern as reaction
            // A.
            xmlElementReactionBEnable.InnerText = BZoneFunctionProcessor.ReactionSettingList[1].isEnable.ToString();
            xmlElementReactionBSelect.AppendChild(xmlElementReactionBEnable);
            if (BZoneFunctionProcessor.ReactionSettingList[1].isEnable)
            {
                XmlElement xe_cbxReactionB_TemplateMixAspirate = doc.CreateElement("TemplateMixAspirate");
                xe_cbxReactionB_TemplateMixAspirate.InnerText = cbxReactionB_TemplateMixAspirate.IsChecked.ToString();
                xmlElementReactionBSelect.AppendChild(xe_cbxReactionB_TemplateMixAspirate);

                XmlElement xe_cbxReactionB_TemplateMixDispense = doc.CreateElement("TemplateMixDispense");
                xe_cbxReactionB_TemplateMixDispense.InnerText = cbxReactionB_TemplateMixDispense.IsChecked.ToString();
                xmlElementReactionBSelect.AppendChild(xe_cbxReactionB_TemplateMixDispense);

                XmlElement xe_tbxReactionB_PremixMixAspirate = doc.CreateElement("PremixMixAspirate");
                xe_tbxReactionB_PremixMixAspirate.InnerText = cbxReactionB_PremixMixAspirate.IsChecked.ToString();
                xmlElementReactionBSelect.AppendChild(xe_tbxReactionB_PremixMixAspirate);

                XmlElement xe_tbxReactionB_TotalVolume = doc.CreateElement("TotalVolume");
                xe_tbxReactionB_TotalVolume.InnerText = tbxReactionB_TotalVolume.Text;
                xmlElementReactionBSelect.AppendChild(xe_tbxReactionB_TotalVolume);

                XmlElement xe_tbxReactionB_TemplateVolume = doc.CreateElement("TemplateVolume");
                xe_tbxReactionB_TemplateVolume.InnerText = tbxReactionB_TemplateVolume.Text;
                xmlElementReactionBSelect.AppendChild(xe_tbxReactionB_TemplateVolume);

                XmlElement xe_tbxReactionB_PremixVolume = doc.CreateElement("PremixVolume");
                xe_tbxReactionB_PremixVolume.InnerText = tbxReactionB_PremixVolume.Text;
                xmlElementReactionBSelect.AppendChild(xe_tbxReactionB_PremixVolume);
            }

            root.AppendChild(xmlElementReactionBSelect);

            //ReactionCSelect
            XmlElement xmlElementReactionCSelect = doc.CreateElement("ReactionCSelect");
            XmlElement xmlElementReactionCEnable = doc.CreateElement("PremixEnable");
            // ReactionSettingList[2] is reaction C. The rest follows the same pattern as reaction
            // A.
            xmlElementReactionCEnable.InnerText = BZoneFunctionProcessor.ReactionSettingList[2].isEnable.ToString();
            xmlElementReactionCSelect.AppendChild(xmlElementReactionCEnable);
            if (BZoneFunctionProcessor.ReactionSettingList[2].isEnable)
            {
                XmlElement xe_cbxReactionC_TemplateMixAspirate = doc.CreateElement("TemplateMixAspirate");
                xe_cbxReactionC_TemplateMixAspirate.InnerText = cbxReactionC_TemplateMixAspirate.IsChecked.ToString();
                xmlElementReactionCSelect.AppendChild(xe_cbxReactionC_TemplateMixAspirate);

                XmlElement xe_cbxReactionC_TemplateMixDispense = doc.CreateElement("TemplateMixDispense");
                xe_cbxReactionC_TemplateMixDispense.InnerText = cbxReactionC_TemplateMixDispense.IsChecked.ToString();
                xmlElementReactionCSelect.AppendChild(xe_cbxReactionC_TemplateMixDispense);

                XmlElement xe_tbxReactionC_PremixMixAspirate = doc.CreateElement("PremixMixAspirate");
                xe_tbxReactionC_PremixMixAspirate.InnerText = cbxReactionC_PremixMixAspirate.IsChecked.ToString();
                xmlElementReactionCSelect.AppendChild(xe_tbxReactionC_PremixMixAspirate);

                XmlElement xe_tbxReactionC_TotalVolume = doc.CreateElement("TotalVolume");
                xe_tbxReactionC_TotalVolume.InnerText = tbxReactionC_TotalVolume.Text;
                xmlElementReactionCSelect.AppendChild(xe_tbxReactionC_TotalVolume);

                XmlElement xe_tbxReactionC_TemplateVolume = doc.CreateElement("TemplateVolume");
                xe_tbxReactionC_TemplateVolume.InnerText = tbxReactionC_TemplateVolume.Text;
                xmlElementReactionCSelect.AppendChild(xe_tbxReactionC_TemplateVolume);

                XmlElement xe_tbxReactionC_PremixVolume = doc.CreateElement("PremixVolume");
                xe_tbxReactionC_PremixVolume.InnerText = tbxReactionC_PremixVolume.Text;
                xmlElementReactionCSelect.AppendChild(xe_tbxReactionC_PremixVolume);
            }

            root.AppendChild(xmlElementReactionCSelect);

            //ReactionDSelect
            XmlElement xmlElementReactionDSelect = doc.CreateElement("ReactionDSelect");
            XmlElement xmlElementReactionDEnable = doc.CreateElement("PremixEnable");
            // ReactionSettingList[3] is reaction D. The rest follows the same pattern as reaction
            // A.
            xmlElementReactionDEnable.InnerText = BZoneFunctionProcessor.ReactionSettingList[3].isEnable.ToString();
            xmlElementReactionDSelect.AppendChild(xmlElementReactionDEnable);
            if (BZoneFunctionProcessor.ReactionSettingList[3].isEnable)
            {
                XmlElement xe_cbxReactionD_TemplateMixAspirate = doc.CreateElement("TemplateMixAspirate");
                xe_cbxReactionD_TemplateMixAspirate.InnerText = cbxReactionD_TemplateMixAspirate.IsChecked.ToString();
                xmlElementReactionDSelect.AppendChild(xe_cbxReactionD_TemplateMixAspirate);

                XmlElement xe_cbxReactionD_TemplateMixDispense = doc.CreateElement("TemplateMixDispense");
                xe_cbxReactionD_TemplateMixDispense.InnerText = cbxReactionD_TemplateMixDispense.IsChecked.ToString();
                xmlElementReactionDSelect.AppendChild(xe_cbxReactionD_TemplateMixDispense);

                XmlElement xe_tbxReactionD_PremixMixAspirate = doc.CreateElement("PremixMixAspirate");
                xe_tbxReactionD_PremixMixAspirate.InnerText = cbxReactionD_PremixMixAspirate.IsChecked.ToString();
                xmlElementReactionDSelect.AppendChild(xe_tbxReactionD_PremixMixAspirate);

                XmlElement xe_tbxReactionD_TotalVolume = doc.CreateElement("TotalVolume");
                xe_tbxReactionD_TotalVolume.InnerText = tbxReactionD_TotalVolume.Text;
                xmlElementReactionDSelect.AppendChild(xe_tbxReactionD_TotalVolume);

                XmlElement xe_tbxReactionD_TemplateVolume = doc.CreateElement("TemplateVolume");
                xe_tbxReactionD_TemplateVolume.InnerText = tbxReactionD_TemplateVolume.Text;
                xmlElementReactionDSelect.AppendChild(xe_tbxReactionD_TemplateVolume);

                XmlElement xe_tbxReactionD_PremixVolume = doc.CreateElement("PremixVolume");
                xe_tbxReactionD_PremixVolume.InnerText = tbxReactionD_PremixVolume.Text;
                xmlElementReactionDSelect.AppendChild(xe_tbxReactionD_PremixVolume);
            }

            root.AppendChild(xmlElementReactionDSelect);

            //PreMix Kit Setting
            Kit preMixKit = KitManager.GetTargetKit(KitUsage.PreMix);

            // Premix materials are saved only when a premix kit is loaded and has a settings list.
            if (preMixKit != null && preMixKit.PreMixKitSettings != null)
            {
                List<PreMixKitSetting> preMixKitList = preMixKit.PreMixKitSettings;

                XmlElement xmlElementPremixKitSettings = doc.CreateElement("PremixKitSettings");

                for (int index = 0; index < preMixKitList.Count; index++)
                {
                    XmlElement premixMaterial = doc.CreateElement("PremixMaterial");

                    XmlElement isActivate = doc.CreateElement("IsActivate");
                    isActivate.InnerText = preMixKitList[index].IsActivate.ToString();

                    XmlElement tubeID = doc.CreateElement("TubeID");
                    // TubeID is the position in PreMixKitSettings, for example 0 for the first
                    // material. UpdateFileToBzone uses it directly as the index when restoring.
                    tubeID.InnerText = index.ToString();

                    XmlElement tubeType = doc.CreateElement("TubeType");
                    tubeType.InnerText = preMixKitList[index].TubeType;

                    XmlElement component = doc.CreateElement("Component");
                    component.InnerText = preMixKitList[index].Component;

                    XmlElement preMixKitVolume = doc.CreateElement("PreMixKitVolume");
                    preMixKitVolume.InnerText = preMixKitList[index].PreMixKitVolume;

                    premixMaterial.AppendChild(isActivate);
                    premixMaterial.AppendChild(tubeID);
                    premixMaterial.AppendChild(tubeType);
                    premixMaterial.AppendChild(component);
                    premixMaterial.AppendChild(preMixKitVolume);

                    xmlElementPremixKitSettings.AppendChild(premixMaterial);
                }

                root.AppendChild(xmlElementPremixKitSettings);
            }

            //DiuteSampleCount
            switch (m_PageType)
            {
                // Dilution data is written only in Serial_Dilute mode. DiluteSampleCount is the
                // number of entries, followed by one DiluteData element per entry.
                case ScreenManager.BPageType.Serial_Dilute:
                    XmlElement diuteSampleCount = doc.CreateElement("DiluteSampleCount");
                    diuteSampleCount.InnerText = BzoneReport.SampleDiluteData.Count.ToString();
                    root.AppendChild(diuteSampleCount);

                    for (int index = 0; index < BzoneReport.SampleDiluteData.Count; index++)
                    {
                        XmlElement diluteData = doc.CreateElement("DiluteData");
                        XmlElement sampleNo = doc.CreateElement("SampleNo");
                        // SampleNo is written 1-based, so entry index 0 becomes "1". The loader
                        // subtracts 1 to get the index back.
                        sampleNo.InnerText = (index + 1).ToString();
                        XmlElement xDilute = doc.CreateElement("Dilute");
                        xDilute.InnerText = BzoneReport.SampleDiluteData[index].Dilute.ToString();
                        XmlElement repeatTime = doc.CreateElement("RepeatTime");
                        repeatTime.InnerText = BzoneReport.SampleDiluteData[index].RepeatTimes.ToString();

                        diluteData.AppendChild(sampleNo);
                        diluteData.AppendChild(xDilute);
                        diluteData.AppendChild(repeatTime);
                        root.AppendChild(diluteData);
                    }
                    break;
            }

            return root;
        }

        /// <summary>
        /// Runs when the B-zone run monitor reports it has finished. A call from a worker thread is
        /// re-sent through Dispatcher.Invoke, which blocks until the UI-thread call completes.
        /// After a premix detection run, each premix row is graded OK or NG from its measured
        /// liquid height.
        /// </summary>
        private void BZoneProcessMonitor_Finished(TimeSpan RealSpendTime)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new FinishedInvoker(BZoneProcessMonitor_Finished), new object[] { RealSpendTime});
            }
            else
            {
                // Does nothing if the page is not loaded, because the grid and deck check below
                // assume the visual tree is present.
                if (!this.IsLoaded)
                    return;

                if (BZoneProcessMonitor.isPremixDetecting)
                {
                    List<PreMixKitSetting> preMixSource = (List<PreMixKitSetting>)dgv_PreMixSetting.ItemsSource;
                    // Both flags are cleared before grading, so a later finish event does not
                    // regrade unless a new detection run sets isPremixDetecting again.
                    BZoneProcessMonitor.isRunFinished = false;
                    BZoneProcessMonitor.isPremixDetecting = false;

                    for (int index = 0; index < preMixSource.Count; index++)
                    {
                        // Grid row IDs are 1-based, while monitor heights are indexed from 0. A
                        // row with ID 3 reads height index 2.
                        int realIndex = preMixSource[index].ID - 1;
                        double height = BZoneProcessMonitor.GetPreMixHeight(realIndex);
                        double vol = BZoneFunctionProcessor.CalculateLiquidVolumeFromHeight(height, preMixSource[index].tube);
                        preMixSource[index].RealVol = vol;
                        // The comparison is strict. If CalculateVol is 50, a measured 49.9 is NG
                        // and exactly 50 is OK.
                        if (vol < preMixSource[index].CalculateVol)
                        {
                            preMixSource[index].OKNG = "NG";
                        }
                        else
                        {
                            preMixSource[index].OKNG = "OK";
                        }
                    }
                }
                // The deck check runs after every finish on the loaded page, whether or not premix
                // detection took place.
                CheckDeckSettingOK();
            }
        }
        #endregion
    }
}
