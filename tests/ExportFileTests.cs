/*
 * Checks CSVTool against B zone reports and the shipped sample-list templates. It reads report
 * rows and picks cells by one-based row and column, fills and saves a template, and checks the
 * shape of each template. Reports are built with Row and written to temp files, while templates
 * come from ReportTemp beside the test binaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExportFile;
using Xunit;

public class ExportFileTests
{
    /// <summary>
    /// Resolved from the test assembly's folder, not the working directory.
    /// </summary>
    static string Templates => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReportTemp");

    // One report row of 17 cells, as the B zone report template lays them out.
    static string Row(params string[] cells) => string.Join(",", cells.Concat(Enumerable.Repeat("", 17 - cells.Length)));

    [Fact]
    public void ReadsBzoneReportCellsOneBasedAndEmptyPastTheEnd()
    {
        string path = Path.GetTempFileName();
        File.WriteAllLines(path, new[] {
            Row("B Zone Run Report", "", "", "", "user"), Row("Start", "2026/01/01 09:00:00"), Row("End", "2026/01/01 10:00:00"), "", "",
            Row("Sample Tray", "", "", "Type", "", "Output Tray"), Row("", "Name", "Type", "Concentration", "", "", "Position", "Name", "Type", "Assay"),
            Row("", "S1", "Sample", "1", "", "", "A1", "NTC-1", "NTC", "PCR"),
            Row("", "S2", "Sample", "1", "", "", "A2", "S2", "Negative Control", "PCR") });
        List<string[]> report = CSVTool.GetSourceFileStringArray(path);
        File.Delete(path);

        // Cells are addressed as {row, column}, both from 1: row 8 is the S1 line, and its eighth
        // cell, after A1, is NTC-1.
        Assert.Equal("NTC-1", CSVTool.GetCell(report, new[] { 8, 8 }));
        Assert.Equal("Negative Control", CSVTool.GetCell(report, new[] { 9, 9 }));
        // A blank line and the rows after the last well read as empty, so the export skips them.
        Assert.Equal("", CSVTool.GetCell(report, new[] { 4, 8 }));
        // Row 10 is one past the nine rows written.
        Assert.Equal("", CSVTool.GetCell(report, new[] { 10, 8 }));
    }

    [Fact]
    public void FilledTemplateIsSavedWithEveryOtherCellKept()
    {
        List<string[]> template = CSVTool.GetSourceFileStringArray(Path.Combine(Templates, "Roche LC96 import sample list.csv"));
        CSVTool.ModifyCell(ref template, new[] { 2, 3 }, "S1");
        CSVTool.ModifyCell(ref template, new[] { 97, 6 }, "Negative Control");
        string path = Path.GetTempFileName();
        CSVTool.SaveFile(template, path);
        string[] lines = File.ReadAllText(path).Split(new[] { "\r\n" }, StringSplitOptions.None);
        File.Delete(path);

        Assert.Equal("Well,Target,Sample Name,Dye,Quantity,Sample Type", lines[0]);
        // Row 2, column 3 is A1's Sample Name cell, and the untouched cells stay empty between the
        // commas.
        Assert.Equal("A1,,S1,,,", lines[1]);
        Assert.Equal("H12,,,,,Negative Control", lines[96]);
        // The empty last element of the split shows the saved file ends with CRLF after its 97th
        // row.
        Assert.Equal("", lines[97]);
    }

    /// <summary>
    /// For n = 9 the expected label is 'A' + 9 % 8 = B with 9 / 8 + 1 = 2, so B2 in template row
    /// 11, read at row[wellColumn - 1].
    /// </summary>
    [Theory]
    [InlineData("Biorad CFX96 import sample list", 4, 1)]
    [InlineData("Bio Molecular System Mic import sample list", 3, 1)]
    [InlineData("Applied Biosystem QuantStudio import sample list", 3, 2)]
    [InlineData("Roche LC96 import sample list", 6, 1)]
    public void EachTemplateHasAHeaderAndA96WellRowReachingTheWrittenColumns(string style, int lastWrittenColumn, int wellColumn)
    {
        List<string[]> template = CSVTool.GetSourceFileStringArray(Path.Combine(Templates, style + ".csv"));

        // One header row plus one row per well.
        Assert.Equal(97, template.Count);
        Assert.All(template, row => Assert.True(row.Length >= lastWrittenColumn));
        // Template row 2+n takes report row 8+n, the plate's point n, which the B zone names down each column:
        // A1, B1 ... H1, A2.
        Assert.Equal(Enumerable.Range(0, 96).Select(n => (char)('A' + n % 8) + (n / 8 + 1).ToString()),
            template.Skip(1).Select(row => row[wellColumn - 1]));
    }
}
