// A zone run through the program's own classes against the PLC stand-in: the shipped recipe 1001 and the scripts
// it calls become the 10-word command block; ProcessMonitor sends a block, starts it and follows the run the
// stand-in reports; AzoneReport writes the pre-run and final reports from what the start wrote to the PLC.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MODBUSTest;
using PLCCommunicateTool;
using PlcStub;
using Xunit;

namespace PCRPrepare.Tests
{
    public class AZoneTests
    {
        /// <summary>The poll entries go in before Connect, as Home's constructor adds them.</summary>
        private static FX35ModbusCommunicateChannel ConnectPlc(params ReadCMD[] polls)
        {
            PlcStubHost.EnsureStarted();
            ModbusManager.Init();
            ModbusManager.modbusChannels[0].ThreadingCMDList.AddRange(polls);
            ModbusManager.Connect(0, 127, 0, 0, 1);
            Assert.True(ModbusManager.modbusChannels[0].IsConnected);
            return ModbusManager.modbusChannels[0];
        }

        /// <summary>
        /// What AZonePage's constructor reads: the volume table and the stand-in's axis tables (MachineSetup.txt:
        /// X_TIP_2 = 4000, V speeds VSLOW = 50, Mspeed_1 = 200).
        /// </summary>
        private static void InitRecipeTables()
        {
            FunctionProcessor.InitVolumeCalculator();
            FunctionProcessor.InitAZoneRecipeDefinition();
        }

        [Fact]
        public void RecipeAndItsScriptsBecomeTheCommandBlock()
        {
            FX35ModbusCommunicateChannel ch = ConnectPlc();
            try
            {
                InitRecipeTables();
                Assert.Contains("1001.rsp", Directory.GetFiles("Product_Recipe", "*.rsp").Select(Path.GetFileName));
                RecipeParam param = FunctionProcessor.GetRecipeParamFromFile(@"Product_Recipe\Parameter File\1001_par.prm");
                Assert.Equal(new[] { 200, 400, 0, 0 }, param.SampleVolume);
                Assert.Equal(ControlMode.DNase, param.ParamControlMode);
                Assert.Equal(new[] { 100, 100, 100, 300, 100 }, param.ElutionArray[1]);
                Assert.Equal(70, param.TactTime[1]);
                Assert.Equal(5, param.OPTICStime[0]);

                List<int[]> rows = FunctionProcessor.ConvertListFunciotnBaseToIntArray(FunctionProcessor.GetBaseFunctionFromFile(@"Product_Recipe\1001.rsp"));
                Assert.Equal(31, rows.Count);
                Assert.Equal(new[] { 70, 71, 72, 73, 74 }, rows.Take(5).Select(r => r[0]));
                // Group, volume, wash and sub API calls, each framed by 25 ... 26.
                Assert.Equal(new[] { 5, 10, 16, 23 }, Enumerable.Range(0, rows.Count).Where(i => rows[i][0] == 25));
                Assert.Equal(new[] { 9, 15, 22, 29 }, Enumerable.Range(0, rows.Count).Where(i => rows[i][0] == 26));
                Assert.Equal(new[] { 1, 1, 4000, 0 }, rows[6].Take(4));          // Mov(X_TIP_2,SLOW)
                Assert.Equal(new[] { 11, 0, 200, 0, 50, 0 }, rows[13].Take(6));  // Draw(volume=200,VSLOW)
                Assert.Equal(new[] { 3, 2, 0, 21 }, rows[18].Take(4));           // For times=2, its For End at 21
                Assert.Equal(new[] { 11, 0, 300, 0, 200 }, rows[25].Take(5));    // Draw(volume=300,Mspeed_1)
                Assert.Equal(new[] { 19, 10 }, rows[30].Take(2));                // Delay(10)
            }
            finally
            {
                PlcStubHost.Close(ch);
            }
        }

        /// <summary>The V positions whose names hold a space are mapped by hand; they still move the V axis. A tact-time
        /// log line builds its own command, not a dark copy.</summary>
        [Fact]
        public void HandMappedVPositionsMoveTheVAxis()
        {
            FX35ModbusCommunicateChannel ch = ConnectPlc();
            try
            {
                InitRecipeTables();
                File.WriteAllText("VNamedPositions.rsp", StringEncrypt.aesEncryptBase64("Mov(V_Get TIP,SLOW)\nSmove(X_TIP_2,Y_0,V_Get TIP,SLOW)\nOPTICS_TACTTIME_LOG(ON)\n"));
                List<int[]> rows = FunctionProcessor.ConvertListFunciotnBaseToIntArray(FunctionProcessor.GetBaseFunctionFromFile("VNamedPositions.rsp"));
                int[] vGetTip = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVposition[5]);
                Assert.Equal(new[] { (int)BasicFunction.Move, (int)AxisID.AV, vGetTip[0], vGetTip[1] }, rows[0].Take(4));
                Assert.Equal(new[] { 63, 1 + 2 + 4 }, rows[2].Take(2));
                Assert.Equal(vGetTip, rows[2].Skip(6).Take(2));
                Assert.Equal(new[] { (int)BasicFunction.OPTICS_TACTTIME_LOG, 1 }, rows.Last().Take(2));
            }
            finally
            {
                PlcStubHost.Close(ch);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ProcessMonitorSendsTheBlockAndFollowsTheRun(bool isAbort)
        {
            PlcMemory mem = PlcStubHost.Memory;
            mem.Coil[PlcMemory.MBase + 6] = false; // polled from Connect on: no finished run left by another test (BZoneMonitorTests)
            // Home's polling of the run.
            FX35ModbusCommunicateChannel ch = ConnectPlc(new ReadCMD(CMDType.DValue, 9, 1, "MonitorCurrentLine"), new ReadCMD(CMDType.MValue, 0, 200, "MonitorStatus"));
            ProcessMonitor.Init();
            int lastLine = -1;
            bool finished = false, abortFinished = false;
            ProcessMonitor.CurrentLineChangedHandle onLine = (n, total) => lastLine = n;
            ProcessMonitor.FinishedHandle onFinished = t => finished = true;
            ProcessMonitor.AbortingFinishedHandle onAbort = () => abortFinished = true;
            ProcessMonitor.CurrentLineChanged += onLine;
            ProcessMonitor.Finished += onFinished;
            ProcessMonitor.AbortingFinished += onAbort;
            try
            {
                InitRecipeTables();
                List<int[]> block = FunctionProcessor.ConvertListFunciotnBaseToIntArray(
                    FunctionProcessor.GetBaseFunctionFromFile(isAbort ? @"Abort\Abort.rsp" : @"Product_Recipe\1001.rsp"));
                ProcessMonitor.TotalCommand = block;
                ProcessMonitor.TotalSampleNumber = 2;
                ProcessMonitor.RunSequence = 0;
                ProcessMonitor.isAborting = isAbort;
                Assert.True(ProcessMonitor.SendCmdCodeToPLC(block));
                ch.WriteDValue(7, block.Count);
                ProcessMonitor.CycleStart();

                Assert.Equal(block[1], Enumerable.Range(PlcMemory.RBase + 10, 10).Select(a => (int)mem.HR[a]));
                Assert.True(PlcStubHost.WaitUntil(() => isAbort ? abortFinished : finished, 10000));
                Assert.Equal(isAbort, abortFinished);
                Assert.Equal(!isAbort, finished);
                Assert.True(PlcStubHost.WaitUntil(() => lastLine == block.Count || isAbort));
                // A finished abort clears the finished bit, so no later poll reports it again as a finished run.
                Assert.True(PlcStubHost.WaitUntil(() => !isAbort || !mem.Coil[PlcMemory.MBase + 6]));
            }
            finally
            {
                PlcStubHost.Close(ch);
                ProcessMonitor.CurrentLineChanged -= onLine;
                ProcessMonitor.Finished -= onFinished;
                ProcessMonitor.AbortingFinished -= onAbort;
                mem.Coil[PlcMemory.MBase + 6] = false;
                mem.Coil[PlcMemory.MBase + 73] = false;
            }
        }

        [Fact]
        public void ReportIsWrittenFromWhatTheStartWroteToThePlc()
        {
            FX35ModbusCommunicateChannel ch = ConnectPlc();
            try
            {
                ProcessMonitor.Init();
                AzoneReport.Init();
                SystemEnviroment.UserName = "operator";
                SampleSourceData.InitSampleData(1);
                SampleSourceData.Members[0].SampleBarcode = "S001";
                ProcessMonitor.TotalSampleNumber = 1;
                // What ParamSelectResultPage.btn_Start_Click writes: D4 program name, D2800-2809, D2810 optics,
                // D2815 mode (DNase), D2811 IC, M412 cooler.
                ch.WriteDValueList(4, FunctionProcessor.ConvertStringToCMD("1001"));
                ch.WriteDValueList(2800, new[] { 0, 100, 70, 1, 400, 0, 100, 100, 300, 100 });
                ch.WriteDValue(2810, 0);
                ch.WriteDValue(2815, (int)ControlMode.DNase);
                ch.WriteDValue(2811, 0);
                ch.WriteMValue(412, true);

                AzoneReport.GeneratePreRunReport();
                Directory.CreateDirectory("ReportBackup");
                AzoneReport.SavePreRunCSVFile(Directory.GetCurrentDirectory() + @"\ReportBackup\AZonePreRunReport.csv");
                AzoneReport.GenerateFinalReport();
                AzoneReport.SaveFinalReportFile(Directory.GetCurrentDirectory() + @"\ReportBackup\AzoneReportTemp.csv");

                CSVTool.OpenFile(@"ReportBackup\AzoneReportTemp.csv");
                Assert.Contains("A Zone Report", CSVTool.GetCell(new[] { 1, 1 }));
                Assert.Equal("operator", CSVTool.GetCell(AzoneReport.CellUserName));
                Assert.Equal("1001", CSVTool.GetCell(AzoneReport.CellProgramCode));
                Assert.Equal("400", CSVTool.GetCell(AzoneReport.CellSampleVol));
                Assert.Equal("100", CSVTool.GetCell(AzoneReport.CellElutionVol));
                Assert.Equal("Yes", CSVTool.GetCell(AzoneReport.CellDNase));
                Assert.Equal("No", CSVTool.GetCell(AzoneReport.CellOptics));
                Assert.Equal("1", CSVTool.GetCell(AzoneReport.CellSampleNumber));
                Assert.Equal("S001", CSVTool.GetCell(AzoneReport.CellSampleBarcode));
                Assert.NotEqual("", CSVTool.GetCell(AzoneReport.CellEndDateTime));
                Assert.Equal("Yes", AzoneReport.Cooler);
            }
            finally
            {
                PlcStubHost.Close(ch);
            }
        }
    }
}
