using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace PCRPrepare
{
    /// <summary>
    /// A point of a tray, in mm from the tray centre.
    /// </summary>
    public class TrayPoint
    {
        public double XPosition;
        public double CPosition;
    }

    /// <summary>
    /// The tray a kit sits on (Kit.UseTray), read from Tray\&lt;name&gt;.xml: its points either listed as
    /// &lt;Point X= C=/&gt; or, when none are listed, a grid of XNumber x CNumber points XPitch/CPitch apart,
    /// centred on the tray centre, numbered down each column (C first, as the B zone names the wells A1, B1 ... A2).
    /// CenterCoord is the deck position set when the kit is placed ([0] = X, [1] = C).
    /// </summary>
    public class Tray
    {
        public string Name;
        public TrayShape Shape;
        public int XNumber, CNumber;
        public double XDimension, CDimension;
        public IList<TrayPoint> TrayPoints = new List<TrayPoint>();
        public double[] CenterCoord = new double[2];

        internal static Tray Load(string filePath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);
            XmlElement e = doc.DocumentElement;
            Tray tray = new Tray();
            tray.Name = e.GetAttribute("Name");
            tray.Shape = (TrayShape)System.Enum.Parse(typeof(TrayShape), e.GetAttribute("Shape"));
            tray.XNumber = (int)Tube.Num(e, "XNumber");
            tray.CNumber = (int)Tube.Num(e, "CNumber");
            tray.XDimension = Tube.Num(e, "XDimension");
            tray.CDimension = Tube.Num(e, "CDimension");
            foreach (XmlElement p in e.SelectNodes("Point"))
                tray.TrayPoints.Add(new TrayPoint { XPosition = Tube.Num(p, "X"), CPosition = Tube.Num(p, "C") });
            if (tray.TrayPoints.Count == 0)
            {
                double xPitch = Tube.Num(e, "XPitch"), cPitch = Tube.Num(e, "CPitch");
                for (int x = 0; x < tray.XNumber; x++)
                    for (int c = 0; c < tray.CNumber; c++)
                        tray.TrayPoints.Add(new TrayPoint
                        {
                            XPosition = (x - (tray.XNumber - 1) / 2.0) * xPitch,
                            CPosition = (c - (tray.CNumber - 1) / 2.0) * cPitch
                        });
            }
            return tray;
        }
    }
}
