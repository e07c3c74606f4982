/*
 * Holds one premix kit component row and its volumes for a bound view, raising PropertyChanged
 * from most setters. Writing CalculateVol derives EstimateVol by multiplying by
 * BZoneFunctionProcessor.EstimateOverCalculate. Writing ManualInputVol compares it with
 * EstimateVol and sets OKNG to "OK" or "NG". OKNG is judged only when the manual volume is
 * written, so CalculateVol should be set first; a later estimate change leaves OKNG stale.
 * isPreMixActivate is true only for an active row whose TubeUsage is one of PreMixA to PreMixD.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace PCRPrepare
{
    public class PreMixKitSetting : INotifyPropertyChanged
    {
        string m_Component;
        string m_TubeType;
        string m_PreMixKitVolume;
        string m_SubTotalVolume;
        bool m_IsActivate;
        bool m_IsMeasureSelect;
        double m_RealVolume;
        /// <summary>
        /// Estimate and calculated volumes start at 0.0010 and the manual volume at zero, but OKNG
        /// stays null until ManualInputVol is first written.
        /// </summary>
        double m_EsimateVolume = 0.0010;
        double m_ManualInputVolume = 0.000000;
        double m_CalculateVolume = 0.0010;

        TubeUsage m_TubeUsage;
        Tube m_Tube;

        string m_szOKNG;
        /// <summary>
        /// Plain auto-property, so ID changes raise no notification, and the constructor sets it to
        /// 0.
        /// </summary>
        public int ID { get; set; }

        public string Component
        {
            get { return m_Component; }
            set
            {
                m_Component = value;
                OnPropertyChanged("Component");
            }
        }

        public string TubeType
        {
            get { return m_TubeType; }
            set
            {
                m_TubeType = value;
                OnPropertyChanged("TubeType");
            }
        }

        public string PreMixKitVolume
        {
            get { return m_PreMixKitVolume; }
            set
            {
                m_PreMixKitVolume = value;
                OnPropertyChanged("PreMixKitVolume");
            }
        }

        public string SubTotalVolume
        {
            get { return m_SubTotalVolume; }
            set
            {
                m_SubTotalVolume = value;
                OnPropertyChanged("SubTotalVolume");
            }
        }

        public bool IsActivate
        {
            get { return m_IsActivate; }
            set
            {
                m_IsActivate = value;
                OnPropertyChanged("IsActivate");
            }
        }

        public TubeUsage TubeUsage
        {
            get { return m_TubeUsage; }
            set
            {
                m_TubeUsage = value;
                OnPropertyChanged("TubeUsage");
            }
        }

        /// <summary>
        /// Plain property, so the screen is not told when it changes. Held as an object so the model loads
        /// where WPF does not.
        /// </summary>
        public Brush BackColor { get { return (Brush)m_BackColor; } set { m_BackColor = value; } }
        object m_BackColor;

        public double EstimateVol
        {
            get { return m_EsimateVolume; }
            set
            {
                m_EsimateVolume = value;
                OnPropertyChanged("EstimateVol");
            }
        }

        public double ManualInputVol
        {
            get { return m_ManualInputVolume; }
            set
            {
                m_ManualInputVolume = value;

                // The comparison is inclusive: with estimate 0.5, a manual volume of 0.5 gives
                // "OK" and 0.49 gives "NG". OKNG is notified before ManualInputVol.
                if (m_ManualInputVolume >= EstimateVol)
                {
                    OKNG = "OK";
                }
                else
                {
                    OKNG = "NG";
                }

                OnPropertyChanged("ManualInputVol");
            }
        }

        public double CalculateVol
        {
            get { return m_CalculateVolume; }
            set
            {
                // With value 10, EstimateVol becomes 10 times EstimateOverCalculate and raises its
                // notification, but CalculateVol raises none and OKNG is not re-evaluated.
                EstimateVol = value * BZoneFunctionProcessor.EstimateOverCalculate;
                m_CalculateVolume = value;
            }
        }

        /// <summary>
        /// Snapshots the current manual volume into ResVolume, which raises no notification.
        /// </summary>
        public void ResetVolume()
        {
            ResVolume = ManualInputVol;
        }
        public double ResVolume { get; set; }

        /// <summary>
        /// Stored as given and not tied to the other volumes.
        /// </summary>
        public double RealVol
        {
            get { return m_RealVolume; }
            set
            {
                m_RealVolume = value;
                OnPropertyChanged("RealVol");
            }
        }

        public string OKNG
        {
            get { return m_szOKNG; }
            set
            {
                m_szOKNG = value;
                OnPropertyChanged("OKNG");
            }
        }

        /// <summary>
        /// Lower-case property name, and the notification passes the same lower-case name to match
        /// it.
        /// </summary>
        public Tube tube
        {
            get { return m_Tube; }
            set
            {
                m_Tube = value;
                OnPropertyChanged("tube");
            }
        }

        public bool MeasureSelect
        {
            get { return m_IsMeasureSelect; }
            set
            {
                m_IsMeasureSelect = value;
                OnPropertyChanged("MeasureSelect");
            }
        }

        /// <summary>
        /// Computed with no setter, so views are not told when IsActivate or TubeUsage change it.
        /// Example: IsActivate true with PreMixB gives true, and IsActivate false gives false for
        /// any usage.
        /// </summary>
        public bool isPreMixActivate
        {
            get
            {
                if (IsActivate == false)
                {
                    return false;
                }
                else if (TubeUsage != TubeUsage.PreMixA && TubeUsage != TubeUsage.PreMixB && TubeUsage != TubeUsage.PreMixC && TubeUsage != TubeUsage.PreMixD)
                {
                    return false;
                }

                else
                    return true;

            }
        }

        /// <summary>
        /// Fills the text columns with "-" through the setters, while the volumes keep their field
        /// initializers and TubeUsage and tube keep their defaults.
        /// </summary>
        public PreMixKitSetting()
        {
            ID = 0;
            Component = "-";
            TubeType = "-";
            PreMixKitVolume = "-";
            SubTotalVolume = "-";
            IsActivate = false;

        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same null-checked raise as in Member, with each setter supplying its name explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion //INotifyPropertyChanged Members
    }
}
