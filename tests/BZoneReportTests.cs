// The B zone run report written at the end of a run (BzoneReport, from ReportTemp\BZoneReport.csv through the
// pre-run copy in ReportBackup\): names and types where ExportFile reads them (row 8 on, columns 8 and 9) and
// the per-output PASS/NG from the run's NG flags.
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace PCRPrepare.Tests
{
    public class BZoneReportTests
    {
        [Fact]
        public void FinalReportHoldsOutputNamesTypesAndResults()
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
            Directory.CreateDirectory("ReportBackup");

            BzoneReport.GeneratePreRunReport(members);
            BzoneReport.SavePreRunCSVFile("ReportBackup\\BZonePreRunReport.csv");
            BZoneProcessMonitor.isOutputRunNG = new bool[96];
            BZoneProcessMonitor.isOutputRunNG[1] = true;
            BZoneProcessMonitor.isOutputRunNG[2] = true;
            BzoneReport.GenerateFinalReport();
            BzoneReport.SaveFinalReportFile("ReportBackup\\BzoneReportTest.csv");

            CSVTool.OpenFile("ReportBackup\\BzoneReportTest.csv");
            Assert.Contains("B Zone Run Report", CSVTool.GetCell(BzoneReport.Title));
            Assert.Equal("S1", CSVTool.GetCell(new[] { 8, 8 }));
            Assert.Equal("Sample", CSVTool.GetCell(new[] { 8, 9 }));
            Assert.Equal("N1", CSVTool.GetCell(new[] { 9, 8 }));
            Assert.Equal("NTC", CSVTool.GetCell(new[] { 9, 9 }));
            Assert.Equal("Reaction_A", CSVTool.GetCell(new[] { 8, 10 }));
            Assert.Equal(new[] { "PASS", "PASS", "NG" }, new[] { CSVTool.GetCell(new[] { 8, 11 }), CSVTool.GetCell(new[] { 9, 11 }), CSVTool.GetCell(new[] { 10, 11 }) });
            Assert.Equal("24 Sample Rack", CSVTool.GetCell(BzoneReport.CellSampleTrayName));
        }
    }
}
