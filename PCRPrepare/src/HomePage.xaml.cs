/*
 * Home screen page that brings up the process monitors, managers and zone reports, shows recently
 * used files, and sends each workflow button to a setup or monitor screen. The constructor runs
 * every static Init first, then fills the file history from FileRecord.xml, then subscribes to
 * FileManager's change event so that later history changes reach the ListBox. Each workflow
 * handler sets the page name and the A and B page types on ScreenManager. It then picks a monitor
 * or setup screen from the run flags of ProcessMonitor and BZoneProcessMonitor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO;
using PCRPrepare.Properties;
using System.Xml;

namespace PCRPrepare
{
    /// <summary>
    /// HomePage.xaml 的交互逻辑
    /// </summary>
    public partial class HomePage : Page
    {
        public HomePage()
        {
            InitializeComponent();

            ProcessMonitor.Init();

            BZoneProcessMonitor.Init();

            TubeManager.Init();

            KitManager.Init();

            TrayManager.Init();

            AzoneReport.Init();

            BzoneReport.Init();

            LoadFileHistory();

            // The subscription comes after LoadFileHistory, so the first list shown is the one
            // loaded from disk and later lists arrive through this callback.
            FileManager.FileRecordChangeCallback += new FileManager.FileChanged(FileManager_FileRecordChangeCallback);
        }

        //Update file history to list
        private void FileManager_FileRecordChangeCallback(List<string> FileRecordList)
        {
            // Assigning the same list instance again leaves ItemsSource unchanged, so the queued
            // Refresh is what makes the ListBox re-read items that changed in place.
            ListBoxFileHistory.ItemsSource = FileRecordList;
            ListBoxFileHistory.Dispatcher.BeginInvoke(new Action(() => this.ListBoxFileHistory.Items.Refresh()), DispatcherPriority.Background);
        }

        //加载上次的文件备份
        private void LoadFileHistory()
        {
            // FileManager.FilePath is replaced with an empty list on every call. If FileRecord.xml
            // is missing, the history stays empty and the ListBox is left unbound.
            FileManager.FilePath = new List<FileManager.FilePathPair>();

            XmlDocument xmlDoc = new XmlDocument();
            if (File.Exists("FileRecord.xml"))
            {
                xmlDoc.Load("FileRecord.xml");
                // File elements are read from the document's first child node, and only the first
                // FullPath of each is used. A File with no FullPath gets null from the indexer and
                // throws on InnerText.
                XmlNodeList XmlNodeList = xmlDoc.ChildNodes[0].SelectNodes("File");
                foreach (XmlNode xns in XmlNodeList)
                {
                    string fullPath = xns.SelectNodes("FullPath")[0].InnerText;
                    FileManager.FilePath.Add(new FileManager.FilePathPair(fullPath));
                }

                // The list shows shortened paths. The double-click handler maps them back through
                // GetFullPathByShortenPath.
                ListBoxFileHistory.ItemsSource = FileManager.ShorenPathList;
                ListBoxFileHistory.Dispatcher.BeginInvoke(new Action(() => this.ListBoxFileHistory.Items.Refresh()), DispatcherPriority.Background);
            }
        }

        private void btn_AZone_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.UpdateCurrentPageName("Nucleic Acid Extraction");
            // Both page types are reset to Normal, which clears any ELER or dilution mode left
            // over from an earlier button.
            ScreenManager.BPageCurrentType = ScreenManager.BPageType.Normal;
            ScreenManager.APageCurrentType = ScreenManager.APageType.Normal;

            // Once the A zone is busy or has a finished run, this button reopens the monitor
            // instead of the setup page.
            if (ProcessMonitor.isBusy || ProcessMonitor.isRunFinished)
                ScreenManager.ToAZoneMonitor();
            else
                ScreenManager.ToAZone(ScreenManager.APageType.Normal);
        }

        private void btn_AssaySetup_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.UpdateCurrentPageName("PCR Setup");
            ScreenManager.BPageCurrentType = ScreenManager.BPageType.Normal;
            ScreenManager.APageCurrentType = ScreenManager.APageType.Normal;

            // Premix detection is an exception. With isBusy true and isPremixDetecting true, the
            // condition fails and the B setup page opens in Normal mode.
            if ((BZoneProcessMonitor.isBusy || BZoneProcessMonitor.isRunFinished) &&
                !BZoneProcessMonitor.isPremixDetecting)   //只要B区开始跑程序，不能再切回B区
                ScreenManager.ToBZoneMonitor();
            else
                ScreenManager.ToBZone(ScreenManager.BPageType.Normal);
        }

        private void btn_SerialDilution_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.UpdateCurrentPageName("Serial Dilution Setup");
            ScreenManager.BPageCurrentType = ScreenManager.BPageType.Serial_Dilute;
            ScreenManager.APageCurrentType = ScreenManager.APageType.Normal;

            // Uses the same routing as the assay button, but the setup page opens in Serial_Dilute
            // mode.
            if ((BZoneProcessMonitor.isBusy || BZoneProcessMonitor.isRunFinished) &&
                !BZoneProcessMonitor.isPremixDetecting)   //只要B区开始跑程序，不能再切回B区
                ScreenManager.ToBZoneMonitor();
            else
                ScreenManager.ToBZone(ScreenManager.BPageType.Serial_Dilute);
        }

        private void btn_ExtractAndAssay_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.UpdateCurrentPageName("Extract and Assay Setup");
            // The previous A page type is captured before it is overwritten, because the third
            // branch below compares against it.
            ScreenManager.APageType previousAPageType = ScreenManager.APageCurrentType;
            ScreenManager.BPageCurrentType = ScreenManager.BPageType.ELER;
            ScreenManager.APageCurrentType = ScreenManager.APageType.ELER;

            // Branches are tested in order. For example, with isAZoneRunning false, the B monitor
            // idle, isAllFinished true and the previous type ELER, the B setup opens in ELER mode.
            // If the previous type was Normal with the same flags, the A setup opens instead.
            if (ProcessMonitor.isAZoneRunning && (ProcessMonitor.isBusy || ProcessMonitor.isRunFinished))  //A区在跑，并且没跑完
                ScreenManager.ToAZoneMonitor();
            else if (!ProcessMonitor.isAZoneRunning && (BZoneProcessMonitor.isBusy || BZoneProcessMonitor.isRunFinished))     //B区在跑，。。。
                ScreenManager.ToBZoneMonitor();
            else if (ProcessMonitor.isAllFinished && previousAPageType == ScreenManager.APageType.ELER) //都跑完了，并且A区是从ELER切的
                ScreenManager.ToBZone(ScreenManager.BPageType.ELER);
            else
                ScreenManager.ToAZone(ScreenManager.APageType.ELER);
        }

        private void btn_DiluteToSameConcentration_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.UpdateCurrentPageName("Dilute to Same Concentration");
            ScreenManager.APageType previousAPageType = ScreenManager.APageCurrentType;
            ScreenManager.BPageCurrentType = ScreenManager.BPageType.Constant_Dilute;
            ScreenManager.APageCurrentType = ScreenManager.APageType.Constant_Dilute;

            // Unlike the ELER button, this check does not look at isAZoneRunning, so any busy or
            // finished A run goes to the A monitor before the B flags are checked.
            if (ProcessMonitor.isBusy || ProcessMonitor.isRunFinished)      //只要A区开始跑程序，不能再切回A区
                ScreenManager.ToAZoneMonitor();
            else if (BZoneProcessMonitor.isBusy || BZoneProcessMonitor.isRunFinished)     //B区在跑，。。。
                ScreenManager.ToBZoneMonitor();
            else if (ProcessMonitor.isAllFinished && previousAPageType == ScreenManager.APageType.Constant_Dilute)
                ScreenManager.ToBZone(ScreenManager.BPageType.Constant_Dilute);
            else
                ScreenManager.ToAZone(ScreenManager.APageType.Constant_Dilute);
        }

        /// <summary>
        /// 双击文件列表
        /// </summary>
        private void ListBoxFileHistory_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click on empty space leaves SelectedItem null and does nothing.
            if (ListBoxFileHistory.SelectedItem == null) return;

           
            string shortenPath = ListBoxFileHistory.SelectedItem.ToString();
            string fullPath = FileManager.GetFullPathByShortenPath(shortenPath);
            // A shortened path with no matching full path, or a file since deleted, only shows a
            // message.
            if (fullPath == null || !File.Exists(fullPath))
            {
                MessageBox.Show("File is not exist");
                return;
            }

            // The resolved full path is passed to FileManager.UpdateFileHistory; this handler does
            // not open the file itself.
            FileManager.UpdateFileHistory(fullPath);
        }
    }
}
