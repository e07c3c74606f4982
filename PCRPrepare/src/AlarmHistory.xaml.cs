/*
 * Shows the alarm log as a table on a WPF page. ShowAlarm reads AlarmHistory.txt from the working
 * directory as Big5 text. It turns each non-empty CRLF-ended line into an AlarmRecord holding the
 * line's first three words, then binds the list to dgv_AlarmHistoryTable. Update just reruns
 * ShowAlarm. The clear button empties the file and unbinds the table, and the back button passes
 * navigation to ScreenManager.ToMaintain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace PCRPrepare
{
    /// <summary>
    /// AlarmHistory.xaml 的互動邏輯
    /// </summary>
    public partial class AlarmHistory : Page
    {
        private SolidColorBrush ISSELECT = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF3363AB");
        private SolidColorBrush UNSELECT = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFA5B9D9");
        private Home.PageMode  m_pageMode;

        public AlarmHistory()
        {
            InitializeComponent();
        }

        public void ShowAlarm()
        {
            // With no file, the method returns before touching ItemsSource, so the table keeps
            // whatever it showed before.
            if (!File.Exists("AlarmHistory.txt"))
            {
                return;
            }

            StreamReader newRead = new StreamReader("AlarmHistory.txt", Encoding.GetEncoding("big5"));
            string file_txt = newRead.ReadToEnd();
            // Only CRLF splits lines, so a file with bare LF endings becomes a single record.
            // Empty lines are dropped.
            string[] file_line = file_txt.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            newRead.Close();

            List<AlarmRecord> myList = new List<AlarmRecord>();

            foreach (string s in file_line)
            {
                AlarmRecord temAlarm = new AlarmRecord();
                int stringIndex = 0;
                // Splitting on single spaces leaves empty strings wherever spaces repeat, so
                // stringIndex counts only non-empty words. For "D1  T1 E5 x", the parts are D1,
                // "", T1, E5, x: Date=D1, Time=T1 and AlarmCode=E5, and x is ignored. A line with
                // fewer than three words leaves the missing fields null.
                string[] temString = s.Split(' ');
                for (int i = 0; i < temString.Length;i++  )
                {
                    if(temString[i] != "")stringIndex++;
                    if (temString[i] != "" && stringIndex == 1)
                    {
                        temAlarm.Date = temString[i];
                    }
                    if (temString[i] != "" && stringIndex == 2)
                    {
                        temAlarm.Time = temString[i];
                    }
                    if (temString[i] != "" && stringIndex == 3)
                    {
                        temAlarm.AlarmCode = temString[i];
                    }
                }

                myList.Add(temAlarm);
            }

            dgv_AlarmHistoryTable.ItemsSource = myList;
            // The refresh is queued on the dispatcher at Background priority, so it runs after
            // pending higher-priority work.
            dgv_AlarmHistoryTable.Dispatcher.BeginInvoke(new Action(() => dgv_AlarmHistoryTable.Items.Refresh()), DispatcherPriority.Background);

        }

        public void Update()
        {
            ShowAlarm();
        }

        private void btnClearAlarmHistory_Click(object sender, RoutedEventArgs e)
        {
            // Opening without append truncates the file and writing "" adds nothing, so the file
            // stays but is empty, and a later ShowAlarm shows an empty table.
            using (StreamWriter sw = new StreamWriter("AlarmHistory.txt"))
            {
                sw.Write("");
            }

            dgv_AlarmHistoryTable.ItemsSource = null;
            dgv_AlarmHistoryTable.Dispatcher.BeginInvoke(new Action(() => dgv_AlarmHistoryTable.Items.Refresh()), DispatcherPriority.Background);
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToMaintain();
        }
    }

    public class AlarmRecord
    {
        public string Date { get; set; }
        public string Time { get; set; }
        public string AlarmCode { get; set; }
    }
}
