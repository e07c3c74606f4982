/*
 * Lets the user load a CSV report, shown in a grid, and rewrite it into the sample-list import
 * format of a chosen instrument. Export loads a template CSV named after the selected style. It
 * copies each sample's name, and for most styles its type, from fixed cells of the loaded report
 * into successive template rows. It then saves the filled template to a file the user picks and
 * closes the window. The export reads its rows from the grid's ItemsSource, so a report has to be
 * loaded through the file button first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.IO;


namespace ExportFile
{
    /// <summary>
    /// Interaction logic for ExportFileWindow.xaml
    /// </summary>
    public partial class ExportReportWindow : Window
    {
        /// <summary>
        /// Each entry is at once the combo box text, the template file name under ReportTemp and a
        /// case label in btnExport_Click, so the three must stay identical.
        /// </summary>
        string[] szSupportReport = {"Biorad CFX96 import sample list",
        "Bio Molecular System Mic import sample list",
        "Applied Biosystem QuantStudio import sample list",
        "Roche LC96 import sample list"};

        //EDA
        int[] EDASampleNameGrid = { 8, 8 };
        /// <summary>
        /// Grid pairs are one-based {row, column} cells. The EDA pairs give where the first
        /// sample's name and type sit in the loaded report, and later samples are read from the
        /// rows below.
        /// </summary>
        int[] EDATypeGrid = { 8, 9 };

        //BioRad
        int[] BioradSampleNameGrid = { 2, 4 };


        //MiC
        int[] MicSampleNameGrid = { 2, 2 };
        /// <summary>
        /// The other pairs give the first template row to fill and the column each value goes to.
        /// For example, from row 2 on, Mic names go to column 2 and types to column 3.
        /// </summary>
        int[] MicTypeGrid = { 2, 3 };

        //QuantStudio
        int[] QuantStudioSampleNameGrid = { 2, 1 };
        int[] QuantStudioTypeGrid = { 2, 3 };


        //Roche LC96
        int[] RocheSampleNameGrid = { 2, 3 };
        int[] RocheTypeGrid = { 2, 6 };
        public ExportReportWindow()
        {
            InitializeComponent();
            this.InitComboBox();
        }

        /// <summary>
        /// Items are added as plain strings, so SelectedValue later returns the same text used for
        /// the template name and the switch.
        /// </summary>
        private void InitComboBox()
        {
            for (int i = 0; i < this.szSupportReport.Length;i++)
            {
                this.cbx_ExportStyle.Items.Add(this.szSupportReport[i]);
            }
        }

       


        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {           
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "Report|*.csv";
            openFileDialog1.Title = "Open Report File";
            openFileDialog1.ShowDialog();

            // A cancelled dialog leaves FileName empty, so a report already on screen is kept.
            if (openFileDialog1.FileName == "")
            {
                return;
            }

            // The label and grid are cleared before loading, so a failed read leaves no stale
            // report on screen.
            lblSelectReport.Content = "";
            dgvReport.ItemsSource = null;
            dgvReport.Columns.Clear();

            try
            {
                string szFileName = openFileDialog1.FileName;
                List<string[]> originFile = CSVTool.GetSourceFileStringArray(szFileName);
                // One column per field, bound by index, so the grid shows the cells and not the
                // properties of string[].
                int nColumns = 0;
                // The widest row sets the column count, so every field of every row gets a column.
                foreach (string[] row in originFile) nColumns = Math.Max(nColumns, row.Length);
                for (int j = 0; j < nColumns; j++)
                    dgvReport.Columns.Add(new DataGridTextColumn { Header = (j + 1).ToString(), Binding = new System.Windows.Data.Binding("[" + j + "]") });

                       

                dgvReport.ItemsSource = originFile;
                lblSelectReport.Content = openFileDialog1.FileName;

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
            }

        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {

            if (this.cbx_ExportStyle.SelectedValue == null)
            {
                System.Windows.Forms.MessageBox.Show("Please select export style");
                return;
            }

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "CSV Files|*.csv|All Files|*.*";
            saveFileDialog1.DefaultExt = ".csv";
            saveFileDialog1.Title = "Save File";
            // The WinForms dialog is used here, so its result is compared with the WinForms
            // DialogResult.
            DialogResult dlgResult = saveFileDialog1.ShowDialog();

            if (dlgResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }



            string szStyleName = this.cbx_ExportStyle.SelectedValue.ToString();
            // The templates are built beside the program, whatever its working directory.
            List<string[]> stencilFile = CSVTool.GetSourceFileStringArray(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReportTemp", szStyleName + ".csv"));
            List<string[]> originFile = (List<string[]>)this.dgvReport.ItemsSource;
            // nCount is the offset of the current sample below the first report row. It advances
            // on every template row, skipped or not, so template row i always pairs with report
            // row 8 + (i - first template row).
            int nCount = 0; 

            switch (szStyleName)
            {
                case "Biorad CFX96 import sample list":
                    {

                        // Runs to the template's last row, so the template's length caps how many
                        // samples are copied. For example, template row 2 takes the name from
                        // report row 8, column 8, into column 4. Only names are copied, and a row
                        // whose report name is empty is left as the template has it.
                        for (int i = this.BioradSampleNameGrid[0]; i <= stencilFile.Count; i++)
                        {
                            string szSampleName = CSVTool.GetCell(originFile, new int[] { this.EDASampleNameGrid[0] + nCount, this.EDASampleNameGrid[1] });                              
                            int[] szBufferIndex = new int[] { i, BioradSampleNameGrid[1] };
                           
                            nCount++;
                            if (string.IsNullOrEmpty(szSampleName))
                            {
                                continue;
                            }
                            CSVTool.ModifyCell(ref stencilFile, szBufferIndex, szSampleName);
                        }
                        break;
                    }
                case "Bio Molecular System Mic import sample list":
                    {

                        for (int i = this.MicSampleNameGrid[0]; i <= stencilFile.Count; i++)
                        {
                            string szSampleName = CSVTool.GetCell(originFile, new int[] { this.EDASampleNameGrid[0] + nCount, this.EDASampleNameGrid[1] });
                            string szType = CSVTool.GetCell(originFile, new int[] { this.EDATypeGrid[0] + nCount, this.EDATypeGrid[1] });
                            // Spaces are removed, so "Negative Control" becomes "NegativeControl".
                            // A row with an empty type is left as in the template.
                            szType = szType.Replace(" ", "");
                      
                            int[] szSampleIndex = new int[] { i, MicSampleNameGrid[1] };
                            int[] szTypeIndex = new int[] { i, MicTypeGrid[1] };

                            nCount++;
                            if (string.IsNullOrEmpty(szType))
                            {
                                continue;
                            }
                            CSVTool.ModifyCell(ref stencilFile, szSampleIndex, szSampleName);
                            CSVTool.ModifyCell(ref stencilFile, szTypeIndex, szType);

                        }
                        break;
                    }
                case "Applied Biosystem QuantStudio import sample list":
                    {

                        for (int i = this.QuantStudioSampleNameGrid[0]; i <= stencilFile.Count; i++)
                        {
                            string szSampleName = CSVTool.GetCell(originFile, new int[] { this.EDASampleNameGrid[0] + nCount, this.EDASampleNameGrid[1] });
                            string szType = CSVTool.GetCell(originFile, new int[] { this.EDATypeGrid[0] + nCount, this.EDATypeGrid[1] });
                            // The two renames run before the reformatting, which turns spaces into
                            // underscores and uppercases the rest. For example, "Negative Control"
                            // gives "NTC" and "Positive Control" gives "POSITIVE_CONTROL".
                            if(szType == "Negative Control")
                            {
                                szType = "NTC";
                            }
                            else if(szType == "NRT")
                            {
                                szType = "UNKNOWN";
                            }
                            szType = szType.Replace(" ", "_");
                            szType = szType.ToUpper();
                            int[] szSampleIndex = new int[] { i, QuantStudioSampleNameGrid[1] };
                            int[] szTypeIndex = new int[] { i, QuantStudioTypeGrid[1] };

                            nCount++;
                            if (string.IsNullOrEmpty(szType))
                            {
                                continue;
                            }
                            CSVTool.ModifyCell(ref stencilFile, szSampleIndex, szSampleName);
                            CSVTool.ModifyCell(ref stencilFile, szTypeIndex, szType);

                        }

                        break;
                    }

                case "Roche LC96 import sample list":
                    {

                        for (int i = this.RocheSampleNameGrid[0]; i <= stencilFile.Count; i++)
                        {
                            string szSampleName = CSVTool.GetCell(originFile, new int[] { this.EDASampleNameGrid[0] + nCount, this.EDASampleNameGrid[1] });
                            string szType = CSVTool.GetCell(originFile, new int[] { this.EDATypeGrid[0] + nCount, this.EDATypeGrid[1] });
                            int[] szSampleIndex = new int[] { i, RocheSampleNameGrid[1] };
                            int[] szTypeIndex = new int[] { i, RocheTypeGrid[1] };

                            nCount++;

                            // Here the mapping goes the other way: "NTC" becomes "Negative
                            // Control" and "NRT" becomes "Unknown". Other types are copied as they
                            // are.
                            if (szType == "NTC")
                            {
                                szType = "Negative Control";
                            }
                            else if (szType == "NRT")
                            {
                                szType = "Unknown";
                            }
                            if (string.IsNullOrEmpty(szType))
                            {
                                continue;
                            }
                            CSVTool.ModifyCell(ref stencilFile, szSampleIndex, szSampleName);
                            CSVTool.ModifyCell(ref stencilFile, szTypeIndex, szType);

                        }
                        break;
                    }
            }

            

                
            string szRepoertFileName = saveFileDialog1.FileName;
            // Only the filled template is written, and the loaded report stays untouched. The
            // window closes once the file is saved.
            CSVTool.SaveFile(stencilFile, szRepoertFileName);
                this.Close();
            

          
        }
    }
}
