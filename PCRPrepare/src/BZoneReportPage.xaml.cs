using PLCCommunicateTool;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PCRPrepare
{
    public partial class BZoneReportPage : Page
    {
        /// <summary>
        /// Only loads the XAML-defined controls; nothing is drawn on the report canvas until
        /// SetReportData is called.
        /// </summary>
        public BZoneReportPage(ScreenManager.BPageType bPageType,List<Canvas> ReactionSettingCanvas, Canvas SampleSetting,Canvas TipSetting,Canvas TraySetting,Canvas ELERSetting,Canvas PreMixMeasure)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only: the value is not stored, and assigning it only updates the AZone CSV button
        /// through SwitchToMode. SetReportData chooses its sections from
        /// ScreenManager.BPageCurrentType, not from this value.
        /// </summary>
        public  ScreenManager.BPageType PageType
        {
            set
            {
                SwitchToMode(value);
            }
        }

        
        /// <summary>
        /// Builds the whole report in one pass with absolute Canvas.SetTop and Canvas.SetLeft
        /// coordinates. Table rows are a fixed 50 units high and columns a fixed 150, 300 or 400
        /// wide, so any new row or column has to be fitted into these numbers by hand.
        /// SampleSetting, TipSetting, TraySetting and ELERSetting are rendered into images, while
        /// PreMixMeasure is only tested for having been laid out.
        /// </summary>
        public void SetReportData(List<Canvas> ReactionSettingCanvas,Canvas SampleSetting,Canvas TipSetting,Canvas TraySetting,Canvas ELERSetting,Canvas PreMixMeasure)
        {
            // Clearing first lets the method run again without stacking a second report on top of
            // the first. It also detaches the shared BzoneReport images added further down, which
            // WPF needs before they can be added to a panel again, because an element can have
            // only one parent.
            Canvas_FinalReport.Children.Clear();

            // Incremented only when a numbered section is actually drawn, so the numbers stay
            // consecutive; with Serial_Dilute the assay setup section is skipped and Sample
            // Information becomes section 1.
            int TitleNumber = 1;

            // The AZone part uses fixed coordinates from the top of the canvas, so it has to be
            // drawn before every BZone section, which are placed relative to what is already
            // there.
            if (ScreenManager.BPageCurrentType == ScreenManager.BPageType.ELER|| ScreenManager.BPageCurrentType == ScreenManager.BPageType.Constant_Dilute)
            {
                if (ProcessMonitor.isOptics == true)
                {
                    // Provisional height so the rows fit while they are added: 8 samples with
                    // optics give 800 + 8 * 50 * 2 + 50 = 1650, one 50-unit row per sample in each
                    // of the barcode and optics tables. Both endings of the method later overwrite
                    // it with a measured height.
                    Canvas_FinalReport.Height = 800 + ProcessMonitor.TotalSampleNumber * 50 * 2 + 50;

                }
                else
                {
                    // Without optics only the barcode table grows with the sample count: 8 samples
                    // give 800 + 400 = 1200.
                    Canvas_FinalReport.Height = 800 + ProcessMonitor.TotalSampleNumber * 50;
                }

                // The heading sits at the top of the canvas; no Width or Height is set, so its
                // size follows its text.
                Label R1 = new Label()
                {

                    Content = "AZone Run Information",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(2)
                };
                Canvas_FinalReport.Children.Add(R1);
                Canvas.SetTop(R1, 10);
                Canvas.SetLeft(R1, 500);
                // The run summary is a two-column table: a 300-wide caption at left 0 and its
                // value at left 300, one row every 50 units from top 70 down to top 420. Every
                // second row (Sample Volume, DNase, Elution Buffer, SampleNumber) gets the shared
                // background brush on both cells to stripe the table.
                Label R2 = new Label()
                {
                    Content = "Program Code",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R2);
                Canvas.SetTop(R2, 70);
                Canvas.SetLeft(R2, 0);
                Label R3 = new Label()
                {
                    Content = ProcessMonitor.ProgramName,
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R3);
                Canvas.SetTop(R3, 70);
                Canvas.SetLeft(R3, 300);

                Label R4 = new Label()
                {
                    Content = "Sample Volume",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFDEEBF7"),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                };
                Canvas_FinalReport.Children.Add(R4);
                Canvas.SetTop(R4, 120);
                Canvas.SetLeft(R4, 0);
                // SampleVolume is set as the content directly, so WPF displays its text form, with
                // no unit or formatting added here.
                Label R5 = new Label()
                {
                    Content = ProcessMonitor.SampleVolume,
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFDEEBF7"),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center

                };
                Canvas_FinalReport.Children.Add(R5);
                Canvas.SetTop(R5, 120);
                Canvas.SetLeft(R5, 300);
                Label R6 = new Label()
                {
                    Content = "Elution Volume",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R6);
                Canvas.SetTop(R6, 170);
                Canvas.SetLeft(R6, 0);
                Label R7 = new Label()
                {
                    Content = ProcessMonitor.ElutionVolume,
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R7);
                Canvas.SetTop(R7, 170);
                Canvas.SetLeft(R7, 300);

                Label R12 = new Label()
                {
                    Content = "DNase",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFDEEBF7"),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R12);
                Canvas.SetTop(R12, 220);
                Canvas.SetLeft(R12, 0);
                // True gives "Yes"; anything else gives "N/A" rather than "No". The internal
                // control and optics rows below follow the same rule.
                Label R13 = new Label()
                {
                    Content = ProcessMonitor.isDNase == true ? "Yes" : "N/A",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFDEEBF7"),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R13);
                Canvas.SetTop(R13, 220);
                Canvas.SetLeft(R13, 300);

                Label R18 = new Label()
                {
                    Content = "InternalControl",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R18);
                Canvas.SetTop(R18, 270);
                Canvas.SetLeft(R18, 0);
                Label R19 = new Label()
                {
                    Content = ProcessMonitor.isInternalControl == true ? "Yes" : "N/A",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R19);
                Canvas.SetTop(R19, 270);
                Canvas.SetLeft(R19, 300);
                Label R16 = new Label()
                {
                    Content = "Elution Buffer",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFDEEBF7"),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center

                };
                Canvas_FinalReport.Children.Add(R16);
                Canvas.SetTop(R16, 320);
                Canvas.SetLeft(R16, 0);
                Label R17 = new Label()
                {
                    Content = ProcessMonitor.ElutionBuffer,
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFDEEBF7"),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center

                };
                Canvas_FinalReport.Children.Add(R17);
                Canvas.SetTop(R17, 320);
                Canvas.SetLeft(R17, 300);

                Label R10 = new Label()
                {
                    Content = "Optics",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R10);
                Canvas.SetTop(R10, 370);
                Canvas.SetLeft(R10, 0);
                Label R11 = new Label()
                {
                    Content = ProcessMonitor.isOptics == true ? "Yes" : "N/A",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center

                };
                Canvas_FinalReport.Children.Add(R11);
                Canvas.SetTop(R11, 370);
                Canvas.SetLeft(R11, 300);

                Label R14 = new Label()
                {
                    Content = "SampleNumber",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFDEEBF7"),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R14);
                Canvas.SetTop(R14, 420);
                Canvas.SetLeft(R14, 0);
                Label R15 = new Label()
                {
                    Content = ProcessMonitor.TotalSampleNumber,
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 300,
                    Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFDEEBF7"),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R15);
                Canvas.SetTop(R15, 420);
                Canvas.SetLeft(R15, 300);

                // The barcode section starts at a fixed top of 550, leaving a gap under the last
                // summary row, which ends at 470.
                Label R20 = new Label()
                {
                    Content = "Barcode record",
                    FontSize = 30,
                    FontWeight= FontWeights.Bold
                };
                Canvas_FinalReport.Children.Add(R20);
                Canvas.SetTop(R20, 550);
                Canvas.SetLeft(R20, 0);

                // Header row of the barcode table at top 600: a 150-wide position column at left
                // 0, then three 400-wide columns at lefts 150, 550 and 950.
                Label R21 = new Label()
                {
                    Content = "Position",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 150,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R21);
                Canvas.SetTop(R21, 600);
                Canvas.SetLeft(R21, 0);
                // The header depends only on the first sample: a non-null, non-empty SampleBarcode
                // there selects the sample barcode column, otherwise primary tube barcodes are
                // listed. SampleSourceData.Members must therefore hold at least one entry even
                // before the loop runs.
                Label R22 = new Label();
                if (SampleSourceData.Members[0].SampleBarcode!=null&&SampleSourceData.Members[0].SampleBarcode!="")
                {
                    R22.Content = "Sample Barcode";
                }
                else
                {
                    R22.Content = "Primary Tube Barcode";
                }
                    
                R22.FontSize = 30;
                R22.BorderBrush = Brushes.Black;
                R22.BorderThickness = new Thickness(1.5);
                R22.Height = 50;
                R22.Width = 400;
                R22.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;

                Canvas_FinalReport.Children.Add(R22);
                Canvas.SetTop(R22, 600);
                Canvas.SetLeft(R22, 150);
                Label R23 = new Label()
                {
                    Content = "Elution Barcode",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 400,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R23);
                Canvas.SetTop(R23, 600);
                Canvas.SetLeft(R23, 550);

                Label R24 = new Label()
                {
                    Content = "Kit lot Barcode",
                    FontSize = 30,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1.5),
                    Height = 50,
                    Width = 400,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                };
                Canvas_FinalReport.Children.Add(R24);
                Canvas.SetTop(R24, 600);
                Canvas.SetLeft(R24, 950);

                // Data rows start right under the header (600 + 50). bottomY stays 0 when there
                // are no samples, which puts the optics heading at top 0.
                int startHeight = 650;
                int bottomY = 0; 

                // One row per sample, indexed 0 to TotalSampleNumber - 1 into Members, so Members
                // needs at least TotalSampleNumber entries. Row i sits at 650 + i * 50.
                for (int i = 0; i < ProcessMonitor.TotalSampleNumber; i++)
                {
                    Label R25 = new Label()
                    {
                        Content = (i + 1).ToString(),
                        FontSize = 30,
                        BorderBrush = Brushes.Black,
                        BorderThickness = new Thickness(1),
                        Height = 50,
                        Width = 150,
                        HorizontalContentAlignment=System.Windows.HorizontalAlignment.Center
                    };
                    Canvas_FinalReport.Children.Add(R25);
                    Canvas.SetTop(R25, startHeight + i * 50);
                    Canvas.SetLeft(R25, 0);

                    Label R26 = new Label();
                    // The column choice re-reads Members[0] rather than the current member, so
                    // every row uses the same barcode kind as the header, even where that member's
                    // value is empty.
                    if (SampleSourceData.Members[0].SampleBarcode != null && SampleSourceData.Members[0].SampleBarcode != "")
                    {
                        R26.Content = SampleSourceData.Members[i].SampleBarcode;
                    }
                    else
                    {
                        R26.Content = SampleSourceData.Members[i].BloodTubeBarcode;
                    }
                    R26.FontSize = 30;
                    R26.BorderBrush = Brushes.Black;
                    R26.BorderThickness = new Thickness(1);
                    R26.Height = 50;
                    R26.Width = 400;
                    R26.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    Canvas_FinalReport.Children.Add(R26);
                    Canvas.SetTop(R26, startHeight + i * 50);
                    Canvas.SetLeft(R26, 150);
                    Label R27 = new Label()
                    {
                        Content = SampleSourceData.Members[i].ElutionBarcode,
                        FontSize = 30,
                        BorderBrush = Brushes.Black,
                        BorderThickness = new Thickness(1),
                        Height = 50,
                        Width = 400,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                    };
                    Canvas_FinalReport.Children.Add(R27);
                    Canvas.SetTop(R27, startHeight + i * 50);
                    Canvas.SetLeft(R27, 550);

                    // The kit lot barcode is one value for the whole run, repeated in every row.
                    Label R28 = new Label()
                    {
                        Content = SampleSourceData.KitBarcode,
                        FontSize = 30,
                        BorderBrush = Brushes.Black,
                        BorderThickness = new Thickness(1),
                        Height = 50,
                        Width = 400,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                    };
                    Canvas_FinalReport.Children.Add(R28);
                    Canvas.SetTop(R28, startHeight + i * 50);
                    Canvas.SetLeft(R28, 950);

                    // Overwritten on each pass, so after the loop it lies 100 below the top of the
                    // last row, 50 below its bottom: with 3 samples the last row is at 750 and
                    // bottomY is 850.
                    bottomY = startHeight + i * 50+100;
                }
                // The optics table follows the barcode table: heading at bottomY, header row at
                // bottomY + 50 and data rows from bottomY + 100, with the same column lefts as the
                // barcode table.
                if(ProcessMonitor.isOptics==true)
                {
                    Label R29 = new Label()
                    {
                        Content = "Optic Measure Data",
                        FontSize = 30,
                        FontWeight= FontWeights.Bold,
                    };
                    Canvas_FinalReport.Children.Add(R29);
                    Canvas.SetTop(R29, bottomY);
                    Canvas.SetLeft(R29, 0);

                    Label R30 = new Label()
                    {
                        Content = "Position",
                        FontSize = 30,
                        BorderBrush = Brushes.Black,
                        BorderThickness = new Thickness(1.5),
                        Height = 50,
                        Width = 150,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                    };
                    Canvas_FinalReport.Children.Add(R30);
                    Canvas.SetTop(R30, bottomY+50);
                    Canvas.SetLeft(R30, 0);
                    Label R31 = new Label()
                    {
                        Content = "Concentration(ng/ul)",
                        FontSize = 30,
                        BorderBrush = Brushes.Black,
                        BorderThickness = new Thickness(1.5),
                        Height = 50,
                        Width = 400,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                    };
                    Canvas_FinalReport.Children.Add(R31);
                    Canvas.SetTop(R31, bottomY + 50);
                    Canvas.SetLeft(R31, 150);
                    Label R32 = new Label()
                    {
                        Content = "260/280",
                        FontSize = 30,
                        BorderBrush = Brushes.Black,
                        BorderThickness = new Thickness(1.5),
                        Height = 50,
                        Width = 400,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                    };
                    Canvas_FinalReport.Children.Add(R32);
                    Canvas.SetTop(R32, bottomY + 50);
                    Canvas.SetLeft(R32, 550);

                    Label R33 = new Label()
                    {
                        Content = "260/230",
                        FontSize = 30,
                        BorderBrush = Brushes.Black,
                        BorderThickness = new Thickness(1.5),
                        Height = 50,
                        Width = 400,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                    };
                    Canvas_FinalReport.Children.Add(R33);
                    Canvas.SetTop(R33, bottomY + 50);
                    Canvas.SetLeft(R33, 950);

                    int startHeight2 = bottomY + 50+50;

                    // Requested once for all samples. When it returns null, the three value cells
                    // of each row are left empty while the position numbers and borders are still
                    // drawn; when it is not null it is indexed by sample position and must hold
                    // TotalSampleNumber entries.
                    var opticsData = AzoneReport.CollectAZoneOpticsData(ProcessMonitor.TotalSampleNumber);

                    for (int i = 0; i < ProcessMonitor.TotalSampleNumber; i++)
                    {
                        Label R34 = new Label()
                        {
                            Content = (i + 1).ToString(),
                            FontSize = 30,
                            BorderBrush = Brushes.Black,
                            BorderThickness = new Thickness(1),
                            Height = 50,
                            Width = 150,
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                        };
                        Canvas_FinalReport.Children.Add(R34);
                        Canvas.SetTop(R34, startHeight2 + i * 50);
                        Canvas.SetLeft(R34, 0);

                        Label R35 = new Label();
                        if (opticsData!=null)
                        {
                            R35.Content = opticsData[i].SampleConcentration;
                        }
                            
                        R35.FontSize = 30;
                        R35.BorderBrush = Brushes.Black;
                        R35.BorderThickness = new Thickness(1);
                        R35.Height = 50;
                        R35.Width = 400;
                        R35.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        Canvas_FinalReport.Children.Add(R35);
                        Canvas.SetTop(R35, startHeight2 + i * 50);
                        Canvas.SetLeft(R35, 150);

                        Label R36 = new Label();
                        if (opticsData != null)
                        {
                            R36.Content = opticsData[i].Ratio260To280;
                        }

                        R36.FontSize = 30;
                        R36.BorderBrush = Brushes.Black;
                        R36.BorderThickness = new Thickness(1);
                        R36.Height = 50;
                        R36.Width = 400;
                        R36.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        Canvas_FinalReport.Children.Add(R36);
                        Canvas.SetTop(R36, startHeight2 + i * 50);
                        Canvas.SetLeft(R36, 550);
                        Label R37 = new Label();
                        if (opticsData != null)
                        {
                            R37.Content = opticsData[i].Ratio260To230;
                        }

                        R37.FontSize = 30;
                        R37.BorderBrush = Brushes.Black;
                        R37.BorderThickness = new Thickness(1);
                        R37.Height = 50;
                        R37.Width = 400;
                        R37.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        Canvas_FinalReport.Children.Add(R37);
                        Canvas.SetTop(R37, startHeight2 + i * 50);
                        Canvas.SetLeft(R37, 950);
                    }

                }
            }

            // Where the BZone part starts: 50 below the AZone tables for ELER and Constant_Dilute,
            // while for Serial_Dilute it is forced to the top of the canvas.
            double previousBottom = UITool.GetBottomOfCanvasElement(Canvas_FinalReport) + 50;
            if (ScreenManager.BPageCurrentType == ScreenManager.BPageType.Serial_Dilute)
            {
                previousBottom = 0;
            }
            // The BZone heading is not numbered and does not advance TitleNumber; it is centred by
            // hand at left 500, like the AZone heading.
            Label R8 = new Label()
            {
                Content = "BZone Run Information",
                FontSize = 30,
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(2)
            };
            Canvas_FinalReport.Children.Add(R8);
            Canvas.SetTop(R8, previousBottom);
            Canvas.SetLeft(R8, 500);
            
            // Serial_Dilute reports skip the assay setup section and go straight to the sample
            // information.
            if(ScreenManager.BPageCurrentType!=ScreenManager.BPageType.Serial_Dilute)
            {
                // 100 rather than 50 below the BZone heading gives it more space before the first
                // numbered title.
                previousBottom = UITool.GetBottomOfCanvasElement(Canvas_FinalReport) + 100;

                Label ReactSettingTitle = new Label()
                {
                    Content = TitleNumber + ".Assay Setup Information, Total Volume(ul)",
                    FontSize = 30
                };
                TitleNumber++;
                Canvas_FinalReport.Children.Add(ReactSettingTitle);
                Canvas.SetTop(ReactSettingTitle, previousBottom);
                Canvas.SetLeft(ReactSettingTitle, 20);

                // Premix A to D images are taken from BzoneReport in that fixed order, each only
                // when the matching ReactionSettingList entry is enabled, so the list must hold at
                // least four entries.
                List<Image> reactMasterMixSettingImageList = new List<Image>();
                if (BZoneFunctionProcessor.ReactionSettingList[0].isEnable)
                {
                    reactMasterMixSettingImageList.Add(BzoneReport.PremixASetting);
                }
                if (BZoneFunctionProcessor.ReactionSettingList[1].isEnable)
                {
                    reactMasterMixSettingImageList.Add(BzoneReport.PremixBSetting);
                }
                if (BZoneFunctionProcessor.ReactionSettingList[2].isEnable)
                {
                    reactMasterMixSettingImageList.Add(BzoneReport.PremixCSetting);
                }
                if (BZoneFunctionProcessor.ReactionSettingList[3].isEnable)
                {
                    reactMasterMixSettingImageList.Add(BzoneReport.PremixDSetting);
                }
                // Laid out two per row with 5 units between images, in column i % 2 and row i / 2.
                // With three enabled images of width W and height H, the first two sit side by
                // side at top previousBottom + 50 and lefts 20 and W + 25, and the third starts a
                // second row at top previousBottom + H + 55, left 20.
                for (int i = 0; i < reactMasterMixSettingImageList.Count; i++)
                {
                    Canvas_FinalReport.Children.Add(reactMasterMixSettingImageList[i]);
                    int RepeatNumber = i % 2;
                    int times = i / 2;
                    Canvas.SetTop(reactMasterMixSettingImageList[i], previousBottom + reactMasterMixSettingImageList[i].Height * times + 5 * times + 50);
                    Canvas.SetLeft(reactMasterMixSettingImageList[i], reactMasterMixSettingImageList[i].Width * RepeatNumber + 5 * RepeatNumber + 20);

                }
                
            }

            
            
            // Measured after the images, so this section begins 50 below the lowest premix image,
            // or below the BZone heading when no image was added.
            double PreSample = UITool.GetBottomOfCanvasElement(Canvas_FinalReport) + 50;
            Label R9 = new Label()
            {
                Content = TitleNumber + ". Sample Information.",
                FontSize = 30
            };
            TitleNumber++;

            Canvas_FinalReport.Children.Add(R9);
            // The sample setting canvas is copied into a bitmap with UITool.WriteToPng and shown
            // at its rendered size, so the report holds a picture of it, not the live controls.
            Image SampleSettingImage = new Image();
            SampleSettingImage.Source = UITool.WriteToPng(SampleSetting);
            SampleSettingImage.Width = SampleSetting.ActualWidth / 1;
            SampleSettingImage.Height = SampleSetting.ActualHeight / 1;
            Canvas_FinalReport.Children.Add(SampleSettingImage);

            Canvas.SetLeft(R9, 20);
            Canvas.SetTop(R9, PreSample); 
            Canvas.SetLeft(SampleSettingImage, 20);
            Canvas.SetTop(SampleSettingImage, PreSample + 50);

            // The deck layout is three snapshots placed at fixed offsets from this title: the ELER
            // canvas at left 20, top + 80, scaled by 1.6; the tip canvas at left 180, top + 80;
            // and the tray canvas at left 180, top + 430, both scaled by 0.95. They are sized from
            // each canvas's Width and Height, not its ActualWidth and ActualHeight.
            double PreDeck = UITool.GetBottomOfCanvasElement(Canvas_FinalReport) + 50;
            Label DeckTitle = new Label()
            {
                Content = TitleNumber+". Deck Layout Information",
                FontSize = 30
            };
            TitleNumber++;
            Canvas_FinalReport.Children.Add(DeckTitle);
            Canvas.SetTop(DeckTitle, PreDeck);
            Canvas.SetLeft(DeckTitle, 20);


            // Each canvas is made visible for the capture and its earlier Visibility is restored
            // right after, so a canvas currently hidden on its own page still yields a drawn
            // snapshot and the source page looks unchanged afterwards.
            var tipVisibility = TipSetting.Visibility;
            TipSetting.Visibility = Visibility.Visible;
            Image T = new Image();
            T.Source = UITool.WriteToPng(TipSetting);
            T.Width = TipSetting.Width * 0.95;
            T.Height = TipSetting.Height * 0.95;
            Canvas_FinalReport.Children.Add(T);
            Canvas.SetTop(T, PreDeck + 80);
            Canvas.SetLeft(T, 180);
            TipSetting.Visibility = tipVisibility;

            var traySettingVisibility = TraySetting.Visibility;
            TraySetting.Visibility = Visibility.Visible;
            Image TR = new Image();
            TR.Source = UITool.WriteToPng(TraySetting);
            TR.Width = TraySetting.Width * 0.95;
            TR.Height = TraySetting.Height * 0.95;
            Canvas_FinalReport.Children.Add(TR);
            Canvas.SetTop(TR, PreDeck + 430);
            Canvas.SetLeft(TR, 180);
            TraySetting.Visibility = traySettingVisibility;

            var elerSettingVisibility = ELERSetting.Visibility;
            ELERSetting.Visibility = Visibility.Visible;
            Image ELER = new Image();
            ELER.Source = UITool.WriteToPng(ELERSetting);
            ELER.Width = ELERSetting.Width * 1.6;
            ELER.Height = ELERSetting.Height * 1.6;
            Canvas_FinalReport.Children.Add(ELER);
            Canvas.SetTop(ELER, PreDeck + 80);
            Canvas.SetLeft(ELER, 20);
            ELERSetting.Visibility = elerSettingVisibility;

            // Taken after all three snapshots, so the next section starts below whichever of them
            // reaches lowest.
            double previousBottom2 = UITool.GetBottomOfCanvasElement(Canvas_FinalReport) + 50;

            // A PreMixMeasure that was never laid out (ActualWidth 0) drops the premix and run
            // result sections. The canvas height is then set from the lowest element drawn so
            // far.
            if (PreMixMeasure.ActualWidth == 0)
            {
                Canvas_FinalReport.Height = UITool.GetBottomOfCanvasElement(Canvas_FinalReport) + 50;
                
            }
            else
            {
                // TitleNumber continues from the sections above, giving 4 and 5 here when the
                // assay setup section was drawn, and 3 and 4 for Serial_Dilute.
                Label R10 = new Label()
                {
                    Content = TitleNumber + ". Premix Prepare Information",
                    FontSize = 30
                };
                TitleNumber++;

                Canvas_FinalReport.Children.Add(R10);
                Canvas.SetTop(R10, previousBottom2);
                Canvas.SetLeft(R10, 20);

                // The image comes from BzoneReport.MeasureSetting; the PreMixMeasure argument
                // itself is only used for the ActualWidth check above.
                Image MeasureSettingImage = BzoneReport.MeasureSetting;
                Canvas_FinalReport.Children.Add(MeasureSettingImage);
                Canvas.SetTop(MeasureSettingImage, previousBottom2 + 50);
                Canvas.SetLeft(MeasureSettingImage, 20);

                // Result rows are placed from this value: row n, counting from 0, at
                // previousMeasureBottom + 50 + n * 50, directly below the title.
                int previousMeasureBottom = (int)UITool.GetBottomOfCanvasElement(Canvas_FinalReport) + 50;

                Label R11 = new Label()
                {
                    Content = TitleNumber + ". Run Result",
                    FontSize = 30
                };
                TitleNumber++;
                Canvas_FinalReport.Children.Add(R11);
                Canvas.SetTop(R11, previousMeasureBottom);
                Canvas.SetLeft(R11, 20);

                // Starts as 96 false flags and is then replaced by a reference to one of the
                // monitor's arrays, so later lookups go against that array's own length.
                bool[] isNG = new bool[96];
                switch (ScreenManager.BPageCurrentType)
                {
                    case ScreenManager.BPageType.Normal:
                    case ScreenManager.BPageType.ELER:
                    case ScreenManager.BPageType.Constant_Dilute:
                        // Normal, ELER and Constant_Dilute use per-output flags, looked up by
                        // output ordinal below; Serial_Dilute uses per-sample flags, looked up by
                        // the tube's SampleID.
                        isNG = BZoneProcessMonitor.isOutputRunNG;
                        break;
                    case ScreenManager.BPageType.Serial_Dilute:
                        isNG = BZoneProcessMonitor.isSampleRunNG;
                        break;
                }

                // One table row per output tube of every output kit, in kit order and then tube
                // order; tubes not flagged isOutput get no row and do not advance runNow.
                var RunKits = KitManager.GetTargetKits(KitUsage.Output);
                // runNow counts output tubes across all kits. It drives both the row position and,
                // outside Serial_Dilute, the NG index.
                int runNow = 0;
                for (int i = 0; i < RunKits.Count; i++)
                {
                    for (int j = 0; j < RunKits[i].Tubes.Count; j++)
                    {


                        if (RunKits[i].Tubes[j].isOutput == false)
                        {
                            continue;
                        }
                        Label numberLabel = new Label();

                        // The position text uses the tube's slot j within its kit, which also
                        // counts skipped tubes. For rectangular trays the letter comes from j %
                        // CNumber and the number from j / CNumber: with CNumber 12, j = 13 gives
                        // In1 2 and In2 2, and 2 + 64 is the code of 'B', so "B2". The CNumber !=
                        // 0 checks keep the divisions from running with a zero divisor.
                        if (RunKits[i].UseTray.CNumber!= 0 && RunKits[i].UseTray.Shape == TrayShape.Rectangle)
                        {
                            int In1 = j % RunKits[i].UseTray.CNumber + 1;
                            int In2 = j / RunKits[i].UseTray.CNumber + 1;

                            int asciiNumber1 = In1 + 64;
                            

                            numberLabel.Content = ((char)asciiNumber1).ToString() + In2.ToString();
                        }

                        else if (RunKits[i].UseTray.CNumber != 0 && RunKits[i].UseTray.Shape == TrayShape.Circle)
                        {
                            // Circular trays swap the roles: the letter comes from j / CNumber and
                            // the number from j % CNumber, so with CNumber 8, j = 13 gives 'B' and
                            // 6, i.e. "B6".
                            int In1 = j / RunKits[i].UseTray.CNumber + 1;
                            int In2 = j % RunKits[i].UseTray.CNumber + 1;

                            int asciiNumber1 = In1 + 64;


                            numberLabel.Content = ((char)asciiNumber1).ToString() + In2.ToString();
                        }
                        else
                        {
                            // Trays with a CNumber of 0, or of another shape, show the one-based
                            // slot number: j = 13 shows 14.
                            numberLabel.Content = (j + 1);
                        }

                        numberLabel.FontSize = 30;
                        numberLabel.BorderBrush = Brushes.Black;
                        numberLabel.BorderThickness = new Thickness(1.5);
                        numberLabel.Height = 50;
                        numberLabel.Width = 90;
                        numberLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        Canvas_FinalReport.Children.Add(numberLabel);
                        // runNow, not j, sets the row, so rows stay contiguous even when
                        // non-output tubes are skipped.
                        Canvas.SetTop(numberLabel, previousMeasureBottom + runNow * 50 + 50);
                        Canvas.SetLeft(numberLabel, 20);

                        
                        Label runResult = new Label();
                        // Used only for Serial_Dilute, where it indexes isSampleRunNG directly;
                        // the ID must be within that array's length.
                        int sampleID = RunKits[i].Tubes[j].SampleID;
                        switch (ScreenManager.BPageCurrentType)
                        {
                            case ScreenManager.BPageType.Normal:
                            case ScreenManager.BPageType.ELER:
                            case ScreenManager.BPageType.Constant_Dilute:
                                // NTC, PC, NC and standard tubes always report PASS, whatever the
                                // NG flag says. For other tubes the flag is looked up by runNow,
                                // which is the ordinal of the output tube across all kits,
                                // not by j.
                                if (RunKits[i].Tubes[j].isNTC == true || RunKits[i].Tubes[j].isPC == true || RunKits[i].Tubes[j].isNC == true || RunKits[i].Tubes[j].isStandard == true || isNG[runNow] == false)
                                {
                                    runResult.Content = "PASS";
                                    runResult.Foreground = Brushes.Green;
                                }
                                else
                                {
                                    runResult.Content = "NG";
                                    runResult.Foreground = Brushes.Red;
                                }
                                break;
                            case ScreenManager.BPageType.Serial_Dilute:
                                // Unlike the other page types, no control or standard tube is
                                // exempted here: the result follows that sample's flag alone.
                                if (isNG[sampleID] == false)
                                {
                                    runResult.Content = "PASS";
                                    runResult.Foreground = Brushes.Green;
                                }
                                else
                                {
                                    runResult.Content = "NG";
                                    runResult.Foreground = Brushes.Red;
                                }
                                break;
                        }

                        runResult.FontSize = 30;
                        runResult.BorderBrush = Brushes.Black;
                        runResult.BorderThickness = new Thickness(1.5);
                        runResult.Height = 50;
                        runResult.Width = 170;
                        runResult.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        Canvas_FinalReport.Children.Add(runResult);
                        Canvas.SetTop(runResult, previousMeasureBottom + runNow * 50 + 50);
                        Canvas.SetLeft(runResult, 110);

                        // Advanced only after a row is drawn, which keeps the row position and the
                        // NG index in step with the count of output tubes.
                        runNow++;
                    }
                }


                // The final height is measured from the lowest element plus a 50-unit margin and
                // replaces the provisional AZone estimate, so the canvas covers the whole report
                // when it is scrolled or printed.
                Canvas_FinalReport.Height = UITool.GetBottomOfCanvasElement(Canvas_FinalReport) + 50;
            }
        }

        /// <summary>
        /// Mirrors the page types for which SetReportData draws the AZone section: the AZone CSV
        /// button shows for ELER and Constant_Dilute and is collapsed for Normal and Serial_Dilute.
        /// Any other value leaves the button as it is.
        /// </summary>
        private void SwitchToMode(ScreenManager.BPageType value)
        {
            switch (value)
            {
                case ScreenManager.BPageType.Normal:
                    btnSaveAZoneCSVFile.Visibility = Visibility.Collapsed;
                    break;
                case ScreenManager.BPageType.ELER:
                    btnSaveAZoneCSVFile.Visibility = Visibility.Visible;
                    break;
                case ScreenManager.BPageType.Serial_Dilute:
                    btnSaveAZoneCSVFile.Visibility = Visibility.Collapsed;
                    break;
                case ScreenManager.BPageType.Constant_Dilute:
                    btnSaveAZoneCSVFile.Visibility = Visibility.Visible;
                    break;
            }
        }


        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Scrolls the viewer back to the top first, then prints the canvas itself as one visual. A
        /// cancelled or closed dialog yields false through GetValueOrDefault, so nothing is
        /// printed. An exception from the dialog or from printing is shown in a message box instead
        /// of propagating.
        /// </summary>
        private void ButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BZoneFinalReportViewer.ScrollToHome();
                System.Windows.Controls.PrintDialog pDialog = new System.Windows.Controls.PrintDialog();
                if ((bool)pDialog.ShowDialog().GetValueOrDefault())
                {
                    pDialog.PrintVisual(Canvas_FinalReport, "Print Report");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Print Report", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The dialog's result is not checked; a cancelled dialog leaves FileName empty, which the
        /// test below turns into an early return. The BZone CSV is written by
        /// BzoneReport.SaveFinalReportFile from the chosen path.
        /// </summary>
        private void btnSaveCSVFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Excel|*.csv";
            dlg.Title = "Save an CSV File";
            dlg.ShowDialog();

            if (String.IsNullOrEmpty(dlg.FileName))
            {
                return;
            }
            BzoneReport.SaveFinalReportFile(dlg.FileName);
        }

        /// <summary>
        /// Same flow as the BZone save handler, but the file is written by
        /// AzoneReport.SaveFinalReportFile; SwitchToMode shows the button that raises it only for
        /// ELER and Constant_Dilute.
        /// </summary>
        private void btnSaveAZoneCSVFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Excel|*.csv";
            dlg.Title = "Save an CSV File";
            dlg.ShowDialog();

            if (String.IsNullOrEmpty(dlg.FileName))
            {
                return;
            }
            AzoneReport.SaveFinalReportFile(dlg.FileName);
        }
    }
}
