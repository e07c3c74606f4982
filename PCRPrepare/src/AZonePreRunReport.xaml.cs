/*
 * Builds a printable pre-run summary on a WPF canvas and prints it on request. When the page
 * loads, it clears the canvas and lays out a two-column table of run settings read from
 * ProcessMonitor. Below that comes a barcode table with one row per sample, filled from
 * SampleSourceData. Every label is placed with absolute Canvas coordinates. The barcode section's
 * start and the final canvas height are both measured from the lowest element already on the
 * canvas via UITool.GetBottomOfCanvasElement, so the drawing order matters. The print button
 * resets the viewer's scroll position, asks for a printer and sends the canvas to it as one
 * visual.
 */
using PCRPrepare;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace PCRPrepare
{
    /// <summary>
    /// Interaction logic for AZonePreRunReport.xaml
    /// </summary>
    public partial class AZonePreRunReport : Page
    {
        /// <summary>
        /// Display text for the DNase, internal control and optics options: a true flag shows
        /// ENABLE and a false flag shows DISABLE.
        /// </summary>
        const string ENABLE = "Yes";
        const string DISABLE = "N/A";

        /// <summary>
        /// Display text used only for the cooler row, which reads as On/Off rather than Yes/N/A.
        /// </summary>
        const string ISON = "On";
        const string ISOFF = "Off";

        /// <summary>
        /// Holds whatever canvas was last handed to SetRecipeSetting; it stays null until that call
        /// is made.
        /// </summary>
        private Canvas m_RecipeSetting;

        public AZonePreRunReport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set Recipe Setting
        /// </summary>
        /// <param name="canvas"></param>
        public void SetRecipeSetting(Canvas canvas)
        {
            // Only the reference is stored; the canvas is not added to this page's visual tree
            // here.
            this.m_RecipeSetting = canvas;
        }

        /// <summary>
        /// Rebuilds the whole report from the current static values each time the page's Loaded
        /// event runs, so the report reflects ProcessMonitor and SampleSourceData as they are at
        /// load time, not when the page was created.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps a repeated Loaded event from stacking a second set of labels
            // over the first. It is also needed because the later bottom measurements scan every
            // child, so leftover labels would push the barcode section down.
            this.Canvas_PreRunReport.Children.Clear();

            // AZone PreRun Information 
            Label Label_AZoneInfo = new Label();
            // The title sits at top 10, left 500, above the settings table, which starts at top
            // 70.
            Label_AZoneInfo.Content = "AZone PreRun Information";
            Label_AZoneInfo.FontSize = 30;
            Label_AZoneInfo.BorderBrush = Brushes.Black;
            Label_AZoneInfo.BorderThickness = new Thickness(2);
            Canvas_PreRunReport.Children.Add(Label_AZoneInfo);
            Canvas.SetTop(Label_AZoneInfo, 10);
            Canvas.SetLeft(Label_AZoneInfo, 500);

            // program/operator Name 区域信息
            Label Label_PorgramName = new Label();
            // Each settings row is a 300-wide header cell at left 0 and a 300-wide value cell at
            // left 300, both 50 tall, so rows are stepped by exactly 50 and their borders touch:
            // 70, 120, 170 and so on down to the cooler row at 470.
            Label_PorgramName.Content = "Program Code";
            Label_PorgramName.FontSize = 30;
            Label_PorgramName.BorderBrush = Brushes.Black;
            Label_PorgramName.BorderThickness = new Thickness(1.5);
            Label_PorgramName.Height = 50;
            Label_PorgramName.Width = 300;
            Label_PorgramName.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_PorgramName);
            Canvas.SetTop(Label_PorgramName, 70);
            Canvas.SetLeft(Label_PorgramName, 0);

            Label Label_PorgramName_Text = new Label();
            // The raw value is placed as label content with no formatting; a null value leaves the
            // cell blank rather than failing.
            Label_PorgramName_Text.Content = ProcessMonitor.ProgramName;
            Label_PorgramName_Text.FontSize = 30;
            Label_PorgramName_Text.BorderBrush = Brushes.Black;
            Label_PorgramName_Text.BorderThickness = new Thickness(1.5);
            Label_PorgramName_Text.Height = 50;
            Label_PorgramName_Text.Width = 300;
            Label_PorgramName_Text.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_PorgramName_Text);
            Canvas.SetTop(Label_PorgramName_Text, 70);
            Canvas.SetLeft(Label_PorgramName_Text, 300);

            // Sample Voluem 区域信息
            Label Label_SampleVolume = new Label();
            Label_SampleVolume.Content = "Sample Volume";
            Label_SampleVolume.FontSize = 30;
            Label_SampleVolume.BorderBrush = Brushes.Black;
            Label_SampleVolume.BorderThickness = new Thickness(1.5);
            Label_SampleVolume.Height = 50;
            Label_SampleVolume.Width = 300;
            // Every second row, starting with this one, gets the same shaded background on both
            // cells. The shaded rows are sample volume, DNase, elution buffer and sample number;
            // the others keep the default or a transparent background.
            Label_SampleVolume.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            Label_SampleVolume.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_SampleVolume);
            Canvas.SetTop(Label_SampleVolume, 120);
            Canvas.SetLeft(Label_SampleVolume, 0);

            Label Label_SampleVolume_text = new Label();
            // Shown exactly as stored, with no unit appended.
            Label_SampleVolume_text.Content = ProcessMonitor.SampleVolume;
            Label_SampleVolume_text.FontSize = 30;
            Label_SampleVolume_text.BorderBrush = Brushes.Black;
            Label_SampleVolume_text.BorderThickness = new Thickness(1.5);
            Label_SampleVolume_text.Height = 50;
            Label_SampleVolume_text.Width = 300;
            Label_SampleVolume_text.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            Label_SampleVolume_text.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_SampleVolume_text);
            Canvas.SetTop(Label_SampleVolume_text, 120);
            Canvas.SetLeft(Label_SampleVolume_text, 300);

            // ElutionVolume 区域信息
            Label Label_ElutionVolume = new Label();
            Label_ElutionVolume.Content = "Elution Volume";
            Label_ElutionVolume.FontSize = 30;
            Label_ElutionVolume.BorderBrush = Brushes.Black;
            Label_ElutionVolume.BorderThickness = new Thickness(1.5);
            Label_ElutionVolume.Height = 50;
            Label_ElutionVolume.Width = 300;
            Label_ElutionVolume.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_ElutionVolume);
            Canvas.SetTop(Label_ElutionVolume, 170);
            Canvas.SetLeft(Label_ElutionVolume, 0);

            Label Label_ElutionVolume_text = new Label();
            Label_ElutionVolume_text.Content = ProcessMonitor.ElutionVolume;
            Label_ElutionVolume_text.FontSize = 30;
            Label_ElutionVolume_text.BorderBrush = Brushes.Black;
            Label_ElutionVolume_text.BorderThickness = new Thickness(1.5);
            Label_ElutionVolume_text.Height = 50;
            Label_ElutionVolume_text.Width = 300;
            Label_ElutionVolume_text.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_ElutionVolume_text);
            Canvas.SetTop(Label_ElutionVolume_text, 170);
            Canvas.SetLeft(Label_ElutionVolume_text, 300);

            // DNase 区域信息
            Label Label_DNase = new Label();
            Label_DNase.Content = "DNase";
            Label_DNase.FontSize = 30;
            Label_DNase.BorderBrush = Brushes.Black;
            Label_DNase.BorderThickness = new Thickness(1.5);
            Label_DNase.Height = 50;
            Label_DNase.Width = 300;
            Label_DNase.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            Label_DNase.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_DNase);
            Canvas.SetTop(Label_DNase, 220);
            Canvas.SetLeft(Label_DNase, 0);

            Label Label_DNase_text = new Label();
            // The boolean is mapped to "Yes" or "N/A"; the flag's value itself is never shown.
            Label_DNase_text.Content = (ProcessMonitor.isDNase ? ENABLE : DISABLE) ;
            Label_DNase_text.FontSize = 30;
            Label_DNase_text.BorderBrush = Brushes.Black;
            Label_DNase_text.BorderThickness = new Thickness(1.5);
            Label_DNase_text.Height = 50;
            Label_DNase_text.Width = 300;
            Label_DNase_text.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            Label_DNase_text.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_DNase_text);
            Canvas.SetTop(Label_DNase_text, 220);
            Canvas.SetLeft(Label_DNase_text, 300);

            // InternalControl 区域信息
            Label Label_InternalControl = new Label();
            Label_InternalControl.Content = "InternalControl";
            Label_InternalControl.FontSize = 30;
            Label_InternalControl.BorderBrush = Brushes.Black;
            Label_InternalControl.BorderThickness = new Thickness(1.5);
            Label_InternalControl.Height = 50;
            Label_InternalControl.Width = 300;
            Label_InternalControl.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_InternalControl);
            Canvas.SetTop(Label_InternalControl, 270);
            Canvas.SetLeft(Label_InternalControl, 0);

            Label Label_InternalControl_text = new Label();
            Label_InternalControl_text.Content = (ProcessMonitor.isInternalControl ? ENABLE : DISABLE);
            Label_InternalControl_text.FontSize = 30;
            Label_InternalControl_text.BorderBrush = Brushes.Black;
            Label_InternalControl_text.BorderThickness = new Thickness(1.5);
            Label_InternalControl_text.Height = 50;
            Label_InternalControl_text.Width = 300;
            Label_InternalControl_text.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_InternalControl_text);
            Canvas.SetTop(Label_InternalControl_text, 270);
            Canvas.SetLeft(Label_InternalControl_text, 300);

            // Elution Buffer 区域信息
            Label Label_ElutionBuffer = new Label();
            Label_ElutionBuffer.Content = "Elution Buffer";
            Label_ElutionBuffer.FontSize = 30;
            Label_ElutionBuffer.BorderBrush = Brushes.Black;
            Label_ElutionBuffer.BorderThickness = new Thickness(1.5);
            Label_ElutionBuffer.Height = 50;
            Label_ElutionBuffer.Width = 300;
            Label_ElutionBuffer.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            Label_ElutionBuffer.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_ElutionBuffer);
            Canvas.SetTop(Label_ElutionBuffer, 320);
            Canvas.SetLeft(Label_ElutionBuffer, 0);

            Label Label_ElutionBuffer_text = new Label();
            Label_ElutionBuffer_text.Content = ProcessMonitor.ElutionBuffer;
            Label_ElutionBuffer_text.FontSize = 30;
            Label_ElutionBuffer_text.BorderBrush = Brushes.Black;
            Label_ElutionBuffer_text.BorderThickness = new Thickness(1.5);
            Label_ElutionBuffer_text.Height = 50;
            Label_ElutionBuffer_text.Width = 300;
            Label_ElutionBuffer_text.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            Label_ElutionBuffer_text.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_ElutionBuffer_text);
            Canvas.SetTop(Label_ElutionBuffer_text, 320);
            Canvas.SetLeft(Label_ElutionBuffer_text, 300);

            // Optics 区域信息
            Label Label_Optics = new Label();
            Label_Optics.Content = "Optics";
            Label_Optics.FontSize = 30;
            Label_Optics.BorderBrush = Brushes.Black;
            Label_Optics.BorderThickness = new Thickness(1.5);
            Label_Optics.Height = 50;
            Label_Optics.Width = 300;
            Label_Optics.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_Optics);
            Canvas.SetTop(Label_Optics, 370);
            Canvas.SetLeft(Label_Optics, 0);

            Label Label_Optics_text = new Label(); ;
            Label_Optics_text.Content = (ProcessMonitor.isOptics ? ENABLE : DISABLE);
            Label_Optics_text.FontSize = 30;
            Label_Optics_text.BorderBrush = Brushes.Black;
            Label_Optics_text.BorderThickness = new Thickness(1.5);
            Label_Optics_text.Height = 50;
            Label_Optics_text.Width = 300;
            Label_Optics_text.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_Optics_text);
            Canvas.SetTop(Label_Optics_text, 370);
            Canvas.SetLeft(Label_Optics_text, 300);

            // SampleNubmer 区域信息
            Label Label_SampleNumber = new Label();
            Label_SampleNumber.Content = "SampleNumber";
            Label_SampleNumber.FontSize = 30;
            Label_SampleNumber.BorderBrush = Brushes.Black;
            Label_SampleNumber.BorderThickness = new Thickness(1.5);
            Label_SampleNumber.Height = 50;
            Label_SampleNumber.Width = 300;
            Label_SampleNumber.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            Label_SampleNumber.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_SampleNumber);
            Canvas.SetTop(Label_SampleNumber, 420);
            Canvas.SetLeft(Label_SampleNumber, 0);

            Label Label_SampleNumber_text = new Label(); ;
            // This same count later sets how many barcode rows are drawn, so the number shown here
            // matches the row count below.
            Label_SampleNumber_text.Content = ProcessMonitor.TotalSampleNumber;
            Label_SampleNumber_text.FontSize = 30;
            Label_SampleNumber_text.BorderBrush = Brushes.Black;
            Label_SampleNumber_text.BorderThickness = new Thickness(1.5);
            Label_SampleNumber_text.Height = 50;
            Label_SampleNumber_text.Width = 300;
            Label_SampleNumber_text.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDEEBF7");
            Label_SampleNumber_text.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_SampleNumber_text);
            Canvas.SetTop(Label_SampleNumber_text, 420);
            Canvas.SetLeft(Label_SampleNumber_text, 300);

            // Cooler 区域信息
            Label Label_Cooler = new Label();
            Label_Cooler.Content = "Cooler";
            Label_Cooler.FontSize = 30;
            Label_Cooler.BorderBrush = Brushes.Black;
            Label_Cooler.BorderThickness = new Thickness(1.5);
            Label_Cooler.Height = 50;
            Label_Cooler.Width = 300;
            // Set explicitly to transparent, which looks like the unshaded rows above.
            Label_Cooler.Background = Brushes.Transparent;
            Label_Cooler.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_Cooler);
            Canvas.SetTop(Label_Cooler, 470);
            Canvas.SetLeft(Label_Cooler, 0);

            Label Label_Cooler_text = new Label(); ;
            // Uses the On/Off pair instead of Yes/N/A.
            Label_Cooler_text.Content = (ProcessMonitor.isCoolerOn ? ISON: ISOFF);
            Label_Cooler_text.FontSize = 30;
            Label_Cooler_text.BorderBrush = Brushes.Black;
            Label_Cooler_text.BorderThickness = new Thickness(1.5);
            Label_Cooler_text.Height = 50;
            Label_Cooler_text.Width = 300;
            Label_Cooler_text.Background = Brushes.Transparent;
            Label_Cooler_text.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_Cooler_text);
            Canvas.SetTop(Label_Cooler_text, 470);
            Canvas.SetLeft(Label_Cooler_text, 300);


            // Measured after all settings rows are on the canvas, so the barcode section starts 50
            // below the lowest one. If the measurement reports the cooler row's bottom (470 + 50 =
            // 520), the section title lands at 570.
            double bottomOfCanvasPreRunInfo = UITool.GetBottomOfCanvasElement(Canvas_PreRunReport) + 50;

            // 样本条码区域
            Label Label_TipPositionLabel = new Label();
            // The section title is bold with no border, unlike the table cells.
            Label_TipPositionLabel.Content = "Barcode record";
            Label_TipPositionLabel.FontSize = 30;
            Label_TipPositionLabel.FontWeight = FontWeights.Bold;

            Canvas_PreRunReport.Children.Add(Label_TipPositionLabel);
            Canvas.SetTop(Label_TipPositionLabel, bottomOfCanvasPreRunInfo);
            Canvas.SetLeft(Label_TipPositionLabel, 0);

            // 位置 区域信息
            Label Label_TipPosition = new Label();
            Label_TipPosition.Content = "Position";
            Label_TipPosition.FontSize = 30;
            Label_TipPosition.BorderBrush = Brushes.Black;
            Label_TipPosition.BorderThickness = new Thickness(1.5);
            Label_TipPosition.Height = 50;
            Label_TipPosition.Width = 150;
            Label_TipPosition.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_TipPosition);
            // The header row sits 50 below the section title. Its columns run from 0 to 150
            // (position), 150 to 550 (sample or tube barcode), 550 to 950 (elution) and 950 to
            // 1350 (kit); each data row below reuses these left offsets and widths.
            Canvas.SetTop(Label_TipPosition, bottomOfCanvasPreRunInfo + 50);
            Canvas.SetLeft(Label_TipPosition, 0);

            // 样本条码信息
            Label Label_TipNumber = new Label();
            // The column header depends only on the first sample: a non-null, non-empty
            // SampleBarcode gives "Sample Barcode", otherwise "Primary Tube Barcode". Members must
            // contain at least one entry here, because index 0 is read even when the sample count
            // is zero.
            if (SampleSourceData.Members[0].SampleBarcode != null && SampleSourceData.Members[0].SampleBarcode != "")
            {
                Label_TipNumber.Content = "Sample Barcode";
            }
            else
            {
                Label_TipNumber.Content = "Primary Tube Barcode";
            }
            Label_TipNumber.FontSize = 30;
            Label_TipNumber.BorderBrush = Brushes.Black;
            Label_TipNumber.BorderThickness = new Thickness(1.5);
            Label_TipNumber.Height = 50;
            Label_TipNumber.Width = 400;
            Label_TipNumber.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_TipNumber);
            Canvas.SetTop(Label_TipNumber, bottomOfCanvasPreRunInfo + 50);
            Canvas.SetLeft(Label_TipNumber, 150);

            // 洗脱条码信息
            Label Label_ElutionBarcode = new Label();
            Label_ElutionBarcode.Content = "Elution Barcode";
            Label_ElutionBarcode.FontSize = 30;
            Label_ElutionBarcode.BorderBrush = Brushes.Black;
            Label_ElutionBarcode.BorderThickness = new Thickness(1.5);
            Label_ElutionBarcode.Height = 50;
            Label_ElutionBarcode.Width = 400;
            Label_ElutionBarcode.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_ElutionBarcode);
            Canvas.SetTop(Label_ElutionBarcode, bottomOfCanvasPreRunInfo + 50);
            Canvas.SetLeft(Label_ElutionBarcode, 550);

            // 试剂条码信息
            Label Label_KitBarcode = new Label();
            Label_KitBarcode.Content = "Kit lot Barcode";
            Label_KitBarcode.FontSize = 30;
            Label_KitBarcode.BorderBrush = Brushes.Black;
            Label_KitBarcode.BorderThickness = new Thickness(1.5);
            Label_KitBarcode.Height = 50;
            Label_KitBarcode.Width = 400;
            Label_KitBarcode.HorizontalContentAlignment = HorizontalAlignment.Center;

            Canvas_PreRunReport.Children.Add(Label_KitBarcode);
            Canvas.SetTop(Label_KitBarcode, bottomOfCanvasPreRunInfo + 50);
            Canvas.SetLeft(Label_KitBarcode, 950);


            // Measured again after the header row is added, so data rows start 50 below it; the
            // int cast drops any fraction. Continuing the earlier example, a header at 620 with
            // height 50 ends at 670, and the first data row goes at 720.
            int bottomOfCanvasPreTip = (int)UITool.GetBottomOfCanvasElement(Canvas_PreRunReport) + 50;
            // Draws one row per counted sample and reads Members[i] for each, so Members must hold
            // at least TotalSampleNumber entries.
            for (int i = 0; i < ProcessMonitor.TotalSampleNumber; i++)
            {
                Label label_position = new Label();
                // Positions are shown 1-based, so the first sample at index 0 shows as "1".
                label_position.Content = ((i + 1).ToString());
                label_position.FontSize = 30;
                label_position.BorderBrush = Brushes.Black;
                label_position.BorderThickness = new Thickness(1);
                label_position.Height = 50;
                label_position.Width = 150;
                label_position.HorizontalContentAlignment = HorizontalAlignment.Center;

                Canvas_PreRunReport.Children.Add(label_position);
                // Rows are spaced by the 50 label height so their borders touch; for i = 2 the
                // row's top is bottomOfCanvasPreTip + 100.
                Canvas.SetTop(label_position, bottomOfCanvasPreTip + (i * 50));
                Canvas.SetLeft(label_position, 0);

                Label label_sampleBarcode = new Label();
                // The choice is made from Members[0] for every row, not Members[i], so the whole
                // column comes from the same field that the header names. A later sample whose
                // chosen field is empty shows an empty cell.
                if (SampleSourceData.Members[0].SampleBarcode != null && SampleSourceData.Members[0].SampleBarcode != "")
                {
                    label_sampleBarcode.Content = SampleSourceData.Members[i].SampleBarcode;
                }
                else
                {
                    label_sampleBarcode.Content = SampleSourceData.Members[i].BloodTubeBarcode;
                }
                label_sampleBarcode.FontSize = 30;
                label_sampleBarcode.BorderBrush = Brushes.Black;
                label_sampleBarcode.BorderThickness = new Thickness(1);
                label_sampleBarcode.Height = 50;
                label_sampleBarcode.Width = 400;
                label_sampleBarcode.HorizontalContentAlignment = HorizontalAlignment.Center;

                Canvas_PreRunReport.Children.Add(label_sampleBarcode);
                Canvas.SetTop(label_sampleBarcode, bottomOfCanvasPreTip + (i * 50)); ;
                Canvas.SetLeft(label_sampleBarcode, 150);

                Label label_elutionBarcode = new Label();
                // The elution barcode comes from the same sample entry as the position and sample
                // columns in this row.
                label_elutionBarcode.Content = SampleSourceData.Members[i].ElutionBarcode;
                label_elutionBarcode.FontSize = 30;
                label_elutionBarcode.BorderBrush = Brushes.Black;
                label_elutionBarcode.BorderThickness = new Thickness(1);
                label_elutionBarcode.Height = 50;
                label_elutionBarcode.Width = 400;
                label_elutionBarcode.HorizontalContentAlignment = HorizontalAlignment.Center;

                Canvas_PreRunReport.Children.Add(label_elutionBarcode);
                Canvas.SetTop(label_elutionBarcode, bottomOfCanvasPreTip + (i * 50)); ;
                Canvas.SetLeft(label_elutionBarcode, 550);

                Label label_kitBarcode = new Label();
                // A single kit barcode is shared by the run, so the same value repeats on every
                // row.
                label_kitBarcode.Content = SampleSourceData.KitBarcode;
                label_kitBarcode.FontSize = 30;
                label_kitBarcode.BorderBrush = Brushes.Black;
                label_kitBarcode.BorderThickness = new Thickness(1);
                label_kitBarcode.Height = 50;
                label_kitBarcode.Width = 400;
                label_kitBarcode.HorizontalContentAlignment = HorizontalAlignment.Center;

                Canvas_PreRunReport.Children.Add(label_kitBarcode);
                Canvas.SetTop(label_kitBarcode, bottomOfCanvasPreTip + (i * 50)); ;
                Canvas.SetLeft(label_kitBarcode, 950);
            }
            // A WPF Canvas does not size itself to its children, so the height is set explicitly
            // to the lowest element plus a 50 margin. This gives the hosting viewer and the
            // printout the full extent of the table.
            Canvas_PreRunReport.Height = UITool.GetBottomOfCanvasElement(Canvas_PreRunReport) + 50;
        }

        /// <summary>
        /// Prints the report canvas after the user confirms a printer in the standard dialog.
        /// </summary>
        private void Btn_PrintAZonePreRunReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The scroll position is returned to the top-left before the print dialog opens.
                this.PreRunReportViewer.ScrollToHome();

                PrintDialog printDialog = new PrintDialog();
                // ShowDialog returns a nullable bool; both false and null are treated as a cancel
                // and end the handler without printing.
                bool? _bPrintDialog = printDialog.ShowDialog();
                if (_bPrintDialog != true)
                {
                    return;
                }
                // The canvas is sent as one visual, with "Print Report" as the job description
                // shown in the print queue.
                printDialog.PrintVisual(Canvas_PreRunReport, "Print Report");
            }
            catch (Exception ex)
            {
                // Any failure from the dialog or the print call is reported to the user with its
                // message and is not rethrown, so the page stays open and usable.
                MessageBox.Show(ex.Message, "Print Report", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
