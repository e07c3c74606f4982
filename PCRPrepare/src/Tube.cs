using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace PCRPrepare
{
    /// <summary>
    /// One tube (or tip) type, read from Tube\&lt;name&gt;.xml by TubeManager. Coordinates are Y depths in mm
    /// below the top of the kit that holds the tube (see Kit.GetCoord); sizes are diameters in mm; volumes in ul.
    /// The per-run fields (SampleID, isOutput, volumes...) are set by the B zone set-up and the command builder.
    /// </summary>
    public class Tube
    {
        public enum TubeCoord { TopCoord, BottomCoord, SpitCoord, SampleCoord, WaterCoord, PreMixCoord }

        public string Name;
        public double Size, SpitSize, WaterSize, SampleSize, PreMixSize, TubeVolume;
        public List<TubeCalibration> TubeCalibrationTable = new List<TubeCalibration>();

        public int SampleID = -1, DiluteSubNumber, PC_ID, NC_ID, NTCID, STANDARD_ID;
        public Reactions ReactionSelect;
        public double WaterVolume, PreMixVolume, TemplateVolume;
        public bool isOutput, isTip, isTransferOutput, isPC, isNC, isNTC, isStandard;

        readonly double[] m_coords = new double[6];
        string m_filePath;

        internal double Coord(TubeCoord which)
        {
            return m_coords[(int)which];
        }

        internal static Tube Load(string filePath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);
            XmlElement e = doc.DocumentElement;
            Tube tube = new Tube();
            tube.m_filePath = filePath;
            tube.Name = e.GetAttribute("Name");
            tube.Size = Num(e, "Size");
            tube.SpitSize = Num(e, "SpitSize");
            tube.WaterSize = Num(e, "WaterSize");
            tube.SampleSize = Num(e, "SampleSize");
            tube.PreMixSize = Num(e, "PreMixSize");
            tube.TubeVolume = Num(e, "TubeVolume");
            tube.isTip = e.GetAttribute("Tip") == "True";
            foreach (TubeCoord c in Enum.GetValues(typeof(TubeCoord)))
                tube.m_coords[(int)c] = Num(e, c.ToString());
            foreach (XmlElement cal in e.SelectNodes("Calibration"))
                tube.TubeCalibrationTable.Add(new TubeCalibration(Num(cal, "Height"), Num(cal, "Volume")));
            return tube;
        }

        internal Tube Clone()
        {
            Tube tube = (Tube)MemberwiseClone();
            tube.TubeCalibrationTable = TubeCalibrationTable.ConvertAll(c => new TubeCalibration(c.Height, c.Volume));
            return tube;
        }

        internal static double Num(XmlElement e, string name)
        {
            string s = e.GetAttribute(name);
            return s == "" ? 0 : double.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the calibration table (edited on the R&amp;D page) back into this tube type's file.
        /// </summary>
        public void SaveToFile()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(m_filePath);
            XmlElement root = doc.DocumentElement;
            foreach (XmlNode old in root.SelectNodes("Calibration"))
                root.RemoveChild(old);
            foreach (TubeCalibration cal in TubeCalibrationTable)
            {
                XmlElement row = doc.CreateElement("Calibration");
                row.SetAttribute("Height", cal.Height.ToString(CultureInfo.InvariantCulture));
                row.SetAttribute("Volume", cal.Volume.ToString(CultureInfo.InvariantCulture));
                root.AppendChild(row);
            }
            doc.Save(m_filePath);
        }
    }
}
