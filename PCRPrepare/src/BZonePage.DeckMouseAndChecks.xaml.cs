/*
 * Handles the deck-layout side of this page: picking tip start positions, dragging racks onto the
 * deck, and the validity checks that gate saving and starting. A mouse-down on a source element
 * (tray preview, output, transfer, sample 24 or 48) sets m_dragType, dims the element and shows
 * the hand cursor; hover handlers change the cursor only while m_dragType is None. Tip-tray
 * ellipse clicks rewrite the isTip flags of KitManager.Kits and then call CheckDeckSettingOK,
 * which turns the deck warning and the save and start buttons on or off. Reaction A–D volume boxes
 * are parsed on Enter or focus loss, checked against each other and written into
 * BZoneFunctionProcessor.ReactionSettingList. Clicking the tip area or the prepare area switches
 * the side panel between the tip list and the rack tree.
 */
namespace PCRPrepare
{
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using System.Configuration;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Linq.Expressions;
    using System.Windows.Input;
     

    /// <summary>
    /// BZonePage.xaml 的互動邏輯
    /// </summary>
    public partial class BZonePage : Page
    {
        /// <summary>
        /// Starts a tray drag. Once m_dragType is not None, ChangeMouseToHand stops touching the
        /// cursor, so the hand set here stays for the whole drag. The preview is only dimmed to
        /// 0.2, not disabled, unlike the other drag sources below.
        /// </summary>
        private void Canvas_Preview_MouseDown(object sender, MouseButtonEventArgs e)
        {
            m_dragType = DragType.DragTray;
            Canvas_Preview.Opacity = 0.2;
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// The cast needs the event source to be a Border. Any other element wired to this handler
        /// throws InvalidCastException.
        /// </summary>
        private void Rec_Output_MouseEnter(object sender, MouseEventArgs e)
        {            
            ChangeMouseToHand((Border)sender, true);
        }

        private void Rec_Output_MouseLeave(object sender, MouseEventArgs e)
        {
            ChangeMouseToHand((Border)sender, false);
        }

        /// <summary>
        /// Starts an output drag. Disabling CanvasReactionOutput matters later:
        /// CanvasRepareArea_MouseDown reads IsEnabled to keep a source that has already been
        /// dragged at 0.2 opacity instead of restoring it to full.
        /// </summary>
        private void Rec_Output_MouseDown(object sender, MouseButtonEventArgs e)
        {
            m_dragType = DragType.DragOutput;
            CanvasReactionOutput.Opacity = 0.2;
            CanvasReactionOutput.IsEnabled = false;
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Same pattern as the output drag, for the transfer canvas. Disabling it is what keeps it
        /// dimmed when the prepare area is reselected.
        /// </summary>
        private void Rec_Transfer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            m_dragType = DragType.DragTransfer;
            CanvasTranferOutput.Opacity = 0.2;
            CanvasTranferOutput.IsEnabled = false;
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Same pattern for the 24-sample rack. Setting IsEnabled to false marks the rack as used,
        /// and CanvasRepareArea_MouseDown relies on that flag to keep its opacity at 0.2.
        /// </summary>
        private void Pre_Sample_24_MouseDown(object sender, MouseButtonEventArgs e)
        {
            m_dragType = DragType.DragSample24;
            this.Cursor = Cursors.Hand;
            Pre_Sample_24.IsEnabled = false;
            Pre_Sample_24.Opacity = 0.2;
        }

        #region Mouse Hover

        /// <summary>
        /// Both branches act only when no drag is under way, so a drag's hand cursor is never reset
        /// by hovering. On enter, a disabled border leaves the cursor as it is. On leave, the
        /// cursor returns to Arrow whether or not the border is enabled.
        /// </summary>
        private void ChangeMouseToHand(Border border, bool isToHand)
        {
            if (isToHand && m_dragType == DragType.None && border.IsEnabled)            
            {
                this.Cursor = Cursors.Hand;
            }

            if (!isToHand && m_dragType == DragType.None)
            {
                this.Cursor = Cursors.Arrow;
            }
        }
 

        private void Pre_Sample_24_MouseEnter(object sender, MouseEventArgs e)
        {
            ChangeMouseToHand((Border)sender, true);            
        }

        private void Pre_Sample_24_MouseLeave(object sender, MouseEventArgs e)
        {
            ChangeMouseToHand((Border)sender, false);
        }

        /// <summary>
        /// Same pattern for the 48-sample rack. Disabling it is what keeps it dimmed when the
        /// prepare area is reselected.
        /// </summary>
        private void Pre_Sample_48_MouseDown(object sender, MouseButtonEventArgs e)
        {
            m_dragType = DragType.DragSample48;
            Pre_Sample_48.IsEnabled = false;
            Pre_Sample_48.Opacity = 0.2;
            this.Cursor = Cursors.Hand;
        }

        private void Pre_Sample_48_MouseEnter(object sender, MouseEventArgs e)
        {
            ChangeMouseToHand((Border)sender, true);
        }

        private void Pre_Sample_48_MouseLeave(object sender, MouseEventArgs e)
        {
            ChangeMouseToHand((Border)sender, false);
        }

        /// <summary>
        /// Like the other hover pairs, this forwards to ChangeMouseToHand, so the same drag and
        /// IsEnabled rules apply.
        /// </summary>
        private void TCor8Output_MouseEnter(object sender, MouseEventArgs e)
        {
            ChangeMouseToHand((Border)sender, true);
        }

        private void TCor8Output_MouseLeave(object sender, MouseEventArgs e)
        {
            ChangeMouseToHand((Border)sender, false);
        }

        #endregion Mouse Hover

        #region Tip Tray

        /// <summary>
        /// Puts a red hover outline on a tip-tray ellipse while something is being dropped. A
        /// StrokeThickness of exactly 4 is treated as a stroke that must be kept, so neither enter
        /// nor leave overwrites it.
        /// </summary>
        private void Ellipse_MouseEnter(object sender, MouseEventArgs e)
        {
            if (((Ellipse)sender).StrokeThickness == 4)
            {
                return;
            }

            // With no drop canvas there is no tray index to look up, so nothing is highlighted.
            if (m_DropCanvas == null)
            {
                return;
            }

            // The tray index chosen by the drop canvas picks the kit. A kit without a UseTray has
            // no positions to highlight.
            int nItemIndex = GetTrayIndexFromCanvas(m_DropCanvas);
            if (KitManager.Kits[nItemIndex].UseTray == null)
            {
                return;
            }

            if (KitManager.Kits[nItemIndex].KitUsage == KitUsage.PreMix)
            {
                // 避免判斷 NTCPlate的tip
                if (m_dragType != DragType.DragPreMix)
                {
                    return;
                }
            }

            ((Ellipse)sender).Stroke = Brushes.Red;
            ((Ellipse)sender).StrokeThickness = 2;
        }

        /// <summary>
        /// Undoes the hover outline from Ellipse_MouseEnter by setting it to transparent and
        /// thickness 0. The thickness-4 check keeps a stroke that is meant to stay from being
        /// erased here.
        /// </summary>
        private void Ellipse_MouseLeave(object sender, MouseEventArgs e)
        {
            if (((Ellipse)sender).StrokeThickness == 4)
            {
                return;
            }

            ((Ellipse)sender).Stroke = Brushes.Transparent;
            ((Ellipse)sender).StrokeThickness = 0;
        }

        /// <summary>
        /// Marks which tubes of a tip tray still hold tips. The ellipse's parent canvas, Canvas_P0
        /// to Canvas_P3, gives both the canvas and the kit index 0 to 3. Every tube before the
        /// clicked ellipse loses its tip and every tube from it onward keeps one. For example,
        /// clicking ellipse 10 of 96 clears tubes 0–9 and sets tubes 10–95 to isTip and light blue.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {            
            Ellipse currentEllipse = (Ellipse)sender;
            Canvas currentCanvas = null;
            int nItemIndex = 0;

            if (GetChildObjects<Ellipse>(Canvas_P0).IndexOf(currentEllipse) != -1)
            {
                nItemIndex = 0;
                currentCanvas = Canvas_P0;
            }

            if (GetChildObjects<Ellipse>(Canvas_P1).IndexOf(currentEllipse) != -1)
            {
                nItemIndex = 1;
                currentCanvas = Canvas_P1;
            }

            if (GetChildObjects<Ellipse>(Canvas_P2).IndexOf(currentEllipse) != -1)
            {
                nItemIndex = 2;
                currentCanvas = Canvas_P2;
            }

            if (GetChildObjects<Ellipse>(Canvas_P3).IndexOf(currentEllipse) != -1)
            {
                nItemIndex = 3;
                currentCanvas = Canvas_P3;
            }

            // Ellipse order comes from the depth-first walk in GetChildObjects. That same index is
            // used for both Tubes[i] and the ellipse fill, so the kit's Tubes list must be at
            // least as long as the ellipse list.
            List<Ellipse> currentEllipseList = GetChildObjects<Ellipse>(currentCanvas);            
            int nSelectIndex = currentEllipseList.IndexOf(currentEllipse);
            
            for (int i = 0; i < nSelectIndex; i++)
            {
                KitManager.Kits[nItemIndex].Tubes[i].isTip = false;
                currentEllipseList[i].Fill = Brushes.Transparent;   
            }
            
            for (int i = nSelectIndex; i < currentEllipseList.Count; i++)
            {
                KitManager.Kits[nItemIndex].Tubes[i].isTip = true;
                currentEllipseList[i].Fill = Brushes.LightBlue;
            }

            // Re-evaluates deck readiness, so the warning and the save and start buttons reflect
            // the new tip selection straight away.
            CheckDeckSettingOK();
        }

        #endregion Tip Tray


        /// <summary>
        /// Clear the TrayType Select from canvas.
        /// </summary>
        /// <param name="canvas"></param>
        private void ClearTraySelectFromCanvas(Canvas canvas)
        {
            // The garbage canvas is never cleared. Every other canvas loses all of its children
            // and goes back to the unset tray brush.
            if (canvas == Canvas_Garbage)            
            {
                return;
            }

            canvas.Children.Clear();
            canvas.Background = BRUSH_PREVIEW_TRAY_UNSET;
        }


        /// <summary>
        /// Clear all ellipses.
        /// </summary>
        /// <param name="canvas"></param>
        private void ClearOutputFromCanvas(Canvas canvas)
        {
            // Empties the ellipse fills on the canvas and then resets isNTC and isOutput on the
            // matching kit. The number of tubes reset is the count of the kit's
            // UseTray.TrayPoints, so that kit must have a UseTray, and Tubes must be at least that
            // long.
            List<Ellipse> listAllEllipse = GetChildObjects<Ellipse>(canvas);
            for(int i=0;i< listAllEllipse.Count;i++)
            {
                listAllEllipse[i].Fill = Brushes.Transparent;
            }

            int index = GetTrayIndexFromCanvas(canvas);                        
            for(int i = 0; i < KitManager.Kits[index].UseTray.TrayPoints.Count; i++)
            {
                KitManager.Kits[index].Tubes[i].isNTC = false;
                KitManager.Kits[index].Tubes[i].isOutput = false;
            }
        }


        /// <summary>
        /// Builds the sample color palette as a new list of 48 brushes, at indexes 0–47 in the
        /// order added. Each call replaces the previous list.
        /// </summary>
        private void InitSampleColor()
        {
            m_SampleBrushes = new List<SolidColorBrush>();
            m_SampleBrushes.Add(Brushes.Red);
            m_SampleBrushes.Add(Brushes.Orange);
            m_SampleBrushes.Add(Brushes.Yellow);
            m_SampleBrushes.Add(Brushes.Green);
            m_SampleBrushes.Add(Brushes.Blue);
            m_SampleBrushes.Add(Brushes.DeepSkyBlue);
            m_SampleBrushes.Add(Brushes.Purple);
            m_SampleBrushes.Add(Brushes.Brown);
            m_SampleBrushes.Add(Brushes.Gold);
            m_SampleBrushes.Add(Brushes.Pink);
            m_SampleBrushes.Add(Brushes.Silver);
            m_SampleBrushes.Add(Brushes.DarkBlue);
            m_SampleBrushes.Add(Brushes.DarkCyan);
            m_SampleBrushes.Add(Brushes.DarkGoldenrod);
            m_SampleBrushes.Add(Brushes.DarkGreen);
            m_SampleBrushes.Add(Brushes.DarkKhaki);
            m_SampleBrushes.Add(Brushes.DarkMagenta);
            m_SampleBrushes.Add(Brushes.DarkOliveGreen);
            m_SampleBrushes.Add(Brushes.DarkOrange);
            m_SampleBrushes.Add(Brushes.DarkOrchid);
            m_SampleBrushes.Add(Brushes.DarkRed);
            m_SampleBrushes.Add(Brushes.DarkSalmon);
            m_SampleBrushes.Add(Brushes.DarkSeaGreen);
            m_SampleBrushes.Add(Brushes.DarkSlateBlue);
            m_SampleBrushes.Add(Brushes.DarkSlateGray);
            m_SampleBrushes.Add(Brushes.DarkTurquoise);
            m_SampleBrushes.Add(Brushes.DarkViolet);
            m_SampleBrushes.Add(Brushes.DeepSkyBlue);
            m_SampleBrushes.Add(Brushes.DimGray);
            m_SampleBrushes.Add(Brushes.MediumBlue);
            m_SampleBrushes.Add(Brushes.MediumOrchid);
            m_SampleBrushes.Add(Brushes.MediumPurple);
            m_SampleBrushes.Add(Brushes.MediumSeaGreen);
            m_SampleBrushes.Add(Brushes.MediumSlateBlue);
            m_SampleBrushes.Add(Brushes.DeepPink);
            m_SampleBrushes.Add(Brushes.LightBlue);
            m_SampleBrushes.Add(Brushes.LightCoral);
            m_SampleBrushes.Add(Brushes.LightCyan);
            m_SampleBrushes.Add(Brushes.LightGoldenrodYellow);
            m_SampleBrushes.Add(Brushes.LightGray);
            m_SampleBrushes.Add(Brushes.LightGreen);
            m_SampleBrushes.Add(Brushes.LightPink);
            m_SampleBrushes.Add(Brushes.LightSalmon);
            m_SampleBrushes.Add(Brushes.LightSeaGreen);
            m_SampleBrushes.Add(Brushes.LightSkyBlue);
            m_SampleBrushes.Add(Brushes.LightSlateGray);
            m_SampleBrushes.Add(Brushes.LightSteelBlue);
            m_SampleBrushes.Add(Brushes.YellowGreen);
        }

        /// <summary>
        /// Recursive depth-first, pre-order walk of the visual tree. Each match is added before its
        /// own descendants, and siblings are visited in child-index order. An element with no
        /// visual children gives an empty list. Only elements already in the visual tree are found,
        /// so a control whose template has not been applied yet returns nothing.
        /// </summary>
        private List<T> GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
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

        /// <summary>
        /// Returns the first T found depth-first, looking at each child before that child's
        /// subtree, and stops at the first hit. It returns null (default) when none exists.
        /// </summary>
        private T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                    child = GetVisualChild<T>(v);
                if (child != null)
                    break;
            }
            return child;
        }

        #region Volume Setting
        /// <summary>
        /// A unit change affects no number here; it only re-runs the sample-tab warning check.
        /// </summary>
        private void cboConcentrationUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckSampleTapOK();
        }
        /// <summary>
        /// The sample-tab warning hides only when none of the listed field warnings has
        /// Visibility.Visible. Hidden and Collapsed both count as not shown.
        /// </summary>
        private void CheckSampleTapOK()
        {
            if (imgWarning_NTCNumber.Visibility != Visibility.Visible && imgWarning_StandardNumber.Visibility != Visibility.Visible && imgWarning_StandardTubeType.Visibility != Visibility.Visible &&
                 imgWarning_PositiveControlNumber.Visibility != Visibility.Visible && imgWarning_PositiveControlTubeType.Visibility != Visibility.Visible &&
                 imgWarning_NegativeControlNumber.Visibility != Visibility.Visible && imgWarning_NegativeControlTubeType.Visibility != Visibility.Visible &&
                 imgWarning_NTCNumber.Visibility != Visibility.Visible && imgWarning_NTCTubeType.Visibility != Visibility.Visible &&
                 imgWarning_RepeatTimes.Visibility != Visibility.Visible && imgWarning_SampleNumber.Visibility != Visibility.Visible &&
                 imgWarning_SampleTubeType.Visibility != Visibility.Visible)
            {
                imgWarning_SampleTap.Visibility = Visibility.Hidden;
            }
            else
            {
                imgWarning_SampleTap.Visibility = Visibility.Visible;
            }
        }
        #endregion Volume Setting


        #region Deck Setting
        /// <summary>
        /// Checks the planned load against 192 positions: samples × repeats plus the three kinds of
        /// control, times the reaction count, plus standards (not multiplied). Example: 10 samples
        /// × 3 repeats + 1 + 1 + 2 = 34; 34 × 2 reactions + 4 standards = 72, which passes and
        /// stores 34. A total of exactly 192 passes. On failure the stored total is reset to 0.
        /// With zero samples the total is still stored, but the method returns false.
        /// </summary>
        private bool CheckSampleCountValid()
        {
            // Refreshes the reaction selections first, so GetReactionCount below reflects the
            // current checkboxes.
            GetReactionSelections();
            if ((this.m_nSampleNumber * this.m_nReapeatTime + this.m_nPositiveControlNumber + this.m_nNegativeControlNumber + this.m_nNTCNumber) * GetReactionCount() + this.m_nStandardNumber > 192)
            {
                MessageBox.Show("Total sample count is out of range, (Sample X ReapeatTime + Positive + Negative + Standard + NTC) X Reactions should be less than 192");
                this.m_nTotalSampleCount = 0;
                return false;
            }
            else
            {
                this.m_nTotalSampleCount = this.m_nSampleNumber * this.m_nReapeatTime + this.m_nPositiveControlNumber + this.m_nNegativeControlNumber + this.m_nNTCNumber;
                if (this.m_nSampleNumber == 0)
                {
                    return false;
                }
            }
            
            return true;
        }


        /// <summary>
        /// The deck counts as ready when there are enough tips, the required sample racks and an
        /// output whose first tube is marked. Normal, ELER and Constant_Dilute also need at least
        /// one reaction. Any page type not listed leaves the result false. The single result drives
        /// the warning and all three buttons together.
        /// </summary>
        private void CheckDeckSettingOK()
        {
            bool isDeckSettingListOK = false;

            switch (this.m_PageType)
            {
                case ScreenManager.BPageType.Normal:
                case ScreenManager.BPageType.ELER:
                case ScreenManager.BPageType.Constant_Dilute:
                    isDeckSettingListOK = (KitManager.TotalTip >= UpdateMininumTipNumber() && (isAllPremixDrop()
                        && isSampleOK() && isOutPutOK()));
                    break;
                case ScreenManager.BPageType.Serial_Dilute:
                    // Serial Dilute會使用Samole24, 而且不能選Premix
                    isDeckSettingListOK = (KitManager.TotalTip >= UpdateMininumTipNumber() && isSampleOK() && isOutPutOK());
                    break;
            }
            imgWarning_DeckLayoutTap.Visibility = isDeckSettingListOK ? Visibility.Hidden : Visibility.Visible;
            btn_SaveSetting.IsEnabled = isDeckSettingListOK;
            btn_StartAZone.IsEnabled = isDeckSettingListOK;
            btn_StartAZoneSecond.IsEnabled = isDeckSettingListOK;
        }


        /// <summary>
        /// Despite the name, this checks only that at least one reaction is selected.
        /// </summary>
        private bool isAllPremixDrop()
        {
            int nSetCount = GetReactionCount();
            if (nSetCount == 0)
            {
                return false;
            }                
            return true;
        }

        /// <summary>
        /// ELER and Constant_Dilute pass here without a check. Other page types need a Sample24
        /// kit, plus a Sample48 kit once more than 24 samples are set. For example, 30 samples need
        /// both racks, while 24 need only the first.
        /// </summary>
        private bool isSampleOK()
        {
            if (this.m_PageType == ScreenManager.BPageType.ELER || m_PageType==ScreenManager.BPageType.Constant_Dilute)
            {
                return true;
            }
            else if (!isSample24OK())
            {
                return false;
            }
            else if (m_nSampleNumber > 24)
            {
                if (!isSample48OK())
                {
                    return false;
                }                
            }

            return true;
        }

        private bool isSample48OK()
        {
            Kit kit = KitManager.GetTargetKit(KitUsage.Sample48);
            if (kit == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ELER and Constant_Dilute need a kit with the generic Sample usage. Every other page type
        /// needs a Sample24 kit.
        /// </summary>
        private bool isSample24OK()
        {
            Kit kit = KitManager.GetTargetKit(KitUsage.Sample24);
            if (this.m_PageType == ScreenManager.BPageType.ELER || m_PageType == ScreenManager.BPageType.Constant_Dilute)
            {
                // ELER不強制同時使用sample 24和sample 48
                kit = KitManager.GetTargetKit(KitUsage.Sample);
                if (kit == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
                
            }
            else
            {
                kit = KitManager.GetTargetKit(KitUsage.Sample24);
                if (kit == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Needs a Transfer kit whose first tube is flagged isTransferOutput. Only Tubes[0] is
        /// checked, so the kit must have at least one tube.
        /// </summary>
        private bool isTransferSettingOK()
        {
            Kit kit = KitManager.GetTargetKit(KitUsage.Transfer);
            if (kit == null)
            {
                return false;
            }

            // 只有確認位置和灑槽設定正確後，CheckSample才不會報錯            
            if (!kit.Tubes[0].isTransferOutput)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Needs an Output kit whose first tube is flagged isOutput. As with transfer, only
        /// Tubes[0] is read.
        /// </summary>
        private bool isOutPutOK()
        {
            Kit kit = KitManager.GetTargetKit(KitUsage.Output);
            if (kit == null)
            {
                return false;
            }

            if (!kit.Tubes[0].isOutput)
            {
                return false;
            }
            return true;
        }

        #endregion Deck Setting

        #region Reaction Setting
        private void tbxReactionA_Volume_LostFocus(object sender, RoutedEventArgs e)
        {
            SetReactionA();
        }

        /// <summary>
        /// Enter and focus loss both call the same setter, so a value is committed the same way
        /// however the edit ends. Other keys are ignored, so typing does not validate each
        /// keystroke.
        /// </summary>
        private void tbxReactionA_Volume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }
            SetReactionA();

        }

        /// <summary>
        /// Commits reaction A (index 0). An unparsable total leaves 0, which passes the 50 limit
        /// but then fails isValid. Example: total 20 and premix 12 give template 8.0; since 20 ≥ 12
        /// + 8, all three are stored. RequireConcentrate is always stored as 0.
        /// </summary>
        private void SetReactionA()
        {
            double nTotalVolume = 0.0;
            double nPremixVolume = 0.0;
            double nTemplateVolume = 0.0;
            double nRequireConcentration = 0.0;
            bool isValid = Double.TryParse(tbxReactionA_TotalVolume.Text, out nTotalVolume);

            // Exactly 50 is accepted. A larger value restores the last stored total into the box
            // and returns before template recalculation or UpdateVolumeCalculation.
            if (nTotalVolume > 50)
            {
                MessageBox.Show("Total Volume must less than 50μL");
                this.tbxReactionA_TotalVolume.Text = BZoneFunctionProcessor.ReactionSettingList[0].TotalVolume.ToString();
                return;
            }

            // This rewrites all four template boxes from total − premix before the template box
            // below is parsed, so the value checked is the derived one: a premix above the total
            // leaves it below 0.
            CalculateTemplateVolume();

            bool isValidPremix = Double.TryParse(tbxReactionA_PremixVolume.Text, out nPremixVolume);
            bool isValidTemplate = Double.TryParse(tbxReactionA_TemplateVolume.Text, out nTemplateVolume);

            // Constant_Dilute skips the template checks but still needs the total and premix to
            // parse. Other page types also need a non-negative template and a total at least equal
            // to premix plus template.
            if (isValid && isValidPremix != false && ((m_PageType == ScreenManager.BPageType.Constant_Dilute) || (isValidTemplate && nTemplateVolume >= 0 && nTotalVolume >= (nPremixVolume + nTemplateVolume))))
            {
                BZoneFunctionProcessor.ReactionSettingList[0].TotalVolume = nTotalVolume;
                BZoneFunctionProcessor.ReactionSettingList[0].PreMixVolume = nPremixVolume;
                BZoneFunctionProcessor.ReactionSettingList[0].TemplateVolume = nTemplateVolume;
                BZoneFunctionProcessor.ReactionSettingList[0].RequireConcentrate = nRequireConcentration;
            }
            else
            {
                MessageBox.Show("Check total volume<Premix+Template");
            }
            // Runs after both the stored and the rejected outcome, so dependent volumes are
            // recomputed from whatever ReactionSettingList holds.
            UpdateVolumeCalculation();
        }

        private void tbxReactionB_Volume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }
            SetReactionB();
        }

        private void tbxReactionB_Volume_LostFocus(object sender, RoutedEventArgs e)
        {
            SetReactionB();
        }

        /// <summary>
        /// Same steps as SetReactionA, for reaction B at ReactionSettingList index 1. It
        /// recalculates every template box before parsing its own.
        /// </summary>
        private void SetReactionB()
        {
            double nTotalVolume = 0.0;
            double nPremixVolume = 0.0;
            double nTemplateVolume = 0.0;
            double nRequireConcentration = 0.0;
            bool isValid = Double.TryParse(tbxReactionB_TotalVolume.Text, out nTotalVolume);

            if (nTotalVolume > 50)
            {
                MessageBox.Show("Total Volume must less than 50μL");
                this.tbxReactionB_TotalVolume.Text = BZoneFunctionProcessor.ReactionSettingList[1].TotalVolume.ToString();
                return;
            }

            CalculateTemplateVolume();

            bool isValidPremix = Double.TryParse(tbxReactionB_PremixVolume.Text, out nPremixVolume);
            bool isValidTemplate = Double.TryParse(tbxReactionB_TemplateVolume.Text, out nTemplateVolume);

            if (isValid && isValidPremix != false && ((m_PageType == ScreenManager.BPageType.Constant_Dilute) || (isValidTemplate && nTemplateVolume >= 0 && nTotalVolume >= (nPremixVolume + nTemplateVolume))))
            {
                BZoneFunctionProcessor.ReactionSettingList[1].TotalVolume = nTotalVolume;
                BZoneFunctionProcessor.ReactionSettingList[1].PreMixVolume = nPremixVolume;
                BZoneFunctionProcessor.ReactionSettingList[1].TemplateVolume = nTemplateVolume;
                BZoneFunctionProcessor.ReactionSettingList[1].RequireConcentrate = nRequireConcentration;
            }
            else
            {
                MessageBox.Show("Check total volume<Premix+Template");
            }            
            UpdateVolumeCalculation();
        }

        private void tbxReactionC_Volume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }
            SetReactionC();
        }

        private void tbxReactionC_Volume_LostFocus(object sender, RoutedEventArgs e)
        {
            SetReactionC();
        }

        /// <summary>
        /// Same steps as SetReactionA, for reaction C at ReactionSettingList index 2.
        /// </summary>
        private void SetReactionC()
        {
            double nTotalVolume = 0.0;
            double nPremixVolume = 0.0;
            double nTemplateVolume = 0.0;
            double nRequireConcentration = 0.0;
            bool isValid = Double.TryParse(tbxReactionC_TotalVolume.Text, out nTotalVolume);

            if (nTotalVolume > 50)
            {
                MessageBox.Show("Total Volume must less than 50μL");
                this.tbxReactionC_TotalVolume.Text = BZoneFunctionProcessor.ReactionSettingList[2].TotalVolume.ToString();
                return;
            }

            CalculateTemplateVolume();


            bool isValidPremix = Double.TryParse(tbxReactionC_PremixVolume.Text, out nPremixVolume);
            bool isValidTemplate = Double.TryParse(tbxReactionC_TemplateVolume.Text, out nTemplateVolume);

            if (isValid && isValidPremix != false && ((m_PageType == ScreenManager.BPageType.Constant_Dilute) || (isValidTemplate && nTemplateVolume >= 0 && nTotalVolume >= (nPremixVolume + nTemplateVolume))))
            {
                BZoneFunctionProcessor.ReactionSettingList[2].TotalVolume = nTotalVolume;
                BZoneFunctionProcessor.ReactionSettingList[2].PreMixVolume = nPremixVolume;
                BZoneFunctionProcessor.ReactionSettingList[2].TemplateVolume = nTemplateVolume;
                BZoneFunctionProcessor.ReactionSettingList[2].RequireConcentrate = nRequireConcentration;
            }
            else
            {
                MessageBox.Show("Check total volume<Premix+Template");
            }

            UpdateVolumeCalculation();
          
        }

        private void tbxReactionD_Volume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }
            SetReactionD();
        }

        private void tbxReactionD_Volume_LostFocus(object sender, RoutedEventArgs e)
        {
            SetReactionD();
        }

        /// <summary>
        /// Same steps as SetReactionA, for reaction D at ReactionSettingList index 3.
        /// </summary>
        private void SetReactionD()
        {
            double nTotalVolume = 0.0;
            double nPremixVolume = 0.0;
            double nTemplateVolume = 0.0;
            double nRequireConcentration = 0.0;
            bool isValid = Double.TryParse(tbxReactionD_TotalVolume.Text, out nTotalVolume);

            if (nTotalVolume > 50)
            {
                MessageBox.Show("Total Volume must less than 50μL");
                this.tbxReactionD_TotalVolume.Text = BZoneFunctionProcessor.ReactionSettingList[3].TotalVolume.ToString();
                return;
            }

            CalculateTemplateVolume();

            bool isValidPremix = Double.TryParse(tbxReactionD_PremixVolume.Text, out nPremixVolume);
            bool isValidTemplate = Double.TryParse(tbxReactionD_TemplateVolume.Text, out nTemplateVolume);

            if (isValid && isValidPremix != false && ((m_PageType == ScreenManager.BPageType.Constant_Dilute) || (isValidTemplate && nTemplateVolume >= 0 && nTotalVolume >= (nPremixVolume + nTemplateVolume))))
            {
                BZoneFunctionProcessor.ReactionSettingList[3].TotalVolume = nTotalVolume;
                BZoneFunctionProcessor.ReactionSettingList[3].PreMixVolume = nPremixVolume;
                BZoneFunctionProcessor.ReactionSettingList[3].TemplateVolume = nTemplateVolume;
                BZoneFunctionProcessor.ReactionSettingList[3].RequireConcentrate = nRequireConcentration;
            }
            else
            {
                MessageBox.Show("Check total volume<Premix+Template");
            }

            UpdateVolumeCalculation();
        }

        /// <summary>
        /// Parsing and "0.0" formatting both use the current culture, so the text written here
        /// parses back in the caller. Editing one reaction also refreshes the template boxes of the
        /// other three.
        /// </summary>
        private void CalculateTemplateVolume()
        {
            // Each template is rounded to one decimal. Total 25 and premix 12.5 give "12.5". Total
            // 10 and premix 3.33 give "6.7", whose sum with premix is 10.03, so the caller's total
            // ≥ premix + template test fails.
            // A reaction whose total or premix box does not hold a number keeps its template box.
            double nTotal, nPremix;
            if (Double.TryParse(tbxReactionA_TotalVolume.Text, out nTotal) && Double.TryParse(tbxReactionA_PremixVolume.Text, out nPremix))
                tbxReactionA_TemplateVolume.Text = (nTotal - nPremix).ToString("0.0");
            if (Double.TryParse(tbxReactionB_TotalVolume.Text, out nTotal) && Double.TryParse(tbxReactionB_PremixVolume.Text, out nPremix))
                tbxReactionB_TemplateVolume.Text = (nTotal - nPremix).ToString("0.0");
            if (Double.TryParse(tbxReactionC_TotalVolume.Text, out nTotal) && Double.TryParse(tbxReactionC_PremixVolume.Text, out nPremix))
                tbxReactionC_TemplateVolume.Text = (nTotal - nPremix).ToString("0.0");
            if (Double.TryParse(tbxReactionD_TotalVolume.Text, out nTotal) && Double.TryParse(tbxReactionD_PremixVolume.Text, out nPremix))
                tbxReactionD_TemplateVolume.Text = (nTotal - nPremix).ToString("0.0");
        }

        /// <summary>
        /// Reaction在Sample檢查框被勾選，進行相關設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbxInReaction_Checked(object sender, RoutedEventArgs e)
        {
            // The table holding the checkbox gives the reaction index, and a substring of the
            // checkbox name picks the flag. "TemplateMixDispense" is tested first, so a name
            // containing both substrings sets only the dispense flag. Checkboxes matching neither
            // substring change nothing.
            int nSelectReaction = CheckBoxReactionIndex((CheckBox)sender);
            string strName = ((CheckBox)sender).Name;

            if (strName.IndexOf("TemplateMixDispense") != -1)
            {
                BZoneFunctionProcessor.ReactionSettingList[nSelectReaction].isTemplateMixDispense = true;
                return;
            }
            else if (strName.IndexOf("TemplateMixAspirate") != -1)
            {
                BZoneFunctionProcessor.ReactionSettingList[nSelectReaction].isTemplateMixAspirate = true;
                return;
            }
        }

        /// <summary>
        /// Reaction在Sample檢查框被取消選取，進行相關設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbxInReaction_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirror of cbxInReaction_Checked: the same name tests decide which flag goes back to
            // false.
            int nSelectReaction = CheckBoxReactionIndex((CheckBox)sender);
            string strName = ((CheckBox)sender).Name;
            if (strName.IndexOf("TemplateMixDispense") != -1)
            {
                BZoneFunctionProcessor.ReactionSettingList[nSelectReaction].isTemplateMixDispense = false;
                return;
            }
            else if (strName.IndexOf("TemplateMixAspirate") != -1)
            {
                BZoneFunctionProcessor.ReactionSettingList[nSelectReaction].isTemplateMixAspirate = false;
                return;
            }
        }


        /// <summary>
        /// 輸入的Reaciton checkboxt是哪一個Reaction
        /// </summary>
        /// <param name="inputCheckBox"></param>
        /// <returns></returns>
        private int CheckBoxReactionIndex(CheckBox inputCheckBox)
        {
            // Tables are searched in order A to D and the first one containing the checkbox wins,
            // giving 0 to 3. If no table holds it, the result is -1. Each call walks all four
            // tables' visual subtrees.
            List<CheckBox> listCheckBox_Reaction_A = GetChildObjects<CheckBox>(this.ReactionATable);
            List<CheckBox> listCeckBox_Reaction_B = GetChildObjects<CheckBox>(this.ReactionBTable);
            List<CheckBox> listCeckBox_Reaction_C = GetChildObjects<CheckBox>(this.ReactionCTable);
            List<CheckBox> listCeckBox_Reaction_D = GetChildObjects<CheckBox>(this.ReactionDTable);

            if (listCheckBox_Reaction_A.IndexOf(inputCheckBox) != -1)
            {
                return 0;
            }
            else if (listCeckBox_Reaction_B.IndexOf(inputCheckBox) != -1)
            {
                return 1;
            }
            else if (listCeckBox_Reaction_C.IndexOf(inputCheckBox) != -1)
            {
                return 2;
            }
            else if (listCeckBox_Reaction_D.IndexOf(inputCheckBox) != -1)
            {
                return 3;
            }
            return -1;
        }

        #endregion Reaction Setting

        #region MouseEvent

        /// <summary>
        /// Switches the panel to tip selection: it previews PreviewP0, shows the tip list, hides
        /// the rack tree and dims all four rack sources to 0.2, whether or not they are enabled. If
        /// no tip tray was chosen before (index -1), the preview canvas is emptied.
        /// </summary>
        private void CanvasTipArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Preview_MouseDown(this.PreviewP0, null);
            CanvasTipArea.Background = BRUSH_SELECTAREA;
            CanvasRepareArea.Background = BRUSH_UNSELECTAREA;
            TreePrepareTray.Visibility = Visibility.Hidden;
            ListTipTray.Visibility = Visibility.Visible;
            this.lblDragElementHint.Visibility = Visibility.Hidden;
            this.lblSelectTrayHint.Content = "Select the insert tips.";
            int nOldSelectIndex = this.m_nTipTraySelectIndex;
            if(this.m_nTipTraySelectIndex == -1)
            {                
                this.Canvas_Preview.Background = null;
                this.Canvas_Preview.Children.Clear();
            }
            // Setting -1 and then the old index raises SelectionChanged for the remembered tray
            // even when it was already selected, so its preview is drawn again. When the old index
            // is -1, neither assignment changes anything.
            this.ListTipTray.SelectedIndex = -1;
            this.ListTipTray.SelectedIndex = nOldSelectIndex;
            this.CanvasReactionOutput.Opacity = 0.2;
            this.Pre_Sample_24.Opacity = 0.2;
            this.Pre_Sample_48.Opacity = 0.2;
            this.CanvasTranferOutput.Opacity = 0.2;
        }

        /// <summary>
        /// Switches the panel to rack placement: it previews PreviewP4, shows the rack tree and
        /// hides the tip list. If no rack was chosen before, the preview canvas is emptied.
        /// </summary>
        private void CanvasRepareArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Preview_MouseDown(this.PreviewP4, null);
            CanvasTipArea.Background = BRUSH_UNSELECTAREA;
            CanvasRepareArea.Background = BRUSH_SELECTAREA;
            TreePrepareTray.Visibility = Visibility.Visible;
            ListTipTray.Visibility = Visibility.Hidden;
            this.lblDragElementHint.Visibility = Visibility.Visible;
            this.lblSelectTrayHint.Content = "Select and drag the racks to the corresponding position.";
            int nOldSelectIndex = this.m_nPrepareSTraySelectIndex;
            if (this.m_nPrepareSTraySelectIndex == -1)
            {
                this.Canvas_Preview.Background = null;
                this.Canvas_Preview.Children.Clear();
            }
            // Calls the tree's selection handler directly with null arguments to redraw the
            // preview for the current tree item, so that handler must accept null sender and args.
            TreePrepareTray_SelectedItemChanged(null, null);
            // Restores opacity from IsEnabled. Sources already dragged were disabled by their
            // mouse-down handler and stay at 0.2; the rest return to full opacity. The same rule
            // repeats for each of the four sources below.
            if (CanvasReactionOutput.IsEnabled == true)
            {
                CanvasReactionOutput.Opacity = 1;
            }
            else
            {
                CanvasReactionOutput.Opacity = 0.2;
            }
            if (Pre_Sample_24.IsEnabled == true)
            {
                Pre_Sample_24.Opacity = 1;
            }
            else
            {
                Pre_Sample_24.Opacity =  0.2;
            }

            // Pre Sample 48 screen
            if (Pre_Sample_48.IsEnabled == true)
            {
                Pre_Sample_48.Opacity = 1;
            }
            else
            {
                Pre_Sample_48.Opacity = 0.2;
            }

            // Transfer with 8 tips
            if (CanvasTranferOutput.IsEnabled == true)
            {
                CanvasTranferOutput.Opacity = 1;
            }
            else
            {
                CanvasTranferOutput.Opacity = 0.2;
            }
        }
        #endregion MouseEvent
    }
}
