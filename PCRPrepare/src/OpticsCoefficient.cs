/*
 * Holds a whole-number wavelength and seven double coefficients, C0 through C6, as settable
 * properties; the class stores values and computes nothing.
 */
using System;

namespace PCRPrepare
{
    public class OpticsCoefficient
    {
        public int WaveLength { get; set; }
        public Double C0 { get; set; }
        public Double C1 { get; set; }
        public Double C2 { get; set; }
        public Double C3 { get; set; }
        public Double C4 { get; set; }
        public Double C5 { get; set; }
        public Double C6 { get; set; }
    }


}
