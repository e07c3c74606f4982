using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace PCRPrepare
{
    /// <summary>
    /// A rack (tips, samples, premix, output or transfer tubes) as read from Kit\...\&lt;name&gt;.xml by KitManager.
    /// The file's root element carries Name, Brand, Usage (a KitUsage), Tray (a Tray file name), Tube (the tube type
    /// of every point), Image (background picture beside the file), Height (Y of the rack top in mm), SafeCoord,
    /// TotalVolume (ul per reaction), Modes (any of Normal ELER SerialDilute TCor8), DirectOutput,
    /// PremixIngredientNeedWater and UserCheckMix (True/False). A premix kit lists one &lt;PreMix Usage= Component= Volume= Tube=
    /// Active=/&gt; per point, in point order (ID = point index + 1).
    /// One Tube per tray point; Kits on the deck are copies made by KitManager.GetKitFromDataBase.
    /// </summary>
    public class Kit
    {
        public string KitName, KitBrand, KitFilePath, BackgroundImageFileName;
        public KitUsage KitUsage { get; set; }
        public Tray UseTray;
        public List<Tube> Tubes = new List<Tube>();
        public List<PreMixKitSetting> PreMixKitSettings = new List<PreMixKitSetting>();
        public int nPositionIndex;
        public double TotalVolume, SafeCoord;
        public bool isDirectOutput, isELERMode, isNormalMode, isSerialDiluteMode, isTCor8Mode, isPremixIngredientNeedWater, isUserCheckMix;

        double m_Height;

        /// <summary>Tips still in the rack.</summary>
        public int TipCount
        {
            get { return Tubes.Count(t => t.isTip); }
        }

        /// <summary>Points given a reaction output.</summary>
        public int OutputCount
        {
            get { return Tubes.Count(t => t.isOutput); }
        }

        internal static Kit Load(string filePath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);
            XmlElement e = doc.DocumentElement;
            Kit kit = new Kit();
            kit.KitFilePath = filePath;
            kit.KitName = e.GetAttribute("Name");
            kit.KitBrand = e.GetAttribute("Brand");
            kit.KitUsage = (KitUsage)Enum.Parse(typeof(KitUsage), e.GetAttribute("Usage"));
            kit.BackgroundImageFileName = e.GetAttribute("Image");
            kit.UseTray = TrayManager.GetTrayFromDataBase(e.GetAttribute("Tray"));
            kit.m_Height = Tube.Num(e, "Height");
            kit.SafeCoord = Tube.Num(e, "SafeCoord");
            kit.TotalVolume = Tube.Num(e, "TotalVolume");
            string[] modes = e.GetAttribute("Modes").Split(' ');
            kit.isNormalMode = modes.Contains("Normal");
            kit.isELERMode = modes.Contains("ELER");
            kit.isSerialDiluteMode = modes.Contains("SerialDilute");
            kit.isTCor8Mode = modes.Contains("TCor8");
            kit.isDirectOutput = e.GetAttribute("DirectOutput") == "True";
            kit.isPremixIngredientNeedWater = e.GetAttribute("PremixIngredientNeedWater") == "True";
            kit.isUserCheckMix = e.GetAttribute("UserCheckMix") == "True";

            XmlNodeList premix = e.SelectNodes("PreMix");
            for (int i = 0; i < kit.UseTray.TrayPoints.Count; i++)
            {
                string tubeName = e.GetAttribute("Tube");
                if (kit.KitUsage == KitUsage.PreMix)
                {
                    PreMixKitSetting setting = new PreMixKitSetting();
                    setting.ID = i + 1;
                    if (i < premix.Count)
                    {
                        XmlElement p = (XmlElement)premix[i];
                        setting.TubeUsage = (TubeUsage)Enum.Parse(typeof(TubeUsage), p.GetAttribute("Usage"));
                        if (p.HasAttribute("Component"))
                            setting.Component = p.GetAttribute("Component");
                        if (p.HasAttribute("Volume"))
                            setting.PreMixKitVolume = p.GetAttribute("Volume");
                        setting.IsActivate = p.GetAttribute("Active") == "True";
                        if (p.GetAttribute("Tube") != "")
                            tubeName = p.GetAttribute("Tube");
                    }
                    setting.TubeType = tubeName;
                    setting.tube = TubeManager.GetTubeFromDataBase(tubeName);
                    kit.PreMixKitSettings.Add(setting);
                }
                kit.Tubes.Add(TubeManager.GetTubeFromDataBase(tubeName));
            }
            return kit;
        }

        /// <summary>
        /// Y coordinate (mm) of a tube level at a point: the rack top plus the tube's own depth for that level.
        /// </summary>
        public double GetCoord(int pointIndex, Tube.TubeCoord which)
        {
            return m_Height + Tubes[pointIndex].Coord(which);
        }

        /// <summary>
        /// The premix settings of one usage, in point order (all of them, active or not).
        /// </summary>
        public List<PreMixKitSetting> GetPreMixPrepareList(TubeUsage usage)
        {
            return PreMixKitSettings.FindAll(s => s.TubeUsage == usage);
        }

        /// <summary>
        /// The tubes at the points whose premix setting has that usage.
        /// </summary>
        public IList<Tube> GetTargetTube(TubeUsage usage)
        {
            return GetPreMixPrepareList(usage).Select(s => Tubes[s.ID - 1]).ToList();
        }

        /// <summary>
        /// Puts tubes of one type at every point whose premix setting has that usage. An unknown or unset type
        /// changes nothing.
        /// </summary>
        public void SetTargetTube(TubeUsage usage, string tubeTypeName)
        {
            if (TubeManager.GetTubeFromDataBase(tubeTypeName) == null)
                return;
            foreach (PreMixKitSetting setting in GetPreMixPrepareList(usage))
            {
                setting.TubeType = tubeTypeName;
                setting.tube = TubeManager.GetTubeFromDataBase(tubeTypeName);
                Tubes[setting.ID - 1] = TubeManager.GetTubeFromDataBase(tubeTypeName);
            }
        }

        /// <summary>
        /// Puts tubes of one type at every point (sample racks). An unknown or unset type changes nothing.
        /// </summary>
        public void ChangeAllTubes(string tubeTypeName)
        {
            if (TubeManager.GetTubeFromDataBase(tubeTypeName) == null)
                return;
            for (int i = 0; i < Tubes.Count; i++)
                Tubes[i] = TubeManager.GetTubeFromDataBase(tubeTypeName);
        }
    }
}
