/*
 * Holds one sample row's values for a bound view, and each setter raises PropertyChanged with its
 * property's name. The three barcode setters (sample, elution, blood tube) share one fallback rule
 * and each writes the result into SampleBarcodeName. That name is the blood tube barcode if it is
 * non-empty, else the sample barcode if it is non-empty, else the elution barcode. So
 * SampleBarcodeName is recomputed, with its own notification, after any barcode write, whatever
 * the order of writes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;


namespace PCRPrepare
{
    //Analyzerの各アイテムの設定情報を保持するクラス
    public class Member : INotifyPropertyChanged
    {
        string m_Number;
        object m_BackColor;   // held as an object so the model loads where WPF does not
        string m_SampleBarcodeName;
        string m_Type;
        string m_SampleConcentration;


        //Sampleの番号
        public string Number
        {
            get { return m_Number; }
            set
            {
                // No equality check, so writing the same value still raises a change notification.
                m_Number = value;
                OnPropertyChanged("Number");
            }
        }

        //Sample情報の背景色
        public Brush BackColor
        {
            // Only a Brush can be stored through the setter, so the cast holds, and an unset color
            // reads back as null.
            get { return (Brush)m_BackColor; }
            set
            {
                m_BackColor = value;
                OnPropertyChanged("BackColor");
            }
        }

        //Sampleのバーコード
        public string SampleBarcodeName
        {
            get { return m_SampleBarcodeName; }
            set
            {
                m_SampleBarcodeName = value;
                OnPropertyChanged("SampleBarcodeName");
            }
        }

        /// <summary>
        /// Starts as "" rather than null, so the fallback works before every barcode has been
        /// written.
        /// </summary>
        string m_SampleBarcode = "";
        //Sampleのバーコード
        public string SampleBarcode
        {
            get { return m_SampleBarcode; }
            set
            {
                m_SampleBarcode = value;
                OnPropertyChanged("SampleBarcode");

                // Priority example: blood tube "", sample "S1", elution "E1" gives "S1", and a
                // later blood tube "B7" replaces it with "B7".
                string szSampleBarcodeName = "";
                if (!string.IsNullOrEmpty( m_BloodTubeBarcode))
                {
                    szSampleBarcodeName = m_BloodTubeBarcode;
                }
                else if (!string.IsNullOrEmpty(m_SampleBarcode))
                {
                    szSampleBarcodeName = m_SampleBarcode;
                }
                else
                {
                    // Taken even when the elution barcode is empty, so the name can end up "", or
                    // null if ElutionBarcode was set to null.
                    szSampleBarcodeName = m_ElutionBarcode;
                }
                // Assigned through the property so views also hear SampleBarcodeName change, after
                // this barcode's own notification.
                SampleBarcodeName = szSampleBarcodeName;
            }
        }

        string m_ElutionBarcode = "";
        //Sampleのバーコード
        public string ElutionBarcode
        {
            get { return m_ElutionBarcode; }
            set
            {
                m_ElutionBarcode = value;
                OnPropertyChanged("ElutionBarcode");

                // Same priority as the other two barcode setters, and the three copies must stay
                // identical or the name would depend on which barcode was written last.
                string szSampleBarcodeName = "";
                if (!string.IsNullOrEmpty(m_BloodTubeBarcode))
                {
                    szSampleBarcodeName = m_BloodTubeBarcode;
                }
                else if (!string.IsNullOrEmpty(m_SampleBarcode))
                {
                    szSampleBarcodeName = m_SampleBarcode;
                }
                else
                {
                    szSampleBarcodeName = m_ElutionBarcode;
                }
                SampleBarcodeName = szSampleBarcodeName;
            }
        }

        string m_BloodTubeBarcode = "";
        //Sampleのバーコード
        public string BloodTubeBarcode
        {
            get { return m_BloodTubeBarcode; }
            set
            {
                m_BloodTubeBarcode = value;
                OnPropertyChanged("BloodTubeBarcode");

                // Uses the value just stored, so setting a non-empty blood tube barcode always
                // makes it the name.
                string szSampleBarcodeName = "";
                if (!string.IsNullOrEmpty(m_BloodTubeBarcode))
                {
                    szSampleBarcodeName = m_BloodTubeBarcode;
                }
                else if (!string.IsNullOrEmpty(m_SampleBarcode))
                {
                    szSampleBarcodeName = m_SampleBarcode;
                }
                else
                {
                    szSampleBarcodeName = m_ElutionBarcode;
                }
                SampleBarcodeName = szSampleBarcodeName;
            }
        }

        //TestTypeの状態
        public string Type
        {
            get { return m_Type; }
            set
            {
                m_Type = value;
                OnPropertyChanged("Type");
            }
        }

        //Concentrationの状態
        public string SampleConcentration
        {
            get { return m_SampleConcentration; }
            set
            {
                m_SampleConcentration = value;
                OnPropertyChanged("SampleConcentration");
            }
        }




        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises only when a handler is attached, and every setter passes its name explicitly, so
        /// the CallerMemberName default applies only to a call with no argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion //INotifyPropertyChanged Members


    }
}
