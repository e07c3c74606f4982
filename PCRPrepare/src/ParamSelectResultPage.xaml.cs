/*
 * Shows the extraction run settings before a run starts and lets the operator check them, scan
 * barcodes, print a pre-run summary and start the run. Settings come either straight from the PLC
 * over Modbus or from the shared ProcessMonitor state. The Loaded handler fills the labels and
 * makes sure ProcessMonitor.ParamArray holds the ten values from D2800 to D2809. btn_Start_Click
 * later writes the command list, the program name, that array and the option flags back to the
 * PLC, chooses a first or second round, and moves to the monitor screen. The remaining handlers
 * only change visibility, colours, button enabling and navigation.
 */
using MODBUSTest;
using PLCCommunicateTool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PCRPrepare
{
    /// <summary>
    /// ParamSelectResultPage.xaml 的互動邏輯
    /// </summary>
    public partial class ParamSelectResultPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Numeric form of ProcessMonitor.ProgramName, set only in the Loaded handler's non-PLC
        /// branch. The lettered codes map to 4061 to 4063; any other name goes through
        /// int.TryParse. The value stays 0 before that branch runs, and becomes 0 when the name
        /// does not parse.
        /// </summary>
        int m_nProgramName = 0;
        /// <summary>
        /// Channel used for most register reads and writes on this page. Some lines call
        /// ModbusManager.modbusChannels[0] directly instead.
        /// </summary>
        FX35ModbusCommunicateChannel m_AModbusChannel = null;
        /// <summary>
        /// Text for an option that is on. DISABLE ("N/A") appears only in the printed report; the
        /// on-screen labels show "No" for an option that is off.
        /// </summary>
        private const string ENABLE = "Yes";
        private const string DISABLE = "N/A";
        /// <summary>
        /// Cooler state text, used both on screen and in the printed report.
        /// </summary>
        private const string ISON = "On";
        private const string ISOFF = "Off";
        public ParamSelectResultPage()
        {
            InitializeComponent();
            this.Loaded += ParamSelectResultPage_Loaded;
            // Captured once, when the page is constructed. The page keeps using whatever channel
            // sat at index 0 at that moment.
            this.m_AModbusChannel = ModbusManager.modbusChannels[0];
        }

        /// <summary>
        /// Runs on every load, so going back to this page refreshes every label. It first sets
        /// which controls show for the current page type. It then fills the values from the PLC
        /// when the run has finished in ER mode, and from ProcessMonitor in every other case.
        /// </summary>
        void ParamSelectResultPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The Normal page type shows the confirm checkbox and hides the A/B status and the
            // B-zone button. Any other page type does the reverse.
            if (ScreenManager.APageCurrentType == ScreenManager.APageType.Normal)
            {
                ABStatus.Visibility = System.Windows.Visibility.Collapsed;
                btnToBZone.Visibility = System.Windows.Visibility.Collapsed;
                chkAndConfirm.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ABStatus.Visibility = System.Windows.Visibility.Visible;
                btnToBZone.Visibility = System.Windows.Visibility.Visible;
                chkAndConfirm.Visibility = System.Windows.Visibility.Collapsed;
            }
            // The blood-tube scan button appears only when sample barcode scanning has finished
            // but the checked slot has no sample barcode. ER mode checks slot 0; any other mode
            // checks slot 24, so SampleSourceData.Members needs at least 25 entries in that case.
            if(ProcessMonitor.isSampleBarcodeFinished)
            {
                if(ProcessMonitor.RunMode == ProcessMonitor.MODE.ER)
                {
                    if(SampleSourceData.Members[0].SampleBarcode == "" || SampleSourceData.Members[0].SampleBarcode == null)
                    {
                        btn_BloodTubeScan.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        btn_BloodTubeScan.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                else
                {
                    if (SampleSourceData.Members[24].SampleBarcode == "" || SampleSourceData.Members[24].SampleBarcode == null)
                    {
                        btn_BloodTubeScan.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        btn_BloodTubeScan.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }

            }
            else
            {
                btn_BloodTubeScan.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Defaults for the four options the switch below may set. Any option the switch does
            // not reach keeps showing "No".
            Dis_DNase.Content = "No";
            Dis_ElutionBuffer.Content = "No";
            Dis_InternalControl.Content = "No";
            Dis_LysisTime.Content = "No";
            // PLC branch: every value shown here is read from registers. Each read is also copied
            // into ProcessMonitor, so later screens and btn_Start_Click see the same values.
            if (ProcessMonitor.isRunFinished && ProcessMonitor.RunMode == ProcessMonitor.MODE.ER)
            {
                // The program name occupies two D registers starting at D4 and is converted to
                // text. btn_Start_Click writes ProcessMonitor.ProgramName back to D4 through
                // FunctionProcessor.ConvertStringToCMD.
                string strProgramName = FunctionProcessor.ConvertCMDToString(ModbusManager.modbusChannels[0].ReadDValue(4, 2));
                ProcessMonitor.ProgramName = strProgramName;
                Dis_ProgramCode.Content = strProgramName;
                // The volumes are shown as the raw values of D2804 and D2801, with no conversion.
                // Unlike the other values in this branch, they are not copied into ProcessMonitor.
                Dis_SampleVolume.Content = this.m_AModbusChannel.ReadDValue(2804, 1)[0];
                Dis_ElutionVolume.Content = this.m_AModbusChannel.ReadDValue(2801, 1)[0];

                // D2815 selects which one of the four options is read back; btn_Start_Click writes
                // (int)ProcessMonitor.ParamControlMode to this register. Only the matching case
                // updates its label and ProcessMonitor field. The other three options keep the
                // "No" label and their earlier ProcessMonitor values. A value outside 1 to 4
                // updates none of them.
                int nDNaseOnOff = this.m_AModbusChannel.ReadDValue(2815, 1)[0];
                switch (nDNaseOnOff)
                {
                    case 1:
                        // Only a register value of exactly 1 counts as on. ProcessMonitor.isDNase
                        // is overwritten whether the value is 1 or not.
                        int nDNase = this.m_AModbusChannel.ReadDValue(2803, 1)[0];
                        Dis_DNase.Content = (nDNase == 1) ? ENABLE : "No";
                        ProcessMonitor.isDNase = (nDNase == 1);
                        break;
                    case 2:
                        // As for DNase, only a value of exactly 1 turns internal control on, and
                        // ProcessMonitor.isInternalControl is overwritten either way.
                        int InternalControl = this.m_AModbusChannel.ReadDValue(2811, 1)[0];
                        Dis_InternalControl.Content = (InternalControl == 1) ? ENABLE : "No";
                        ProcessMonitor.isInternalControl = (InternalControl == 1);
                        break;
                    case 3:
                        int nElutionBuffer = this.m_AModbusChannel.ReadDValue(2805, 1)[0];
                        // Only the values 1 and 2 are mapped. Any other value leaves the label at
                        // "No" and ProcessMonitor.ElutionBuffer unchanged.
                        if (nElutionBuffer == 1)
                        {
                            Dis_ElutionBuffer.Content = "WATER";
                            ProcessMonitor.ElutionBuffer = "WATER";
                        }
                        else if (nElutionBuffer == 2)
                        {
                            Dis_ElutionBuffer.Content = "TRIS";
                            ProcessMonitor.ElutionBuffer = "TRIS";
                        }
                        break;
                    case 4:
                        int nLysisTime = this.m_AModbusChannel.ReadDValue(2805, 1)[0];
                        // Only the values 1 and 2 are mapped. Any other value leaves the label at
                        // "No" and ProcessMonitor.LysisTime unchanged.
                        if (nLysisTime == 1)
                        {
                            Dis_LysisTime.Content = "2hr";
                            ProcessMonitor.LysisTime = "2hr";
                        }
                        else if (nLysisTime == 2)
                        {
                            Dis_LysisTime.Content = "16hr";
                            ProcessMonitor.LysisTime = "16hr";
                        }
                        break;
                }

                // Optics is on only when D2810 is exactly 1. btn_Start_Click writes this register
                // back as 1 or 0 from ProcessMonitor.isOptics.
                int nOptics = this.m_AModbusChannel.ReadDValue(2810, 1)[0];
                if (nOptics == 1)
                {
                    Dis_Optics.Content = ENABLE;
                    ProcessMonitor.isOptics = true;
                }
                else
                {
                    Dis_Optics.Content = "No";
                    ProcessMonitor.isOptics = false;
                }

                // The sample count from D28 becomes ProcessMonitor.TotalSampleNumber. That count
                // decides whether a second round exists: more than 24 samples means two rounds.
                int nSampleNumber = this.m_AModbusChannel.ReadDValue(28, 1)[0];
                Dis_SampleNumber.Content = nSampleNumber.ToString();
                ProcessMonitor.TotalSampleNumber = nSampleNumber;
                // Cooler state comes from relay M412. btn_Start_Click writes
                // ProcessMonitor.isCoolerOn back to the same relay.
                bool isCoolerOn = ModbusManager.modbusChannels[0].ReadMValue(412, 1)[0];
                ProcessMonitor.isCoolerOn = isCoolerOn;
                if (isCoolerOn)
                {
                    Dis_Cooler.Content = ISON;
                }
                else
                {
                    Dis_Cooler.Content = ISOFF;
                }

                // Snapshot of D2800 to D2809. btn_Start_Click writes it back unchanged as one
                // block, and the non-PLC branch uses element 2 as the round duration.
                ProcessMonitor.ParamArray = this.m_AModbusChannel.ReadDValue(2800, 10).ToArray();
                // Called after TotalSampleNumber is updated above, because it decides whether the
                // second-round row shows from that count.
                ShowTimeHighlight();

                // D32 is taken as minutes from now until the first round finishes. Example: D32 =
                // 45 at 09:30 shows "10 : 15". This branch fills only the first-round time.
                int nFirstTime = this.m_AModbusChannel.ReadDValue(32, 1)[0];
                DateTime NowTime = DateTime.Now;
                TimeSpan FirstTime = new TimeSpan(0, nFirstTime, 0);
                DateTime EstimateFirstFinishedTime = NowTime + FirstTime;

                lbl_FisrtTime.Content = EstimateFirstFinishedTime.ToString("HH : mm");
                lbl_EstimateFirstFinishedTime.Content = "Estimated Finishing Time: ";
            }
            else
            {
                // Non-PLC branch: values come from ProcessMonitor, as set by earlier screens or an
                // earlier load. The only register read is the fallback for ParamArray below.
                Dis_ProgramCode.Content = ProcessMonitor.ProgramName;
                // Maps the lettered program codes to numbers: "406B" becomes 4062. A name such as
                // "abc" fails int.TryParse, which leaves m_nProgramName at 0.
                if (ProcessMonitor.ProgramName == "406A")
                {
                    m_nProgramName = 4061;
                }
                else if (ProcessMonitor.ProgramName == "406B")
                {
                    m_nProgramName = 4062;
                }
                else if (ProcessMonitor.ProgramName == "406C")
                {
                    m_nProgramName = 4063;
                }
                else
                {
                    int.TryParse(ProcessMonitor.ProgramName, out m_nProgramName);
                }
                // These flags only switch a label to ENABLE. When a flag is false, the label keeps
                // the "No" default set above.
                if (ProcessMonitor.isInternalControl)
                {
                    Dis_InternalControl.Content = ENABLE;
                }
                if (ProcessMonitor.isDNase)
                {
                    Dis_DNase.Content = ENABLE;
                }
                if (ProcessMonitor.isOptics)
                {
                    Dis_Optics.Content = ENABLE;
                }
                // Volumes come from ProcessMonitor here, not from registers.
                Dis_SampleVolume.Content = ProcessMonitor.SampleVolume.ToString();
                Dis_ElutionVolume.Content = ProcessMonitor.ElutionVolume.ToString();
                Dis_ElutionBuffer.Content = ProcessMonitor.ElutionBuffer;
                Dis_LysisTime.Content = ProcessMonitor.LysisTime;
                Dis_SampleNumber.Content = ProcessMonitor.TotalSampleNumber;
                if (ProcessMonitor.isCoolerOn)
                {
                    Dis_Cooler.Content = ISON;
                }
                else
                {
                    Dis_Cooler.Content = ISOFF;
                }
                // Sets the second-round visibility and the highlight colours first. The
                // sample-count block below may then override the visibility.
                ShowTimeHighlight();

                // ParamArray is read from the PLC only if no earlier load stored it. This
                // guarantees btn_Start_Click has the array to write back.
                if (ProcessMonitor.ParamArray == null) { ProcessMonitor.ParamArray = this.m_AModbusChannel.ReadDValue(2800, 10).ToArray(); }

                // ParamArray[2] is used as the minutes for one round, and the second round is
                // estimated as that span again. Example: 90 at 10:15 gives "11 : 45" and "13 :
                // 15".
                int nTimeFactor = ProcessMonitor.ParamArray[2];
                DateTime NowTime = DateTime.Now;
                TimeSpan RTime = new TimeSpan(0, nTimeFactor, 0);
                DateTime EstimateFirstFinishedTime = NowTime + RTime;
                DateTime EstimateFinishedTime = EstimateFirstFinishedTime + RTime;

                lbl_FisrtTime.Content = EstimateFirstFinishedTime.ToString("HH : mm");
                lbl_SecondTime.Content = EstimateFinishedTime.ToString("HH : mm");
                // With 24 or fewer samples there is one round, so the second-time row is hidden.
                // With more than 24 in ER mode, both rows show. With more than 24 in another mode
                // after the run finished, the first row is relabelled as the second run and the
                // second row is hidden. In any other case, visibility stays as ShowTimeHighlight
                // left it.
                if (ProcessMonitor.TotalSampleNumber <= 24)
                {
                    lbl_EstimateFirstFinishedTime.Content = "Estimated Finishing Time: ";
                    lbl_SecondRoundHint.Visibility = System.Windows.Visibility.Collapsed;
                    lbl_SecondTime.Visibility = System.Windows.Visibility.Collapsed;
                    lbl_EstimateSecondFinishedTime.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    if(ProcessMonitor.RunMode == ProcessMonitor.MODE.ER)
                    {
                        lbl_EstimateSecondFinishedTime.Content = "Second Run Estimated Finishing Time: ";
                        lbl_SecondRoundHint.Visibility = System.Windows.Visibility.Visible;
                        lbl_SecondTime.Visibility = System.Windows.Visibility.Visible;
                        lbl_EstimateSecondFinishedTime.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if(ProcessMonitor.isRunFinished)
                    {
                        lbl_EstimateFirstFinishedTime.Content = "Second Run Estimated Finishing Time:";
                        lbl_SecondRoundHint.Visibility = System.Windows.Visibility.Collapsed;
                        lbl_SecondTime.Visibility = System.Windows.Visibility.Collapsed;
                        lbl_EstimateSecondFinishedTime.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// 根據目前是第幾次執行，亮出estimated run time
        /// </summary>
        private void ShowTimeHighlight()
        {
            // The second-round row shows only for more than 24 samples in ER mode. Example: 30
            // samples in ER mode shows it, while 30 in another mode, or 24 in ER mode, hides it.
            if (ProcessMonitor.TotalSampleNumber > 24 && ProcessMonitor.RunMode == ProcessMonitor.MODE.ER)
            {
                lbl_SecondTime.Visibility = System.Windows.Visibility.Visible;
                lbl_SecondRoundHint.Visibility = System.Windows.Visibility.Visible;
                lbl_EstimateSecondFinishedTime.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lbl_SecondTime.Visibility = System.Windows.Visibility.Collapsed;
                lbl_SecondRoundHint.Visibility = System.Windows.Visibility.Collapsed;
                lbl_EstimateSecondFinishedTime.Visibility = System.Windows.Visibility.Collapsed;
            }

            // RunSequence 0 colours the first-round time blue and 1 colours the second-round time
            // blue. Any other value leaves the existing colours unchanged.
            if (ProcessMonitor.RunSequence == 0)
            {
                lbl_EstimateFirstFinishedTime.Foreground = Brushes.Blue;
                lbl_FisrtTime.Foreground = Brushes.Blue;
                lbl_EstimateSecondFinishedTime.Foreground = Brushes.Black;
                lbl_SecondTime.Foreground = Brushes.Black;
            }
            else if (ProcessMonitor.RunSequence == 1)
            {
                lbl_EstimateFirstFinishedTime.Foreground = Brushes.Black;
                lbl_FisrtTime.Foreground = Brushes.Black;
                lbl_EstimateSecondFinishedTime.Foreground = Brushes.Blue;
                lbl_SecondTime.Foreground = Brushes.Blue;

            }
            // Forces an immediate layout pass, so the new visibility and colours are measured
            // before the method returns.
            UpdateLayout();
        }

        /// <summary>
        /// Starts a run. With no PLC connection, it only produces the pre-run report. Otherwise it
        /// checks the warning register and the alarm relay, writes the command list, the program
        /// name and the parameters, then starts a first or second round. Any failed check returns
        /// before anything is written.
        /// </summary>
        private void btn_Start_Click(object sender, RoutedEventArgs e)
        {
            // Offline path: the report is generated and saved, but nothing is sent to the PLC and
            // the screen does not change.
            if (!this.m_AModbusChannel.IsConnected)
            {
                // 按開始，在A Zone上產生Report，id對應 param screen上的 Id
                AzoneReport.GeneratePreRunReport();
                // Creates the ReportBackup folder under the current directory if needed, so the
                // CSV save has a target.
                if (!System.IO.Directory.Exists(System.IO.Directory.GetCurrentDirectory() + "\\ReportBackup")) { System.IO.Directory.CreateDirectory(System.IO.Directory.GetCurrentDirectory() + "\\ReportBackup"); }
                AzoneReport.SavePreRunCSVFile(System.IO.Directory.GetCurrentDirectory() + @"\ReportBackup\AZonePreRunReport.csv");
                return;
            }
            // 先Check再Transits，再Run
            int RCom = this.m_AModbusChannel.ReadDValue(475, 1)[0];
            if (RCom != 0)
            {
                int nWarningCode = ModbusManager.modbusChannels[0].ReadDValue(475, 1)[0];
                MessageBox.Show(((ProcessMonitor.WarningCode)nWarningCode).ToString());
                return;
            }
            // An active alarm on relay M3 also blocks the start. Nothing has been written to the
            // PLC at this point.
            bool isAlarmOn = ModbusManager.modbusChannels[0].ReadMValue(3, 1)[0];
            if (isAlarmOn)
            {
                MessageBox.Show("Check alarm");
                return;
            }

            // The chunks are written back to back from R0, with CommandPos advanced by each
            // chunk's length. Example: chunks of lengths 8, 8 and 3 land at R0, R8 and R16.
            int CommandPos = 0;
            List<int[]> CommandSeqs = FunctionProcessor.DevideCommandToBiggerArray(ProcessMonitor.TotalCommand, 8);
            for (int i = 0; i < CommandSeqs.Count; i++)
            {
                int[] IntArray = CommandSeqs[i];
                this.m_AModbusChannel.WriteRValueList(CommandPos, IntArray);
                CommandPos += IntArray.Length;
            }

            // set start record register address
            int[] ProgramNameArray = FunctionProcessor.ConvertStringToCMD(ProcessMonitor.ProgramName);
            // The program name is encoded into D registers from D4, the same place the Loaded
            // handler reads it from.
            ModbusManager.modbusChannels[0].WriteDValueList(4, ProgramNameArray);
            // set finished register address
            ModbusManager.modbusChannels[0].WriteDValue(7, ProcessMonitor.TotalCommand.Count);            

            // Needs ProcessMonitor.ParamArray to be set; the Loaded handler fills it in both of
            // its branches. The block covers D2800 to D2809, so D2810 and the registers written
            // after it are not overwritten by it.
            ModbusManager.modbusChannels[0].WriteDValueList(2800, ProcessMonitor.ParamArray);
            // When optics is on, D2818 gets the first OPTICStime entry of the recipe. When it is
            // off, both D2810 and D2818 are cleared to 0.
            if (ProcessMonitor.isOptics)
            {
                ModbusManager.modbusChannels[0].WriteDValue(2810, 1);
                ModbusManager.modbusChannels[0].WriteDValue(2818, ProcessMonitor.RecipeParam.OPTICStime[0]); 
            }
            else
            {
                ModbusManager.modbusChannels[0].WriteDValue(2810, 0);
                ModbusManager.modbusChannels[0].WriteDValue(2818, 0);
            }
            // D2815 receives the control mode, and the Loaded handler's switch reads it back to
            // pick which option to show.
            ModbusManager.modbusChannels[0].WriteDValue(2826, ProcessMonitor.RecipeParam.ProductMode);
            ModbusManager.modbusChannels[0].WriteDValue(2815, (int)ProcessMonitor.ParamControlMode);
            if (ProcessMonitor.isInternalControl)
            {
                ModbusManager.modbusChannels[0].WriteDValue(2811, 1);
            }
            else
            {
                ModbusManager.modbusChannels[0].WriteDValue(2811, 0);
            }
            // Writes the cooler flag to the relay the Loaded handler reads it from.
            ModbusManager.modbusChannels[0].WriteMValue(412, ProcessMonitor.isCoolerOn);

            // Picks the second round. Example: 30 samples, with the first run finished and not all
            // finished, makes isFirstReport true. With 24 or fewer samples both flags are false,
            // so every start is a fresh round 0.
            bool isFirstReport = !ProcessMonitor.isAllFinished && ProcessMonitor.isRunFinished && ProcessMonitor.TotalSampleNumber > 24;
            bool isSecondReport = !ProcessMonitor.isAllFinished && ProcessMonitor.TotalSampleNumber > 24 && ProcessMonitor.RunSequence == 1;
            if (isFirstReport || isSecondReport)
            {
                // Second round: the existing report only gets its barcodes updated instead of
                // being regenerated. This branch has no folder check; ReportBackup is created by
                // the round-0 branch.
                AzoneReport.UpdateBarcode();
                AzoneReport.SavePreRunCSVFile(System.IO.Directory.GetCurrentDirectory() + @"\ReportBackup\AZonePreRunReport.csv");
                ProcessMonitor.RunSequence = 1;
                AzoneReport.ClearConcentration(1);
                CycleStart();
                ScreenManager.ToAZoneMonitor();
                // we don't reget sample barcode again in second round in ER
            }
            else
            {
                
                // Fresh first round: resets the round counter and the concentration data for round
                // 0, then builds a new pre-run report.
                ProcessMonitor.RunSequence = 0;
                AzoneReport.ClearConcentration(0);

                // 按開始，在A Zone上產生Report，id對應 param screen上的 Id
                AzoneReport.GeneratePreRunReport();
                if (!System.IO.Directory.Exists(System.IO.Directory.GetCurrentDirectory() + "\\ReportBackup")) { System.IO.Directory.CreateDirectory(System.IO.Directory.GetCurrentDirectory() + "\\ReportBackup"); }
                AzoneReport.SavePreRunCSVFile(System.IO.Directory.GetCurrentDirectory() + @"\ReportBackup\AZonePreRunReport.csv");

                CycleStart();
                ScreenManager.ToAZoneMonitor();
            }
        }

        /// <summary>
        /// Wraps ProcessMonitor.CycleStart and clears isAllFinished after it. Both start branches
        /// call this before moving to the monitor screen.
        /// </summary>
        private void CycleStart()
        {
            ProcessMonitor.CycleStart();
            ProcessMonitor.isAllFinished = false;
        }

        /// <summary>
        /// Returns to the A zone with the same page type this page was shown under.
        /// </summary>
        private void btn_Exit_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToAZone(ScreenManager.APageCurrentType);
        }

        /// <summary>
        /// Sets isBloodTube to true before opening the barcode page. This flag is the only
        /// difference from btn_ScanBarcode_Click.
        /// </summary>
        private void btn_BloodTubeScan_Click(object sender, RoutedEventArgs e)
        {
            ProcessMonitor.isBloodTube = true;
            ScreenManager.ToAZoneBarcode();
        }

        /// <summary>
        /// Hover effect: swaps in the highlighted image resource and turns the text white.
        /// MouseLeave restores both.
        /// </summary>
        private void btn_BloodTubeScan_MouseEnter(object sender, MouseEventArgs e)
        {
            BloodTubeScanImage.Source = FindResource("ManualScanBarcodeAt") as ImageSource;
            this.BloodTubeScanText.Foreground = Brushes.White;
        }

        /// <summary>
        /// Restores the normal image and the #FF5D82BC text colour set on hover.
        /// </summary>
        private void btn_BloodTubeScan_MouseLeave(object sender, MouseEventArgs e)
        {
            BloodTubeScanImage.Source = FindResource("ManualScanBarcode") as ImageSource;
            this.BloodTubeScanText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC"));
        }

        /// <summary>
        /// Opens the same barcode page with isBloodTube cleared.
        /// </summary>
        private void btn_ScanBarcode_Click(object sender, RoutedEventArgs e)
        {
            ProcessMonitor.isBloodTube = false;
            ScreenManager.ToAZoneBarcode();
        }

        /// <summary>
        /// Same hover swap as the blood-tube button, applied to the manual scan button.
        /// </summary>
        private void btn_ManualScan_MouseEnter(object sender, MouseEventArgs e)
        {
            ManualScanBarcodeImage.Source = FindResource("ManualScanBarcodeAt") as ImageSource;
            this.ManualScanBarcodeText.Foreground = Brushes.White;            
        }

        /// <summary>
        /// Restores the manual scan button's normal image and text colour.
        /// </summary>
        private void btn_ManualScan_MouseLeave(object sender, MouseEventArgs e)
        {
            ManualScanBarcodeImage.Source = FindResource("ManualScanBarcode") as ImageSource;
            this.ManualScanBarcodeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC"));            
        }

        /// <summary>
        /// Ticks the three checklist boxes and enables btnToBZone whatever the confirm box says,
        /// then recomputes the Start button. The sender and event arguments are passed as null
        /// because the check method does not use them.
        /// </summary>
        private void chkAll_Checked(object sender, RoutedEventArgs e)
        {
            this.chkScan.IsChecked = true;
            this.chkPlaceInSample.IsChecked = true;
            this.chkPlaceInTip.IsChecked = true;
            this.btnToBZone.IsEnabled = true;
            CheckRunOneAllChecked(null, null);
        }

        /// <summary>
        /// Clears the three checklist boxes, disables btnToBZone, then recomputes the Start button.
        /// </summary>
        private void chkAll_Unchecked(object sender, RoutedEventArgs e)
        {
            this.chkScan.IsChecked = false;
            this.chkPlaceInSample.IsChecked = false;
            this.chkPlaceInTip.IsChecked = false;
            this.btnToBZone.IsEnabled = false;
            CheckRunOneAllChecked(null, null);
        }

        /// <summary>
        /// IsChecked is a bool?, so "!= false" also accepts null, the indeterminate state. All five
        /// boxes are required, including chkAndConfirm. In page types where chkAndConfirm is
        /// collapsed, it still has to be checked or indeterminate for Start to enable.
        /// </summary>
        private void CheckRunOneAllChecked(object sender, RoutedEventArgs e)
        {
            if (chkPlaceInTip.IsChecked != false &&
                chkPlaceInSample.IsChecked != false &&
                chkScan.IsChecked != false &&
                chkAll.IsChecked != false &&
                chkAndConfirm.IsChecked != false)
            {
                btn_Start.IsEnabled = true;
            }
            else
            {
                btn_Start.IsEnabled = false;
            }
        }

        /// <summary>
        /// Opens the first-round checklist only before round 0 has finished. After a finished run,
        /// or in round 1, it opens the second-round checklist.
        /// </summary>
        private void btn_Next_Click(object sender, RoutedEventArgs e)
        {
            if (ProcessMonitor.RunSequence == 0 && !ProcessMonitor.isRunFinished)
            {
                Canvas_FirstRunCheck.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Canvas_SecondRunCheck.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Ticks the four second-round checklist boxes, then recomputes btn_StartSecond.
        /// </summary>
        private void chkSecondAll_Checked(object sender, RoutedEventArgs e)
        {
            this.chkDiscardFisrtTip.IsChecked = true;
            this.chkPlaceInSecondTip.IsChecked = true;
            this.chkPlaceInSecondSample.IsChecked = true;
            this.chkSecondScan.IsChecked = true;
            CheckSecondRunAllChecked(null, null);
        }

        /// <summary>
        /// Clears the four second-round checklist boxes, then recomputes btn_StartSecond.
        /// </summary>
        private void chkSecondAll_Unchecked(object sender, RoutedEventArgs e)
        {
            this.chkDiscardFisrtTip.IsChecked = false;
            this.chkPlaceInSecondTip.IsChecked = false;
            this.chkPlaceInSecondSample.IsChecked = false;
            this.chkSecondScan.IsChecked = false;
            CheckSecondRunAllChecked(null, null);
        }

        /// <summary>
        /// Same rule as the first-round check: all six boxes must be checked or indeterminate for
        /// btn_StartSecond to enable.
        /// </summary>
        private void CheckSecondRunAllChecked(object sender, RoutedEventArgs e)
        {
            if (chkDiscardFisrtTip.IsChecked != false &&
                chkPlaceInSecondTip.IsChecked != false &&
                chkPlaceInSecondSample.IsChecked != false &&
                chkSecondScan.IsChecked != false &&
                chkSecondAll.IsChecked != false &&
                chkSecondAndConfirm.IsChecked != false)
            {
                btn_StartSecond.IsEnabled = true;
            }
            else
            {
                btn_StartSecond.IsEnabled = false;
            }
        }


        /// <summary>
        /// Closes the first-round checklist overlay without changing any box.
        /// </summary>
        private void btn_CloseFirstRunCheck_Click(object sender, RoutedEventArgs e)
        {
            Canvas_FirstRunCheck.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Closes the second-round checklist overlay without changing any box.
        /// </summary>
        private void btn_CloseSecondRunCheck_Click(object sender, RoutedEventArgs e)
        {
            Canvas_SecondRunCheck.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The ELER page type opens the B zone as ELER. Every other page type opens it as
        /// Constant_Dilute.
        /// </summary>
        private void btnToBZone_Click(object sender, RoutedEventArgs e)
        {
            if (ScreenManager.APageCurrentType == ScreenManager.APageType.ELER)
                ScreenManager.ToBZone(ScreenManager.BPageType.ELER);
            else
                ScreenManager.ToBZone(ScreenManager.BPageType.Constant_Dilute);
        }

        private void btn_ToAZonePreRunReport_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToAZonePreRunReport();
        }

        /// <summary>
        /// Builds a printable copy of the settings and barcodes on Canvas_PreRunReport, then prints
        /// it. Clearing the children first stops a second print from stacking a new report on top
        /// of the old one.
        /// </summary>
        private void btn_AZonePreRunReport_Click(object sender, RoutedEventArgs e)
        {
            // 直接在AZonePreRun裡面畫Report
            // 為了印出來有個漂亮的背景，我們另外畫一個
            Canvas_PreRunReport.Children.Clear();// 先把裡面已經畫的Report清理掉
            // The width is fixed at 1600. The height is only a starting value; it is recalculated
            // from the content before printing.
            Canvas_PreRunReport.Width = 1600;
            Canvas_PreRunReport.Height = 803;

            // Title
            Label lbl_Title = new Label();
            // The title sits at the top with a thicker border than the table cells below it.
            lbl_Title.Content = "AZone PreRun Information";
            lbl_Title.FontSize = 30;
            lbl_Title.BorderBrush = Brushes.Black;
            lbl_Title.BorderThickness = new Thickness(2);
            Canvas_PreRunReport.Children.Add(lbl_Title);
            Canvas.SetTop(lbl_Title, 10);
            Canvas.SetLeft(lbl_Title, 500);

            // ProgramCode title
            Label lbl_ProgramCode = new Label();
            // The settings table has two columns, 300 wide each at x = 0 and x = 300, with 50-tall
            // rows starting at y = 70. Every other row is shaded #FFDEEBF7.
            lbl_ProgramCode.Content = "Program Code";
            lbl_ProgramCode.FontSize = 30;
            lbl_ProgramCode.BorderBrush = Brushes.Black;
            lbl_ProgramCode.BorderThickness = new Thickness(1.5);
            lbl_ProgramCode.Height = 50;
            lbl_ProgramCode.Width = 300;
            lbl_ProgramCode.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_ProgramCode);
            Canvas.SetTop(lbl_ProgramCode, 70);
            Canvas.SetLeft(lbl_ProgramCode, 0);

            // ProgramCode details
            Label lbl_ProgramCodeDetial = new Label();
            // The value column holds the ProcessMonitor value next to each name in the left
            // column.
            lbl_ProgramCodeDetial.Content = ProcessMonitor.ProgramName;
            lbl_ProgramCodeDetial.FontSize = 30;
            lbl_ProgramCodeDetial.BorderBrush = Brushes.Black;
            lbl_ProgramCodeDetial.BorderThickness = new Thickness(1.5);
            lbl_ProgramCodeDetial.Height = 50;
            lbl_ProgramCodeDetial.Width = 300;
            lbl_ProgramCodeDetial.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_ProgramCodeDetial);
            Canvas.SetTop(lbl_ProgramCodeDetial, 70);
            Canvas.SetLeft(lbl_ProgramCodeDetial, 300);
            // Sample Volume
            Label lbl_SampleVolume = new Label();
            lbl_SampleVolume.Content = "Sample Volume";
            lbl_SampleVolume.FontSize = 30;
            lbl_SampleVolume.BorderBrush = Brushes.Black;
            lbl_SampleVolume.BorderThickness = new Thickness(1.5);
            lbl_SampleVolume.Height = 50;
            lbl_SampleVolume.Width = 300;
            lbl_SampleVolume.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            lbl_SampleVolume.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_SampleVolume);
            Canvas.SetTop(lbl_SampleVolume, 120);
            Canvas.SetLeft(lbl_SampleVolume, 0);

            Label lbl_SampleVolumeDetail = new Label();
            lbl_SampleVolumeDetail.Content = ProcessMonitor.SampleVolume;
            lbl_SampleVolumeDetail.FontSize = 30;
            lbl_SampleVolumeDetail.BorderBrush = Brushes.Black;
            lbl_SampleVolumeDetail.BorderThickness = new Thickness(1.5);
            lbl_SampleVolumeDetail.Height = 50;
            lbl_SampleVolumeDetail.Width = 300;
            lbl_SampleVolumeDetail.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            lbl_SampleVolumeDetail.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_SampleVolumeDetail);
            Canvas.SetTop(lbl_SampleVolumeDetail, 120);
            Canvas.SetLeft(lbl_SampleVolumeDetail, 300);
            // Elution Volume
            Label lbl_ElutionVolume = new Label();
            lbl_ElutionVolume.Content = "Elution Volume";
            lbl_ElutionVolume.FontSize = 30;
            lbl_ElutionVolume.BorderBrush = Brushes.Black;
            lbl_ElutionVolume.BorderThickness = new Thickness(1.5);
            lbl_ElutionVolume.Height = 50;
            lbl_ElutionVolume.Width = 300;
            lbl_ElutionVolume.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_ElutionVolume);
            Canvas.SetTop(lbl_ElutionVolume, 170);
            Canvas.SetLeft(lbl_ElutionVolume, 0);

            Label lbl_ElutionVolumeDetail = new Label();
            lbl_ElutionVolumeDetail.Content = ProcessMonitor.ElutionVolume;
            lbl_ElutionVolumeDetail.FontSize = 30;
            lbl_ElutionVolumeDetail.BorderBrush = Brushes.Black;
            lbl_ElutionVolumeDetail.BorderThickness = new Thickness(1.5);
            lbl_ElutionVolumeDetail.Height = 50;
            lbl_ElutionVolumeDetail.Width = 300;
            lbl_ElutionVolumeDetail.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_ElutionVolumeDetail);
            Canvas.SetTop(lbl_ElutionVolumeDetail, 170);
            Canvas.SetLeft(lbl_ElutionVolumeDetail, 300);
            // DNase
            Label lbl_DNase = new Label();
            lbl_DNase.Content = "DNase";
            lbl_DNase.FontSize = 30;
            lbl_DNase.BorderBrush = Brushes.Black;
            lbl_DNase.BorderThickness = new Thickness(1.5);
            lbl_DNase.Height = 50;
            lbl_DNase.Width = 300;
            lbl_DNase.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            lbl_DNase.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_DNase);
            Canvas.SetTop(lbl_DNase, 220);
            Canvas.SetLeft(lbl_DNase, 0);

            Label lbl_DNaseDetail = new Label();
            // Options that are off print DISABLE, not the "No" shown on screen.
            lbl_DNaseDetail.Content = ProcessMonitor.isDNase ? ENABLE : DISABLE;
            lbl_DNaseDetail.FontSize = 30;
            lbl_DNaseDetail.BorderBrush = Brushes.Black;
            lbl_DNaseDetail.BorderThickness = new Thickness(1.5);
            lbl_DNaseDetail.Height = 50;
            lbl_DNaseDetail.Width = 300;
            lbl_DNaseDetail.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            lbl_DNaseDetail.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_DNaseDetail);
            Canvas.SetTop(lbl_DNaseDetail, 220);
            Canvas.SetLeft(lbl_DNaseDetail, 300);
            // InternalControl
            Label lbl_InternalControl = new Label();
            lbl_InternalControl.Content = "InternalControl";
            lbl_InternalControl.FontSize = 30;
            lbl_InternalControl.BorderBrush = Brushes.Black;
            lbl_InternalControl.BorderThickness = new Thickness(1.5);
            lbl_InternalControl.Height = 50;
            lbl_InternalControl.Width = 300;
            lbl_InternalControl.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_InternalControl);
            Canvas.SetTop(lbl_InternalControl, 270);
            Canvas.SetLeft(lbl_InternalControl, 0);

            Label lbl_InternalControlDetail = new Label();
            lbl_InternalControlDetail.Content = ProcessMonitor.isInternalControl ? ENABLE : DISABLE;
            lbl_InternalControlDetail.FontSize = 30;
            lbl_InternalControlDetail.BorderBrush = Brushes.Black;
            lbl_InternalControlDetail.BorderThickness = new Thickness(1.5);
            lbl_InternalControlDetail.Height = 50;
            lbl_InternalControlDetail.Width = 300;
            lbl_InternalControlDetail.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_InternalControlDetail);
            Canvas.SetTop(lbl_InternalControlDetail, 270);
            Canvas.SetLeft(lbl_InternalControlDetail, 300);
            // ElutionBuffer
            Label lbl_ElutionBuffer = new Label();
            lbl_ElutionBuffer.Content = "Elution Buffer";
            lbl_ElutionBuffer.FontSize = 30;
            lbl_ElutionBuffer.BorderBrush = Brushes.Black;
            lbl_ElutionBuffer.BorderThickness = new Thickness(1.5);
            lbl_ElutionBuffer.Height = 50;
            lbl_ElutionBuffer.Width = 300;
            lbl_ElutionBuffer.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            lbl_ElutionBuffer.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_ElutionBuffer);
            Canvas.SetTop(lbl_ElutionBuffer, 320);
            Canvas.SetLeft(lbl_ElutionBuffer, 0);

            Label lbl_ElutionBufferDetail = new Label();
            lbl_ElutionBufferDetail.Content = ProcessMonitor.ElutionBuffer;
            lbl_ElutionBufferDetail.FontSize = 30;
            lbl_ElutionBufferDetail.BorderBrush = Brushes.Black;
            lbl_ElutionBufferDetail.BorderThickness = new Thickness(1.5);
            lbl_ElutionBufferDetail.Height = 50;
            lbl_ElutionBufferDetail.Width = 300;
            lbl_ElutionBufferDetail.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            lbl_ElutionBufferDetail.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_ElutionBufferDetail);
            Canvas.SetTop(lbl_ElutionBufferDetail, 320);
            Canvas.SetLeft(lbl_ElutionBufferDetail, 300);
            // Optics
            Label lbl_Optics = new Label();
            lbl_Optics.Content = "Optics";
            lbl_Optics.FontSize = 30;
            lbl_Optics.BorderBrush = Brushes.Black;
            lbl_Optics.BorderThickness = new Thickness(1.5);
            lbl_Optics.Height = 50;
            lbl_Optics.Width = 300;
            lbl_Optics.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_Optics);
            Canvas.SetTop(lbl_Optics, 370);
            Canvas.SetLeft(lbl_Optics, 0);

            Label lbl_OpticsDetail = new Label();
            lbl_OpticsDetail.Content = ProcessMonitor.isOptics ? ENABLE : DISABLE;
            lbl_OpticsDetail.FontSize = 30;
            lbl_OpticsDetail.BorderBrush = Brushes.Black;
            lbl_OpticsDetail.BorderThickness = new Thickness(1.5);
            lbl_OpticsDetail.Height = 50;
            lbl_OpticsDetail.Width = 300;
            lbl_OpticsDetail.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_OpticsDetail);
            Canvas.SetTop(lbl_OpticsDetail, 370);
            Canvas.SetLeft(lbl_OpticsDetail, 300);
            // SampleNumber
            Label lbl_SampleNumber = new Label();
            lbl_SampleNumber.Content = "SampleNumber";
            lbl_SampleNumber.FontSize = 30;
            lbl_SampleNumber.BorderBrush = Brushes.Black;
            lbl_SampleNumber.BorderThickness = new Thickness(1.5);
            lbl_SampleNumber.Height = 50;
            lbl_SampleNumber.Width = 300;
            lbl_SampleNumber.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            lbl_SampleNumber.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_SampleNumber);
            Canvas.SetTop(lbl_SampleNumber, 420);
            Canvas.SetLeft(lbl_SampleNumber, 0);

            Label lbl_SampleNumberDetail = new Label();
            lbl_SampleNumberDetail.Content = ProcessMonitor.TotalSampleNumber;
            lbl_SampleNumberDetail.FontSize = 30;
            lbl_SampleNumberDetail.BorderBrush = Brushes.Black;
            lbl_SampleNumberDetail.BorderThickness = new Thickness(1.5);
            lbl_SampleNumberDetail.Height = 50;
            lbl_SampleNumberDetail.Width = 300;
            lbl_SampleNumberDetail.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            lbl_SampleNumberDetail.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_SampleNumberDetail);
            Canvas.SetTop(lbl_SampleNumberDetail, 420);
            Canvas.SetLeft(lbl_SampleNumberDetail, 300);

            Label lbl_Cooler = new Label();
            lbl_Cooler.Content = "Cooler";
            lbl_Cooler.FontSize = 30;
            lbl_Cooler.BorderBrush = Brushes.Black;
            lbl_Cooler.BorderThickness = new Thickness(1.5);
            lbl_Cooler.Height = 50;
            lbl_Cooler.Width = 300;
            lbl_Cooler.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            lbl_Cooler.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_Cooler);
            Canvas.SetTop(lbl_Cooler, 470);
            Canvas.SetLeft(lbl_Cooler, 0);

            Label lbl_CoolerDetail = new Label();
            // The cooler row is the last settings row, at y = 470, so the table ends at y = 520.
            lbl_CoolerDetail.Content = ProcessMonitor.isCoolerOn ? ISON : ISOFF;
            lbl_CoolerDetail.FontSize = 30;
            lbl_CoolerDetail.BorderBrush = Brushes.Black;
            lbl_CoolerDetail.BorderThickness = new Thickness(1.5);
            lbl_CoolerDetail.Height = 50;
            lbl_CoolerDetail.Width = 300;
            lbl_CoolerDetail.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            lbl_CoolerDetail.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_CoolerDetail);
            Canvas.SetTop(lbl_CoolerDetail, 470);
            Canvas.SetLeft(lbl_CoolerDetail, 300);

            // 沒有lysis time項目 暫時不顯示

            // Barcode record
            double nBottom = UITool.GetBottomOfCanvasElement(Canvas_PreRunReport) + 50;

            // nBottom is the canvas bottom after the settings table plus a 50 gap. The caption
            // sits at nBottom and the column headers sit 50 below it.
            Label lbl_BarcodeRecord = new Label();
            lbl_BarcodeRecord.Content = "Barcode record";
            lbl_BarcodeRecord.FontSize = 30;
            lbl_BarcodeRecord.FontWeight = FontWeights.Bold;
            Canvas_PreRunReport.Children.Add(lbl_BarcodeRecord);
            Canvas.SetTop(lbl_BarcodeRecord, nBottom);
            Canvas.SetLeft(lbl_BarcodeRecord, 0);

            Label lbl_BarcodeRecordColPos = new Label();
            // The barcode table columns are Position at 0 (150 wide), then the sample, elution and
            // kit columns at 150, 550 and 950 (400 wide each), ending at 1350.
            lbl_BarcodeRecordColPos.Content = "Position";
            lbl_BarcodeRecordColPos.FontSize = 30;
            lbl_BarcodeRecordColPos.BorderBrush = Brushes.Black;
            lbl_BarcodeRecordColPos.BorderThickness = new Thickness(1.5);
            lbl_BarcodeRecordColPos.Height = 50;
            lbl_BarcodeRecordColPos.Width = 150;
            lbl_BarcodeRecordColPos.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_BarcodeRecordColPos);
            Canvas.SetTop(lbl_BarcodeRecordColPos, nBottom + 50);
            Canvas.SetLeft(lbl_BarcodeRecordColPos, 0);

            Label lbl_SampleBarcode = new Label();
            // The header says "Sample Barcode" only if slot 0 has a sample barcode; the row loop
            // repeats the same slot-0 test. Every row therefore prints the same kind of barcode,
            // either SampleBarcode or BloodTubeBarcode.
            if (SampleSourceData.Members[0].SampleBarcode != null && SampleSourceData.Members[0].SampleBarcode != "")
                lbl_SampleBarcode.Content = "Sample Barcode";
            else
                lbl_SampleBarcode.Content = "Primary Tube Barcode";
            lbl_SampleBarcode.FontSize = 30;
            lbl_SampleBarcode.BorderBrush = Brushes.Black;
            lbl_SampleBarcode.BorderThickness = new Thickness(1.5);
            lbl_SampleBarcode.Height = 50;
            lbl_SampleBarcode.Width = 400;
            lbl_SampleBarcode.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_SampleBarcode);
            Canvas.SetTop(lbl_SampleBarcode, nBottom + 50);
            Canvas.SetLeft(lbl_SampleBarcode, 150);

            Label lbl_ElutionBarcode = new Label();
            lbl_ElutionBarcode.Content = "Elution Barcode";
            lbl_ElutionBarcode.FontSize = 30;
            lbl_ElutionBarcode.BorderBrush = Brushes.Black;
            lbl_ElutionBarcode.BorderThickness = new Thickness(1.5);
            lbl_ElutionBarcode.Height = 50;
            lbl_ElutionBarcode.Width = 400;
            lbl_ElutionBarcode.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_ElutionBarcode);
            Canvas.SetTop(lbl_ElutionBarcode, nBottom + 50);
            Canvas.SetLeft(lbl_ElutionBarcode, 550);

            Label lbl_KitLot = new Label();
            lbl_KitLot.Content = "Kit lot Barcode";
            lbl_KitLot.FontSize = 30;
            lbl_KitLot.BorderBrush = Brushes.Black;
            lbl_KitLot.BorderThickness = new Thickness(1.5);
            lbl_KitLot.Height = 50;
            lbl_KitLot.Width = 400;
            lbl_KitLot.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas_PreRunReport.Children.Add(lbl_KitLot);
            Canvas.SetTop(lbl_KitLot, nBottom + 50);
            Canvas.SetLeft(lbl_KitLot, 950);

            // The bottom is measured again after the header row was added, so the data rows start
            // 50 below the header.
            int nY = (int)UITool.GetBottomOfCanvasElement(Canvas_PreRunReport) + 50;

            // One row per sample, placed at nY + 50 × i. Example: 30 samples put the last row at
            // nY + 1450. SampleSourceData.Members needs at least TotalSampleNumber entries.
            for (int i = 0; i < ProcessMonitor.TotalSampleNumber; i++)
            {
                Label lbl_PositionDetail = new Label();
                // Positions are numbered from 1, so index 0 prints as "1".
                lbl_PositionDetail.Content = (i + 1).ToString();
                lbl_PositionDetail.FontSize = 30;
                lbl_PositionDetail.BorderBrush = Brushes.Black;
                lbl_PositionDetail.BorderThickness = new Thickness(1);
                lbl_PositionDetail.Height = 50;
                lbl_PositionDetail.Width = 150;
                lbl_PositionDetail.HorizontalContentAlignment = HorizontalAlignment.Center;
                Canvas_PreRunReport.Children.Add(lbl_PositionDetail);
                Canvas.SetTop(lbl_PositionDetail, nY + (i * 50));
                Canvas.SetLeft(lbl_PositionDetail, 0);

                Label lbl_SampleBarcodeDetail = new Label();
                if (SampleSourceData.Members[0].SampleBarcode != null && SampleSourceData.Members[0].SampleBarcode != "")
                    lbl_SampleBarcodeDetail.Content = SampleSourceData.Members[i].SampleBarcode;
                else
                    lbl_SampleBarcodeDetail.Content = SampleSourceData.Members[i].BloodTubeBarcode;
                lbl_SampleBarcodeDetail.FontSize = 30;
                lbl_SampleBarcodeDetail.BorderBrush = Brushes.Black;
                lbl_SampleBarcodeDetail.BorderThickness = new Thickness(1);
                lbl_SampleBarcodeDetail.Height = 50;
                lbl_SampleBarcodeDetail.Width = 400;
                lbl_SampleBarcodeDetail.HorizontalContentAlignment = HorizontalAlignment.Center;
                Canvas_PreRunReport.Children.Add(lbl_SampleBarcodeDetail);
                Canvas.SetTop(lbl_SampleBarcodeDetail, nY + (i * 50));
                Canvas.SetLeft(lbl_SampleBarcodeDetail, 150);

                Label lbl_ElutionBarcodeDetail = new Label();
                // The elution barcode is taken from the same index as the position shown in that
                // row.
                lbl_ElutionBarcodeDetail.Content = SampleSourceData.Members[i].ElutionBarcode;
                lbl_ElutionBarcodeDetail.FontSize = 30;
                lbl_ElutionBarcodeDetail.BorderBrush = Brushes.Black;
                lbl_ElutionBarcodeDetail.BorderThickness = new Thickness(1);
                lbl_ElutionBarcodeDetail.Height = 50;
                lbl_ElutionBarcodeDetail.Width = 400;
                lbl_ElutionBarcodeDetail.HorizontalContentAlignment = HorizontalAlignment.Center;
                Canvas_PreRunReport.Children.Add(lbl_ElutionBarcodeDetail);
                Canvas.SetTop(lbl_ElutionBarcodeDetail, nY + (i * 50));
                Canvas.SetLeft(lbl_ElutionBarcodeDetail, 550);

                Label lbl_KitLotDetail = new Label();
                // Every row prints the same kit lot barcode.
                lbl_KitLotDetail.Content = SampleSourceData.KitBarcode;
                lbl_KitLotDetail.FontSize = 30;
                lbl_KitLotDetail.BorderBrush = Brushes.Black;
                lbl_KitLotDetail.BorderThickness = new Thickness(1);
                lbl_KitLotDetail.Height = 50;
                lbl_KitLotDetail.Width = 400;
                lbl_KitLotDetail.HorizontalContentAlignment = HorizontalAlignment.Center;
                Canvas_PreRunReport.Children.Add(lbl_KitLotDetail);
                Canvas.SetTop(lbl_KitLotDetail, nY + (i * 50));
                Canvas.SetLeft(lbl_KitLotDetail, 950);
            }

            // The canvas height is recalculated so the printed visual includes the last barcode
            // row plus a 50 margin.
            Canvas_PreRunReport.Height = UITool.GetBottomOfCanvasElement(Canvas_PreRunReport) + 50;
            try
            {
                // The canvas is printed only when the dialog returns true; a cancel prints
                // nothing. Any exception from the dialog or the print is shown in a message box
                // instead of propagating.
                PrintDialog printDialog = new PrintDialog();
                bool? isPrint = printDialog.ShowDialog();
                if(isPrint == true)
                {
                    printDialog.PrintVisual(Canvas_PreRunReport, "Print Report");
                }

            }
            catch (Exception ex)
            {
                // Shows the print error with a stop icon and the "Print Report" caption.
                System.Windows.MessageBox.Show(ex.Message, "Print Report",
                     MessageBoxButton.OK, MessageBoxImage.Stop);
            }

        }

        private void btn_AZoneSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving is handed entirely to ScreenManager.SaveSettings; this page passes it
            // nothing.
            ScreenManager.SaveSettings();
        }
    }
}
