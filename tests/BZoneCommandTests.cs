// A B zone set-up (tips, premix rack, output plate, reactions) -> the command block BZoneFunctionProcessor builds.
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PCRPrepare.Tests
{
    public class BZoneCommandTests
    {
        [Fact]
        public void PremixToOutputTakesOneTipRefillsAndSpitsIntoEachOutputTube()
        {
            KitTests.LoadShippedKits();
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
            Assert.Equal(15, plate.Tubes[0].PreMixVolume);
            Assert.Equal(95, KitManager.TotalTip);
        }
    }
}
