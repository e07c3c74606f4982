// Kits, tubes and trays loaded from the shipped files (B zone start, HomePage's three Inits) and looked up by
// name and usage as the B zone page places them.
using System.Collections.Generic;
using System.Linq;
using MODBUSTest;
using Xunit;

namespace PCRPrepare.Tests
{
    public class KitTests
    {
        internal static void LoadShippedKits()
        {
            ModbusManager.Init();
            KitManager.KitAuthority.Clear();
            TubeManager.Init();
            KitManager.Init();
            TrayManager.Init();
        }

        [Fact]
        public void ShippedKitsLoadAndArePlacedByUsage()
        {
            LoadShippedKits();

            foreach (string name in new[] { "24 PreMix Prepare Rack", "24 PreMix Auto Rack", "Dilute Prepare Rack", "Generic PCR Kit", "96 Tip Rack", "96 PCR Plate" })
                Assert.True(KitManager.KitLibrary.ContainsKey(name), name);
            Assert.Contains(KitManager.KitAuthority, a => a.KitBrand == "Generic" && a.IsAuthorityEnable);

            Kit premix = KitManager.GetKitFromDataBase("24 PreMix Prepare Rack");
            Assert.Equal(KitUsage.PreMix, premix.KitUsage);
            Assert.Equal(24, premix.Tubes.Count);
            Assert.Equal(2, premix.GetPreMixPrepareList(TubeUsage.Water).Count);
            Assert.Equal(50 + 38, premix.GetCoord(0, Tube.TubeCoord.BottomCoord));
            // The agent and auto kits leave a 5 ul template share beside their premix ingredients and water.
            foreach (string name in new[] { "Generic PCR Kit", "24 PreMix Auto Rack" })
            {
                Kit kit = KitManager.GetKitFromDataBase(name);
                Assert.Equal(5, kit.TotalVolume - kit.PreMixKitSettings.Where(p => p.TubeUsage == TubeUsage.PreMixIngredients || p.TubeUsage == TubeUsage.PreMixWater).Sum(p => double.Parse(p.PreMixKitVolume)));
            }
            premix.SetTargetTube(TubeUsage.Positive, "PCR Tube 0.2ml");
            Assert.Equal("PCR Tube 0.2ml", premix.GetTargetTube(TubeUsage.Positive)[0].Name);
            // TubeSelectForm offers the tube types a rack holds, not the tip.
            Assert.Equal(new[] { "1.5ml Tube", "PCR Tube 0.2ml" }, TubeManager.GetRackTubeNames().OrderBy(n => n));

            Kit tips = KitManager.GetKitFromDataBase("96 Tip Rack");
            KitManager.Kits[0] = tips;
            KitManager.Kits[6] = premix;
            Assert.True(KitManager.isTipKitSet() && KitManager.isPreMixSet());
            Assert.Equal(96, KitManager.TotalTip);
            Assert.Same(premix, KitManager.GetTargetKit(KitUsage.PreMix));
            Assert.Null(KitManager.GetTargetKits(KitUsage.Output));
            // Position 10 holds the ELER rack, on which the ELER page puts its samples.
            Assert.Equal("48 ELER Rack", KitManager.Kits[10].KitName);
            Assert.Equal(8, KitManager.GetEmptyKits().Count);
            Assert.Equal(11, TrayManager.TrayCenterPosition.Count);
        }

        [Fact]
        public void TrayPointsRunDownEachColumnAsTheWellLabelsCountThem()
        {
            LoadShippedKits();
            Tray plate = KitManager.GetKitFromDataBase("96 PCR Plate").UseTray;

            // BZoneReportPage labels point j with the letter j % CNumber and the number j / CNumber + 1:
            // B1 lies one pitch below A1 in the same column, A2 starts the next column on A1's row.
            Assert.Equal(8, plate.CNumber);
            Assert.Equal(plate.TrayPoints[0].XPosition, plate.TrayPoints[1].XPosition);
            Assert.Equal(plate.TrayPoints[0].CPosition + 9, plate.TrayPoints[1].CPosition);
            Assert.Equal(plate.TrayPoints[0].CPosition, plate.TrayPoints[8].CPosition);
            Assert.Equal(plate.TrayPoints[0].XPosition + 9, plate.TrayPoints[8].XPosition);
        }

        [Fact]
        public void BrandSwitchedOffLeavesItsKitsOutOfTheLibrary()
        {
            ModbusManager.Init();
            TubeManager.Init();
            KitManager.KitAuthority.Clear();
            KitManager.KitAuthority.Add(new KitAuthority { KitBrand = "Generic", IsAuthorityEnable = false });
            KitManager.Init();

            Assert.False(KitManager.KitLibrary.ContainsKey("Generic PCR Kit"));
            Assert.Null(KitManager.GetKitFromDataBase("Generic PCR Kit"));
            Assert.True(KitManager.KitLibrary.ContainsKey("24 PreMix Auto Rack"));
            KitManager.KitAuthority.Clear();
        }
    }
}
