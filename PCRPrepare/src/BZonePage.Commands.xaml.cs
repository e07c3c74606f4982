/*
 * Builds, checks and starts the B-zone command sequences from this page's buttons, and keeps the
 * execute button and the serial-dilution table in step with the page's controls. Both run paths
 * first check the PLC through m_BModbusChannel (the code in D register 475 and M bit 3) and the
 * kit setup in KitManager. They then build a list of FunctionBase steps, convert it to int arrays,
 * send it with BZoneProcessMonitor.SendCmdCodeToPLC, store it in BZoneProcessMonitor.TotalCommand
 * and call CycleStart. The premix test builds a short fluid-detect list, while the full run gets
 * its list from GenerateCMD, whose step order depends on m_PageType and the premix kit. Each run
 * also writes its steps as text to a file in the working directory, and the serial-dilute handlers
 * write dilution settings into BzoneReport and rebind the grid to the sub rows rebuilt from them.
 */
using Microsoft.Win32;
using PLCCommunicateTool;
using BZone = PCRPrepare;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PCRPrepare
{
    /// <summary>
    /// Interaction logic for BZonePage.xaml
    /// </summary>
    public partial class BZonePage : System.Windows.Controls.Page
    {
        #region GenerateCmd and Send & Run It
        /// <summary>
        /// Runs a volume-measuring pass over the premix rows chosen in dgv_PreMixSetting. It will
        /// not start while the PLC holds a nonzero code in D register 475, while M bit 3 is set, or
        /// before a tip kit is set. Each of these shows a message and returns before any grid row
        /// is touched.
        /// </summary>
        private void btnTestPremix_Click(object sender, RoutedEventArgs e)
        {
            if (m_BModbusChannel.ReadDValue(475, 1)[0] != 0)
            {
                int nErrorCode = m_BModbusChannel.ReadDValue(475, 1)[0];
                // Casting the code to WarningCode shows its enum member name; a value with no
                // matching member prints as the bare number.
                System.Windows.MessageBox.Show(((BZoneProcessMonitor.WarningCode)nErrorCode).ToString());
                return;
            }
            else if (m_BModbusChannel.ReadMValue(3, 1)[0])
            {
                System.Windows.MessageBox.Show("Check alarm");
                return;
            }
            else if (!KitManager.isTipKitSet())
            {
                System.Windows.MessageBox.Show("Please set tip first");
                return;
            }
            // Counts the rows that are both selected and at or above MinimumMeasureVol, one tip
            // per row, and clears RealVol on exactly those rows so the measurement can fill it in.
            // Example: with a minimum of 10 and selected rows estimated at 5, 12 and 30, the count
            // is two and only the last two rows are cleared.
            List<PreMixKitSetting> nData = dgv_PreMixSetting.ItemsSource as List<PreMixKitSetting>;
            bool bMeasureSelect = false;
            int nTipCount = 0;
            for (int i = 0; i < nData.Count; i++)
            {
                if (!nData[i].MeasureSelect)
                {
                    continue;
                }
                if (nData[i].EstimateVol < BZoneFunctionProcessor.MinimumMeasureVol)
                {
                    continue;
                }
                nTipCount++;
                bMeasureSelect = true;
                nData[i].RealVol = 0;

            }
            // Selected rows under the minimum are not counted, so a selection made only of such
            // rows also ends here.
            if (!bMeasureSelect)
            {
                System.Windows.MessageBox.Show("Please select PreMix");
                return;
            }
            // TotalTip is compared with the counted rows; an equal count is enough to proceed.
            if (KitManager.TotalTip < nTipCount)
            {
                System.Windows.MessageBox.Show("Tip count is not enough for measure");
                return;
            }
            // The warning loop below reads MinimumMeasureVol after this UpdateParam call, while
            // the counting loop above read it before.
            BZoneFunctionProcessor.UpdateParam();
            // Lists every row with a positive estimate under the minimum, selected or not. These
            // rows are left out of the measurement, and the message is only informational because
            // the run still goes on.
            string sWarnings = "";
            for (int i = 0; i < nData.Count; i++)
            {
                if (nData[i].EstimateVol > 0)
                {
                    if (nData[i].EstimateVol < BZoneFunctionProcessor.MinimumMeasureVol)
                    {
                        sWarnings += nData[i].Component + " is less than " + BZoneFunctionProcessor.MinimumMeasureVol.ToString() + "ul\n";
                    }
                }
            }
            if (sWarnings != "")
            {
                System.Windows.MessageBox.Show(sWarnings);
            }
            // The measuring sequence moves the divider Left and returns to zero, runs the fluid
            // detection built from the rows, and returns to zero again.
            List<BZone.FunctionBase> CMD = new List<BZone.FunctionBase>();
            CMD.Add(new BZone.FunctionSeperateMove(DividerDirection.Left));
            CMD.AddRange(BZoneFunctionProcessor.GotoZero());
            CMD.AddRange(BZoneFunctionProcessor.GetFluidDetectProcess(nData));
            CMD.AddRange(BZoneFunctionProcessor.GotoZero());
            List<int[]> SendToPLCCmd = BZone.FunctionProcessor.ConvertListFunciotnBaseToIntArray(CMD);
            BZoneProcessMonitor.SendCmdCodeToPLC(SendToPLCCmd);
            // MeasureCmd.txt is opened relative to the current directory and replaced on each run;
            // it lists the same steps that were converted and sent.
            StreamWriter sw = new StreamWriter("MeasureCmd.txt");
            for (int i = 0; i < CMD.Count; i++)
            {
                sw.WriteLine(CMD[i].PrintData());
            }
            sw.Close();
            // Both fields are set before CycleStart, in the same order the full run uses.
            // isPremixDetecting true marks this cycle as a measurement, and btnExcuteBZone_Click
            // sets it back to false.
            BZoneProcessMonitor.TotalCommand = SendToPLCCmd;
            BZoneProcessMonitor.isPremixDetecting = true;
            BZoneProcessMonitor.CycleStart();
            GetTipCountFromTray();
        }
        /// <summary>
        /// Starts a full preparation run. It first captures the pre-run report and saves it as CSV,
        /// then repeats the PLC and kit checks and checks premix volumes and tip count. After that
        /// it generates and sends the step list, writes per-sample flags and cleared tables to the
        /// PLC, starts the cycle and switches to the monitor screen. The report and CSV are written
        /// before any check, so they are produced even when a later check stops the run.
        /// </summary>
        private void btnExcuteBZone_Click(object sender, RoutedEventArgs e)
        {
            switch (m_PageType)
            {
                case ScreenManager.BPageType.Normal:
                case ScreenManager.BPageType.ELER:
                case ScreenManager.BPageType.Constant_Dilute:
                    // Reaction tables A to D are rendered to images at 60 percent of their width
                    // and height. Serial_Dilute pages build the report from the serial sample rows
                    // and take no table images.
                    BzoneReport.GeneratePreRunReport(dgv_Sample.ItemsSource as List<Member>);
                    Image ImgSetupA = new Image();
                    ImgSetupA.Source = UITool.WriteToPng(this.ReactionATable);
                    ImgSetupA.Width = ReactionATable.Width * 0.6;
                    ImgSetupA.Height = ReactionATable.Height * 0.6;
                    BzoneReport.PremixASetting = ImgSetupA;

                    Image ImgSetupB = new Image();
                    ImgSetupB.Source = UITool.WriteToPng(this.ReactionBTable);
                    ImgSetupB.Width = ReactionBTable.Width * 0.6;
                    ImgSetupB.Height = ReactionBTable.Height * 0.6;
                    BzoneReport.PremixBSetting = ImgSetupB;

                    Image ImgSetupC = new Image();
                    ImgSetupC.Source = UITool.WriteToPng(this.ReactionCTable);
                    ImgSetupC.Width = ReactionCTable.Width * 0.6;
                    ImgSetupC.Height = ReactionCTable.Height * 0.6;
                    BzoneReport.PremixCSetting = ImgSetupC;

                    Image ImgSetupD = new Image();
                    ImgSetupD.Source = UITool.WriteToPng(this.ReactionDTable);
                    ImgSetupD.Width = ReactionDTable.Width * 0.6;
                    ImgSetupD.Height = ReactionDTable.Height * 0.6;
                    BzoneReport.PremixDSetting = ImgSetupD;
                    break;
                case ScreenManager.BPageType.Serial_Dilute:
                    BzoneReport.GeneratePreRunReport(dgv_SerialSample.ItemsSource as List<SerialDiluteSubData>);
                    break;
            }

            // The measure grid is captured at full size for every page type.
            Image MeasureSetting = new Image();
            MeasureSetting.Source = UITool.WriteToPng(this.dgv_PreMixSetting);
            MeasureSetting.Width = dgv_PreMixSetting.Width;
            MeasureSetting.Height = dgv_PreMixSetting.Height;
            BzoneReport.MeasureSetting = MeasureSetting;

            // The file name is fixed, so each run replaces the previous BZonePreRunReport.csv in
            // ReportBackup under the working directory.
            if (!Directory.Exists(System.IO.Directory.GetCurrentDirectory() + "\\ReportBackup"))
            {
                Directory.CreateDirectory(System.IO.Directory.GetCurrentDirectory() + "\\ReportBackup");
            }
            BzoneReport.SavePreRunCSVFile(System.IO.Directory.GetCurrentDirectory() + @"\ReportBackup\" + "BZonePreRunReport" + ".csv");

            // M bit 6 is cleared before any check runs, so it is cleared even when the run is then
            // refused.
            m_BModbusChannel.WriteMValue(6, false);
            // This is the same guard chain as the premix test, extended with the premix kit (not
            // required on Serial_Dilute pages) and an output reaction tray.
            if (m_BModbusChannel.ReadDValue(475, 1)[0] != 0)
            {
                int nErrorCode = m_BModbusChannel.ReadDValue(475, 1)[0];
                System.Windows.MessageBox.Show(((BZoneProcessMonitor.WarningCode)nErrorCode).ToString());
                return;
            }
            else if (m_BModbusChannel.ReadMValue(3, 1)[0])
            {
                System.Windows.MessageBox.Show("Check alarm");
                return;
            }
            else if (!KitManager.isTipKitSet())
            {
                System.Windows.MessageBox.Show("Please set tip first");
                return;
            }
            else if (m_PageType != ScreenManager.BPageType.Serial_Dilute && !KitManager.isPreMixSet())
            {
                System.Windows.MessageBox.Show("Please set Pre-Mix first");
                return;
            }
            else if (KitManager.GetTargetKits(KitUsage.Output) == null)
            {
                System.Windows.MessageBox.Show("Please set Reaction Tray first");
                return;
            }

            // Only Normal and Serial_Dilute runs need a Sample24 tray; ELER and Constant_Dilute
            // pages skip this check.
            switch (m_PageType)
            {
                case ScreenManager.BPageType.Normal:
                case ScreenManager.BPageType.Serial_Dilute:
                    if (KitManager.GetTargetKit(KitUsage.Sample24) == null)
                    {
                        System.Windows.MessageBox.Show("Please set Sample Tray first");
                        return;
                    }
                    break;
            }
            //Check Premix volume enough
            List<PreMixKitSetting> nData = dgv_PreMixSetting.ItemsSource as List<PreMixKitSetting>;
            // Each row needs a manual input volume at least equal to its estimate, and its tube
            // must have a name. Example: an estimate of 200 with an input of 180 stops the run,
            // while 200 with 200 passes.
            for (int i = 0; i < nData.Count; i++)
            {
                if (nData[i].EstimateVol > nData[i].ManualInputVol)
                {
                    System.Windows.MessageBox.Show(nData[i].Component + " is not enough");
                    return;
                }
                if (nData[i].tube.Name == null)
                {
                    System.Windows.MessageBox.Show("Check " + nData[i].Component + " Tube");
                    return;
                }
            }

            // Zeroes the water, premix and template volumes of the tubes on every output kit so
            // the new run counts from empty. The tube index runs up to the tray's point count.
            for (int k = 0; k < KitManager.Kits.Count; k++)
            {
                if (KitManager.Kits[k].KitUsage != KitUsage.Output) continue;
                for (int i = 0; i < KitManager.Kits[k].UseTray.TrayPoints.Count; i++)
                {
                    KitManager.Kits[k].Tubes[i].WaterVolume = 0;
                    KitManager.Kits[k].Tubes[i].PreMixVolume = 0;
                    KitManager.Kits[k].Tubes[i].TemplateVolume = 0;
                }
            }
            // int.Parse throws if the required-tip text box does not hold a whole number.
            if (KitManager.TotalTip < int.Parse(tbxRequireTipNumber.Text))
            {
                System.Windows.MessageBox.Show("Tip count is not enough");
                return;
            }

            // Passing true puts BZoneFunctionProcessor into execute mode before any step is
            // generated.
            List<BZone.FunctionBase> ExcuteDevideProcess;
            ExcuteDevideProcess = GenerateCMD(true);
            List<int[]> ConvertedCmd = BZone.FunctionProcessor.ConvertListFunciotnBaseToIntArray(ExcuteDevideProcess);
            // The estimated running time is computed from the converted step count and written to
            // D register 2802 before the send result is checked. It is therefore written even when
            // the list is rejected as too long.
            bool isAbleToExcute = BZoneProcessMonitor.SendCmdCodeToPLC(ConvertedCmd);

            int nEstimateRunningTime = BZoneFunctionProcessor.CalculateEstimateRunningTime(ConvertedCmd.Count);
            m_BModbusChannel.WriteDValue(2802, nEstimateRunningTime);
            if (!isAbleToExcute)
            {
                System.Windows.MessageBox.Show("Total Step count" + ConvertedCmd.Count.ToString() + " too much, reduce step count");
                return;
            }
            // The target is parsed on every page type, so its text box must hold a number even
            // when the page does not use it. One bit per sample is then written from M3000 upward.
            // A bit is true only on Constant_Dilute pages for a sample that cannot reach the
            // target with the elution volume. Bits after the last sample up to M3047 are cleared,
            // so 10 samples write M3000 to M3009 and clear M3010 to M3047.
            double nTargetConcentration = double.Parse(tbxTargetConcentration.Text);
            for (int i = 0; i < SampleSourceData.Members.Count; i++)
            {
                double n = 0;
                if (m_PageType == ScreenManager.BPageType.Constant_Dilute && !BZoneFunctionProcessor.isThisSampleCanBeDiluteToAssignConcentrate(i, nTargetConcentration, ProcessMonitor.ElutionVolume, out n))
                {
                    m_BModbusChannel.WriteMValue(3000 + i, true);
                }
                else
                {
                    m_BModbusChannel.WriteMValue(3000 + i, false);
                }
            }
            for (int i = SampleSourceData.Members.Count; i < 48; i++)
            {
                m_BModbusChannel.WriteMValue(3000 + i, false);
            }


            // Clears 192 D registers, 5000 to 5191, in two blocks of 96 before the cycle starts.
            m_BModbusChannel.WriteDValueList(5000, new int[96]);
            m_BModbusChannel.WriteDValueList(5096, new int[96]);
            // Unlike the premix test, this marks the cycle as a normal run and also writes the
            // step count to D register 7 before CycleStart.
            BZoneProcessMonitor.isPremixDetecting = false;
            BZoneProcessMonitor.TotalCommand = ConvertedCmd;
            m_BModbusChannel.WriteDValue(7, BZoneProcessMonitor.TotalCommand.Count);
            BZoneProcessMonitor.CycleStart();
            GetTipCountFromTray();
            // Debug.txt in the working directory gets the generated steps and is replaced on each
            // run. The screen switches to the monitor only after the cycle has started.
            StreamWriter sw = new StreamWriter("Debug.txt");
            for (int i = 0; i < ExcuteDevideProcess.Count; i++)
            {
                sw.WriteLine(ExcuteDevideProcess[i].PrintData());
            }
            sw.Close();
            ScreenManager.ToBZoneMonitor();
        }
        /// <summary>
        /// Builds the ordered step list for a full run, appending each stage in the order the
        /// machine performs it. isExcuteMode is set before UpdateParam and before any generator is
        /// called. With no premix kit the list comes back empty, without even the opening divider
        /// move and return to zero.
        /// </summary>
        private List<BZone.FunctionBase> GenerateCMD(bool isExcuteMode)
        {
            //Move to zero
            //Add Water
            //Add Sample
            //Add Dye
            BZoneFunctionProcessor.isExcuteMode = isExcuteMode;
            BZoneFunctionProcessor.UpdateParam();
            Kit PreMixKit = KitManager.GetTargetKit(KitUsage.PreMix);
            List<BZone.FunctionBase> result = new List<BZone.FunctionBase>();
            if (PreMixKit == null)
            {
                return result;
            }
            // Volumes on the premix-water and water prepare lists are reset before anything is
            // generated, so the generators below track usage from zero.
            foreach (var item in PreMixKit.GetPreMixPrepareList(TubeUsage.PreMixWater))
            {
                item.ResetVolume();
            }
            foreach (var item in PreMixKit.GetPreMixPrepareList(TubeUsage.Water))
            {
                item.ResetVolume();
            }
            result.Add(new BZone.FunctionSeperateMove(DividerDirection.Left));
            result.AddRange(BZoneFunctionProcessor.GotoZero());
            // On Constant_Dilute pages the water steps and then the sample steps for the target
            // concentration come right after returning to zero and before any premix step. The
            // target is parsed again from the text box.
            if (m_PageType == ScreenManager.BPageType.Constant_Dilute)
            {
                double nTargetConcentration = double.Parse(tbxTargetConcentration.Text);
                result.AddRange(BZoneFunctionProcessor.PutWaterForSameConcentration(m_nSampleNumber, nTargetConcentration));
                result.AddRange(BZoneFunctionProcessor.PutSampleForSameConcentration(m_nSampleNumber, nTargetConcentration));
            }
            //Add Pre-MixSetting
            switch (m_PageType)
            {
                case ScreenManager.BPageType.Normal:
                case ScreenManager.BPageType.ELER:
                case ScreenManager.BPageType.Constant_Dilute:
                    // A direct-output premix kit only has its premix water put to output.
                    // Otherwise the premix is prepared in its tubes first and then pipetted to
                    // output in passes.
                    if (KitManager.GetTargetKit(KitUsage.PreMix).isDirectOutput)
                    {
                        result.AddRange(BZoneFunctionProcessor.PutPremixWaterToOutput());
                    }
                    else
                    {
                        if (m_currentPremixMode == PreMixMode.AgentName || m_currentPremixMode == PreMixMode.AutomaticSetup)
                        {
                            // Put agent to PreMix Tube first
                            result.AddRange(BZoneFunctionProcessor.PutPremixIngredientToPremix());
                        }
                        // Counts the pipetting passes from 1; each pass is preceded by a status
                        // change carrying its number.
                        int n2TimePipetteState = 1;
                        result.Add(new BZone.FunctionChangeStatus(8, 0));
                        // Only activated settings get MixPreMix steps, and the optional user check
                        // follows all of the mixing.
                        for (int i = 0; i < PreMixKit.PreMixKitSettings.Count; i++)
                        {
                            if (!PreMixKit.PreMixKitSettings[i].isPreMixActivate)
                            {
                                continue;
                            }
                            result.AddRange(BZoneFunctionProcessor.MixPreMix(PreMixKit.PreMixKitSettings[i]));
                        }
                        if (PreMixKit.isUserCheckMix)
                        {
                            result.Add(new BZone.FunctionUserCheck());
                        }
                        // Example: usages A, A, B, all active, give two passes numbered 1 and 2,
                        // while A, B, A give three.
                        for (int i = 0; i < PreMixKit.PreMixKitSettings.Count; i++)
                        {
                            if (!PreMixKit.PreMixKitSettings[i].isPreMixActivate)
                            {
                                continue;
                            }
                            // Starts a new pipetting pass at the first entry and where the tube
                            // usage differs from the entry just before it in the list, whether or
                            // not that entry is active. Consecutive entries with the same usage
                            // therefore share one PutPreMixOnOutput pass.
                            if (i == 0 || PreMixKit.PreMixKitSettings[i].TubeUsage != PreMixKit.PreMixKitSettings[i - 1].TubeUsage)
                            {
                                result.Add(new BZone.FunctionChangeStatus(2, n2TimePipetteState)); //Sub Status to Pipette mode
                                result.AddRange(BZoneFunctionProcessor.PutPreMixOnOutput(PreMixKit.PreMixKitSettings[i].TubeUsage));
                                n2TimePipetteState++;
                            }
                        }
                    }
                    // The template steps differ by page type only in the two flags and the target
                    // passed; Normal and ELER pass a target of 0, and all use m_nReapeatTime.
                    if (m_PageType == ScreenManager.BPageType.Normal)
                    {
                        result.AddRange(BZoneFunctionProcessor.PutTemplateOnOutput(m_nSampleNumber, false, false, m_nReapeatTime, 0));
                    }
                    else if (m_PageType == ScreenManager.BPageType.ELER)
                    {
                        result.AddRange(BZoneFunctionProcessor.PutTemplateOnOutput(m_nSampleNumber, true, false, m_nReapeatTime, 0));
                    }
                    else if (m_PageType == ScreenManager.BPageType.Constant_Dilute)
                    {
                        double nTargetConcentration = double.Parse(tbxTargetConcentration.Text);
                        result.AddRange(BZoneFunctionProcessor.PutTemplateOnOutput(m_nSampleNumber, true, true, m_nReapeatTime, nTargetConcentration));
                    }

                    //Settings Reaction Status Start - End
                    CheckSampleStartAndEndLine(ref result);
                    // Reference and standard steps are appended after the status lines are linked.
                    // A last sample status step therefore points at the final step before these,
                    // not at the end of the full list.
                    if (m_nPositiveControlNumber != 0)
                    {
                        result.AddRange(BZoneFunctionProcessor.PutRefOnOutput(TubeUsage.Positive));
                    }
                    if (m_nNegativeControlNumber != 0)
                    {
                        result.AddRange(BZoneFunctionProcessor.PutRefOnOutput(TubeUsage.Negative));
                    }
                    if (m_nNTCNumber != 0)
                    {
                        result.AddRange(BZoneFunctionProcessor.PutRefOnOutput(TubeUsage.NTC));
                    }
                    if (m_nStandardNumber != 0)
                    {
                        result.AddRange(BZoneFunctionProcessor.PutStandartOnOutput());
                    }
                    break;
                case ScreenManager.BPageType.Serial_Dilute:
                    // Serial_Dilute runs return to zero again, then add dilution water and diluted
                    // sample steps from BzoneReport.SampleDiluteSubData; no premix or reference
                    // steps are added.
                    result.AddRange(BZoneFunctionProcessor.GotoZero());
                    result.AddRange(BZoneFunctionProcessor.PutDiluteWaterOnOutput(BzoneReport.SampleDiluteSubData));
                    result.AddRange(BZoneFunctionProcessor.PutSampleDiluteOnOutput(BzoneReport.SampleDiluteSubData, false));
                    //Settings Reaction Status Start - End
                    CheckSampleStartAndEndLine(ref result);
                    break;
            }

            //Check Need Move Dye
            if (KitManager.GetTargetKits(KitUsage.Transfer) != null)
            {
                // Transfer steps run last, after returning to zero, and only when a transfer kit
                // is set.
                result.AddRange(BZoneFunctionProcessor.GotoZero());
                result.AddRange(BZoneFunctionProcessor.PutTransferOutput());
            }
            // Every list built with a premix kit ends by returning to zero and moving the divider
            // back to Origin.
            result.AddRange(BZoneFunctionProcessor.GotoZero());
            result.Add(new BZone.FunctionSeperateMove(DividerDirection.Origin));
            return result;
        }
        #endregion

        #region UI Event
        /// <summary>
        /// Links each sample status step to the step where the next status change begins. Walking
        /// backwards, it remembers the index of the latest StatusMonitor step seen. Each step with
        /// MainStatus 3 gets NextSampleLine set to that index, or to the last index when no status
        /// step follows it. Example: status steps at 5 (main 3), 12 (main 2) and 20 (main 3) in a
        /// list of 30 give step 20 the value 29 and step 5 the value 12.
        /// </summary>
        private void CheckSampleStartAndEndLine(ref List<BZone.FunctionBase> ExcuteDevideProcess)
        {
            int nSampleStatusLine = 0;
            // Walking from the end makes each target index known before the earlier steps that
            // point to it are reached. Zero in nSampleStatusLine means none found yet; a status
            // step at index 0 is visited last, so nothing needs to point to it.
            for (int i = ExcuteDevideProcess.Count - 1; i >= 0; i--)
            {
                if (ExcuteDevideProcess[i].BZoneBaseFunctionName == BZone.BZoneBasicFunction.StatusMonitor)
                {
                    if (((BZone.FunctionChangeStatus)ExcuteDevideProcess[i]).MainStatus == 3)
                    {
                        if (nSampleStatusLine != 0)
                        {
                            ((BZone.FunctionChangeStatus)ExcuteDevideProcess[i]).NextSampleLine = nSampleStatusLine;
                        }
                        else
                        {
                            ((BZone.FunctionChangeStatus)ExcuteDevideProcess[i]).NextSampleLine = ExcuteDevideProcess.Count - 1;
                        }
                        nSampleStatusLine = i;
                    }
                    else
                    {
                        nSampleStatusLine = i;
                    }
                }
            }
        }

        /// <summary>
        /// The execute button is enabled only while both the tip and volume boxes are checked.
        /// Checking one box looks at the other, and the warning image is hidden only when both are
        /// set.
        /// </summary>
        private void cbxVolume_Checked(object sender, RoutedEventArgs e)
        {
            if (cbxTip.IsChecked == true)
            {
                btnExcuteBZone.IsEnabled = true;
                imgWarning_ExecuteTap.Visibility = Visibility.Hidden;
            }
            else
            {
                btnExcuteBZone.IsEnabled = false;
                imgWarning_ExecuteTap.Visibility = Visibility.Visible;
            }
        }
        private void cbxTip_Checked(object sender, RoutedEventArgs e)
        {
            if (cbxVolume.IsChecked == true)
            {
                btnExcuteBZone.IsEnabled = true;
                imgWarning_ExecuteTap.Visibility = Visibility.Hidden;
            }
            else
            {
                btnExcuteBZone.IsEnabled = false;
                imgWarning_ExecuteTap.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Unchecking either box disables execution and shows the warning, whatever the other box
        /// holds.
        /// </summary>
        private void cbxTip_Unchecked(object sender, RoutedEventArgs e)
        {
            btnExcuteBZone.IsEnabled = false;
            imgWarning_ExecuteTap.Visibility = Visibility.Visible;
        }
        private void cbxVolume_Unchecked(object sender, RoutedEventArgs e)
        {
            btnExcuteBZone.IsEnabled = false;
            imgWarning_ExecuteTap.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// SelectedIndex + 1 turns the combo position into a sample count, so no selection (-1)
        /// gives 0 and shows both sample warnings. The dilution table is rebuilt only for counts up
        /// to 48. The dilute-blanks warning is shown after every change.
        /// </summary>
        private void cbx_SerialSampleCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_nSampleNumber = ((System.Windows.Controls.ComboBox)sender).SelectedIndex + 1;
            m_nReapeatTime = cbx_SerialRepeatTimes.SelectedIndex + 1;
            if (m_nSampleNumber <= 48)
            {
                InitDiluteTable(m_nSampleNumber);
            }

            if (m_nSampleNumber != 0)
            {
                imgWarning_SerialSampleNumber.Visibility = System.Windows.Visibility.Hidden;
                imgWarning_SerialSampleTap.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                imgWarning_SerialSampleNumber.Visibility = System.Windows.Visibility.Visible;
                imgWarning_SerialSampleTap.Visibility = System.Windows.Visibility.Visible;
            }
            imgWarning_DiluteBlanks.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// The repeat count passed is the repeat combo index plus 2, so index 0 means 2 repeats.
        /// With no selection (-1) it becomes 1, which is the state ModifySerialDiluteData leaves
        /// the combo in.
        /// </summary>
        private void btnDiluteTo2x_Click(object sender, RoutedEventArgs e)
        {
            ModifySerialDiluteData(2, cbx_SerialRepeatTimes.SelectedIndex + 2);
        }

        private void btnDiluteTo4x_Click(object sender, RoutedEventArgs e)
        {
            ModifySerialDiluteData(4, cbx_SerialRepeatTimes.SelectedIndex + 2);
        }

        private void btnDiluteTo10x_Click(object sender, RoutedEventArgs e)
        {
            ModifySerialDiluteData(10, cbx_SerialRepeatTimes.SelectedIndex + 2);
        }

        /// <summary>
        /// Applies one dilution factor and repeat count to each sample behind the selected grid
        /// rows. Number is the 1-based sample number, so sample 3 is entry 2 of SampleDiluteData,
        /// and rows without a number are skipped.
        /// </summary>
        private void ModifySerialDiluteData(int nDilute, int nRepeatTimes)
        {
            int nChooseNumber = -1;
            bool isModify = false;
            for (int i = 0; i < dgv_SerialSample.SelectedItems.Count; i++)
            {
                if (((SerialDiluteSubData)dgv_SerialSample.SelectedItems[i]).Number == null)
                {
                    continue;
                }
                // A selected row whose number matches the one just handled is skipped, so adjacent
                // sub rows of one sample update it once. Non-adjacent repeats just write the same
                // values again.
                if (Int32.Parse(((SerialDiluteSubData)dgv_SerialSample.SelectedItems[i]).Number) == nChooseNumber)
                {
                    continue;
                }
                isModify = true;
                nChooseNumber = Int32.Parse(((SerialDiluteSubData)dgv_SerialSample.SelectedItems[i]).Number);
                BzoneReport.SampleDiluteData[nChooseNumber - 1].Dilute = nDilute;
                BzoneReport.SampleDiluteData[nChooseNumber - 1].RepeatTimes = nRepeatTimes;
                BzoneReport.SampleDiluteData[nChooseNumber - 1].isSetFinished = true;
            }
            // With no numbered row selected, nothing is rebuilt and the grid keeps its current
            // items.
            if (!isModify)
            {
                return;
            }
            // The sub rows are regenerated from the edited settings and rebound as the grid
            // source. The repeat combo is then cleared, so the next factor needs a fresh repeat
            // choice.
            BzoneReport.SampleDiluteSubData = GetSubDataFromDiluteSetting(BzoneReport.SampleDiluteData);

            dgv_SerialSample.ItemsSource = BzoneReport.SampleDiluteSubData;
            cbx_SerialRepeatTimes.SelectedIndex = -1;
            AdjustDiluteCanvasHeight();
        }

        /// <summary>
        /// Selects every premix row for measurement. Rows under the minimum volume stay selected
        /// but are still left out by the premix test.
        /// </summary>
        private void cbxSelectMeasureAll_Checked(object sender, RoutedEventArgs e)
        {
            List<PreMixKitSetting> PreMixSetting = dgv_PreMixSetting.ItemsSource as List<PreMixKitSetting>;
            for (int i = 0; i < PreMixSetting.Count; i++)
            {
                PreMixSetting[i].MeasureSelect = true;
            }
        }

        /// <summary>
        /// Clears MeasureSelect on every row, so the premix test refuses to start until a row is
        /// selected again.
        /// </summary>
        private void cbxSelectMeasureAll_Unchecked(object sender, RoutedEventArgs e)
        {
            List<PreMixKitSetting> PreMixSetting = dgv_PreMixSetting.ItemsSource as List<PreMixKitSetting>;
            for (int i = 0; i < PreMixSetting.Count; i++)
            {
                PreMixSetting[i].MeasureSelect = false;
            }
        }

        private void SelectedFileTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {

        }
        #endregion

    }
}
