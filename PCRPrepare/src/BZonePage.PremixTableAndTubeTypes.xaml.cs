/*
 * Drives the premix part of the B-zone page: it colours a canvas preview of the premix kit by each
 * tube's usage, greys out or re-enables kit-setting grid rows when their checkbox changes, and
 * routes tube-type choices from a selection dialog into the page's buttons and the premix kit.
 * Tube selection works through shared state: a button or a grid double-click stores a usage in
 * m_changeTube, ShowTubeSelect opens the modal dialog, and its callback switches on that stored
 * usage to decide which button, field and kit tube to update. Ticking or unticking a premix row
 * recomputes volumes, redraws the tray preview, marks the premix as changed and reloads the assay
 * table. The rest handles serial-dilution controls and restoring sample concentrations read from
 * the PLC.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using PLCCommunicateTool;
namespace PCRPrepare
{
    /// <summary>
    /// BZonePage.xaml 的交互逻辑
    /// </summary>
    public partial class BZonePage : Page
    {
        /// <summary>
        /// Paints each ellipse on the canvas with the background of the legend element that matches
        /// its tube's usage, and stores that brush in the setting's BackColor so the kit carries
        /// the same colour; inactive tubes get a null fill. Returns at once when no premix kit is
        /// selected.
        /// </summary>
        private void UpdateKitPreview(Canvas canvas)
        {
            Kit kit = KitManager.GetTargetKit(KitUsage.PreMix);
            if (kit == null)
                return;

            // Ellipses are used in the order UITool returns them and are indexed by tube ID below,
            // so that order is what ties each circle to a setting.
            List<System.Windows.Shapes.Ellipse> circles = UITool.GetChildObjects<System.Windows.Shapes.Ellipse>(canvas);

            for (int i = 0; i < kit.PreMixKitSettings.Count; i++)
            {
                // IDs are 1-based: a setting with ID 3 maps to circles[2] and
                // PreMixKitSettings[2].
                int index = kit.PreMixKitSettings[i].ID-1;
                if (!kit.PreMixKitSettings[i].IsActivate)
                {
                    kit.PreMixKitSettings[index].BackColor = null;
                    circles[index].Fill = null;
                }
                else
                {
                    // Usages not listed, such as Sample, leave the fill as it was, and that
                    // existing fill is still copied to BackColor after the switch.
                    switch (kit.PreMixKitSettings[index].TubeUsage)
                    {
                        case TubeUsage.PreMixIngredients:
                            circles[index].Fill = Pre_PreMixMaterial.Background;
                            break;
                        case TubeUsage.Standard:
                            circles[index].Fill = Pre_Standard.Background;
                            break;
                        case TubeUsage.Positive:
                            circles[index].Fill = Pre_Positive.Background;
                            break;
                        case TubeUsage.Negative:
                            circles[index].Fill = Pre_Negative.Background;
                            break;
                        case TubeUsage.PreMixA:
                            circles[index].Fill = BorderReactionA.Background;
                            break;
                        case TubeUsage.PreMixB:
                            circles[index].Fill = BorderReactionB.Background;
                            break;
                        case TubeUsage.PreMixC:
                            circles[index].Fill = BorderReactionC.Background;
                            break;
                        case TubeUsage.PreMixD:
                            circles[index].Fill = BorderReactionD.Background;
                            break;
                        // Premix water and plain water share the water legend colour.
                        case TubeUsage.PreMixWater:
                        case TubeUsage.Water:
                            circles[index].Fill = Pre_Water.Background;
                            break;
                    }
                    kit.PreMixKitSettings[index].BackColor = circles[index].Fill;
                }
            }
        }

        /// <summary>
        /// Runs when a premix row's checkbox is ticked; the selected row is taken as the one that
        /// changed, so nothing happens without a selection. The row is re-enabled, volumes
        /// recalculated, the tray drawn before UpdateKitPreview fills its ellipses, and then the
        /// prepared tray is cleared and the assay table reloaded.
        /// </summary>
        private void PreMixKit_Checked(object sender, RoutedEventArgs e)
        {
            if (dgv_PremixKitSetting.SelectedIndex == -1)
                return;

            Kit targetKit = KitManager.GetTargetKit(KitUsage.PreMix);
            if (targetKit == null)
                return;

            SetEnableRuleForRow(dgv_PremixKitSetting.SelectedIndex, true, true);

            UpdateVolumeCalculation();
            DrawSelectTray(Canvas_KitPreview, targetKit);
            UpdateKitPreview(Canvas_KitPreview);

            m_isPreMixChanged = true;
            ClearPrepareTray(false);
            ReloadAssaySettingTable();
        }

        /// <summary>
        /// Same sequence as PreMixKit_Checked, except the row is greyed out with its edit cells
        /// disabled while its checkbox cell stays enabled so it can be ticked again.
        /// </summary>
        private void PreMixKit_Unchecked(object sender, RoutedEventArgs e)
        {
            if (dgv_PremixKitSetting.SelectedIndex == -1)
                return;

            Kit targetKit = KitManager.GetTargetKit(KitUsage.PreMix);
            if (targetKit == null)
                return;

            SetEnableRuleForRow(dgv_PremixKitSetting.SelectedIndex, false, true);

            UpdateVolumeCalculation();
            DrawSelectTray(Canvas_KitPreview, targetKit);
            UpdateKitPreview(Canvas_KitPreview);

            m_isPreMixChanged = true;
            ClearPrepareTray(false);
            ReloadAssaySettingTable();
        }

        /// <summary>
        /// Styles one grid row and sets which cells accept input. Enabled rows alternate by parity:
        /// even rows such as 0 and 2 get #FFC9D5E8, odd rows #FFDBE3F0; disabled rows turn light
        /// grey. Column 0 follows isCheckBoxEnable, columns 1 to 4 follow isEnable, and column 5 is
        /// disabled in every case.
        /// </summary>
        private void SetEnableRuleForRow(int nRow, bool isEnable,bool isCheckBoxEnable)
        {
            if (nRow == -1)
                return;
            // ContainerFromItem returns null when the row has no generated container, for example
            // when it is virtualized off screen, so styling is skipped then.
            DataGridRow item = (DataGridRow)dgv_PremixKitSetting.ItemContainerGenerator.ContainerFromItem(dgv_PremixKitSetting.Items[nRow]);
            if (item == null)
                return;

            if (isEnable)
            {
                if (nRow % 2 == 0)
                {
                    item.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFC9D5E8"));
                }
                else
                {
                    item.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFDBE3F0"));
                }
            }
            else
            {
                item.Background = Brushes.LightGray;
            }
            UITool.GetCell(dgv_PremixKitSetting, nRow, 0).IsEnabled = isCheckBoxEnable;
            UITool.GetCell(dgv_PremixKitSetting, nRow, 1).IsEnabled = isEnable;
            UITool.GetCell(dgv_PremixKitSetting, nRow, 2).IsEnabled = isEnable;
            UITool.GetCell(dgv_PremixKitSetting, nRow, 3).IsEnabled = isEnable;
            UITool.GetCell(dgv_PremixKitSetting, nRow, 4).IsEnabled = isEnable;
            UITool.GetCell(dgv_PremixKitSetting, nRow, 5).IsEnabled = false;
        }

        #region  CellEditEnding

        /// <summary>
        /// Any cell edit in the premix grid recomputes volumes and marks the premix as changed.
        /// </summary>
        private void dgv_PremixKitSetting_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {

            UpdateVolumeCalculation();
            m_isPreMixChanged = true;
        }

        #endregion

        /// <summary>
        /// Each tube-type button only records the usage being changed and opens the dialog;
        /// SelectForm_TubeSelect does the actual update.
        /// </summary>
        private void btnSampleTubeType_Click(object sender, RoutedEventArgs e)
        {
            m_changeTube = TubeUsage.Sample;
            ShowTubeSelect();
        }

        private void btnPositiveTubeType_Click(object sender, RoutedEventArgs e)
        {
            m_changeTube = TubeUsage.Positive;
            ShowTubeSelect();
        }

        private void btnNegativeTubeType_Click(object sender, RoutedEventArgs e)
        {
            m_changeTube = TubeUsage.Negative;
            ShowTubeSelect();
        }

        /// <summary>
        /// The NTC button edits the Water usage.
        /// </summary>
        private void btnNTCTubeType_Click(object sender, RoutedEventArgs e)
        {
            m_changeTube = TubeUsage.Water;
            ShowTubeSelect();
        }

        private void btnStandardTubeTypeShow_Click(object sender, RoutedEventArgs e)
        {
            m_changeTube = TubeUsage.Standard;
            ShowTubeSelect();
        }

        /// <summary>
        /// Behaves the same as btnStandardTubeTypeShow_Click: both target the Standard usage.
        /// </summary>
        private void btnStandardubeType_Click(object sender, RoutedEventArgs e)
        {
            m_changeTube = TubeUsage.Standard;
            ShowTubeSelect();
        }

        /// <summary>
        /// Opens TubeSelectForm modally for the usage in m_changeTube; a handler is attached to
        /// each new form, and the callback reads m_changeTube as set before this call.
        /// </summary>
        private void ShowTubeSelect()
        {
            TubeSelectForm selectForm = new TubeSelectForm(m_changeTube);
            selectForm.TubeSelect += new TubeSelectForm.TubeSelected(SelectForm_TubeSelect);
            selectForm.ShowDialog();
        }

        /// <summary>
        /// Applies a chosen tube name for the usage in m_changeTube: updates the matching button
        /// text, hides its warning icon, stores the name in a page field and sets the tube on the
        /// premix kit when one is selected. Other usages, reached from a grid double-click, write
        /// the tube into the selected row and the kit's Tubes slot. Ends by reloading premix
        /// settings into the UI and rechecking the sample tab.
        /// </summary>
        private void SelectForm_TubeSelect(string szTubeName)
        {
            switch (m_changeTube)
            {
                case TubeUsage.PreMixWater:
                case TubeUsage.Water:
                    // Normal, ELER and Constant_Dilute pages show the NTC button; Serial_Dilute
                    // shows a separate water button. Other page types update neither button, but
                    // the name is still stored.
                    if(m_PageType == ScreenManager.BPageType.Normal || m_PageType==ScreenManager.BPageType.ELER || m_PageType==ScreenManager.BPageType.Constant_Dilute)
                    {
                        btnNTCTubeTypeShow.Content = szTubeName;
                        imgWarning_NTCTubeType.Visibility = Visibility.Hidden;
                    }                        
                    else if (m_PageType == ScreenManager.BPageType.Serial_Dilute)
                    {
                        btnWaterTubeTypeShow.Content = szTubeName;
                        imgWarning_WaterTubeType.Visibility = Visibility.Hidden;
                    }

                    m_szSelectNTCTubeType = szTubeName;
                    // If the kit's first PreMixWater entry exists and is active, the tube is set
                    // on PreMixWater; otherwise on Water. For example, an empty PreMixWater list
                    // or an inactive first entry sends the name to Water.
                    if (KitManager.GetTargetKit(KitUsage.PreMix) != null)
                    {
                        if (KitManager.GetTargetKit(KitUsage.PreMix).GetPreMixPrepareList(TubeUsage.PreMixWater).Count!=0
                            && KitManager.GetTargetKit(KitUsage.PreMix).GetPreMixPrepareList(TubeUsage.PreMixWater)[0].IsActivate)
                        {
                            KitManager.GetTargetKit(KitUsage.PreMix).SetTargetTube(TubeUsage.PreMixWater, szTubeName);
                        }
                        else
                        {
                            KitManager.GetTargetKit(KitUsage.PreMix).SetTargetTube(TubeUsage.Water, szTubeName);
                        }       
                    }
                    break;

                case TubeUsage.Sample:
                    if(m_PageType == ScreenManager.BPageType.Normal || m_PageType == ScreenManager.BPageType.ELER || m_PageType==ScreenManager.BPageType.Constant_Dilute)
                    {
                        btnSampleTubeTypeShow.Content = szTubeName;
                        imgWarning_SampleTubeType.Visibility = Visibility.Hidden;
                    }                        
                    else if(m_PageType==ScreenManager.BPageType.Serial_Dilute)
                    {
                        btnDiluteSampleTubeTypeShow.Content = szTubeName;
                        imgWarning_DiluteSampleTubeType.Visibility = Visibility.Hidden;
                    }

                    m_szSelectSampleTubeType = szTubeName;
                    if (KitManager.GetTargetKit(KitUsage.PreMix) != null)
                        KitManager.GetTargetKit(KitUsage.PreMix).SetTargetTube(TubeUsage.Sample, szTubeName);
                    break;

                case TubeUsage.Standard:
                    btnStandardTubeTypeShow.Content = szTubeName;
                    imgWarning_StandardTubeType.Visibility = Visibility.Hidden;

                    m_szSelectStandardTubeType = szTubeName;
                    if (KitManager.GetTargetKit(KitUsage.PreMix) != null)
                        KitManager.GetTargetKit(KitUsage.PreMix).SetTargetTube(TubeUsage.Standard, szTubeName);
                    break;

                case TubeUsage.Positive:
                    btnPositiveTubeTypeShow.Content = szTubeName;
                    imgWarning_PositiveControlTubeType.Visibility = Visibility.Hidden;

                    m_szSelectPositiveTubeType = szTubeName;
                    if (KitManager.GetTargetKit(KitUsage.PreMix) != null)
                        KitManager.GetTargetKit(KitUsage.PreMix).SetTargetTube(TubeUsage.Positive, szTubeName);
                    break;

                case TubeUsage.Negative:
                    btnNegativeTubeTypeShow.Content = szTubeName;
                    imgWarning_NegativeControlTubeType.Visibility = Visibility.Hidden;

                    m_szSelectNegativeTubeType = szTubeName;
                    if (KitManager.GetTargetKit(KitUsage.PreMix) != null)
                        KitManager.GetTargetKit(KitUsage.PreMix).SetTargetTube(TubeUsage.Negative, szTubeName);
                    break;


                default:
                    // Reached for row usages not handled above, set by the grid double-click, so
                    // SelectedItem is the row being edited.
                    PreMixKitSetting pm = (PreMixKitSetting)dgv_PremixKitSetting.SelectedItem;
                    if (KitManager.GetTargetKit(KitUsage.PreMix) != null)
                        KitManager.GetTargetKit(KitUsage.PreMix).Tubes[pm.ID - 1] = TubeManager.GetTubeFromDataBase(szTubeName);
                    pm.tube = TubeManager.GetTubeFromDataBase(szTubeName);
                    pm.TubeType = szTubeName;
                    break;
            }

            if (KitManager.GetTargetKit(KitUsage.PreMix) != null)
                LoadPreMixSettingToUI();

            // Runs for every usage, even with no kit selected, so the sample tab state is
            // refreshed after each choice.
            CheckSampleTapOK();
        }

        private void dgv_PremixKitSetting_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //选中的是 Tube Type 这一列时才启用函数ShowTubeSelect()
            if (((DataGrid)sender).CurrentColumn == null)
                return;

            if (((DataGrid)sender).CurrentColumn.Header == null)
                return;

            // The column is matched by its header text, so the dialog only opens while that header
            // reads exactly "Tube Type".
            if (((DataGrid)sender).CurrentColumn.Header.ToString() != "Tube Type")
                return;

            PreMixKitSetting pm = (PreMixKitSetting)dgv_PremixKitSetting.SelectedItem;

            // The row's own usage becomes m_changeTube, so the callback routes the choice either
            // to a named case, such as water, or to the default row update.
            m_changeTube = pm.TubeUsage;
            ShowTubeSelect();
        }
        #region  页面事件
        /// <summary>
        /// With no premix kit, the total-volume labels are hidden and nothing else loads. Otherwise
        /// tubes are put into the kit first, then activation flags refreshed, then settings loaded
        /// into the grid.
        /// </summary>
        private void dgv_PremixKitSetting_Loaded(object sender, RoutedEventArgs e)
        {
            Kit kit = KitManager.GetTargetKit(KitUsage.PreMix);
            if (kit == null)
            {
                lblTotal.Visibility = Visibility.Hidden;
                lblEachVolumeSum.Visibility = Visibility.Hidden;
                lblSubTotalVolumeSum.Visibility = Visibility.Hidden;
                return;
            }
                        
            //为I1到I8的试剂位置的试管类型初始化
            PutPreMixTubeToKit(kit);
            RefreshPremixActivateProperty();
            LoadPreMixSettingToUI();
        }
        
        private void btn_TestFinished_Click(object sender, RoutedEventArgs e)
        {
            // Passes a zero TimeSpan to FinisheTest.
            BZoneProcessMonitor.FinisheTest(default(TimeSpan));
        }

        private void Image_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        #endregion

        #region  系列稀释用到的计算
        /// <summary>
        /// The blanks warning shows only when no repeat count is selected and at least one
        /// SampleDiluteData entry is not set; an empty list counts as finished, so the warning
        /// stays hidden. The 2x, 4x and 10x dilution buttons are enabled only once a repeat count
        /// is chosen.
        /// </summary>
        private void cbx_SerialRepeatTimes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool IsFinished = true;
            for (int i = 0; i < BzoneReport.SampleDiluteData.Count; i++)
            {
                if (!BzoneReport.SampleDiluteData[i].isSetFinished)
                {
                    IsFinished = false;
                }
            }

            if (cbx_SerialRepeatTimes.SelectedIndex == -1 && !IsFinished) //只有项目设置好了，才会显示空白处已设置好
            {
                imgWarning_DiluteBlanks.Visibility = Visibility.Visible;
            }
            else
            {
                imgWarning_DiluteBlanks.Visibility = Visibility.Hidden;
            }

            btnDiluteTo2x.IsEnabled = cbx_SerialRepeatTimes.SelectedIndex != -1;
            btnDiluteTo4x.IsEnabled = cbx_SerialRepeatTimes.SelectedIndex != -1;
            btnDiluteTo10x.IsEnabled = cbx_SerialRepeatTimes.SelectedIndex != -1;
        }

        /// <summary>
        /// 将PLC里保存的样本的原始浓度信息写回来
        /// </summary>
        private void dgv_Sample_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips when either collection is null.
            if (SampleSourceData.Members == null || AzoneReport.SampleDatas == null)
                return;
            // Reads one value from D register 2810 through the A-zone Modbus channel; only a value
            // of 1 on a Constant_Dilute page restores concentrations.
            int nIsResume = m_AModbusChannel.ReadDValue(2810, 1)[0];
            if (m_PageType == ScreenManager.BPageType.Constant_Dilute && nIsResume == 1)
            {
                // Copies the first m_nSampleNumber concentrations from the A-zone report into the
                // grid's data by index, so both lists need at least that many entries.
                for (int i = 0; i < m_nSampleNumber; i++)
                {
                    SampleSourceData.Members[i].SampleConcentration = AzoneReport.SampleDatas[i].SampleConcentration;
                }
            }
        }
        /// <summary>
        /// Edits in this grid recount tips from the tray rather than recomputing volumes.
        /// </summary>
        private void dgv_PreMixSetting_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            GetTipCountFromTray();
        }
        #endregion
    }
}
