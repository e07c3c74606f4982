// A B zone set-up (tips, premix rack, output plate, reactions) -> the command block BZoneFunctionProcessor builds
// against the PLC stand-in's machine set-up (deck and run parameters from MachineSetup.txt).
using System;
using System.Collections.Generic;
using System.Linq;
using MODBUSTest;
using Xunit;

namespace PCRPrepare.Tests
{
    public class BZoneCommandTests : IDisposable
    {
        public BZoneCommandTests()
        {
            KitTests.LoadShippedKits();
            PlcStubHost.Connect(ModbusManager.modbusChannels[0]);
        }

        public void Dispose() => PlcStubHost.Close(ModbusManager.modbusChannels[0]);

        [Fact]
        public void PremixToOutputTakesOneTipRefillsAndSpitsIntoEachOutputTube()
        {
            // Home's start: the deck and the run parameters come from the PLC.
            TrayManager.Init();
            BZoneFunctionProcessor.InitVolumeCalculator();
            BZoneFunctionProcessor.isExcuteMode = true;
            BZoneFunctionProcessor.ReactionSettingList = Enumerable.Range(0, 4).Select(i => new ReactionSetting { PreMixVolume = 15, isEnable = true }).ToList();
            KitManager.Kits[0] = KitManager.GetKitFromDataBase("96 Tip Rack");
            Kit premix = KitManager.GetKitFromDataBase("24 PreMix Prepare Rack");
            premix.GetPreMixPrepareList(TubeUsage.PreMixA)[0].CalculateVol = 200;
            KitManager.Kits[6] = premix;
            Kit plate = KitManager.GetKitFromDataBase("96 PCR Plate");
            for (int i = 0; i < 3; i++)
            {
                plate.Tubes[i].isOutput = true;
                plate.Tubes[i].ReactionSelect = Reactions.Reaction_A;
            }
            KitManager.Kits[4] = plate;

            List<FunctionBase> block = BZoneFunctionProcessor.PutPreMixOnOutput(TubeUsage.PreMixA);
            List<int[]> rows = FunctionProcessor.ConvertListFunciotnBaseToIntArray(block);

            int Count(BZoneBasicFunction f) => rows.Count(r => r[0] == (int)f);
            Assert.Equal(1, Count(BZoneBasicFunction.Get_Tip));
            Assert.Equal(1, Count(BZoneBasicFunction.Drop_Tip));
            // 42.2 ul a draw, 15 ul a tube: refill before the third tube (spitting back the rest), spit back at the end.
            Assert.Equal(2, Count(BZoneBasicFunction.Draw_Liquid));
            Assert.Equal(5, Count(BZoneBasicFunction.Spit_Liquid));
            int[] firstSpit = rows.First(r => r[0] == (int)BZoneBasicFunction.Spit_Liquid);
            Assert.Equal((int)(plate.GetCoord(0, Tube.TubeCoord.PreMixCoord) * 100), firstSpit[1]);
            // Each draw moves the piston a full premix draw (4220 pulses = 42.2 ul), each tube gets 15 ul (1500 pulses).
            Assert.All(rows.Where(r => r[0] == (int)BZoneBasicFunction.Draw_Liquid), r => Assert.Equal(4220, r[5] | r[6] << 16));
            Assert.Equal(1500, firstSpit[5] | firstSpit[6] << 16);
            Assert.Equal(new double[] { 15, 15, 15 }, plate.Tubes.Take(3).Select(t => t.PreMixVolume));
            // The calibration read at the start offsets C by C1 (15.00 mm) and Y by Y1 (12.00 mm).
            FunctionMoveXC toFirstTube = block.Take(block.FindIndex(f => f is FunctionSpitLiquid)).OfType<FunctionMoveXC>().Last();
            Assert.Equal((int)((plate.UseTray.TrayPoints[0].CPosition + plate.UseTray.CenterCoord[1] + 15) * 100), toFirstTube.C_Position);
            Assert.Equal(3200, new FunctionMoveY(20, 50, FunctionBase.MoveMode.Program).Position);
            Assert.Equal(95, KitManager.TotalTip);
        }
    }
}
