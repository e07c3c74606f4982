/*
 * Drives the B-zone settings page's tab switching and the tables and tray previews behind each
 * tab. When a tab is selected, the handler first copies the repeat and NTC combo values into
 * member fields. It then refreshes what that tab shows: reaction tables rebuilt from the premix
 * kit's PreMixA–D lists, the deck layout with its sample, tip and premix trays, the execute
 * checks, or the pre-run report. Sample rows are placed in SampleSourceData.Members in a fixed
 * order of unknowns, positive, negative, NTC and standards, while each serial-dilute sample is
 * expanded into one sub-row per repeat. Tray lists come from KitManager.KitLibrary, and fixed name
 * and index switches tie the deck canvases and highlight borders to KitManager.Kits slots, with
 * slot 10 used for the ELER tray.
 */
namespace PCRPrepare
{
    using PLCCommunicateTool;
    using static PCRPrepare.ScreenManager;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class BZonePage : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        /// <summary>
        /// Runs on every tab change and refreshes only the newly selected tab's content. The steps
        /// are separate ifs rather than an else chain, so the hide-button, premix-grid and
        /// member-copy steps also run alongside the tab-specific refresh.
        /// </summary>
        private void TabGroupBZoneSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event, so a ComboBox, ListBox or DataGrid
            // inside a tab raises it too. Returning unless the source is a TabControl keeps those
            // inner selections from re-running the whole refresh, and setting Handled stops any
            // outer tab control from reacting again.
            if (!(e.Source is TabControl))
            {
                return;
            }
            e.Handled = true;
            if (((TabControl)sender).SelectedItem != tabBZoneSample)
            {
                // Whenever the newly selected tab is not the sample tab, the repeat and NTC combo
                // values are copied into m_nReapeatTime and m_nNTCNumber, so later steps such as
                // tip counting and pre-run checks see the latest choices.
                UpdateMemberDataFromDataGrid();
            }
            if (((TabControl)sender).SelectedItem == tabBZoneSample)
            {
                // The back-to-A-zone button appears only on the sample tab, and only for ELER and
                // Constant_Dilute pages. On every other tab it is hidden.
                btnBackToAZone.Visibility = ((this.m_PageType == BPageType.ELER) || (this.m_PageType == BPageType.Constant_Dilute)) ? Visibility.Visible : Visibility.Hidden;
            }
            else
            { 
                btnBackToAZone.Visibility = Visibility.Hidden;
            }
            if (((TabControl)sender).SelectedItem == tabBZoneAssay)
            {
                this.ReloadAssaySettingTable();
            }
            if (((TabControl)sender).SelectedItem == tabBZoneDeckLayout)
            {
                // The sample count is checked and the tips are drawn before any trays are placed
                // on the deck layout.
                this.CheckSampleCountValid();
                this.DrawTip();
                switch (this.m_PageType)
                {
                    case BPageType.ELER:
                    case BPageType.Constant_Dilute:
                        // ELER and Constant_Dilute pages put their input samples on Canvas_ELER,
                        // so both fixed 24 and 48 sample blocks are hidden.
                        this.Pre_Sample_24.Visibility = Visibility.Hidden;
                        this.Pre_Sample_48.Visibility = Visibility.Hidden;
                        PutInputSampleOnCanvas(Canvas_ELER, this.m_nSampleNumber, KitUsage.Sample);
                        break;

                    case BPageType.Normal:
                    case BPageType.Serial_Dilute:
                        // For Normal and Serial_Dilute pages, the first block appears once any
                        // sample exists and the second once there are more than 24. For example,
                        // 10 samples shows only the 24 block, while 30 samples shows both.
                        Pre_Sample_24.Visibility = m_nSampleNumber > 0 ? Visibility.Visible : Visibility.Hidden;
                        Pre_Sample_48.Visibility = m_nSampleNumber > 24 ? Visibility.Visible : Visibility.Hidden;
                        break;
                }
                // When isOutPutOK returns true, the reaction output canvas is locked and dimmed to
                // 0.2 opacity. Otherwise it is editable at full opacity.
                if (isOutPutOK())
                {
                    CanvasReactionOutput.IsEnabled = false;
                    CanvasReactionOutput.Opacity = 0.2;
                }
                else
                {
                    CanvasReactionOutput.IsEnabled = true;
                    CanvasReactionOutput.Opacity = 1;
                } 
                // Falls back to the first tip tray when nothing is selected.
                if(ListTipTray.SelectedIndex == -1)
                {
                    ListTipTray.SelectedIndex = 0;
                }
                // When a premix kit exists, its tubes are placed, the activation flags are
                // refreshed, the tray is drawn on Canvas_P6 and its preview is painted as set. The
                // kit is fetched again for each of these calls.
                if(KitManager.GetTargetKit(KitUsage.PreMix) != null)
                {
                    PutPreMixTubeToKit(KitManager.GetTargetKit(KitUsage.PreMix));
                    RefreshPremixActivateProperty();
                    DrawSelectTray(Canvas_P6, KitManager.GetTargetKit(KitUsage.PreMix));
                    UpdateKitPreview(Canvas_P6);
                    PreviewP6.Background = BRUSH_PREVIEW_TRAYSET;
                    
                }
                // Invokes the tip-area mouse handler with null sender and arguments to refresh the
                // tip area as if it had been clicked, so that handler is expected to cope with
                // nulls.
                CanvasTipArea_MouseDown(null, null);
            }

            if (((TabControl)sender).SelectedItem != this.tabBZonePremix)
            {
                // The premix grid selection is cleared whenever another tab is shown, so returning
                // to the premix tab starts with no row selected.
                this.dgv_PremixKitSetting.SelectedIndex = -1;
            }
            if (((TabControl)sender).SelectedItem == tabBZoneExcute)
            {
                this.CheckExcuteSetting();
            }
            if (((TabControl)sender).SelectedItem == tabBZonePreRunReport)
            {
                this.ShowPreRunReport();
            }
        }

        /// <summary>
        /// All four reaction tables are disabled first, and then each is re-enabled only when its
        /// premix list is non-empty and its first entry is active. With no premix kit, or an empty
        /// PreMixA list, the method stops with all four tables disabled and the volumes untouched.
        /// </summary>
        private void ReloadAssaySettingTable()
        {
            Kit targetKit = KitManager.GetTargetKit(KitUsage.PreMix);
            DisableTable(Reactions.Reaction_A);
            DisableTable(Reactions.Reaction_B);
            DisableTable(Reactions.Reaction_C);
            DisableTable(Reactions.Reaction_D);
            if (targetKit == null || targetKit.GetPreMixPrepareList(TubeUsage.PreMixA).Count == 0)
            {
                return;
            } 
            // In AgentName mode with a kit that is not direct output, reaction A's total volume
            // comes from the kit and is locked, formatted to one decimal (a TotalVolume of 25
            // shows as "25.0"). In every other case the field stays editable.
            if(m_currentPremixMode == PreMixMode.AgentName && targetKit != null && !targetKit.isDirectOutput)
            {
                this.tbxReactionA_TotalVolume.IsEnabled = false;
                this.tbxReactionA_TotalVolume.Text = targetKit.TotalVolume.ToString("0.0");
            }
            else
            {
                this.tbxReactionA_TotalVolume.IsEnabled = true;
            }
            List<PreMixKitSetting> preMixA = targetKit.GetPreMixPrepareList(TubeUsage.PreMixA);
            List<PreMixKitSetting> preMixB = targetKit.GetPreMixPrepareList(TubeUsage.PreMixB);
            List<PreMixKitSetting> preMixC = targetKit.GetPreMixPrepareList(TubeUsage.PreMixC);
            List<PreMixKitSetting> preMixD = targetKit.GetPreMixPrepareList(TubeUsage.PreMixD);
            // Only the first entry of each list decides whether that table is enabled. Later
            // entries' IsActivate flags are not consulted.
            if (preMixA.Count != 0 && preMixA[0].IsActivate)
            {
                EnableTable(Reactions.Reaction_A);
            }
            if (preMixB.Count != 0 && preMixB[0].IsActivate)
            {
                EnableTable(Reactions.Reaction_B);
            }
            if (preMixC.Count != 0 && preMixC[0].IsActivate)
            {
                EnableTable(Reactions.Reaction_C);
            }
            if (preMixD.Count != 0 && preMixD[0].IsActivate)
            {
                EnableTable(Reactions.Reaction_D);
            }
            // The template volume is recalculated after the tables are enabled and before the
            // SetReaction calls fill them in.
            this.CalculateTemplateVolume();
            // AgentName and AutomaticSetup fill only reaction A, ManualSetup fills all four, and
            // DiluteKitSetup fills none.
            if ((this.m_currentPremixMode == PreMixMode.AgentName || this.m_currentPremixMode == PreMixMode.AutomaticSetup) && targetKit != null)
            {
                this.SetReactionA();
            }
            if(this.m_currentPremixMode == PreMixMode.ManualSetup)
            {
                this.SetReactionA();
                this.SetReactionB();
                this.SetReactionC();
                this.SetReactionD();
            }
        }

        /// <summary>
        /// The repeat count is the combo index plus one, so index 0 means one repeat, and no
        /// selection (index -1) gives 0. The NTC number is the selected index itself, or 0 when
        /// nothing is selected.
        /// </summary>
        private void UpdateMemberDataFromDataGrid()
        {
            m_nReapeatTime = cbx_RepeatTimes.SelectedIndex + 1;
            m_nNTCNumber = cbx_NTCNumber.SelectedItem == null ? 0 : cbx_NTCNumber.SelectedIndex;
        }

        /// <summary>
        /// Shows or hides reaction borders A–D from the isEnable flags of ReactionSettingList
        /// entries 0–3, which InitReactionSetting creates in A–D order. Indexing assumes at least
        /// four entries. Serial_Dilute pages leave the borders as they are.
        /// </summary>
        private void GetReactionSelections()
        {
            switch(this.m_PageType)
            {
                case BPageType.Normal:
                case BPageType.ELER:
                case BPageType.Constant_Dilute:
                    if (BZoneFunctionProcessor.ReactionSettingList[0].isEnable)
                    {
                        this.BorderReactionA.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.BorderReactionA.Visibility = Visibility.Hidden;
                    }
                    if (BZoneFunctionProcessor.ReactionSettingList[1].isEnable)
                    {
                        this.BorderReactionB.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.BorderReactionB.Visibility = Visibility.Hidden;
                    }
                    if (BZoneFunctionProcessor.ReactionSettingList[2].isEnable)
                    {
                        this.BorderReactionC.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.BorderReactionC.Visibility = Visibility.Hidden;
                    }
                    if (BZoneFunctionProcessor.ReactionSettingList[3].isEnable)
                    {
                        this.BorderReactionD.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.BorderReactionD.Visibility = Visibility.Hidden;
                    }
                    break;

                case BPageType.Serial_Dilute:
                    break;
            }

        }

        /// <summary>
        /// Rebuilds the measurement grid from the premix kit's active settings, but only when
        /// m_isPreMixChanged is set. Without a premix kit, the grid is emptied and select-all is
        /// unchecked on every call, whatever the flag says.
        /// </summary>
        private void GetPreMixKitSettingsToMeasureTable()
        {
            Kit targetKit = KitManager.GetTargetKit(KitUsage.PreMix);
            if (targetKit == null)
            {
                this.dgv_PreMixSetting.ItemsSource = null;
                this.cbxSelectMeasureAll.IsChecked = false;
                return;
            }
            if (!m_isPreMixChanged)
            {
                return;
            }
            // Stored premix heights are cleared and select-all is unchecked before the rows are
            // rebuilt, so earlier measurements are discarded along with the old rows.
            BZoneProcessMonitor.ClearPreMixHeight();
            this.cbxSelectMeasureAll.IsChecked = false;

            List<PreMixKitSetting> preMixKitSettings = new List<PreMixKitSetting>();
            // Only active settings are listed, and the mode decides which tube usages qualify.
            // AgentName and AutomaticSetup list ingredients, premix water and water; ManualSetup
            // lists PreMixA–D and water; DiluteKitSetup lists water only. Any other mode leaves
            // the grid empty.
            switch(m_currentPremixMode)
            {
                case PreMixMode.AgentName:
                case PreMixMode.AutomaticSetup:
                    for (int nIndex = 0; nIndex < targetKit.PreMixKitSettings.Count; nIndex++)
                    {
                        if (!targetKit.PreMixKitSettings[nIndex].IsActivate)
                        {
                            continue;
                        }
                        if (targetKit.PreMixKitSettings[nIndex].TubeUsage == TubeUsage.PreMixIngredients || targetKit.PreMixKitSettings[nIndex].TubeUsage == TubeUsage.PreMixWater || targetKit.PreMixKitSettings[nIndex].TubeUsage == TubeUsage.Water)
                        {
                            preMixKitSettings.Add(targetKit.PreMixKitSettings[nIndex]);
                        }
                    }
                    break;

                case PreMixMode.ManualSetup:
                    for (int nIndex = 0; nIndex < targetKit.PreMixKitSettings.Count; nIndex++)
                    {
                        if (!targetKit.PreMixKitSettings[nIndex].IsActivate)
                        {
                            continue;
                        }
                        if (targetKit.PreMixKitSettings[nIndex].TubeUsage == TubeUsage.PreMixA || targetKit.PreMixKitSettings[nIndex].TubeUsage == TubeUsage.PreMixB || targetKit.PreMixKitSettings[nIndex].TubeUsage == TubeUsage.PreMixC || targetKit.PreMixKitSettings[nIndex].TubeUsage == TubeUsage.PreMixD || targetKit.PreMixKitSettings[nIndex].TubeUsage == TubeUsage.Water)
                        { 
                            preMixKitSettings.Add(targetKit.PreMixKitSettings[nIndex]);
                        }
                    }
                    break;

                case PreMixMode.DiluteKitSetup:
                    for (int nIndex = 0; nIndex < targetKit.PreMixKitSettings.Count; nIndex++)
                    {
                        if (!targetKit.PreMixKitSettings[nIndex].IsActivate)
                        {
                            continue;
                        } 
                        if (targetKit.PreMixKitSettings[nIndex].TubeUsage == TubeUsage.Water)
                        {
                            preMixKitSettings.Add(targetKit.PreMixKitSettings[nIndex]);
                        }
                    }
                    break;
            }

            // Allows 50 units per row plus room for two more, so 3 settings give a height of 250
            // and none gives 100.
            dgv_PreMixSetting.Height = (preMixKitSettings.Count + 2) * 50;
            this.dgv_PreMixSetting.ItemsSource = preMixKitSettings;
            // Clearing the flag makes later calls skip the rebuild until something sets it again.
            m_isPreMixChanged = false;
        }

        /// <summary>
        /// Sums the tip counts of kit slots 0–3 and compares the total with the count the generated
        /// commands need. A shortfall colours the total red and shows the warning label; otherwise
        /// the total is green. For example, 96 available against 100 required shows red.
        /// </summary>
        private void GetTipCountFromTray()
        {
            int nTotalTipNumber = KitManager.Kits[0].TipCount + KitManager.Kits[1].TipCount + KitManager.Kits[2].TipCount + KitManager.Kits[3].TipCount;

            this.tbxTotalTipNumber.Text = nTotalTipNumber.ToString();

            // This call also writes the required count into its own text box as a side effect.
            int nMinimumTip = this.UpdateMininumTipNumber();

            if (nMinimumTip > nTotalTipNumber)
            {
                this.tbxTotalTipNumber.Foreground = System.Windows.Media.Brushes.Red;
                this.lblTipNotEnough.Visibility = Visibility.Visible;
            }
            else
            {
                this.tbxTotalTipNumber.Foreground = System.Windows.Media.Brushes.Green;
                this.lblTipNotEnough.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Generates the command list with false as the argument, counts the tips those commands
        /// need, shows the count and returns it.
        /// </summary>
        private int UpdateMininumTipNumber()
        {
            List<FunctionBase> list = this.GenerateCMD(false);
            int num = BZoneFunctionProcessor.CountCommandTipRequire(list);
            this.tbxRequireTipNumber.Text = num.ToString();
            return num;
        }

        /// <summary>
        /// Paints each child canvas of the preview by matching it to the kit at the same index. A
        /// slot counts as set when it has a tray and a non-default KitUsage. The indexing assumes
        /// KitManager.Kits has at least as many entries as there are child canvases.
        /// </summary>
        private void GetTraySettingFromTray(Canvas PreviewCanvas)
        {
            List<Canvas> childObjects = this.GetChildObjects<Canvas>(PreviewCanvas);
            for (int i = 0; i < childObjects.Count; i++)
            {
                if (KitManager.Kits[i].UseTray != null && KitManager.Kits[i].KitUsage != default(KitUsage))
                {
                    childObjects[i].Background = BRUSH_PREVIEW_TRAYSET;
                }
                else
                {
                    childObjects[i].Background = BRUSH_PREVIEW_TRAY_UNSET;
                }
            }
            // A circular tray in kit slot 4 also marks child canvas 5 as set, overriding whatever
            // the loop painted there.
            if (KitManager.Kits[4].UseTray != null && KitManager.Kits[4].UseTray.Shape == TrayShape.Circle)
            {
                childObjects[5].Background = BRUSH_PREVIEW_TRAYSET;
            }
        }

        /// <summary>
        /// Rebuilds the tray tree from the kit library, grouped into folders by brand. A new folder
        /// starts whenever a kit's brand differs from the previous listed kit's, so one brand split
        /// by another brand in the library appears in two folders.
        /// </summary>
        private void GetTrayDataFromDicAndSetDefaultTrayToTreeView(ScreenManager.BPageType bPageType)
        {
            TreePrepareTray.Items.Clear();
            string kitBrand = "";
            foreach(KeyValuePair<string, Kit> kvp in KitManager.KitLibrary)
            {
                Kit tempKit = kvp.Value;
                
                // A kit whose tray name contains "ELER" is never listed. Instead it is drawn on
                // Canvas_ELER and its tray becomes kit slot 10's tray, with the centre computed
                // for slot 10. If several match, the last one in library order wins.
                if (tempKit.UseTray.Name.IndexOf("ELER") != -1)
                {
                    Kit elerKit = kvp.Value;
                    DrawSelectTray(Canvas_ELER, elerKit);
                    KitManager.Kits[10].UseTray = elerKit.UseTray;
                    KitManager.Kits[10].UseTray.CenterCoord = TrayManager.GetTrayCenterPosition(10, KitManager.Kits[10].UseTray.Shape);
                    continue;
                }
                // Tip and premix kits are never listed here, and neither are kits with none of the
                // four mode flags set.
                if (tempKit.KitUsage == KitUsage.Tip || tempKit.KitUsage == KitUsage.PreMix)
                {
                    continue;
                }
                if (!tempKit.isELERMode && !tempKit.isNormalMode && !tempKit.isTCor8Mode && !tempKit.isSerialDiluteMode)
                {
                    continue;
                }
                if (bPageType == BPageType.Normal && !tempKit.isNormalMode)
                {
                    continue;
                }
                if (bPageType == BPageType.ELER && !tempKit.isELERMode)
                {
                    continue;
                }
                // Constant_Dilute pages use the isELERMode flag, the same one as ELER pages.
                if (bPageType == BPageType.Constant_Dilute && !tempKit.isELERMode)
                {
                    continue;
                }
                if (bPageType == BPageType.Serial_Dilute && !tempKit.isSerialDiluteMode)
                {
                    continue;
                }
                if (TreePrepareTray.Items.Count == 0 || kitBrand != tempKit.KitBrand)
                {
                    MenuItem newFolder = new MenuItem()
                    {
                        Title = tempKit.KitBrand,
                    };
                    TreePrepareTray.Items.Add(newFolder);
                    kitBrand = tempKit.KitBrand;
                }
                // Each kit goes into the last folder, which is the one opened for the current
                // brand.
                MenuItem folder = (MenuItem)TreePrepareTray.Items.GetItemAt(TreePrepareTray.Items.Count - 1);
                folder.Items.Add(new MenuItem()
                {
                    Title = tempKit.KitName
                });
            }
        }

        /// <summary>
        /// Fills the tip tray list with the name of every library kit whose usage is Tip, in
        /// library order.
        /// </summary>
        private void GetTrayDataFromDicAndSetDefaultTray(ScreenManager.BPageType bPageType)
        {
            this.ListTipTray.Items.Clear();
            foreach(KeyValuePair<string, Kit> kvp in KitManager.KitLibrary)
            {
                Kit tempKit = kvp.Value;
                if(tempKit.KitUsage == KitUsage.Tip)
                {
                    this.ListTipTray.Items.Add(tempKit.KitName);
                }
            }
        }

        /// <summary>
        /// Sizes the sample grid and fills SampleSourceData.Members in the order unknowns, positive
        /// controls, negative controls, NTCs and then standards, even though the standard count is
        /// the second parameter. Numbers run 1-based across the whole list: with 4 samples, 1
        /// positive, 1 negative, 2 NTC and 3 standards, the NTCs are "7"–"8" and the standards
        /// "9"–"11".
        /// </summary>
        private void InitTable(int nSampleCount, int nStandardCount, int nPositiveControl, int nNegativeControl, int nNTCCount)
        {
            int nTotalCount = nSampleCount + nStandardCount + nPositiveControl + nNegativeControl + nNTCCount;
            // Below 20 rows the height stays at 840. Otherwise each row beyond 19 adds 40, so 25
            // rows give 840 + 6 × 40 = 1080.
            if (nTotalCount < 20)
            {
                this.Canvas_Sample.Height = 840.0;
                this.dgv_Sample.Height = 840.0;
            }
            else
            {
                this.Canvas_Sample.Height = (double)(840 + (nTotalCount - 19) * 40);
                this.dgv_Sample.Height = (double)(840 + (nTotalCount - 19) * 40);
            }
            List<double> SampleConcentrationList = new List<double>();
            // Concentrations are taken from the A-zone report only for ELER or Constant_Dilute
            // pages whose run has fully finished with optics. A null value becomes 0, while
            // Double.Parse throws FormatException on any text that is not a number. The report
            // must hold at least nSampleCount entries.
            if ((this.PageType == BPageType.ELER || PageType == BPageType.Constant_Dilute) && ProcessMonitor.isAllFinished && ProcessMonitor.isOptics)
            {
                for (int nIndex = 0; nIndex < nSampleCount; nIndex++)
                {
                    if (AzoneReport.SampleDatas[nIndex].SampleConcentration == null)
                    {
                        SampleConcentrationList.Add(0);
                    }
                    else
                    {
                        SampleConcentrationList.Add(Double.Parse(AzoneReport.SampleDatas[nIndex].SampleConcentration));
                    }
                }
            }
            // Only Normal pages (with the full total) and Serial_Dilute pages (with the sample
            // count alone) re-initialise the source data. ELER and Constant_Dilute pages keep the
            // existing members.
            switch (m_PageType)
            {
                case BPageType.Normal:
                    SampleSourceData.InitSampleData(nTotalCount);
                    break;

                case BPageType.Serial_Dilute:
                    SampleSourceData.InitSampleData(nSampleCount);
                    break;
            }

            // The list is then padded with new Members or trimmed from the end to exactly
            // nTotalCount. For example, 10 members against a total of 13 adds 3, and against a
            // total of 8 removes 2 (the loop runs -nGap times).
            int nGap = nTotalCount - SampleSourceData.Members.Count;
            if (nGap > 0)
            {
                for (int i = 0; i < nGap; i++)
                {
                    SampleSourceData.Members.Add(new Member());
                }
            }
            if (nGap < 0)
            {
                for (int i = 0; i > nGap; i--)
                {
                    SampleSourceData.Members.RemoveAt(SampleSourceData.Members.Count - 1);
                }
            }
            // Unknowns get their brush by index from m_SampleBrushes, which must hold at least
            // nSampleCount brushes. Their concentration is "-" when no report values were
            // gathered, and otherwise formatted to two decimals (0 shows as "0.00").
            for (int nIndex = 0; nIndex < nSampleCount; nIndex++)
            {
                SampleSourceData.Members[nIndex].Number = (nIndex + 1).ToString();
                SampleSourceData.Members[nIndex].BackColor = m_SampleBrushes[nIndex];
                SampleSourceData.Members[nIndex].Type = "unknown";
                if(SampleConcentrationList == null || SampleConcentrationList.Count == 0)
                {
                    SampleSourceData.Members[nIndex].SampleConcentration = "-";
                }
                else
                {
                    SampleSourceData.Members[nIndex].SampleConcentration = SampleConcentrationList[nIndex].ToString("0.00");
                }
            }
            // Control rows take their colour from the matching legend element's background and
            // have their barcode and concentration blanked.
            for (int nIndex = 0; nIndex < nPositiveControl; nIndex++)
            {
                SampleSourceData.Members[nIndex + nSampleCount].Number = (nIndex + nSampleCount + 1).ToString();
                SampleSourceData.Members[nIndex + nSampleCount].BackColor = Pre_Positive.Background;
                SampleSourceData.Members[nIndex + nSampleCount].SampleBarcodeName = "";
                SampleSourceData.Members[nIndex + nSampleCount].Type = "Positive Control";
                SampleSourceData.Members[nIndex + nSampleCount].SampleConcentration = "-";
            }

            for (int nIndex = 0; nIndex < nNegativeControl; nIndex++)
            {
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl].Number = (nIndex + nSampleCount + nPositiveControl + 1).ToString();
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl].BackColor = Pre_Negative.Background;
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl].SampleBarcodeName = "";
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl].Type = "Negative Control";
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl].SampleConcentration = "-";
            }

            for(int nIndex = 0; nIndex < nNTCCount; nIndex++)
            {
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl + nNegativeControl].Number = (nIndex + nSampleCount + nPositiveControl + nNegativeControl + 1).ToString();
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl + nNegativeControl].BackColor = Pre_Water.Background;
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl + nNegativeControl].SampleBarcodeName = "";
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl + nNegativeControl].Type = "NTC";
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl + nNegativeControl].SampleConcentration = "-";
            }

            for(int nIndex = 0; nIndex < nStandardCount; nIndex++)
            {
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl + nNegativeControl + nNTCCount].Number = (nIndex + nSampleCount + nPositiveControl + nNegativeControl + nNTCCount + 1).ToString();
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl + nNegativeControl + nNTCCount].BackColor = Pre_Standard.Background;
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl + nNegativeControl + nNTCCount].SampleBarcodeName = "";
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl + nNegativeControl + nNTCCount].Type = "Standard";
                SampleSourceData.Members[nIndex + nSampleCount + nPositiveControl + nNegativeControl + nNTCCount].SampleConcentration = "-";
            }
            this.dgv_Sample.ItemsSource = SampleSourceData.Members;
            // The refresh is queued on the dispatcher at Normal priority, so the grid re-reads its
            // rows after the current work completes. This picks up property values that were
            // changed in place on existing members.
            this.dgv_Sample.Dispatcher.BeginInvoke(new Action(() => this.dgv_Sample.Items.Refresh()), System.Windows.Threading.DispatcherPriority.Normal);

        }

        /// <summary>
        /// Replaces BzoneReport.SampleDiluteData with one entry per sample: a 0-based SampleNumber,
        /// an indexed brush, placeholder text, Dilute 0, one repeat and not finished. It then
        /// derives the sub-rows, binds them to the grid and resizes the canvas.
        /// </summary>
        private void InitDiluteTable(int nSampleCount)
        {
            BzoneReport.SampleDiluteData = new List<SerialDilute>();
            for (int i = 0; i < nSampleCount; i++)
            {
                BzoneReport.SampleDiluteData.Add(new SerialDilute()
                {
                    SampleNumber = i,
                    BackColor = m_SampleBrushes[i],
                    SampleBarcodeName = "-",
                    Concentration = "-",
                    Dilute = 0,
                    RepeatTimes = 1,
                    isSetFinished = false
                });
            }
            BzoneReport.SampleDiluteSubData = GetSubDataFromDiluteSetting(BzoneReport.SampleDiluteData);

            dgv_SerialSample.ItemsSource = BzoneReport.SampleDiluteSubData;
            AdjustDiluteCanvasHeight();
        }

        private void AdjustDiluteCanvasHeight()
        {
            // Gives 40 units per sub-row plus 80, with a minimum of 840. For example, 20 sub-rows
            // give 880, while 10 give 480 and are raised to 840.
            int nHeight = BzoneReport.SampleDiluteSubData.Count * 40 + 80;
            if (nHeight < 840)
            {
                Canvas_DiluteSample.Height = 840;
            }
            else
            {
                Canvas_DiluteSample.Height = nHeight;
            }
        }

        /// <summary>
        /// Expands each dilute setting into RepeatTimes rows, where j = 0 is the undiluted source
        /// and each later j is one more dilution step. With Dilute 10 and RepeatTimes 3, the rows
        /// are labelled "10^-0", "10^-1" and "10^-2". A RepeatTimes of 0 or less produces no rows
        /// for that sample.
        /// </summary>
        private List<SerialDiluteSubData> GetSubDataFromDiluteSetting(List<SerialDilute> serialDilutes)
        {
            List<SerialDiluteSubData> subDataList = new List<SerialDiluteSubData>();
            for (int i = 0; i < serialDilutes.Count; i++)
            {
                for(int j = 0; j < serialDilutes[i].RepeatTimes; j++)
                {
                    SerialDiluteSubData data = new SerialDiluteSubData();
                    // The brush is cloned because the next step changes its Opacity. Changing the
                    // shared sample brush would fade every row and canvas drawn with it, and
                    // cloning a frozen brush yields a copy that can be modified.
                    Brush tempClone = serialDilutes[i].BackColor.Clone();
                    
                    data.BackColor = tempClone;
                    if((j == 0))
                    {
                        data.BackColor.Opacity = 1.0;
                    }
                    else
                    {
                        // Later rows fade with depth: j = 1 gives 0.8 × 6/7 ≈ 0.686, j = 3 gives ≈
                        // 0.457, and j = 7 reaches 0.
                        data.BackColor.Opacity = 0.8*(1 - ((double)j/7));
                    }
                    data.SampleBarcodeName = serialDilutes[i].SampleBarcodeName;
                    data.Concentration = UpperNumber(serialDilutes[i].Dilute, j);
                    data.ConcentrationString = serialDilutes[i].Dilute.ToString() + "^-" + j.ToString();
                    data.SampleNumber = serialDilutes[i].SampleNumber;
                    data.SubNumber = j;
                    // Finished samples show no tag image, and unfinished ones show the
                    // UnFinishedTag resource.
                    data.SetFinished = (serialDilutes[i].isSetFinished) ? null : this.FindResource("UnFinishedTag") as ImageSource;
                    // The mix volume is DILUTE_VOLUME × Dilute / (Dilute − 1). For example, Dilute
                    // 10 gives DILUTE_VOLUME × 10/9, and the initial Dilute of 0 gives 0.
                    data.MixVolume = BZoneFunctionProcessor.DILUTE_VOLUME * serialDilutes[i].Dilute / (serialDilutes[i].Dilute - 1);
                    // The first row shows dilution "1", the 1-based sample number and no water.
                    // Later rows get DILUTE_VOLUME of water, a label such as "10x" and a null
                    // Number, so only the first row of each sample shows its number.
                    if(j == 0)
                    {
                        data.Dilute = "1";
                        data.Number = (serialDilutes[i].SampleNumber+1).ToString();
                        data.WaterVolume = 0;
                        subDataList.Add(data);
                    }
                    else
                    {
                        data.WaterVolume = BZoneFunctionProcessor.DILUTE_VOLUME;
                        data.Dilute = serialDilutes[i].Dilute.ToString() + "x";
                        data.Number = null;
                        subDataList.Add(data);
                    }
                }               
            }
            return subDataList;
        }

        /// <summary>
        /// Creates a new four-entry reaction list in A–D order, each entry paired with PreMixA–D.
        /// Other code reads the entries by index 0–3, so the order matters. Only tables C and D are
        /// disabled, and A and B keep their current state.
        /// </summary>
        private void InitReactionSetting()
        {
            BZoneFunctionProcessor.ReactionSettingList = new List<ReactionSetting>();
            ReactionSetting reactionA = new ReactionSetting();
            reactionA.SelectReaciton = Reactions.Reaction_A;
            reactionA.PrepareInputMaterial = PrepareInputMaterial.PreMixA;
            ReactionSetting reactionB = new ReactionSetting();
            reactionB.SelectReaciton = Reactions.Reaction_B;
            reactionB.PrepareInputMaterial = PrepareInputMaterial.PreMixB;
            ReactionSetting reactionC = new ReactionSetting();
            reactionC.SelectReaciton = Reactions.Reaction_C;
            reactionC.PrepareInputMaterial = PrepareInputMaterial.PreMixC;
            ReactionSetting reactionD = new ReactionSetting();
            reactionD.SelectReaciton = Reactions.Reaction_D;
            reactionD.PrepareInputMaterial = PrepareInputMaterial.PreMixD;

            BZoneFunctionProcessor.ReactionSettingList.Add(reactionA);
            BZoneFunctionProcessor.ReactionSettingList.Add(reactionB);
            BZoneFunctionProcessor.ReactionSettingList.Add(reactionC);
            BZoneFunctionProcessor.ReactionSettingList.Add(reactionD);

            DisableTable(Reactions.Reaction_C);
            DisableTable(Reactions.Reaction_D);
        }

        /// <summary>
        /// Appends P0–P8 and then the garbage canvas, so m_Canvas indices 0–9 match
        /// GetCanvasFromIndex. The list is not cleared, so each call adds ten more entries.
        /// </summary>
        private void InitCanvas()
        {
            m_Canvas.Add(Canvas_P0);
            m_Canvas.Add(Canvas_P1);
            m_Canvas.Add(Canvas_P2);
            m_Canvas.Add(Canvas_P3);
            m_Canvas.Add(Canvas_P4);
            m_Canvas.Add(Canvas_P5);
            m_Canvas.Add(Canvas_P6);
            m_Canvas.Add(Canvas_P7);
            m_Canvas.Add(Canvas_P8);
            m_Canvas.Add(Canvas_Garbage);
        }

        /// <summary>
        /// Sets which buttons, tabs and checkboxes are usable for the page type and run state, and
        /// then shows the setup-mode canvases according to the system flags.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            switch (m_PageType)
            {
                case BPageType.ELER:
                case BPageType.Constant_Dilute:
                    // ELER and Constant_Dilute pages always start with the volume and tip
                    // checkboxes unchecked.
                    this.cbxVolume.IsChecked = false;
                    this.cbxTip.IsChecked = false;
                    // These pages have three states. A fully finished run hides both A-zone start
                    // buttons and unlocks the premix test, report tab and checkboxes. A finished
                    // ER run with more than 24 samples shows only the second-start button and
                    // locks them. Anything else shows the first start button and locks them.
                    if (ProcessMonitor.isAllFinished)
                    {
                        this.btn_StartAZone.Visibility = Visibility.Hidden;
                        this.btn_StartAZoneSecond.Visibility = Visibility.Hidden;
                        this.btnTestPremix.IsEnabled = true;
                        this.tabBZonePreRunReport.IsEnabled = true;
                        this.cbxTip.IsEnabled = true;
                        this.cbxVolume.IsEnabled = true;
                    }else if(ProcessMonitor.isRunFinished  && ProcessMonitor.TotalSampleNumber >24 && ProcessMonitor.RunMode == ProcessMonitor.MODE.ER)
                    {
                        this.btn_StartAZoneSecond.Visibility = Visibility.Visible;
                        this.btn_StartAZone.Visibility = Visibility.Hidden;
                        this.btnTestPremix.IsEnabled = false;
                        this.tabBZonePreRunReport.IsEnabled = false;
                        this.cbxTip.IsEnabled = false;
                        this.cbxVolume.IsEnabled = false;
                    }
                    else
                    {
                        this.btn_StartAZoneSecond.Visibility = Visibility.Hidden;
                        this.btn_StartAZone.Visibility = Visibility.Visible;
                        this.btnTestPremix.IsEnabled = false;
                        this.tabBZonePreRunReport.IsEnabled = false;
                        this.cbxVolume.IsEnabled = false;
                        this.cbxTip.IsEnabled = false;
                    }
                    break;

                case BPageType.Normal:
                case BPageType.Serial_Dilute:
                    this.cbxVolume.IsEnabled = true;
                    this.cbxTip.IsEnabled = true;
                    this.btn_StartAZone.Visibility = Visibility.Hidden;
                    this.btn_StartAZoneSecond.Visibility = Visibility.Hidden;
                    this.btnTestPremix.IsEnabled = true;
                    this.tabBZonePreRunReport.IsEnabled = true;
                    break;

            }
            // The kit list combo follows the agent-kit flag, the same flag as the AgentName
            // canvas.
            CanvasManualSetup.Visibility = SystemEnviroment.isManualEnable ? Visibility.Visible : Visibility.Hidden;
            CanvasAgentName.Visibility = SystemEnviroment.isAgentKitEnable ? Visibility.Visible : Visibility.Hidden;
            cbx_KitList.Visibility = SystemEnviroment.isAgentKitEnable ? Visibility.Visible : Visibility.Hidden;
            CanvasAutomaticSetup.Visibility = SystemEnviroment.isAutoModeEnable ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Maps a canvas name to its kit slot: null gives -1, P0–P8 give 0–8 and Canvas_ELER gives
        /// 10. Canvas_Garbage and any other name fall through to the default of 0, the same result
        /// as Canvas_P0.
        /// </summary>
        private int GetTrayIndexFromCanvas(Canvas canvas)
        {
            if(canvas == null)
            {
                return -1;
            }
            int Index = 0;
            switch(canvas.Name)
            {
                case "Canvas_P0":
                    Index = 0;
                    break;
                case "Canvas_P1":
                    Index = 1;
                    break;
                case "Canvas_P2":
                    Index = 2;
                    break;
                case "Canvas_P3":
                    Index = 3;
                    break;
                case "Canvas_P4":
                    Index = 4;
                    break;
                case "Canvas_P5":
                    Index = 5;
                    break;
                case "Canvas_P6":
                    Index = 6;
                    break;
                case "Canvas_P7":
                    Index = 7;
                    break;
                case "Canvas_P8":
                    Index = 8;
                    break;
                case "Canvas_ELER":
                    Index = 10;
                    break;
            }
            return Index;
        }

        /// <summary>
        /// The reverse mapping of GetTrayIndexFromCanvas, except that it also maps 9 to the garbage
        /// canvas. Any index outside 0–10 returns null.
        /// </summary>
        private Canvas GetCanvasFromIndex(int nIndex)
        {
            Canvas canvas = null;
            switch(nIndex)
            {
                case 0:
                    canvas = Canvas_P0;
                    break;
                case 1:
                    canvas = Canvas_P1;
                    break;
                case 2:
                    canvas = Canvas_P2;
                    break;
                case 3:
                    canvas = Canvas_P3;
                    break;
                case 4:
                    canvas = Canvas_P4;
                    break;
                case 5:
                    canvas = Canvas_P5;
                    break;
                case 6:
                    canvas = Canvas_P6;
                    break;
                case 7:
                    canvas = Canvas_P7;
                    break;
                case 8:
                    canvas = Canvas_P8;
                    break;
                case 9:
                    canvas = Canvas_Garbage;
                    break;
                case 10:
                    canvas = Canvas_ELER;
                    break;
            }
            return canvas;
        }

        /// <summary>
        /// Highlight borders exist only for slots 0–8, so 9, 10 or any other index returns null and
        /// callers must check for it.
        /// </summary>
        private Border GetBorderFromIndex(int nIndex)
        {
            Border border = null;
            switch(nIndex)
            {
                case 0:
                    border = BorderHilight0;
                    break;
                case 1:
                    border = BorderHilight1;
                    break;
                case 2:
                    border = BorderHilight2;
                    break;
                case 3:
                    border = BorderHilight3;
                    break;
                case 4:
                    border = BorderHilight4;
                    break;
                case 5:
                    border = BorderHilight5;
                    break;
                case 6:
                    border = BorderHilight6;
                    break;
                case 7:
                    border = BorderHilight7;
                    break;
                case 8:
                    border = BorderHilight8;
                    break;
            }
            return border;
        }

        /// <summary>
        /// A SelectedIndex of -1 is ignored, which also covers the deselection raised when the list
        /// is cleared. The name and index are stored before the kit lookup, but only a kit whose
        /// usage is Tip is drawn in the preview.
        /// </summary>
        private void ListTipTray_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ListTipTray.Focus();
            if (this.ListTipTray.SelectedIndex == -1)
            {
                return;
            }
            int nSelectedIndex = this.ListTipTray.SelectedIndex;
            this.m_SelectedTrayName = this.ListTipTray.SelectedValue.ToString();
            this.m_nTipTraySelectIndex = nSelectedIndex;

            Kit tempClone = KitManager.GetKitFromDataBase(m_SelectedTrayName);

            if (tempClone.KitUsage != KitUsage.Tip)
            {
                return;
            }
            DrawSelectTray(this.Canvas_Preview, tempClone);

            ShowTrayGroup(tempClone.KitUsage);
        }

        /// <summary>
        /// Only leaf entries (kit names) act. Brand folders have child items and are ignored, so
        /// selecting a folder leaves the preview unchanged.
        /// </summary>
        private void TreePrepareTray_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.TreePrepareTray.Focus();
            if (this.TreePrepareTray.SelectedItem == null)
            {
                return;
            }
            if (((MenuItem)this.TreePrepareTray.SelectedItem).Items.Count != 0)
            {
                return;
            }
            this.m_SelectedTrayName = ((MenuItem)this.TreePrepareTray.SelectedItem).Title;
            Kit tempKit = KitManager.GetKitFromDataBase(m_SelectedTrayName);
            DrawSelectTray(this.Canvas_Preview, tempKit);
            ShowTrayGroup(tempKit.KitUsage);
        }

        /// <summary>
        /// Preview canvases P0–P3 open the tip tray group, while P4–P8 and the garbage canvas open
        /// the output group. Any other sender name does nothing. The sender must be a Canvas, or
        /// the cast throws.
        /// </summary>
        private void Preview_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string name = ((Canvas)sender).Name;
            if(name == "PreviewP0" || name == "PreviewP1" || name == "PreviewP2" || name == "PreviewP3")
            {
                ShowTrayGroup(KitUsage.Tip);
                return;
            }
            if (name == "PreviewP4" || name == "PreviewP5" || name == "PreviewP6" || name == "PreviewP7" || name == "PreviewP8" || name == "Canvas_Garbage")
            {
                ShowTrayGroup(KitUsage.Output);
                return;
            }
        }
    }
}
