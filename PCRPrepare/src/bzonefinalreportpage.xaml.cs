/*
 * Shows a B Zone run report read from a CSV file as a WPF page built entirely in code. The
 * constructor opens the file through the static CSVTool and checks its title cell. Page_Loaded
 * then reads further cells from that same open file, so no other file may be opened through
 * CSVTool between construction and load. It places a run header, a sample table of up to 48
 * entries and an output table of up to 192 entries as absolutely positioned labels on
 * Canvas_FinalReport. Each section is stacked below the lowest element already placed, and the
 * canvas is finally stretched to fit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCRPrepare
{
    /// <summary>
    /// BZoneFinalReportPage.xaml 的交互逻辑
    /// </summary>
    public partial class BZoneFinalReportPage : Page
    {
        /// <summary>
        /// Set by the constructor from the title check. Page_Loaded draws nothing while it is
        /// false, so a rejected file leaves the canvas empty.
        /// </summary>
        bool m_isFileOK = false;
        public BZoneFinalReportPage(string szFileName)
        {
           
            InitializeComponent();
            // CSVTool keeps the opened file as shared static state. Every later GetCell call in
            // this page reads from it rather than from szFileName.
            CSVTool.OpenFile(szFileName);
            // The file is accepted when the title cell contains the expected heading anywhere in
            // its text, because IndexOf returns -1 only when the text is absent. Extra text around
            // the heading still passes, and the match is case-sensitive.
            if(CSVTool.GetCell(BzoneReport.Title).IndexOf("IXTETOR B Zone Run Report")==-1)
            {
                // The message appears from the constructor, before the page is shown, and the page
                // is still created. The caller gets no exception or return value for the
                // rejection; only m_isFileOK records it.
                MessageBox.Show("Please select correct B Zone Final Report");
                m_isFileOK = false;
            }
            else
            {
                m_isFileOK = true;
            }
          
        }
        /// <summary>
        /// Labels are only ever added and never cleared, so all the position arithmetic below
        /// assumes Canvas_FinalReport starts empty when this runs.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a validated file, no labels are created and the page stays blank.
            if(!m_isFileOK)
            {
                return;
            }
            //show report
            Label lbTitile = new Label();
            lbTitile.Content="BZone Run Information";
            lbTitile.FontSize=30;
            lbTitile.BorderBrush=Brushes.Black;
            lbTitile.BorderThickness=new Thickness(2);
            Canvas_FinalReport.Children.Add(lbTitile);
            // Canvas positions are attached properties, so setting them after adding the label to
            // Children gives the same placement. The title uses a fixed x of 500 rather than being
            // centred on the canvas width.
            Canvas.SetTop(lbTitile,20);
            Canvas.SetLeft(lbTitile,500);
            Label lbStartTime=new Label();
            lbStartTime.Content="Start Date Time：";
            lbStartTime.FontSize=30;
            Canvas_FinalReport.Children.Add(lbStartTime);
            Canvas.SetTop(lbStartTime,80);
            Canvas.SetLeft(lbStartTime,10);
            Label lbStartTimeValue=new Label();
            // Cell addresses come from BzoneReport as int pairs. The start and end times are shown
            // as raw cell text, without any date parsing.
            lbStartTimeValue.Content = CSVTool.GetCell(BzoneReport.CellStartTime);
            lbStartTimeValue.FontSize=30;
            Canvas_FinalReport.Children.Add(lbStartTimeValue);
            Canvas.SetTop(lbStartTimeValue,80);
            Canvas.SetLeft(lbStartTimeValue,250);
            Label lbEndTime=new Label();
            lbEndTime.Content="End Date Time：";
            lbEndTime.FontSize=30;
            Canvas_FinalReport.Children.Add(lbEndTime);
            Canvas.SetTop(lbEndTime,130);
            Canvas.SetLeft(lbEndTime,10);
            Label lbEndTimeValue=new Label();
            lbEndTimeValue.Content = CSVTool.GetCell(BzoneReport.CellEndTime);
            lbEndTimeValue.FontSize=30;
            Canvas_FinalReport.Children.Add(lbEndTimeValue);
            Canvas.SetTop(lbEndTimeValue,130);
            Canvas.SetLeft(lbEndTimeValue,250);
            Label lbSampleTray=new Label();
            // The tray name cell is appended to the caption in one label, unlike the time rows,
            // which use separate caption and value labels.
            lbSampleTray.Content="Samples："+ CSVTool.GetCell(BzoneReport.CellSampleTrayName); 
            lbSampleTray.FontSize=30;
            Canvas_FinalReport.Children.Add(lbSampleTray);
            Canvas.SetTop(lbSampleTray,190);
            Canvas.SetLeft(lbSampleTray,10);

            // This is the sample-table header row at y=250. Each column's left edge is the
            // previous left plus its width (10+50=60, 60+400=460, 460+300=760), so the cells abut
            // and the table spans x=10 to 1060. The data cells in the loop reuse the same lefts
            // and widths so they line up under these headers.
            Label lbNo=new Label();
            lbNo.Content="No";
            lbNo.FontSize=25;
            lbNo.BorderBrush=Brushes.Black;
            lbNo.BorderThickness=new Thickness(1);
            lbNo.Height=40;
            lbNo.Width=50;
            lbNo.HorizontalContentAlignment=HorizontalAlignment.Center;
            Canvas_FinalReport.Children.Add(lbNo);
            Canvas.SetTop(lbNo,250);
            Canvas.SetLeft(lbNo,10);
            Label lbSampleName=new Label();
            lbSampleName.Content="Name";
            lbSampleName.FontSize=25;
            lbSampleName.BorderBrush=Brushes.Black;
            lbSampleName.BorderThickness=new Thickness(1);
            lbSampleName.Height=40;
            lbSampleName.Width=400;
            lbSampleName.HorizontalContentAlignment=HorizontalAlignment.Center;
            Canvas_FinalReport.Children.Add(lbSampleName);
            Canvas.SetTop(lbSampleName,250);
            Canvas.SetLeft(lbSampleName,60);
            Label lbType=new Label();
            lbType.Content="Type";
            lbType.FontSize=25;
            lbType.BorderBrush=Brushes.Black;
            lbType.BorderThickness=new Thickness(1);
            lbType.Height=40;
            lbType.Width=300;
            lbType.HorizontalContentAlignment=HorizontalAlignment.Center;
            Canvas_FinalReport.Children.Add(lbType);
            Canvas.SetTop(lbType,250);
            Canvas.SetLeft(lbType,460);
            Label lbConc=new Label();
            lbConc.Content="Concentration";
            lbConc.FontSize=25;
            lbConc.BorderBrush=Brushes.Black;
            lbConc.BorderThickness=new Thickness(1);
            lbConc.Height=40;
            lbConc.Width=300;
            lbConc.HorizontalContentAlignment=HorizontalAlignment.Center;
            Canvas_FinalReport.Children.Add(lbConc);
            Canvas.SetTop(lbConc,250);
            Canvas.SetLeft(lbConc,760);

            // Only displayed rows are numbered. Skipped entries do not use up an index, so the
            // index also drives vertical placement without leaving gaps.
            int sampleIndex = 1;
            // A fixed 48 entries are scanned. Only empty type cells decide which are shown; no
            // count is read from the file.
            for (int item = 0; item < 48; item++)
            {
                // Each address copies a BzoneReport base pair and adds item to its first element
                // only, so all three columns are read at the same offset. For item=5 and a base of
                // {a, b}, the address is {a+5, b}.
                int[] sampleType = { BzoneReport.CellSampleTableType[0] + item, BzoneReport.CellSampleTableType[1] };
                int[] sampleName = { BzoneReport.CellSampleTableName[0] + item, BzoneReport.CellSampleTableName[1] };
                int[] sampleConc = { BzoneReport.CellSampleTableConcentrate[0]+item,BzoneReport.CellSampleTableConcentrate[1] };
                // An empty type cell marks an unused entry. It is skipped rather than treated as
                // the end, so filled entries after a gap are still shown.
                if (CSVTool.GetCell(sampleType) == "")
                {
                    continue;
                }
                //index
                Label lbSampleIndex=new Label();
                lbSampleIndex.Content=sampleIndex+"";
                lbSampleIndex.FontSize=25;
                lbSampleIndex.BorderBrush=Brushes.Black;
                lbSampleIndex.BorderThickness=new Thickness(1);
                lbSampleIndex.Height=40;
                lbSampleIndex.Width=50;
                // Index numbers are right-aligned, while the No header above them is centred.
                lbSampleIndex.HorizontalContentAlignment=HorizontalAlignment.Right;
                Canvas_FinalReport.Children.Add(lbSampleIndex);
                // Row y is 250 + index*40. Index 1 sits at 290, directly under the 40-high header
                // at 250, and index 3 sits at 370.
                Canvas.SetTop(lbSampleIndex,250+sampleIndex*40);
                Canvas.SetLeft(lbSampleIndex,10);

                //sample name
                Label lbCarrierCoordValue=new Label();
                lbCarrierCoordValue.Content=CSVTool.GetCell(sampleName);
                lbCarrierCoordValue.FontSize=25;
                lbCarrierCoordValue.BorderBrush=Brushes.Black;
                lbCarrierCoordValue.BorderThickness=new Thickness(1);
                lbCarrierCoordValue.Height=40;
                lbCarrierCoordValue.Width=400;
                lbCarrierCoordValue.HorizontalContentAlignment=HorizontalAlignment.Center;
                Canvas_FinalReport.Children.Add(lbCarrierCoordValue);
                Canvas.SetTop(lbCarrierCoordValue,250+sampleIndex*40);
                Canvas.SetLeft(lbCarrierCoordValue,60);

                //sample type
                Label lbReagentValue=new Label();
                lbReagentValue.Content=CSVTool.GetCell(sampleType);
                lbReagentValue.FontSize=25;
                lbReagentValue.BorderBrush=Brushes.Black;
                lbReagentValue.BorderThickness=new Thickness(1);
                lbReagentValue.Height=40;
                lbReagentValue.Width=300;
                lbReagentValue.HorizontalContentAlignment=HorizontalAlignment.Center;
                Canvas_FinalReport.Children.Add(lbReagentValue);
                Canvas.SetTop(lbReagentValue,250+sampleIndex*40);
                Canvas.SetLeft(lbReagentValue,460);

                //sample conc
                Label lbSampleTypeValue=new Label();
                lbSampleTypeValue.Content = CSVTool.GetCell(sampleConc);
                lbSampleTypeValue.FontSize=25;
                lbSampleTypeValue.BorderBrush=Brushes.Black;
                lbSampleTypeValue.BorderThickness=new Thickness(1);
                lbSampleTypeValue.Height=40;
                lbSampleTypeValue.Width=300;
                lbSampleTypeValue.HorizontalContentAlignment=HorizontalAlignment.Center;
                Canvas_FinalReport.Children.Add(lbSampleTypeValue);
                Canvas.SetTop(lbSampleTypeValue,250+sampleIndex*40);
                Canvas.SetLeft(lbSampleTypeValue,760);
                sampleIndex++;
            }
            
            // The output section starts 50 units below the lowest element on the canvas, so it
            // follows the sample table however many rows were drawn. If no sample rows were drawn,
            // it follows the header row that starts at 250.
            int outputValueStartIndex = (int)UITool.GetBottomOfCanvasElement(Canvas_FinalReport)+50;
            Label lbResult=new Label();
            lbResult.Content="Deck Layout："+CSVTool.GetCell(BzoneReport.CellOutputTrayName);
            lbResult.FontSize=30;
            Canvas_FinalReport.Children.Add(lbResult);
            Canvas.SetTop(lbResult,outputValueStartIndex);
            Canvas.SetLeft(lbResult,10);
            // The output header row sits 60 below the section title. Its columns again abut:
            // 10+50=60, 60+120=180, 180+400=580, 580+300=880, 880+250=1130, ending at 1380.
            Label lbNumValue=new Label();
            lbNumValue.Content="No";
            lbNumValue.FontSize=25;
            lbNumValue.BorderBrush=Brushes.Black;
            lbNumValue.BorderThickness=new Thickness(1);
            lbNumValue.Height=40;
            lbNumValue.Width=50;
            lbNumValue.HorizontalContentAlignment=HorizontalAlignment.Center;
            Canvas_FinalReport.Children.Add(lbNumValue);
            Canvas.SetTop(lbNumValue,outputValueStartIndex+60);
            Canvas.SetLeft(lbNumValue,10);
            Label lbCoord=new Label();
            lbCoord.Content="Coord.";
            lbCoord.FontSize=25;
            lbCoord.BorderBrush=Brushes.Black;
            lbCoord.BorderThickness=new Thickness(1);
            lbCoord.Height=40;
            lbCoord.Width=120;
            lbCoord.HorizontalContentAlignment=HorizontalAlignment.Center;
            Canvas_FinalReport.Children.Add(lbCoord);
            Canvas.SetTop(lbCoord,outputValueStartIndex+60);
            Canvas.SetLeft(lbCoord,60);
            Label lbSample=new Label();
            lbSample.Content="Sample";
            lbSample.FontSize=25;
            lbSample.BorderBrush=Brushes.Black;
            lbSample.BorderThickness=new Thickness(1);
            lbSample.Height=40;
            lbSample.Width=400;
            lbSample.HorizontalContentAlignment=HorizontalAlignment.Center;
            Canvas_FinalReport.Children.Add(lbSample);
            Canvas.SetTop(lbSample,outputValueStartIndex+60);
            Canvas.SetLeft(lbSample,180);
            Label lbType1=new Label();
            lbType1.Content="Type";
            lbType1.FontSize=25;
            lbType1.BorderBrush=Brushes.Black;
            lbType1.BorderThickness=new Thickness(1);
            lbType1.Height=40;
            lbType1.Width=300;
            lbType1.HorizontalContentAlignment=HorizontalAlignment.Center;
            Canvas_FinalReport.Children.Add(lbType1);
            Canvas.SetTop(lbType1,outputValueStartIndex+60);
            Canvas.SetLeft(lbType1,580);
            Label lbAssay=new Label();
            lbAssay.Content="Assay";
            lbAssay.FontSize=25;
            lbAssay.BorderBrush=Brushes.Black;
            lbAssay.BorderThickness=new Thickness(1);
            lbAssay.Height=40;
            lbAssay.Width=250;
            lbAssay.HorizontalContentAlignment=HorizontalAlignment.Center;
            Canvas_FinalReport.Children.Add(lbAssay);
            Canvas.SetTop(lbAssay,outputValueStartIndex+60);
            Canvas.SetLeft(lbAssay,880);
            Label lbResult1=new Label();
            lbResult1.Content="Result";
            lbResult1.FontSize=25;
            lbResult1.BorderBrush=Brushes.Black;
            lbResult1.BorderThickness=new Thickness(1);
            lbResult1.Height=40;
            lbResult1.Width=250;
            lbResult1.HorizontalContentAlignment=HorizontalAlignment.Center;
            Canvas_FinalReport.Children.Add(lbResult1);
            Canvas.SetTop(lbResult1,outputValueStartIndex+60);
            Canvas.SetLeft(lbResult1,1130);
            // The position is re-measured after the headers, so the first data row
            // (sampleIndex2=1, offset 0) lands just under the header row. Each later row is 40
            // lower; for example, row 4 sits at start+120.
            outputValueStartIndex = (int)UITool.GetBottomOfCanvasElement(Canvas_FinalReport);
            int sampleIndex2 = 1;
            // A fixed 192 entries are scanned, with the same empty-type skip rule as the sample
            // table, so the numbering in sampleIndex2 stays gap-free.
            for (int item = 0; item < 192; item++)
            {
                int[] sampleType = { BzoneReport.CellOutputTableType[0] + item, BzoneReport.CellOutputTableType[1] };
                int[] carrierCoord = { BzoneReport.CellOutputTableCoord[0] + item, BzoneReport.CellOutputTableCoord[1] };
                int[] sampleName = { BzoneReport.CellOutputTableName[0] + item, BzoneReport.CellOutputTableName[1] };
                int[] assay = { BzoneReport.CellOutputTableAssay[0] + item, BzoneReport.CellOutputTableAssay[1] };
                // Result addresses use their own base pair, CellSampleResult, but are offset by
                // the same item as the other output columns, keeping each result on its entry's
                // row.
                int[] resultIndex = { BzoneReport.CellSampleResult[0] + item, BzoneReport.CellSampleResult[1] };
                if (CSVTool.GetCell(sampleType) == "")
                {
                    continue;
                }
                //index
                Label lbTubeIndex=new Label();
                // The int is assigned directly as content. WPF displays it through its text
                // conversion, which matches the string form used in the sample table.
                lbTubeIndex.Content = sampleIndex2;
                lbTubeIndex.FontSize=25;
                lbTubeIndex.BorderBrush=Brushes.Black;
                lbTubeIndex.BorderThickness=new Thickness(1);
                lbTubeIndex.Height=40;
                lbTubeIndex.Width=50;
                lbTubeIndex.HorizontalContentAlignment=HorizontalAlignment.Center;
                Canvas_FinalReport.Children.Add(lbTubeIndex);
                // The offset is (sampleIndex2-1)*40 rather than sampleIndex2*40 because
                // outputValueStartIndex already lies below the header row. The sample table
                // instead counts from the header's own top at 250.
                Canvas.SetTop(lbTubeIndex,outputValueStartIndex+(sampleIndex2-1)*40);
                Canvas.SetLeft(lbTubeIndex,10);

                Label lbCarrierCoordValue2=new Label();
                lbCarrierCoordValue2.Content=CSVTool.GetCell(carrierCoord);
                lbCarrierCoordValue2.FontSize=25;
                lbCarrierCoordValue2.BorderBrush=Brushes.Black;
                lbCarrierCoordValue2.BorderThickness=new Thickness(1);
                lbCarrierCoordValue2.Height=40;
                lbCarrierCoordValue2.Width=120;
                lbCarrierCoordValue2.HorizontalContentAlignment=HorizontalAlignment.Center;
                Canvas_FinalReport.Children.Add(lbCarrierCoordValue2);
                Canvas.SetTop(lbCarrierCoordValue2,outputValueStartIndex+(sampleIndex2-1)*40);
                Canvas.SetLeft(lbCarrierCoordValue2,60);
                Label lbReagentValue2=new Label();
                lbReagentValue2.Content=CSVTool.GetCell(sampleName);
                lbReagentValue2.FontSize=25;
                lbReagentValue2.BorderBrush=Brushes.Black;
                lbReagentValue2.BorderThickness=new Thickness(1);
                lbReagentValue2.Height=40;
                lbReagentValue2.Width=400;
                lbReagentValue2.HorizontalContentAlignment=HorizontalAlignment.Center;
                Canvas_FinalReport.Children.Add(lbReagentValue2);
                Canvas.SetTop(lbReagentValue2,outputValueStartIndex+(sampleIndex2-1)*40);
                Canvas.SetLeft(lbReagentValue2,180);
                Label lbSampleTypeValue2=new Label();
                lbSampleTypeValue2.Content = CSVTool.GetCell(sampleType);
                lbSampleTypeValue2.FontSize=25;
                lbSampleTypeValue2.BorderBrush=Brushes.Black;
                lbSampleTypeValue2.BorderThickness=new Thickness(1);
                lbSampleTypeValue2.Height=40;
                lbSampleTypeValue2.Width=300;
                lbSampleTypeValue2.HorizontalContentAlignment=HorizontalAlignment.Center;
                Canvas_FinalReport.Children.Add(lbSampleTypeValue2);
                Canvas.SetTop(lbSampleTypeValue2,outputValueStartIndex+(sampleIndex2-1)*40);
                Canvas.SetLeft(lbSampleTypeValue2,580);
                Label lbAssayValue2=new Label();
                lbAssayValue2.Content=CSVTool.GetCell(assay);
                lbAssayValue2.FontSize=25;
                lbAssayValue2.BorderBrush=Brushes.Black;
                lbAssayValue2.BorderThickness=new Thickness(1);
                lbAssayValue2.Height=40;
                lbAssayValue2.Width=250;
                lbAssayValue2.HorizontalContentAlignment=HorizontalAlignment.Center;
                Canvas_FinalReport.Children.Add(lbAssayValue2);
                Canvas.SetTop(lbAssayValue2,outputValueStartIndex+(sampleIndex2-1)*40);
                Canvas.SetLeft(lbAssayValue2,880);
                Label lbResultValue2=new Label();
                lbResultValue2.Content = CSVTool.GetCell(resultIndex);
                lbResultValue2.FontSize=25;
                lbResultValue2.BorderBrush=Brushes.Black;
                lbResultValue2.BorderThickness=new Thickness(1);
                lbResultValue2.Height=40;
                lbResultValue2.Width=250;
                lbResultValue2.HorizontalContentAlignment=HorizontalAlignment.Center;
                Canvas_FinalReport.Children.Add(lbResultValue2);
                Canvas.SetTop(lbResultValue2,outputValueStartIndex+(sampleIndex2-1)*40);
                Canvas.SetLeft(lbResultValue2,1130);
                //add to index
                sampleIndex2 += 1;
            }
            // The canvas is sized to its lowest row so the scroll viewer can reach every row.
            Canvas_FinalReport.Height = UITool.GetBottomOfCanvasElement(Canvas_FinalReport) + 50;
        }
    }
}
