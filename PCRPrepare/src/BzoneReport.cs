/*
 * Collects the facts of one B-zone run into static state and writes them into a CSV report, one
 * cell at a time, through CSVTool. Before a run, a GeneratePreRunReport overload stores the
 * operator name, the start time and either the plain sample list or the serial-dilute sub-entries.
 * SavePreRunCSVFile then fills a template with the sample tray and output tray tables. After the
 * run, GenerateFinalReport records the end time and the NG flag arrays, and SaveFinalReportFile
 * reopens a file under ReportBackup to add the end time, a PASS or NG result per output tube, and
 * a copy of the output columns into the transfer columns. ModifyCell and GetCell take no file
 * argument, so CSVTool works on the last opened file and each file's calls must run between its
 * OpenFile and SaveFile.
 */
using MODBUSTest;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using PLCCommunicateTool;
namespace PCRPrepare
{
    public static class BzoneReport
    {
        static FX35ModbusCommunicateChannel m_BModbusChannel = null;

        public static void Init()
        {
            // Takes the first channel in ModbusManager.modbusChannels, so that list must already
            // hold at least one channel when Init is called.
            m_BModbusChannel = ModbusManager.modbusChannels[0];
        }

        // The pictures are held as objects, so the report's cells can be written where WPF does not load.
        static object[] s_SettingImages = new object[5];
        /// <summary>
        /// Slots 0 to 3 hold the premix A to D pictures and slot 4 holds the measurement picture; a
        /// slot that was never set reads back as null.
        /// </summary>
        public static Image PremixASetting { get { return (Image)s_SettingImages[0]; } set { s_SettingImages[0] = value; } }
        public static Image PremixBSetting { get { return (Image)s_SettingImages[1]; } set { s_SettingImages[1] = value; } }
        public static Image PremixCSetting { get { return (Image)s_SettingImages[2]; } set { s_SettingImages[2] = value; } }
        public static Image PremixDSetting { get { return (Image)s_SettingImages[3]; } set { s_SettingImages[3] = value; } }
        public static Image MeasureSetting { get { return (Image)s_SettingImages[4]; } set { s_SettingImages[4] = value; } }
        #region 工作站人員資訊
        /// <summary>
        /// Filled from SystemEnviroment.UserName by either GeneratePreRunReport overload and
        /// written into the report at CellUserName.
        /// </summary>
        public static string UserName { get; set; }
        #endregion

        #region 反應Tray的設定( 反應Kit中最低的Sample Position )
        public static int[] Title = new int[] { 1, 1 };
        #endregion
        #region 時間相關資訊
        /// <summary>
        /// Each cell position is a two-element array. The table writers add their running offset to
        /// element 0 and keep element 1 fixed, so element 0 steps down the table and element 1
        /// picks the column.
        /// </summary>
        public static int[] CellUserName = new int[] { 1, 5 };                // 工作站人員姓名
        public static int[] CellStartTime = new int[] { 2, 2 };               // 開始時間資訊
        public static int[] CellEndTime = new int[] { 3, 2 };                 // 結束時間資訊
        #endregion
        #region Sample Tray的相關資訊
        public static int[] CellSampleTrayName = new int[] { 6, 1 };         // Sample Tray名稱資訊
        /// <summary>
        /// The sample table starts at {8, 2} and runs through column 4, with one entry per sample
        /// and no gaps.
        /// </summary>
        public static int[] CellSampleTableName = new int[] { 8, 2 };        // Sample Tray的檢體名稱資訊
        public static int[] CellSampleTableType = new int[] { 8, 3 };        // Sample Tray的檢體Type資訊
        public static int[] CellSampleTableConcentrate = new int[] { 8, 4 }; // Sample Tray的檢體濃度資訊
        /// <summary>
        /// Shares position {8, 10} with CellOutputTableAssay and CellOutputTableDilute below.
        /// </summary>
        public static int[] CellSampleTableDilute = new int[] { 8, 10 };      // Sample Tray的檢體稀釋列數( Dilute Mode 用 )
        #endregion
        #region Output Tray的相關資訊
        public static int[] CellOutputTrayName = new int[] { 6, 6 };         // Output Tray名稱資訊
        public static int[] CellOutputTableCoord = new int[] { 8, 7 };       // Output Tray位置資訊
        public static int[] CellOutputTableName = new int[] { 8, 8 };        // Output Tray的檢體名稱資訊
        public static int[] CellOutputTableType = new int[] { 8, 9 };        // Output Tray的檢體Type資訊
        /// <summary>
        /// Non-dilute modes write each tube's ReactionSelect here, while serial dilute mode writes
        /// the concentration string into the same column through CellOutputTableDilute.
        /// </summary>
        public static int[] CellOutputTableAssay = new int[] { 8, 10 };       // Output Tray反應類型資訊
        public static int[] CellOutputTableDilute = new int[] { 8, 10 };      // Output Tray的檢體稀釋列數( Dilute Mode 用 )
        #endregion
        #region 一些其他資訊
        public static int[] CellSampleTableTypeTitle = new int[] { 6, 4 };  // 代表原始檢體Type的表頭位置
        /// <summary>
        /// SavePreRunCSVFile overwrites this header with "Dilute" in serial dilute mode.
        /// </summary>
        public static int[] CellConcentrationOrDilute = new int[] { 7, 4 };  // 代表原始檢體是Concentration或是Dilute用的表頭位置
        /// <summary>
        /// WriteDiluteOutputTrayData sets this header to "Concentration", above the same column
        /// that then holds each tube's concentration string.
        /// </summary>
        public static int[] CellAssayOrConcentration = new int[] { 7, 10 };   // 代表Output Tray是Assay或是Dilute的表頭位置
        /// <summary>
        /// Result entries use the same offsets as the output table entries, so each PASS or NG
        /// lands on the same line as its tube.
        /// </summary>
        public static int[] CellSampleResult = new int[] { 8, 11 };         // 檢體Pass Fail結果的表格位置
        #endregion
        #region Transfer Tray的相關資訊
        public static int[] CellTransferTrayName = new int[] { 6, 13 };         // Transfer Tray名稱資訊
        /// <summary>
        /// The transfer table starts at {8, 15} and runs through column 17. It is filled by copying
        /// the output table cell by cell.
        /// </summary>
        public static int[] CellTransferTableName = new int[] { 8, 15 };        // Transfer Tray的檢體名稱資訊
        public static int[] CellTransferTableType = new int[] { 8, 16 };        // Transfer Tray的檢體Type資訊
        public static int[] CellTransferTableAssay = new int[] { 8, 17 };       // Transfer Tray反應類型資訊
        #endregion

        /// <summary>
        /// 開始Run之前的Report資訊
        /// </summary>
        /// <param name="members"></param>
        public static void GeneratePreRunReport(List<Member> members)
        {
            // 産生報表時的工作站人員姓名
            UserName = SystemEnviroment.UserName;

            // 産生報表時的原始SampleTray資訊
            SampleSourceData = members;

            // 産生報表時的開始時間資訊
            StartDateTime = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

            // 不是Dilute Mode，因此將DiluteMode關閉
            m_isDiluteMode = false;
        }
        
        /// <summary>
        /// 開始Run之前的Report資訊( Dilute模式用 )
        /// </summary>
        /// <param name="serialDiluteSubDatas"></param>
        public static void GeneratePreRunReport( List<SerialDiluteSubData> serialDiluteSubDatas )
        {
            // 産生報表時的工作站人員姓名
            UserName = SystemEnviroment.UserName;
            
            // 産生報表時的原始SampleTray資訊
            SampleDiluteSubData = serialDiluteSubDatas;
            
            // 産生報表時的開始時間資訊
            StartDateTime = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            
            // Dilute Mode，因此將DiluteMode開啓
            m_isDiluteMode = true;
        }

        /// <summary>
        /// Run之後的Report資訊
        /// </summary>
        public static void GenerateFinalReport()
        {
            // Uses the same local-time pattern as the start time; in .NET the slash in this
            // pattern becomes the current culture's date separator.
            EndDateTime = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            // The NG arrays are taken from BZoneProcessMonitor at this point and are only read
            // later by WriteOutputResultData, so this must run before SaveFinalReportFile.
            isSampleNG = BZoneProcessMonitor.isSampleRunNG;
            isOutputNG = BZoneProcessMonitor.isOutputRunNG;
        }

        /// <summary>
        /// 將Run之前的Report資訊寫進點在工作目錄的CSV檔中
        /// </summary>
        /// <param name="szFilePath"></param>
        public static void SavePreRunCSVFile(string szFilePath)
        {

            // The template is found under the process's current directory, not next to szFilePath,
            // and the filled result is saved to szFilePath as given.
            string szFullPath = System.IO.Path.GetFullPath(szFilePath);



            // 打開模版檔案
            CSVTool.OpenFile(System.IO.Directory.GetCurrentDirectory() + @"\ReportTemp\BZoneReport.csv");

            // 共同的資訊( IsSampleRun & IsOutputRun 都要寫 )
            CSVTool.ModifyCell(CellUserName, UserName);
            // 寫入StartTime資訊
            CSVTool.ModifyCell(new int[] { CellStartTime[0], CellStartTime[1] }, StartDateTime);

            // 不同模式寫不一樣的資訊 
            //  ( IsSampleRun 要寫  ) -> 各別Function
            //  ( IsOutputRun 要寫  ) -> 各別Function
            //  ( Output 要寫成 PCR ) -> 各別Function
            // 有分Dilute跟非Dilute
            switch ( ScreenManager.BPageCurrentType )
            {
                // Normal, ELER and Constant_Dilute share one layout built from SampleSourceData.
                // Any page type not listed here leaves only the operator name and start time
                // filled.
                case ScreenManager.BPageType.Normal:
                case ScreenManager.BPageType.ELER:
                case ScreenManager.BPageType.Constant_Dilute:
                    WriteSampleTrayData();
                    WriteOutputTrayData();
                    break;
                // Serial dilute reads SampleDiluteData and SampleDiluteSubData instead, so the
                // SerialDiluteSubData overload of GeneratePreRunReport must have run first.
                case ScreenManager.BPageType.Serial_Dilute:
                    WriteSampleTrayData();
                    // Relabels the sample table's concentration header before the dilute output
                    // table is written.
                    CSVTool.ModifyCell(new int[] { CellConcentrationOrDilute[0], CellConcentrationOrDilute[1] }, "Dilute");
                    WriteDiluteOutputTrayData();
                    break;
            }
            // 儲存檔案
            CSVTool.SaveFile(szFilePath);
        }

        /// <summary>
        /// 將Run之後的Report資訊寫進點在工作目錄的CSV檔中
        /// </summary>
        /// <param name="szFileName"></param>
        public static void SaveFinalReportFile(string szFileName)
        {
            // Reopens the report kept under ReportBackup in the current directory instead of the
            // blank template. The earlier cells stay, and only the end time, the results and the
            // transfer columns are added.
            string szFullPath = System.IO.Path.GetFullPath(szFileName);

            // 打開模版檔案
            CSVTool.OpenFile(System.IO.Directory.GetCurrentDirectory() + @"\ReportBackup\BZonePreRunReport.csv");
            
            // 共同的資訊( PreRun & FinalRun 都要寫 )
            // 寫入EndTime資訊
            CSVTool.ModifyCell(new int[] { CellEndTime[0], CellEndTime[1] }, EndDateTime);

            // 不同模式寫不一樣的資訊 
            //  ( IsSampleRun 要寫  ) -> 各別Function
            //  ( IsOutputRun 要寫  ) -> 各別Function
            //  ( Output 要寫成 PCR ) -> 各別Function
            // 不分Dilute或非Dilute
            WriteOutputResultData(KitUsage.Output);
            // Must run after the output table exists in the opened file, because the transfer
            // columns are copied from those cells with GetCell.
            WriteTransferTrayData();

            // 儲存檔案
            CSVTool.SaveFile(szFullPath);
        }

        /// <summary>
        /// 寫入檢體Pass Fail結果的資訊
        /// </summary>
        private static void WriteOutputResultData(KitUsage kitUsage)
        {
            // 把Kit數量叫出來
            List<Kit> kit = KitManager.GetTargetKits(kitUsage);
            

            // 搜尋產生的Kit,每一個Sample做一次
            int GeneratePCRNumber = 0;
            // nResultRowOffset steps like the output table's offset so results line up with their
            // tubes. GeneratePCRNumber counts only the tubes that pass the filter and indexes
            // isOutputNG across all kits in order.
            int nResultRowOffset = 0;
            for (int iSearchKitNumber = 0; iSearchKitNumber < kit.Count; iSearchKitNumber++)
            {
                //將檢體一個一個找出來
                for (int iSearchTubeNumber = 0; iSearchTubeNumber < kit[iSearchKitNumber].Tubes.Count; iSearchTubeNumber++)
                {
                    // Only the Output and Transfer usages filter tubes; for any other usage, every
                    // tube gets a result entry.
                    if (kitUsage == KitUsage.Output)
                    {
                        if (!kit[iSearchKitNumber].Tubes[iSearchTubeNumber].isOutput) continue;         // 沒injection Sample的位置表示沒有資訊，Skip
                    }
                    else if (kitUsage == KitUsage.Transfer)
                    {
                        if (!kit[iSearchKitNumber].Tubes[iSearchTubeNumber].isTransferOutput) continue;         // 沒injection Sample的位置表示沒有資訊，Skip
                    }
                    #region 抓出檢體Sample的ID，把檢體型別顯示出來(非NTC、NC、PC的型別)
                    // For a page type not listed in the switch below, SampleID stays 0.
                    int SampleID = 0;
                    switch (ScreenManager.BPageCurrentType )
                    {
                        case ScreenManager.BPageType.Serial_Dilute:
                            // The dilution sample number counts from 0 (InitDiluteTable), as
                            // isSampleNG does.
                            SampleID = kit[iSearchKitNumber].Tubes[iSearchTubeNumber].SampleID;  
                            break;
                        case ScreenManager.BPageType.Normal:
                        case ScreenManager.BPageType.ELER:
                        case ScreenManager.BPageType.Constant_Dilute:
                            SampleID = kit[iSearchKitNumber].Tubes[iSearchTubeNumber].SampleID;
                            break;
                    }
                    
                    #endregion

                    #region [讀取retrieGenerate結果用]
                    switch (ScreenManager.BPageCurrentType)
                    {
                        case ScreenManager.BPageType.Normal:
                        case ScreenManager.BPageType.ELER:
                        case ScreenManager.BPageType.Constant_Dilute:
                            // The control and standard flags are checked first and || stops at the
                            // first true one, so those tubes are marked PASS without reading
                            // isOutputNG. Only plain sample tubes look up their NG flag.
                            if (kit[iSearchKitNumber].Tubes[iSearchTubeNumber].isNTC == true || kit[iSearchKitNumber].Tubes[iSearchTubeNumber].isPC == true ||
                                kit[iSearchKitNumber].Tubes[iSearchTubeNumber].isNC == true || kit[iSearchKitNumber].Tubes[iSearchTubeNumber].isStandard == true ||
                                isOutputNG[GeneratePCRNumber] == false)
                            {
                                // Result rows follow the same row layout as the output tray rows,
                                // including the alternating gaps.
                                CSVTool.ModifyCell(new int[] { CellSampleResult[0] + nResultRowOffset, CellSampleResult[1] }, "PASS");
                            }
                            else
                            {
                                CSVTool.ModifyCell(new int[] { CellSampleResult[0] + nResultRowOffset, CellSampleResult[1] }, "NG");
                            }
                            break;
                        case ScreenManager.BPageType.Serial_Dilute:
                            // In serial dilute mode the flag is per sample, not per tube, so every
                            // tube of one sample gets the same verdict.
                            if (isSampleNG[SampleID] == false)
                            {
                                CSVTool.ModifyCell(new int[] { CellSampleResult[0] + nResultRowOffset, CellSampleResult[1] }, "PASS");
                            }
                            else
                            {
                                CSVTool.ModifyCell(new int[] { CellSampleResult[0] + nResultRowOffset, CellSampleResult[1] }, "NG");
                            }
                            break;
                    }
                    #endregion
                    // Incremented after every written entry, controls included, so index n of
                    // isOutputNG refers to the n-th counted tube.
                    GeneratePCRNumber++;
                    // Example for an Alternating tray with CNumber 8: tubes 0 to 6 move the offset
                    // from 0 to 7; at tube 7 (7 % 8 == 7) it jumps from 7 to 16, leaving offsets 8
                    // to 15 empty. The remainder uses the tube's index in the kit, skipped tubes
                    // included, and the offset carries over between kits.
                    if (kit[iSearchKitNumber].UseTray.Name.IndexOf("Alternating") != -1 &&
                        iSearchTubeNumber % kit[iSearchKitNumber].UseTray.CNumber == kit[iSearchKitNumber].UseTray.CNumber - 1)
                    {
                        nResultRowOffset = nResultRowOffset + kit[iSearchKitNumber].UseTray.CNumber + 1;
                    }
                    else
                    {
                        nResultRowOffset++;
                    }
                }
            }

        }

        /// <summary>
        /// 將Sample Tray的資訊寫進Report檔中
        /// </summary>
        private static void WriteSampleTrayData()
        {
            // 把Kit數量叫出來
            Kit kit = KitManager.GetTargetKit(KitUsage.Sample24);


            // Sample TrayName的資訊儲存
            switch (ScreenManager.BPageCurrentType)
            {
                // ELER and Constant_Dilute label the sample tray with the fixed text "ER & EL";
                // Normal and Serial_Dilute use the Sample24 kit's name.
                case ScreenManager.BPageType.ELER:
                case ScreenManager.BPageType.Constant_Dilute:
                    CSVTool.ModifyCell(new int[] { CellSampleTrayName[0], CellSampleTrayName[1] }, "ER & EL");
                    break;
                case ScreenManager.BPageType.Normal:
                case ScreenManager.BPageType.Serial_Dilute:
                    CSVTool.ModifyCell(new int[] { CellSampleTrayName[0], CellSampleTrayName[1] }, kit.KitName  );
                    break;
            }

            // 各自不同的Sample資訊儲存
            int rowOffset = 0;
            switch (ScreenManager.BPageCurrentType)
            {
                case ScreenManager.BPageType.Normal:
                case ScreenManager.BPageType.ELER:
                case ScreenManager.BPageType.Constant_Dilute:
                    rowOffset = 0;
                    // Writes one entry per SampleSourceData item, in list order, starting at the
                    // table's first row.
                    for (int iSampleNumber = 0; iSampleNumber < SampleSourceData.Count; iSampleNumber++)
                    {
                        // 寫入Sample Tray的檢體Name的表格
                        CSVTool.ModifyCell(new int[] { CellSampleTableName[0] + rowOffset, CellSampleTableName[1] }, SampleSourceData[iSampleNumber].SampleBarcodeName);
                        // 寫入Sample Tray的檢體Type的表格
                        CSVTool.ModifyCell(new int[] { CellSampleTableType[0] + rowOffset, CellSampleTableType[1] }, SampleSourceData[iSampleNumber].Type);
                        // 寫入Sample Tray的檢體Concentration的表格
                        CSVTool.ModifyCell(new int[] { CellSampleTableConcentrate[0] + rowOffset, CellSampleTableConcentrate[1] }, SampleSourceData[iSampleNumber].SampleConcentration);
                        // 列數++
                        rowOffset++;
                    }
                    break;
                case ScreenManager.BPageType.Serial_Dilute:
                    rowOffset = 0;
                    // The count comes from SampleDiluteData, while the names and dilutions come
                    // from SampleDiluteSubData. The dilution is read from the item right after the
                    // SubNumber 0 item, so each sample's sub-entries must sit together in the list
                    // in SubNumber order.
                    for (int iSampleNumber = 0; iSampleNumber < SampleDiluteData.Count; iSampleNumber++)
                    {
                        // Each sample's row is found through its SampleNumber (counted from 0)
                        // and SubNumber 0.
                        int nSubIndex = GetIndexInSampleDiluteSubData(iSampleNumber, 0);
                        // 寫入Sample Tray的檢體Name的表格
                        CSVTool.ModifyCell(new int[] { CellSampleTableName[0] + rowOffset, CellSampleTableName[1] }, SampleDiluteSubData[nSubIndex].SampleBarcodeName);
                        // 寫入Sample Tray的檢體Type的表格
                        CSVTool.ModifyCell(new int[] { CellSampleTableType[0] + rowOffset, CellSampleTableType[1] }, "-" );
                        // 寫入Sample Tray的檢體Concentration的表格
                        CSVTool.ModifyCell(new int[] { CellSampleTableConcentrate[0] + rowOffset, CellSampleTableConcentrate[1] }, SampleDiluteSubData[nSubIndex + 1].Dilute);
                        // 列數++
                        rowOffset++;
                    }
                    break;
            }
        }
        
        /// <summary>
        /// 將Output Tray的資訊寫進Report檔中( Non-Dilute模式用 )
        /// </summary>
        private static void WriteOutputTrayData()
        {
            // 把Kit數量叫出來
            List<Kit> kit = KitManager.GetTargetKits(KitUsage.Output);
            
            // Output Tray名稱的表格
            CSVTool.ModifyCell(new int[] { CellOutputTrayName[0], CellOutputTrayName[1] }, kit[0].KitName);

            // 搜尋Kit，每個Kit的每個Tube都一個一個寫進Report檔中
            int PCR_Offset = 0;
            // Only the first kit's name labels the tray, but the tubes of all kits run into one
            // table through the shared PCR_Offset.
            for (int iSearchKitNumber = 0; iSearchKitNumber < kit.Count; iSearchKitNumber++)
            {
                Kit currentKit = kit[iSearchKitNumber];
                for (int iSearchTubeNumber = 0; iSearchTubeNumber < currentKit.Tubes.Count; iSearchTubeNumber++)
                {
                    // Read before the isOutput check, but used as an index into SampleSourceData
                    // only when the tube is not a control or a standard.
                    int iSampleTrayOrResultPosition = currentKit.Tubes[iSearchTubeNumber].SampleID;   // 第幾個Sample Tray 的位置

                    if (!currentKit.Tubes[iSearchTubeNumber].isOutput) continue;  // 沒有run的東西就先不用管它

                    // The checks run NTC, PC, NC, then Standard, so a tube with more than one flag
                    // takes the first match. Each control type reads its own ID field as an index
                    // into SampleSourceData.
                    if (currentKit.Tubes[iSearchTubeNumber].isNTC)     // 如果這個是NTC
                    {
                        int nNTC_ID = currentKit.Tubes[iSearchTubeNumber].NTCID;
                        // Output Tray名稱儲存
                        CSVTool.ModifyCell(new int[] { CellOutputTableName[0] + PCR_Offset, CellOutputTableName[1] }, SampleSourceData[nNTC_ID].SampleBarcodeName);
                        
                        // Output Tray Type儲存
                        CSVTool.ModifyCell(new int[] { CellOutputTableType[0] + PCR_Offset, CellOutputTableType[1] }, SampleSourceData[nNTC_ID].Type);
                    }
                    else if (currentKit.Tubes[iSearchTubeNumber].isPC)      // 如果這個是PC
                    {
                        int nPC_ID = currentKit.Tubes[iSearchTubeNumber].PC_ID;
                        // Output Tray名稱儲存
                        CSVTool.ModifyCell(new int[] { CellOutputTableName[0] + PCR_Offset, CellOutputTableName[1] }, SampleSourceData[nPC_ID].SampleBarcodeName);

                        // Output Tray Type儲存
                        CSVTool.ModifyCell(new int[] { CellOutputTableType[0] + PCR_Offset, CellOutputTableType[1] }, SampleSourceData[nPC_ID].Type);
                    }
                    else if (currentKit.Tubes[iSearchTubeNumber].isNC)      // 如果這個是NC
                    {
                        int nNC_ID = currentKit.Tubes[iSearchTubeNumber].NC_ID;
                        // Output Tray名稱儲存
                        CSVTool.ModifyCell(new int[] { CellOutputTableName[0] + PCR_Offset, CellOutputTableName[1] }, SampleSourceData[nNC_ID].SampleBarcodeName);

                        // Output Tray Type儲存
                        CSVTool.ModifyCell(new int[] { CellOutputTableType[0] + PCR_Offset, CellOutputTableType[1] }, SampleSourceData[nNC_ID].Type);
                    }
                    else if (currentKit.Tubes[iSearchTubeNumber].isStandard)      // 如果這個是Standard
                    {
                        int nSTANDARD_ID = currentKit.Tubes[iSearchTubeNumber].STANDARD_ID;
                        // Output Tray名稱儲存
                        CSVTool.ModifyCell(new int[] { CellOutputTableName[0] + PCR_Offset, CellOutputTableName[1] }, SampleSourceData[nSTANDARD_ID].SampleBarcodeName);

                        // Output Tray Type儲存
                        CSVTool.ModifyCell(new int[] { CellOutputTableType[0] + PCR_Offset, CellOutputTableType[1] }, SampleSourceData[nSTANDARD_ID].Type);
                    }
                    else      // 如果都不是
                    {
                        // Output Tray名稱儲存
                        CSVTool.ModifyCell(new int[] { CellOutputTableName[0] + PCR_Offset, CellOutputTableName[1] }, SampleSourceData[iSampleTrayOrResultPosition].SampleBarcodeName);

                        // Output Tray Type儲存
                        CSVTool.ModifyCell(new int[] { CellOutputTableType[0] + PCR_Offset, CellOutputTableType[1] }, SampleSourceData[iSampleTrayOrResultPosition].Type);
                    }

                    // Output Tray Assay Usage儲存 
                    CSVTool.ModifyCell(new int[] { CellOutputTableAssay[0] + PCR_Offset, CellOutputTableAssay[1] }, currentKit.Tubes[iSearchTubeNumber].ReactionSelect.ToString());

                    // Uses the same stepping as the result column in WriteOutputResultData; the
                    // two must stay equal or the results will not sit beside their tubes.
                    if (currentKit.UseTray.Name.IndexOf("Alternating") != -1)
                    {
                        if (iSearchTubeNumber % currentKit.UseTray.CNumber == currentKit.UseTray.CNumber - 1)
                        {
                            PCR_Offset = PCR_Offset + currentKit.UseTray.CNumber + 1;
                        }
                        else
                        {
                            PCR_Offset++;
                        }
                    }
                    else
                    {
                        PCR_Offset++;
                    }

                }
            }
        }

        /// <summary>
        /// 將Transfer Tray的資訊寫進Report檔中
        /// </summary>
        private static void WriteTransferTrayData()
        {
            // 把Kit數量叫出來
            List<Kit> kit = KitManager.GetTargetKits(KitUsage.Transfer);

            // A null kit list leaves the transfer columns unwritten. kit[0] is used right after
            // for the name, so the list must not be empty.
            if (kit == null) return;
            
            // Transfer Tray名稱的表格
            CSVTool.ModifyCell(new int[] { CellTransferTrayName[0], CellTransferTrayName[1] }, kit[0].KitName);

            // 將Output Tray的96個位置一個一個複製到Transfer Tray的表格中
            for (int SearchTubeCount = 0; SearchTubeCount < 96; SearchTubeCount++)
            {
                // Reads output offsets 0 to 95 straight through, alternating-tray gaps included,
                // so the transfer table copies the output table's layout entry for entry, empty
                // entries too.
                string szName = CSVTool.GetCell(new int[] { CellOutputTableName[0] + SearchTubeCount, CellOutputTableName[1] });
                string szType = CSVTool.GetCell(new int[] { CellOutputTableType[0] + SearchTubeCount, CellOutputTableType[1] });
                string szAssay = CSVTool.GetCell(new int[] { CellOutputTableAssay[0] + SearchTubeCount, CellOutputTableAssay[1] });
                

                // Transfer Tray名稱儲存
                CSVTool.ModifyCell(new int[] { CellTransferTableName[0] + SearchTubeCount, CellTransferTableName[1] }, szName);

                // Transfer Tray Type儲存
                CSVTool.ModifyCell(new int[] { CellTransferTableType[0] + SearchTubeCount, CellTransferTableType[1] }, szType);

                // Transfer Tray Assay Usage儲存 
                CSVTool.ModifyCell(new int[] { CellTransferTableAssay[0] + SearchTubeCount, CellTransferTableAssay[1] }, szAssay);
            }
        }
        
        /// <summary>
        /// 將Output Tray的資訊寫進Report檔中( Dilute模式用 )
        /// </summary>
        private static void WriteDiluteOutputTrayData()
        {
            // 把Kit數量叫出來
            List<Kit> kit = KitManager.GetTargetKits(KitUsage.Output);
            
            // Output Tray名稱的表格
            CSVTool.ModifyCell(new int[] { CellOutputTrayName[0], CellOutputTrayName[1] }, kit[0].KitName);

            // 濃度Concentration或是Dilute列數的表格
            CSVTool.ModifyCell(new int[] { CellAssayOrConcentration[0], CellAssayOrConcentration[1] }, "Concentration");

            // 搜尋Kit，每個Kit的每個Tube都一個一個寫進Report檔中
            int PCR_Offset = 0;
            // Uses the same shared offset and first-kit naming as WriteOutputTrayData, but writes
            // every tube, with no isOutput check.
            for (int iSearchKitNumber = 0; iSearchKitNumber < kit.Count; iSearchKitNumber++)
            {
                Kit currentKit = kit[iSearchKitNumber];
                for (int iSearchTubeNumber = 0; iSearchTubeNumber < currentKit.Tubes.Count; iSearchTubeNumber++)
                {
                    int iResultPosition = currentKit.Tubes[iSearchTubeNumber].SampleID;                  // 抓取現在正在搜尋那個位置屬於哪一個Result(Sample)
                    int iDiluteSubNumber = currentKit.Tubes[iSearchTubeNumber].DiluteSubNumber;          // 抓取現在正在搜尋那個位置屬於哪一個Result(Sample)的subNumber

                    // A tube with no sample or sub number ends the whole method, so later tubes
                    // and later kits are left unwritten.
                    if (iResultPosition == (-1) || iDiluteSubNumber == (-1)) return;

                    // Finds the sub-entry that matches this tube's sample and sub number; its
                    // SampleBarcodeName and ConcentrationString fill the entry.
                    int nIndex = GetIndexInSampleDiluteSubData(iResultPosition, iDiluteSubNumber);
                    // Output Tray名稱儲存
                    CSVTool.ModifyCell(new int[] { CellOutputTableName[0] + PCR_Offset, CellOutputTableName[1] }, SampleDiluteSubData[nIndex].SampleBarcodeName);

                    // Output Tray Type儲存
                    CSVTool.ModifyCell(new int[] { CellOutputTableType[0] + PCR_Offset, CellOutputTableType[1] }, "-");

                    // Output Tray Dilute Usage儲存 
                    CSVTool.ModifyCell(new int[] { CellOutputTableDilute[0] + PCR_Offset, CellOutputTableDilute[1] }, SampleDiluteSubData[nIndex].ConcentrationString);


                    // The Alternating-tray stepping matches WriteOutputTrayData, which
                    // WriteOutputResultData also follows for its result entries.
                    if (currentKit.UseTray.Name.IndexOf("Alternating") != -1)
                    {
                        if (iSearchTubeNumber % currentKit.UseTray.CNumber == currentKit.UseTray.CNumber - 1)
                        {
                            PCR_Offset = PCR_Offset + currentKit.UseTray.CNumber + 1;
                        }
                        else
                        {
                            PCR_Offset++;
                        }
                    }
                    else
                    {
                        PCR_Offset++;
                    }
                }
            }

        }

        /// <summary>
        /// 取得檢體編號和小項編號
        /// </summary>
        /// <param name="nSampleNumber">檢體編號</param>
        /// <param name="nDiluteNumber">稀釋項編號</param>
        /// <returns></returns>
        private static int GetIndexInSampleDiluteSubData(int nSampleNumber, int nDiluteNumber)
        {
            // A linear search that returns the first entry whose SampleNumber and SubNumber both
            // match, or -1 when none does; with duplicates, the earliest entry wins.
            for (int i = 0; i < SampleDiluteSubData.Count; i++)
            {
                if (nSampleNumber == SampleDiluteSubData[i].SampleNumber && nDiluteNumber == SampleDiluteSubData[i].SubNumber)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Set by the Member overload of GeneratePreRunReport. It is indexed by the SampleID and by
        /// the control IDs of the output tubes.
        /// </summary>
        public static List<Member> SampleSourceData { get; set; } // 産生報表用的原始SampleTray資訊
        /// <summary>
        /// Only its Count is read here; it sets how many sample entries serial dilute mode writes.
        /// </summary>
        public static List<SerialDilute> SampleDiluteData { get; set; } // 産生報表用的原始SampleTray資訊
        /// <summary>
        /// Set by the SerialDiluteSubData overload of GeneratePreRunReport and searched by
        /// GetIndexInSampleDiluteSubData.
        /// </summary>
        public static List<SerialDiluteSubData> SampleDiluteSubData { get; set; } // 産生報表用的原始SampleTray資訊
        /// <summary>
        /// Set before the run and written into the report at CellStartTime.
        /// </summary>
        public static string StartDateTime { get; set; } // 産生報表時的開始時間資訊
        public static string EndDateTime { get; set; } // 産生報表時的終止時間資訊
        /// <summary>
        /// Indexed by the sample number (from 0) in serial dilute mode.
        /// </summary>
        public static bool[] isSampleNG { get; set; }       // 第一部分NG資訊
        /// <summary>
        /// In non-dilute modes, indexed by the number of output tubes already given a result entry,
        /// counted across all kits.
        /// </summary>
        public static bool[] isOutputNG { get; set; }     // 第二部分NG資訊
        /// <summary>
        /// Set to true by the SerialDiluteSubData overload of GeneratePreRunReport and to false by
        /// the Member overload.
        /// </summary>
        static bool m_isDiluteMode = false;               // 判斷是否是dilute模式
        
    }
}
