using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MODBUSTest;
using PCRPrepare;
using Xunit;

public class RDFileTests
{
    // RDPage's Load Default for X and Y: "name offset" lines (a bare name means no offset, offset 0 marks
    // the reference box); the handler looks up every position box, named after the enum member, in them.
    // With the boxes read from the stand-in's axis table (as Read fills them), every box gets reference +
    // its offset, which is the table's own value, so Write would send the machine set-up back unchanged.
    [Theory]
    [InlineData("MechnicalSetting\\AZoneXAxis.txt", typeof(FunctionBase.XPosition), 3200)]
    [InlineData("MechnicalSetting\\AZoneYAxis.txt", typeof(FunctionBase.YPosition), 3400)]
    public void LoadDefaultFileHasAReferenceAndEveryPositionBox(string file, System.Type positions, int nTableStart)
    {
        Dictionary<string, string> dicPositionDefaultOffset = new Dictionary<string, string>();
        string szSpot = "";
        using (StreamReader reader = new StreamReader(file))
            while (!reader.EndOfStream)
            {
                string[] szSplit = reader.ReadLine().Split(' ');
                if (szSplit.Length == 1) { dicPositionDefaultOffset.Add(szSplit[0], ""); continue; }
                if (int.Parse(szSplit[szSplit.Length - 1]) == 0) szSpot = szSplit[0];
                dicPositionDefaultOffset.Add(szSplit[0], szSplit[szSplit.Length - 1]);
            }

        string[] names = System.Enum.GetNames(positions);
        Assert.Contains(szSpot, names);
        Assert.All(names, name => Assert.True(dicPositionDefaultOffset.ContainsKey(name), name));

        ModbusManager.Init();
        PCRPrepare.Tests.PlcStubHost.Connect(ModbusManager.modbusChannels[0]);
        int[] table;
        try
        {
            table = ModbusManager.modbusChannels[0].ReadParamList(nTableStart, names.Length);
        }
        finally
        {
            PCRPrepare.Tests.PlcStubHost.Close(ModbusManager.modbusChannels[0]);
        }
        int nSpot = table[System.Array.IndexOf(names, szSpot)];
        int[] boxes = names.Select((name, i) => name == szSpot ? table[i]
            : dicPositionDefaultOffset[name] != "" ? nSpot + int.Parse(dicPositionDefaultOffset[name]) : 0).ToArray();
        Assert.DoesNotContain(0, boxes);
        Assert.Equal(table, boxes);
    }

    // RDPage's Encrypt button walks these folders, named as btnEncrypt_Click names them, in the program's working
    // directory (the handler's EncryptDic, which a WPF page keeps out of reach here, repeated): every folder ships
    // (a missing one makes GetFiles throw), and every *.txt in one is read as Big5, encrypted and written beside it
    // under the folder's extension; the program then loads the .rsp as a script.
    [Fact]
    public void EncryptWalksEveryShippedFolderAndItsRspLoadsAsScript()
    {
        string[,] folders = {
            { "Product_Recipe", ".rsp" }, { "Manual_Recipe", ".rsp" }, { "Abort", ".rsp" },
            { "C-code Command\\Group API", ".rsp" }, { "C-code Command\\Sub API", ".rsp" },
            { "C-code Command\\volume API", ".rsp" }, { "C-code Command\\Wash API", ".rsp" },
            { "Product_Recipe\\Parameter File", ".prm" } };
        string source = Path.Combine("C-code Command", "Group API", "Step.txt");
        File.WriteAllText(source, "'測試\r\nDelay(5)\r\n", Encoding.GetEncoding("big5"));
        try
        {
            for (int i = 0; i < folders.GetLength(0); i++)
                foreach (FileInfo file in new DirectoryInfo(folders[i, 0]).GetFiles("*.txt"))
                {
                    string plain;
                    using (StreamReader reader = new StreamReader(file.FullName, Encoding.GetEncoding("big5")))
                        plain = reader.ReadToEnd();
                    using (StreamWriter wr = new StreamWriter(Path.Combine(folders[i, 0], Path.GetFileNameWithoutExtension(file.Name) + folders[i, 1])))
                        wr.Write(StringEncrypt.aesEncryptBase64(plain));
                }

            List<int[]> block = FunctionProcessor.ConvertListFunciotnBaseToIntArray(FunctionProcessor.GetBaseFunctionFromFile(@"C-code Command\Group API\Step.rsp"));
            Assert.Equal(new[] { (int)BasicFunction.Comment, (int)BasicFunction.Delay }, block.Select(c => c[0]));
            Assert.Equal(5, block[1][1]);
        }
        finally
        {
            File.Delete(source);
            File.Delete(Path.ChangeExtension(source, ".rsp"));
        }
    }

    // RDPage's one-slot optics tests (reference, sample, dark) name the slot "Slot_" + the number picked; the
    // command FunctionOpticMeasure makes of it carries that slot number (0 would measure all slots).
    [Fact]
    public void OneSlotOpticsTestSendsItsSlotNumber()
    {
        string szSlotNo = "5";
        List<int[]> block = FunctionProcessor.ConvertListFunciotnBaseToIntArray(new List<FunctionBase> { new FunctionOpticMeasure("GET_REFERENCE", "Slot_" + szSlotNo, "0", "FINISH", true) });
        Assert.Equal(new[] { (int)BasicFunction.Start_OPTIC_MEASURE, 5, 16 }, block[0].Take(3));
    }

    // BZoneRDPage's two Save buttons write "height volume" CRLF rows, encrypted; BZoneFunctionProcessor
    // loads both tables back.
    [Fact]
    public void BLiquidCalibrationTablesSavedByTheRDPageLoadBack()
    {
        // Built with Path.Combine: Mono's File.Exists finds no backslash path, so the shipped tables were not put back.
        string folder = Path.Combine("Product_Recipe", "Parameter File");
        string[] files = { Path.Combine(folder, "VolumeCalB_Multi.prm"), Path.Combine(folder, "VolumeCalB_Single.prm") };
        string[] shipped = files.Select(f => File.Exists(f) ? File.ReadAllText(f) : null).ToArray();
        Directory.CreateDirectory(Path.Combine("Product_Recipe", "Parameter File"));
        try
        {
            List<VolumeCalibration> multi = new List<VolumeCalibration> { new VolumeCalibration { Height = 10, Volume = 0 }, new VolumeCalibration { Height = 12.5, Volume = 200 } };
            List<VolumeCalibration> single = new List<VolumeCalibration> { new VolumeCalibration { Height = 3, Volume = 20 } };
            foreach (var pair in new[] { (files[0], multi), (files[1], single) })
            {
                string strRawData = "";
                foreach (VolumeCalibration tmpVC in pair.Item2)
                    strRawData += tmpVC.Height.ToString() + " " + tmpVC.Volume.ToString() + "\r\n";
                using (StreamWriter sw = new StreamWriter(pair.Item1))
                    sw.Write(StringEncrypt.aesEncryptBase64(strRawData));
            }
            if (ModbusManager.modbusChannels == null)
                ModbusManager.Init();

            BZoneFunctionProcessor.InitVolumeCalculator();

            Assert.Equal(new[] { 10, 0, 12.5, 200 }, BZoneFunctionProcessor.MuiltiVolumeCalibrationTable.SelectMany(v => new[] { v.Height, v.Volume }));
            Assert.Equal(new[] { 3.0, 20 }, BZoneFunctionProcessor.SingleVolumeCalibrationTable.SelectMany(v => new[] { v.Height, v.Volume }));
        }
        finally
        {
            for (int i = 0; i < files.Length; i++)
            {
                if (shipped[i] == null) File.Delete(files[i]);
                else File.WriteAllText(files[i], shipped[i]);
            }
        }
    }
}
