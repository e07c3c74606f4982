using System;
using System.Collections.Generic;
using System.IO;
using MODBUSTest;

namespace PCRPrepare
{
    /// <summary>
    /// The deck: the centre of each of the 10 tray positions and the ELER position (index 10), read from the PLC
    /// parameters FunctionBase.BZoneSystemParam.TRAY_n_CENTER_X/_C (hundredths of mm); 0 while not connected.
    /// Position 10 in the 1-based names (index 9) is where tips are dropped. Tray shapes come from Tray\*.xml.
    /// </summary>
    public static class TrayManager
    {
        public static List<double[]> TrayCenterPosition = new List<double[]>();

        public static void Init()
        {
            List<double[]> centers = new List<double[]>();
            for (int i = 0; i <= 10; i++)
            {
                string name = "TRAY_" + (i < 10 ? (i + 1).ToString() : "ELER") + "_CENTER_";
                double[] center = new double[2];
                if (ModbusManager.modbusChannels[0].IsConnected)
                {
                    center[0] = ModbusManager.modbusChannels[0].ReadParam((int)Enum.Parse(typeof(FunctionBase.BZoneSystemParam), name + "X")) / 100.0;
                    center[1] = ModbusManager.modbusChannels[0].ReadParam((int)Enum.Parse(typeof(FunctionBase.BZoneSystemParam), name + "C")) / 100.0;
                }
                centers.Add(center);
            }
            TrayCenterPosition = centers;
        }

        /// <summary>
        /// The centre a tray gets at a deck position. A circular tray spans that position and the next one
        /// (the output circle sits on 4 and 5), so its centre is midway between the two.
        /// </summary>
        public static double[] GetTrayCenterPosition(int position, TrayShape shape)
        {
            double[] center = (double[])TrayCenterPosition[position].Clone();
            if (shape == TrayShape.Circle && position + 1 < TrayCenterPosition.Count)
            {
                center[0] = (center[0] + TrayCenterPosition[position + 1][0]) / 2;
                center[1] = (center[1] + TrayCenterPosition[position + 1][1]) / 2;
            }
            return center;
        }

        internal static Tray GetTrayFromDataBase(string trayName)
        {
            return Tray.Load(Path.Combine("Tray", trayName + ".xml"));
        }
    }
}
