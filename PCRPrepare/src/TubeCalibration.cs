using PLCCommunicateTool;
using System;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace PCRPrepare
{
    /// <summary>
    /// This class defines the calibration of the corresponding height 
    /// value and volume value, the two features created in pairs
    /// </summary>
    public class TubeCalibration
    {
        /// <summary>
        /// Height (unit: cm)
        /// </summary>
        public Double Height
        {
            get;
            set;
        }

        /// <summary>
        /// Volume (unit: mL)
        /// </summary>
        public Double Volume
        {
            get;
            set;
        }

        /// <summary>
        /// Height and volume are always set together as one calibration pair.
        /// </summary>
        public TubeCalibration(Double height, Double volume)
        {
            Height = height;
            Volume = volume;
        }

        /// <summary>
        /// Both values stay at 0 until they are assigned.
        /// </summary>
        public TubeCalibration()
        {
           
        }
    }

    /// <summary>
    /// Holds the same pair of values but is only filled through its properties.
    /// </summary>
    public class VolumeCalibration
    {
        public Double Height { get; set; }
        public Double Volume { get; set; }

    }
}
