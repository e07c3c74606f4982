using System.Collections.Generic;
using System.IO;
using System.Linq;
using MODBUSTest;
using PCRPrepare;
using PCRPrepare.Tests;
using PlcStub;
using Xunit;

public class MaintainScriptTests : System.IDisposable
{
    public MaintainScriptTests()
    {
        ModbusManager.Init();
        PlcStubHost.Connect(ModbusManager.modbusChannels[0]);
    }

    /// <summary>
    /// xUnit builds a fresh instance per case, so each case connects and closes once.
    /// </summary>
    public void Dispose() => PlcStubHost.Close(ModbusManager.modbusChannels[0]);

    // Each maintenance page adds one of these scripts (paths as the pages spell them) to its command block,
    // converts it and sends it to the PLC, which keeps it in R0 onward.
    [Theory]
    [InlineData(@"Maintainance\CleanNeedle\CleanNeedle1.rsp")]
    [InlineData(@"Maintainance\CleanNeedle\CleanNeedle2.rsp")]
    [InlineData(@"Maintainance\EjectTip\EjectTip.rsp")]
    [InlineData(@"Maintainance\ReplaceOring\O-Ring step1.rsp")]
    [InlineData(@"Maintainance\ReplaceOring\O-Ring step2.rsp")]
    [InlineData(@"Maintainance\MotorTest\AZoneXAxis.rsp")]
    [InlineData(@"Maintainance\MotorTest\AZoneYAxis.rsp")]
    [InlineData(@"Maintainance\MotorTest\AZoneVAxis.rsp")]
    [InlineData(@"Maintainance\MotorTest\AZoneCAxis.rsp")]
    [InlineData(@"Maintainance\MotorTest\AZoneAllAxis.rsp")]
    [InlineData(@"Maintainance\PistonTest\W1-1.rsp")]
    [InlineData(@"Maintainance\PistonTest\W1-2.rsp")]
    [InlineData(@"Maintainance\PistonTest\W2-1.rsp")]
    [InlineData(@"Maintainance\PistonTest\W2-2.rsp")]
    [InlineData(@"Maintainance\PistonTest\W2-3.rsp")]
    [InlineData(@"Maintainance\PistonTest\W3-1.rsp")]
    [InlineData(@"Maintainance\PistonTest\W3-2.rsp")]
    [InlineData(@"Maintainance\PistonTest\W3-3.rsp")]
    [InlineData(@"Maintainance\PistonTest\W4-1.rsp")]
    [InlineData(@"Maintainance\PistonTest\W4-2.rsp")]
    public void ShippedScriptIsSentToThePlcWithOneMoveCommandPerMovLine(string script)
    {
        // Both inits run per case, before any script is parsed or converted.
        ProcessMonitor.Init();
        FunctionProcessor.InitAZoneRecipeDefinition();

        List<FunctionBase> functions = new List<FunctionBase> { new FunctionDevider("Divider_Right") };
        functions.AddRange(FunctionProcessor.GetBaseFunctionFromFile(script));
        List<int[]> block = FunctionProcessor.ConvertListFunciotnBaseToIntArray(functions);

        // Scripts are stored as AES-encrypted Base64; only lines starting exactly with "Mov(" are
        // counted.
        string text = StringEncrypt.aesDecryptBase64(File.ReadAllText(script));
        Assert.Equal(text.Split('\n').Count(l => l.StartsWith("Mov(")), block.Count(c => c[0] == (int)BasicFunction.Move));
        Assert.All(block, c => Assert.Equal(FunctionProcessor.EACH_CMD_LENGTH, c.Length));

        Assert.True(ProcessMonitor.SendCmdCodeToPLC(block));
        // Flattened command by command: the second command's first value lands at RBase +
        // EACH_CMD_LENGTH.
        int[] sent = block.SelectMany(c => c).ToArray();
        Assert.Equal(sent, sent.Select((v, i) => (int)PlcStubHost.Memory.HR[PlcMemory.RBase + i]));
    }
}
