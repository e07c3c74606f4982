/*
 * Builds ordered lists of FunctionBase commands for a runner to execute when preparing PCR tubes:
 * Y and X/C axis moves, tip pickups and drops, draws, spits, mixes, status changes and conditional
 * blocks, for water, premix, serial dilution, templates, controls, standards and transfers. Every
 * builder reads kits and tubes from KitManager and changes their shared state while it builds,
 * such as source ResVolume bookings, isTip flags and per-tube WaterVolume, PreMixVolume and
 * TemplateVolume. Because of this, building the same sequence twice gives a different result.
 * Speeds, positions and full-draw volumes are static fields that UpdateParam fills from the first
 * Modbus channel, and the piston tables come from two parameter files, so InitVolumeCalculator
 * must run before any builder or lookup. Liquid levels become Y coordinates by subtracting a
 * height from CalculateHeightFromVolume from a tube's bottom coordinate, so more liquid gives a
 * smaller Y value.
 */
using MODBUSTest;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace PCRPrepare
{
    /// <summary>
    /// All members are static, so the fields below live for the whole process and are shared by
    /// every caller and every builder.
    /// </summary>
    public static class BZoneFunctionProcessor
    {
        /// <summary>
        /// Handed unchanged to FunctionDrawLiquid; in this class DetectHeight is chosen only for
        /// draws from the sample kits' original tubes, and Default for every other draw.
        /// </summary>
        public enum DrawMethod
        {
            Default,
            DetectHeight
        }

        /// <summary>
        /// Handed to FunctionSpitLiquid; MultiSpit is chosen for water dispenses, premix-to-output
        /// dispenses and every spit-back of leftover water into a source tube, and SingleSpit for
        /// all the rest.
        /// </summary>
        public enum SpitMethod
        {
            SingleSpit,
            MultiSpit
        }

        /// <summary>
        /// Cast to int and sent through FunctionChangeStatus at the start of a stage, together with
        /// a sample or tube number where the builder has one. The numeric codes follow declaration
        /// order, so inserting a member shifts every later code.
        /// </summary>
        public enum PCRStatus
        {
            None,
            PutPremixIngredient,
            PutPreMix,
            PutTemplate,
            PutPositive,
            PutNegative,
            PutNTC,
            PutStandard,
            MixPreMix,
            DilutedTemplate,
            Water,
            Transfer,

        }


        /// <summary>
        /// Reaction settings indexed by the reaction enum value minus one. This stays null until
        /// ReactionSettingList is assigned, and the template, control, standard and
        /// premix-to-output builders all index it.
        /// </summary>
        static List<ReactionSetting> m_reactionSettings = null;

        /// <summary>
        /// When false, GetTip emits pickups at X/C 0,0 and leaves every isTip flag untouched, so a
        /// sequence can be built without using up tips in the racks.
        /// </summary>
        public static bool isExcuteMode = true;
        /// <summary>
        /// Subtracted from each dilution entry's MixVolume to get the volume carried from tube to
        /// tube; for example, a MixVolume of 50 moves 5.
        /// </summary>
        public static double DILUTE_VOLUME = 45;
        /// <summary>
        /// Reserve left in the tip by the water and premix builders. A refill happens when the next
        /// dispense would leave less than this, and a capped dispense stops this far above empty.
        /// </summary>
        public static double DRAW_RES_VOLUME = 5;

        //馬達參數初始設定值
        static double m_YSpeed = 0;
        /// <summary>
        /// These defaults apply while the first Modbus channel is disconnected; UpdateParam
        /// replaces every one of them from PLC registers.
        /// </summary>
        static double m_XCSpeed = 0;
        static int m_VMixSpeed = 0;
        static int m_VSpitAllPosition = 0;
        /// <summary>
        /// Mix volumes chosen by the "2x", "4x" and "10x" dilution strings in
        /// PutSampleDiluteOnOutput; any other string leaves the mix volume at 0.
        /// </summary>
        static int m_nDiluteMix2xVolume = 40;
        static int m_nDiluteMix4xVolume = 40;
        static int m_nDiluteMix10xVolume = 40;

        /// <summary>
        /// Offset added by ConvertFormOriginPointToRealMachine, stored in the X, C, Y order in
        /// which LoadCalibrationSettingFromPLC fills P1. It holds zeros until calibration is
        /// loaded.
        /// </summary>
        static double[] m_offsetArray = new double[3];
        //程式要走到標定原點位置
        static double m_CurrentXposition = 0;
        static double m_CurrentCposition = 0;
        static double m_CurrentYposition = 0;

        //外置槽抽吸位置
        static double m_YDectedSpeed = 0;
        /// <summary>
        /// Read from the YMaxPositioning register and passed as the second Y coordinate of most
        /// dispenses.
        /// </summary>
        static double m_YSpitReturnPosition = 0;

        /// <summary>
        /// Standby Y height; builders move Y here before travelling to a new source tube.
        /// </summary>
        static double m_YZeroPosition = 0;

        //膨脹狀態
        static double m_FullPremixDrawVolume = 42.2;
        /// <summary>
        /// Volume of one full piston draw. The premix figure is used for premix and most water
        /// draws, and the dilute figure only in PutDiluteWaterOnOutput. UpdateParam replaces both
        /// with register values divided by ten.
        /// </summary>
        static double m_FullDiluteDrawVolume = 51.4;

        /// <summary>
        /// Final volume of sample plus water in the constant-concentration math: the sample share
        /// is target / concentration × 200, and the water is 200 minus that share.
        /// </summary>
        static double CONST_DILUTE_VOLUME = 200;

        //最低量測試劑量
        static double m_mininumMeasureVol = 300;
        //估算液面起始位置
        static double m_esimateOverCalculate = 1.2;

        /// <summary>
        /// Slope and intercept used by CalculateEstimateRunningTime.
        /// </summary>
        static double BZONE_TIME_COEA = 0.0498;
        static double BZONE_TIME_COEB = -0.1995;

        /// <summary>
        /// Piston calibration tables, one row per height/volume pair. The lookups only find a
        /// segment when the rows are in rising volume.
        /// </summary>
        static List<VolumeCalibration> m_MultiSpitvolumeTable = null;
        static List<VolumeCalibration> m_SingleSpitvolumeTable = null;

        /// <summary>
        /// Must run before any builder. It loads both piston tables from their parameter files,
        /// then pulls speeds, volumes and calibration points from the PLC. A missing file throws
        /// before UpdateParam is reached.
        /// </summary>
        static public void InitVolumeCalculator()
        {
            InitMultiSpitVolumeCalculator();
            InitSingleSpitVolumeCalculator();

            UpdateParam();
        }

        /// <summary>
        /// Assigning this replaces the table read by
        /// CalculateMuitiSpitPistonTravelDistanceFromVolume; the list must be in rising volume for
        /// that lookup to work.
        /// </summary>
        static public List<VolumeCalibration> MuiltiVolumeCalibrationTable
        {
            get
            {
                return m_MultiSpitvolumeTable;
            }
            set
            {
                m_MultiSpitvolumeTable = value;
            }
        }

        /// <summary>
        /// Assigning this replaces the table read by
        /// CalculateSingleSpitPistonTravelDistanceFromVolume, under the same rising-volume rule.
        /// </summary>
        static public List<VolumeCalibration> SingleVolumeCalibrationTable
        {
            get
            {
                return m_SingleSpitvolumeTable;
            }
            set
            {
                m_SingleSpitvolumeTable = value;
            }
        }
        #region 歸零
        /// <summary>
        /// Raises Y to standby first, then moves X/C to 0,0 in mechanical mode, then homes the BV
        /// axis. Putting Y first means the horizontal move starts from standby height. Several
        /// builders append this at the end.
        /// </summary>
        public static List<FunctionBase> GotoZero()
        {
            List<FunctionBase> functionBases = new List<FunctionBase>();

            functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
            functionBases.Add(new FunctionMoveXC(0, 0, m_XCSpeed, FunctionBase.MoveMode.Mechanical));
            functionBases.Add(new FunctionFindZero(AxisID.BV));

            return functionBases;
        }
        #endregion

        #region 氣泡偵測功能
                /// <summary>
        /// 產生流體偵測流程
        /// 只會對內置槽進行掃瞄
        /// </summary>
        /// <returns></returns>
        public static List<FunctionBase> GetFluidDetectProcess(List<PreMixKitSetting> MeasurePremix)
        {
            // Scans each premix row that is selected and whose EstimateVol reaches
            // MinimumMeasureVol; with the default of 300, a row estimated at 250 is skipped. Each
            // scanned row gets a fresh tip, a descent to the tube top, a FunctionFliudDetect down
            // to the tube bottom at the detect speed, and a tip drop. Row IDs are one-based, hence
            // ID - 1.
            Kit premixKit = KitManager.GetTargetKit(KitUsage.PreMix);
            List<FunctionBase> functionBases = new List<FunctionBase>();

            // The first command raises Y to standby before any horizontal travel.
            functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
            for (int i = 0; i < MeasurePremix.Count; i++)
            {
                if (!MeasurePremix[i].MeasureSelect)
                    continue;

                if (MeasurePremix[i].EstimateVol < MinimumMeasureVol)
                    continue;

                PreMixKitSetting prepare = MeasurePremix[i];
                int firstPointIndex = prepare.ID - 1;

                functionBases.AddRange(GetTip());
                functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                //移動至吸取的第一個位置
                double targetXPosition = premixKit.UseTray.TrayPoints[firstPointIndex].XPosition + premixKit.UseTray.CenterCoord[0];
                double targetCPosition = premixKit.UseTray.TrayPoints[firstPointIndex].CPosition + premixKit.UseTray.CenterCoord[1];
                functionBases.Add(new FunctionMoveXC(targetXPosition, targetCPosition, m_XCSpeed, FunctionBase.MoveMode.Program));
                //液面偵測
                functionBases.Add(new FunctionMoveY(premixKit.GetCoord(firstPointIndex, Tube.TubeCoord.TopCoord), m_YSpeed, FunctionBase.MoveMode.Mechanical));
                double bottom = premixKit.GetCoord(firstPointIndex, Tube.TubeCoord.BottomCoord);
                // The detect command gets the tube index, the detect speed and the bottom
                // coordinate as the lowest point to search.
                functionBases.Add(new FunctionFliudDetect(firstPointIndex, m_YDectedSpeed, bottom));

                functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));
            }
            // Homes all axes after the last scanned tube.
            functionBases.AddRange(GotoZero());

            return functionBases;
        }
        #endregion

        #region 放置PreMix水
        public static List<FunctionBase> PutDiluteWaterOnOutput(List<SerialDiluteSubData> serialDiluteSubDatas)
        {
            // Dispenses each dilution entry's WaterVolume into its target tube from the premix
            // kit's Water rows, using one tip for the whole run. It draws full
            // FullDiluteDrawVolume loads, refills whenever the tip would fall under
            // DRAW_RES_VOLUME, and splits an entry across loads when one load is not enough. Any
            // leftover is spat back into the source before the tip is dropped. A null premix kit
            // yields an empty list before anything changes.
            Kit preMixKit = KitManager.GetTargetKit(KitUsage.PreMix);

            if (preMixKit == null)
            {
                return new List<FunctionBase>();
            }

            List<FunctionBase> functionBases = new List<FunctionBase>();

            functionBases.Add(new FunctionChangeStatus((int)PCRStatus.Water, 0));
            functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));

            // waterSetting[0] must exist, because its bottom coordinate and CalculateVol seed the
            // level estimate used for every draw window.
            List<PreMixKitSetting> waterSetting = preMixKit.GetPreMixPrepareList(TubeUsage.Water);

            //取得水第一個管子的位置
            double waterFirstTubeBottom = preMixKit.GetCoord(waterSetting[0].ID - 1, Tube.TubeCoord.BottomCoord);

            // nCurrentTipWater is what the tip holds now. nTotalNeedWaterVolume is a running
            // estimate of the water left in the source and is used only to place draw windows.
            double nCurrentTipWater = 0;
            double nTotalNeedWaterVolume = waterSetting[0].CalculateVol;

            //暫時只取第一格的座標 因為它又要一次連續抽取
            //且若讀取到最後一格 回沖一定要給水
            double lastTargetX = 0;
            double lastTargetC = 0;
            Tube spitTube = new Tube();
            int waterIndex = 0;
            // dRemainWater carries the undelivered part of an entry into its repeat pass.
            double dRemainWater = 0;

            // A single tip is taken here and kept until the final drop.
            functionBases.AddRange(GetTip());

            for (int i = 0; i < serialDiluteSubDatas.Count; i++)
            {
                // Entries with no water, and entries with SubNumber 0, receive nothing.
                if (serialDiluteSubDatas[i].WaterVolume == 0)
                {
                    continue;
                }

                if (serialDiluteSubDatas[i].SubNumber == 0)
                {
                    continue;
                }
                
                // On a repeat pass only the remainder is needed, not the entry's full WaterVolume
                // again.
                double needWaterVolume = dRemainWater > 0 ? dRemainWater : serialDiluteSubDatas[i].WaterVolume;
                
                // Refill test. For example, with 10 in the tip and 8 needed, 10 - 8 = 2 is under
                // the reserve of 5, so the leftover is returned and a full load drawn.
                if ((nCurrentTipWater - needWaterVolume) < DRAW_RES_VOLUME)
                {
                    //需要抽水
                    int tipIndex = GetNextAvalableWaterIndex(waterSetting, nCurrentTipWater);
                    // If no source has enough left, the whole plan is abandoned as an empty list,
                    // but ResVolume and WaterVolume changes made so far remain.
                    if (tipIndex == -1)
                    {
                        return new List<FunctionBase>();
                    }

                    // GetNextAvalableWaterIndex booked a premix-sized draw; this line books the
                    // extra part of a dilute-sized draw, 51.4 - 42.2 = 9.2 with the defaults.
                    waterSetting[tipIndex].ResVolume -= m_FullDiluteDrawVolume - FullPremixDrawVolume;
                    waterIndex = waterSetting[tipIndex].ID - 1;
                    // spitTube, waterIndex and lastTargetX/C remember this source so the final
                    // spit-back returns to it.
                    spitTube = preMixKit.Tubes[waterIndex];
                    lastTargetX = preMixKit.UseTray.TrayPoints[waterIndex].XPosition;
                    lastTargetC = preMixKit.UseTray.TrayPoints[waterIndex].CPosition;

                    functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                    //移動至吸取的第一個位置
                    functionBases.Add(new FunctionMoveXC(preMixKit.UseTray.TrayPoints[waterIndex].XPosition + preMixKit.UseTray.CenterCoord[0], preMixKit.UseTray.TrayPoints[waterIndex].CPosition + preMixKit.UseTray.CenterCoord[1], m_XCSpeed, FunctionBase.MoveMode.Program));
                    double spitSize = preMixKit.Tubes[waterIndex].SpitSize;
                    double spitBottom = preMixKit.GetCoord(waterIndex, Tube.TubeCoord.SpitCoord);
                    // Leftover water is spat into the new source before the full draw and added
                    // back to the level estimate.
                    if (nCurrentTipWater > 0)
                    {
                        //因為必須排掉之前殘留的水
                        functionBases.Add(new FunctionSpitLiquid(spitBottom, spitBottom, 0, spitSize / 2, SpitMethod.MultiSpit));
                        functionBases.Add(new FunctionMoveXC(preMixKit.UseTray.TrayPoints[waterIndex].XPosition + preMixKit.UseTray.CenterCoord[0], preMixKit.UseTray.TrayPoints[waterIndex].CPosition + preMixKit.UseTray.CenterCoord[1], m_XCSpeed, FunctionBase.MoveMode.Program));
                        nTotalNeedWaterVolume += nCurrentTipWater;
                    }

                    // The draw window spans the level estimate less three and less four full
                    // dilute draws. It uses the current source tube's table but the first water
                    // tube's bottom coordinate. A volume below the table's first row gives height
                    // 0, which is the bottom coordinate itself.
                    double bottomTargetFullVolume = waterFirstTubeBottom - CalculateHeightFromVolume(nTotalNeedWaterVolume - 3 * m_FullDiluteDrawVolume, spitTube);
                    double topTargetFullVolume = waterFirstTubeBottom - CalculateHeightFromVolume(nTotalNeedWaterVolume - 4 * m_FullDiluteDrawVolume, spitTube);
                    // FullDrawDilutePulsePosition triggers a PLC read at the moment this command
                    // is built.
                    functionBases.Add(new FunctionDrawLiquid(bottomTargetFullVolume, topTargetFullVolume, FullDrawDilutePulsePosition, DrawMethod.Default));
                    // After a refill the tip counts as exactly one full dilute load, and the level
                    // estimate drops by the same amount.
                    nCurrentTipWater = m_FullDiluteDrawVolume;
                    nTotalNeedWaterVolume -= m_FullDiluteDrawVolume;
                }

                //現在有足夠水去稀釋了
                //移動到目的地
                Kit trayToGo = KitManager.Kits[serialDiluteSubDatas[i].TrayID];
                if (trayToGo == null || trayToGo.UseTray == null)
                {
                    return new List<FunctionBase>();
                }

                int nPointIndex = serialDiluteSubDatas[i].PointID;

                // The target tube position comes from the entry's own PointID on that tray.
                double targetX1 = trayToGo.UseTray.TrayPoints[nPointIndex].XPosition + trayToGo.UseTray.CenterCoord[0];
                double targetC1 = trayToGo.UseTray.TrayPoints[nPointIndex].CPosition + trayToGo.UseTray.CenterCoord[1];
                functionBases.Add(new FunctionMoveXC(targetX1, targetC1, m_XCSpeed, FunctionBase.MoveMode.Program));

                //吐出水
                double nSpitWater = Math.Min(nCurrentTipWater - DRAW_RES_VOLUME, needWaterVolume);
                double nSpitWaterSpitSize = trayToGo.Tubes[nPointIndex].WaterSize / 2;
                functionBases.Add(new FunctionSpitLiquid(trayToGo.GetCoord(nPointIndex, Tube.TubeCoord.WaterCoord), m_YSpitReturnPosition, nSpitWater, nSpitWaterSpitSize, SpitMethod.MultiSpit));
                nCurrentTipWater -= nSpitWater;
                // The delivered amount is recorded on the target tube's WaterVolume.
                trayToGo.Tubes[nPointIndex].WaterVolume += nSpitWater;
                dRemainWater = needWaterVolume - nSpitWater;
                // A remainder makes i-- repeat this entry. On that pass, 5 - 13.6 is under the
                // reserve, so the tip refills and then delivers the 13.6.
                if (dRemainWater > 0)
                {
                    i--;
                }
            }

            //結束時若Tip還有水 回到內置槽排掉
            if (nCurrentTipWater > 0)
            {
                // Leftover water goes back into the last source used, which lastTargetX/C and
                // waterIndex still point at.
                functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                functionBases.Add(new FunctionMoveXC(lastTargetX + preMixKit.UseTray.CenterCoord[0], lastTargetC + preMixKit.UseTray.CenterCoord[1], m_XCSpeed, FunctionBase.MoveMode.Program));

                //因為必須排掉之前殘留的水
                double spitSize = preMixKit.Tubes[waterIndex].SpitSize;
                double spitBottom = preMixKit.GetCoord(waterIndex, Tube.TubeCoord.SpitCoord);
                functionBases.Add(new FunctionSpitLiquid(spitBottom, m_YSpitReturnPosition, 0, spitSize / 2, SpitMethod.MultiSpit));
            }

            //Drop最後一枝的Tip
            functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));

            return functionBases;
        }
        #endregion

        /// <summary>
        /// Counts FunctionGetTip commands only. A sequence built in execute mode has already marked
        /// that many tips used.
        /// </summary>
        public static int CountCommandTipRequire(List<FunctionBase> functionBases)
        {
            int count = 0;

            for (int i = 0; i < functionBases.Count; i++)
            {
                if (functionBases[i] is FunctionGetTip)
                {
                    count++;
                }
            }

            return count;
        }
        #region 放置Sample稀釋進Output
        public static List<FunctionBase> PutSampleDiluteOnOutput(List<SerialDiluteSubData> serialDiluteSubDatas, bool isELER)
        {
            // Serial dilution across chains of entries numbered SubNumber 1, 2, 3 and so on.
            // SubNumber 1 draws MixVolume - DILUTE_VOLUME from the sample and spits it into the
            // chain's first point. Each later step mixes the previous point, draws the same volume
            // from it and spits it into its own point, reusing the same tip. The chain's last
            // point gets a final mix before the tip is dropped.
            Kit sampleKit = KitManager.GetTargetKit(KitUsage.Sample);

            // Outside ELER mode the Sample24 kit must exist, and sampleKit is then replaced per
            // chain with Sample24 or Sample48.
            if (!isELER)
            {
                if (KitManager.GetTargetKit(KitUsage.Sample24) == null)
                {
                    return new List<FunctionBase>();
                }
            }
            
            
            List<Kit> OutputKit = KitManager.GetTargetKits(KitUsage.Output);

            if (OutputKit == null)
            {
                return new List<FunctionBase>();
            }

            List<FunctionBase> functionBases = new List<FunctionBase>();

            functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed,FunctionBase.MoveMode.Mechanical));
            double nCurrentTipWater = 0;

            // Seeded from the second entry, so the list needs at least two entries.
            int trayID = serialDiluteSubDatas[1].TrayID;
            int CurrentTrayPointShift = 0;

            for (int i = 0; i < serialDiluteSubDatas.Count; i++)
            {
                // A PutTemplate status is emitted whenever the sample number changes from the
                // previous entry, even on SubNumber 0 entries.
                if (i == 0 || serialDiluteSubDatas[i].SampleNumber != serialDiluteSubDatas[i - 1].SampleNumber)
                {
                    functionBases.Add(new FunctionChangeStatus((int)PCRStatus.PutTemplate, serialDiluteSubDatas[i].SampleNumber));
                }

                if (serialDiluteSubDatas[i].SubNumber == 0)
                {
                    continue;
                }
                    
                
               

                // When the tray changes, the shift becomes the tube count of the tray the previous
                // entry used, so draw indexes continue past that tray's tubes.
                if (serialDiluteSubDatas[i].TrayID != trayID)
                {
                    CurrentTrayPointShift = KitManager.Kits[trayID].Tubes.Count;
                }

                trayID = serialDiluteSubDatas[i].TrayID;

                // TrayID 0 abandons the whole plan.
                if (trayID == 0)
                {
                    return new List<FunctionBase>();
                }

                Kit trayKit = KitManager.Kits[serialDiluteSubDatas[i].TrayID];
                int nPointIndex = serialDiluteSubDatas[i].PointID;
                int nSampleIndex = serialDiluteSubDatas[i].SampleNumber;

                int nMixVolume = 0;

                switch (serialDiluteSubDatas[i].Dilute)
                {
                    case "2x":
                        nMixVolume = m_nDiluteMix2xVolume;
                        break;
                    case "4x":
                        nMixVolume = m_nDiluteMix4xVolume;
                        break;
                    case "10x":
                        nMixVolume = m_nDiluteMix10xVolume;
                        break;
                }

                if (serialDiluteSubDatas[i].SubNumber == 1)
                {
                    #region 第一次吸取
                    if (!isELER)
                    {
                        // Samples from 24 up are found in the Sample48 kit at index - 24; for
                        // example, sample 30 is point 6 there.
                        if (nSampleIndex >= 24)
                        {
                            sampleKit = KitManager.GetTargetKit(KitUsage.Sample48);
                            nSampleIndex -= 24;
                        }
                        else
                        {
                            sampleKit = KitManager.GetTargetKit(KitUsage.Sample24);
                        }
                    }
                    

                    // Each chain starts with a fresh tip.
                    functionBases.AddRange(GetTip());
                    double targetX1 = sampleKit.UseTray.TrayPoints[nSampleIndex].XPosition + sampleKit.UseTray.CenterCoord[0];
                    double targetC1 = sampleKit.UseTray.TrayPoints[nSampleIndex].CPosition + sampleKit.UseTray.CenterCoord[1];
                    functionBases.Add(new FunctionMoveXC(targetX1, targetC1, m_XCSpeed, FunctionBase.MoveMode.Program));
                    // Y drops to the sample tube's top before the detecting draw.
                    functionBases.Add(new FunctionMoveY(sampleKit.GetCoord(nSampleIndex, Tube.TubeCoord.TopCoord), m_YSpeed, FunctionBase.MoveMode.Mechanical));

                    double daspirateVolume = serialDiluteSubDatas[i].MixVolume - DILUTE_VOLUME;
                    // nPos is the bottom coordinate less the height of the volume to draw, and is
                    // passed as the second Y bound of the DetectHeight draw.
                    double nPos = sampleKit.GetCoord(nSampleIndex, Tube.TubeCoord.BottomCoord) - CalculateHeightFromVolume(daspirateVolume, sampleKit.Tubes[nSampleIndex]);
                    // The draw index is the tray shift plus the point, counted across the output
                    // trays.
                    functionBases.Add(new FunctionDrawLiquid(sampleKit.GetCoord(nSampleIndex, Tube.TubeCoord.TopCoord), nPos, CurrentTrayPointShift + nPointIndex, daspirateVolume, DrawMethod.DetectHeight));

                    double targetX = trayKit.UseTray.TrayPoints[nPointIndex].XPosition + trayKit.UseTray.CenterCoord[0];
                    double targetC = trayKit.UseTray.TrayPoints[nPointIndex].CPosition + trayKit.UseTray.CenterCoord[1];
                    functionBases.Add(new FunctionMoveXC(targetX, targetC, m_XCSpeed, FunctionBase.MoveMode.Program));
                    // Spits the whole drawn volume at the target's SampleCoord, using half the
                    // tube's SampleSize.
                    functionBases.Add(new FunctionSpitLiquid(trayKit.GetCoord(nPointIndex, Tube.TubeCoord.SampleCoord), trayKit.GetCoord(nPointIndex, Tube.TubeCoord.SampleCoord), daspirateVolume, trayKit.Tubes[nPointIndex].SampleSize / 2, SpitMethod.SingleSpit));
                    #endregion
                }
                else
                {
                    #region 第二次開始
                    // Later steps draw from the previous point on the same tray (nPointIndex - 1),
                    // so the points of a chain must be adjacent on one tray.
                    if (serialDiluteSubDatas[i].SubNumber > 1)
                    {
                        double nDIPosition = trayKit.SafeCoord;
                        double nDICPosition = trayKit.GetCoord(nPointIndex - 1, Tube.TubeCoord.SampleCoord);
                        // The mix and the draw both happen at the previous tube's bottom
                        // coordinate.
                        double nDIClosePosition = trayKit.GetCoord(nPointIndex - 1, Tube.TubeCoord.BottomCoord);

                        double targetXNG = trayKit.UseTray.TrayPoints[nPointIndex - 1].XPosition + trayKit.UseTray.CenterCoord[0];
                        double targetCNG = trayKit.UseTray.TrayPoints[nPointIndex - 1].CPosition + trayKit.UseTray.CenterCoord[1];

                        double targetX = trayKit.UseTray.TrayPoints[nPointIndex].XPosition + trayKit.UseTray.CenterCoord[0];
                        double targetC = trayKit.UseTray.TrayPoints[nPointIndex].CPosition + trayKit.UseTray.CenterCoord[1];

                        functionBases.Add(new FunctionMoveXC(targetXNG, targetCNG, m_XCSpeed, FunctionBase.MoveMode.Program));

                        double dAspirateVolume = serialDiluteSubDatas[i].MixVolume - DILUTE_VOLUME;
                        // Mixes the previous point before drawing from it; the draw that follows
                        // passes -1 instead of a tube index.
                        functionBases.Add(new FunctionMix(nMixVolume, 10, m_VMixSpeed, nDIClosePosition,false));
                        functionBases.Add(new FunctionDrawLiquid(nDIClosePosition, nDIClosePosition, -1, dAspirateVolume, DrawMethod.Default));

                        //移動回DI和ELER
                        functionBases.Add(new FunctionMoveY(nDIPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                        functionBases.Add(new FunctionMoveXC(targetX, targetC, m_XCSpeed, FunctionBase.MoveMode.Program));
                        double dSpitVolume = serialDiluteSubDatas[i].MixVolume - DILUTE_VOLUME;

                        functionBases.Add(new FunctionSpitLiquid(trayKit.GetCoord(nPointIndex, Tube.TubeCoord.SampleCoord), trayKit.GetCoord(nPointIndex, Tube.TubeCoord.SampleCoord), dSpitVolume, trayKit.Tubes[nPointIndex].SampleSize / 2, SpitMethod.SingleSpit));
                    }
                    #endregion
                }

                // Mix and drop happen when the next entry's SubNumber is lower (a new chain or a 0
                // entry) or this is the last entry. Example: SubNumbers 1, 2, 3, 1, 2 drop the tip
                // after the third and the fifth entries.
                if (i != serialDiluteSubDatas.Count-1)
                {
                    if (serialDiluteSubDatas[i + 1].SubNumber < serialDiluteSubDatas[i].SubNumber || i==serialDiluteSubDatas.Count-1)
                    {
                        // The final mix is done at the current point's bottom coordinate, using
                        // the dilution factor's mix volume.
                        functionBases.Add(new FunctionMix(nMixVolume, 10, m_VMixSpeed, trayKit.GetCoord(nPointIndex, Tube.TubeCoord.BottomCoord), true));
                        functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));
                    }
                }
                else
                {
                        functionBases.Add(new FunctionMix(nMixVolume, 10, m_VMixSpeed, trayKit.GetCoord(nPointIndex, Tube.TubeCoord.BottomCoord), true));
                        functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));
                    
                }
                
            }
            return functionBases;
        }
        #endregion

        #region 放置PreMix 第一項 第二項
        public static List<FunctionBase> PutPremixIngredientToPremix()
        {
            // Moves each PreMixIngredients row, plus the PreMixWater rows when
            // isPremixIngredientNeedWater is set, into every PreMixA tube. A source is split
            // evenly when there are exactly two PreMixA tubes; otherwise each A tube gets the
            // source's full CalculateVol. Amounts above one full draw go in full loads, each with
            // its own tip, followed by one partial load.
            List<FunctionBase> functionBases = new List<FunctionBase>();
            Kit kitPreMix = KitManager.GetTargetKit(KitUsage.PreMix);
            if (kitPreMix == null)
                return functionBases;

            List<PreMixKitSetting> preMixIngredient = kitPreMix.GetPreMixPrepareList(TubeUsage.PreMixIngredients);

            List<PreMixKitSetting> preMixWater = new List<PreMixKitSetting>();

            if (kitPreMix.isPremixIngredientNeedWater)
            {
                preMixWater = kitPreMix.GetPreMixPrepareList(TubeUsage.PreMixWater);
            }

            List<PreMixKitSetting> addPreMixWater = new List<PreMixKitSetting>();

            if (preMixIngredient.Count != 0)
            {
                addPreMixWater.AddRange(preMixIngredient);
            }

            if (preMixWater.Count != 0)
            {
                addPreMixWater.AddRange(preMixWater);
            }

            // With no PreMixA rows, only status changes are emitted for the sources.
            List<PreMixKitSetting> PremixKitA = kitPreMix.GetPreMixPrepareList(TubeUsage.PreMixA);

            for (int j=0;j<addPreMixWater.Count;j++)
            {
                // The status carries the zero-based source tube index.
                functionBases.Add(new FunctionChangeStatus((int)PCRStatus.PutPremixIngredient, addPreMixWater[j].ID - 1));

                //第幾個premix試管開始放置
                //當使用PreMix A時 可能會裝兩個管子到同一管內
                //當使用其他別的試劑時 只會有一次PreMix管取100-> 兩次就是200
                //因此進行測試 如果放置是用到A的話 會取兩次 if up 判斷式
                double targetDrawVolume = 0;

                double XPosition = kitPreMix.UseTray.TrayPoints[addPreMixWater[j].ID - 1].XPosition + kitPreMix.UseTray.CenterCoord[0];
                double CPosition = kitPreMix.UseTray.TrayPoints[addPreMixWater[j].ID - 1].CPosition + kitPreMix.UseTray.CenterCoord[1];

                // The bottom coordinate and the tube table used for every draw window belong to
                // the source row.
                double bottom = kitPreMix.GetCoord(addPreMixWater[j].ID-1, Tube.TubeCoord.BottomCoord);
                double needVol = addPreMixWater[j].CalculateVol;

                // needVol is the source's remaining volume across all A tubes and drives the draw
                // heights.
                for (int k=0;k<PremixKitA.Count;k++)
                {
                    int outIndex = PremixKitA[k].ID-1;
                    // Example: CalculateVol 100 with two A tubes gives 50 each. With the defaults
                    // that is one full load of 42.2 and one of 7.8 per tube, and needVol falls
                    // 100, 57.8, 50, 7.8, 0.
                    if (PremixKitA.Count == 2)
                    {
                        targetDrawVolume = addPreMixWater[j].CalculateVol / 2;
                    }
                    else
                    {
                        targetDrawVolume = addPreMixWater[j].CalculateVol;
                    }
                    
                    double targetOutXPosition = kitPreMix.UseTray.TrayPoints[PremixKitA[k].ID - 1].XPosition + kitPreMix.UseTray.CenterCoord[0];
                    double targetOutCPosition = kitPreMix.UseTray.TrayPoints[PremixKitA[k].ID - 1].CPosition + kitPreMix.UseTray.CenterCoord[1];

                    // The test is strictly greater, so a target of exactly one full draw goes as
                    // the final partial load.
                    while (targetDrawVolume > FullPremixDrawVolume)
                    {
                        functionBases.AddRange(GetTip());
                        functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));

                        functionBases.Add(new FunctionMoveXC(XPosition, CPosition, m_XCSpeed, FunctionBase.MoveMode.Program));

                        // A full load's window is the remaining volume less three and less four
                        // full draws, turned into heights and subtracted from the bottom
                        // coordinate.
                        double bottomTargetFullVolume = bottom - CalculateHeightFromVolume(needVol - 3 * FullPremixDrawVolume, kitPreMix.Tubes[addPreMixWater[j].ID - 1]);
                        double topTargetFullVolume = bottom - CalculateHeightFromVolume(needVol - 4 * FullPremixDrawVolume, kitPreMix.Tubes[addPreMixWater[j].ID - 1]);

                        functionBases.Add(new FunctionDrawLiquid(bottomTargetFullVolume,
                            topTargetFullVolume, FullDrawPulsePosition, DrawMethod.Default));
                        functionBases.Add(new FunctionMoveXC(targetOutXPosition, targetOutCPosition, m_XCSpeed, FunctionBase.MoveMode.Program));

                        // Dispenses at the A tube's bottom coordinate, passing 0 for both volume
                        // and size.
                        functionBases.Add(new FunctionSpitLiquid(kitPreMix.GetCoord(PremixKitA[k].ID - 1, Tube.TubeCoord.BottomCoord), m_YSpitReturnPosition, 0, 0, SpitMethod.SingleSpit));
                        functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));

                        //更新狀態
                        needVol -= FullPremixDrawVolume;
                        targetDrawVolume -= FullPremixDrawVolume;
                    }
                    functionBases.AddRange(GetTip());
                    functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                    functionBases.Add(new FunctionMoveXC(XPosition, CPosition, m_XCSpeed, FunctionBase.MoveMode.Program));

                    double bottomTargetVolume = bottom - CalculateHeightFromVolume(needVol - 3 * FullPremixDrawVolume, kitPreMix.Tubes[addPreMixWater[j].ID - 1]);
                    // The partial load's window runs from the level less three full draws to the
                    // level less this load and four full draws.
                    double topTargetVolume = bottom - CalculateHeightFromVolume(needVol - targetDrawVolume - 4 * FullPremixDrawVolume, kitPreMix.Tubes[addPreMixWater[j].ID - 1]);

                    functionBases.Add(new FunctionDrawLiquid(bottomTargetVolume,
                        topTargetVolume, targetDrawVolume, DrawMethod.Default));
                    needVol -= targetDrawVolume;
                    functionBases.Add(new FunctionMoveXC(targetOutXPosition, targetOutCPosition, m_XCSpeed, FunctionBase.MoveMode.Program));
                    functionBases.Add(new FunctionSpitLiquid(kitPreMix.GetCoord(PremixKitA[k].ID - 1, Tube.TubeCoord.BottomCoord), m_YSpitReturnPosition, 0, 0, SpitMethod.SingleSpit));
                    functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));
                }
                                
            }
            // A final drop and GotoZero are added even when nothing was moved.
            functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));
            functionBases.AddRange(GotoZero());
            return functionBases;
        }
        #endregion

        #region 維持濃度 水移除
        /// <summary>
        /// 在維持濃度時 會先放置水
        /// 但不能在分配水時就決定要放多少 因為不知道樣本濃度是多少
        /// 這裡會先計算總共需要多少體積的水
        /// </summary>
        /// <returns></returns>
        public static List<FunctionBase> PutWaterForSameConcentration(int nSampleCount, double dTargetConcentrate)
        {
            // Tops up each accepted sample's second-block tube (sample kit index 24 + i) with
            // water, so that sample plus water will total 200 once PutSampleForSameConcentration
            // adds the sample share. One tip serves all samples. It refills a full premix load
            // from the PreMixWater rows, then the Water rows, whenever the remaining need is more
            // than it holds above the reserve.
            Kit KitPremix = KitManager.GetTargetKit(KitUsage.PreMix);
            if (KitPremix == null)
            {
                return new List<FunctionBase>();
            }

            Kit KitSample = KitManager.GetTargetKit(KitUsage.Sample);
            if (KitSample == null)
            {
                return new List<FunctionBase>();
            }

            // The water rows, PreMixWater first, in the order the page books water on them
            // (PutWaterOnWaterTube).
            List<PreMixKitSetting> waterSetting = KitPremix.GetPreMixPrepareList(TubeUsage.PreMixWater);
            waterSetting.AddRange(KitPremix.GetPreMixPrepareList(TubeUsage.Water));
            if (waterSetting.Count == 0)
            {
                return new List<FunctionBase>();
            }


            List<FunctionBase> functionBases = new List<FunctionBase>();

            // Status Water carries 0 as its number.
            functionBases.Add(new FunctionChangeStatus((int)PCRStatus.Water, 0));

            double nCurrentTipWater = 0;
            int delTipIndex = 0;
            Tube delTube = new Tube();
            int delPosition = 0;

            functionBases.AddRange(GetTip());

            for (int i = 0; i < nSampleCount; i++)
            {
                double dConcentrate = 0;
                // A concentration that fails to parse stays 0.
                double.TryParse(SampleSourceData.Members[i].SampleConcentration, out dConcentrate);

                if (dConcentrate > 300)
                {
                    continue;
                }

                // Uses the same filter as CalculateConstantDiluteTotalWaterVolume: samples above
                // 300, below the target, or with a share under 2 get no water. Example: target 10
                // and concentration 50 give a share of 40 and 160 water.
                double targetV = dTargetConcentrate / dConcentrate * CONST_DILUTE_VOLUME;
                if (dConcentrate < dTargetConcentrate)
                {
                    continue;
                }

                if (targetV < 2)
                {
                    continue;
                }

                double needWaterV = CONST_DILUTE_VOLUME - targetV;

                //需要多少水
                while (needWaterV > 0)
                {
                    // Only when the tip cannot cover the remaining need plus the reserve does a
                    // pass pick a source, spit back what the tip holds and top up to one full draw.
                    if ((nCurrentTipWater - needWaterV) < DRAW_RES_VOLUME)
                    {
                        //需要抽水
                        delPosition = GetNextAvalableWaterIndex(waterSetting, nCurrentTipWater);
                        // If no source has enough left, the plan is abandoned, with the ResVolume
                        // bookings already made still in place.
                        if (delPosition == -1)
                        {
                            return new List<FunctionBase>();
                        }

                        delTipIndex = waterSetting[delPosition].ID - 1;
                        delTube = KitPremix.Tubes[delTipIndex];                        

                    //現在有足夠水去稀釋了
                    double targetFullV = waterSetting[delPosition].ResVolume - 50;
                    functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                    //移動到目的地
                    functionBases.Add(new FunctionMoveXC(KitPremix.UseTray.TrayPoints[delTipIndex].XPosition + KitPremix.UseTray.CenterCoord[0], KitPremix.UseTray.TrayPoints[delTipIndex].CPosition + KitPremix.UseTray.CenterCoord[1], m_XCSpeed, FunctionBase.MoveMode.Program));

                    //吐出水
                    double nSpitWaterSpitSize = KitPremix.GetCoord(delTipIndex, Tube.TubeCoord.SpitCoord);

                    // GetNextAvalableWaterIndex has already credited this leftover to the new
                    // source's ResVolume, so spitting it there keeps the booking consistent.
                    if (nCurrentTipWater > 0)
                    {
                        //不先吐出來會有水殘留在矽膠管（約5ul)
                        functionBases.Add(new FunctionSpitLiquid(nSpitWaterSpitSize, nSpitWaterSpitSize, 0, delTube.SpitSize / 2, SpitMethod.MultiSpit));
                        functionBases.Add(new FunctionMoveXC(KitPremix.UseTray.TrayPoints[delTipIndex].XPosition + KitPremix.UseTray.CenterCoord[0], KitPremix.UseTray.TrayPoints[delTipIndex].CPosition + KitPremix.UseTray.CenterCoord[1], m_XCSpeed, FunctionBase.MoveMode.Program));
                    }

                    double bottom = KitPremix.GetCoord(delTipIndex, Tube.TubeCoord.BottomCoord);
                    double bottomTargetFullVolume = bottom - CalculateHeightFromVolume(targetFullV - 3 * FullPremixDrawVolume, delTube);
                    double topTargetFullVolume = bottom - CalculateHeightFromVolume(targetFullV - 4 * FullPremixDrawVolume, delTube);

                    functionBases.Add(new FunctionDrawLiquid(bottomTargetFullVolume, topTargetFullVolume, FullDrawPulsePosition, DrawMethod.Default));


                    // After a refill the tip counts as exactly one full premix load.
                    nCurrentTipWater = FullPremixDrawVolume;
                    }

                    //抽水完畢 直接移動到目標位置
                    double targetXPosition = KitSample.UseTray.TrayPoints[24+i].XPosition + KitSample.UseTray.CenterCoord[0];
                    double targetCPosition = KitSample.UseTray.TrayPoints[24+i].CPosition + KitSample.UseTray.CenterCoord[1];

                    functionBases.Add(new FunctionMoveXC(targetXPosition, targetCPosition, m_XCSpeed, FunctionBase.MoveMode.Program));

                    //計算要打多少回去
                    double nPutWaterVolume = 0;
                    double nTargetTubeSpaceVolume = nCurrentTipWater - needWaterV;
                    double nTargetTubeWaterVolume = KitSample.Tubes[24+i].WaterSize / 2;
                    // A space of zero or less means the need exceeds the load, so the whole load
                    // is spat (volume 0) and counted as one full draw. Trace with the defaults and
                    // a need of 160: three full loads leave 33.4 to deliver, and a fourth load
                    // delivers it and keeps 8.8 for the next sample.
                    if (nTargetTubeSpaceVolume <= 0)
                    {
                        //全部都給水 而且必須回沖
                        functionBases.Add(new FunctionSpitLiquid(KitSample.GetCoord(24+i, Tube.TubeCoord.WaterCoord), m_YSpitReturnPosition, 0, nTargetTubeWaterVolume, SpitMethod.MultiSpit));
                        nCurrentTipWater = 0;
                        needWaterV -= FullPremixDrawVolume;

                    }
                    else
                    {
                        // Otherwise only the need is spat, and the remainder stays in the tip for
                        // the next sample.
                        functionBases.Add(new FunctionSpitLiquid(KitSample.GetCoord(24+i, Tube.TubeCoord.WaterCoord), m_YSpitReturnPosition, needWaterV, nTargetTubeWaterVolume, SpitMethod.MultiSpit));
                        nCurrentTipWater -= needWaterV;
                        needWaterV = 0;
                       
                    }
                }
            }
            //移動回水的位置 將水排掉 回沖 再丟棄
            double nDumpPostion = KitPremix.GetCoord(delTipIndex, Tube.TubeCoord.SpitCoord);
            // Leftover water is spat into the last source used, and the tip then returns over it
            // before the drop.
            if (nCurrentTipWater > 0 )
            {
                functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                functionBases.Add(new FunctionMoveXC(KitPremix.UseTray.TrayPoints[delTipIndex].XPosition + KitPremix.UseTray.CenterCoord[0], KitPremix.UseTray.TrayPoints[delTipIndex].CPosition + KitPremix.UseTray.CenterCoord[1], m_XCSpeed, FunctionBase.MoveMode.Program));
                functionBases.Add(new FunctionSpitLiquid(nDumpPostion, nDumpPostion, 0, delTube.SpitSize / 2, SpitMethod.MultiSpit));
                functionBases.Add(new FunctionMoveXC(KitPremix.UseTray.TrayPoints[delTipIndex].XPosition + KitPremix.UseTray.CenterCoord[0], KitPremix.UseTray.TrayPoints[delTipIndex].CPosition + KitPremix.UseTray.CenterCoord[1], m_XCSpeed, FunctionBase.MoveMode.Program));

            }

            functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));

            return functionBases;
        }
        #endregion

        #region 維持濃度 放置檢體
        /// <summary>
        /// 檢體從24和記錄於49格開始抽吸
        /// 最後回沖儲存到10格
        /// 之後放於試管架內進行擴增
        /// </summary>
        /// <param name="nSampleCount"></param>
        /// <returns></returns>
        public static List<FunctionBase> PutSampleForSameConcentration(int nSampleCount, double dTargetConcentrate)
        {
            // For each sample accepted by isThisSampleCanBeDiluteToAssignConcentrate, moves the
            // computed share from tube i to tube 24 + i in loads of at most one full premix draw,
            // using one tip per sample. It then mixes the destination near its bottom and drops
            // the tip.
            Kit sampleKit = KitManager.GetTargetKit(KitUsage.Sample);
            if (sampleKit == null)
            {
                return new List<FunctionBase>();
            }

            double[] ConAry = new double[nSampleCount];
            for (int i = 0; i < nSampleCount; i++)
            {
                double nConcentrate;
                if (double.TryParse(SampleSourceData.Members[i].SampleConcentration, out nConcentrate))
                {
                    ConAry[i] = nConcentrate;
                }
                else
                {
                    ConAry[i] = 0;
                }

            }

            List < FunctionBase > functionBases = new List<FunctionBase>();

            //放置檢體
            for (int i = 0; i < nSampleCount; i++)
            {
                //以下動作要抽取原液
                //工作流程
                // 1. 找到節魚那一格原液管子
                // 2. 獲得那一格原液的濃度
                // 3. 號算要到多少體積在進行放置
                // 4. 抽取原液 並掃描到指定位置以抑制
                double nNeedTemplateV;
                // Rejected samples get no commands. Acceptance is judged against
                // ProcessMonitor.ElutionVolume.
                if (!isThisSampleCanBeDiluteToAssignConcentrate(i, dTargetConcentrate, ProcessMonitor.ElutionVolume, out nNeedTemplateV))
                {
                    continue;
                }

                functionBases.Add(new FunctionChangeStatus((int)PCRStatus.PutTemplate, i));

                functionBases.AddRange(GetTip());

                double templateSourceTargetX = sampleKit.UseTray.TrayPoints[i].XPosition + sampleKit.UseTray.CenterCoord[0];
                double templateSourceTargetC = sampleKit.UseTray.TrayPoints[i].CPosition + sampleKit.UseTray.CenterCoord[1];

                double bottom = sampleKit.GetCoord(i, Tube.TubeCoord.BottomCoord);
                // bottomTarget is the destination tube's bottom coordinate, used only for the
                // final mix.
                double bottomTarget = sampleKit.GetCoord(i + 24, Tube.TubeCoord.BottomCoord);
                double top = sampleKit.GetCoord(i, Tube.TubeCoord.TopCoord);

                while (nNeedTemplateV > 0)
                {
                    functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                    functionBases.Add(new FunctionMoveXC(templateSourceTargetX, templateSourceTargetC, m_XCSpeed, FunctionBase.MoveMode.Program));

                    // Example with the defaults: a share of 100 goes as 42.2, 42.2 and then 15.6.
                    if (nNeedTemplateV > FullPremixDrawVolume)
                    {
                        // Every load is a detecting draw between the source tube's top and bottom,
                        // with index i.
                        functionBases.Add(new FunctionDrawLiquid(top, bottom, i, FullPremixDrawVolume, DrawMethod.DetectHeight));
                        nNeedTemplateV -= FullPremixDrawVolume;
                    }
                    else
                    {
                        functionBases.Add(new FunctionDrawLiquid(top, bottom, i, nNeedTemplateV, DrawMethod.DetectHeight));
                        nNeedTemplateV = 0;
                    }

                    double releaseXPosition = sampleKit.UseTray.TrayPoints[24 + i].XPosition + sampleKit.UseTray.CenterCoord[0];
                    double releaseCPosition = sampleKit.UseTray.TrayPoints[24 + i].CPosition + sampleKit.UseTray.CenterCoord[1];

                    functionBases.Add(new FunctionMoveXC(releaseXPosition, releaseCPosition, m_XCSpeed, FunctionBase.MoveMode.Program));

                    double releaseTopSpitSize = sampleKit.Tubes[24 + i].SampleSize / 2;
                    // Spits the whole load at the destination's SampleCoord.
                    functionBases.Add(new FunctionSpitLiquid(sampleKit.GetCoord(24 + i, Tube.TubeCoord.SampleCoord), m_YSpitReturnPosition, 0.0d, releaseTopSpitSize, SpitMethod.SingleSpit));
                }

                //吸取完畢 但必須給混和 讓檢體與DI混合均勻 
                functionBases.Add(new FunctionMix((int)FullPremixDrawVolume, 5, m_VMixSpeed, bottomTarget-1, true));
                functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));
            }
            return functionBases;
        }
        #endregion

        #region 維持濃度判斷
        /// <summary>
        /// 判斷這個檢體是否有辦法被稀釋到指定的濃度
        /// </summary>
        /// <param name="nSampleIndex"></param>
        /// <param name="dAssignConcentrate"></param>
        /// <param name="dNeedTemplateV"></param>
        /// <returns></returns>
        public static bool isThisSampleCanBeDiluteToAssignConcentrate(int nSampleIndex, double dAssignConcentrate, int SourceElutionVolume, out double dNeedTemplateV)
        {
            // Accepts a sample only when its concentration parses, is at most 300, is at least the
            // target, and the needed share (target / concentration × 200) lies between 2 and the
            // elution volume. Example: target 10 and concentration 100 need 20, which is accepted
            // with an elution volume of 50. Concentration 1000 would need 2 but fails the 300
            // limit.
            double nConcentrate = 0;

            dNeedTemplateV = 0;
            if (!double.TryParse(SampleSourceData.Members[nSampleIndex].SampleConcentration, out nConcentrate))
            {
                return false;
            }

            //看看是否需要進行檢體於水稀釋 如果濃度高於300 沒必要這樣做
            dNeedTemplateV = dAssignConcentrate / nConcentrate * CONST_DILUTE_VOLUME;
            if (nConcentrate > 300)
            {
                return false;
            }

            //這個檢體的濃度已經等於assign或是小於了 代表不需要進行移除
            if (nConcentrate < dAssignConcentrate)
            {
                return false;
            }

            //若需要移除的水比較少 也不進行移除
            if (dNeedTemplateV < 2)
            {
                return false;
            }

            //需要取的體積比上限還大 代表這個檢體根本沒辦法被稀釋至我們想要的濃度
            if (dNeedTemplateV > SourceElutionVolume)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region 放置PreMix到Output管內
        public static List<FunctionBase> PutPremixWaterToOutput()
        {
            // Dispenses the first water row's PreMixKitVolume into every output tube flagged
            // isOutput, drawing from the PreMixWater rows and then the Water rows. One tip is
            // used, refilled with a full premix load whenever the next dispense would leave less
            // than the reserve.
            Kit preMixKit = KitManager.GetTargetKit(KitUsage.PreMix);
            List<Kit> OutputKit = KitManager.GetTargetKits(KitUsage.Output);

            if (OutputKit == null || preMixKit == null)
            {
                return new List<FunctionBase>();
            }

            //開始放置PreMix A
            //      1) 取得 PreMix A的設定檔案
            //      2) 開始依次吸樣 若有需要會進行膨脹分裝

            //放置PreMix Water
            //      1) 取得 PreMix Water的設定檔案
            //      2) 開始依次吸樣 若有需要會進行膨脹分裝

            List<PreMixKitSetting> preMixKitSettings = new List<PreMixKitSetting>();

            //這個比較簡單 不需要開始放置資訊 全部算水
            preMixKitSettings.AddRange(preMixKit.GetPreMixPrepareList(TubeUsage.PreMixWater));
            preMixKitSettings.AddRange(preMixKit.GetPreMixPrepareList(TubeUsage.Water));

            double nCurrentTipWater = 0;
            // preMixKitSettings must not be empty, and double.Parse throws if PreMixKitVolume is
            // not a number. The same volume goes to every output tube.
            double nSpitWaterVolume = double.Parse(preMixKitSettings[0].PreMixKitVolume);

            // This check books one full draw against the chosen source's ResVolume, which is
            // handed back at once, so only the refills in the loop book draws.
            int nDelTipIndex = GetNextAvalableWaterIndex(preMixKitSettings, 0);
            if (nDelTipIndex == -1)
            {
                return new List<FunctionBase>();
            }
            preMixKitSettings[nDelTipIndex].ResVolume += FullPremixDrawVolume;
            // The starting capacity is the source's ResVolume less 50; each refill recomputes it.
            double nCurrentTipCap = preMixKitSettings[nDelTipIndex].ResVolume - 50;

            List<FunctionBase> functionBases = new List<FunctionBase>();

            // Status PutPreMix carries 1 as its number.
            functionBases.Add(new FunctionChangeStatus((int)PCRStatus.PutPreMix, 1));

            functionBases.AddRange(GetTip());
            functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
            int TipIndex = 0;
            Tube spitTube = new Tube();

            double targetX = 0, targetC = 0, targetSpitPosition = 0;

            for (int i = 0; i < OutputKit.Count; i++)
            {
                for (int j = 0; j < OutputKit[i].Tubes.Count; j++)
                {
                    // Tubes not flagged isOutput are skipped, and scanning continues through the
                    // rest of the tray.
                    if (OutputKit[i].Tubes[j].isOutput == false)
                    {
                        continue;
                    }

                    //水的體積只有可能是反應所需的量(單管)
                    if (nCurrentTipWater - nSpitWaterVolume < DRAW_RES_VOLUME)
                    {
                        // Trace with the defaults and 10 per tube: after a load of 42.2, the spits
                        // leave 32.2, 22.2 and 12.2. Then 12.2 - 10 = 2.2 is under 5, so the 12.2
                        // is credited to a source's ResVolume, spat there, and a new load drawn.
                        int delIndex = GetNextAvalableWaterIndex(preMixKitSettings, nCurrentTipWater);
                        if (delIndex == -1)
                        {
                            return new List<FunctionBase>();
                        }
                        nCurrentTipCap = preMixKitSettings[delIndex].ResVolume - 50;
                        TipIndex = preMixKitSettings[delIndex].ID - 1;
                        spitTube = preMixKit.Tubes[TipIndex];

                        targetX = preMixKit.UseTray.TrayPoints[TipIndex].XPosition + preMixKit.UseTray.CenterCoord[0];
                        targetC = preMixKit.UseTray.TrayPoints[TipIndex].CPosition + preMixKit.UseTray.CenterCoord[1];

                        functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                        functionBases.Add(new FunctionMoveXC(targetX, targetC, m_XCSpeed, FunctionBase.MoveMode.Program));
                        targetSpitPosition = preMixKit.GetCoord(TipIndex, Tube.TubeCoord.SpitCoord);

                        if (nCurrentTipWater > 0)
                        {
                            functionBases.Add(new FunctionSpitLiquid(targetSpitPosition, targetSpitPosition, 0, spitTube.SpitSize / 2, SpitMethod.MultiSpit));
                            functionBases.Add(new FunctionMoveXC(targetX, targetC, m_XCSpeed, FunctionBase.MoveMode.Program));
                        }
                        double nTempBottomPosition = preMixKit.GetCoord(TipIndex, Tube.TubeCoord.BottomCoord);
                        // The draw window is the source capacity less three and less four full
                        // draws.
                        double nTempTopPosition = nTempBottomPosition - CalculateHeightFromVolume(nCurrentTipCap - 3 * FullPremixDrawVolume, spitTube);
                        double nTempBottomPosition2 = nTempBottomPosition - CalculateHeightFromVolume(nCurrentTipCap - 4 * FullPremixDrawVolume, spitTube);

                        functionBases.Add(new FunctionDrawLiquid(nTempTopPosition, nTempBottomPosition2, FullDrawPulsePosition, DrawMethod.Default));
                        nCurrentTipWater = FullPremixDrawVolume;
                    }

                    double targetX2 = OutputKit[i].UseTray.TrayPoints[j].XPosition + OutputKit[i].UseTray.CenterCoord[0];
                    double targetC2 = OutputKit[i].UseTray.TrayPoints[j].CPosition + OutputKit[i].UseTray.CenterCoord[1];

                    functionBases.Add(new FunctionMoveXC(targetX2, targetC2, m_XCSpeed, FunctionBase.MoveMode.Program));

                    double nSpitWaterSpitSize = OutputKit[i].Tubes[j].WaterSize / 2;
                    // Spits at the output tube's PreMixCoord using half its WaterSize.
                    functionBases.Add(new FunctionSpitLiquid(OutputKit[i].GetCoord(j, Tube.TubeCoord.PreMixCoord), m_YSpitReturnPosition, nSpitWaterVolume, nSpitWaterSpitSize, SpitMethod.MultiSpit));
                    nCurrentTipWater -= nSpitWaterVolume;
                }
            }

            // Leftover water goes back into the last source used.
            if (nCurrentTipWater > 0)
            {
                functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                functionBases.Add(new FunctionMoveXC(targetX, targetC, m_XCSpeed, FunctionBase.MoveMode.Program));
               double nSpitWaterSpitSize = spitTube.SpitSize / 2;
                functionBases.Add(new FunctionSpitLiquid(targetSpitPosition, m_YSpitReturnPosition, 0, nSpitWaterSpitSize, SpitMethod.MultiSpit));
            }
            functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));

            return functionBases;
        }

        /// <summary>
        /// 1. 尋找隨A中的位置
        /// 2. 尋找這個位置是否存在在preMixKitSettings中
        /// </summary>
        private static int GetNextAvalableWaterIndex(List<PreMixKitSetting> preMixKitSettings, double dTipWater)
        {
            // Returns the first row that can give a full draw once the tip's leftover is returned,
            // meaning ResVolume plus tip water is at least two full draws, and books that draw.
            // Example with the defaults: ResVolume 100 and tip 10 give 110, which is at least
            // 84.4, so the new ResVolume is 67.8. Returns -1, changing nothing, when no row
            // qualifies.
            for (int i = 0; i < preMixKitSettings.Count; i++)
            {
                if (preMixKitSettings[i].ResVolume + dTipWater < 2 * FullPremixDrawVolume)
                {
                    continue;
                }

                preMixKitSettings[i].ResVolume = preMixKitSettings[i].ResVolume + dTipWater - FullPremixDrawVolume;
                return i;
            }

            return -1;
        }
        #endregion

        public static double CalculateConstantDiluteTotalWaterVolume(int nSampleCount, double dTargetConcentrate)
        {
            // Sums the water PutWaterForSameConcentration will deliver, using the same filter.
            // Example: target 10 with concentrations 50, 400 and 5 gives 160 + 0 + 0 = 160.
            double nTotalNeedWaterVolume = 0;

            for (int i = 0; i < nSampleCount; i++)
            {
                double dConcentrate = 0;
                double.TryParse(SampleSourceData.Members[i].SampleConcentration, out dConcentrate);

                //高於300 不需要稀釋
                if (dConcentrate > 300)
                {
                    continue;
                }

                double targetV = dTargetConcentrate / dConcentrate * CONST_DILUTE_VOLUME;
                if (dConcentrate < dTargetConcentrate)
                {
                    continue;
                }

                if (targetV < 2)
                {
                    continue;
                }

                double needWaterV = CONST_DILUTE_VOLUME - targetV;

                nTotalNeedWaterVolume += needWaterV;
            }

            return nTotalNeedWaterVolume;
        }

        #region Output試管放置ReferanceLigaTemplate
        public static List<FunctionBase> PutRefOnOutput(TubeUsage tubeUsage)
        {
            //找出允許裝置出口的試管架
            //允許放置陽性對照的是試管架都會是8條管子
            //使用for迴圈依次找 內置槽試管座標。
            //格式ELER
            List<Kit> OutputKit = KitManager.GetTargetKits(KitUsage.Output);
            // For each output tube whose flag matches the usage (isPC, isNC, isStandard or isNTC),
            // takes a new tip and draws the reaction's TemplateVolume at the source tube's bottom.
            // It spits that volume into the output tube, mixes if the reaction asks for it, and
            // drops the tip. Scanning a tray stops at its first tube not flagged isOutput.
            Kit KitPremix = KitManager.GetTargetKit(KitUsage.PreMix);
            if (OutputKit == null || KitPremix == null)
            {
                return new List<FunctionBase>();
            }

            List<FunctionBase> functionBases = new List<FunctionBase>();

            // Usages other than the four controls send status 0, which is None.
            int nPCRStatus = 0;
            switch (tubeUsage)
            {
                case TubeUsage.Positive:
                    nPCRStatus = (int)PCRStatus.PutPositive;
                    break;
                case TubeUsage.Negative:
                    nPCRStatus = (int)PCRStatus.PutNegative;
                    break;
                case TubeUsage.NTC:
                    nPCRStatus = (int)PCRStatus.PutNTC;
                    break;
                case TubeUsage.Standard:
                    nPCRStatus = (int)PCRStatus.PutStandard;
                    break;
            }
            functionBases.Add(new FunctionChangeStatus(nPCRStatus, 0));

            functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));

            List<PreMixKitSetting> preMixKitSettings = KitPremix.GetPreMixPrepareList(tubeUsage);
            if (tubeUsage == TubeUsage.NTC)
            {
                // NTC water comes from the water rows, PreMixWater first, in the order the page
                // books water on them (PutWaterOnWaterTube).
                preMixKitSettings = KitPremix.GetPreMixPrepareList(TubeUsage.PreMixWater);
                preMixKitSettings.AddRange(KitPremix.GetPreMixPrepareList(TubeUsage.Water));
            }

            // Non-NTC controls draw every time from the first row of their usage, so that list
            // must not be empty.
            int nStartPosition = preMixKitSettings[0].ID - 1;
            int nCurrentTrayPointShift = 0;

            //有幾個管架
            for (int i = 0; i < OutputKit.Count; i++)
            {
                // The shift is the tube count of the immediately preceding tray and is added to
                // the index passed with each draw.
                if (i > 0)
                {
                    //如果有第二層 要移動幾個試管
                    nCurrentTrayPointShift = OutputKit[i - 1].Tubes.Count;
                }
                Kit kit = OutputKit[i];

                for (int j = 0; j < kit.Tubes.Count; j++)
                {
                    if (kit.Tubes[j].isOutput == false)
                    {
                        break;
                    }

                    if (!isOutputEqToTargetUsage(kit.Tubes[j], tubeUsage))
                    {
                        continue;
                    }

                    functionBases.AddRange(GetTip());

                    Reactions reactions = kit.Tubes[j].ReactionSelect;
                    // The reaction enum value minus one indexes ReactionSettingList.
                    double nTemplateVolume = ReactionSettingList[(int)reactions - 1].TemplateVolume;

                    functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));

                    if(tubeUsage == TubeUsage.NTC)
                    {
                        //ntc 只會有一個 
                        int delIndex = GetNextAvalableWaterIndex(preMixKitSettings, 0);
                        // Each NTC tube books only its template volume against its water source.
                        if (delIndex == -1)
                        {
                            return new List<FunctionBase>();
                        }
                        // Example: ResVolume 100 and template 5. The lookup leaves 57.8, this line
                        // adds 37.2, and the row ends at 95.
                        preMixKitSettings[delIndex].ResVolume += FullPremixDrawVolume - nTemplateVolume;

                        nStartPosition = preMixKitSettings[delIndex].ID-1;
                    }
                    functionBases.Add(new FunctionMoveXC(KitPremix.UseTray.TrayPoints[nStartPosition].XPosition + KitPremix.UseTray.CenterCoord[0], KitPremix.UseTray.TrayPoints[nStartPosition].CPosition + KitPremix.UseTray.CenterCoord[1], m_XCSpeed, FunctionBase.MoveMode.Program));
                    //得到下降位置
                    double nPosAfterSpin = KitPremix.GetCoord(nStartPosition, Tube.TubeCoord.BottomCoord);
                    //吸入模版
                    functionBases.Add(new FunctionDrawLiquid(nPosAfterSpin, nPosAfterSpin, nCurrentTrayPointShift + j, nTemplateVolume, DrawMethod.Default));

                    double targetX = kit.UseTray.TrayPoints[j].XPosition + kit.UseTray.CenterCoord[0];
                    double targetC = kit.UseTray.TrayPoints[j].CPosition + kit.UseTray.CenterCoord[1];
                    functionBases.Add(new FunctionMoveXC(targetX, targetC, m_XCSpeed, FunctionBase.MoveMode.Program));

                    double nReleaseSampleSpitSize = kit.Tubes[j].WaterSize / 2;
                    functionBases.Add(new FunctionSpitLiquid(kit.GetCoord(j, Tube.TubeCoord.SampleCoord), m_YSpitReturnPosition, 0, nReleaseSampleSpitSize, SpitMethod.SingleSpit));
                    // The delivered volume is added to the output tube's WaterVolume.
                    kit.Tubes[j].WaterVolume += nTemplateVolume;

                    double nBottle = kit.GetCoord(j, Tube.TubeCoord.BottomCoord);
                    bool isMixOrNot = ReactionSettingList[(int)reactions - 1].isTemplateMixDispense;
                    if (isMixOrNot)
                    {
                        functionBases.Add(new FunctionMix((int)nTemplateVolume, 5, m_VMixSpeed, nBottle, true));
                    }
                    functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));
                }
            }
            return functionBases;
        }
        #endregion

        public static List<FunctionBase> MixPreMix(PreMixKitSetting premix)
        {
            // Takes a tip, moves over the given premix row's tube, mixes with arguments 40 and 10
            // at its WaterCoord, and drops the tip. A null premix kit gives an empty list.
            List<FunctionBase> functionBases = new List<FunctionBase>();
            Kit kit = KitManager.GetTargetKit(KitUsage.PreMix);
            if (kit == null)
            {
                return functionBases;
            }

            functionBases.AddRange(GetTip());
            functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));

            double x = kit.UseTray.TrayPoints[premix.ID - 1].XPosition;
            double y = kit.UseTray.TrayPoints[premix.ID - 1].CPosition;
            functionBases.Add(new FunctionMoveXC(x + kit.UseTray.CenterCoord[0], y + kit.UseTray.CenterCoord[1], m_XCSpeed, FunctionBase.MoveMode.Program));

            double nBottom = kit.GetCoord(premix.ID - 1, Tube.TubeCoord.WaterCoord);
            functionBases.Add(new FunctionMix(40, 10, m_VMixSpeed, nBottom, true));
            functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));

            return functionBases;
        }

        #region PreMix
        public static List<FunctionBase> PutPreMixOnOutput(TubeUsage tubeUsage)
        {


            // Only the presence of the output, premix and tip kit lists is checked.
            if (KitManager.GetTargetKits(KitUsage.Output) == null || KitManager.GetTargetKits(KitUsage.PreMix) == null || KitManager.GetTargetKits(KitUsage.Tip) == null)
            {
                return new List<FunctionBase>();
            }

            //找出目標反應
            Reactions targetPCRTarget = Reactions.None;
            // Usages other than PreMixA to D leave Reactions.None, which then matches output tubes
            // whose ReactionSelect is None.
            switch (tubeUsage)
            {
                case TubeUsage.PreMixA:
                    targetPCRTarget = Reactions.Reaction_A;
                    break;
                case TubeUsage.PreMixB:
                    targetPCRTarget = Reactions.Reaction_B;
                    break;
                case TubeUsage.PreMixC:
                    targetPCRTarget = Reactions.Reaction_C;
                    break;
                case TubeUsage.PreMixD:
                    targetPCRTarget = Reactions.Reaction_D;
                    break;
            }

            List<FunctionBase> functionBases = new List<FunctionBase>();

            List<Kit> OutputKit = KitManager.GetTargetKits(KitUsage.Output);
            Kit KitPremix = KitManager.GetTargetKit(KitUsage.PreMix);

            

            List<PreMixKitSetting> preMixKitSettings = KitPremix.GetPreMixPrepareList(tubeUsage);

            // bottom is taken from the first row and kept for every draw, even after delIndex
            // moves on to later rows.
            double bottom = KitPremix.GetCoord( preMixKitSettings[0].ID-1, Tube.TubeCoord.BottomCoord);

            functionBases.AddRange(GetTip());
            double currentTipWater = 0;
            int delIndex = 0;
            Tube spitTube = new Tube();
            double nMacherTargetTipPosition=0;
            double nnMacherTargetTipMechanicalPosition=0;
            double spitPos = 0;
            // nCurrentTipCap tracks what the current row has left. It starts at the first row's
            // CalculateVol, loses each full draw and regains any water spat back.
            double nCurrentTipCap = preMixKitSettings[delIndex].CalculateVol;
            functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));

            //這次動作使用多少試管試劑瓶
            List<Kit> targetKitA = new List<Kit>();
            List<int> targetITA = new List<int>();


            // Targets are every output tube whose ReactionSelect matches, in tray then tube order,
            // with no isOutput check.
            for (int i = 0; i < OutputKit.Count; i++)
            {
                Kit kit = OutputKit[i];

                for (int j=0;j<kit.Tubes.Count;j++)
                {
                    if (kit.Tubes[j].ReactionSelect == targetPCRTarget)
                    {
                        targetKitA.Add(kit);
                        targetITA.Add(j);
                    }
                }                
            }

            for (int i = 0; i < targetITA.Count; i++)
            {
                Kit focusOnKit = targetKitA[i];
                int focusOnIndex = targetITA[i];

                Reactions reactions = focusOnKit.Tubes[focusOnIndex].ReactionSelect;

                double targetMixVolume = ReactionSettingList[(int)reactions-1].PreMixVolume;

                // The refill test uses the amount still missing: the reaction's PreMixVolume less
                // what the tube already holds.
                double targetMixVolume2 = targetMixVolume - focusOnKit.Tubes[focusOnIndex].PreMixVolume;

                //現在必須在做任何動作前判斷 水量是否足夠
                if (currentTipWater - targetMixVolume2 < DRAW_RES_VOLUME)
                {
                    // Moves to the next row when this row plus the tip's leftover cannot give a
                    // full draw. Trace with the defaults, CalculateVol 100 and 20 per tube: the
                    // row has 57.8 left after the first load, 37.8 after the second and 17.8 after
                    // the third, with 22.2 returned before each refill. At the fourth refill, 17.8
                    // + 22.2 = 40 is under 42.2.
                    if (nCurrentTipCap + currentTipWater < FullPremixDrawVolume)
                    {
                        delIndex++;
                        nCurrentTipCap = preMixKitSettings[delIndex].CalculateVol;
                    }

                    spitTube = KitPremix.Tubes[preMixKitSettings[delIndex].ID - 1];
                    nMacherTargetTipPosition = KitPremix.UseTray.TrayPoints[preMixKitSettings[delIndex].ID - 1].XPosition;
                    nnMacherTargetTipMechanicalPosition = KitPremix.UseTray.TrayPoints[preMixKitSettings[delIndex].ID - 1].CPosition;

                    //吸取PreMix之前 先靠近內置槽 並且點膠
                    functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));

                    //移動到目的地之前進行回沖

                    functionBases.Add(new FunctionMoveXC(KitPremix.UseTray.TrayPoints[preMixKitSettings[delIndex].ID - 1].XPosition + KitPremix.UseTray.CenterCoord[0]
                        , KitPremix.UseTray.TrayPoints[preMixKitSettings[delIndex].ID - 1].CPosition + KitPremix.UseTray.CenterCoord[1], m_XCSpeed, FunctionBase.MoveMode.Program));

                    spitPos = KitPremix.GetCoord(preMixKitSettings[delIndex].ID - 1, Tube.TubeCoord.SpitCoord);
                    // Leftover water goes into the current row before the new draw and is counted
                    // back into its capacity.
                    if (currentTipWater > 0)
                    {
                        functionBases.Add(new FunctionSpitLiquid(spitPos, spitPos, 0, spitTube.SpitSize / 2, SpitMethod.MultiSpit));
                        functionBases.Add(new FunctionMoveXC(KitPremix.UseTray.TrayPoints[preMixKitSettings[delIndex].ID - 1].XPosition + KitPremix.UseTray.CenterCoord[0]
                        , KitPremix.UseTray.TrayPoints[preMixKitSettings[delIndex].ID - 1].CPosition + KitPremix.UseTray.CenterCoord[1], m_XCSpeed, FunctionBase.MoveMode.Program));
                        nCurrentTipCap += currentTipWater;
                    }

                    double bottomTargetVolume = bottom - CalculateHeightFromVolume(nCurrentTipCap - 3 * FullPremixDrawVolume, spitTube);
                    double topTargetVolume = bottom - CalculateHeightFromVolume(nCurrentTipCap - 4 * FullPremixDrawVolume, spitTube);


                    functionBases.Add(new FunctionDrawLiquid(bottomTargetVolume,
                        topTargetVolume, FullDrawPulsePosition, DrawMethod.Default));

                    currentTipWater = FullPremixDrawVolume;
                    nCurrentTipCap -= FullPremixDrawVolume;
                }


                double targetX = focusOnKit.UseTray.TrayPoints[focusOnIndex].XPosition + focusOnKit.UseTray.CenterCoord[0];
                double targetC = focusOnKit.UseTray.TrayPoints[focusOnIndex].CPosition + focusOnKit.UseTray.CenterCoord[1];

                //進行放置
                functionBases.Add(new FunctionMoveXC(targetX, targetC, m_XCSpeed, FunctionBase.MoveMode.Program));

                double spitVolume = focusOnKit.Tubes[focusOnIndex].PreMixSize / 2;

                // Dispenses the reaction's full PreMixVolume, capped at what the tip holds above
                // the reserve, and adds the amount to the tube's PreMixVolume.
                double nExpectSpitVolume = Math.Min(currentTipWater - DRAW_RES_VOLUME, targetMixVolume);
                functionBases.Add(new FunctionSpitLiquid(focusOnKit.GetCoord(focusOnIndex, Tube.TubeCoord.PreMixCoord), m_YSpitReturnPosition, nExpectSpitVolume, spitVolume, SpitMethod.MultiSpit));
                currentTipWater -= nExpectSpitVolume;
                focusOnKit.Tubes[focusOnIndex].PreMixVolume += nExpectSpitVolume;

                //最後一個必須進行回沖
                if (i == targetITA.Count - 1)
                {
                    // After the last target the leftover returns to the current row, and its
                    // capacity regains one full draw.
                    functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                    functionBases.Add(new FunctionMoveXC(nMacherTargetTipPosition + KitPremix.UseTray.CenterCoord[0], nnMacherTargetTipMechanicalPosition + KitPremix.UseTray.CenterCoord[1], m_XCSpeed, FunctionBase.MoveMode.Program));

                    double nSpitBack = KitPremix.GetCoord(preMixKitSettings[delIndex].ID - 1, Tube.TubeCoord.SpitCoord);
                    functionBases.Add(new FunctionSpitLiquid(nSpitBack, m_YSpitReturnPosition, 0, spitTube.SpitSize / 2, SpitMethod.MultiSpit));
                    nCurrentTipCap += FullPremixDrawVolume;
                }

            }

            functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));

            return functionBases;
        }
        #endregion

        #region Template
        public static List<FunctionBase> PutTemplateOnOutput(int nSampleCount, bool isELER, bool isConstantConcentrate, int nRepeatTimes, double dTargetConcentrate)
        {
            // Delivers each sample's template to every output tube whose SampleID matches it,
            // using one tip per tube. In constant-concentration mode only samples accepted by
            // isThisSampleCanBeDiluteToAssignConcentrate are used, and the source is the diluted
            // tube at index + 24. Each delivery in that mode is wrapped in FunctionIF
            // "IS_SAMPLE_NG" with the sample ID and a closing FunctionIF "END".
            Kit sampleKit = KitManager.GetTargetKit(KitUsage.Sample);
            // Outside ELER and constant-concentration mode, the Sample24 kit must exist.
            if (!isELER && !isConstantConcentrate && KitManager.GetTargetKit(KitUsage.Sample24) == null)
            {
                return new List<FunctionBase>();
            }

            //對照組個管子
            List<Kit> OutputKit = KitManager.GetTargetKits(KitUsage.Output);

            if (OutputKit == null)
            {
                return new List<FunctionBase>();
            }

            // The sequence starts by homing through GotoZero.
            List<FunctionBase> functionBases = new List<FunctionBase>();

            //添加動作
            functionBases.AddRange(GotoZero());

            //放置檢體
            for (int i = 0; i < nSampleCount; i++)
            {

                double nNeedTemplateV;

                if (isConstantConcentrate)
                {
                    if (!isThisSampleCanBeDiluteToAssignConcentrate(i, dTargetConcentrate, ProcessMonitor.ElutionVolume, out nNeedTemplateV))
                    {
                        continue;
                    }

                    functionBases.Add(new FunctionChangeStatus((int)PCRStatus.DilutedTemplate, i));
                }
                else
                {
                    functionBases.Add(new FunctionChangeStatus((int)PCRStatus.PutTemplate, i));
                }


                int nPointIndex = i;

                // Outside ELER mode, samples 0 to 23 come from Sample24 and later ones from
                // Sample48 at i - 24.
                if (!isELER)
                {
                    //判斷sample的ID屬於哪個管架
                    if (i < 24)
                    {
                        sampleKit = KitManager.GetTargetKit(KitUsage.Sample24);
                    }
                    else
                    {
                        sampleKit = KitManager.GetTargetKit(KitUsage.Sample48);
                        nPointIndex = i - 24;
                    }
                }

                double templateSourceTargetX = sampleKit.UseTray.TrayPoints[nPointIndex].XPosition + sampleKit.UseTray.CenterCoord[0];
                double templateSourceTargetC = sampleKit.UseTray.TrayPoints[nPointIndex].CPosition + sampleKit.UseTray.CenterCoord[1];

                if (isConstantConcentrate)
                {
                    templateSourceTargetX = sampleKit.UseTray.TrayPoints[nPointIndex + 24].XPosition + sampleKit.UseTray.CenterCoord[0];
                    templateSourceTargetC = sampleKit.UseTray.TrayPoints[nPointIndex + 24].CPosition + sampleKit.UseTray.CenterCoord[1];
                }

                //用來計算吸取到內置槽時的高度 因為只有140ul * 反應類 用來計算高度 並且估測
                double dTemplateRequire = 0;
                // dTemplateRequire is the sum of all enabled reactions' template volumes times the
                // repeat count. Example: two enabled reactions at 5 each with 3 repeats give 30.
                // Its height sets the estimated liquid level for the sample's first draw.
                for (int j = 0; j < ReactionSettingList.Count; j++)
                {
                    if (!ReactionSettingList[j].isEnable)
                    {
                        continue;
                    }
                    dTemplateRequire += ReactionSettingList[j].TemplateVolume;
                }
                

                dTemplateRequire *= nRepeatTimes;
                //查找這個檢體的IT會放置到哪裡
                bool isNeedMixup = true;
                int CurrentTrayPointShift = 0;

                for (int j = 0; j < OutputKit.Count; j++)
                {
                    // The shift is the tube count of the immediately preceding output tray.
                    if (j > 0)
                    {
                        //如果有第二層 要移動幾個試管
                        CurrentTrayPointShift = OutputKit[j - 1].Tubes.Count;
                    }

                    Kit kit = OutputKit[j];

                    for (int k = 0; k < kit.Tubes.Count; k++)
                    {
                        //搜尋匹配
                        if (kit.Tubes[k].SampleID != i)
                        {
                            continue;
                        }

                        string sampleIDCondition = kit.Tubes[k].SampleID.ToString();
                        if (isConstantConcentrate)
                        {
                            functionBases.Add(new FunctionIF("IS_SAMPLE_NG", sampleIDCondition));
                        }
                        

                        functionBases.AddRange(GetTip());

                        Reactions reactions = kit.Tubes[k].ReactionSelect;
                        // Template volume and both mix flags come from the matched tube's own
                        // reaction setting.
                        double nTemplateVolume = ReactionSettingList[(int)reactions - 1].TemplateVolume;
                        bool isMixAspirate = ReactionSettingList[(int)reactions - 1].isTemplateMixAspirate;
                        bool isMixOrNot = ReactionSettingList[(int)reactions - 1].isTemplateMixDispense;

                        functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                        functionBases.Add(new FunctionMoveXC(templateSourceTargetX, templateSourceTargetC, m_XCSpeed, FunctionBase.MoveMode.Program));

                        //得到下降位置
                        int nSourceIndex = isConstantConcentrate ? nPointIndex + 24 : nPointIndex;
                        double bottom = sampleKit.GetCoord(nSourceIndex,Tube.TubeCoord.BottomCoord);
                        double topTargetV = bottom - CalculateHeightFromVolume(dTemplateRequire, sampleKit.Tubes[nSourceIndex]);
                        double tempTopPosition = sampleKit.GetCoord(nSourceIndex, Tube.TubeCoord.TopCoord);

                        //如果使用混勻 則必須先添加動作 (因為必須直接進入1號管吸取 所以必須先混勻)
                        if (isMixAspirate && isNeedMixup)
                        {
                            // Premixes the source once per sample using the first matched tube's
                            // reaction setting, then swaps to a fresh tip before drawing.
                            functionBases.Add(new FunctionMix(35, 5, m_VMixSpeed, bottom, true));
                            functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));

                            functionBases.AddRange(GetTip());

                            functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                            functionBases.Add(new FunctionMoveXC(templateSourceTargetX, templateSourceTargetC, m_XCSpeed, FunctionBase.MoveMode.Program));
                        }

                        functionBases.Add(new FunctionMoveY(tempTopPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));

                        // Constant mode draws at 1 above the diluted tube's bottom. Otherwise the
                        // first draw searches between the top and the estimated level, and later
                        // draws between the top and the bottom.
                        if (isConstantConcentrate)
                        {
                            functionBases.Add(new FunctionDrawLiquid(bottom - 1, bottom - 1, CurrentTrayPointShift + k, nTemplateVolume, DrawMethod.Default));
                        }
                        else
                        {
                            if (isNeedMixup)
                            {
                                functionBases.Add(new FunctionDrawLiquid(tempTopPosition, topTargetV, CurrentTrayPointShift + k, nTemplateVolume, DrawMethod.DetectHeight));
                            }
                            else
                            {
                                functionBases.Add(new FunctionDrawLiquid(tempTopPosition, bottom, CurrentTrayPointShift + k, nTemplateVolume, DrawMethod.DetectHeight));
                            }
                                
                        }

                        double targetX = kit.UseTray.TrayPoints[k].XPosition + kit.UseTray.CenterCoord[0];
                        double targetC = kit.UseTray.TrayPoints[k].CPosition + kit.UseTray.CenterCoord[1];
                        functionBases.Add(new FunctionMoveXC(targetX, targetC, m_XCSpeed, FunctionBase.MoveMode.Program));

                        //一管
                        double nBottom = kit.GetCoord(k, Tube.TubeCoord.BottomCoord);

                        // Spits at the output tube's SampleCoord using half its SampleSize.
                        functionBases.Add(new FunctionSpitLiquid(kit.GetCoord(k, Tube.TubeCoord.SampleCoord), m_YSpitReturnPosition, 0, kit.Tubes[k].SampleSize / 2, SpitMethod.SingleSpit));

                        //不用這麼搞只是為了避免premix混不均勻
                        if (isMixOrNot)
                        {
                            functionBases.Add(new FunctionMix((int)nTemplateVolume, 5, m_VMixSpeed, nBottom, true));
                        }

                        // The delivered volume is added to the output tube's TemplateVolume.
                        kit.Tubes[k].TemplateVolume += nTemplateVolume;
                        functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));
                        isNeedMixup = false;

                        if (isConstantConcentrate)
                        {
                            functionBases.Add(new FunctionIF("END", ""));
                        }
                    }
                }
            }
            return functionBases;
        }

        #endregion

        #region Standard
        public static List<FunctionBase> PutStandartOnOutput()
        {
            // Serves output tubes flagged isStandard in tray order. The n-th served tube takes
            // from the n-th Standard row, read at premix tube position start + n. The Standard
            // rows must therefore sit in consecutive tubes and number at least as many as the
            // tubes served.
            List<Kit> OutputKit = KitManager.GetTargetKits(KitUsage.Output);
            Kit KitPreMix = KitManager.GetTargetKit(KitUsage.PreMix);

            if (OutputKit == null || KitPreMix == null)
            {
                return new List<FunctionBase>();
            }

            List<FunctionBase> functionBases = new List<FunctionBase>();

            functionBases.Add(new FunctionChangeStatus((int)PCRStatus.PutStandard, 0));
            functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));

            List<PreMixKitSetting> standarSampleSetting = KitPreMix.GetPreMixPrepareList(TubeUsage.Standard);
            int nStartPosition = standarSampleSetting[0].ID - 1;
            int nTipIndex = 0;
            double nBottom = KitPreMix.GetCoord(nStartPosition, Tube.TubeCoord.BottomCoord); ;

            int nCurrentTrayPointShift = 0;
            for (int i = 0; i < OutputKit.Count; i++)
            {
                if (i > 0)
                {
                    //如果有第二層 要移動幾個試管
                    nCurrentTrayPointShift = OutputKit[i - 1].Tubes.Count;
                }
                Kit kit = OutputKit[i];

                for (int j = 0; j < kit.Tubes.Count; j++)
                {
                    // The first tube not flagged isOutput ends the scan of that tray only.
                    if (kit.Tubes[j].isOutput == false)
                    {
                        break;
                    }

                    if (!isOutputEqToTargetUsage(kit.Tubes[j], TubeUsage.Standard))
                    {
                        continue;
                    }

                    functionBases.AddRange(GetTip());

                    Reactions reactions = kit.Tubes[j].ReactionSelect;
                    double nTemplateVolume = ReactionSettingList[(int)reactions - 1].TemplateVolume;

                    functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                    functionBases.Add(new FunctionMoveXC(KitPreMix.UseTray.TrayPoints[nStartPosition + nTipIndex].XPosition + KitPreMix.UseTray.CenterCoord[0], KitPreMix.UseTray.TrayPoints[nStartPosition + nTipIndex].CPosition + KitPreMix.UseTray.CenterCoord[1], m_XCSpeed, FunctionBase.MoveMode.Program));
                    //得到高度
                    double nPosBefSpin = standarSampleSetting[nTipIndex].CalculateVol;
                    // The draw window runs from the level at the row's CalculateVol down to that
                    // level less the template volume.
                    double nPosAfterSpin = nBottom - CalculateHeightFromVolume(nPosBefSpin, KitPreMix.Tubes[nStartPosition + nTipIndex]);
                    double nPosAfter2Spin = nBottom - CalculateHeightFromVolume(nPosBefSpin - nTemplateVolume, KitPreMix.Tubes[nStartPosition + nTipIndex]);

                    functionBases.Add(new FunctionDrawLiquid(nPosAfterSpin, nPosAfter2Spin, nCurrentTrayPointShift + j, nTemplateVolume, DrawMethod.Default));
                    nPosBefSpin -= nTemplateVolume;

                    double targetX = kit.UseTray.TrayPoints[j].XPosition + kit.UseTray.CenterCoord[0];
                    double targetC = kit.UseTray.TrayPoints[j].CPosition + kit.UseTray.CenterCoord[1];

                    functionBases.Add(new FunctionMoveXC(targetX, targetC, m_XCSpeed, FunctionBase.MoveMode.Program));
                    double nReleaseSampleSpitSize = kit.Tubes[j].SampleSize / 2;
                    functionBases.Add(new FunctionSpitLiquid(kit.GetCoord(j, Tube.TubeCoord.SampleCoord), m_YSpitReturnPosition, 0, nReleaseSampleSpitSize, SpitMethod.SingleSpit));
                    // The delivered volume is added to the output tube's WaterVolume.
                    kit.Tubes[j].WaterVolume += nTemplateVolume;

                    double nBottle = kit.GetCoord(j, Tube.TubeCoord.BottomCoord);
                    bool isMixOrNot = ReactionSettingList[(int)reactions - 1].isTemplateMixDispense;
                    if (isMixOrNot)
                    {
                        functionBases.Add(new FunctionMix((int)nTemplateVolume, 5, m_VMixSpeed, nBottle, true));
                    }
                    functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));
                    
                    // nTipIndex advances once per served tube and selects both the next Standard
                    // row and its tube.
                    nTipIndex++;
                }
            }
            return functionBases;
        }
        #endregion




        #region 回收機構
        public static List<FunctionBase> PutTransferOutput()
        {
            // Empties each isOutput tube, in tray order, into the next transfer tube, using one
            // tip per tube. Transfer positions fill one transfer kit before moving to the next;
            // with eight-tube transfer kits, the ninth output goes to the second kit's first tube.
            // The first tube not flagged isOutput ends the whole method.
            List<Kit> OutputKit = KitManager.GetTargetKits(KitUsage.Output);
            List<Kit> TransferKit = KitManager.GetTargetKits(KitUsage.Transfer);

            List<FunctionBase> functionBases = new List<FunctionBase>();
            // Status Transfer carries 0 as its number.
            functionBases.Add(new FunctionChangeStatus((int)PCRStatus.Transfer, 0));

            int nTargetT = 0;
            int currentShift = 0;

            for (int i=0;i<OutputKit.Count;i++)
            {
                for (int j=0;j<OutputKit[i].Tubes.Count;j++)
                {
                    if (OutputKit[i].Tubes[j].isOutput == false)
                    {
                        return functionBases;
                    }
                    functionBases.AddRange(GetTip());

                    double nTargetX = OutputKit[i].UseTray.TrayPoints[j].XPosition + OutputKit[i].UseTray.CenterCoord[0];
                    double nTargetC = OutputKit[i].UseTray.TrayPoints[j].CPosition + OutputKit[i].UseTray.CenterCoord[1];
                    functionBases.Add(new FunctionMoveY(m_YZeroPosition, m_YSpeed,FunctionBase.MoveMode.Mechanical));
                    functionBases.Add(new FunctionMoveXC(nTargetX, nTargetC, m_XCSpeed, FunctionBase.MoveMode.Program));

                    double nBottom = OutputKit[i].GetCoord(j, Tube.TubeCoord.BottomCoord);
                    double nSpitVolume = OutputKit[i].GetCoord(j, Tube.TubeCoord.TopCoord);

                    // Y drops to the output tube's top before the draw.
                    functionBases.Add(new FunctionMoveY(nSpitVolume, m_YSpeed, FunctionBase.MoveMode.Mechanical));
                    // Draws with the full pulse count at the tube bottom, with no volume given.
                    functionBases.Add(new FunctionDrawLiquid(nBottom, nBottom, FullDrawPulsePosition, DrawMethod.Default));

                    double nTargetVolume = TransferKit[nTargetT].UseTray.TrayPoints[currentShift].XPosition + TransferKit[nTargetT].UseTray.CenterCoord[0];
                    double nTargetCVolume = TransferKit[nTargetT].UseTray.TrayPoints[currentShift].CPosition + TransferKit[nTargetT].UseTray.CenterCoord[1];
                    functionBases.Add(new FunctionMoveXC(nTargetVolume, nTargetCVolume, m_XCSpeed, FunctionBase.MoveMode.Program));
                    double nTargetTubeSpitSize = TransferKit[nTargetT].GetCoord(currentShift, Tube.TubeCoord.SampleCoord);
                    // Spits at the transfer tube's SampleCoord using half its SampleSize.
                    functionBases.Add(new FunctionSpitLiquid(nTargetTubeSpitSize, nTargetTubeSpitSize, 0, TransferKit[nTargetT].Tubes[currentShift].SampleSize / 2, SpitMethod.SingleSpit));
                    functionBases.Add(new FunctionDropTip(TrayManager.TrayCenterPosition[9][0], TrayManager.TrayCenterPosition[9][1], m_XCSpeed));

                    //狀態移動
                    if (currentShift == TransferKit[nTargetT].Tubes.Count - 1)
                    {
                        // When the last tube of a transfer kit is filled, the index moves to the
                        // next kit at position 0.
                        nTargetT++;
                        currentShift = 0;
                    }
                    else
                    {
                        currentShift++;
                    }
                }
            }
            return functionBases;
        }
        #endregion

        #region 計算和估測做預估
        public static int CalculateEstimateRunningTime(int nStepCount)
        {
            // A linear estimate truncated toward zero: 100 steps give 4.98 - 0.1995 = 4.78,
            // returned as 4.
            return (int)(BZONE_TIME_COEA * nStepCount + BZONE_TIME_COEB);
        }

        /// <summary>
        /// 吸取試劑時 如果以體積去估測高度的話會背景化
        /// </summary>
        /// <param name="nSpitOrDrawVolume"></param>
        /// <returns></returns>
        public static double CalculateMuitiSpitPistonTravelDistanceFromVolume(double nSpitOrDrawVolume)
        {
            // Linearly interpolates between the two table rows that bracket the volume, with the
            // lower bound inclusive and the upper exclusive. Example: rows (height 100, volume 10)
            // and (height 300, volume 30) give 200 for volume 20. Volumes at or below 0, below the
            // first row, or at or above the last row give 0.
            if (nSpitOrDrawVolume <= 0)
            {
                return 0;
            }

            for (int i = 1; i < m_MultiSpitvolumeTable.Count; i++)
            {
                if (nSpitOrDrawVolume < m_MultiSpitvolumeTable[i].Volume && nSpitOrDrawVolume >= m_MultiSpitvolumeTable[i - 1].Volume)
                {
                    double pos = (nSpitOrDrawVolume - m_MultiSpitvolumeTable[i - 1].Volume) * (m_MultiSpitvolumeTable[i].Height - m_MultiSpitvolumeTable[i - 1].Height) / (m_MultiSpitvolumeTable[i].Volume - m_MultiSpitvolumeTable[i - 1].Volume) + m_MultiSpitvolumeTable[i - 1].Height;
                    return pos;
                }
            }

            return 0;
        }


        public static double CalculateSingleSpitPistonTravelDistanceFromVolume(double nSpitOrDrawVolume)
        {
            // Same lookup as the multi-spit version, over the single-spit table.
            if (nSpitOrDrawVolume <= 0)
            {
                return 0;
            }

            for (int i = 1; i < m_SingleSpitvolumeTable.Count; i++)
            {
                if (nSpitOrDrawVolume < m_SingleSpitvolumeTable[i].Volume && nSpitOrDrawVolume >= m_SingleSpitvolumeTable[i - 1].Volume)
                {
                    double pos = (nSpitOrDrawVolume - m_SingleSpitvolumeTable[i - 1].Volume) * (m_SingleSpitvolumeTable[i].Height - m_SingleSpitvolumeTable[i - 1].Height) / (m_SingleSpitvolumeTable[i].Volume - m_SingleSpitvolumeTable[i - 1].Volume) + m_SingleSpitvolumeTable[i - 1].Height;
                    return pos;
                }
            }

            return 0;
        }

        public static double CalculateHeightFromVolume(double dVolume, Tube tube)
        {
            // Finds the height for a volume by interpolating the tube's calibration table, with
            // both bounds inclusive. Example: rows (volume 0, height 0) and (volume 100, height
            // 10) give 5 for volume 50.
            List<TubeCalibration> calibrations = tube.TubeCalibrationTable;

            // Above the last row it returns the last height truncated to a whole number.
            if (dVolume > calibrations[calibrations.Count - 1].Volume)
            {
                return (int)(calibrations[calibrations.Count - 1].Height);
            }

            // Below the first row it returns 0, so a negative remaining volume such as a level
            // less four full draws places Y at the tube's bottom coordinate.
            if (dVolume < calibrations[0].Volume)
            {
                return 0;
            }

            for (int i = 1; i < calibrations.Count; i++)
            {
                if (dVolume >= calibrations[i - 1].Volume && dVolume <= calibrations[i].Volume)
                {
                    return calibrations[i - 1].Height + (calibrations[i].Height - calibrations[i - 1].Height) * (dVolume - calibrations[i - 1].Volume) / (calibrations[i].Volume - calibrations[i - 1].Volume);
                }
            }

            return 0;
        }

        public static int CalculateLiquidVolumeFromHeight(double dHeight, Tube tube)
        {
            // Inverse lookup: the volume for a height, truncated to an int. Above the table it
            // returns the last volume, and below it 0.
            List<TubeCalibration> calibrations = tube.TubeCalibrationTable;

            if (dHeight > calibrations[calibrations.Count - 1].Height)
            {
                return (int)(calibrations[calibrations.Count - 1].Volume);
            }

            if (dHeight < calibrations[0].Height)
            {
                return 0;
            }

            for (int i = 1; i < calibrations.Count; i++)
            {
                if (dHeight >= calibrations[i - 1].Height && dHeight <= calibrations[i].Height)
                {
                    return (int)(calibrations[i - 1].Volume + (calibrations[i].Volume - calibrations[i - 1].Volume) * (dHeight - calibrations[i - 1].Height) / (calibrations[i].Height - calibrations[i - 1].Height));
                }
            }

            return 0;
        }
#endregion


                #region FunctionMoveY
        /// <summary>
        /// Y軸速度
        /// </summary>
        public static double YSpeed
        {
            get
            {
                return m_YSpeed;
            }
        }
        #endregion

        #region FunctionMoveXC
        /// <summary>
        /// XC軸速度
        /// </summary>
        public static double XCSpeed
        {
            get
            {
                return m_XCSpeed;
            }
        }

        #endregion

        #region FunctionFluidDetect
        /// <summary>
        /// Y偵測速度
        /// </summary>
        public static double YDetectSpeed
        {
            get
            {
                return m_YDectedSpeed;
            }
        }

        /// <summary>
        /// Y位置，即外置槽上蓋的高度
        /// </summary>
        public static double YZeroPosition
        {
            get
            {
                return m_YZeroPosition;
            }
        }

        /// <summary>
        /// Y補液位置
        /// </summary>
        public static double YSpitReturnPosition
        {
            get
            {
                return m_YSpitReturnPosition;
            }
        }
        #endregion

        #region 一些外部需要的全域性變數

        /// <summary>
        /// Indexed by (int)reaction - 1 throughout this class, so it must be set before any
        /// template, control, standard or premix-to-output builder runs.
        /// </summary>
        public static List<ReactionSetting> ReactionSettingList
        {
            get
            {
                return m_reactionSettings;
            }
            set
            {
                m_reactionSettings = value;
            }
        }

        public static int NTCNumber { get; set; }
        
        #endregion

        #region 計算仿射係數
        public static void CalculateCoordConvertArray(double[] P1, double[] P2, double[] P3)
        {
            // The lasting result is that m_offsetArray becomes P1, in the X, C, Y order
            // LoadCalibrationSettingFromPLC uses.
            double e11, e12, e13, e21, e22, e23, e31, e32, e33;
            e11 = (P2[0] - P3[0]) / 260;
            e21 = (2 * P1[0] - P3[0] - P2[0]) / 1162;
            e31 = 0;

            e12 = (P2[1] - P3[1]) / 260;
            e22 = (2 * P1[1] - P3[1] - P2[1]) / 1162;
            e32 = 0;

            e13 = (P2[2] - P3[2]) / 260;
            e23 = (2 * P1[2] - P3[2] - P2[2]) / 1162;
            e33 = 0;

            double offSetX = P1[0];
            double offSetY = P1[1];
            double offSetZ = P1[2];

            m_offsetArray = new double[] { offSetX, offSetY, offSetZ };

            double[,] resArray = new double[3, 3] {
                { e11,e21,e31},
                {e12,e22,e32},
                { e13,e23,e33 }
            };
        }

        public static double[] ConvertFormOriginPointToRealMachine(double[] OriginP)
        {
            // When disconnected, the input array itself is returned. When connected, a new array
            // with the offset added is returned; for example, (10, 20, 30) with offset (1, 2, 3)
            // gives (11, 22, 33).
            if (!ModbusManager.modbusChannels[0].IsConnected)
            {
                return OriginP;
            }
            double[] NewPoint = new double[3];

            NewPoint[0] = OriginP[0] + m_offsetArray[0];
            NewPoint[1] = OriginP[1] + m_offsetArray[1];
            NewPoint[2] = OriginP[2] + m_offsetArray[2];

            return NewPoint;
        }

        public static int FullDrawPulsePosition
        {
            get
            {
                // Read from the PLC on every access, so each full-draw command built costs one
                // Modbus read; returns 10000 when disconnected.
                if (!ModbusManager.modbusChannels[0].IsConnected)
                {
                    return 10000;
                }
                else
                    return ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.PostExpansionTravelDistance);
            }
        }

        public static int FullDrawDilutePulsePosition
        {
            get
            {
                // Same pattern as FullDrawPulsePosition, reading the dilute travel register.
                if (!ModbusManager.modbusChannels[0].IsConnected)
                {
                    return 10000;
                }
                else
                    return ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.PostExpansionDiluteTravelDistance);
            }
        }

        public static double[] OffsetOrigin
        {
            get
            {
                return m_offsetArray;
            }
        }

        static double[,] Invert(double[,] originArray)
        {
            // Inverts a 3×3 matrix as the adjugate divided by the determinant A, which is expanded
            // by the rule of Sarrus. The identity matrix returns itself.
            double[,] multipledArray = new double[3,3];

            double a = originArray[0, 0];
            double b = originArray[0, 1];
            double c = originArray[0, 2];

            double d = originArray[1, 0];
            double e = originArray[1, 1];
            double f = originArray[1, 2];

            double g = originArray[2, 0];
            double h = originArray[2, 1];
            double i = originArray[2, 2];

            double A = a * e *i + b * f *g + d * h * c - c * e*g - f * h* a - b *d *i;

            double A11 = (e* i -f * h)/A;
            double A21 = (c * h - b * i)/A;
            double A31 = (b * f - c * e)/A;

            double A12 = (f * g - d * i)/A;
            double A22 = (a * i - c * g)/A;
            double A32 = (c * d - a * f)/A;

            double A13 = (d * h - e * g)/A;
            double A23 = (b * g - a * h)/A;
            double A33 = (a * e - b * d)/A;

            multipledArray[0, 0] = A11;
            multipledArray[0, 1] = A21;
            multipledArray[0, 2] = A31;

            multipledArray[1, 0] = A12;
            multipledArray[1, 1] = A22;
            multipledArray[1, 2] = A32;

            multipledArray[2, 0] = A13;
            multipledArray[2, 1] = A23;
            multipledArray[2, 2] = A33;
            return multipledArray;
        }
        #endregion

        #region GetTip

        public static List<FunctionBase> GetTip()
        {
            // In execute mode the pickup position is the first unused tip, which is marked used at
            // build time. Otherwise the pickup goes to 0, 0.
            double[] tipPosition = new double[2];
            if (isExcuteMode)
            {
                tipPosition = GetFirstTipPosition();
            }

            List<FunctionBase> functionBases = new List<FunctionBase>();

            functionBases.Add(new FunctionGetTip(tipPosition[0], tipPosition[1], m_XCSpeed));
            return functionBases;
        }

        static double[] GetFirstTipPosition()
        {
            // Scans KitManager.Kits 0 to 3 in order for the first tube flagged isTip, clears its
            // flag and returns its machine X and C. Returns null when no tip is left.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < KitManager.Kits[i].Tubes.Count; j++)
                {
                    if (KitManager.Kits[i].Tubes[j].isTip == false)
                    {
                        continue;
                    }

                    KitManager.Kits[i].Tubes[j].isTip = false;
                    
                    double x = KitManager.Kits[i].UseTray.TrayPoints[j].XPosition + KitManager.Kits[i].UseTray.CenterCoord[0];
                    double c = KitManager.Kits[i].UseTray.TrayPoints[j].CPosition + KitManager.Kits[i].UseTray.CenterCoord[1];

                    return new double[] { x, c };
                }
            }

            return null;
        }
        #endregion

        #region CurrentPosition
        public static double CurrentX
        {
            get
            {
                return m_CurrentXposition;
            }
            set
            {
                m_CurrentXposition = value;
            }
        }
        public static double CurrentC
        {
            get
            {
                return m_CurrentCposition;
            }
            set
            {
                m_CurrentCposition = value;
            }
        }
        
        public static double CurrentY
        {
            get
            {
                return m_CurrentYposition;
            }
            set
            {
                m_CurrentYposition = value;
            }
        }
        #endregion

        public static double FullPremixDrawVolume
        {
            get
            {
                return m_FullPremixDrawVolume;
            }
            // UpdateParam overwrites this value whenever the PLC is connected.
            set
            {
                m_FullPremixDrawVolume = value;
            }
        }

        public static double FullDiluteDrawVolume
        {
            get
            {
                return m_FullDiluteDrawVolume;
            }
            set
            {
                m_FullDiluteDrawVolume = value;
            }
        }

        public static double MinimumMeasureVol
        {
            get
            {
                return m_mininumMeasureVol;
            }
        }

        public static double EstimateOverCalculate
        {
            get
            {
                return m_esimateOverCalculate;
            }
        }

        #region 參數並取
        public static void UpdateParam()
        {
            // Does nothing while the first Modbus channel is disconnected, which leaves the field
            // defaults in place.
            if (!ModbusManager.modbusChannels[0].IsConnected)
            {
                return;
            }

            // Registers hold scaled integers. Speeds and positions are divided by 100, the two
            // full-draw volumes by 10 (a register value of 422 gives 42.2), and mix values and the
            // minimum measure volume are taken as read.
            m_XCSpeed = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.SCAxisPositioningMove)/100.0;
            m_YSpitReturnPosition= ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.YMaxPositioning) / 100.0;
            m_YSpeed = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.BYAxisPositioningMove) / 100.0;
            m_YDectedSpeed = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.ProbePositioningMove) / 100.0;
            m_YZeroPosition = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.BYAxisStandbyPositioning)/100.0;
            m_VMixSpeed = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.VAxisMixIngSpeed);
            m_VSpitAllPosition = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.ExpansionTravelDistance);
            m_nDiluteMix2xVolume = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.DiluteMixNum2x);
            m_nDiluteMix4xVolume = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.DiluteMixNum4x);
            m_nDiluteMix10xVolume = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.DiluteMixNum10x);
            m_FullPremixDrawVolume = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.BExpandVolume) / 10.0;
            m_FullDiluteDrawVolume = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.FluBExpandVolume) / 10.0;
            m_mininumMeasureVol = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.MminimumMeasureVol);
            m_esimateOverCalculate= ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.YSpreadEstimate) / 100.0;
            // Reloads the calibration points last, after all the other parameters have been read.
            LoadCalibrationSettingFromPLC();
        }

        static void LoadCalibrationSettingFromPLC()
        {
            // Reads three calibration points, each stored as X, C, Y: the Y register goes into
            // index 2 and the C register into index 1.
            double[] P1 = new double[3];
            double[] P2 = new double[3];
            double[] P3 = new double[3];

            //試劑台校正投影
            P1[0] = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.X1Value) / 100.0;
            P1[2] = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.Y1Value) / 100.0;
            P1[1] = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.C1Value) / 100.0;

            P2[0] = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.X2Value) / 100.0;
            P2[2] = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.Y2Value) / 100.0;
            P2[1] = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.C2Value) / 100.0;

            P3[0] = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.X3Value) / 100.0;
            P3[2] = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.Y3Value) / 100.0;
            P3[1] = ModbusManager.modbusChannels[0].ReadParam((ushort)EHierarchy0Register.C3Value) / 100.0;

            CalculateCoordConvertArray(P1, P2, P3);
        }
        #endregion
        #region 初始化體積換算資料庫
        /// <summary>
        /// Load額外的資料庫
        /// </summary>
        static void InitMultiSpitVolumeCalculator()
        {
            // The file is read as Big5 text, decrypted by StringEncrypt.aesDecryptBase64 and split
            // into non-empty CRLF lines. On each line the first non-empty space-separated token is
            // the height and the second the volume, and any further tokens are ignored. Rows stay
            // in file order, and Double.Parse throws on a malformed token.
            StreamReader sr = new StreamReader("Product_Recipe\\Parameter File\\VolumeCalB_Multi.prm", Encoding.GetEncoding("big5"));

            List<VolumeCalibration> listV = new List<VolumeCalibration>();
            string[] sortArray = StringEncrypt.aesDecryptBase64(sr.ReadToEnd()).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            sr.Close();
            foreach (string strSortAry in sortArray)
            {
                VolumeCalibration volumeCalibration = new VolumeCalibration();

                string[] source = strSortAry.Split(new Char[] { ' ' });
                int num = 0;
                for (int i = 0; i < source.Length; i++)
                {
                    if (source[i] != "")
                    {
                        num++;
                    }

                    if (source[i] != "" && num == 1)
                    {
                        volumeCalibration.Height = Double.Parse(source[i]);
                    }

                    if (source[i] != "" && num == 2)
                    {
                        volumeCalibration.Volume = Double.Parse(source[i]);
                    }
                }
                listV.Add(volumeCalibration);
            }
            m_MultiSpitvolumeTable = listV;
        }

        /// <summary>
        /// Load額外的資料庫
        /// </summary>
        static void InitSingleSpitVolumeCalculator()
        {
            // Same format as the multi-spit file, loaded into the single-spit table.
            StreamReader sr = new StreamReader("Product_Recipe\\Parameter File\\VolumeCalB_Single.prm", Encoding.GetEncoding("big5"));

            List<VolumeCalibration> listV = new List<VolumeCalibration>();
            string[] sortArray = StringEncrypt.aesDecryptBase64(sr.ReadToEnd()).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            sr.Close();
            foreach (string strSortAry in sortArray)
            {
                VolumeCalibration volumeCalibration = new VolumeCalibration();

                string[] source = strSortAry.Split(new Char[] { ' ' });
                int num = 0;
                for (int i = 0; i < source.Length; i++)
                {
                    if (source[i] != "")
                    {
                        num++;
                    }

                    if (source[i] != "" && num == 1)
                    {
                        volumeCalibration.Height = Double.Parse(source[i]);
                    }

                    if (source[i] != "" && num == 2)
                    {
                        volumeCalibration.Volume = Double.Parse(source[i]);
                    }
                }
                listV.Add(volumeCalibration);
            }
            m_SingleSpitvolumeTable = listV;
        }

        #endregion

                #region 清空TrayPoint
        /// <summary>
        /// 清空Tube內的數據值
        /// </summary>
        /// <param name="kit"></param>
        static void ClearPointVolume(Kit kit)
        {
            // Zeroes the three per-tube counters that the builders accumulate: WaterVolume,
            // PreMixVolume and TemplateVolume.
            for (int i = 0; i < kit.Tubes.Count; i++)
            {
                kit.Tubes[i].WaterVolume = 0;
                kit.Tubes[i].PreMixVolume = 0;
                kit.Tubes[i].TemplateVolume = 0;
            }
        }
        #endregion

        #region FirstTrayPointIndex
        /// <summary>
        /// 回傳第一個Tube的編號是從1開始
        /// </summary>
        /// <param name="kit"></param>
        /// <param name="nReactionIndex"></param>
        /// <returns></returns>
        static int FirstTrayPointIndexForThisReaction(Kit kit, Reactions reactions)
        {
            // Returns the zero-based index of the kit's first tube with this reaction, or -1 when
            // no tube matches.
            for (int i = 0; i < kit.Tubes.Count; i++)
            {
                if (kit.Tubes[i].ReactionSelect == reactions)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion
        #region 對比TubeUsagq
        static bool isOutputEqToTargetUsage(Tube tube, TubeUsage tubeUsage)
        {
            // Maps the four control usages to their tube flags. Any other usage returns false, so
            // no tubes are served for it.
            switch (tubeUsage)
            {
                case TubeUsage.Positive:
                    return tube.isPC;
                case TubeUsage.Negative:
                    return tube.isNC;
                case TubeUsage.Standard:
                    return tube.isStandard;
                case TubeUsage.NTC:
                    return tube.isNTC;
            }

            return false;
        }
        #endregion
    }
}
