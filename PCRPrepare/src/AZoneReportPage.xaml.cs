/*
 * Builds a printable run report page from a CSV file and lets the user print it or save it under a
 * new name. The constructor opens the file through CSVTool, and Page_Loaded later reads every
 * value from it with CSVTool.GetCell, using cell coordinates kept in AzoneReport. Page_Loaded
 * sizes Canvas_FinalReport and fills CanvasSampleData with absolutely placed labels: a barcode
 * table with one row per sample, then an optic measurement table only when the Optics cell reads
 * "Yes". It then fills the named summary labels from the layout. The print handler sends
 * Canvas_FinalReport to a PrintDialog, and the CSV handler passes a chosen path to
 * AzoneReport.SaveFinalReportFile.
 */
namespace PCRPrepare
{
    /// <summary>
    /// Logic for AZoneReportPage.xaml
    /// </summary>
    /// 
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using Microsoft.Win32;

    public partial class AZoneReportPage : Page
    {
        /// <summary>
        /// Background for the header row of each table and for data rows with an odd index (the
        /// 2nd, 4th, … sample). BrushConverter.ConvertFrom returns object, so the result is cast to
        /// SolidColorBrush.
        /// </summary>
        private SolidColorBrush FORM_ROW1_COLOR = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFB7C7E1");
        /// <summary>
        /// Background for data rows with an even index, including the first sample row. Because the
        /// header uses FORM_ROW1_COLOR, the first data row always differs in colour from the header
        /// above it.
        /// </summary>
        private SolidColorBrush FORM_ROW2_COLOR = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFC9D5E8");


        /// <summary>
        /// The CSV file is opened here, before the page is shown, because Page_Loaded reads every
        /// cell through CSVTool and needs a file to be open by then. CSVTool is called through its
        /// type name, so the opened file is not held by this page instance.
        /// </summary>
        public AZoneReportPage(string szFileName)
        {
            InitializeComponent();

            // Any exception thrown while opening the file escapes the constructor, so the page is
            // never created.
            CSVTool.OpenFile(szFileName);

        }

        /// <summary>
        /// Builds the report body in a fixed order, and each table's vertical position depends on
        /// the one before it. The barcode title sits at y=40 and its headers at y=100. Sample rows
        /// start at y=150, and the optics block, if present, starts 50 below the last barcode row.
        /// All rows are 50 high. Columns start 2 units after the previous column ends (0+150→152,
        /// 152+400→554), which leaves thin gaps that show the canvas background.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // int.Parse throws if the sample-number cell is empty or not a whole number, and the
            // exception escapes this Loaded handler. The same count drives both row loops and the
            // canvas height.
            int nSampleNumber = int.Parse(CSVTool.GetCell(AzoneReport.CellSampleNumber));

            // The test is an exact, case-sensitive match, so only the text "Yes" turns on the
            // optics section. The same test is repeated further down and must stay identical, or
            // the height and the content will no longer agree.
            if (CSVTool.GetCell(AzoneReport.CellOptics) == "Yes")
            {
                // Leaves room for the barcode rows, the optics rows, and 150 for the optics title
                // and header. For example, with 8 samples this gives 907 + 8·50·2 + 150 = 1857.
                // Without optics it gives 907 + 8·50 = 1307.
                Canvas_FinalReport.Height = 907 + nSampleNumber * 50 * 2 + 150;
            }
            else
            {
                Canvas_FinalReport.Height = 907 + nSampleNumber * 50;
            }

            // Bold title of the barcode table, placed above its header row. It is added to
            // CanvasSampleData, not to Canvas_FinalReport, so its coordinates are relative to that
            // inner canvas.
            Label lbl_SampleList = new Label();
            lbl_SampleList.Content = "Barcode record";
            lbl_SampleList.FontSize = 30;
            lbl_SampleList.FontWeight = FontWeights.Bold;
            lbl_SampleList.BorderBrush = null;
            CanvasSampleData.Children.Add(lbl_SampleList);
            Canvas.SetTop(lbl_SampleList, 40);
            Canvas.SetLeft(lbl_SampleList, 0);
            /////////////////////////////////////////
            Label lbl_Position = new Label();
            // Header cells share one pattern. Each has size 30 text, no border, the header colour,
            // height 50, centred content and a fixed width. Its x position must match the data
            // column below it.
            lbl_Position.Content = "Position";
            lbl_Position.FontSize = 30;
            lbl_Position.BorderBrush = null;
            lbl_Position.Background = FORM_ROW1_COLOR;
            lbl_Position.Height = 50;
            lbl_Position.Width = 150;
            lbl_Position.HorizontalContentAlignment = HorizontalAlignment.Center;
            CanvasSampleData.Children.Add(lbl_Position);
            Canvas.SetTop(lbl_Position, 100);
            Canvas.SetLeft(lbl_Position, 0);
            /////////////////////////////////////////
            Label lbl_BarcodeNumber = new Label();
            // Only the first sample's barcode cell is checked to pick the column caption. When it
            // is empty, the column is labelled as primary tube barcodes, but the data rows below
            // still read the same sample-barcode cells.
            if (CSVTool.GetCell(AzoneReport.CellSampleBarcode) != "")
            {
                lbl_BarcodeNumber.Content = "Sample Barcode";
            }
            else
            {
                lbl_BarcodeNumber.Content = "Primary Tube Barcode";
            }
            lbl_BarcodeNumber.FontSize = 30;
            lbl_BarcodeNumber.BorderBrush = null;
            lbl_BarcodeNumber.Background = FORM_ROW1_COLOR;
            lbl_BarcodeNumber.Height = 50;
            // The width of 400 sets where the next column starts: 152 + 400 + 2 = 554.
            lbl_BarcodeNumber.Width = 400;
            lbl_BarcodeNumber.HorizontalContentAlignment = HorizontalAlignment.Center;
            CanvasSampleData.Children.Add(lbl_BarcodeNumber);
            Canvas.SetTop(lbl_BarcodeNumber, 100);
            Canvas.SetLeft(lbl_BarcodeNumber, 152);
            /////////////////////////////////////////
            Label lbl_ElutionBarcode = new Label();
            lbl_ElutionBarcode.Content = "Elution Barcode";
            lbl_ElutionBarcode.FontSize = 30;
            lbl_ElutionBarcode.BorderBrush = null;
            lbl_ElutionBarcode.Background = FORM_ROW1_COLOR;
            lbl_ElutionBarcode.Height = 50;
            lbl_ElutionBarcode.Width = 400;
            lbl_ElutionBarcode.HorizontalContentAlignment = HorizontalAlignment.Center;
            CanvasSampleData.Children.Add(lbl_ElutionBarcode);
            Canvas.SetTop(lbl_ElutionBarcode, 100);
            Canvas.SetLeft(lbl_ElutionBarcode, 554);
            /////////////////////////////////////////
            int nStartLine = 150;                                                   // Y start position
            // i is declared outside the loops because both tables use it. nPos carries the y
            // position where the optics section begins.
            int i, nPos = 0;

            // Adds one row per sample, numbered from 1. If the sample count is zero or negative,
            // no rows are added and nPos keeps its initial 0.
            for (i = 0; i < nSampleNumber; i++)
            {
                Label lbl_IDFigure = new Label();
                lbl_IDFigure.Content = (i + 1).ToString();
                lbl_IDFigure.FontSize = 30;
                lbl_IDFigure.BorderBrush = null;
                // Alternating colours come from the parity of i. The condition is repeated for
                // every cell in the row, so all cells of one row share a colour.
                if (i % 2 != 0)
                {
                    lbl_IDFigure.Background = FORM_ROW1_COLOR;
                }
                else
                {
                    lbl_IDFigure.Background = FORM_ROW2_COLOR;
                }
                lbl_IDFigure.Height = 50;
                lbl_IDFigure.Width = 150;
                lbl_IDFigure.HorizontalContentAlignment = HorizontalAlignment.Center;
                CanvasSampleData.Children.Add(lbl_IDFigure);
                // Row i sits at 150 + i·50. For example, the third sample (i=2) is placed at
                // y=250.
                Canvas.SetTop(lbl_IDFigure, nStartLine + i * 50);
                Canvas.SetLeft(lbl_IDFigure, 0);
                /////////////////////////////////////////
                Label lbl_Barcode = new Label();
                // Per-sample values are addressed by adding i to the first coordinate of the base
                // cell and keeping the second coordinate fixed. This means sample i is read i
                // positions past the first sample along that coordinate.
                lbl_Barcode.Content = CSVTool.GetCell(new int[] { AzoneReport.CellSampleBarcode[0] + i, AzoneReport.CellSampleBarcode[1] });
                lbl_Barcode.FontSize = 30;
                lbl_Barcode.BorderBrush = null;
                if (i % 2 != 0)
                {
                    lbl_Barcode.Background = FORM_ROW1_COLOR;
                }
                else
                {
                    lbl_Barcode.Background = FORM_ROW2_COLOR;
                }
                lbl_Barcode.Height = 50;
                lbl_Barcode.Width = 400;
                lbl_Barcode.HorizontalContentAlignment = HorizontalAlignment.Center;
                CanvasSampleData.Children.Add(lbl_Barcode);
                Canvas.SetTop(lbl_Barcode, nStartLine + i * 50);
                Canvas.SetLeft(lbl_Barcode, 152);
                /////////////////////////////////////////
                Label lbl_ElutionBarcode2 = new Label();
                // Elution barcodes follow the same addressing, starting from their own base cell.
                lbl_ElutionBarcode2.Content = CSVTool.GetCell(new int[] { AzoneReport.CellElutionBarcode[0] + i, AzoneReport.CellElutionBarcode[1] });
                lbl_ElutionBarcode2.FontSize = 30;
                lbl_ElutionBarcode2.BorderBrush = null;
                if (i % 2 != 0)
                {
                    lbl_ElutionBarcode2.Background = FORM_ROW1_COLOR;
                }
                else
                {
                    lbl_ElutionBarcode2.Background = FORM_ROW2_COLOR;
                }
                lbl_ElutionBarcode2.Height = 50;
                lbl_ElutionBarcode2.Width = 400;
                lbl_ElutionBarcode2.HorizontalContentAlignment = HorizontalAlignment.Center;
                CanvasSampleData.Children.Add(lbl_ElutionBarcode2);
                Canvas.SetTop(lbl_ElutionBarcode2, nStartLine + i * 50);
                Canvas.SetLeft(lbl_ElutionBarcode2, 554);

                // After the last pass (i = n−1), this becomes 150 + (n−1)·50 + 100. For example,
                // with n=8 it is 600, which is 50 below the bottom of the last row at 550.
                nPos = nStartLine + i * 50 + 100;                              // Position parameters for subsequent data
            }


            /////////////////////////////////////////////////
            if (CSVTool.GetCell(AzoneReport.CellOptics) == "Yes")
            {
                // Optics title, placed at nPos. Its header row goes at nPos+50, and its data rows
                // start at nPos+100.
                Label lbl_OpticData = new Label();
                lbl_OpticData.Content = "Optic Measure Data";
                lbl_OpticData.FontSize = 30;
                lbl_OpticData.FontWeight = FontWeights.Bold;
                CanvasSampleData.Children.Add(lbl_OpticData);
                Canvas.SetTop(lbl_OpticData, nPos);
                Canvas.SetLeft(lbl_OpticData, 0);
                /////////////////////////////////////////
                Label lbl_OpticPosition = new Label();
                lbl_OpticPosition.Content = "Position";
                lbl_OpticPosition.FontSize = 30;
                lbl_OpticPosition.BorderBrush = null;
                lbl_OpticPosition.Background = FORM_ROW1_COLOR;
                lbl_OpticPosition.Height = 50;
                lbl_OpticPosition.Width = 150;
                lbl_OpticPosition.HorizontalContentAlignment = HorizontalAlignment.Center;
                CanvasSampleData.Children.Add(lbl_OpticPosition);
                // The optics header row keeps the first two column positions of the barcode table.
                // After that it adds 200-wide columns at 554, 756, 958, 1160 and 1362, each 2
                // after the previous one ends. The rightmost column ends at 1562.
                Canvas.SetTop(lbl_OpticPosition, nPos + 50);
                Canvas.SetLeft(lbl_OpticPosition, 0);
                /////////////////////////////////////////
                Label lbl_SampleConcentration = new Label();
                lbl_SampleConcentration.Content = "Concentration(ng/ul)";
                lbl_SampleConcentration.FontSize = 30;
                lbl_SampleConcentration.BorderBrush = null;
                lbl_SampleConcentration.Background = FORM_ROW1_COLOR;
                lbl_SampleConcentration.Height = 50;
                lbl_SampleConcentration.Width = 400;
                lbl_SampleConcentration.HorizontalContentAlignment = HorizontalAlignment.Center;
                CanvasSampleData.Children.Add(lbl_SampleConcentration);
                Canvas.SetTop(lbl_SampleConcentration, nPos + 50);
                Canvas.SetLeft(lbl_SampleConcentration, 152);
                /////////////////////////////////////////
                Label lbl_ODRatio260To280 = new Label();
                lbl_ODRatio260To280.Content = "260/280";
                lbl_ODRatio260To280.FontSize = 30;
                lbl_ODRatio260To280.BorderBrush = null;
                lbl_ODRatio260To280.Background = FORM_ROW1_COLOR;
                lbl_ODRatio260To280.Height = 50;
                lbl_ODRatio260To280.Width = 200;
                lbl_ODRatio260To280.HorizontalContentAlignment = HorizontalAlignment.Center;
                CanvasSampleData.Children.Add(lbl_ODRatio260To280);
                Canvas.SetTop(lbl_ODRatio260To280, nPos + 50);
                // The five 200-wide columns show the two ratios and then the three absorbance
                // values. Each has a matching data column at the same x position in the loop
                // below.
                Canvas.SetLeft(lbl_ODRatio260To280, 554);
                /////////////////////////////////////////
                Label lbl_ODRatio = new Label();
                lbl_ODRatio.Content = "260/230";
                lbl_ODRatio.FontSize = 30;
                lbl_ODRatio.BorderBrush = null;
                lbl_ODRatio.Background = FORM_ROW1_COLOR;
                lbl_ODRatio.Height = 50;
                lbl_ODRatio.Width = 200;
                lbl_ODRatio.HorizontalContentAlignment = HorizontalAlignment.Center;
                CanvasSampleData.Children.Add(lbl_ODRatio);
                Canvas.SetTop(lbl_ODRatio, nPos + 50);
                Canvas.SetLeft(lbl_ODRatio, 756);
                /////////////////////////////////////////
                Label lbl_ODValue1 = new Label();
                lbl_ODValue1.Content = "A260";
                lbl_ODValue1.FontSize = 30;
                lbl_ODValue1.BorderBrush = null;
                lbl_ODValue1.Background = FORM_ROW1_COLOR;
                lbl_ODValue1.Height = 50;
                lbl_ODValue1.Width = 200;
                lbl_ODValue1.HorizontalContentAlignment = HorizontalAlignment.Center;
                CanvasSampleData.Children.Add(lbl_ODValue1);
                Canvas.SetTop(lbl_ODValue1, nPos + 50);
                Canvas.SetLeft(lbl_ODValue1, 958);
                /////////////////////////////////////////
                Label lbl_ODValue2 = new Label();
                lbl_ODValue2.Content = "A280";
                lbl_ODValue2.FontSize = 30;
                lbl_ODValue2.BorderBrush = null;
                lbl_ODValue2.Background = FORM_ROW1_COLOR;
                lbl_ODValue2.Height = 50;
                lbl_ODValue2.Width = 200;
                lbl_ODValue2.HorizontalContentAlignment = HorizontalAlignment.Center;
                CanvasSampleData.Children.Add(lbl_ODValue2);
                Canvas.SetTop(lbl_ODValue2, nPos + 50);
                Canvas.SetLeft(lbl_ODValue2, 1160);
                /////////////////////////////////////////
                Label lbl_ODValue3 = new Label();
                lbl_ODValue3.Content = "A230";
                lbl_ODValue3.FontSize = 30;
                lbl_ODValue3.BorderBrush = null;
                lbl_ODValue3.Background = FORM_ROW1_COLOR;
                lbl_ODValue3.Height = 50;
                lbl_ODValue3.Width = 200;
                lbl_ODValue3.HorizontalContentAlignment = HorizontalAlignment.Center;
                CanvasSampleData.Children.Add(lbl_ODValue3);
                Canvas.SetTop(lbl_ODValue3, nPos + 50);
                Canvas.SetLeft(lbl_ODValue3, 1362);
                                                                                /////////////////////////////////////////
                nPos = nPos + 50 + 50;                                         // Position parameters for subsequent data

                // The loop variable i is reset and reused here. Rows are placed from the advanced
                // nPos. For example, with 8 samples the title is at 600, the header at 650 and
                // data rows from 700 to 1050. The last row ends at 1100.
                for (i = 0; i < nSampleNumber; i++)
                {
                    // Sample numbers repeat here, so each optics row can be matched to the barcode
                    // row with the same number.
                    Label lbl_IDFigure2 = new Label();
                    lbl_IDFigure2.Content = (i + 1).ToString();
                    lbl_IDFigure2.FontSize = 30;
                    lbl_IDFigure2.BorderBrush = null;
                    if (i % 2 != 0)
                    {
                        lbl_IDFigure2.Background = FORM_ROW1_COLOR;
                    }
                    else
                    {
                        lbl_IDFigure2.Background = FORM_ROW2_COLOR;
                    }
                    lbl_IDFigure2.Height = 50;
                    lbl_IDFigure2.Width = 150;
                    lbl_IDFigure2.HorizontalContentAlignment = HorizontalAlignment.Center;
                    CanvasSampleData.Children.Add(lbl_IDFigure2);
                    Canvas.SetTop(lbl_IDFigure2, nPos + i * 50);
                    Canvas.SetLeft(lbl_IDFigure2, 0);
                    /////////////////////////////////////////
                    Label lbl_SampleConcentration2 = new Label();
                    // Each measurement column reads from its own base cell in AzoneReport and is
                    // offset by i along the first coordinate, as the barcode columns are. The text
                    // is shown exactly as stored in the CSV, with no number formatting.
                    lbl_SampleConcentration2.Content = CSVTool.GetCell(new int[] { AzoneReport.CellSampleConcentration[0] + i, AzoneReport.CellSampleConcentration[1] });
                    lbl_SampleConcentration2.FontSize = 30;
                    lbl_SampleConcentration2.BorderBrush = null;
                    if (i % 2 != 0)
                    {
                        lbl_SampleConcentration2.Background = FORM_ROW1_COLOR;
                    }
                    else
                    {
                        lbl_SampleConcentration2.Background = FORM_ROW2_COLOR;
                    }
                    lbl_SampleConcentration2.Height = 50;
                    lbl_SampleConcentration2.Width = 400;
                    lbl_SampleConcentration2.HorizontalContentAlignment = HorizontalAlignment.Center;
                    CanvasSampleData.Children.Add(lbl_SampleConcentration2);
                    Canvas.SetTop(lbl_SampleConcentration2, nPos + i * 50);
                    Canvas.SetLeft(lbl_SampleConcentration2, 152);
                    /////////////////////////////////////////
                    Label lbl_ODRatio260To280_2 = new Label();
                    // The column captioned 260/280 is read from the CellRatio260To280 base cell.
                    lbl_ODRatio260To280_2.Content = CSVTool.GetCell(new int[] { AzoneReport.CellRatio260To280[0] + i, AzoneReport.CellRatio260To280[1] });
                    lbl_ODRatio260To280_2.FontSize = 30;
                    lbl_ODRatio260To280_2.BorderBrush = null;
                    if (i % 2 != 0)
                    {
                        lbl_ODRatio260To280_2.Background = FORM_ROW1_COLOR;
                    }
                    else
                    {
                        lbl_ODRatio260To280_2.Background = FORM_ROW2_COLOR;
                    }
                    lbl_ODRatio260To280_2.Height = 50;
                    lbl_ODRatio260To280_2.Width = 200;
                    lbl_ODRatio260To280_2.HorizontalContentAlignment = HorizontalAlignment.Center;
                    CanvasSampleData.Children.Add(lbl_ODRatio260To280_2);
                    Canvas.SetTop(lbl_ODRatio260To280_2, nPos + i * 50);
                    Canvas.SetLeft(lbl_ODRatio260To280_2, 554);
                    /////////////////////////////////////////
                    Label lbl_ODRatio2 = new Label();
                    // The column captioned 260/230 is read from the CellRatio260To230 base cell.
                    lbl_ODRatio2.Content = CSVTool.GetCell(new int[] { AzoneReport.CellRatio260To230[0] + i, AzoneReport.CellRatio260To230[1] });
                    lbl_ODRatio2.FontSize = 30;
                    lbl_ODRatio2.BorderBrush = null;
                    if (i % 2 != 0)
                    {
                        lbl_ODRatio2.Background = FORM_ROW1_COLOR;
                    }
                    else
                    {
                        lbl_ODRatio2.Background = FORM_ROW2_COLOR;
                    }
                    lbl_ODRatio2.Height = 50;
                    lbl_ODRatio2.Width = 200;
                    lbl_ODRatio2.HorizontalContentAlignment = HorizontalAlignment.Center;
                    CanvasSampleData.Children.Add(lbl_ODRatio2);
                    Canvas.SetTop(lbl_ODRatio2, nPos + i * 50);
                    Canvas.SetLeft(lbl_ODRatio2, 756);
                    /////////////////////////////////////////
                    Label lbl_ODValue1_2 = new Label();
                    // The A260, A280 and A230 columns read the CellConcentration_260, _280 and
                    // _230 base cells in that order. These must line up with the header positions
                    // 958, 1160 and 1362.
                    lbl_ODValue1_2.Content = CSVTool.GetCell(new int[] { AzoneReport.CellConcentration_260[0] + i, AzoneReport.CellConcentration_260[1] });
                    lbl_ODValue1_2.FontSize = 30;
                    lbl_ODValue1_2.BorderBrush = null;
                    if (i % 2 != 0)
                    {
                        lbl_ODValue1_2.Background = FORM_ROW1_COLOR;
                    }
                    else
                    {
                        lbl_ODValue1_2.Background = FORM_ROW2_COLOR;
                    }
                    lbl_ODValue1_2.Height = 50;
                    lbl_ODValue1_2.Width = 200;
                    lbl_ODValue1_2.HorizontalContentAlignment = HorizontalAlignment.Center;
                    CanvasSampleData.Children.Add(lbl_ODValue1_2);
                    Canvas.SetTop(lbl_ODValue1_2, nPos + i * 50);
                    Canvas.SetLeft(lbl_ODValue1_2, 958);
                    /////////////////////////////////////////
                    Label lbl_ODValue2_2 = new Label();
                    lbl_ODValue2_2.Content = CSVTool.GetCell(new int[] { AzoneReport.CellConcentration_280[0] + i, AzoneReport.CellConcentration_280[1] });
                    lbl_ODValue2_2.FontSize = 30;
                    lbl_ODValue2_2.BorderBrush = null;
                    if (i % 2 != 0)
                    {
                        lbl_ODValue2_2.Background = FORM_ROW1_COLOR;
                    }
                    else
                    {
                        lbl_ODValue2_2.Background = FORM_ROW2_COLOR;
                    }
                    lbl_ODValue2_2.Height = 50;
                    lbl_ODValue2_2.Width = 200;
                    lbl_ODValue2_2.HorizontalContentAlignment = HorizontalAlignment.Center;
                    CanvasSampleData.Children.Add(lbl_ODValue2_2);
                    Canvas.SetTop(lbl_ODValue2_2, nPos + i * 50);
                    Canvas.SetLeft(lbl_ODValue2_2, 1160);
                    /////////////////////////////////////////
                    Label lbl_ODValue3_2 = new Label();
                    lbl_ODValue3_2.Content = CSVTool.GetCell(new int[] { AzoneReport.CellConcentration_230[0] + i, AzoneReport.CellConcentration_230[1] });
                    lbl_ODValue3_2.FontSize = 30;
                    lbl_ODValue3_2.BorderBrush = null;
                    if (i % 2 != 0)
                    {
                        lbl_ODValue3_2.Background = FORM_ROW1_COLOR;
                    }
                    else
                    {
                        lbl_ODValue3_2.Background = FORM_ROW2_COLOR;
                    }
                    lbl_ODValue3_2.Height = 50;
                    lbl_ODValue3_2.Width = 200;
                    lbl_ODValue3_2.HorizontalContentAlignment = HorizontalAlignment.Center;
                    CanvasSampleData.Children.Add(lbl_ODValue3_2);
                    Canvas.SetTop(lbl_ODValue3_2, nPos + i * 50);
                    Canvas.SetLeft(lbl_ODValue3_2, 1362);
                                                                                    /////////////////////////////////////////
                }
            }

            /////////////////////////////////////////
            Dis_UserName.Content = CSVTool.GetCell(AzoneReport.CellUserName);
            // Each summary label above and below shows one fixed cell as raw text.
            // Dis_SampleNumber shows the same cell that was parsed at the start, before parsing.
            Dis_ProgramCode.Content = CSVTool.GetCell(AzoneReport.CellProgramCode);
            Dis_SampleVolume.Content = CSVTool.GetCell(AzoneReport.CellSampleVol);
            Dis_ElutionVolume.Content = CSVTool.GetCell(AzoneReport.CellElutionVol);
            Dis_DNase.Content = CSVTool.GetCell(AzoneReport.CellDNase);
            Dis_InternalControl.Content = CSVTool.GetCell(AzoneReport.CellInternalControl);
            Dis_ElutionBuffer.Content = CSVTool.GetCell(AzoneReport.CellElutionBuffer);
            Dis_LysisTime.Content = CSVTool.GetCell(AzoneReport.CellLysisTime);
            // Shows the raw Optics cell, so any value other than "Yes" appears here while the
            // optics table stays hidden.
            Dis_Optics.Content = CSVTool.GetCell(AzoneReport.CellOptics);
            Dis_SampleNumber.Content = CSVTool.GetCell(AzoneReport.CellSampleNumber);
            Dis_StartTime.Content = CSVTool.GetCell(AzoneReport.CellStartDateTime);
            Dis_EndTime.Content = CSVTool.GetCell(AzoneReport.CellEndDateTime);
            Dis_KitBarcode.Content = CSVTool.GetCell(AzoneReport.CellKitBarcode);

            // The folder is created relative to the process's current working directory. That
            // directory can differ from the executable's folder, depending on how the program was
            // started.
            if (!Directory.Exists(Directory.GetCurrentDirectory() + "\\ReportBackup"))
            {
                Directory.CreateDirectory(Directory.GetCurrentDirectory() + "\\ReportBackup");
            }

            /////////////////////////////////////////
        }

        /// <summary>
        /// Prints Canvas_FinalReport through the system print dialog. Any exception from showing
        /// the dialog or printing is caught and shown in an error message box, so the page stays
        /// open.
        /// </summary>
        private void btnSavePDFFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Scrolls the report viewer back to its top before the canvas is handed to the
                // print dialog.
                AZoneFinalReportViewer.ScrollToHome();

                PrintDialog printDialog = new PrintDialog();
                // ShowDialog returns a nullable bool, so printing happens only for an explicit
                // true. Cancelling or closing the dialog skips it.
                if (printDialog.ShowDialog() == true)
                {
                    // PrintVisual prints only the canvas, not the buttons or the scroll viewer
                    // around it.
                    printDialog.PrintVisual(this.Canvas_FinalReport, "Print Report");				//打印
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown. The stack trace is not kept.
                MessageBox.Show(ex.Message, "Print Report", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Lets the user pick a .csv path and hands it to AzoneReport.SaveFinalReportFile. This
        /// handler does not catch exceptions, so a failure while saving escapes it.
        /// </summary>
        private void btnSaveCSVFile_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Excel|*.csv";            // Filter files by extension
            dlg.Title = "Save an CSV File";
            // The dialog result is not read. Cancelling is detected by FileName staying empty,
            // because no starting file name is set.
            dlg.ShowDialog();

            // If the file name is not an empty string open it for saving.
            if (dlg.FileName == "")
                return;

            // Receives the full path chosen in the dialog. Whether an existing file is replaced is
            // decided by that method together with the dialog's overwrite prompt.
            AzoneReport.SaveFinalReportFile(dlg.FileName);

        }

    }
}
