// SCAFFOLD (temporary, replaced by the issue-5 owner): signatures only.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace PCRPrepare
{
    public class TrayPoint { public double XPosition; public double CPosition; }
    public class Tray
    {
        public string Name; public IList<TrayPoint> TrayPoints = new List<TrayPoint>(); public double[] CenterCoord = new double[2];
        public int CNumber; public int XNumber; public double XDimension; public double CDimension; public TrayShape Shape;
    }
    public class Tube
    {
        public enum TubeCoord { TopCoord, BottomCoord, SpitCoord, SampleCoord, WaterCoord, PreMixCoord }
        public int SampleID, DiluteSubNumber, PC_ID, NC_ID, NTCID, STANDARD_ID; public Reactions ReactionSelect;
        public double Size, SpitSize, WaterSize, SampleSize, PreMixSize, WaterVolume, PreMixVolume, TemplateVolume, TubeVolume;
        public bool isOutput, isTip, isTransferOutput, isPC, isNC, isNTC, isStandard;
        public string Name; public List<TubeCalibration> TubeCalibrationTable = new List<TubeCalibration>();
        public void SaveToFile() { throw new NotImplementedException(); }
    }
    public class Kit
    {
        public List<Tube> Tubes = new List<Tube>(); public Tray UseTray; public List<PreMixKitSetting> PreMixKitSettings = new List<PreMixKitSetting>();
        public double GetCoord(int pointIndex, Tube.TubeCoord which) { throw new NotImplementedException(); }
        public List<PreMixKitSetting> GetPreMixPrepareList(TubeUsage usage) { throw new NotImplementedException(); }
        public List<PreMixKitSetting> GetPremixPrepareSetting(TubeUsage usage) { throw new NotImplementedException(); }
        public IList<Tube> GetTargetTube(TubeUsage usage) { throw new NotImplementedException(); }
        public void SetTargetTube(TubeUsage usage, string tubeTypeName) { throw new NotImplementedException(); }
        public void ChangeAllTubes(string tubeTypeName) { throw new NotImplementedException(); }
        public KitUsage KitUsage { get; set; } public string KitName, KitBrand, KitFilePath, BackgroundImageFileName; public int nPositionIndex, OutputCount, TipCount;
        public double TotalVolume, SafeCoord;
        public bool isDirectOutput, isELERMode, isNormalMode, isSerialDiluteMode, isTCor8Mode, isPremixIngredientNeedWater, isUserCheckMix;
    }
    public class KitAuthority { public string KitBrand { get; set; } public bool IsAuthorityEnable { get; set; } }
    public static class KitManager
    {
        public static List<Kit> Kits = new List<Kit>(); public static IDictionary<string, Kit> KitLibrary = new Dictionary<string, Kit>();
        public static List<KitAuthority> KitAuthority = new List<KitAuthority>();
        public static Kit GetTargetKit(KitUsage u) { throw new NotImplementedException(); }
        public static List<Kit> GetTargetKits(KitUsage u) { throw new NotImplementedException(); }
        public static Kit GetKitFromDataBase(string kitName) { throw new NotImplementedException(); }
        public static List<Kit> GetEmptyKits() { throw new NotImplementedException(); }
        public static int TotalTip { get; set; } public static int TotalOutputPositionCount { get; set; }
        public static bool isTipKitSet() { throw new NotImplementedException(); } public static bool isPreMixSet() { throw new NotImplementedException(); }
        public static void Init() { }
    }
    public static class TubeManager { public static Tube GetTubeFromDataBase(string n) { throw new NotImplementedException(); } public static void Init() { } public static IDictionary<string, Tube> Tubes = new Dictionary<string, Tube>(); }
    public static class TrayManager
    {
        public static List<double[]> TrayCenterPosition = new List<double[]>();
        public static double[] GetTrayCenterPosition(int position, TrayShape shape) { throw new NotImplementedException(); }
        public static void Init() { }
    }
    public static class BZoneProcessMonitor
    {
        public enum WarningCode { None } public enum ErrorCode { Normal }
        public static bool SendCmdCodeToPLC(List<int[]> c) { throw new NotImplementedException(); }
        public static List<int[]> TotalCommand = new List<int[]>();
        public static void CycleStart() { } public static bool isRunFinished, isBusy, isPause, isAborting, isPremixDetecting;
        public static void RunMaintain() { } public static void Pause() { } public static void Continue() { } public static void Abort() { }
        public static void AbortMotorTest() { } public static void Init() { } public static void FinisheTest(TimeSpan t) { }
        public static double TempCoeA, TempCoeB, CoolerTemp;
        public static double GetPreMixHeight(int i) { throw new NotImplementedException(); } public static void ClearPreMixHeight() { }
        public static void UsercheckTest() { } public static bool[] isOutputRunNG = new bool[96], isSampleRunNG = new bool[96];
        public delegate void FinishedHandler(TimeSpan t); public static event FinishedHandler Finished;
        public delegate void CurrentLineHandler(int a, int b); public static event CurrentLineHandler CurrentLineChanged;
        public delegate void NoArgHandler(); public static event NoArgHandler AbortingFinished, RequireUserCheck, MaintainTestFinished;
        public delegate void ResTimeHandler(TimeSpan t); public static event ResTimeHandler ResTimeChanged;
        public delegate void SubDisplayHandler(string s); public static event SubDisplayHandler SubDisplayChanged;
        public delegate void StatusHandler(int status, int subStatus); public static event StatusHandler ProcessStatusChanged;
    }
    public static class UITool
    {
        public static double GetBottomOfCanvasElement(Canvas c) { throw new NotImplementedException(); }
        public static ImageSource WriteToPng(FrameworkElement e) { throw new NotImplementedException(); }
        public static List<T> GetChildObjects<T>(DependencyObject o) where T : FrameworkElement { throw new NotImplementedException(); }
        public static DataGridCell GetCell(DataGrid g, int row, int col) { throw new NotImplementedException(); }
    }
    public enum EHierarchy0Register { PostExpansionTravelDistance, PostExpansionDiluteTravelDistance, SCAxisPositioningMove, YMaxPositioning, BYAxisPositioningMove, ProbePositioningMove, BYAxisStandbyPositioning, VAxisMixIngSpeed, ExpansionTravelDistance, DiluteMixNum2x, DiluteMixNum4x, DiluteMixNum10x, BExpandVolume, FluBExpandVolume, MminimumMeasureVol, YSpreadEstimate, X1Value, X2Value, X3Value, Y1Value, Y2Value, Y3Value, C1Value, C2Value, C3Value }
}
