/*
 * Builds a printable pre-run report for the B zone page and manages the checklists and clearing
 * actions that come before a run starts. ShowPreRunReport renders the enabled reaction tables, the
 * sample view and the deck-layout canvases to images and lays them out on Canvas_PreRunReport,
 * which ButtonPrint_Click then prints. Reaction tables A–D map to
 * BZoneFunctionProcessor.ReactionSettingList indices 0–3; EnableTable and DisableTable update both
 * the table UI and that shared list, and the report reads the list. btn_Start_Click writes the
 * command list, program name and run flags to the A-zone Modbus channel, saves a CSV pre-run
 * report under ReportBackup in the working directory, starts the cycle and switches to the monitor
 * screen. Tray clearing replaces KitManager.Kits slots 0–3 (tips) or 4–8 (preparation) with new
 * Kit objects and then re-runs the deck check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using PLCCommunicateTool;
using System.IO;

namespace PCRPrepare
{
    /// <summary>
    /// BZonePage.xaml 的交互逻辑
    /// </summary>
    public partial class BZonePage : Page
    {
        /// <summary>
        /// Rebuilds the report from scratch. Section 1 (reaction tables) and section 2 (samples) go
        /// in a left column, and sections 3 and 4 (deck layout, premix) go in a right column
        /// starting at x=1000. The canvas Height is raised whenever an image's bottom edge passes
        /// the current ActualHeight, so the scroll viewer can reach everything.
        /// </summary>
        private void ShowPreRunReport()
        {
            // Clearing first stops repeated calls from stacking duplicate images on the report.
            Canvas_PreRunReport.Children.Clear();

            Label lbl_Step3_1 = new Label();
            lbl_Step3_1.Content = "1.Assay Setup Information, Total Volume(ul)";
            lbl_Step3_1.FontSize = 30;
            Canvas_PreRunReport.Children.Add(lbl_Step3_1);
            Canvas.SetTop(lbl_Step3_1, 10);
            Canvas.SetLeft(lbl_Step3_1, 20);

            // Only enabled reactions get a snapshot, and they keep the order A, B, C, D, so list
            // indices stay compact. For example, with only A and C enabled, C's image sits at
            // index 1.
            List<Image> listImage = new List<Image>();
            if (BZoneFunctionProcessor.ReactionSettingList[0].isEnable)
            {
                Image img = new Image();
                img.Source = UITool.WriteToPng(ReactionATable);
                // Sizes come from the table's declared Width and Height, so each reaction table
                // needs explicit dimensions for the image to get a finite size.
                img.Width = ReactionATable.Width * 0.6;
                img.Height = ReactionATable.Height * 0.6;
                listImage.Add(img);
            }
            if (BZoneFunctionProcessor.ReactionSettingList[1].isEnable)
            {
                Image img = new Image();
                img.Source = UITool.WriteToPng(ReactionBTable);
                img.Width = ReactionBTable.Width * 0.6;
                img.Height = ReactionBTable.Height * 0.6;
                listImage.Add(img);
            }
            if (BZoneFunctionProcessor.ReactionSettingList[2].isEnable)
            {
                Image img = new Image();
                img.Source = UITool.WriteToPng(ReactionCTable);
                img.Width = ReactionCTable.Width * 0.6;
                img.Height = ReactionCTable.Height * 0.6;
                listImage.Add(img);
            }
            if (BZoneFunctionProcessor.ReactionSettingList[3].isEnable)
            {
                Image img = new Image();
                img.Source = UITool.WriteToPng(ReactionDTable);
                img.Width = ReactionDTable.Width * 0.6;
                img.Height = ReactionDTable.Height * 0.6;
                listImage.Add(img);
            }

            // Lays the images out in two columns: i % 2 picks the column and i / 2 picks the row,
            // with 5-pixel gaps and an 80-pixel top margin below the heading. For example, i = 3
            // gives column 1, row 1: Left = W + 5 and Top = H + 5 + 80. Each image is placed using
            // its own size, so the rows only line up when the tables are the same size.
            for (int i = 0; i < listImage.Count; i++)
            {
                Canvas_PreRunReport.Children.Add(listImage[i]);
                int nDivide2 = i % 2;
                int nDevide2Quotient = i / 2;
                Canvas.SetTop(listImage[i], listImage[i].Height * nDevide2Quotient + 5 * nDevide2Quotient + 80);
                Canvas.SetLeft(listImage[i], listImage[i].Width * nDivide2 + 5 * nDivide2);
            }

            Label lbl_Step3_2 = new Label();
            lbl_Step3_2.Content = "2. Sample Information.";
            lbl_Step3_2.FontSize = 30;
            Canvas_PreRunReport.Children.Add(lbl_Step3_2);
            Image imgSample = new Image();
            // For serial dilution, dbZoom = ActualWidth / 980, so the image width always comes out
            // as 980 and the height is scaled by the same factor. For example, an ActualWidth of
            // 1400 with an ActualHeight of 700 gives a 980 × 490 image.
            if (ScreenManager.BPageCurrentType == ScreenManager.BPageType.Serial_Dilute)
            {
                imgSample.Source = UITool.WriteToPng(Canvas_DiluteSample);
                double dbZoom = Canvas_DiluteSample.ActualWidth / 980;
                imgSample.Width = Canvas_DiluteSample.ActualWidth / dbZoom;
                imgSample.Height = Canvas_DiluteSample.ActualHeight / dbZoom;
            }
            else
            {
                imgSample.Source = UITool.WriteToPng(Canvas_Sample);
                // The snapshot is taken from Canvas_Sample, but its size is 70% of dgv_Sample's
                // declared size rather than the canvas's own size.
                imgSample.Width = dgv_Sample.Width * 0.7;
                imgSample.Height = dgv_Sample.Height * 0.7;
            }
            Canvas_PreRunReport.Children.Add(imgSample);
            Canvas.SetLeft(lbl_Step3_2, 20);
            Canvas.SetLeft(imgSample, 0);
            // More than two reaction images means a second row in section 1, so section 2 starts
            // at y=500 instead of y=320.
            if (listImage.Count > 2)
            {
                Canvas.SetTop(lbl_Step3_2, 500);
                Canvas.SetTop(imgSample, 550);
                // The report only ever grows here. Height is assigned only when the sample image's
                // bottom edge exceeds the canvas's last laid-out height.
                if (Canvas.GetTop(imgSample) + imgSample.Height > Canvas_PreRunReport.ActualHeight)
                {
                    Canvas_PreRunReport.Height = Canvas.GetTop(imgSample) + imgSample.Height;
                }
            }
            else
            {
                Canvas.SetTop(lbl_Step3_2, 320);
                Canvas.SetTop(imgSample, 370);
                if (Canvas.GetTop(imgSample) + imgSample.Height > Canvas_PreRunReport.ActualHeight)
                {
                    Canvas_PreRunReport.Height = Canvas.GetTop(imgSample) + imgSample.Height;
                }
            }

            Label lbl_Step3_3 = new Label();
            lbl_Step3_3.Content = "3. Deck Layout Information";
            lbl_Step3_3.FontSize = 30;
            Canvas_PreRunReport.Children.Add(lbl_Step3_3);
            // Section 3 starts at the top of the right-hand column.
            Canvas.SetTop(lbl_Step3_3, 10);
            Canvas.SetLeft(lbl_Step3_3, 1000);

            // Deck snapshots are skipped only when neither a tip kit nor a premix kit is set. The
            // non-short-circuit & evaluates both KitManager calls every time.
            if (!KitManager.isTipKitSet() & !KitManager.isPreMixSet())
            {
                //set no deck layout
            }
            else
            {
                // Saves the tip canvas's current visibility, forces it Visible for the snapshot,
                // and restores it afterwards, so the page's own display state is unchanged. The
                // tray and ELER blocks below follow the same pattern.
                Visibility visibilityTipSetting = Canvas_TipSetting.Visibility;
                Canvas_TipSetting.Visibility = Visibility.Visible;
                Image imgTipSetting = new Image();
                imgTipSetting.Source = UITool.WriteToPng(Canvas_TipSetting);
                imgTipSetting.Width = Canvas_TipSetting.Width * 0.7;
                imgTipSetting.Height = Canvas_TipSetting.Height * 0.7;
                Canvas_PreRunReport.Children.Add(imgTipSetting);
                Canvas.SetTop(imgTipSetting, 80);
                Canvas.SetLeft(imgTipSetting, 1100);
                Canvas_TipSetting.Visibility = visibilityTipSetting;



                Visibility visibilityTrayMap = Canvas_TraySetting.Visibility;
                Canvas_TraySetting.Visibility = Visibility.Visible;
                Image imgTrayMap = new Image();
                imgTrayMap.Source = UITool.WriteToPng(Canvas_TraySetting);
                imgTrayMap.Width = Canvas_TraySetting.Width * 0.7;
                imgTrayMap.Height = Canvas_TraySetting.Height * 0.7;
                Canvas_PreRunReport.Children.Add(imgTrayMap);
                Canvas.SetTop(imgTrayMap, 350);
                Canvas.SetLeft(imgTrayMap, 1100);
                Canvas_TraySetting.Visibility = visibilityTrayMap;

                // The ELER snapshot is enlarged by 1.12 and placed at the same top (80) as the tip
                // snapshot, but 100 pixels further left.
                Visibility visibilityELER = Canvas_ELER.Visibility;
                Canvas_ELER.Visibility = Visibility.Visible;
                Image imgELER = new Image();
                imgELER.Source = UITool.WriteToPng(Canvas_ELER);
                imgELER.Width = Canvas_ELER.Width * 1.12;
                imgELER.Height = Canvas_ELER.Height * 1.12;
                Canvas_PreRunReport.Children.Add(imgELER);
                Canvas.SetTop(imgELER, 80);
                Canvas.SetLeft(imgELER, 1000);
                Canvas_ELER.Visibility = visibilityELER;

                if (Canvas.GetTop(imgELER) + imgELER.Height > Canvas_PreRunReport.ActualHeight)
                {
                    Canvas_PreRunReport.Height = Canvas.GetTop(imgELER) + imgELER.Height;
                }
                // Everything from sections 1–3 is already on the canvas when this early return
                // runs. Only section 4 is omitted when the premix canvas has zero laid-out width.
                if (Canvas_PremixMeasure.ActualWidth==0)
                {
                    //not set premix
                    return;
                }
                
                Label lbl_Step3_4 = new Label();
                lbl_Step3_4.Content = "4. Premix Prepare Information";
                lbl_Step3_4.FontSize = 30;
                Canvas_PreRunReport.Children.Add(lbl_Step3_4);
                Canvas.SetTop(lbl_Step3_4, 850);
                Canvas.SetLeft(lbl_Step3_4, 1000);

                // Section 4 sits at y=850 for its heading and y=900 for its image, and the canvas
                // grows to fit it like the earlier sections do.
                Image imgPremix = new Image();
                imgPremix.Source = UITool.WriteToPng(Canvas_PremixMeasure);
                imgPremix.Width = Canvas_PremixMeasure.Width * 0.7;
                imgPremix.Height = Canvas_PremixMeasure.Height * 0.7;
                Canvas_PreRunReport.Children.Add(imgPremix);
                Canvas.SetTop(imgPremix, 900);
                Canvas.SetLeft(imgPremix, 1000);
                if (Canvas.GetTop(imgPremix) + imgPremix.Height > Canvas_PreRunReport.ActualHeight)
                {
                    Canvas_PreRunReport.Height = Canvas.GetTop(imgPremix) + imgPremix.Height;
                }
            }
        }
        /// <summary>
        /// Prints Canvas_PreRunReport as a visual after the user confirms the print dialog.
        /// Cancelling (ShowDialog returning false or null) returns without printing. Any exception
        /// from the dialog or the printing is shown in an error message box and is not rethrown.
        /// </summary>
        private void ButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The scroll viewer is reset to its home position before the canvas is handed to
                // the printer.
                BZonePreRunViewer.ScrollToHome();
                System.Windows.Controls.PrintDialog dialogPrint = new System.Windows.Controls.PrintDialog();
                if (dialogPrint.ShowDialog() != true) return;
                dialogPrint.PrintVisual(Canvas_PreRunReport, "Print Report");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message,"Print Report",MessageBoxButton.OK,MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Formats SubNumber followed by a superscript negative exponent. For example, (10, 3)
        /// gives "10⁻³". An nNumber outside 1–9, including 0 and negative values, returns "1" and
        /// ignores SubNumber.
        /// </summary>
        private string UpperNumber(int SubNumber, int nNumber)
        {
            switch (nNumber) {
                case 1:
                    return SubNumber + "⁻¹";
                case 2:
                    return SubNumber + "⁻²";
                case 3:
                    return SubNumber + "⁻³";
                case 4:
                    return SubNumber + "⁻⁴";
                case 5:
                    return SubNumber + "⁻⁵";
                case 6:
                    return SubNumber + "⁻⁶";
                case 7:
                    return SubNumber + "⁻⁷";
                case 8:
                    return SubNumber + "⁻⁸";
                case 9:
                    return SubNumber + "⁻⁹";
                default:
                    return "1";
            }
        }
        /// <summary>
        /// Ticks all three first-run items. The explicit call then re-evaluates the start button
        /// once all of them are set; passing null is fine because that method never reads its
        /// arguments.
        /// </summary>
        private void chkAll_Checked(object sender, RoutedEventArgs e)
        {
            chkScan.IsChecked = true;
            chkPlaceInSample.IsChecked = true;
            chkPlaceInTip.IsChecked = true;
            CheckRunOneAllChecked(null, null);
        }

        private void chkAll_Unchecked(object sender, RoutedEventArgs e)
        {
            chkScan.IsChecked = false;
            chkPlaceInSample.IsChecked = false;
            chkPlaceInTip.IsChecked = false;
            CheckRunOneAllChecked(null, null);
        }

        /// <summary>
        /// btn_StartAZone is enabled only when none of the five boxes is false. IsChecked is bool?,
        /// so an indeterminate (null) box does not equal false and does not block the button.
        /// </summary>
        private void CheckRunOneAllChecked(object sender, RoutedEventArgs e)
        {
            bool isCanExcute = true;
            if (chkPlaceInTip.IsChecked == false) isCanExcute = false;
            if (chkPlaceInSample.IsChecked == false) isCanExcute = false;
            if (chkScan.IsChecked == false) isCanExcute = false;
            // chkAll and chkAndConfirm are part of the condition, so ticking the three individual
            // items alone still leaves the button disabled.
            if (chkAll.IsChecked == false) isCanExcute = false;
            if (chkAndConfirm.IsChecked ==false ) isCanExcute = false;
            btn_StartAZone.IsEnabled = isCanExcute;
        }

        /// <summary>
        /// Second-run counterpart of chkAll_Checked: ticks the four second-run items, then
        /// re-evaluates btn_StartAZoneSecond.
        /// </summary>
        private void chkSecondAll_Checked(object sender, RoutedEventArgs e)
        {
            chkDiscardFisrtTip.IsChecked = true;
            chkPlaceInSecondTip.IsChecked = true;
            chkPlaceInSecondSample.IsChecked = true;
            chkSecondScan.IsChecked = true;
            CheckSecondRunAllChecked(null,null);
        }

        private void chkSecondAll_Unchecked(object sender, RoutedEventArgs e)
        {
            chkDiscardFisrtTip.IsChecked = false;
            chkPlaceInSecondTip.IsChecked = false;
            chkPlaceInSecondSample.IsChecked = false;
            chkSecondScan.IsChecked = false;
            CheckSecondRunAllChecked(null, null);
        }
        /// <summary>
        /// Same rule as CheckRunOneAllChecked, over six boxes: any box that is false disables
        /// btn_StartAZoneSecond, and null passes.
        /// </summary>
        private void CheckSecondRunAllChecked(object sender, RoutedEventArgs e)
        {
            bool isCanExcute = true;
            if (chkDiscardFisrtTip.IsChecked == false) isCanExcute = false;
            if (chkPlaceInSecondTip.IsChecked == false) isCanExcute = false;
            if (chkPlaceInSecondSample.IsChecked == false) isCanExcute = false;
            if (chkSecondScan.IsChecked == false) isCanExcute = false;
            if (chkSecondAll.IsChecked == false) isCanExcute = false;
            if (chkSecondAndConfirm.IsChecked == false) isCanExcute = false;

            btn_StartAZoneSecond.IsEnabled = isCanExcute;
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the checklist panel keeps its layout space while it is
        /// closed.
        /// </summary>
        private void btn_CloseFirstRunCheck_Click(object sender, RoutedEventArgs e)
        {
            Canvas_FirstRunCheck.Visibility = Visibility.Hidden;
        }
        private void btn_CloseSecondRunCheck_Click(object sender, RoutedEventArgs e)
        {
            Canvas_SecondRunCheck.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Starts a run on the A-zone PLC. With no Modbus connection it only generates and saves
        /// the pre-run CSV and stays on this page. When connected, a nonzero exception code at D475
        /// or alarm bit M3 aborts before anything is written. Otherwise it downloads the commands
        /// and parameters, then either continues a second batch or starts a fresh run.
        /// </summary>
        private void btn_Start_Click(object sender, RoutedEventArgs e)
        {
            if (!m_AModbusChannel.IsConnected)
            {
                //test mode
                AzoneReport.GeneratePreRunReport();
                // Creates ReportBackup under the current working directory before the CSV is
                // written into it.
                if (!Directory.Exists(Directory.GetCurrentDirectory() + "\\ReportBackup"))
                {
                    Directory.CreateDirectory(Directory.GetCurrentDirectory() + "\\ReportBackup");
                }
                AzoneReport.SavePreRunCSVFile(Directory.GetCurrentDirectory() + "\\ReportBackup\\AZonePreRunReport.csv");
                return;
            }

            // A nonzero D475 is shown as the name of the matching ProcessMonitor.WarningCode
            // member. A value with no matching member shows as its number, because enum ToString
            // falls back to the numeric value. The register is read a second time to get the code.
            if (m_AModbusChannel.ReadDValue(475, 1)[0] != 0)
            {
                int nMainExceptionCode = m_AModbusChannel.ReadDValue(475, 1)[0];
                ProcessMonitor.WarningCode eMainExceptionCode = (ProcessMonitor.WarningCode)nMainExceptionCode;
                System.Windows.MessageBox.Show(eMainExceptionCode.ToString());
                return;
            }

            // An active M3 bit blocks the start with a generic alarm message. Nothing is written
            // to the PLC in this case.
            if (m_AModbusChannel.ReadMValue(3, 1)[0])
            {
                System.Windows.MessageBox.Show("Check alarm");
                return;
            }

            int Address = 0;
            // Commands are written in chunks to consecutive R registers starting at R0, and
            // Address advances by each chunk's actual length. For example, if 19 commands split
            // into chunks of 8, 8 and 3, they land at R0, R8 and R16.
            List<int[]> lstCmdArray = FunctionProcessor.DevideCommandToBiggerArray(ProcessMonitor.TotalCommand, 8);//divide the array into array tot 8 each, beacause of the limit for read and write;
            for (int i = 0; i < lstCmdArray.Count; i++)
            {
                int[] arry = lstCmdArray[i];
                m_AModbusChannel.WriteRValueList(Address, arry);
                Address += arry.Length;
            }
            // The converted program name goes into D registers starting at D4, and the total
            // command count is then written to D7.
            int[] arrayName = FunctionProcessor.ConvertStringToCMD(ProcessMonitor.ProgramName);
            m_AModbusChannel.WriteDValueList(4, arrayName);
            m_AModbusChannel.WriteDValue(7, ProcessMonitor.TotalCommand.Count);
            // The single-register writes that follow (D2810, D2811, D2815, D2818, D2826) run after
            // this block write, so they override any values ParamArray placed at those addresses.
            m_AModbusChannel.WriteDValueList(2800, ProcessMonitor.ParamArray);

            // set optics
            if (ProcessMonitor.isOptics)
            {
                // With optics on, D2810 is set to 1 and D2818 gets the first OPTICStime entry.
                // With optics off, both are written as 0.
                m_AModbusChannel.WriteDValue(2810, 1);
                m_AModbusChannel.WriteDValue(2818, ProcessMonitor.RecipeParam.OPTICStime[0]);
            }
            else
            {
                m_AModbusChannel.WriteDValue(2810, 0);
                m_AModbusChannel.WriteDValue(2818, 0);
            }
            m_AModbusChannel.WriteDValue(2826, ProcessMonitor.RecipeParam.ProductMode);
            //set param source to DCS
            m_AModbusChannel.WriteDValue(2815, (int)ProcessMonitor.ParamControlMode);
            // D2811 mirrors isInternalControl as 1 or 0.
            if (ProcessMonitor.isInternalControl)
            {
                m_AModbusChannel.WriteDValue(2811, 1);
            }
            else
            {
                m_AModbusChannel.WriteDValue(2811, 0);
            }

            m_AModbusChannel.WriteMValue(412, ProcessMonitor.isCoolerOn); //is cooler on

            // Chooses between continuing a second batch and a fresh run. Both tests need more than
            // 24 samples and isAllFinished false. The batch then continues if the previous run
            // finished, or if RunSequence is already 1. For example, 48 samples with the first run
            // finished takes the first branch.
            bool isPCRFirstGo = !ProcessMonitor.isAllFinished && ProcessMonitor.isRunFinished && ProcessMonitor.TotalSampleNumber > 24;
            bool isERFirstGo = !ProcessMonitor.isAllFinished && ProcessMonitor.TotalSampleNumber > 24 && ProcessMonitor.RunSequence == 1;
            if (isPCRFirstGo || isERFirstGo)
            {
                // The continuation path refreshes barcodes and overwrites the existing CSV without
                // regenerating the report. It does not create ReportBackup, so that folder must
                // already exist from the first run.
                AzoneReport.UpdateBarcode();
                AzoneReport.SavePreRunCSVFile(Directory.GetCurrentDirectory() + "\\ReportBackup\\AZonePreRunReport.csv");

                // RunSequence 1 and ClearConcentration(1) mark the second batch. The fresh-run
                // branch uses 0 for both.
                ProcessMonitor.RunSequence = 1;
                AzoneReport.ClearConcentration(1);
                CycleStart();
                ScreenManager.ToAZoneMonitor();
            }
            else
            {
                // A fresh run resets the sequence, regenerates the full pre-run report, and saves
                // it before the cycle starts.
                ProcessMonitor.RunSequence = 0;
                AzoneReport.ClearConcentration(0);
                AzoneReport.GeneratePreRunReport();
                if (!Directory.Exists(Directory.GetCurrentDirectory() + "\\ReportBackup"))
                {
                    Directory.CreateDirectory(Directory.GetCurrentDirectory() + "\\ReportBackup");
                }
                AzoneReport.SavePreRunCSVFile(Directory.GetCurrentDirectory() + "\\ReportBackup\\AZonePreRunReport.csv");

                CycleStart();
                ScreenManager.ToAZoneMonitor();
            }
        }
        /// <summary>
        /// Thin wrapper so this page starts the cycle through ProcessMonitor.
        /// </summary>
        private void CycleStart()
        {
            ProcessMonitor.CycleStart();
        }

        /// <summary>
        /// Whichever area is currently highlighted decides what gets cleared. If the tip area's
        /// Background is the BRUSH_SELECTAREA instance, tips are cleared. Anything else clears the
        /// preparation tray and keeps premix kits.
        /// </summary>
        private void btnClearTray_Click(object sender, RoutedEventArgs e)
        {
            if (CanvasTipArea.Background == BRUSH_SELECTAREA)
            {
                //clear tip tray setting
                ClearTipTray();
            }
            else
            {
                ClearPrepareTray(false);
            }
        }
        /// <summary>
        /// Replaces kit slots 0–3 with new Kit objects, clears their canvas selections, marks
        /// previews P0–P3 as unset, unticks cbxTip, and re-validates the deck.
        /// </summary>
        private void ClearTipTray()
        {
            for (int nindex = 0; nindex < 4; nindex++)
            {
                KitManager.Kits[nindex] = new Kit();
                ClearTraySelectFromCanvas(GetCanvasFromIndex(nindex));
            }
            PreviewP0.Background = BRUSH_PREVIEW_TRAY_UNSET;
            PreviewP1.Background = BRUSH_PREVIEW_TRAY_UNSET;
            PreviewP2.Background = BRUSH_PREVIEW_TRAY_UNSET;
            PreviewP3.Background = BRUSH_PREVIEW_TRAY_UNSET;
            cbxTip.IsChecked = false;

            CheckDeckSettingOK();
        }
        /// <summary>
        /// Resets kit slots 4–8. Slots holding a PreMix kit are skipped unless isIncludingPremixKit
        /// is true. PreviewP6 is reset only when premix kits are included, while P4, P5, P7 and P8
        /// are always reset.
        /// </summary>
        private void ClearPrepareTray(bool isIncludingPremixKit)
        {
            for (int nindex = 4; nindex < 9; nindex++)
            {
                if (!isIncludingPremixKit && KitManager.Kits[nindex].KitUsage == KitUsage.PreMix)
                {
                    continue;
                }
                KitManager.Kits[nindex] = new Kit();
                ClearTraySelectFromCanvas(GetCanvasFromIndex(nindex));
            }
            PreviewP4.Background = BRUSH_PREVIEW_TRAY_UNSET;
            PreviewP5.Background = BRUSH_PREVIEW_TRAY_UNSET;
            if (isIncludingPremixKit)
            {
                PreviewP6.Background = BRUSH_PREVIEW_TRAY_UNSET;
            }
            PreviewP7.Background = BRUSH_PREVIEW_TRAY_UNSET;
            PreviewP8.Background = BRUSH_PREVIEW_TRAY_UNSET;

            // For these four page types, the sample targets are re-enabled. The reaction-output
            // target is enabled when reaction A is enabled, disabled and dimmed when A is disabled
            // (except for serial dilution), and enabled for serial dilution once m_nSampleNumber
            // is nonzero. So serial dilution with A disabled and zero samples leaves the output
            // target unchanged. The transfer output is hidden but left enabled.
            switch (m_PageType)
            {
                case ScreenManager.BPageType.Constant_Dilute:
                case ScreenManager.BPageType.Serial_Dilute:
                case ScreenManager.BPageType.Normal:
                case ScreenManager.BPageType.ELER:
                    Pre_Sample_24.IsEnabled = true;
                    Pre_Sample_48.IsEnabled = true;
                    Pre_Sample_24.Opacity = 1;
                    Pre_Sample_48.Opacity = 1;
                    if (BZoneFunctionProcessor.ReactionSettingList[0].isEnable)
                    {
                        CanvasReactionOutput.IsEnabled = true;
                        CanvasReactionOutput.Opacity = 1;
                    }
                    if (!BZoneFunctionProcessor.ReactionSettingList[0].isEnable && !(m_PageType == ScreenManager.BPageType.Serial_Dilute))
                    {
                        CanvasReactionOutput.IsEnabled = false;
                        CanvasReactionOutput.Opacity = 0.2;
                    }
                    if (m_PageType == ScreenManager.BPageType.Serial_Dilute && m_nSampleNumber != 0)
                    {
                        CanvasReactionOutput.IsEnabled = true;
                        CanvasReactionOutput.Opacity = 1;
                    }
                    CanvasReactionOutput.Visibility = Visibility.Visible;
                    CanvasTranferOutput.Visibility = Visibility.Hidden;
                    CanvasTranferOutput.IsEnabled = true;
                    CanvasTranferOutput.Opacity = 1;
                    break;
            }

            // Restores Canvas_P4 to its base height and unticks cbxVolume so the volume check must
            // be redone.
            Canvas_P4.Height = 175;
            cbxVolume.IsChecked =false;

            CheckDeckSettingOK();
        }

        /// <summary>
        /// Maps each reaction to ReactionSettingList index 0–3 and sets its isEnable flag together
        /// with the table's enabled state and opacity. Only reaction A also hides
        /// imgWarning_AssayTap.
        /// </summary>
        private void EnableTable(Reactions reactions)
        {
            switch (reactions)
            {
                case Reactions.Reaction_A:
                    imgWarning_AssayTap.Visibility = Visibility.Hidden;
                    ReactionATable.IsEnabled = true;
                    BZoneFunctionProcessor.ReactionSettingList[0].isEnable = true;
                    ReactionATable.Opacity = 1;
                    break;
                case Reactions.Reaction_B:
                    ReactionBTable.IsEnabled = true;
                    BZoneFunctionProcessor.ReactionSettingList[1].isEnable = true;
                    ReactionBTable.Opacity = 1;
                    break;
                case Reactions.Reaction_C:
                    ReactionCTable.IsEnabled = true;
                    BZoneFunctionProcessor.ReactionSettingList[2].isEnable = true;
                    ReactionCTable.Opacity = 1;
                    break;
                case Reactions.Reaction_D:
                    ReactionDTable.IsEnabled = true;
                    BZoneFunctionProcessor.ReactionSettingList[3].isEnable = true;
                    ReactionDTable.Opacity = 1;
                    break;
            }
        }
        /// <summary>
        /// Reverse of EnableTable: clears the flag, dims the table to 0.2 and hides its border.
        /// Only reaction A shows the warning image.
        /// </summary>
        private void DisableTable(Reactions reactions)
        {
            switch (reactions)
            {
                case Reactions.Reaction_A:
                    ReactionATable.IsEnabled = false;
                    imgWarning_AssayTap.Visibility = Visibility.Visible;
                    BZoneFunctionProcessor.ReactionSettingList[0].isEnable = false;
                    ReactionATable.Opacity = 0.2;
                    BorderReactionA.Visibility = Visibility.Hidden;
                    break;
                case Reactions.Reaction_B:
                    ReactionBTable.IsEnabled = false;
                    BZoneFunctionProcessor.ReactionSettingList[1].isEnable = false;
                    ReactionBTable.Opacity = 0.2;
                    BorderReactionB.Visibility = Visibility.Hidden;
                    break;
                case Reactions.Reaction_C:
                    ReactionCTable.IsEnabled = false;
                    BZoneFunctionProcessor.ReactionSettingList[2].isEnable = false;
                    ReactionCTable.Opacity = 0.2;
                    BorderReactionC.Visibility = Visibility.Hidden;
                    break;
                case Reactions.Reaction_D:
                    ReactionDTable.IsEnabled = false;
                    BZoneFunctionProcessor.ReactionSettingList[3].isEnable = false;
                    ReactionDTable.Opacity = 0.2;
                    BorderReactionD.Visibility = Visibility.Hidden;
                    break;
            }
        }
        /// <summary>
        /// Resets sample and assay settings, then both trays (premix included). Deck validation
        /// runs again after both clears, followed by CheckExcuteSetting to refresh the execution
        /// summary and the start buttons.
        /// </summary>
        private void btnClearAllBZoneSettings_Click(object sender, RoutedEventArgs e)
        {
            ResetSampleSettings();
            ResetAssaySettings();
            ClearTipTray();
            ClearPrepareTray(true);

            CheckDeckSettingOK();
            CheckExcuteSetting();

        }
        private void ResetSampleSettings()
        {
            // SelectedIndex -1 leaves each combo box with no selection.
            cbx_SampleNumber.SelectedIndex = -1;
            cbx_RepeatTimes.SelectedIndex = -1;
            cbx_NTCNumber.SelectedIndex = -1;

            cbx_SerialSampleCount.SelectedIndex = -1;
            cbx_SerialRepeatTimes.SelectedIndex = -1;
        }
        /// <summary>
        /// Unticks every CheckBox found inside the four reaction tables, but disables only C and D.
        /// A and B keep their current enabled state.
        /// </summary>
        private void ResetAssaySettings()
        {
            foreach (CheckBox cTemp in GetChildObjects<CheckBox>(ReactionATable))
            {
                cTemp.IsChecked = false;
            }
            foreach (CheckBox cTemp in GetChildObjects<CheckBox>(ReactionBTable))
            {
                cTemp.IsChecked = false;
            }
            foreach (CheckBox cTemp in GetChildObjects<CheckBox>(ReactionCTable))
            {
                cTemp.IsChecked = false;
            }
            foreach (CheckBox cTemp in GetChildObjects<CheckBox>(ReactionDTable))
            {
                cTemp.IsChecked = false;
            }
            DisableTable(Reactions.Reaction_C);
            DisableTable(Reactions.Reaction_D);
        }
        /// <summary>
        /// Refreshes the premix measure table, the tip count and the execution tray view. For ELER
        /// and Constant_Dilute pages it then picks the start button: neither when everything is
        /// finished, the second-run button after a finished ER run with more than 24 samples, and
        /// the first-run button otherwise. Other page types leave button visibility unchanged.
        /// </summary>
        private void CheckExcuteSetting()
        {
            GetPreMixKitSettingsToMeasureTable();
            GetTipCountFromTray();
            GetTraySettingFromTray(Canvas_ExcuteTray);
            switch (m_PageType)
            {
                case ScreenManager.BPageType.ELER:
                case ScreenManager.BPageType.Constant_Dilute:
                    if (ProcessMonitor.isAllFinished)
                    {
                        btn_StartAZone.Visibility = Visibility.Hidden;
                        btn_StartAZoneSecond.Visibility = Visibility.Hidden;
                    }
                    else if (ProcessMonitor.isRunFinished && ProcessMonitor.TotalSampleNumber > 24 && ProcessMonitor.RunMode == ProcessMonitor.MODE.ER)
                    {
                        btn_StartAZoneSecond.Visibility = Visibility.Visible;
                        btn_StartAZone.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        btn_StartAZoneSecond.Visibility = Visibility.Hidden;
                        btn_StartAZone.Visibility = Visibility.Visible;
                    }
                    break;
            }
        }

        private void btnBackToAZone_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToAZone(ScreenManager.APageCurrentType);
        }

        private void btn_SaveSetting_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.SaveSettings();
        }

        /// <summary>
        /// The hand cursor is shown only when no drag is in progress, so an active drag keeps its
        /// own cursor.
        /// </summary>
        private void Canvas_Preview_MouseEnter(object sender, MouseEventArgs e)
        {
            if (m_dragType== DragType.None) this.Cursor = Cursors.Hand;
        }

        private void Canvas_Preview_MouseLeave(object sender, MouseEventArgs e)
        {
            if (m_dragType == DragType.None) this.Cursor = Cursors.Arrow;
        }

        private void Page_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Ends any drag: opacity, cursor and m_dragType are always reset. When the preparation
        /// area is selected (checked by reference through the object casts), targets not yet
        /// configured are re-enabled. Sample 48 is re-enabled only with more than 24 samples, and
        /// the transfer output only when a Transfer kit exists.
        /// </summary>
        private void DeckLayoutGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if ((object)CanvasRepareArea.Background == (object)BRUSH_SELECTAREA)
            {
                switch (m_PageType)
                {
                    case ScreenManager.BPageType.Constant_Dilute:
                    case ScreenManager.BPageType.Serial_Dilute:
                    case ScreenManager.BPageType.Normal:
                    case ScreenManager.BPageType.ELER:
                        if (!isSample24OK())
                        {
                            Pre_Sample_24.IsEnabled = true;
                            Pre_Sample_24.Opacity = 1;
                        }
                        if (!isSample48OK())
                        {
                            if (m_nSampleNumber > 24)
                            {
                                Pre_Sample_48.IsEnabled = true;
                                Pre_Sample_48.Opacity = 1;
                            }
                        }
                        if (!isOutPutOK())
                        {
                            CanvasReactionOutput.Opacity = 1;
                            CanvasReactionOutput.IsEnabled = true;
                        }
                        if (KitManager.GetTargetKit(KitUsage.Transfer) != null)
                        {
                            if (!isTransferSettingOK())
                            {
                                CanvasTranferOutput.Opacity = 1;
                                CanvasTranferOutput.IsEnabled = true;
                            }
                        }
                        break;
                }
            }

            Canvas_Preview.Opacity = 1;
            this.Cursor = Cursors.Arrow;
            m_dragType = DragType.None;
        }

        private void dgv_SerialSample_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Only display column 2 holds the barcode. Only rows with SubNumber 0 store it, at
            // SampleNumber, which counts from 0 (InitDiluteTable).
            if (e.Column.DisplayIndex != 2) return;
            TextBox t = e.EditingElement as TextBox;
            // The edited row is taken from the grid's first selected item rather than from the
            // event arguments.
            int nSubNumber = ((SerialDiluteSubData)(dgv_SerialSample.SelectedItems[0])).SubNumber;
            int nSampleNumber = ((SerialDiluteSubData)(dgv_SerialSample.SelectedItems[0])).SampleNumber;
            if (nSubNumber == 0)
            {
                BzoneReport.SampleDiluteData[nSampleNumber].SampleBarcodeName = t.Text;
            }
        }
    }
}
