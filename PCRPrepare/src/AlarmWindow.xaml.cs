/*
 * A window that shows one alarm's current line, display text, error code and remaining time. The
 * constructor and UpdateMessage fill the same four labels, so a caller can update an open window
 * instead of creating another. isShow becomes true once the window has loaded and false after it
 * closes.
 */
using System;
using System.Windows;

namespace PCRPrepare
{
    /// <summary>
    /// AlarmWindow.xaml 的互動邏輯
    /// </summary>
    public partial class AlarmWindow : Window
    {
        public bool isShow = false;
        public AlarmWindow(int nCurrentLine, string szCurrentDisplay, int nRemainTime, string szErrorCode)
        {
            InitializeComponent();
            

            // nCurrentLine goes into Content as an int, while nRemainTime is turned into a string
            // first.
            lblCurrentLine.Content = nCurrentLine;
            lblCurrentDisplay.Content = szCurrentDisplay;
            lblErrorCode.Content = szErrorCode;
            lblRemainTime.Content = nRemainTime.ToString();

            this.Closed += AlarmWindow_Closed;
            this.Loaded += AlarmWindow_Loaded;
        }

        public void UpdateMessage(int nCurrentLine, string szCurrentDisplay, int nRemainTime, string szErrorCode)
        {
            lblCurrentLine.Content = nCurrentLine;
            lblCurrentDisplay.Content = szCurrentDisplay;
            lblErrorCode.Content = szErrorCode;
            lblRemainTime.Content = nRemainTime.ToString();
        }

        void AlarmWindow_Loaded(object sender, RoutedEventArgs e)
        {
            isShow = true;
        }

        void AlarmWindow_Closed(object sender, EventArgs e)
        {
            isShow = false;
        }
    }
}
