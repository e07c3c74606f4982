// The B zone run report written at the end of a run (BzoneReport, from ReportTemp\BZoneReport.csv through the
// pre-run copy in ReportBackup\): the user, names and types where ExportFile reads them (row 8 on, columns 8 and
// 9) and the per-output PASS/NG from the run's NG flags, on all 192 rows BZoneFinalReportPage reads; the set-ups'
// command blocks built as GenerateCMD builds them.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace PCRPrepare.Tests
{
    public class BZoneReportTests
    {
        /// <summary>Where the move before an output's draw went, as { X, C } (hundredths of mm).</summary>
        static int[] DrawnFrom(List<FunctionBase> block, int nOutputID)
        {
            int nDraw = block.FindIndex(f => f is FunctionDrawLiquid draw && draw.OutputID == nOutputID);
            FunctionMoveXC move = (FunctionMoveXC)block.Take(nDraw).Last(f => f is FunctionMoveXC);
            return new[] { move.X_Position, move.C_Position };
        }

        static int[] Point(Kit kit, int nPointIndex)
        {
            return new[] { (int)((kit.UseTray.TrayPoints[nPointIndex].XPosition + kit.UseTray.CenterCoord[0]) * 100), (int)((kit.UseTray.TrayPoints[nPointIndex].CPosition + kit.UseTray.CenterCoord[1]) * 100) };
        }

        [Fact]
        public void NtcAndTwoStandardsBuildFromWaterAndStandardRowsAndReportEachWell()
        {
            KitTests.LoadShippedKits();
            BZoneFunctionProcessor.InitVolumeCalculator();
            BZoneFunctionProcessor.isExcuteMode = true;
            BZoneFunctionProcessor.ReactionSettingList = Enumerable.Range(0, 4).Select(i => new ReactionSetting { TemplateVolume = 5, isEnable = true }).ToList();
            ScreenManager.BPageCurrentType = ScreenManager.BPageType.Normal;
            KitManager.Kits[0] = KitManager.GetKitFromDataBase("96 Tip Rack");
            Kit samples = KitManager.GetKitFromDataBase("24 Sample Rack");
            samples.KitUsage = KitUsage.Sample24;
            KitManager.Kits[5] = samples;
            // The manual rack: the page books the NTC water on its Water rows, which its measure table lists;
            // the measured volume becomes ResVolume in GenerateCMD.
            Kit premix = KitManager.GetKitFromDataBase("24 PreMix Prepare Rack");
            Assert.Empty(premix.GetPreMixPrepareList(TubeUsage.PreMixWater));
            List<PreMixKitSetting> water = premix.GetPreMixPrepareList(TubeUsage.Water);
            water[0].ManualInputVol = 500;
            water.ForEach(w => w.ResetVolume());
            List<PreMixKitSetting> standards = premix.GetPreMixPrepareList(TubeUsage.Standard);
            KitManager.Kits[6] = premix;
            // One sample twice, one NTC, two standards on reaction A, laid out and numbered as PutOutputOnCanvas does.
            Kit plate = KitManager.GetKitFromDataBase("96 PCR Plate");
            for (int i = 0; i < 5; i++)
            {
                plate.Tubes[i].isOutput = true;
                plate.Tubes[i].ReactionSelect = Reactions.Reaction_A;
            }
            plate.Tubes[0].SampleID = 0;
            plate.Tubes[1].SampleID = 0;
            plate.Tubes[2].isNTC = true;
            plate.Tubes[2].NTCID = 1;
            plate.Tubes[3].isStandard = true;
            plate.Tubes[3].STANDARD_ID = 2;
            plate.Tubes[4].isStandard = true;
            plate.Tubes[4].STANDARD_ID = 3;
            KitManager.Kits[4] = plate;

            List<FunctionBase> block = BZoneFunctionProcessor.PutRefOnOutput(TubeUsage.NTC);
            block.AddRange(BZoneFunctionProcessor.PutStandartOnOutput());

            Assert.Equal(Point(premix, water[0].ID - 1), DrawnFrom(block, 2));
            // The NTC books only its template volume against its water row.
            Assert.Equal(500 - 5, water[0].ResVolume, 6);
            Assert.Equal(5, plate.Tubes[2].WaterVolume);
            // Standard tube n draws from the n-th of the consecutive Standard rows.
            Assert.Equal(standards[0].ID + 1, standards[1].ID);
            Assert.Equal(Point(premix, standards[0].ID - 1), DrawnFrom(block, 3));
            Assert.Equal(Point(premix, standards[1].ID - 1), DrawnFrom(block, 4));
            Assert.Equal(3, block.Count(f => f is FunctionGetTip));
            // With the agent kit's premix water in use, the water is booked on the PreMixWater row first.
            Kit agent = KitManager.GetKitFromDataBase("Generic PCR Kit");
            PreMixKitSetting premixWater = agent.GetPreMixPrepareList(TubeUsage.PreMixWater)[0];
            premixWater.ManualInputVol = 500;
            premixWater.ResetVolume();
            KitManager.Kits[6] = agent;
            Assert.Equal(Point(agent, premixWater.ID - 1), DrawnFrom(BZoneFunctionProcessor.PutRefOnOutput(TubeUsage.NTC), 2));
            // Constant dilution with the agent kit: a sample of 100 diluted to 20 gets its water from that row too.
            Kit eler = KitManager.GetTargetKit(KitUsage.Sample);
            SampleSourceData.InitSampleData(1);
            SampleSourceData.Members[0].SampleConcentration = "100";
            List<int[]> dilutionMoves = BZoneFunctionProcessor.PutWaterForSameConcentration(1, 20).OfType<FunctionMoveXC>().Select(m => new[] { m.X_Position, m.C_Position }).ToList();
            Assert.Equal(new[] { Point(agent, premixWater.ID - 1), Point(eler, 24) }, dilutionMoves.Take(2));

            // More wells of the sample and a second plate make 124 output wells (the page allows 192 on two plates).
            Kit plate2 = KitManager.GetKitFromDataBase("96 PCR Plate");
            foreach (Tube tube in plate.Tubes.Skip(5).Take(23).Concat(plate2.Tubes))
            {
                tube.isOutput = true;
                tube.ReactionSelect = Reactions.Reaction_A;
                tube.SampleID = 0;
            }
            KitManager.Kits[7] = plate2;
            List<Member> members = new List<Member>
            {
                new Member { SampleBarcodeName = "S1", Type = "unknown", SampleConcentration = "10" },
                new Member { SampleBarcodeName = "N1", Type = "NTC", SampleConcentration = "-" },
                new Member { SampleBarcodeName = "STD1", Type = "Standard", SampleConcentration = "-" },
                new Member { SampleBarcodeName = "STD2", Type = "Standard", SampleConcentration = "-" },
            };
            SystemEnviroment.UserName = "operator1";
            Directory.CreateDirectory("ReportBackup");
            BzoneReport.GeneratePreRunReport(members);
            BzoneReport.SavePreRunCSVFile("ReportBackup\\BZonePreRunReport.csv");
            BZoneProcessMonitor.isOutputRunNG = new bool[192];
            BZoneProcessMonitor.isOutputRunNG[1] = true;
            BZoneProcessMonitor.isOutputRunNG[2] = true;
            BZoneProcessMonitor.isOutputRunNG[123] = true;
            BzoneReport.GenerateFinalReport();
            BzoneReport.SaveFinalReportFile("ReportBackup\\BzoneReportTest.csv");

            CSVTool.OpenFile("ReportBackup\\BzoneReportTest.csv");
            string[] Column(int nColumn) => Enumerable.Range(8, 5).Select(r => CSVTool.GetCell(new[] { r, nColumn })).ToArray();
            Assert.Contains("B Zone Run Report", CSVTool.GetCell(BzoneReport.Title));
            Assert.Equal("operator1", CSVTool.GetCell(BzoneReport.CellUserName));
            // Cell by cell, as BZoneFinalReportPage.Page_Loaded reads its 192 deck rows: one position a row,
            // numbered on into the second plate's 96 rows.
            List<string[]> rows = new List<string[]>();
            for (int item = 0; item < 192; item++)
                rows.Add(new[] { BzoneReport.CellOutputTableCoord, BzoneReport.CellOutputTableName, BzoneReport.CellOutputTableType, BzoneReport.CellSampleResult }
                    .Select(cell => CSVTool.GetCell(new[] { cell[0] + item, cell[1] })).ToArray());
            Assert.Equal(Enumerable.Range(1, 192).Select(n => n.ToString()), rows.Select(r => r[0]));
            Assert.Equal("24 Sample Rack", CSVTool.GetCell(BzoneReport.CellSampleTrayName));
            Assert.Equal(new[] { "S1", "S1", "N1", "STD1", "STD2" }, Column(8));
            Assert.Equal(new[] { "unknown", "unknown", "NTC", "Standard", "Standard" }, Column(9));
            Assert.Equal("Reaction_A", CSVTool.GetCell(new[] { 8, 10 }));
            // Controls and standards pass whatever their flag says.
            Assert.Equal(new[] { "PASS", "NG", "PASS", "PASS", "PASS" }, Column(11));
            Assert.Equal(Enumerable.Repeat("PASS", 118).Concat(new[] { "NG" }), Enumerable.Range(13, 119).Select(r => CSVTool.GetCell(new[] { r, 11 })));
        }

        [Fact]
        public void SerialDilutionDrawsEachSampleFromItsRackPointAndReportsItsTubes()
        {
            KitTests.LoadShippedKits();
            BZoneFunctionProcessor.InitVolumeCalculator();
            BZoneFunctionProcessor.isExcuteMode = true;
            KitManager.Kits[0] = KitManager.GetKitFromDataBase("96 Tip Rack");
            Kit samples = KitManager.GetKitFromDataBase("24 Sample Rack");
            samples.KitUsage = KitUsage.Sample24;
            KitManager.Kits[5] = samples;
            Kit dilute = KitManager.GetKitFromDataBase("Dilute Prepare Rack");
            dilute.GetPreMixPrepareList(TubeUsage.Water)[0].ManualInputVol = 500;
            dilute.GetPreMixPrepareList(TubeUsage.Water).ForEach(w => w.ResetVolume());
            KitManager.Kits[6] = dilute;
            Kit plate = KitManager.GetKitFromDataBase("96 PCR Plate");
            KitManager.Kits[4] = plate;
            // Two samples diluted 10x twice, numbered as InitDiluteTable numbers them; their rows and output
            // points as GetSubDataFromDiluteSetting and PutSerialDiluteOutputOnCanvas lay them out.
            BzoneReport.SampleDiluteData = new List<SerialDilute>();
            List<SerialDiluteSubData> subData = new List<SerialDiluteSubData>();
            int nPoint = 0;
            for (int i = 0; i < 2; i++)
            {
                BzoneReport.SampleDiluteData.Add(new SerialDilute { SampleNumber = i, SampleBarcodeName = "D" + (i + 1), Dilute = 10, RepeatTimes = 3, isSetFinished = true });
                for (int j = 0; j < 3; j++)
                {
                    SerialDiluteSubData data = new SerialDiluteSubData { SampleNumber = i, SubNumber = j, SampleBarcodeName = "D" + (i + 1), ConcentrationString = "10^-" + j, Dilute = j == 0 ? "1" : "10x", MixVolume = BZoneFunctionProcessor.DILUTE_VOLUME * 10 / 9, WaterVolume = j == 0 ? 0 : BZoneFunctionProcessor.DILUTE_VOLUME };
                    if (j > 0)
                    {
                        plate.Tubes[nPoint].isOutput = true;
                        plate.Tubes[nPoint].SampleID = i;
                        plate.Tubes[nPoint].DiluteSubNumber = j;
                        data.TrayID = 4;
                        data.PointID = nPoint++;
                    }
                    subData.Add(data);
                }
            }
            ScreenManager.BPageCurrentType = ScreenManager.BPageType.Serial_Dilute;
            try
            {
                List<FunctionBase> block = BZoneFunctionProcessor.GotoZero();
                block.AddRange(BZoneFunctionProcessor.PutDiluteWaterOnOutput(subData));
                block.AddRange(BZoneFunctionProcessor.PutSampleDiluteOnOutput(subData, false));

                Assert.Equal(new[] { 0, 1 }, block.OfType<FunctionChangeStatus>().Where(s => s.MainStatus == (int)BZoneFunctionProcessor.PCRStatus.PutTemplate).Select(s => s.SubStatus));
                Assert.Equal(Point(samples, 1), DrawnFrom(block, 2));

                Directory.CreateDirectory("ReportBackup");
                BzoneReport.GeneratePreRunReport(subData);
                BzoneReport.SavePreRunCSVFile("ReportBackup\\BZonePreRunReport.csv");
                BZoneProcessMonitor.isOutputRunNG = new bool[96];
                BZoneProcessMonitor.isSampleRunNG = new bool[96];
                BZoneProcessMonitor.isSampleRunNG[1] = true;   // the second sample NG (the PLC counts samples from 0)
                BzoneReport.GenerateFinalReport();
                BzoneReport.SaveFinalReportFile("ReportBackup\\BzoneDiluteReportTest.csv");

                CSVTool.OpenFile("ReportBackup\\BzoneDiluteReportTest.csv");
                string[] Column(int nColumn, int nRows) => Enumerable.Range(8, nRows).Select(r => CSVTool.GetCell(new[] { r, nColumn })).ToArray();
                Assert.Equal(new[] { "D1", "D2" }, Column(2, 2));
                Assert.Equal(new[] { "10x", "10x" }, Column(4, 2));
                Assert.Equal(new[] { "D1", "D1", "D2", "D2" }, Column(8, 4));
                Assert.Equal(new[] { "10^-1", "10^-2", "10^-1", "10^-2" }, Column(10, 4));
                Assert.Equal(new[] { "PASS", "PASS", "NG", "NG" }, Column(11, 4));
            }
            finally
            {
                ScreenManager.BPageCurrentType = ScreenManager.BPageType.Normal;
            }
        }
    }
}
