// The B zone run report written at the end of a run (BzoneReport, from ReportTemp\BZoneReport.csv through the
// pre-run copy in ReportBackup\): the user, names and types where ExportFile reads them (row 8 on, columns 8 and
// 9) and the per-output PASS/NG from the run's NG flags, on all 192 rows BZoneFinalReportPage reads.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace PCRPrepare.Tests
{
    public class BZoneReportTests
    {
        [Fact]
        public void FinalReportHoldsUserAnd192OutputRowsWithNamesTypesAndResults()
        {
            KitTests.LoadShippedKits();
            ScreenManager.BPageCurrentType = ScreenManager.BPageType.Normal;
            Kit samples = KitManager.GetKitFromDataBase("24 Sample Rack");
            samples.KitUsage = KitUsage.Sample24;
            KitManager.Kits[5] = samples;
            Kit plate = KitManager.GetKitFromDataBase("96 PCR Plate");
            plate.Tubes[0].isOutput = true;
            plate.Tubes[0].SampleID = 0;
            plate.Tubes[0].ReactionSelect = Reactions.Reaction_A;
            plate.Tubes[1].isOutput = true;
            plate.Tubes[1].isNTC = true;
            plate.Tubes[1].NTCID = 1;
            plate.Tubes[2].isOutput = true;
            plate.Tubes[2].SampleID = 0;
            KitManager.Kits[4] = plate;
            List<Member> members = new List<Member>
            {
                new Member { SampleBarcodeName = "S1", Type = "Sample", SampleConcentration = "10" },
                new Member { SampleBarcodeName = "N1", Type = "NTC", SampleConcentration = "" },
            };
            SystemEnviroment.UserName = "operator1";
            Directory.CreateDirectory("ReportBackup");

            BzoneReport.GeneratePreRunReport(members);
            BzoneReport.SavePreRunCSVFile("ReportBackup\\BZonePreRunReport.csv");
            BZoneProcessMonitor.isOutputRunNG = new bool[96];
            BZoneProcessMonitor.isOutputRunNG[1] = true;
            BZoneProcessMonitor.isOutputRunNG[2] = true;
            BzoneReport.GenerateFinalReport();
            BzoneReport.SaveFinalReportFile("ReportBackup\\BzoneReportTest.csv");

            // Cell by cell, as BZoneFinalReportPage.Page_Loaded reads its 192 deck rows (position, name, type, result).
            CSVTool.OpenFile("ReportBackup\\BzoneReportTest.csv");
            List<string[]> rows = new List<string[]>();
            for (int item = 0; item < 192; item++)
                rows.Add(new[] { BzoneReport.CellOutputTableCoord, BzoneReport.CellOutputTableName, BzoneReport.CellOutputTableType, BzoneReport.CellSampleResult }
                    .Select(cell => CSVTool.GetCell(new[] { cell[0] + item, cell[1] })).ToArray());
            Assert.Contains("B Zone Run Report", CSVTool.GetCell(BzoneReport.Title));
            Assert.Equal("operator1", CSVTool.GetCell(BzoneReport.CellUserName));
            // One position a row, numbered on into the second plate's 96 rows.
            Assert.Equal(Enumerable.Range(1, 192).Select(n => n.ToString()), rows.Select(r => r[0]));
            Assert.Equal(new[] { "1", "S1", "Sample", "PASS" }, rows[0]);
            Assert.Equal(new[] { "2", "N1", "NTC", "PASS" }, rows[1]);
            Assert.Equal(new[] { "3", "S1", "Sample", "NG" }, rows[2]);
            Assert.Equal("Reaction_A", CSVTool.GetCell(new[] { 8, 10 }));
            Assert.Equal("24 Sample Rack", CSVTool.GetCell(BzoneReport.CellSampleTrayName));
        }
    }
}
