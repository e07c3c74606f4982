/*
 * Builds the A Zone run report. Run settings come from the controller over Modbus channel 0, or
 * from ProcessMonitor when that channel is disconnected. Optical readings from the controller are
 * turned into per-sample concentrations and absorbance ratios, and CSVTool writes both into CSV
 * files. The parts share static state: GeneratePreRunReport fills the settings and, through
 * GetBarcodeData, the SampleDatas list; ReadConcentration fills the 48-row Concentration table;
 * CollectAZoneOpticsData copies that table into SampleDatas. Init must run before anything else,
 * and each save method only writes what a generate method has already stored. The D_REGISTER and
 * M_REGISTER enums name the controller addresses that are read, and SampleData holds one report
 * row.
 */
using System;
using System.Security;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PLCCommunicateTool;

namespace PCRPrepare
{
    public static class AzoneReport
    {
        static FX35ModbusCommunicateChannel m_AModbusChannel = null;

        /// <summary>
        /// Must be called before any other member. Nearly every method dereferences
        /// m_AModbusChannel, and the optics methods index into Concentration, which stays null
        /// until InitOpticalData has run.
        /// </summary>
        public static void Init()
        {
            m_AModbusChannel = MODBUSTest.ModbusManager.modbusChannels[0] as FX35ModbusCommunicateChannel; // 0为A Zone modbus， 1为B Zone modbus

            InitOpticalData();
        }

        #region Properties

        /// <summary>
        /// Current logged in user's name
        /// </summary>
        public static string UserName { get; set; }

        /// <summary>
        /// Program code of current run
        /// </summary>
        static string m_ProgramName = "";

        public static string ProgramCode
        {
            get
            {
                // While the channel is disconnected the getter ignores any stored value and
                // returns ProcessMonitor.ProgramName. A value set offline is only seen once the
                // channel reconnects.
                if (!m_AModbusChannel.IsConnected)
                    return ProcessMonitor.ProgramName;

                return m_ProgramName;
            }

            set
            {
                m_ProgramName = value;
            }
        }

        /// <summary>
        /// The volume of sample added
        /// </summary>
        public static int SampleVolume { get; set; }

        /// <summary>
        /// The volume of elution buffer added
        /// </summary>
        public static int ElutionVolume { get; set; }

        /// <summary>
        /// DNase step on off
        /// </summary>
        public static string DNase { get; set; }

        /// <summary>
        /// Internal control step on off
        /// </summary>
        public static string InternalControl { get; set; }

        /// <summary>
        /// Elution buffer type
        /// </summary>
        public static string ElutionBuffer { get; set; }

        /// <summary>
        /// Lysis control step on off
        /// </summary>
        public static string LysisTime { get; set; }

        /// <summary>
        /// Optics step on off
        /// </summary>
        public static string Optics { get; set; }

        /// <summary>
        /// Total sample number of current run
        /// </summary>
        public static int SampleNumber { get; set; }

        /// <summary>
        /// Cooler running status
        /// </summary>
        public static string Cooler { get; set; }

        /// <summary>
        /// The run start time
        /// </summary>
        public static string StartDateTime { get; set; }

        /// <summary>
        /// The run end time
        /// </summary>
        public static string EndDateTime { get; set; }

        /// <summary>
        /// The Serial Number of instrument
        /// </summary>
        public static string SerialNumber { get; set; }

        /// <summary>
        /// The kit barcode of current run
        /// </summary>
        public static string KitBarcode { get; set; }

        /// <summary>
        /// The sample sequence barcode of the lysis tube
        /// </summary>
        public static List<SampleData> SampleDatas { get; set; }
        #endregion

        #region Public Method

        /// <summary>
        /// Generate Pre-Run report
        /// </summary>
        public static void GeneratePreRunReport()
        {
            // These defaults are set first because the step switch below fills at most one of the
            // four options. The other three, and any unmatched register value, keep the text "No".
            DNase = "No";
            InternalControl = "No";
            ElutionBuffer = "No";
            LysisTime = "No";

            if (!m_AModbusChannel.IsConnected)
                GeneratePreRunReportOffLine();
            else
            {
                UserName = SystemEnviroment.UserName;
                // The program name spans two consecutive D registers starting at PROGRAM_NAME_L,
                // and FunctionProcessor.ConvertCMDToString turns those two words into text.
                ProgramCode = FunctionProcessor.ConvertCMDToString(MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue((int)D_REGISTER.PROGRAM_NAME_L, 2));
                SampleVolume = MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue((int)D_REGISTER.SAMPLE_VOLUME, 1)[0];
                ElutionVolume = MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue((int)D_REGISTER.ELUTION_VOLUME, 1)[0];

                // STEP_SELECTED picks which single option register is read. For example, 3 reads
                // the buffer register and maps 1 to WATER and 2 to TRIS, while a value of 0 or
                // above 4 reads none of them.
                int stepSelected = MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue((int)D_REGISTER.STEP_SELECTED, 1)[0];
                switch (stepSelected)
                {
                    case 1:
                        int dnase = MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue((int)D_REGISTER.DNASE_SELECTED, 1)[0];
                        DNase = dnase == 1 ? "Yes" : "No";
                        break;
                    case 2:
                        int internalControl = MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue((int)D_REGISTER.INTERNAL_CONTROL_SELECTED, 1)[0];
                        InternalControl = internalControl == 1 ? "Yes" : "No";
                        break;
                    case 3:
                        int elutionBuffer = MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue((int)D_REGISTER.ELUTION_BUFFER_TYPE_SELECTED, 1)[0];
                        if (elutionBuffer == 1)
                        {
                            ElutionBuffer = "WATER";
                        }
                        else if (elutionBuffer == 2)
                        {
                            ElutionBuffer = "TRIS";
                        }
                        break;
                    case 4:
                        // This case reads the same register as case 3 and maps 1 to 2hr and 2 to
                        // 16hr. Any other value leaves "No".
                        int lysistime = MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue((int)D_REGISTER.ELUTION_BUFFER_TYPE_SELECTED, 1)[0];
                        if (lysistime == 1)
                        {
                            LysisTime = "2hr";
                        }
                        else if (lysistime == 2)
                        {
                            LysisTime = "16hr";
                        }
                        break;
                    default:
                        break;
                }
                int opticsSelected = MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue((int)D_REGISTER.OPTICS_SELECTED, 1)[0];
                Optics = opticsSelected == 1 ? "Yes" : "No";
                SampleNumber = MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue((int)D_REGISTER.SAMPLE_SELECTED, 1)[0];
                // The cooler state comes from an M bit rather than a D register, so the first
                // boolean of the result decides between "Yes" and "No".
                Cooler = MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue((int)M_REGISTER.ALLOW_COOL, 1)[0] ? "Yes" : "No";
                // Start time is stamped on the PC, using year/month/day and 24-hour time, at the
                // moment the report is generated.
                StartDateTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                // The serial number is only set here, as a placeholder dash. The offline path
                // leaves whatever value SerialNumber already held.
                SerialNumber = "-";

                // Rebuilds SampleDatas from SampleSourceData for ProcessMonitor.TotalSampleNumber
                // samples. SampleNumber above is the controller's count, so the two counts can
                // differ.
                GetBarcodeData(ProcessMonitor.TotalSampleNumber);
            }
        }

        /// <summary>
        /// Rebuilds SampleDatas from scratch, which drops any concentrations and ratios that
        /// CollectAZoneOpticsData had already put there.
        /// </summary>
        public static void UpdateBarcode()
        {
            GetBarcodeData(ProcessMonitor.TotalSampleNumber);
        }

        /// <summary>
        /// Generate Final Report
        /// </summary>
        public static void GenerateFinalReport()
        {
            // End time uses the same format as StartDateTime, so the two read alike in the report.
            EndDateTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

            // This read goes straight to channel 0 without checking the connection, unlike the
            // optics helpers it calls.
            int opticsSelected = MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue((int)D_REGISTER.OPTICS_SELECTED, 1)[0];
            if (opticsSelected == 1)
            {
                // CollectAZoneOpticsData only updates an existing list, so SampleDatas should
                // already hold the barcode rows built by GetBarcodeData.
                SampleDatas = CollectAZoneOpticsData(ProcessMonitor.TotalSampleNumber);
                // Copies each formatted concentration string back into the shared SampleSourceData
                // members, index by index. This needs SampleDatas and Members to hold at least
                // TotalSampleNumber entries.
                for (int i = 0; i < ProcessMonitor.TotalSampleNumber; i++)
                {
                    SampleSourceData.Members[i].SampleConcentration = SampleDatas[i].SampleConcentration;
                }
            }
        }

        /// <summary>
        /// Save Pre-Run report to .csv file
        /// </summary>
        /// <param name="szFilePath">fil path</param>
        public static void SavePreRunCSVFile(string szFilePath)
        {
            string s = System.IO.Path.GetFullPath(szFilePath);
            // Starts from the template under ReportTemp in the current working directory. Every
            // cell below is changed in memory, and the result is written to szFilePath.
            CSVTool.OpenFile(Directory.GetCurrentDirectory() + @"\ReportTemp\AZoneReport.csv");
            CSVTool.ModifyCell(CellUserName, UserName);
            CSVTool.ModifyCell(CellProgramCode, ProgramCode);
            CSVTool.ModifyCell(CellSampleVol, SampleVolume.ToString());
            CSVTool.ModifyCell(CellElutionVol, ElutionVolume.ToString());
            CSVTool.ModifyCell(CellDNase, DNase);
            CSVTool.ModifyCell(CellInternalControl, InternalControl);
            CSVTool.ModifyCell(CellElutionBuffer, ElutionBuffer);
            CSVTool.ModifyCell(CellLysisTime, LysisTime);
            CSVTool.ModifyCell(CellOptics, Optics);
            CSVTool.ModifyCell(CellSampleNumber, SampleNumber.ToString());
            CSVTool.ModifyCell(CellStartDateTime, StartDateTime);
            CSVTool.ModifyCell(CellSerialNumber, SerialNumber);
            CSVTool.ModifyCell(CellKitBarcode, KitBarcode);

            // Only the first sample decides the barcode column for the whole report.
            // GetBarcodeData turns missing barcodes into "", so a non-empty first SampleBarcode
            // means sample barcodes were scanned.
            if (SampleDatas[0].SampleBarcode != "")
            {
                CSVTool.ModifyCell(CellBarcodeType, "Sample Barcode");
            }
            else
            {
                CSVTool.ModifyCell(CellBarcodeType, "Primary Tube Barcode");
            }
            // Loops over SampleNumber but indexes SampleDatas, which needs at least that many
            // rows. If the pre-run report read a larger count from the controller than
            // TotalSampleNumber, the loop runs past the list.
            for (int i = 0; i < SampleNumber; i++)
            {
                if (SampleDatas[0].SampleBarcode != "")
                {
                    // For each sample the first coordinate advances by i while the second stays
                    // fixed. For example, sample 3 (i = 2) lands at {5, 5}, and its elution
                    // barcode at {5, 6}.
                    CSVTool.ModifyCell(new int[] { CellSampleBarcode[0] + i, CellSampleBarcode[1] }, SampleDatas[i].SampleBarcode);
                }
                else
                {
                    CSVTool.ModifyCell(new int[] { CellSampleBarcode[0] + i, CellSampleBarcode[1] }, SampleDatas[i].BloodBarcode);
                }

                CSVTool.ModifyCell(new int[] { CellElutionBarcode[0] + i, CellElutionBarcode[1] }, SampleDatas[i].ElutionBarcode);
            }

            // Writes the filled template to the caller's path.
            CSVTool.SaveFile(szFilePath);
        }

        /// <summary>
        /// Save final report to .csv file
        /// </summary>
        /// <param name="szFileName">file name</param>
        public static void SaveFinalReportFile(string szFileName)
        {
            String s = System.IO.Path.GetFullPath(szFileName);
            // Reopens the pre-run file kept under ReportBackup and fills in only the end time and
            // the optics columns, so the header values come from that saved file.
            CSVTool.OpenFile(Directory.GetCurrentDirectory() + @"\ReportBackup\AZonePreRunReport.csv");
            CSVTool.ModifyCell(CellEndDateTime, EndDateTime);

            // When SampleDatas is null only the end time is written.
            if (SampleDatas != null)
            {
                double concentration_out = 0;
                double sampleConcentration_out = 0;
                for (int i = 0; i < SampleDatas.Count; i++)
                {
                    // A concentration that cannot be parsed, such as a null string, leaves its
                    // cell untouched. The ratio and wavelength columns below are still written.
                    if (double.TryParse(SampleDatas[i].SampleConcentration, out concentration_out))
                    {
                        // Values over 300 are capped in the text. For example, 312.500 is written
                        // as ">300.0", while 299.990 is written as it stands.
                        if (concentration_out > 300)
                        {
                            CSVTool.ModifyCell(new int[] { CellSampleConcentration[0] + i, CellSampleConcentration[1] }, ">300.0");
                        }
                        else
                        {
                            CSVTool.ModifyCell(new int[] { CellSampleConcentration[0] + i, CellSampleConcentration[1] }, SampleDatas[i].SampleConcentration);
                        }
                    }
                    // The 320 reading is kept in SampleData but has no column in this report.
                    CSVTool.ModifyCell(new int[] { CellRatio260To280[0] + i, CellRatio260To280[1] }, SampleDatas[i].Ratio260To280);
                    CSVTool.ModifyCell(new int[] { CellRatio260To230[0] + i, CellRatio260To230[1] }, SampleDatas[i].Ratio260To230);
                    CSVTool.ModifyCell(new int[] { CellConcentration_260[0] + i, CellConcentration_260[1] }, SampleDatas[i].Concentration_260);
                    CSVTool.ModifyCell(new int[] { CellConcentration_280[0] + i, CellConcentration_280[1] }, SampleDatas[i].Concentration_280);
                    CSVTool.ModifyCell(new int[] { CellConcentration_230[0] + i, CellConcentration_230[1] }, SampleDatas[i].Concentration_230);
                }
            }
            // Saves to the full path of szFileName, resolved against the current working
            // directory.
            CSVTool.SaveFile(s);
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Makes one SampleData per sample with a 1-based ID and replaces SampleDatas with the new
        /// list. Null barcodes become "", which the empty-string checks in SavePreRunCSVFile rely
        /// on. SampleSourceData.Members must hold at least nSampleNumber entries.
        /// </summary>
        private static void GetBarcodeData(int nSampleNumber)
        {
            KitBarcode = SampleSourceData.KitBarcode;
            List<SampleData> szSampleDataList = new List<SampleData>();
            for (int i = 0; i < nSampleNumber; i++)
            {
                SampleData szSampleData = new SampleData();
                szSampleData.ID = i + 1;
                if (SampleSourceData.Members[i].SampleBarcode != null)
                {
                    szSampleData.SampleBarcode = SampleSourceData.Members[i].SampleBarcode;
                }
                else
                {
                    szSampleData.SampleBarcode = "";
                }
                if (SampleSourceData.Members[i].ElutionBarcode != null)
                {
                    szSampleData.ElutionBarcode = SampleSourceData.Members[i].ElutionBarcode;
                }
                else
                {
                    szSampleData.ElutionBarcode = "";
                }
                if (SampleSourceData.Members[i].BloodTubeBarcode != null)
                {
                    szSampleData.BloodBarcode = SampleSourceData.Members[i].BloodTubeBarcode;
                }
                else
                {
                    szSampleData.BloodBarcode = "";
                }

                szSampleDataList.Add(szSampleData);
            }

            SampleDatas = szSampleDataList;
        }

        /// <summary>
        /// Offline counterpart of the Modbus branch. All settings come from ProcessMonitor, and
        /// ElutionBuffer and LysisTime are copied as the strings stored there, not mapped from
        /// codes.
        /// </summary>
        private static void GeneratePreRunReportOffLine()
        {
            UserName = SystemEnviroment.UserName;
            ProgramCode = ProcessMonitor.ProgramName;
            SampleVolume = ProcessMonitor.SampleVolume;
            ElutionVolume = ProcessMonitor.ElutionVolume;
            DNase = ProcessMonitor.isDNase ? "Yes" : "No";
            InternalControl = ProcessMonitor.isInternalControl ? "Yes" : "No";
            ElutionBuffer = ProcessMonitor.ElutionBuffer;
            LysisTime = ProcessMonitor.LysisTime;
            Optics = ProcessMonitor.isOptics ? "Yes" : "No";
            SampleNumber = ProcessMonitor.TotalSampleNumber;
            Cooler = ProcessMonitor.isCoolerOn ? "Yes" : "No";
            StartDateTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

            GetBarcodeData(ProcessMonitor.TotalSampleNumber);
        }

        /// <summary>
        /// nSampleNumber is 1-based here. The method returns null when disconnected; otherwise it
        /// returns a new SampleData that carries only optics values and no barcodes.
        /// </summary>
        public static SampleData CollectSingleOpticsData(int nSampleNumber)
        {
            if (!m_AModbusChannel.IsConnected)
            {
                return null;
            }
            // Recomputes every sample from 1 up to nSampleNumber, because ReadConcentration always
            // starts at index 0, and then only row nSampleNumber - 1 is used.
            ReadConcentration(nSampleNumber);
            SampleData szSampleData = new SampleData();
            int sampleType = m_AModbusChannel.ReadDValue((int)D_REGISTER.SAMPLE_TYPE, 1)[0];
            szSampleData.Concentration_230 = Concentration[nSampleNumber - 1][0].ToString("0.000");
            szSampleData.Concentration_260 = Concentration[nSampleNumber - 1][1].ToString("0.000");
            szSampleData.Concentration_280 = Concentration[nSampleNumber - 1][2].ToString("0.000");
            szSampleData.Concentration_320 = Concentration[nSampleNumber - 1][3].ToString("0.000");

            // The 260 value is scaled by 40 when SAMPLE_TYPE is 3 and by 50 for any other value.
            // For example, 0.500 becomes 20.000 or 25.000.
            if (sampleType == 3)
            {
                szSampleData.SampleConcentration = (Concentration[nSampleNumber - 1][1] * 40).ToString("0.000");
            }
            else
            {
                szSampleData.SampleConcentration = (Concentration[nSampleNumber - 1][1] * 50).ToString("0.000");
            }

            // Ratios divide the 260 value by the 280 and 230 values. A zero denominator does not
            // throw; it gives a non-finite double, and its text form goes into the report.
            szSampleData.Ratio260To280 = (Concentration[nSampleNumber - 1][1] / Concentration[nSampleNumber - 1][2]).ToString("0.000");
            szSampleData.Ratio260To230 = (Concentration[nSampleNumber - 1][1] / Concentration[nSampleNumber - 1][0]).ToString("0.000");

            return szSampleData;
        }

        /// <summary>
        /// Fills optics fields into the existing SampleDatas list in place and returns that same
        /// list. When disconnected it returns SampleDatas unchanged.
        /// </summary>
        public static List<SampleData> CollectAZoneOpticsData(int nSampleNumber)
        {
            if (!m_AModbusChannel.IsConnected)
            {
                return SampleDatas;
            }

            ReadConcentration(nSampleNumber);

            // The program name is read here but is not used in the result.
            string sProgramName = FunctionProcessor.ConvertCMDToString(MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue((int)D_REGISTER.PROGRAM_NAME_L, 2));

            // A null SampleDatas gives a new empty list, which is not stored back into
            // SampleDatas.
            if (SampleDatas == null)
            {
                return new List<SampleData>();
            }

            int sampleType = m_AModbusChannel.ReadDValue((int)D_REGISTER.SAMPLE_TYPE, 1)[0];
            for (int i = 0; i < nSampleNumber; i++)
            {
                // Pads the list when the sample count exceeds the barcode rows. Padded rows have
                // an ID of 0 and null barcodes.
                if (i > SampleDatas.Count - 1)
                {
                    SampleDatas.Add(new SampleData());
                }
                SampleDatas[i].Concentration_230 = Concentration[i][0].ToString("0.000");
                SampleDatas[i].Concentration_260 = Concentration[i][1].ToString("0.000");
                SampleDatas[i].Concentration_280 = Concentration[i][2].ToString("0.000");
                SampleDatas[i].Concentration_320 = Concentration[i][3].ToString("0.000");

                // Same 40 or 50 scaling and ratio rules as CollectSingleOpticsData, applied to
                // every row from 0 to nSampleNumber - 1.
                if (sampleType == 3)
                {
                    SampleDatas[i].SampleConcentration = (Concentration[i][1] * 40).ToString("0.000");
                }
                else
                {
                    SampleDatas[i].SampleConcentration = (Concentration[i][1] * 50).ToString("0.000");
                }

                SampleDatas[i].Ratio260To280 = (Concentration[i][1] / Concentration[i][2]).ToString("0.000");
                SampleDatas[i].Ratio260To230 = (Concentration[i][1] / Concentration[i][0]).ToString("0.000");
            }
            return SampleDatas;
        }

        /// <summary>
        /// Turns raw controller readings into four calibrated values per sample (230, 260, 280,
        /// 320), writes them into the shared Concentration rows in place and returns that same
        /// list. nSampleNumber must not exceed the 48 rows made by InitOpticalData.
        /// </summary>
        public static List<double[]> ReadConcentration(int nSampleNumber)
        {
          for (int i = 0; i < nSampleNumber; i++)
                {
                int nOffSet = 0;
                int n1 = i;
                // Samples 0 to 23 use the base addresses directly. From index 24 on, the slot
                // restarts at 0 and 600 is added. For example, i = 26 gives n1 = 2 and AMD at
                // 0x1900 + 16 + 600.
                if (i>=24)
                    {
                    nOffSet = 600;
                    n1 = i-24;
                    }
                // Each sample takes 8 address units per block, with its four channels 2 apart. Raw
                // values are divided by 100.0, so a raw 12345 becomes 123.45.
                double AMD = m_AModbusChannel.ReadParam(0X1900 + n1 * 8 + nOffSet) / 100.0;         //AMD: AmplificationMinimumDifference  扩增最小差
                double AMD_E = m_AModbusChannel.ReadParam(0X1900 + n1 * 8 + 2 + nOffSet) / 100.0;   //AMD_E:E 通道
                double AMD_F = m_AModbusChannel.ReadParam(0X1900 + n1 * 8 + 4 + nOffSet) / 100.0;   //AMD_F: F 通道
                double AMD_T = m_AModbusChannel.ReadParam(0X1900 + n1 * 8 + 6 + nOffSet) / 100.0;   //AMD_T: T 通道                
                
	            double CMD = m_AModbusChannel.ReadParam(0X1770 + n1 * 8 + nOffSet) / 100.0;          // CMD: ContrastMinimumDifference   反向最小差
                double CMD_E = m_AModbusChannel.ReadParam(0X1770 + n1 * 8 + 2 + nOffSet) / 100.0;    // CMD_E: E 通道
                double CMD_F = m_AModbusChannel.ReadParam(0X1770 + n1 * 8 + 4 + nOffSet) / 100.0;    // CMD_F: F 通道
                double CMD_T = m_AModbusChannel.ReadParam(0X1770 + n1 * 8 + 6 + nOffSet) / 100.0;    // CMD_T: T 通道
              

                double MAM = m_AModbusChannel.ReadParam(0X1838 + n1 * 8 + nOffSet) / 100.0;       // MAM: MidlinAmplitude        中位扩增值  
                double MAM_E = m_AModbusChannel.ReadParam(0X1838 + n1 * 8 + 2 + nOffSet) / 100.0;    // MAM_E: E 通道
                double MAM_F = m_AModbusChannel.ReadParam(0X1838 + n1 * 8 + 4 + nOffSet) / 100.0;    // MAM_F: F 通道
                double MAM_T = m_AModbusChannel.ReadParam(0X1838 + n1 * 8 + 6 + nOffSet) / 100.0;    // MAM_T: T 通道
	            double mam230 = 0; double mam260 = 0; double mam280 = 0; double mam320 = 0;
                // The product is positive only when both differences are nonzero and share a sign,
                // so the ratio passed to Log10 is positive. For example, MAM 50, CMD 10 and AMD
                // 110 give log10(0.4) ≈ -0.398. Any other case, or any exception, leaves the value
                // at 0.
                if ((MAM - CMD) * (AMD - CMD) > 0)
                    {
		            try
		                {
                        mam230 = Math.Log10((MAM - CMD) / (AMD - CMD));
                        }
                    catch{}
                    }

                if ((MAM_E - CMD_E) * (AMD_E - CMD_E) > 0)
                    {
                    try
                        {
                        mam260 = Math.Log10((MAM_E - CMD_E) / (AMD_E - CMD_E));
                        }
                    catch{}
                    }

                if ((MAM_F - CMD_F) * (AMD_F - CMD_F) > 0)
		            {
                      try
			            {
                        mam280 = Math.Log10((MAM_F - CMD_F) / (AMD_F - CMD_F));
                        }
                    catch{}
			        }

                if ((MAM_T - CMD_T) * (AMD_T - CMD_T) > 0)
                    {
                    try
                        {
                        mam320 = Math.Log10((MAM_T - CMD_T) / (AMD_T - CMD_T));
                        }
                    catch{}
                    }

                // The T channel result is subtracted from the other three as a baseline before
                // calibration.
                double x230 = mam230 - mam320;
                double x260 = mam260 - mam320;
                double x280 = mam280 - mam320;

                // The 260 input is capped at 1.9 before the polynomial, so any larger value gives
                // the same y_260.
                if (x260 > 1.9)
                    x260 = 1.9;
              

                // Coefficient sets 0 to 3 belong to the 230, 260, 280 and 320 channels.
                // ProcessMonitor.OpticsCoefficients must hold at least four entries.
                OpticsCoefficient azone1 = ProcessMonitor.OpticsCoefficients[0];
                OpticsCoefficient azone2 = ProcessMonitor.OpticsCoefficients[1];
                OpticsCoefficient azone3 = ProcessMonitor.OpticsCoefficients[2];
                OpticsCoefficient azone4 = ProcessMonitor.OpticsCoefficients[3];
               
                // Each y is a sixth-degree polynomial with C0 on x^6, stepping down to C6 as the
                // constant term.
                double y_230 = azone1.C0 * Math.Pow(x230, 6) + azone1.C1 * Math.Pow(x230, 5) +
                    azone1.C2 * Math.Pow(x230, 4) + azone1.C3 * Math.Pow(x230, 3) +
                    azone1.C4 * Math.Pow(x230, 2) + azone1.C5 * x230 +
                    azone1.C6;

                double y_260 = azone2.C0 * Math.Pow(x260, 6) + azone2.C1 * Math.Pow(x260, 5) +
                    azone2.C2 * Math.Pow(x260, 4) + azone2.C3 * Math.Pow(x260, 3) +
                    azone2.C4 * Math.Pow(x260, 2) + azone2.C5 * x260 +
                    azone2.C6;

                double y_280 = azone3.C0 * Math.Pow(x280, 6) + azone3.C1 * Math.Pow(x280, 5) +
                    azone3.C2 * Math.Pow(x280, 4) + azone3.C3 * Math.Pow(x280, 3) +
                    azone3.C4 * Math.Pow(x280, 2) + azone3.C5 * x280 +
                    azone3.C6;

                // The 320 result ignores x and is just the constant term of its coefficient set.
                double y_320 = azone4.C6;

                Concentration[i][0] = y_230;
                // A 260 result of 0.02 or less is stored as 0, which also makes its derived
                // concentration 0.
                Concentration[i][1] =y_260>0.02? y_260 :0;
                Concentration[i][2] = y_280;
                Concentration[i][3] = y_320;
            }
            return Concentration;
        }

        /// <summary>
        /// Reads the controller and recomputes on every get, returning null when disconnected. The
        /// 40 or 50 factor here is chosen by recipe name prefix, not by the SAMPLE_TYPE register
        /// the collect methods use.
        /// </summary>
        public static List<double> SampleConcentration
        {
            get
            {
                if (!m_AModbusChannel.IsConnected)
                {
                    return null;
                }

                ReadConcentration(ProcessMonitor.TotalSampleNumber);

                string szRecipeName = FunctionProcessor.ConvertCMDToString(MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue((int)D_REGISTER.PROGRAM_NAME_L, 2));
                List<double> ret = new List<double>();
                for (int i = 0; i < ProcessMonitor.TotalSampleNumber; i++)
                {
                    double dRetIndex = 0.0;
                    // Names starting with 601, 610 or 631 use 40, and all others use 50. For
                    // example, a 260 value of 0.2 gives 8.0 or 10.0.
                    if (szRecipeName.StartsWith("601") || szRecipeName.StartsWith("610")|| (szRecipeName.StartsWith("631")))
                    {
                        dRetIndex = Concentration[i][1] * 40;
                    }
                    else
                    {
                        dRetIndex = Concentration[i][1] * 50;
                    }
                    ret.Add(dRetIndex);
                }
                return ret;
            }
        }

        /// <summary>
        /// Zeroes one half of the table. nRun 0 clears rows 0 to 23, and any other value clears
        /// rows 24 to 47.
        /// </summary>
        public static void ClearConcentration(int nRun) //删除光密度信息
        {
            if (nRun == 0)
            {
                for (int i = 0; i < 24; i++)
                {
                    // Fresh arrays replace the rows, so arrays a caller got earlier through
                    // Concentration keep their old values.
                    Concentration[i] = new double[4];
                }
            }
            else
            {
                for (int i = 24; i < 48; i++)
                {
                    Concentration[i] = new double[4];
                }
            }
        }

        /// <summary>
        /// Shared table of 48 rows, each holding the 230, 260, 280 and 320 results in that column
        /// order. ReadConcentration fills it, and the collect methods and SampleConcentration read
        /// it.
        /// </summary>
        public static List<double[]> Concentration { get; set; }

        /// <summary>
        /// Creates 48 zeroed rows, covering both 24-sample blocks that ReadConcentration addresses.
        /// </summary>
        private static void InitOpticalData()
        {
            Concentration = new List<double[]>();
            Concentration.Clear();
            for (int i = 0; i < 48; i++)
            {
                Concentration.Add(new double[4]);
            }
        }
        #endregion

        #region Cell definition of report(x, y), <Sheet>!A1 is the (0, 0)
        //report定义

        //表头所在列
        public static int[] CellUserName = new int[] { 1, 4 };
        /// <summary>
        /// Single-value header cells share the second coordinate 2 and step the first by 1 per
        /// field. CellEndDateTime is only written by SaveFinalReportFile.
        /// </summary>
        public static int[] CellProgramCode = new int[] { 2, 2 };
        public static int[] CellSampleVol = new int[] { 3, 2 };
        public static int[] CellElutionVol = new int[] { 4, 2 };
        public static int[] CellDNase = new int[] { 5, 2 };
        public static int[] CellInternalControl = new int[] { 6, 2 };
        public static int[] CellElutionBuffer = new int[] { 7, 2 };
        public static int[] CellLysisTime = new int[] { 8, 2 };
        public static int[] CellOptics = new int[] { 9, 2 };
        public static int[] CellSampleNumber = new int[] { 10, 2 };
        public static int[] CellStartDateTime = new int[] { 11, 2 };
        public static int[] CellEndDateTime = new int[] { 12, 2 };
        public static int[] CellSerialNumber = new int[] { 13, 2 };
        public static int[] CellKitBarcode = new int[] { 14, 2 };

        //表头所在行
        public static int[] CellBarcodeType = new int[] { 2, 5 };
        /// <summary>
        /// Per-sample columns give the first row of each list. Writers add the sample index to the
        /// first coordinate and keep the second as the column.
        /// </summary>
        public static int[] CellSampleBarcode = new int[] { 3, 5 };
        public static int[] CellElutionBarcode = new int[] { 3, 6 };
        public static int[] CellSampleConcentration = new int[] { 3, 7 };
        public static int[] CellRatio260To280 = new int[] { 3, 8 };
        public static int[] CellRatio260To230 = new int[] { 3, 9 };
        public static int[] CellConcentration_260 = new int[] { 3, 10 };
        public static int[] CellConcentration_280 = new int[] { 3, 11 };
        public static int[] CellConcentration_230 = new int[] { 3, 12 };
        #endregion
    }

    /// <summary>
    /// The run registers the report reads back: the addresses ParamSelectResultPage.btn_Start_Click
    /// writes, under their DeviceChannel names.
    /// </summary>
    public enum D_REGISTER
    {
        /// <summary>
        /// Each value is taken from the DeviceChannel address enum, so moving an address there
        /// moves what the report reads. PROGRAM_NAME_L is read as two words.
        /// </summary>
        PROGRAM_NAME_L = (int)MODBUSTest.DeviceChannel.D_Address.CURRENT_RECIPE,
        SAMPLE_VOLUME = (int)MODBUSTest.DeviceChannel.D_Address.SAMPLE_VOLUME,
        ELUTION_VOLUME = (int)MODBUSTest.DeviceChannel.D_Address.ELUTION,
        STEP_SELECTED = (int)MODBUSTest.DeviceChannel.D_Address.CONTROL_MODE,
        DNASE_SELECTED = (int)MODBUSTest.DeviceChannel.D_Address.DNASE,
        INTERNAL_CONTROL_SELECTED = (int)MODBUSTest.DeviceChannel.D_Address.INTERNAL_CONTROL,
        ELUTION_BUFFER_TYPE_SELECTED = (int)MODBUSTest.DeviceChannel.D_Address.BUFFER,
        OPTICS_SELECTED = (int)MODBUSTest.DeviceChannel.D_Address.OPTICS,
        SAMPLE_SELECTED = (int)MODBUSTest.DeviceChannel.D_Address.TOTAL_SAMPLE_NUMBER,
        // No DeviceChannel name and no writer in this program: the free word D2812 of the run
        // parameter block, set by the controller; 0 gives the x50 factor.
        SAMPLE_TYPE = 2812,
    }

    /// <summary>
    /// Bit addresses read with ReadMValue. The first returned boolean of ALLOW_COOL decides the
    /// Cooler text.
    /// </summary>
    public enum M_REGISTER
    {
        ALLOW_COOL = (int)MODBUSTest.DeviceChannel.M_Address.COOLER,
    }

    /// <summary>
    /// One report row. All measurement values are kept as text formatted to three decimals, so
    /// SaveFinalReportFile has to parse SampleConcentration again before it can compare it.
    /// </summary>
    public class SampleData
    {
        /// <summary>
        /// 1-based position set by GetBarcodeData. Rows padded by CollectAZoneOpticsData keep the
        /// default 0.
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Sample Barcode
        /// </summary>
        public string SampleBarcode { get; set; }

        /// <summary>
        /// Elution Barcode
        /// </summary>
        public string ElutionBarcode { get; set; }

        /// <summary>
        /// Blood Tube Barcode
        /// </summary>
        public string BloodBarcode { get; set; }

        /// <summary>
        /// Sample amplification concentration
        /// </summary>
        public string SampleConcentration { get; set; }
        /// <summary>
        /// Concentration sample  at 230nm
        /// </summary>
        public string Concentration_230 { get; set; }
        /// <summary>
        /// Concentration sample  at 260nm
        /// </summary>
        public string Concentration_260 { get; set; }
        /// <summary>
        /// Concentration sample  at 280nm
        /// </summary>
        public string Concentration_280 { get; set; }
        /// <summary>
        /// Concentration sample  at 320nm
        /// </summary>
        public string Concentration_320 { get; set; }
        /// <summary>
        /// Ratio of 260/280
        /// </summary>
        public string Ratio260To280 { get; set; }
        /// <summary>
        /// Ratio of 260/230
        /// </summary>
        public string Ratio260To230 { get; set; }
     
    }    
}
