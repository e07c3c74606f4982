/*
 * Handles the deck-layout side of the page: placing trays on deck positions, drawing their tube
 * points as ellipses, and filling those points with samples, reaction outputs, transfer copies,
 * serial-dilution entries or tip marks. Mouse handlers on the position canvases carry a drag
 * started elsewhere: MouseEnter records the drop canvas and highlights it, and MouseUp dispatches
 * on m_dragType to the matching Put method. Every placement writes both the ellipse colours and
 * the shared KitManager.Kits tube flags. Free output or transfer points are taken one at a time in
 * deck order, so later steps rely on filled points forming an unbroken run from the start. Most
 * placements end with CheckDeckSettingOK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using TreeView = System.Windows.Controls.TreeView;

namespace PCRPrepare
{
    /// <summary>
    /// BzonePage.xaml 的互動邏輯
    /// </summary>
    public partial class BZonePage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Switches between the tip-setting and tray-setting panels: only a Tip usage shows the tip
        /// panel.
        /// </summary>
        private void ShowTrayGroup(KitUsage KitUsage)
        {
            if(KitUsage==PCRPrepare.KitUsage.Tip)
            {
                SetTipTrayVisible(true);
            }
            else
            {
                SetTipTrayVisible(false);
            }
        }
        /// <summary>
        /// The two canvases are shown one at a time. Showing the tip panel also repaints the tip
        /// marks, so it reflects the current isTip flags in KitManager.
        /// </summary>
        private void SetTipTrayVisible(bool isVisible)
        {
            if(isVisible)
            {
                Canvas_TipSetting.Visibility = Visibility.Visible;
                Canvas_TraySetting.Visibility = Visibility.Collapsed;
                DrawTip();
            }
            else
            {
                Canvas_TipSetting.Visibility = Visibility.Collapsed;
                Canvas_TraySetting.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Repaints tip marks on deck positions 0 to 3 only. For each tip kit, a tube with isTip
        /// set is painted light blue and every other tube is cleared. The loop runs to the tray's
        /// point count but indexes both Tubes and the canvas ellipses, so all three lists are
        /// expected to have the same length and order.
        /// </summary>
        private void DrawTip()
        {
            for (int nTrayIndex=0; nTrayIndex<4;nTrayIndex++)
            {
                Canvas tipCanvas = GetCanvasFromIndex(nTrayIndex);
                List<Ellipse> points = this.GetChildObjects<Ellipse>(tipCanvas);
                if (KitManager.Kits[nTrayIndex].KitUsage == KitUsage.Tip)
                {
                    
                    for (int point = 0; point < KitManager.Kits[nTrayIndex].UseTray.TrayPoints.Count; point++)
                    {
                        if (KitManager.Kits[nTrayIndex].Tubes[point].isTip == true)
                            points[point].Fill = System.Windows.Media.Brushes.LightBlue;
                        else
                            points[point].Fill = System.Windows.Media.Brushes.Transparent;
                    }
                }
            }
        }
        //畫出選取的dragdrop tray
        private void DrawSelectTray(Canvas canvas, Kit kit)
        {
            // The canvas is cleared first because later code finds tubes by their position in this
            // canvas's ellipse list.
            ClearTraySelectFromCanvas(canvas);
            // The background image is read from the parent folder of the kit file's path, through
            // a relative URI.
            BitmapImage myBitmapImage = new BitmapImage(new Uri(kit.KitFilePath + "\\..\\" + kit.BackgroundImageFileName, UriKind.Relative));
            ImageBrush brush = new ImageBrush(myBitmapImage);
            // Pixels per millimetre on each axis. Example: a 200 px wide canvas and a 100 mm tray
            // X dimension give 2 px per mm.
            double fDrawXRatio1mm = canvas.Width / (kit.UseTray.XDimension);
            double fDrawCRatio1mm = canvas.Height / (kit.UseTray.CDimension);
            brush.Stretch = Stretch.Uniform;
            canvas.Background = brush;
            int nDrawXNumber = kit.UseTray.XNumber;
            int nDrawCNumber = kit.UseTray.CNumber;
            // Tray point coordinates are offsets from the tray centre, so drawing starts from the
            // canvas centre.
            double fCenterX = canvas.Width / 2;
            double fCenterY = canvas.Height / 2;
            // One ellipse is added per tube, in tube order, so ellipse index i on this canvas
            // matches Tubes[i] and TrayPoints[i].
            for (int i = 0; i < kit.Tubes.Count; i++)
            {
                // X is negated, so a positive tray X offset is drawn to the left of centre.
                // Example: at 2 px per mm, XPosition 20 gives -40 px.
                double fPointX = (-1) * kit.UseTray.TrayPoints[i].XPosition * fDrawXRatio1mm;
                double fPointC = kit.UseTray.TrayPoints[i].CPosition * fDrawCRatio1mm;
                // The tube Size is scaled on each axis to give the ellipse width and height.
                // Example: Size 8 at 2 px per mm gives a 16 px wide ellipse.
                double fDrawCenterX = kit.Tubes[i].Size * fDrawXRatio1mm;
                double fDrawCenterC = kit.Tubes[i].Size * fDrawCRatio1mm;
                Ellipse ellipse = new Ellipse();
                // Only tip trays on a deck canvas get mouse handlers. Hover and left click are
                // handled elsewhere, and a right-button release clears a tip mark through
                // CancelTipSetting. The preview canvas stays passive.
                if(kit.KitUsage==KitUsage.Tip && canvas!= Canvas_Preview)
                {
                    ellipse.MouseEnter += Ellipse_MouseEnter;
                    ellipse.MouseLeave += Ellipse_MouseLeave;
                    ellipse.MouseDown += Ellipse_MouseDown;
                    ellipse.MouseRightButtonUp += CancelTipSetting;
                    ellipse.StrokeThickness = 0;

                }
                ellipse.Width = fDrawCenterX;
                ellipse.Height = fDrawCenterC;
                ellipse.Fill = System.Windows.Media.Brushes.Transparent;
                // The ellipse is centred on the point. Continuing the example, a canvas centre of
                // 100 px, an offset of -40 px and a width of 16 px give a left edge of 52 px.
                Canvas.SetTop(ellipse, fCenterY + fPointC - ellipse.Height / 2.0);
                Canvas.SetLeft(ellipse, fCenterX + fPointX - ellipse.Width / 2.0);
                canvas.Children.Add(ellipse);
            }
        }
        /// <summary>
        /// Completes a drag. m_DropCanvas is the canvas last entered (set in Canvas_MouseEnter),
        /// not necessarily the sender. A drag type of None means no drag is active, so the release
        /// is ignored.
        /// </summary>
        private void Canvas_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (m_dragType == DragType.None) return;
            int nIndex = GetTrayIndexFromCanvas(m_DropCanvas);
            // Restores the normal border colour that Canvas_MouseEnter replaced with a highlight.
            GetBorderFromIndex(nIndex).BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFB7C7E1");
            switch (m_dragType)
            {
                case DragType.DragTray:
                    // A tray drop can add kits at several positions. The border at the drop index
                    // is reset again after placing.
                    PutTrayOnCanvas(m_DropCanvas, m_SelectedTrayName);
                    int nNewIndex = GetTrayIndexFromCanvas(m_DropCanvas);
                    GetBorderFromIndex(nNewIndex).BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFB7C7E1");
                    break;
                case DragType.DragSample24:
                    PutInputSampleOnCanvas(m_DropCanvas, m_nSampleNumber, KitUsage.Sample24);
                    break;
                case DragType.DragSample48:
                    PutInputSampleOnCanvas(m_DropCanvas, m_nSampleNumber, KitUsage.Sample48);
                    break;
                // For an output drop, the tray under the drop must already hold an Output kit. The
                // message depends on the page type. An empty slot (null) passes this check.
                case DragType.DragOutput:
                    switch(m_PageType)
                    {
                        case ScreenManager.BPageType.Serial_Dilute:
                            if (KitManager.Kits[nIndex] != null)
                            {
                                if (KitManager.Kits[nIndex].KitUsage != PCRPrepare.KitUsage.Output)
                                {
                                    MessageBox.Show("Please set dilute in selected PCR Rack");
                                    return;
                                }
                            }
                            // Serial dilution places one point per dilution sub-entry instead of
                            // using the sample count and repeat figures.
                            PutSerialDiluteOutputOnCanvas(BzoneReport.SampleDiluteSubData);
                            break;
                        case ScreenManager.BPageType.Normal:
                        case ScreenManager.BPageType.ELER:
                        case ScreenManager.BPageType.Constant_Dilute:
                            if (KitManager.Kits[nIndex] != null)
                            {
                                if (KitManager.Kits[nIndex].KitUsage != PCRPrepare.KitUsage.Output)
                                {
                                    MessageBox.Show("Please set Reactions in selected PCR Rack");
                                    return;
                                }
                            }
                            // Normal, ELER and Constant_Dilute pages also require the total sample
                            // count to fit within the output positions on the deck before anything
                            // is drawn.
                            if (m_nTotalSampleCount > KitManager.TotalOutputPositionCount)
                            {
                                MessageBox.Show("Tray point is not enough for these output");
                                return;
                            }
                            PutOutputOnCanvas(m_nSampleNumber, m_nReapeatTime, m_nPositiveControlNumber, m_nNegativeControlNumber, m_nNTCNumber, m_nStandardNumber);
                            break;
                    }

                    // Once outputs are placed, the reaction output source is dimmed and disabled
                    // so it can't be dropped twice. If transfer trays are already on deck, the
                    // transfer source is shown in its place.
                    Rec_Output.BorderBrush = System.Windows.Media.Brushes.White;
                    CanvasReactionOutput.Opacity = 0.2;
                    CanvasReactionOutput.IsEnabled = false;
                    if(KitManager.GetTargetKits(KitUsage.Transfer)!=null)
                    {
                        CanvasReactionOutput.Visibility = Visibility.Collapsed;
                        CanvasTranferOutput.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        CanvasReactionOutput.Visibility = Visibility.Visible;
                    }

                    break;
                // A transfer drop needs a Transfer kit under the pointer. The break inside the
                // check leaves the whole switch, so no transfer points are placed.
                case DragType.DragTransfer:
                    if (KitManager.Kits[nIndex] != null)
                    {
                        if (KitManager.Kits[nIndex].KitUsage != PCRPrepare.KitUsage.Transfer)
                        {
                            MessageBox.Show("Please select transfer output tray");
                            break;
                        }

                    }
                    // After the copy, the transfer source is dimmed and disabled.
                    PutTranferOutputOnCanvas();
                    CanvasTranferOutput.Opacity = 0.2;
                    CanvasTranferOutput.IsEnabled = false;

                    break;
            }
        }
        /// <summary>
        /// Records the canvas under the pointer as the drop target for Canvas_MouseUp and
        /// Canvas_MouseLeave. A tray drag highlights any position in blue. A sample, output or
        /// transfer drag highlights red only when the position already holds a kit of the matching
        /// usage, giving a visual hint of where the drop will be accepted.
        /// </summary>
        private void Canvas_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            m_DropCanvas = (Canvas)sender;
            int nIndex = GetTrayIndexFromCanvas(m_DropCanvas);
            if (m_dragType == DragType.DragTray)
            {
                GetBorderFromIndex(nIndex).BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF0071BC");
            }
            if (m_dragType == DragType.DragSample24 || m_dragType == DragType.DragSample48)
            {
                // Only the plain Sample usage is highlighted here, even for 24- and 48-sample
                // drags.
                KitUsage kitType2 = KitManager.Kits[nIndex].KitUsage;
                if (kitType2 == KitUsage.Sample)
                {
                    GetBorderFromIndex(nIndex).BorderBrush = System.Windows.Media.Brushes.Red;
                }
            }
            if (m_dragType == DragType.DragOutput)
            {
                KitUsage kitType2 = KitManager.Kits[nIndex].KitUsage;
                if (kitType2 == KitUsage.Output)
                {
                    GetBorderFromIndex(nIndex).BorderBrush = System.Windows.Media.Brushes.Red;
                }
            }
            if (m_dragType == DragType.DragTransfer)
            {
                KitUsage kitType2 = KitManager.Kits[nIndex].KitUsage;
                if (kitType2 == KitUsage.Transfer)
                {
                    GetBorderFromIndex(nIndex).BorderBrush = System.Windows.Media.Brushes.Red;
                }
            }
        }
        /// <summary>
        /// Resets the border of the recorded drop canvas to the normal colour.
        /// </summary>
        private void Canvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            int nIndex = GetTrayIndexFromCanvas(m_DropCanvas);
            GetBorderFromIndex(nIndex).BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFB7C7E1");
        }
        /// <summary>
        /// Counts the active premix reactions, from 0 to 4. For each premix list A to D, only the
        /// first entry's IsActivate flag is checked, and an empty list adds nothing. Returns 0 when
        /// no premix kit is on deck. PutOutputOnCanvas uses this count as the number of reaction
        /// settings to walk.
        /// </summary>
        private int GetReactionCount()
        {
            Kit kit = KitManager.GetTargetKit(KitUsage.PreMix);
            if (kit == null) return 0;
            int nCount = 0;
            if (kit.GetPreMixPrepareList(TubeUsage.PreMixA).Count != 0)
            {
                if (kit.GetPreMixPrepareList(TubeUsage.PreMixA)[0].IsActivate == true) nCount++;
            }
            if (kit.GetPreMixPrepareList(TubeUsage.PreMixB).Count != 0)
            {
                if (kit.GetPreMixPrepareList(TubeUsage.PreMixB)[0].IsActivate == true) nCount++;
            }
            if (kit.GetPreMixPrepareList(TubeUsage.PreMixC).Count != 0)
            {
                if (kit.GetPreMixPrepareList(TubeUsage.PreMixC)[0].IsActivate == true) nCount++;
            }
            if (kit.GetPreMixPrepareList(TubeUsage.PreMixD).Count != 0)
            {
                if (kit.GetPreMixPrepareList(TubeUsage.PreMixD)[0].IsActivate == true) nCount++;
            }
            return nCount;
        }
        /// <summary>
        /// Returns the legend colour of reactions A to D, taken from the matching border's
        /// background, so drawn outlines match the legend. Any other value gives null.
        /// </summary>
        private Brush GetReactionColor(Reactions reaction)
        {
            if (reaction == Reactions.Reaction_A) return (BorderReactionA).Background;
            else if (reaction == Reactions.Reaction_B) return (BorderReactionB).Background;
            else if (reaction == Reactions.Reaction_C) return (BorderReactionC).Background;
            else if (reaction == Reactions.Reaction_D) return (BorderReactionD).Background;
            else return null;
        }

        /// <summary>
        /// Builds a fresh kit from the database by name and puts it on deck according to its usage.
        /// Sample and Tip kits take only the drop position. A circle Output kit always lands on
        /// position 4, even when dropped on 5. A rack Output kit or a Transfer kit may take several
        /// positions, chosen from the drop position and the number of trays needed.
        /// </summary>
        private void PutTrayOnCanvas(Canvas TargetCanvas, string szTrayName)
        {
            int nCanvasIndex = GetTrayIndexFromCanvas(TargetCanvas);
            Kit kit = KitManager.GetKitFromDataBase(szTrayName);
            if (kit.KitUsage == KitUsage.Sample)
            {
                // Sample tubes are added to the kit before it is placed, so the ellipses drawn in
                // PutKitOnAssignPosition cover them.
                PutSampleTubeToKit(kit);

                PutKitOnAssignPosition(nCanvasIndex, kit);
            }
            else if (kit.KitUsage == KitUsage.Output)
            {
                // Only one set of output trays may be on deck at a time.
                if (KitManager.GetTargetKits(KitUsage.Output) != null)
                {
                    MessageBox.Show("Output tray is already on deck");
                    return;
                }

                if (kit.UseTray.Shape == TrayShape.Circle)
                {
                    // A circular output tray spans positions 4 and 5. Both previews are marked,
                    // and the P4 canvas is made taller to cover the space.
                    if (nCanvasIndex == 4 || nCanvasIndex == 5)
                    {
                        PreviewP4.Background = BRUSH_PREVIEW_TRAYSET;
                        PreviewP5.Background = BRUSH_PREVIEW_TRAYSET;
                        Canvas_P4.Height = 355;

                        PutKitOnAssignPosition(4, kit);

                    }
                    else
                    {
                        MessageBox.Show("This tray can't be put here");
                        return;
                    }

                }
                else
                {
                    // Works out how many output points are needed. For serial dilution, this is
                    // the number of sub-entries minus the number of samples. Otherwise it is
                    // samples times active reactions, plus standards. Example: 10 samples, 2
                    // reactions and 4 standards need 24 points.
                    int nReactionCount = GetReactionCount();
                    int[] nAllowIndex;
                    int totalPrepareCount = 0;
                    if(m_PageType==ScreenManager.BPageType.Serial_Dilute)
                    {
                        totalPrepareCount = BzoneReport.SampleDiluteSubData.Count - BzoneReport.SampleDiluteData.Count;
                    }
                    else
                    {
                        totalPrepareCount = m_nTotalSampleCount * nReactionCount + m_nStandardNumber;
                    }
                    // Rounds up to whole trays. Example: 24 points on a 16-point tray give 24 / 16
                    // = 1, and the remainder of 8 adds one more, so 2 trays. More than 3 trays is
                    // refused.
                    int nNeetTrayCount = totalPrepareCount / kit.UseTray.TrayPoints.Count;
                    if (totalPrepareCount % kit.UseTray.TrayPoints.Count != 0)
                    { nNeetTrayCount += 1; }
                    if (nNeetTrayCount > 3)
                    {
                        MessageBox.Show("This tray output point is not enough");
                        return;
                    }
                    // Each extra tray gets its own database copy, so every position has a separate
                    // Kit object with its own tube flags.
                    nAllowIndex = GetAdditionalAllowableIndex(nCanvasIndex, nNeetTrayCount);
                    for (int i = 0; i < nAllowIndex.Length; i++)
                    {
                        Kit tempKit = KitManager.GetKitFromDataBase(szTrayName);
                        PutKitOnAssignPosition(nAllowIndex[i], tempKit);

                    
                    }

                }
            }
            else if (kit.KitUsage == KitUsage.Transfer)
            {

                // Only one set of transfer trays may be on deck at a time.
                if (KitManager.GetTargetKits(KitUsage.Transfer) != null)
                {
                    MessageBox.Show("Tranfer tray is already on deck");
                    return;
                }

                List<Kit> ExistOutput = KitManager.GetTargetKits(KitUsage.Output);
                // Transfer copies existing reaction outputs, so the first tube of the first output
                // tray must already be marked as output. If not, the reaction output source is
                // shown again instead of the transfer source.
                if (ExistOutput == null || ExistOutput[0].Tubes[0].isOutput == false)
                {
                    CanvasReactionOutput.Visibility = Visibility.Visible;
                    CanvasTranferOutput.Visibility = Visibility.Collapsed;
                    MessageBox.Show("Please set reaction first");
                    return;
                }
                // Adds up OutputCount across all output trays, then rounds up to whole transfer
                // trays. Example: 40 outputs on a 24-point tray give 1 tray plus 1 for the
                // remainder of 16, so 2 trays.
                int nNeedPointCount = 0;
                for (int i = 0; i < ExistOutput.Count; i++)
                {
                    nNeedPointCount += ExistOutput[i].OutputCount;
                }
                int nNeedTrayCount = nNeedPointCount / kit.UseTray.TrayPoints.Count;
                if (nNeedPointCount % kit.UseTray.TrayPoints.Count != 0) { nNeedTrayCount += 1; }
                // Refuses the drop if the deck has fewer empty positions than the trays needed.
                if (KitManager.GetEmptyKits().Count < nNeedTrayCount)
                {
                    MessageBox.Show("There are not enough space for transfer");
                    return;
                }
                // The drop position comes first, and the remaining trays go to empty positions
                // among 4 to 8.
                int[] EmptyIndex = GetAllowableEmptyIndex(nCanvasIndex, nNeedTrayCount);
                for (int i = 0; i < EmptyIndex.Length; i++)
                {
                    Kit tempKit = KitManager.GetKitFromDataBase(szTrayName);
                    PutKitOnAssignPosition(EmptyIndex[i], tempKit);
                }
                CanvasReactionOutput.Visibility = Visibility.Collapsed;
                CanvasTranferOutput.Visibility = Visibility.Visible;
            }
            else if(kit.KitUsage==KitUsage.Tip)
            {
                PutKitOnAssignPosition(nCanvasIndex, kit);
            }
        }
        /// <summary>
        /// Draws the kit on the position's canvas, then records its position index and its centre
        /// coordinate from TrayManager, and stores it in KitManager.Kits, replacing whatever was
        /// there. Only positions below 10 have a preview canvas, found by the name "PreviewP" plus
        /// the index.
        /// </summary>
        private void PutKitOnAssignPosition(int nPosition, Kit kit)
        {
            Canvas TargetCanvas = GetCanvasFromIndex(nPosition);
            DrawSelectTray(TargetCanvas, kit);
            //將Kit位置資訊填入
            kit.nPositionIndex = nPosition;
            kit.UseTray.CenterCoord = TrayManager.GetTrayCenterPosition(nPosition, kit.UseTray.Shape);
            KitManager.Kits[nPosition] = kit;
            if (nPosition < 10)
            {
                Canvas preview = (Canvas)this.FindName("PreviewP" + nPosition.ToString());
                preview.Background = BRUSH_PREVIEW_TRAYSET;
            }
        }
        /// <summary>
        /// Picks the positions for a multi-tray output. Positions 4, 5, 7 and 8 form a block in
        /// which 4 pairs with 7 and 5 pairs with 8 (index plus or minus 3). The drop position is
        /// always listed first. Any other drop position with a count of 2 or 3 gives an empty
        /// array, so no tray is placed. A count of 0 gives an empty array too.
        /// </summary>
        private int[] GetAdditionalAllowableIndex(int nThisTrayIndex, int nNeedTrayCount)
        {
            int[] AllowableIndex = new int[nNeedTrayCount];
            if (nNeedTrayCount == 1) { AllowableIndex[0] = nThisTrayIndex; }
            if (nNeedTrayCount == 2)
            {
                switch (nThisTrayIndex)
                {
                    case 4:
                    case 5:
                        AllowableIndex = new int[] { nThisTrayIndex, nThisTrayIndex + 3 };
                        break;
                    case 7:
                    case 8:
                        AllowableIndex = new int[] { nThisTrayIndex, nThisTrayIndex - 3 };
                        break;
                    default:
                        AllowableIndex = new int[0];
                        break;

                }

            }
            else if (nNeedTrayCount == 3)
            {
                switch (nThisTrayIndex)
                {
                    case 4:
                        // With three trays, the set is the drop position plus two more from the
                        // block. For example, a drop on 5 gives 5, 8 and 4.
                        AllowableIndex = new int[] { 4, 5, 7 };
                        break;
                    case 7:
                        AllowableIndex = new int[] { 7, 4, 5 };
                        break;
                    case 5:
                        AllowableIndex = new int[] { 5, 8, 4 };

                        break;
                    case 8:
                        AllowableIndex = new int[] { 8, 5, 4 };
                        break;
                    default:
                        AllowableIndex = new int[0];
                        break;

                }
            }
            return AllowableIndex;
        }
        /// <summary>
        /// Returns the drop position, then the first empty positions found while scanning 4 to 8 in
        /// order. A position counts as empty when its usage is NotDefine. The drop position itself
        /// is skipped in the scan. Example: a drop on 6 needing 3 trays, with 4 and 5 empty, gives
        /// 6, 4, 5.
        /// </summary>
        private int[] GetAllowableEmptyIndex(int nThisTrayIndex, int nNeedTrayCount)
        {
            int[] AllowableIndex = new int[nNeedTrayCount];
            AllowableIndex[0] = nThisTrayIndex;
            if (nNeedTrayCount == 1) { return AllowableIndex; }
            int nAllowableCount = 1;
            for (int i = 4; i < 9; i++)
            {
                if (nThisTrayIndex == i) continue;
                if (KitManager.Kits[i].KitUsage == KitUsage.NotDefine)
                {
                    AllowableIndex[nAllowableCount] = i;
                    nAllowableCount++;
                }
                if (nAllowableCount == AllowableIndex.Length) return AllowableIndex;
            }
            return AllowableIndex;
        }
        /// <summary>
        /// Finds the first point not yet filled, across the kits of the given usage in list order,
        /// then in tube order within each kit. A point counts as filled when its isOutput flag is
        /// set (for Output) or its isTransferOutput flag is set (for Transfer). Both out values
        /// stay at -1 when every point is filled. Every filler calls this before each point, which
        /// keeps filled points as a run from the start.
        /// </summary>
        private void GetNextOutputPointIsEmpty(KitUsage kitUsage, out int nTrayIndex, out int nPointIndex)
        {
            nTrayIndex = -1;
            nPointIndex = -1;
            List<Kit> ExistOutput = KitManager.GetTargetKits(kitUsage);
            for (int i = 0; i < ExistOutput.Count; i++)
            {
                for (int nPointIndex2 = 0; nPointIndex2 < ExistOutput[i].Tubes.Count; nPointIndex2++)
                {
                    if (kitUsage == KitUsage.Output)
                    {
                        if (ExistOutput[i].Tubes[nPointIndex2].isOutput == true) continue;
                    }
                    else if (kitUsage == KitUsage.Transfer)
                    {
                        if (ExistOutput[i].Tubes[nPointIndex2].isTransferOutput == true) continue;
                    }
                    // The tray index reported is the kit's deck position, not its place in the
                    // list, so callers can pass it straight to GetCanvasFromIndex and
                    // KitManager.Kits.
                    nTrayIndex = ExistOutput[i].nPositionIndex;
                    nPointIndex = nPointIndex2;
                    return;
                }
            }
        }
        /// <summary>
        /// Like GetNextOutputPointIsEmpty for outputs, but scans all deck positions in order and
        /// reports the index within KitManager.Kits. Returns -1, -1 when no free output point
        /// exists.
        /// </summary>
        private void GetNextTransferPointIsEmpty(out int nTrayIndex, out int nPointIndex)
        {
            nTrayIndex = -1;
            nPointIndex = -1;
            for (int i = 0; i < KitManager.Kits.Count; i++)
            {
                if (KitManager.Kits[i].KitUsage != KitUsage.Output) continue;
                Kit ExistOutput = KitManager.Kits[i];
                for (int nPointIndex2 = 0; nPointIndex2 < ExistOutput.Tubes.Count; nPointIndex2++)
                {
                    if (ExistOutput.Tubes[nPointIndex2].isOutput == true) continue;
                    nTrayIndex = i;
                    nPointIndex = nPointIndex2;
                    return;
                }
            }
        }
        /// <summary>
        /// 只限Sample put
        /// </summary>
        /// <param name="TargetCanvas"></param>
        /// <param name="nSampleNumber"></param>
        /// <param name="KitUsage">必須是Sample、Sample24或Sample48</param>
        private void PutInputSampleOnCanvas(Canvas TargetCanvas, int nSampleNumber, KitUsage KitUsage)
        {
            // The ellipse list of the drop canvas is indexed by tube position, matching the order
            // DrawSelectTray drew it in.
            int nTrayIndex = GetTrayIndexFromCanvas(TargetCanvas);
            List<Ellipse> points = this.GetChildObjects<Ellipse>(TargetCanvas);

            // The drop must land on a tray already set up as one of the sample usages. The tray's
            // usage is then overwritten with the dragged type.
            switch (KitManager.Kits[nTrayIndex].KitUsage)
            {
                case KitUsage.Sample:
                case KitUsage.Sample24:
                case KitUsage.Sample48:
                    break;
                default:
                    MessageBox.Show("Please set Sample in 24 Well Template Rack (1.5ml).");
                    return;
            }
            KitManager.Kits[nTrayIndex].KitUsage = KitUsage;
            switch (KitUsage)
            {
                // Sample24 puts samples 0 to 23 on the first 24 points. A point past the sample
                // count is cleared and gets SampleID -1.
                case PCRPrepare.KitUsage.Sample24:
                    for (int i = 0; i < 24; i++)
                    {
                        if (i < nSampleNumber) //設置樣本
                        {
                            points[i].Fill = m_SampleBrushes[i];
                            KitManager.Kits[nTrayIndex].Tubes[i].SampleID = i;
                        }
                        else
                        {
                            points[i].Fill = System.Windows.Media.Brushes.Transparent;
                            KitManager.Kits[nTrayIndex].Tubes[i].SampleID = -1;
                        }

                    }
                    Pre_Sample_24.Opacity = 0.2;
                    Pre_Sample_24.IsEnabled = false;
                    break;
                // Sample48 reuses the same 24 points for the second batch of samples, 24 to 47.
                // Example: with 30 samples, points 0 to 5 get samples 24 to 29, and points 6 to 23
                // are cleared.
                case PCRPrepare.KitUsage.Sample48:
                    for (int i = 0; i < 24; i++)
                    {
                        if (i + 24 < nSampleNumber) //設置樣本
                        {
                            points[i].Fill = m_SampleBrushes[i + 24];
                            KitManager.Kits[nTrayIndex].Tubes[i].SampleID = i + 24;
                        }
                        else
                        {
                            points[i].Fill = System.Windows.Media.Brushes.Transparent;
                            KitManager.Kits[nTrayIndex].Tubes[i].SampleID = -1 ;
                        }

                    }
                    // Each sample source is dimmed and disabled after use, so it can be dropped
                    // only once.
                    Pre_Sample_48.Opacity = 0.2;
                    Pre_Sample_48.IsEnabled = false;
                    break;
                // The plain Sample usage fills up to 48 points in one pass. A drop never sets this
                // value, since Canvas_MouseUp passes only Sample24 or Sample48.
                case PCRPrepare.KitUsage.Sample:
                    for (int i = 0; i < 48; i++)
                    {
                        if (i < nSampleNumber) //設置樣本
                        {
                            points[i].Fill = m_SampleBrushes[i];
                            KitManager.Kits[nTrayIndex].Tubes[i].SampleID = i;
                        }
                        else
                        {
                            points[i].Fill = System.Windows.Media.Brushes.Transparent;
                            KitManager.Kits[nTrayIndex].Tubes[i].SampleID = -1;
                        }

                    }
                    break;
            }
            CheckDeckSettingOK();
        }
        /// <summary>
        /// 只限Out PutPut
        /// </summary>
        private void PutTranferOutputOnCanvas()
        {
            // Copies each filled output point, in order, to the next free transfer point. Copying
            // stops at the first output point not marked as output, because outputs are filled as
            // a run from the start. Appearance and the isTransferOutput flag are always copied.
            // The control flags, reaction and control IDs are copied only for positive, negative,
            // no-template and standard tubes. The deck check runs on both exits.
            List<Kit> ExistOutput = KitManager.GetTargetKits(KitUsage.Output);
            for (int KitIndex = 0; KitIndex < ExistOutput.Count; KitIndex++)
            {
                for (int nPointIndex = 0; nPointIndex < ExistOutput[KitIndex].Tubes.Count; nPointIndex++)
                {
                    if (ExistOutput[KitIndex].Tubes[nPointIndex].isOutput == false) { CheckDeckSettingOK(); return; }
                    int nOutputIndex = -1;
                    int nOutputPointIndex = -1;
                    // The free transfer point is looked up again for each output point, so each
                    // copy lands on a new point.
                    GetNextOutputPointIsEmpty(KitUsage.Transfer, out nOutputIndex, out nOutputPointIndex);
                    List<Ellipse> ellipsesFrom = this.GetChildObjects<Ellipse>(GetCanvasFromIndex(ExistOutput[KitIndex].nPositionIndex));
                    List<Ellipse> elllindesTo = this.GetChildObjects<Ellipse>(GetCanvasFromIndex(nOutputIndex));
                    elllindesTo[nOutputPointIndex].Fill = ellipsesFrom[nPointIndex].Fill;
                    elllindesTo[nOutputPointIndex].Stroke = ellipsesFrom[nPointIndex].Stroke;
                    elllindesTo[nOutputPointIndex].StrokeThickness = ellipsesFrom[nPointIndex].StrokeThickness;
                    KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isTransferOutput = true;
                    if (ExistOutput[KitIndex].Tubes[nPointIndex].isPC == true)
                    {
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isPC = true;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].ReactionSelect = ExistOutput[KitIndex].Tubes[nPointIndex].ReactionSelect;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].PC_ID = ExistOutput[KitIndex].Tubes[nPointIndex].PC_ID;
                    }
                    else if (ExistOutput[KitIndex].Tubes[nPointIndex].isNC == true)
                    {
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isNC = true;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].ReactionSelect = ExistOutput[KitIndex].Tubes[nPointIndex].ReactionSelect;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].NC_ID = ExistOutput[KitIndex].Tubes[nPointIndex].NC_ID;
                    }
                    else if (ExistOutput[KitIndex].Tubes[nPointIndex].isNTC == true)
                    {
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isNTC = true;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].ReactionSelect = ExistOutput[KitIndex].Tubes[nPointIndex].ReactionSelect;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].NTCID = ExistOutput[KitIndex].Tubes[nPointIndex].NTCID;
                    }
                    else if (ExistOutput[KitIndex].Tubes[nPointIndex].isStandard == true)
                    {
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isStandard = true;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].ReactionSelect = ExistOutput[KitIndex].Tubes[nPointIndex].ReactionSelect;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].STANDARD_ID = ExistOutput[KitIndex].Tubes[nPointIndex].STANDARD_ID;
                    }

                }
            }
            CheckDeckSettingOK();
        }
        /// <summary>
        /// 只限Out PutPut
        /// </summary>
        /// <param name="nSampleNumber"></param>
        /// <param name="nRepeatTimes"></param>
        private void PutOutputOnCanvas(int nSampleNumber, int nRepeatTimes, int nPC, int nNC, int nNTCcount, int nStandard)
        {
            // Fills output points reaction by reaction, in this order: each sample repeated
            // nRepeatTimes, then positive controls, negative controls and no-template controls,
            // and, for reaction A only, the standards. Example: 2 samples repeated 3 times give
            // sample 0 on the first three points and sample 1 on the next three, before the
            // controls. Each point is outlined in the reaction's legend colour.
            int nReactionCount = GetReactionCount();
            int nStandardTemp = 0;
            for (int i = 0; i < nReactionCount; i++)
            {
                // The loop runs over the first nReactionCount reaction settings and skips any that
                // are not enabled.
                if (BZoneFunctionProcessor.ReactionSettingList[i].isEnable == false) continue;
                Reactions reaction = BZoneFunctionProcessor.ReactionSettingList[i].SelectReaciton;
                Brush colorCoding = GetReactionColor(reaction);

                for (int j = 0; j < nSampleNumber; j++)
                {
                    for (int nIndex = 0; nIndex < nRepeatTimes; nIndex++)
                    {
                        int nOutputIndex = -1;
                        int nOutputPointIndex = -1;
                        GetNextOutputPointIsEmpty(KitUsage.Output, out nOutputIndex, out nOutputPointIndex);
                        List<Ellipse> elllindes = this.GetChildObjects<Ellipse>(GetCanvasFromIndex(nOutputIndex));
                        elllindes[nOutputPointIndex].Fill = m_SampleBrushes[j];
                        elllindes[nOutputPointIndex].Stroke = colorCoding;
                        elllindes[nOutputPointIndex].StrokeThickness = 2;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].SampleID = j;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isOutput = true;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].ReactionSelect = reaction;
                    }
                }
                // The control loops are bounded by the page fields m_nPositiveControlNumber,
                // m_nNegativeControlNumber and m_nNTCNumber. The ID formulas use the nPC and nNC
                // parameters.
                for (int j = 0; j < m_nPositiveControlNumber; j++)
                {
                    int nOutputIndex = -1;
                    int nOutputPointIndex = -1;
                    GetNextOutputPointIsEmpty(KitUsage.Output, out nOutputIndex, out nOutputPointIndex);
                    List<Ellipse> elllindes = this.GetChildObjects<Ellipse>(GetCanvasFromIndex(nOutputIndex));
                    elllindes[nOutputPointIndex].Fill = Pre_Positive.Background;
                    elllindes[nOutputPointIndex].Stroke = colorCoding;
                    elllindes[nOutputPointIndex].StrokeThickness = 2;
                    KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isOutput = true;
                    KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isPC = true;
                    KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].ReactionSelect = reaction;
                    // Every positive control in a reaction gets the same ID, equal to the sample
                    // count.
                    KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].PC_ID = nSampleNumber;
                }
                //negative
                int nStandardAllTemp = nStandardTemp;
                for (int j = 0; j < m_nNegativeControlNumber; j++)
                {
                    int nOutputIndex = -1;
                    int nOutputPointIndex = -1;
                    GetNextOutputPointIsEmpty(KitUsage.Output, out nOutputIndex, out nOutputPointIndex);
                    List<Ellipse> elllindes = this.GetChildObjects<Ellipse>(GetCanvasFromIndex(nOutputIndex));
                    elllindes[nOutputPointIndex].Fill = Pre_Negative.Background;
                    elllindes[nOutputPointIndex].Stroke = colorCoding;
                    elllindes[nOutputPointIndex].StrokeThickness = 2;
                    KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isOutput = true;
                    KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isNC = true;
                    KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].ReactionSelect = reaction;
                    // Every negative control in a reaction gets the same ID, equal to the sample
                    // count plus the positive control count.
                    KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].NC_ID = nSampleNumber + nPC;
                }
                //ntc
                for (int j = 0; j < m_nNTCNumber; j++)
                {
                    int nOutputIndex = -1;
                    int nOutputPointIndex = -1;
                    GetNextOutputPointIsEmpty(KitUsage.Output, out nOutputIndex, out nOutputPointIndex);
                    List<Ellipse> elllindes = this.GetChildObjects<Ellipse>(GetCanvasFromIndex(nOutputIndex));
                    elllindes[nOutputPointIndex].Fill = Pre_Water.Background;
                    elllindes[nOutputPointIndex].Stroke = colorCoding;
                    elllindes[nOutputPointIndex].StrokeThickness = 2;
                    KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isOutput = true;
                    KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isNTC = true;
                    KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].ReactionSelect = reaction;
                    // IDs continue after the samples. With 10 samples, 1 PC, 1 NC and 2 NTCs, the
                    // IDs are: PC 10, NC 11, NTC 12 and 13, and standards 14, 15...
                    KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].NTCID = nSampleNumber + nPC + nNC + j;
                }
                // Standards are placed only once, with reaction A, which matches the single
                // standard term in the tray count in PutTrayOnCanvas.
                if (reaction == Reactions.Reaction_A && m_nStandardNumber != 0)
                {
                    for (int j = 0; j < m_nStandardNumber; j++)
                    {
                        int nOutputIndex = -1;
                        int nOutputPointIndex = -1;
                        GetNextOutputPointIsEmpty(KitUsage.Output, out nOutputIndex, out nOutputPointIndex);
                        List<Ellipse> elllindes = this.GetChildObjects<Ellipse>(GetCanvasFromIndex(nOutputIndex));
                        elllindes[nOutputPointIndex].Fill = Pre_Standard.Background;
                        elllindes[nOutputPointIndex].Stroke = colorCoding;
                        elllindes[nOutputPointIndex].StrokeThickness = 2;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isOutput = true;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isStandard = true;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].ReactionSelect = reaction;
                        KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].STANDARD_ID = nSampleNumber + nPC + nNC + nNTCcount + j;
                    }
                }
            }
            CheckDeckSettingOK();
        }
        /// <summary>
        /// Rebuilds the serial-dilution layout from scratch. Nothing happens when no output tray is
        /// on deck. Otherwise, every output canvas is cleared, and then each sub-entry is placed on
        /// the next free output point. The tray and point used are written back into that entry.
        /// </summary>
        private void PutSerialDiluteOutputOnCanvas(List<SerialDiluteSubData> serialDiluteSubDatas)
        {
            if (KitManager.GetTargetKits(KitUsage.Output) == null) return;

            for (int i = 0; i < KitManager.Kits.Count; i++)
            {
                if (KitManager.Kits[i].KitUsage != KitUsage.Output) continue;

                ClearOutputFromCanvas(GetCanvasFromIndex(i));
            }
            for (int i = 0; i < serialDiluteSubDatas.Count; i++)
            {
                // Sub-entries numbered 0 get no point. This matches the serial-dilution point
                // count in PutTrayOnCanvas, which subtracts the number of samples from the number
                // of sub-entries.
                if (serialDiluteSubDatas[i].SubNumber == 0) continue;
                int nOutputIndex = -1;
                int nOutputPointIndex = -1;
                GetNextOutputPointIsEmpty(KitUsage.Output, out nOutputIndex, out nOutputPointIndex);
                List<Ellipse> elllindes = this.GetChildObjects<Ellipse>(GetCanvasFromIndex(nOutputIndex));
                elllindes[nOutputPointIndex].Fill = serialDiluteSubDatas[i].BackColor;
                KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].isOutput = true;
                KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].SampleID = serialDiluteSubDatas[i].SampleNumber;
                KitManager.Kits[nOutputIndex].Tubes[nOutputPointIndex].DiluteSubNumber = serialDiluteSubDatas[i].SubNumber;
                // The placed position is stored on the sub-entry itself, so later steps can look
                // up where each dilution sits.
                serialDiluteSubDatas[i].TrayID = nOutputIndex;
                serialDiluteSubDatas[i].PointID = nOutputPointIndex;


            }
            CheckDeckSettingOK();
        }
        /// <summary>
        /// Right-click handler on a tip ellipse. Finds its tray and its index within that tray's
        /// ellipses, which is also the tube index. Clears isTip on that tube and paints the ellipse
        /// transparent, so it matches what DrawTip would show.
        /// </summary>
        private void CancelTipSetting(object sender,System.Windows.Input.MouseButtonEventArgs e)
        {
            int nTrayIndex = FindTrayIndexByObject((Ellipse)sender);
            List<Ellipse> points = this.GetChildObjects<Ellipse>(m_Canvas[nTrayIndex]);
            int nIndex = points.IndexOf((Ellipse)sender);
            KitManager.Kits[nTrayIndex].Tubes[nIndex].isTip = false;
            ((Ellipse)sender).Fill = System.Windows.Media.Brushes.Transparent;
            CheckDeckSettingOK();

        }
        /// <summary>
        /// Finds which deck position owns an ellipse by searching each canvas in m_Canvas in turn.
        /// The list index is used as the tray index. Returns -1 when no canvas contains it.
        /// </summary>
        private int FindTrayIndexByObject(Ellipse clickellipse)
        {
            for(int i=0;i<m_Canvas.Count;i++)
            {
                int index=this.GetChildObjects<Ellipse>(m_Canvas[i]).IndexOf(clickellipse);
                if (index != -1)
                    return i;
            }
            return -1;
        }


    }
}
