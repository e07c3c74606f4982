/*
 * Drives the premix part of the B-zone page: picking a premix mode, choosing a kit and
 * recalculating how much of each reagent and water the premix rack needs. Mode canvases set
 * m_currentPremixMode, place a rack in kit slot 6, give it tube types and activation flags, and
 * then fill the premix grid. Loading the grid runs the volume calculation, which reads the sample
 * and control counts kept by the sample combo boxes. The settings of the target premix kit are
 * shared by all of these steps. Their results go into the CalculateVol, RealVol, EstimateVol and
 * IsActivate fields of each setting.
 */
using PLCCommunicateTool;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Windows.Threading;
using System.Windows.Input;

namespace PCRPrepare
{
    public partial class BZonePage
    {
        /// <summary>
        /// Handles every sample and control count combo box; the part of the sender's name after
        /// "cbx_" picks the branch, e.g. "cbx_NTCNumber" gives "NTCNumber".
        /// </summary>
        private void cbx_Sample_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var imageCollection = UITool.GetChildObjects<Image>(SampleGrid);
            var comboBoxName = ((ComboBox)sender).Name.Substring("cbx_".Length);


            // Images in SampleGrid whose name contains that suffix act as per-box markers: they
            // are hidden once an item is selected and shown again when the selection is cleared
            // (index -1).
            foreach (var image in imageCollection)
            {
                if (image.Name.IndexOf(comboBoxName) == -1)
                    continue;

                if (((ComboBox)sender).SelectedIndex != -1)
                {
                    image.Visibility = Visibility.Hidden;
                }
                else
                {
                    image.Visibility = Visibility.Visible;
                }
            }
            switch (comboBoxName)
            {
                // Sample count and repeat count are index + 1 (index 0 means 1, no selection gives
                // 0). The control counts below use the index itself, so their first item means
                // zero.
                case "SampleNumber":
                    m_nSampleNumber = ((ComboBox)sender).SelectedIndex + 1;
                    imgWarning_SampleNumber.Visibility = m_nSampleNumber != 0 ? Visibility.Hidden : Visibility.Visible;
                    break;
                case "RepeatTimes":
                    m_nReapeatTime = ((ComboBox)sender).SelectedIndex + 1;
                    break;
                case "StandardNumber":
                    // A null selection counts as zero standards; a zero count disables both
                    // tube-type buttons and never shows the tube-type warning.
                    m_nStandardNumber = cbx_StandardNumber.SelectedItem != null ? cbx_StandardNumber.SelectedIndex : 0;
                    btnStandardTubeType.IsEnabled = m_nStandardNumber != 0;
                    btnStandardTubeTypeShow.IsEnabled = m_nStandardNumber != 0;
                    if (m_nStandardNumber == 0)
                    {
                        imgWarning_StandardTubeType.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        // With a nonzero count, the warning stays visible until the tube-type
                        // display button has non-empty content, i.e. a tube type was chosen.
                        imgWarning_StandardTubeType.Visibility = (btnStandardTubeTypeShow.Content.ToString() == "") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    }
                    break;
                case "PositiveControlNumber":
                    m_nPositiveControlNumber = cbx_PositiveControlNumber.SelectedItem != null ? cbx_PositiveControlNumber.SelectedIndex : 0;
                    btnPositiveTubeType.IsEnabled = m_nPositiveControlNumber != 0;
                    btnPositiveTubeTypeShow.IsEnabled = m_nPositiveControlNumber != 0;
                    if (m_nPositiveControlNumber == 0)
                    {
                        imgWarning_PositiveControlTubeType.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        imgWarning_PositiveControlTubeType.Visibility = (btnPositiveTubeTypeShow.Content.ToString() == "") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    }
                    break;
                case "NegativeControlNumber":
                    m_nNegativeControlNumber = cbx_NegativeControlNumber.SelectedItem != null ? cbx_NegativeControlNumber.SelectedIndex : 0;
                    btnNegativeTubeType.IsEnabled = m_nNegativeControlNumber != 0;
                    btnNegativeTubeTypeShow.IsEnabled = m_nNegativeControlNumber != 0;
                    if (m_nNegativeControlNumber == 0)
                    {
                        imgWarning_NegativeControlTubeType.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        imgWarning_NegativeControlTubeType.Visibility = (btnNegativeTubeTypeShow.Content.ToString() == "") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    }
                    break;
                case "NTCNumber":
                    m_nNTCNumber = cbx_NTCNumber.SelectedItem != null ? cbx_NTCNumber.SelectedIndex : 0;
                    btnNTCTubeType.IsEnabled = m_nNTCNumber != 0;
                    btnNTCTubeTypeShow.IsEnabled = m_nNTCNumber != 0;
                    if (m_nNTCNumber == 0)
                    {
                        imgWarning_NTCTubeType.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        imgWarning_NTCTubeType.Visibility = (btnNTCTubeTypeShow.Content.ToString() == "") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    }
                    break;
                default:
                    break;
            }
            // Activation flags are refreshed before the table is rebuilt, so the premix rows match
            // the new control counts.
            RefreshPremixActivateProperty();
            //sample count 不連動premix更新的狀況
            if (CheckSampleCountValid())
            {
                // A sample or repeat count of zero keeps its warning even when the counts pass the
                // check.
                if (m_nSampleNumber != 0)
                {
                    imgWarning_SampleNumber.Visibility = Visibility.Hidden;
                }
                if (m_nReapeatTime != 0)
                {
                    imgWarning_RepeatTimes.Visibility = Visibility.Hidden;
                }
                // The table is rebuilt only when the counts pass the check; otherwise both count
                // warnings are shown and the old table is left as it is.
                InitTable(m_nSampleNumber, m_nStandardNumber, m_nPositiveControlNumber, m_nNegativeControlNumber, m_nNTCNumber);
                
            }
            else
            {
                imgWarning_SampleNumber.Visibility = Visibility.Visible;
                imgWarning_RepeatTimes.Visibility = Visibility.Visible;
            }
            CheckSampleTapOK();
            ClearPrepareTray(false);
        }

        /// <summary>
        /// Sets which rows of the premix kit take part, from the current control counts. If there
        /// is no premix kit it returns without changes.
        /// </summary>
        private void RefreshPremixActivateProperty()
        {
            var premixKit = KitManager.GetTargetKit(KitUsage.PreMix);
            if (premixKit == null)
                return;
            //premixKit activate
            if (premixKit.GetPreMixPrepareList(TubeUsage.Standard).Count != 0)
            {
                var premixStandardKit = premixKit.GetPreMixPrepareList(TubeUsage.Standard);
                // Only the first m_nStandardNumber standard rows are active, e.g. 3 standard rows
                // with a count of 2 activate rows 0 and 1 and switch off row 2.
                for (int i = 0; i < premixStandardKit.Count; i++)
                {
                    premixStandardKit[i].IsActivate = i < m_nStandardNumber;
                }
            }
            if (premixKit.GetPreMixPrepareList(TubeUsage.Positive).Count != 0)
            {
                // Positive and negative controls use only their first row, active whenever the
                // matching count is above zero.
                premixKit.GetPreMixPrepareList(TubeUsage.Positive)[0].IsActivate = m_nPositiveControlNumber > 0;
            }
            if (premixKit.GetPreMixPrepareList(TubeUsage.Negative).Count != 0)
            {
                premixKit.GetPreMixPrepareList(TubeUsage.Negative)[0].IsActivate = m_nNegativeControlNumber > 0;
            }
            // In AgentName mode every PreMixA row is switched on, whatever the counts are.
            if (m_currentPremixMode == PreMixMode.AgentName && premixKit.GetPreMixPrepareList(TubeUsage.PreMixA).Count != 0)
            {
                var premixWaterKit = premixKit.GetPreMixPrepareList(TubeUsage.PreMixA);
                for (int i = 0; i < premixWaterKit.Count; i++)
                {
                    premixWaterKit[i].IsActivate = true;
                }
            }
        }

        /// <summary>
        /// Hover highlight for the mode canvases. The mode is parsed from the canvas name after
        /// "Canvas", e.g. "CanvasManualSetup" gives ManualSetup.
        /// </summary>
        private void CanvasPremixMode_MouseEnter(object sender, MouseEventArgs e)
        {
            Canvas selectCanvas = (Canvas)sender;
            Enum.TryParse(selectCanvas.Name.Substring("Canvas".Length), out PreMixMode selectedPreMixMode);
            // The canvas of the current mode is skipped, so its selected highlight is not changed
            // by hovering.
            if (selectedPreMixMode == m_currentPremixMode) return;
            selectCanvas.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF6F90C3"));
            var labelCollecton = UITool.GetChildObjects<Label>(selectCanvas);
            foreach (Label label in labelCollecton)
            {
                label.Foreground = System.Windows.Media.Brushes.White;
            }
        }

        /// <summary>
        /// Restores the unselected colours; SwitchPremixMode also calls it with null event args to
        /// reset the other mode canvases.
        /// </summary>
        private void CanvasPremixMode_MouseLeave(object sender, MouseEventArgs e)
        {
            Canvas selectCanvas = (Canvas)sender;
            Enum.TryParse(selectCanvas.Name.Substring("Canvas".Length), out PreMixMode selectedPreMixMode);
            if (selectedPreMixMode == m_currentPremixMode) return;
            selectCanvas.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE6E6E6"));
            var labelCollecton = UITool.GetChildObjects<Label>(selectCanvas);
            foreach (Label label in labelCollecton)
            {
                label.Foreground = System.Windows.Media.Brushes.Black;
            }
        }
        /// <summary>
        /// Selects a premix mode. The mode is stored before SwitchPremixMode runs, so the reset
        /// calls made there skip only the newly chosen canvas.
        /// </summary>
        private void CanvasPremixMode_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Canvas selectCanvas = (Canvas)sender;
            Enum.TryParse(selectCanvas.Name.Substring("Canvas".Length), out PreMixMode selectedPreMixMode);
            m_currentPremixMode = selectedPreMixMode;
            SwitchPremixMode(selectedPreMixMode);
            selectCanvas.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF6F90C3"));

            var labelCollecton = UITool.GetChildObjects<Label>(selectCanvas);
            foreach (Label label in labelCollecton)
            {
                label.Foreground = System.Windows.Media.Brushes.White;
            }

            // The previous kit, grid rows, preview and kit list are cleared before the new mode
            // sets anything up.
            ClearSelectPreMixKit();
            // Agent mode loads no rack yet: the grid is locked and the warning stays until a kit
            // is chosen in cbx_KitList.
            if (selectCanvas == CanvasAgentName)
            {
                dgv_PremixKitSetting.IsEnabled = false;
                cbx_KitList.IsEnabled = true;
                UpdateKitSettingToList();
                imgWarning_Premix.Visibility = System.Windows.Visibility.Visible;
                lblTotal.Visibility = System.Windows.Visibility.Hidden;
                lblEachVolumeSum.Visibility = System.Windows.Visibility.Hidden;
                lblSubTotalVolumeSum.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                // The other modes load their fixed rack from the kit database by name into slot 6,
                // then run the same tube-type, activation and grid load steps as a kit list
                // selection.
                dgv_PremixKitSetting.IsEnabled = true;
                if(selectCanvas == CanvasManualSetup)
                {
                    PutKitOnAssignPosition(6, KitManager.GetKitFromDataBase("24 PreMix Prepare Rack"));
                }
                else if(selectCanvas == CanvasAutomaticSetup)
                {
                    PutKitOnAssignPosition(6, KitManager.GetKitFromDataBase("24 PreMix Auto Rack"));
                }
                else if(selectCanvas == CanvasDiluteKitSetup)
                {
                    PutKitOnAssignPosition(6, KitManager.GetKitFromDataBase("Dilute Prepare Rack"));
                }
                PutPreMixTubeToKit(KitManager.GetTargetKit(KitUsage.PreMix));
                RefreshPremixActivateProperty();
                LoadPreMixSettingToUI();
                imgWarning_Premix.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// Resets the premix selection: empty grid source, blank preview, empty kit list and a new
        /// empty Kit in slot 6.
        /// </summary>
        private void ClearSelectPreMixKit()
        {
            dgv_PremixKitSetting.ItemsSource = new List<PreMixKitSetting>();
            Canvas_KitPreview.Background = null;
            Canvas_KitPreview.Children.Clear();
            // Clearing the items sets the list's SelectedIndex to -1, which the kit list handler
            // ignores.
            cbx_KitList.Items.Clear();
            KitManager.Kits[6] = new Kit();
        }
        /// <summary>
        /// Fills the kit list with premix kits from the library. A kit is listed only when the
        /// directory that Directory.GetParent returns for its file path plus two parent steps is
        /// named "Agent Kit".
        /// </summary>
        private void UpdateKitSettingToList()
        {
            cbx_KitList.Items.Clear();
            foreach (var selectKit in KitManager.KitLibrary)
            {
                Kit kit = selectKit.Value;
                if (kit.KitUsage != KitUsage.PreMix) continue;
                if (Directory.GetParent(kit.KitFilePath + @"\..\..\").Name != "Agent Kit") continue;
                cbx_KitList.Items.Add(kit.KitName);
            }
        }

        /// <summary>
        /// Enables the kit list only in AgentName mode and resets the colours of the three mode
        /// canvases that were not chosen.
        /// </summary>
        private void SwitchPremixMode(PreMixMode preMixMode)
        {
            switch (preMixMode)
            {
                case PreMixMode.ManualSetup:
                    cbx_KitList.IsEnabled = false;
                    CanvasPremixMode_MouseLeave(CanvasAgentName, null);
                    CanvasPremixMode_MouseLeave(CanvasAutomaticSetup, null);
                    CanvasPremixMode_MouseLeave(CanvasDiluteKitSetup, null);
                    break;
                case PreMixMode.AgentName:
                    cbx_KitList.IsEnabled = true;
                    CanvasPremixMode_MouseLeave(CanvasManualSetup, null);
                    CanvasPremixMode_MouseLeave(CanvasAutomaticSetup, null);
                    CanvasPremixMode_MouseLeave(CanvasDiluteKitSetup, null);
                    break;
                case PreMixMode.AutomaticSetup:
                    cbx_KitList.IsEnabled = false;
                    CanvasPremixMode_MouseLeave(CanvasAgentName, null);
                    CanvasPremixMode_MouseLeave(CanvasManualSetup, null);
                    CanvasPremixMode_MouseLeave(CanvasDiluteKitSetup, null);
                    break;
                case PreMixMode.DiluteKitSetup:
                    cbx_KitList.IsEnabled = false;
                    CanvasPremixMode_MouseLeave(CanvasAgentName, null);
                    CanvasPremixMode_MouseLeave(CanvasManualSetup, null);
                    CanvasPremixMode_MouseLeave(CanvasAutomaticSetup, null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Loads the chosen agent kit into slot 6 and runs the same setup steps as a fixed-rack
        /// mode. A cleared list (index -1) does nothing.
        /// </summary>
        private void cbx_KitList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbx_KitList.SelectedIndex == -1) return;
            Kit selectPremixKit = KitManager.GetKitFromDataBase(cbx_KitList.SelectedItem.ToString());

            PutKitOnAssignPosition(6, selectPremixKit);
            PutPreMixTubeToKit(KitManager.GetTargetKit(KitUsage.PreMix));
            RefreshPremixActivateProperty();
            LoadPreMixSettingToUI();
            imgWarning_Premix.Visibility = Visibility.Hidden;
            // A direct-output kit forces template-mix dispensing on and locks the checkbox; other
            // kits turn it off and unlock it.
            if (selectPremixKit.isDirectOutput)
            {
                cbxReactionA_TemplateMixDispense.IsChecked = true;
                cbxReactionA_TemplateMixDispense.IsEnabled = false;
            }
            else
            {
                cbxReactionA_TemplateMixDispense.IsChecked = false;
                cbxReactionA_TemplateMixDispense.IsEnabled = true;
            }
        }

        /// <summary>
        /// Copies the tube types chosen on the page onto the kit's rows. The NTC tube type is used
        /// for both PreMixWater and Water rows.
        /// </summary>
        private void PutPreMixTubeToKit(Kit kit)
        {
            switch (m_currentPremixMode)
            {
                case PreMixMode.ManualSetup:
                case PreMixMode.AutomaticSetup:
                case PreMixMode.AgentName:
                    kit.SetTargetTube(TubeUsage.Negative, m_szSelectNegativeTubeType);
                    kit.SetTargetTube(TubeUsage.Positive, m_szSelectPositiveTubeType);
                    kit.SetTargetTube(TubeUsage.PreMixWater, m_szSelectNTCTubeType);
                    kit.SetTargetTube(TubeUsage.Water, m_szSelectNTCTubeType);
                    kit.SetTargetTube(TubeUsage.Standard, m_szSelectStandardTubeType);
                    break;
                case PreMixMode.DiluteKitSetup:
                    // Dilute mode sets only the Water tube type, and only when the kit has Water
                    // rows.
                    if (kit.GetPreMixPrepareList(TubeUsage.Water).Count != 0)
                    {
                        kit.SetTargetTube(TubeUsage.Water, m_szSelectNTCTubeType);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Puts the selected sample tube type on every position of the given kit.
        /// </summary>
        private void PutSampleTubeToKit(Kit kit)
        {
            kit.ChangeAllTubes(m_szSelectSampleTubeType);
        }

        /// <summary>
        /// 填入試劑設定值
        /// </summary>
        private void LoadPreMixSettingToUI()
        {
            // Needs a premix kit in place. Only its first 16 settings go to the grid, so the kit
            // must hold at least 16 settings or GetRange throws.
            if (KitManager.GetTargetKit(KitUsage.PreMix) == null)
                return;
            Kit selectPremixKit = KitManager.GetTargetKit(KitUsage.PreMix);
            dgv_PremixKitSetting.ItemsSource = selectPremixKit.PreMixKitSettings.GetRange(0, 16);

            // Forces a layout pass so the grid reflects the new source before the volumes are
            // recalculated and the per-row rules below are applied.
            dgv_PremixKitSetting.UpdateLayout();
            UpdateVolumeCalculation();
            //顯示有可能啟用但是顯示為disable
            var selectPremixKitSetting = selectPremixKit.PreMixKitSettings.GetRange(0, 16);
            for (int i = 0; i < selectPremixKitSetting.Count; i++)
            {
                switch (m_currentPremixMode)
                {
                    case PreMixMode.ManualSetup:
                        // Manual mode lets a row follow its own IsActivate only when its TubeUsage
                        // lies in the enum range Water to PreMixD; all other rows are turned off.
                        if (selectPremixKitSetting[i].TubeUsage >= TubeUsage.Water && selectPremixKitSetting[i].TubeUsage <= TubeUsage.PreMixD)
                        {
                            SetEnableRuleForRow(i, selectPremixKitSetting[i].IsActivate, true);
                        }
                        else
                        {
                            SetEnableRuleForRow(i, false, false);
                        }
                        break;
                    case PreMixMode.AgentName:
                        SetEnableRuleForRow(i, selectPremixKit.PreMixKitSettings.GetRange(0, 16)[i].IsActivate, false);
                        break;
                    case PreMixMode.AutomaticSetup:
                        // Automatic mode enables every row, and dilute mode enables only Water
                        // rows.
                        SetEnableRuleForRow(i, true, true);
                        break;
                    case PreMixMode.DiluteKitSetup:
                        if (selectPremixKitSetting[i].TubeUsage == TubeUsage.Water)
                        {
                            SetEnableRuleForRow(i, true, true);
                        }
                        else
                        {
                            SetEnableRuleForRow(i, false, false);
                        }
                        break;
                }


            }
            DrawSelectTray(Canvas_KitPreview, selectPremixKit);
            UpdateKitPreview(Canvas_KitPreview);
            lblTotal.Visibility = System.Windows.Visibility.Visible;
            lblEachVolumeSum.Visibility = System.Windows.Visibility.Visible;
            lblSubTotalVolumeSum.Visibility = System.Windows.Visibility.Visible;
            // Marks the premix setup as changed.
            m_isPreMixChanged = true;
        }
        /// <summary>
        /// dilute需計算要提供的DI水總量
        /// </summary>
        private void UpdateDiluteWaterCalculation()
        {
            // Each subsample entry with a nonzero SubNumber needs one DILUTE_VOLUME of water, e.g.
            // three entries with one zero give 2 × DILUTE_VOLUME.
            double dTotalWaterVolume = 0;
            for (int i = 0; i < BzoneReport.SampleDiluteSubData.Count; i++ )
            {
                if (BzoneReport.SampleDiluteSubData[i].SubNumber == 0)
                    continue;
                dTotalWaterVolume += BZoneFunctionProcessor.DILUTE_VOLUME;
            }
            // Two full draw volumes are added on top, as in the other modes. With no water needed,
            // the tubes' earlier estimates are left unchanged.
            if(dTotalWaterVolume > 0 )
            {
                dTotalWaterVolume += BZoneFunctionProcessor.FullPremixDrawVolume * 2;
                Kit premixKit = KitManager.GetTargetKit(KitUsage.PreMix);
                PutWaterOnWaterTube(premixKit, dTotalWaterVolume);
            }
        }
        /// <summary>
        /// Recomputes reagent and water volumes for the current mode and writes them into the
        /// premix kit's settings and the volume labels.
        /// </summary>
        private void UpdateVolumeCalculation()
        {
            Kit premixKit = KitManager.GetTargetKit(KitUsage.PreMix);

            switch (m_currentPremixMode)
            {
                case PreMixMode.DiluteKitSetup:
                    UpdateDiluteWaterCalculation();
                    break;
                case PreMixMode.AgentName:
                case PreMixMode.AutomaticSetup:
                    double dEachVolumeTotal = 0;
                    double dPremixTotalVolume = 0;
                    // The reaction count is samples × repeats plus all control counts, e.g. 5 × 2
                    // + 1 + 1 + 1 + 0 = 13.
                    int needCountWithDummy = m_nSampleNumber * m_nReapeatTime + m_nPositiveControlNumber + m_nNegativeControlNumber + m_nNTCNumber + m_nStandardNumber;
                    // dEachVolumeTotal is the per-reaction sum of the active ingredient and
                    // premix-water rows; dPremixTotalVolume is that sum times the reaction count.
                    CalculateTheoryPremixMaterialVolume(premixKit, needCountWithDummy, out dEachVolumeTotal, out dPremixTotalVolume);
                    lblEachVolumeSum.Content = dEachVolumeTotal.ToString("0.0");
                    lblSubTotalVolumeSum.Content = dPremixTotalVolume.ToString("0.0");
                    //無區分試劑
                    if (premixKit.isDirectOutput)
                    {
                        // A direct-output kit dispenses no separate premix volume for reaction A,
                        // so its box shows 0.0.
                        tbxReactionA_PremixVolume.Text = "0.0";
                    }
                    else if (m_currentPremixMode != PreMixMode.ManualSetup)
                    {
                        tbxReactionA_PremixVolume.Text = dEachVolumeTotal.ToString();
                    }
                    // premix體積的計算方式
                    // 由總體積所需試劑體積 (包含dummy和多反應的次數)
                    // 計算需開的孔數，並且找出最少需要的體積
                    int nPremixTubeCount = (int)Math.Ceiling(dPremixTotalVolume / BZoneFunctionProcessor.FullPremixDrawVolume) + 1;
                    double dPremixTotalAirGap = nPremixTubeCount * BZoneFunctionProcessor.FullPremixDrawVolume;

                    // 算水的數量
                    // 由試劑最低需求反推評估水的量數量
                    int nTotalRowNeed = needCountWithDummy + needCountWithDummy % 2;
                    double dEachPremixVolumeSum = dEachVolumeTotal * nTotalRowNeed;
                    // If the rows cannot fill the target, rows are added to cover the gap and
                    // rounded to even again. E.g. per-reaction 20, 14 rows give 280 against 400:
                    // 120 / 20 = 6 more rows, 20 in total, already even.
                    if (dEachPremixVolumeSum < dPremixTotalAirGap)
                    {
                        var addWaterTotalVolume = dPremixTotalAirGap - dEachPremixVolumeSum;
                        //重新計算新的總數
                        var newNT = (int)Math.Ceiling(addWaterTotalVolume / dEachVolumeTotal);
                        nTotalRowNeed += newNT;
                        //單數就加一個數
                        nTotalRowNeed += nTotalRowNeed % 2;
                    }
                    // 算premix A 反推後續 premixB premixC需取總reaction體積 偶數為底才能相加
                    double dAgentVolumeSum = 0;
                    // Each active ingredient row with a numeric volume gets volume × rows as its
                    // CalculateVol, and the sum of these becomes the PreMixA content. Rows with
                    // non-numeric volumes are skipped.
                    for (int i = 0; i < premixKit.PreMixKitSettings.Count; i++)
                    {
                        if (premixKit.PreMixKitSettings[i].TubeUsage != TubeUsage.PreMixIngredients)
                            continue;
                        if (!premixKit.PreMixKitSettings[i].IsActivate)
                            continue;
                        if (premixKit.PreMixKitSettings[i].TubeUsage == TubeUsage.PreMixIngredients && double.TryParse(premixKit.PreMixKitSettings[i].PreMixKitVolume, out _))
                        {
                            double dRealDispenseVol = double.Parse(premixKit.PreMixKitSettings[i].PreMixKitVolume) * nTotalRowNeed;
                            premixKit.PreMixKitSettings[i].CalculateVol = dRealDispenseVol;
                            dAgentVolumeSum += dRealDispenseVol;
                        }
                    }
                    // 反推需要多少水
                    double dWaterTotalCount = 0;
                    var premixWaterKit = premixKit.GetPreMixPrepareList(TubeUsage.PreMixWater);
                    // The first premix-water row, when it is active, counts both toward the
                    // PreMixA content and toward the water to supply.
                    if (premixWaterKit.Count != 0 && premixWaterKit[0].IsActivate && double.TryParse(premixWaterKit[0].PreMixKitVolume, out _))
                    {
                        //付來的premix水
                        double dRealWaterVol = double.Parse(premixWaterKit[0].PreMixKitVolume) * nTotalRowNeed;
                        premixWaterKit[0].CalculateVol = dRealWaterVol;
                        dAgentVolumeSum += dRealWaterVol;
                        dWaterTotalCount += dRealWaterVol;
                    }
                    if (m_nNTCNumber > 0)
                    {
                        // Each NTC reaction is filled with plain water up to the kit's total
                        // volume, i.e. TotalVolume minus the per-reaction premix sum.
                        dWaterTotalCount += m_nNTCNumber * (premixKit.TotalVolume - dEachVolumeTotal);
                    }
                    if(m_PageType == ScreenManager.BPageType.Constant_Dilute)
                    {
                        // constant dilute的特例(要打subsample的貴水)
                        if (double.TryParse(tbxTargetConcentration.Text, out var dDesireTargetConcentration))
                            dWaterTotalCount += BZoneFunctionProcessor.CalculateConstantDiluteTotalWaterVolume(m_nSampleNumber, dDesireTargetConcentration);
                    }
                    
                    // Water is spread over the tubes only when some is needed; two full draw
                    // volumes are always added on top.
                    if (dWaterTotalCount > 0)
                    {
                        //premix始終要打兩次最大體積的水
                        dWaterTotalCount += BZoneFunctionProcessor.FullPremixDrawVolume * 2;
                        PutWaterOnWaterTube(premixKit, dWaterTotalCount);
                    }

                    // 若有NTC且沒用premix水要注入NTC孔
                    if (m_nNTCNumber != 0 &&
                        (premixKit.GetPreMixPrepareList(TubeUsage.PreMixWater).Count == 0 ||
                        !premixKit.GetPreMixPrepareList(TubeUsage.PreMixWater)[0].IsActivate))
                    {
                        premixKit.GetPreMixPrepareList(TubeUsage.Water)[0].CalculateVol =
                            m_nNTCNumber * (premixKit.TotalVolume - dEachVolumeTotal) +
                            BZoneFunctionProcessor.FullPremixDrawVolume * 2;
                    }
                    // 依體積判斷前一個管子是否需要分割體積給兩管
                    if (premixKit.GetPreMixPrepareList(TubeUsage.PreMixA).Count == 0)
                        break;
                    var premixTube = premixKit.GetTargetTube(TubeUsage.PreMixA)[0];
                    // Setting IDs are 1-based, so ID - 1 gives the row index, and the row after it
                    // is used as the overflow tube.
                    var premixTubeRow = premixKit.GetPreMixPrepareList(TubeUsage.PreMixA)[0].ID - 1;
                    // When the mix exceeds the tube's capacity, the next row becomes a copy of the
                    // PreMixA row and both get half. E.g. 3000 into a 2000 tube gives 1500 each. A
                    // capacity of 0 never splits.
                    if (premixTube.TubeVolume != 0 && dAgentVolumeSum > premixTube.TubeVolume)
                    {
                        premixKit.PreMixKitSettings[premixTubeRow + 1].TubeType = premixKit.PreMixKitSettings[premixTubeRow].TubeType;
                        premixKit.PreMixKitSettings[premixTubeRow + 1].tube = TubeManager.GetTubeFromDataBase(premixKit.PreMixKitSettings[premixTubeRow].tube.Name);
                        //需要兩管各加上孔數的試劑
                        premixKit.Tubes[premixTubeRow + 1] = TubeManager.GetTubeFromDataBase(premixKit.PreMixKitSettings[premixTubeRow].tube.Name);
                        premixKit.PreMixKitSettings[premixTubeRow + 1].TubeUsage = premixKit.PreMixKitSettings[premixTubeRow].TubeUsage;
                        premixKit.PreMixKitSettings[premixTubeRow + 1].Component = premixKit.PreMixKitSettings[premixTubeRow].Component;
                        if (m_currentPremixMode == PreMixMode.AgentName || m_currentPremixMode == PreMixMode.AutomaticSetup)
                        {
                            premixKit.PreMixKitSettings[premixTubeRow].RealVol = dAgentVolumeSum / 2;
                            premixKit.PreMixKitSettings[premixTubeRow + 1].RealVol = dAgentVolumeSum / 2;
                        }
                        premixKit.PreMixKitSettings[premixTubeRow].CalculateVol = dAgentVolumeSum / 2;
                        premixKit.PreMixKitSettings[premixTubeRow + 1].CalculateVol = dAgentVolumeSum / 2;
                        ActivatePremixTube(premixTubeRow, true);
                        ActivatePremixTube(premixTubeRow + 1, true);
                    }
                    else
                    {
                        // Without a split, the overflow row is switched off and the PreMixA row
                        // takes the whole amount.
                        if (m_currentPremixMode == PreMixMode.AgentName || m_currentPremixMode == PreMixMode.AutomaticSetup)
                        {
                            ActivatePremixTube(premixTubeRow + 1, false);
                            premixKit.PreMixKitSettings[premixTubeRow].RealVol = dAgentVolumeSum;
                        }
                        premixKit.PreMixKitSettings[premixTubeRow].CalculateVol = dAgentVolumeSum;
                    }
                    break;


                case PreMixMode.ManualSetup:
                    // Manual mode takes volumes from the reaction text boxes: each enabled
                    // reaction A–D adds its template volume × the NTC count as water. Unparsable
                    // boxes count as 0.
                    double totalWater = 0;
                    if (BZoneFunctionProcessor.ReactionSettingList[0].isEnable)
                    {
                        totalWater += ParseVolumeOrZero(tbxReactionA_TemplateVolume.Text) * m_nNTCNumber;
                    }
                    if (BZoneFunctionProcessor.ReactionSettingList[1].isEnable)
                    {
                        totalWater += ParseVolumeOrZero(tbxReactionB_TemplateVolume.Text) * m_nNTCNumber;
                    }
                    if (BZoneFunctionProcessor.ReactionSettingList[2].isEnable)
                    {
                        totalWater += ParseVolumeOrZero(tbxReactionC_TemplateVolume.Text) * m_nNTCNumber;
                    }
                    if (BZoneFunctionProcessor.ReactionSettingList[3].isEnable)
                    {
                        totalWater += ParseVolumeOrZero(tbxReactionD_TemplateVolume.Text) * m_nNTCNumber;
                    }
                    if(m_PageType == ScreenManager.BPageType.Constant_Dilute)
                    {
                        // constant dilute的特例(要打subsample的貴水)
                        if (double.TryParse(tbxTargetConcentration.Text, out var dDesireTargetConcentration))
                            totalWater += BZoneFunctionProcessor.CalculateConstantDiluteTotalWaterVolume(m_nSampleNumber, dDesireTargetConcentration);
                    }
                    if (totalWater > 0)
                    {
                        //premix始終要打兩次最大體積的水
                        totalWater += BZoneFunctionProcessor.FullPremixDrawVolume * 2;
                        PutWaterOnWaterTube(premixKit, totalWater);
                    }
                    // Each PreMix A–D row gets its reaction's premix volume × the total sample
                    // count plus two draw volumes; only reaction A also counts the standards. E.g.
                    // 15 × (10 + 2) + 2 × draw volume.
                    for (int i = 0; i < premixKit.PreMixKitSettings.Count; i++)
                    {
                        if (premixKit.PreMixKitSettings[i].TubeUsage != TubeUsage.PreMixA &&
                            premixKit.PreMixKitSettings[i].TubeUsage != TubeUsage.PreMixB &&
                            premixKit.PreMixKitSettings[i].TubeUsage != TubeUsage.PreMixC &&
                            premixKit.PreMixKitSettings[i].TubeUsage != TubeUsage.PreMixD)
                            continue;
                        switch (premixKit.PreMixKitSettings[i].TubeUsage)
                        {
                            case TubeUsage.PreMixA:
                                premixKit.PreMixKitSettings[i].CalculateVol = ParseVolumeOrZero(tbxReactionA_PremixVolume.Text) * (m_nTotalSampleCount + m_nStandardNumber) + BZoneFunctionProcessor.FullPremixDrawVolume * 2;
                                break;
                            case TubeUsage.PreMixB:
                                premixKit.PreMixKitSettings[i].CalculateVol = ParseVolumeOrZero(tbxReactionB_PremixVolume.Text) * (m_nTotalSampleCount) + BZoneFunctionProcessor.FullPremixDrawVolume * 2;
                                break;
                            case TubeUsage.PreMixC:
                                premixKit.PreMixKitSettings[i].CalculateVol = ParseVolumeOrZero(tbxReactionC_PremixVolume.Text) * (m_nTotalSampleCount) + BZoneFunctionProcessor.FullPremixDrawVolume * 2;
                                break;
                            case TubeUsage.PreMixD:
                                premixKit.PreMixKitSettings[i].CalculateVol = ParseVolumeOrZero(tbxReactionD_PremixVolume.Text) * (m_nTotalSampleCount) + BZoneFunctionProcessor.FullPremixDrawVolume * 2;
                                break;
                        }

                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Sums the active material rows (ingredients and premix water). Each numeric row gets a
        /// subtotal of volume × nOutputCount, e.g. volumes 12.5 and 7.5 with 14 outputs give 20 per
        /// reaction and 280 in total.
        /// </summary>
        private void CalculateTheoryPremixMaterialVolume(Kit PremixKit, int nOutputCount, out double dEachVolumeTotal, out double dPremixTotalVolume)
        {
            dEachVolumeTotal = 0;
            dPremixTotalVolume = 0;
            for (int i = 0; i < PremixKit.PreMixKitSettings.Count; i++)
            {
                if (!isPremixMaterialTube(PremixKit.PreMixKitSettings[i]))
                    continue;
                if (!PremixKit.PreMixKitSettings[i].IsActivate)
                    continue;
                // An empty volume shows "-" as its subtotal. A non-empty, non-numeric volume keeps
                // its old subtotal and adds nothing to either total.
                if (PremixKit.PreMixKitSettings[i].PreMixKitVolume == "")
                {
                    PremixKit.PreMixKitSettings[i].SubTotalVolume = "-";
                }
                if (double.TryParse(PremixKit.PreMixKitSettings[i].PreMixKitVolume, out _))
                {
                    double dAllReactionVolume = double.Parse(PremixKit.PreMixKitSettings[i].PreMixKitVolume) * nOutputCount;
                    dEachVolumeTotal += double.Parse(PremixKit.PreMixKitSettings[i].PreMixKitVolume);
                    PremixKit.PreMixKitSettings[i].SubTotalVolume = dAllReactionVolume.ToString("0.0");
                    dPremixTotalVolume += dAllReactionVolume;
                }
            }
        }
        /// <summary>
        /// Fills water tubes in order, PreMixWater rows first and then Water rows. Each tube that
        /// is used is booked at its full capacity until the requested volume is covered.
        /// </summary>
        private void PutWaterOnWaterTube(Kit premixKit,double dWaterVolume)
        {
            List<PreMixKitSetting> waterKitSettings = new List<PreMixKitSetting>();
            List<PreMixKitSetting> premixPreMixWaterKitSettings = premixKit.GetPreMixPrepareList(TubeUsage.PreMixWater);
            List<PreMixKitSetting> premixWaterKitSettings = premixKit.GetPreMixPrepareList(TubeUsage.Water);
            if (premixPreMixWaterKitSettings.Count != 0)
            {
                waterKitSettings.AddRange(premixPreMixWaterKitSettings);
            }
            if (premixWaterKitSettings.Count != 0)
            {
                waterKitSettings.AddRange(premixWaterKitSettings);
            }
            //taget水的公式是 實際體積總和 = 原本要付的部分+超過第一個水的孔的總和 + 兩倍的最大體積
            for (int i = 0; i < waterKitSettings.Count; i++)
            {
                // E.g. 2000 needed with two 1500 tubes: the first is too small, so it is booked at
                // 1500 and 500 remains; the second covers the rest, booked at 1500, and the
                // remainder becomes 0.
                if (waterKitSettings[i].tube.TubeVolume >= dWaterVolume)
                {
                    if (dWaterVolume > 0)
                    {
                        waterKitSettings[i].IsActivate = true;
                        waterKitSettings[i].EstimateVol = waterKitSettings[i].tube.TubeVolume;
                        dWaterVolume = 0;
                    }
                    else
                    {
                        // Once the volume is covered, every remaining tube is switched off with an
                        // estimate of 0.
                        waterKitSettings[i].IsActivate = false;
                        waterKitSettings[i].EstimateVol = 0;
                    }
                }
                else
                {
                    waterKitSettings[i].IsActivate = true;
                    waterKitSettings[i].EstimateVol = waterKitSettings[i].tube.TubeVolume;
                    dWaterVolume -= waterKitSettings[i].tube.TubeVolume;
                }
            }
        }
        /// <summary>
        /// Empty or unparsable text counts as zero volume.
        /// </summary>
        private static double ParseVolumeOrZero(string text)
        {
            return double.TryParse(text, out var dVolume) ? dVolume : 0;
        }
        //注意不能改成reference，因為會跟原始資料有關聯
        private void ActivatePremixTube(int nIndex, bool isActivate)
        {
            // Fetches the current premix kit on each call and sets the flag on the setting at
            // nIndex of its full settings list.
            Kit premixKit = KitManager.GetTargetKit(KitUsage.PreMix);
            premixKit.PreMixKitSettings[nIndex].IsActivate = isActivate;
        }
        /// <summary>
        /// Material tubes are the rows that take part in the per-reaction volume sum: premix
        /// ingredients and premix water.
        /// </summary>
        private bool isPremixMaterialTube(PreMixKitSetting preMixKitSetting)
        {
            if (preMixKitSetting.TubeUsage == TubeUsage.PreMixIngredients ||
                preMixKitSetting.TubeUsage == TubeUsage.PreMixWater)
                return true;
            else
                return false;
        }
    }
}
