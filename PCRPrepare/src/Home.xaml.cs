/*
 * Runs the main machine window: it checks that the user may use this machine, polls the controller
 * over Modbus, and swaps pages inside one content host. The constructor first registers
 * page-switch handlers with ScreenManager and queues periodic read commands on the AZone channel,
 * then connects, checks the MAC binding and shows the home page. Poll results arrive off the UI
 * thread, are routed by their message text and marshalled to the dispatcher to drive the alarm,
 * warning, busy and door indicators. Settings are saved and loaded as XML files, alarms are
 * prepended to text history files, and the recent-file list is written on close.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using PCRPrepare.Maintain;
using System.Net;
using MODBUSTest;
using PLCCommunicateTool;
using Microsoft.Win32;

namespace PCRPrepare
{
    public partial class Home : Window
    {
        /// <summary>
        /// Win32 ARP request used by GetMacAddress. DestIP is the IPv4 address packed into an int
        /// in network byte order, MacAddr receives the hardware address, and PhyAddrLen is the
        /// buffer size on entry and the number of bytes written on return; a return of 0 means
        /// success.
        /// </summary>
        [DllImportAttribute("iphlpapi.dll", ExactSpelling = true)]
        public static extern int SendARP(int DestIP, int SrcIP, byte[] MacAddr, ref uint PhyAddrLen);

        /// <summary>
        /// Which zone's settings page was shown last. The A-zone and B-zone switch handlers set it.
        /// </summary>
        public enum PageMode
        {
            aZone,
            bZone
        }

        /// <summary>
        /// Starts as aZone and is updated whenever a zone settings page is put into PageSwitcher.
        /// </summary>
        private PageMode m_PageMode = PageMode.aZone;
        /// <summary>
        /// The following delegates mirror the signatures of the update methods below, so that each
        /// method can re-post itself through Dispatcher.Invoke when a poll thread calls it.
        /// </summary>
        private delegate void MbitChangeInvoker(int nMStart, bool[] bStatus);
        private delegate void SingleMbitChangeInvoker(int nDevice, bool nStatus);
        private delegate void ConnectStatusInvoker(bool isConnect);
        private delegate void AlarmInvoker(int nAlarmID);
        private delegate void WarningInvoker(int nAlarmID);

        /// <summary>
        /// Rebuilt on every visit, so the page never keeps results from an earlier selection.
        /// </summary>
        private ParamSelectResultPage m_paramSelectResultPage;

        //A-Zone
        private AZonePage m_aZone = null;
        /// <summary>
        /// Monitor, report and pre-run report pages are created anew each time they are shown.
        /// DoorStatusUpdate notifies whichever monitor instance was created last, even when another
        /// page is on screen.
        /// </summary>
        private AZoneMonitorPage m_aZoneMonitorPage;
        private AZoneReportPage m_aZoneReportPage;
        private AZonePreRunReport m_aZonePreRunReportPage;
        //B-Zone
        private BZoneReportPage m_bZoneReportPage;
        private BZoneFinalReportPage m_bZoneFinalReportPage;
        private BZoneMonitorPage m_bZoneMonitorPage;

        
        /// <summary>
        /// The pages from here down are created lazily, on first use, and then reused, so they keep
        /// their state between visits.
        /// </summary>
        private HomePage m_homePage;
        private RDPage m_RDPage;
        private BZoneRDPage m_bZoneRDPage;
        private HandBarcode m_HandBarcode;
        

        //b-Zone
        private BZonePage m_bZone;
        /// <summary>
        /// Shared by the A-zone and B-zone error paths. It is reused while it is showing and
        /// otherwise replaced by a new window.
        /// </summary>
        private AlarmWindow m_alarmWindow;
        private AlarmHistory m_alarmHistory;
        private ViewManualPage m_ViewManualPage;
        private SettingPage m_SettingPage;
        private SystemInfo m_SystemInfoPage;
        //maintain page
        private Maintainance m_Maintainance;
        private UVSterilizationPage m_UVSterilizationPage;
        private ReplaceOringPage m_ReplaceOringPage;
        private MotorTest m_MotorTest;
        private CleanNeedlePage m_CleanNeedlePage;
        private HeaterTestPage m_HeaterTestPage;
        private PistonTestPage m_PistonTestPage;
        private EjectTipPage m_EjectTipPage;
        private IOTable m_IOTablePage;

        /// <summary>
        /// Each of the four sensor flags starts as closed and is overwritten by the first poll for
        /// its own address. Until that poll arrives, the combined door state counts that sensor as
        /// closed.
        /// </summary>
        private bool m_isDoorSensorClosed = true;
        private bool m_isAzoneDrawClosed = true;
        private bool m_isBzoneDrawClosed = true;
        private bool m_isELERDrawClosed = true;

        /// <summary>
        /// The A-zone alarm handler sets and clears these flags. Clearing an alarm resets both of
        /// them together.
        /// </summary>
        private bool m_isAZoneAlarm = false;
        private bool m_isBZoneAlarm = false;

        /// <summary>
        /// Last alarm word seen from the PLC. AlarmUpdate acts only when a new poll differs from
        /// it, so an alarm that stays active is shown and logged once, not on every poll.
        /// </summary>
        private int m_naZoneError = 0;
        /// <summary>
        /// Set by ShowBZoneErrorWindow from the error code it is given, whether that code came from
        /// the button or from the test box.
        /// </summary>
        private int m_nbZoneError = 0;
        /// <summary>
        /// Last warning code shown. It prevents the same warning from popping a message box on
        /// every poll cycle.
        /// </summary>
        private int m_nWarning = 0;

        /// <summary>
        /// Combined result of the four sensors. Monitor pages are told only when this value flips,
        /// not on every poll.
        /// </summary>
        private bool m_isDoorClosed = true;
        /// <summary>
        /// Background brush for a sensor icon whose input reads true. Icons whose input reads false
        /// are drawn white.
        /// </summary>
        SolidColorBrush IS_SENSER_OK = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF5D82BC");

        /// <summary>
        /// Navigation item to highlight in the side panel. The MouseLeave handlers read it so that
        /// they keep the hover look on the selected item.
        /// </summary>
        private enum CurrentSelectPage
        {
            Home,
            ReviewSetting,
            LoadFile,
            Setting,
            ViewManual,
            ViewReport,
        }

        /// <summary>
        /// Holds the value last passed to UpdateCurrentSelectPage.
        /// </summary>
        private CurrentSelectPage m_CurrentSelectPage;
        public Home(string userName)
        {
            // The XAML controls must exist before lblUserName and the other named elements can be
            // touched.
            InitializeComponent();
            lblUserName.Content = userName;
            // SystemEnviroment keeps the user name so that GetAuthorities and other pages can look
            // up the user's rights.
            SystemEnviroment.UserName = userName;
            SystemEnviroment.GetAuthorities();
            // Initialisation has to come before the AZone channel is used below.
            ModbusManager.Init();
            
            WindowState = System.Windows.WindowState.Maximized;

            // Every navigation request in the program goes through ScreenManager events, and these
            // subscriptions route each one to the matching switch handler in this window. A page
            // that raises an event with no subscriber here does not change the screen.
            ScreenManager.BackToHomeCallback += ScreenManager_BackToHomeCallback;
            ScreenManager.SwitchToAZoneCallback += ScreenManager_SwitchToAZoneCallback;
            ScreenManager.SwitchToAZoneParamSelectResultCallback += ScreenManager_SwitchToAZoneParamSelectResultCallback;
            ScreenManager.SwitchToAZoneMonitorCallback += ScreenManager_SwitchToAZoneMonitorCallback;
            ScreenManager.SwitchToAZoneBarcodeCallback += ScreenManager_SwitchToAZoneBarcodeCallback;
            ScreenManager.SwitchToAZoneReportCallback += ScreenManager_SwitchToAZoneReportCallback;
            ScreenManager.SwitchToBZoneReportCallback += ScreenManager_SwitchToBZoneReportCallback;
            ScreenManager.SwitchToBZoneFinalReportCallback += ScreenManager_SwitchToBZoneFinalReportCallback;
            ScreenManager.SwitchToRDPageCallback += ScreenManager_SwitchToRDPageCallback;
            ScreenManager.SwitchToBZoneRDPageCallback += ScreenManager_SwitchToBZoneRDPageCallback;
            ScreenManager.SwitchToBZoneCallback += ScreenManager_SwitchToBZoneCallback;
            ScreenManager.SwitchToBZoneAndSwithcToReportCallback += ScreenManager_SwitchToBZoneAndSwithcToReportCallback;
            ScreenManager.SwitchToBZoneMonitorCallback += ScreenManager_SwitchToBZoneMonitorCallback;
            ScreenManager.SwitchToAZonePreRunReportCallback += ScreenManager_SwitchToAZonePreRunReportCallback;
            ScreenManager.SaveEventCallback += ScreenManager_SaveEventCallback;
            ScreenManager.SwitchToViewManualCallback += ScreenManager_SwitchToViewManualCallback;
            ScreenManager.SwitchToSettingPageCallback += ScreenManager_SwitchToSettingPageCallback;
            ScreenManager.SwitchToSystemInfoPageCallback += ScreenManager_SwitchToSystemInfoPageCallback;
            ScreenManager.SwitchToEjectTipPageCallback += ScreenManager_SwitchToEjectTipPageCallback;
            ScreenManager.SwitchToMaintainPageCallback += ScreenManager_SwitchToMaintainPageCallback;
            ScreenManager.SwitchToUVSterilizationPageCallback += ScreenManager_SwitchToUVSterilizationPageCallback;
            ScreenManager.SwitchToOringReplacePageCallback += ScreenManager_SwitchToOringReplacePageCallback;
            ScreenManager.SwitchToMotorTestPageCallback += ScreenManager_SwitchToMotorTestPageCallback;
            ScreenManager.SwitchToCleanNeedlePageCallback += ScreenManager_SwitchToCleanNeedlePageCallback;
            ScreenManager.SwitchTHeaterTestPageCallback += ScreenManager_SwitchTHeaterTestPageCallback;
            ScreenManager.SwitchToPistonTestPageCallback += ScreenManager_SwitchToPistonTestPageCallback;
            ScreenManager.SwitchToSwitchToAlarmHistoryPageCallback += ScreenManager_SwitchToSwitchToAlarmHistoryPageCallback;
            ScreenManager.SwitchToToIOTablePageCallback += ScreenManager_SwitchToToIOTablePageCallback;
            ScreenManager.UpdateCurrentPageNameCallback += ScreenManager_UpdateCurrentPageNameCallback;
            // Fires when the recent-file list changes. The handler reloads both zones from the
            // first entry in the list.
            FileManager.FileRecordChangeCallback += FileManager_FileRecordChangeCallback;

            // Commands in ThreadingCMDList are read over and over by the channel's worker thread.
            // Each result is returned through ThreadingCMDResponseCallback with its message text,
            // and that text is what the handlers switch on.
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, 9, 1, "MonitorCurrentLine"));
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, 10, 1, "MonitorCurrentBasicFunction"));
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, 30, 1, "MonitorRestTime"));
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, 474, 1, "MonitorAlarm"));
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, 475, 1, "MonitorWarning"));
            // Reads four consecutive D words starting at 46. Entries whose message is not listed
            // in Home_ThreadingCMDResponseCallback are ignored by this window and are left to
            // other subscribers.
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, 46, 4, "MonitorTemp"));
            // Reads a block of 200 M bits starting at address 0, so index i in the result is bit
            // Mi. MachineStatusUpdate depends on this block reaching at least index 142.
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDList.Add(new ReadCMD(CMDType.MValue, 0, 200, "MonitorStatus"));
            // All four sensor reads share one message text. The handler tells them apart by
            // nStartAddress, which DoorStatusUpdate then matches against the M_Address values.
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDList.Add(new ReadCMD(CMDType.MValue, (int)DeviceChannel.M_Address.DoorSensor, 1, "MonitorDoorStatus"));
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDList.Add(new ReadCMD(CMDType.MValue, (int)DeviceChannel.M_Address.AZoneDraw, 1, "MonitorDoorStatus"));
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDList.Add(new ReadCMD(CMDType.MValue, (int)DeviceChannel.M_Address.BZoneDraw, 1, "MonitorDoorStatus"));
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDList.Add(new ReadCMD(CMDType.MValue, (int)DeviceChannel.M_Address.ELERDraw, 1, "MonitorDoorStatus"));
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDList.Add(new ReadCMD(CMDType.DValue, 70, 3, "MonitorIDStatus"));
            // The poll commands are queued and both callbacks are subscribed before Connect, so
            // the first cycle after connecting already reaches these handlers.
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDResponseCallback += Home_ThreadingCMDResponseCallback;
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ConnectChangeCallback += Home_AZoneConnectChangeCallback;
            ModbusManager.Connect((int)MODBUSTest.BasePage.ModelType.AZone, 192, 168, 5, 20);

            ////mac address login limit
            SystemEnviroment.MacAddress = GetMacAddress(ConfigurationManager.AppSettings["PlcIp"] ?? "192.168.5.20");
            // Reads ten D words from 1510 as a string. The ARP-derived address must occur
            // somewhere inside that string.
            string MacID = ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ReadStringFromD(1510, 10);

            // Four fixed user names skip the check. Every other user must be on a machine whose
            // PLC string contains the MAC address. When ARP fails, GetMacAddress returns its error
            // text, which normally is not in the string, so the program exits.
            if (userName != "vender" && userName != "service01" && userName != "service02" && userName != "Demo" && (MacID.IndexOf(SystemEnviroment.MacAddress) == -1))
            {
                MessageBox.Show("Authority Error, please contact machine maker");
                // Ends the process at once with the current exit code, so nothing further in this
                // constructor runs.
                System.Environment.Exit(System.Environment.ExitCode);
            }

            // The serial heater on the first serial port, started once the PLC channel is connected. Its handler
            // follows the run's line and basic function polled above; with no heater it is not subscribed.
            if (HeaterControl.ConnectToHeater())
            {
                ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ThreadingCMDResponseCallback += HeaterControl.ModbusChannel_ThreadingCMDResponseCallback;
            }

            // Parameter 164 holds minutes, and the integer division turns it into whole hours. For
            // example, 66060 / 60 = 1101 triggers the warning, while 66000 / 60 = 1100 does not,
            // because the test is strictly greater than 1100.
            int nBZonevAxisRunTime = ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ReadParam(164) / 60;//min to hour
            if (nBZonevAxisRunTime > 1100)
            {
                MessageBox.Show("BZone V_Axis run time is >1100 hour, please check it");
            }
            
            // Shows the home page before the zone pages exist. The same call is repeated further
            // down after the settings are cleared.
            SwitchToHome();
            // to new a aZone page 
            m_aZone = new AZonePage(ScreenManager.APageType.Normal);
            m_bZone = new BZonePage(ScreenManager.BPageType.Normal);

            //set program name
            try
            {
                // If the SoftwareName key is missing, ToString on null throws. The empty catch
                // swallows that, so the window keeps its XAML title.
                Title = ConfigurationManager.AppSettings["SoftwareName"].ToString();
            }
            catch
            {

            }

            // Puts the window into the same state as pressing Home, but without the PLC Reset that
            // btnHome_Click adds.
            UpdateCurrentSelectPage(CurrentSelectPage.Home);
            ClearAllSettings();
            SwitchToHome();
            UpdateCurrentPageName("Home");

            // default logo image to IXTETOR50
            string szImagePath = System.IO.Path.GetFullPath(@"Logo\Logo.png");
            if (File.Exists(szImagePath))
            {
                imgIXTETOR.Source = new BitmapImage(new Uri(szImagePath));
            }
        }

        /// <summary>
        /// Called on the channel's polling thread for every completed read command. Each case casts
        /// result to the shape that the command type returns (int[] for D words, bool[] for M
        /// bits), and the update methods marshal the values onto the UI thread.
        /// </summary>
        void Home_ThreadingCMDResponseCallback(ReadCMD ThreadingCMD)
        {
            bool[] bStatus;
            int[] nValue;
            switch (ThreadingCMD.Message)
            {
                case "MonitorAlarm":
                    // Only the first word is used. The alarm and warning commands each read a
                    // single word.
                    nValue = (int[])ThreadingCMD.result;
                    AlarmUpdate(nValue[0]);
                    break;
                case "MonitorWarning":
                    nValue = (int[])ThreadingCMD.result;
                    WarningUpdate(nValue[0]);
                    break;
                case "MonitorStatus":
                    bStatus = (bool[])ThreadingCMD.result;
                    // nStartAddress is 0 for this command, so MachineStatusUpdate can index the
                    // array directly by bit number.
                    MachineStatusUpdate(ThreadingCMD.nStartAddress, bStatus);
                    break;
                case "MonitorDoorStatus":
                    bStatus = (bool[])ThreadingCMD.result;
                    DoorStatusUpdate(ThreadingCMD.nStartAddress, bStatus[0]);
                    break;
            }
        }

        //收到發送出去的Read MBIT command後所回來的狀態
        private void MachineStatusUpdate(int nMonitorDevice, bool[] bValue)
        {
            // WPF controls may only be touched on their own thread. Called from elsewhere, the
            // method re-posts itself synchronously and the inner call takes the else branch.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new MbitChangeInvoker(MachineStatusUpdate), new object[] { nMonitorDevice, bValue });
            }
            else
            {
                // Index 6 of the block is bit M6, which drives the finished lamp.
                if (bValue[6])
                {
                    lblAzoneFinished.Background = Brushes.Green;
                }
                else
                {
                    lblAzoneFinished.Background = Brushes.Gray;
                }

                // While bit M142 is set, all six navigation buttons are disabled, so the user
                // cannot leave the current page mid-run. They are enabled again on the first poll
                // that reads the bit as clear.
                if (bValue[142])
                {
                    lblAzoneBusy.Background = Brushes.Green;
                    btnHome.IsEnabled = false;
                    btnReviewSetting.IsEnabled = false;
                    btnLoadFile.IsEnabled = false;
                    btnSetting.IsEnabled = false;
                    btnViewManual.IsEnabled = false;
                    btnViewReport.IsEnabled = false;
                }
                else
                {
                    lblAzoneBusy.Background = Brushes.Gray;
                    btnHome.IsEnabled = true;
                    btnReviewSetting.IsEnabled = true;
                    btnLoadFile.IsEnabled = true;
                    btnSetting.IsEnabled = true;
                    btnViewManual.IsEnabled = true;
                    btnViewReport.IsEnabled = true;
                }
            }

        }

        void ScreenManager_UpdateCurrentPageNameCallback(string szPageName)
        {
            UpdateCurrentPageName(szPageName);
        }

        /// <summary>
        /// Loads both zones from the newest entry, FileRecordList[0], converted from its shortened
        /// form back to a full path. The list must hold at least one entry.
        /// </summary>
        void FileManager_FileRecordChangeCallback(List<string> FileRecordList)
        {
            m_aZone.LoadAZoneSetting(FileManager.GetFullPathByShortenPath(FileRecordList[0]));
            m_bZone.LoadBZoneSetting(FileManager.GetFullPathByShortenPath(FileRecordList[0]));
        }

        /// <summary>
        /// Builds the XML root Settings, with an A-zone child and a B-zone child when those pages
        /// exist, and saves it to the chosen path. It then records the path in the file history,
        /// and that update can in turn raise FileRecordChangeCallback.
        /// </summary>
        void ScreenManager_SaveEventCallback()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "PCR|*.pcr";
            sfd.Title = "Save PCR File";
            sfd.ShowDialog();

            XmlDocument xmlDoc = new XmlDocument();
            XmlElement SettingEle = xmlDoc.CreateElement("Settings");

            // A cancelled dialog leaves FileName empty, so nothing is written.
            if (sfd.FileName == "")
                return;


            if (m_aZone != null)
            {
                XmlElement aZoneEle = m_aZone.CollectAZoneSetting(xmlDoc);
                SettingEle.AppendChild(aZoneEle);
            }

            if (m_bZone != null)
            {
                XmlElement bZoneEle = m_bZone.CollectBZoneSetting(xmlDoc);
                SettingEle.AppendChild(bZoneEle);
            }

            // Children are appended to the root before the root is attached to the document. The
            // file is saved only once the whole tree is built.
            xmlDoc.AppendChild(SettingEle);
            xmlDoc.Save(sfd.FileName);
            FileManager.UpdateFileHistory(sfd.FileName);
        }

        /// <summary>
        /// Shows the connection state of the AZone channel on its status button. The channel may
        /// raise this from a worker thread, so it marshals to the dispatcher like the other
        /// updates.
        /// </summary>
        void Home_AZoneConnectChangeCallback(bool isConnect)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new ConnectStatusInvoker(Home_AZoneConnectChangeCallback), new object[] { isConnect });
            }
            else
            {
                if (isConnect)
                {
                    btnAZoneConnectStatus.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF8DC21F");
                }
                else
                {
                    btnAZoneConnectStatus.Background = Brushes.LightGray;
                }
            }
        }

        /// <summary>
        /// Reacts only to a change of the alarm word. A change to 0 clears the indicator and flags
        /// and closes the alarm window if it is active. A change to any other value turns the
        /// button red, shows or refreshes the alarm window, and adds one line to the history file.
        /// </summary>
        private void AlarmUpdate(int nAlarmID)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new AlarmInvoker(AlarmUpdate), new object[] { nAlarmID });
            }
            else
            {
                // The field is updated before branching, so the next poll with the same value is
                // skipped. For example, polls of 5, 5, 0 give one alarm followed by one clear.
                if(m_naZoneError != nAlarmID)
                {
                    m_naZoneError = nAlarmID;
                    if(nAlarmID == 0)
                    {
                        m_isAZoneAlarm = false;
                        m_isBZoneAlarm = false;
                        m_naZoneError = 0;
                        btnAAlarm.Background = null;

                        if (m_alarmWindow != null && m_alarmWindow.IsActive && m_isBZoneAlarm == false)
                        {
                            m_alarmWindow.Close();
                        }
                    }
                    else
                    {
                        m_isAZoneAlarm = true;
                        btnAAlarm.Background = Brushes.Red;

                        ShowErrorWindow(nAlarmID);
                        AlarmHappened(nAlarmID);
                    }
                }
                
            }
        }

        /// <summary>
        /// A message box appears each time the warning code changes, including a change back to 0.
        /// The enum name is displayed, or the bare number when the code has no named member.
        /// Dispatcher.Invoke is synchronous, so the polling thread that delivered the code waits
        /// until the box is dismissed.
        /// </summary>
        private void WarningUpdate(int nWarningID)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new WarningInvoker(WarningUpdate), new object[] { nWarningID});
            }
            else
            {
                if (m_nWarning != nWarningID)
                {
                    m_nWarning = nWarningID;
                    MessageBox.Show(((ProcessMonitor.WarningCode)nWarningID).ToString());
                }
            }

        }

        /// <summary>
        /// Updates one sensor icon, stores that sensor's flag, and then recomputes whether all four
        /// are closed. Addresses that match none of the cases change no icon, but they still reach
        /// the recomputation.
        /// </summary>
        private void DoorStatusUpdate(int nMonitorDevice, bool bValue)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new SingleMbitChangeInvoker(DoorStatusUpdate), new object[] { nMonitorDevice, bValue });
            }
            else
            {
                switch ((DeviceChannel.M_Address)nMonitorDevice)
                {
                    case DeviceChannel.M_Address.DoorSensor:
                        IconDoor.Background = bValue ? IS_SENSER_OK : Brushes.White;
                        if (m_isDoorSensorClosed != bValue)
                        {
                            m_isDoorSensorClosed = bValue;
                        }
                        break;
                    case DeviceChannel.M_Address.AZoneDraw:
                        IconAZoneDraw.Background = bValue ? IS_SENSER_OK : Brushes.White;
                        if (m_isAzoneDrawClosed != bValue)
                        {
                            m_isAzoneDrawClosed = bValue;
                        }
                        break;
                    case DeviceChannel.M_Address.ELERDraw:
                        IconELERDraw.Background = bValue ? IS_SENSER_OK : Brushes.White;
                        if (m_isELERDrawClosed != bValue)
                        {
                            m_isELERDrawClosed = bValue;
                        }
                        break;
                    case DeviceChannel.M_Address.BZoneDraw:
                        IconBZoneDraw.Background = bValue ? IS_SENSER_OK : Brushes.White;
                        if (m_isBzoneDrawClosed != bValue)
                        {
                            m_isBzoneDrawClosed = bValue;
                        }
                        break;
                }

                // The door counts as closed only when all four inputs read true. A single open
                // sensor makes the combined value false.
                bool isClosed = m_isDoorSensorClosed && m_isAzoneDrawClosed && m_isELERDrawClosed && m_isBzoneDrawClosed;

                // Monitor pages are called only on a transition of the combined value. Repeated
                // polls with the same state cause no calls.
                if (m_isDoorClosed != isClosed)
                {
                    m_isDoorClosed = isClosed;
                    
                    if (m_aZoneMonitorPage != null)
                    {                       
                        m_aZoneMonitorPage.DoorStatusChange(isClosed);
                    }
                    if (m_bZoneMonitorPage != null)
                    {
                        m_bZoneMonitorPage.DoorStatusChange(isClosed);
                    }
                }
            }
        }

        private void UpdateCurrentPageName(string szPageName)
        {
            lblPageStatus.Content = szPageName;
        }

        /// <summary>
        /// The cached RD page keeps its contents, and only its isAdvanced flag is refreshed on each
        /// visit.
        /// </summary>
        void ScreenManager_SwitchToBZoneRDPageCallback(bool isAdvanced)
        {
            if (m_bZoneRDPage == null)
            {
                m_bZoneRDPage = new BZoneRDPage();
            }

            m_bZoneRDPage.isAdvanced = isAdvanced;

            // A new Frame is created on every switch, while the page inside it may be a reused
            // instance.
            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_bZoneRDPage
            };
        }

        void ScreenManager_SwitchToRDPageCallback(bool isAdvanced)
        {
            if (m_RDPage == null)
            {
                m_RDPage = new RDPage();
            }

            m_RDPage.isAdvanced = isAdvanced;

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_RDPage
            };
        }

        void ScreenManager_SwitchToAZoneBarcodeCallback()
        {
            if (m_HandBarcode == null)
            {
                m_HandBarcode = new HandBarcode();
            }

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_HandBarcode
            };
        }

        void ScreenManager_BackToHomeCallback()
        {
            SwitchToHome();
        }


        /// <summary>
        /// pageType is used for construction only when no instance exists. After that it is applied
        /// to the existing page through PageType, so the same AZonePage serves every mode.
        /// </summary>
        void ScreenManager_SwitchToAZoneCallback(ScreenManager.APageType pageType)
        {
            if (m_aZone == null)
            {
                m_aZone = new AZonePage(pageType);
            }

            m_aZone.PageType = pageType;
            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_aZone
            };

            m_PageMode = PageMode.aZone;
        }

        void ScreenManager_SwitchToAZoneParamSelectResultCallback()
        {
            m_paramSelectResultPage = new ParamSelectResultPage();
            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_paramSelectResultPage
            };
        }

        void ScreenManager_SwitchToAZoneMonitorCallback()
        {
            m_aZoneMonitorPage = new AZoneMonitorPage();
            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_aZoneMonitorPage
            };
        }

        void ScreenManager_SwitchToAZoneReportCallback(string szFileName)
        {
            m_aZoneReportPage = new AZoneReportPage(szFileName);
            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_aZoneReportPage
            };
        }

        void ScreenManager_SwitchToAZonePreRunReportCallback()
        {
            m_aZonePreRunReportPage = new AZonePreRunReport();
            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_aZonePreRunReportPage
            };
        }

        /// <summary>
        /// Always builds a new report page from the canvases passed by the caller. The same
        /// canvases are then handed to SetReportData after PageType is set.
        /// </summary>
        void ScreenManager_SwitchToBZoneReportCallback(ScreenManager.BPageType bPageType,
            List<System.Windows.Controls.Canvas> ReactionSettingCanvas,
            System.Windows.Controls.Canvas SampleSetting,
            System.Windows.Controls.Canvas TipSetting,
            System.Windows.Controls.Canvas TraySetting,
            System.Windows.Controls.Canvas ELERSetting,
            System.Windows.Controls.Canvas PreMixMeasure)
        {
            m_bZoneReportPage = new BZoneReportPage(
                bPageType,
                ReactionSettingCanvas,
                SampleSetting,
                TipSetting,
                TraySetting,
                ELERSetting,
                PreMixMeasure);

            m_bZoneReportPage.PageType = bPageType;

            m_bZoneReportPage.SetReportData(ReactionSettingCanvas,
              SampleSetting,
              TipSetting,
              TraySetting,
              ELERSetting,
              PreMixMeasure);

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_bZoneReportPage
            };
        }

        void ScreenManager_SwitchToBZoneFinalReportCallback(string szFileName)
        {
            m_bZoneFinalReportPage = new BZoneFinalReportPage(szFileName);
            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_bZoneFinalReportPage
            };
        }

        void ScreenManager_SwitchToBZoneMonitorCallback()
        {
            m_bZoneMonitorPage = new BZoneMonitorPage();
            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_bZoneMonitorPage
            };
        }

        private void btn_Home_Click(object sender, RoutedEventArgs e)
        {
            SwitchToHome();
        }

        /// <summary>
        /// Reuses one HomePage instance, created on the first call, for every return to the home
        /// screen.
        /// </summary>
        private void SwitchToHome()
        {
            if (m_homePage == null)
            {
                m_homePage = new HomePage();
            }
            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_homePage
            };
        }

        /// <summary>
        /// Writes the recent-file list to FileRecord.xml in the working directory, as an entry root
        /// with one File element per record. Each File holds the full path in FullPath and the
        /// shortened path in FileName, in the order of FileManager.FilePath. After that the heater
        /// link is closed and the process exits.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            //Save file history before close 
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement FileRecordEle = xmlDoc.CreateElement("entry");
            for (int i = 0; i < FileManager.FilePath.Count; i++)
            {
                XmlElement FileEle = xmlDoc.CreateElement("File");
                XmlElement FileNameEle = xmlDoc.CreateElement("FullPath");
                XmlElement ShortPathEle = xmlDoc.CreateElement("FileName");
                FileNameEle.InnerText = FileManager.FilePath[i].szFullPath;
                ShortPathEle.InnerText = FileManager.FilePath[i].szShortenPath;
                FileEle.AppendChild(FileNameEle);
                FileEle.AppendChild(ShortPathEle);
                FileRecordEle.AppendChild(FileEle);
            }
            xmlDoc.AppendChild(FileRecordEle);
            xmlDoc.Save("FileRecord.xml");

            HeaterControl.Close();
            // Exits the whole process, so background polling threads do not keep the program alive
            // after the window closes.
            System.Environment.Exit(System.Environment.ExitCode);
        }

        void ScreenManager_SwitchToBZoneCallback(ScreenManager.BPageType bzonePageType)
        {
            if (m_bZone == null)
            {
                m_bZone = new BZonePage(bzonePageType);
            }

            m_bZone.PageType = bzonePageType;
            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_bZone
            };

            m_PageMode = PageMode.bZone;
        }

        /// <summary>
        /// Shows the B-zone page in the same way as the plain switch handler, then calls
        /// ToFinalReport on it. The page must already be the frame's content when that call is
        /// made.
        /// </summary>
        void ScreenManager_SwitchToBZoneAndSwithcToReportCallback(ScreenManager.BPageType bZonePageType)
        {
            if (m_bZone == null)
            {
                m_bZone = new BZonePage(bZonePageType);
            }

            m_bZone.PageType = bZonePageType;
            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_bZone
            };
            m_PageMode = PageMode.bZone;
            m_bZone.ToFinalReport();
        }

        void ScreenManager_SwitchToViewManualCallback()
        {
            if (m_ViewManualPage == null)
            {
                m_ViewManualPage = new ViewManualPage();
            }

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_ViewManualPage
            };
        }

        void ScreenManager_SwitchToSettingPageCallback()
        {
            if (m_SettingPage == null)
            {
                m_SettingPage = new SettingPage();
            }

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_SettingPage
            };
        }


        void ScreenManager_SwitchToSystemInfoPageCallback()
        {
            if (m_SystemInfoPage == null)
            {
                m_SystemInfoPage = new SystemInfo();
            }

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_SystemInfoPage
            };
        }

        void ScreenManager_SwitchToEjectTipPageCallback()
        {
            if (m_EjectTipPage == null)
            {
                m_EjectTipPage = new EjectTipPage();
            }

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_EjectTipPage
            };
        }

        void ScreenManager_SwitchToMaintainPageCallback()
        {
            if (m_Maintainance == null)
            {
                m_Maintainance = new Maintainance();
            }

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_Maintainance
            };
        }

        void ScreenManager_SwitchToUVSterilizationPageCallback()
        {
            if (m_UVSterilizationPage == null)
            {
                m_UVSterilizationPage = new UVSterilizationPage();
            }

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_UVSterilizationPage
            };
        }

        void ScreenManager_SwitchToOringReplacePageCallback()
        {
            if (m_ReplaceOringPage == null)
            {
                m_ReplaceOringPage = new ReplaceOringPage();
            }

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_ReplaceOringPage
            };
        }

        void ScreenManager_SwitchToMotorTestPageCallback()
        {
            if (m_MotorTest == null)
            {
                m_MotorTest = new MotorTest();
            }

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_MotorTest
            };
        }

        void ScreenManager_SwitchToCleanNeedlePageCallback()
        {
            if (m_CleanNeedlePage == null)
            {
                m_CleanNeedlePage = new CleanNeedlePage();
            }

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_CleanNeedlePage
            };
        }

        void ScreenManager_SwitchTHeaterTestPageCallback()
        {
            if (m_HeaterTestPage == null)
            {
                m_HeaterTestPage = new HeaterTestPage();
            }

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_HeaterTestPage
            };
        }

        void ScreenManager_SwitchToPistonTestPageCallback()
        {
            if (m_PistonTestPage == null)
            {
                m_PistonTestPage = new PistonTestPage();
            }

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_PistonTestPage
            };
        }

        /// <summary>
        /// The history page is told to re-read the alarm list each time it is opened, not only on
        /// first creation.
        /// </summary>
        void ScreenManager_SwitchToSwitchToAlarmHistoryPageCallback()
        {
            if (m_alarmHistory == null)
            {
                m_alarmHistory = new AlarmHistory();
            }
            m_alarmHistory.ShowAlarm();

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_alarmHistory
            };
        }

        void ScreenManager_SwitchToToIOTablePageCallback()
        {
            if (m_IOTablePage == null)
            {
                m_IOTablePage = new IOTable();
            }

            PageSwitcher.Content = new System.Windows.Controls.Frame()
            {
                Content = m_IOTablePage
            };
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        /// <summary>
        /// The toggle direction comes from the PLC's current E_STOP bit, not from the button's
        /// look. A read of false sets the bit and shows the active style, and a read of true clears
        /// it and shows the idle style.
        /// </summary>
        private void btnEStop_Click(object sender, RoutedEventArgs e)
        {
            if (!ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ReadMValue((int)DeviceChannel.M_Address.E_STOP, 1)[0]) //調整Estop狀態  
            {
                ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].WriteMValue((int)DeviceChannel.M_Address.E_STOP, true);
                EstopImage.Source = FindResource("EstopOn") as ImageSource;
                EstopText.Foreground = Brushes.White;
                btnEStop.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF960000");
            }
            else
            {
                ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].WriteMValue((int)DeviceChannel.M_Address.E_STOP, false);
                EstopImage.Source = FindResource("EstopOff") as ImageSource;
                EstopText.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF960000");
                btnEStop.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDDDDDD");
            }
        }


        /// <summary>
        /// Reads the ERROR word through the AZone-indexed channel and passes it to the B-zone error
        /// window. The read happens only while that channel reports a connection.
        /// </summary>
        private void btnBAlarm_Click(object sender, RoutedEventArgs e)
        {
            if (!ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].IsConnected)
            {
                MessageBox.Show("BZone connect error");
                return;
            }

            ShowBZoneErrorWindow(ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ReadDValue((int)DeviceChannel.D_Address.ERROR, 1)[0]);
        }

        /// <summary>
        /// Reads the current ERROR word on demand and shows it, without changing m_naZoneError. The
        /// next poll can therefore still treat a new alarm as a change.
        /// </summary>
        private void btnAAlarm_Click(object sender, RoutedEventArgs e)
        {

            if (!ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].IsConnected)
            {
                MessageBox.Show("AZone connect error");
                return;
            }

            ShowErrorWindow(ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ReadDValue((int)DeviceChannel.D_Address.ERROR, 1)[0]);
        }

        /// <summary>
        /// A code of 0 closes an open alarm window and drops the reference. Any other code is
        /// matched against the named ErrorCode values. A code with no named value, or the NO_ERROR
        /// value, shows nothing.
        /// </summary>
        private void ShowErrorWindow(int nErrorCode)
        {
            if (nErrorCode == 0)
            {
                if (m_alarmWindow != null && m_alarmWindow.isShow)
                {
                    m_alarmWindow.Close();
                    m_alarmWindow = null;
                }
                return;
            }

            foreach (ProcessMonitor.ErrorCode enErrorCode in Enum.GetValues(typeof(ProcessMonitor.ErrorCode)))
            {
                if (nErrorCode == (int)enErrorCode && enErrorCode != ProcessMonitor.ErrorCode.NO_ERROR)
                {
                    string szErrors = enErrorCode.ToString();
                    // A window that is still showing is refreshed in place rather than stacked.
                    // Otherwise a new window is created with the line, display text and remaining
                    // time that ProcessMonitor currently holds.
                    if (m_alarmWindow == null || !m_alarmWindow.isShow)
                    {
                        m_alarmWindow = new AlarmWindow(ProcessMonitor.CurrentErrorLine, ProcessMonitor.CurrentErrorDisplay, ProcessMonitor.RemainTime, szErrors);
                    }
                    else
                    {
                        m_alarmWindow.UpdateMessage(ProcessMonitor.CurrentErrorLine, ProcessMonitor.CurrentErrorDisplay, ProcessMonitor.RemainTime, szErrors);
                    }
                    m_alarmWindow.Show();
                    break;
                }
            }
        }

        /// <summary>
        /// Follows the same open, refresh and close rules as ShowErrorWindow, but matches against
        /// the B-zone error codes. The function name shown is ProcessMonitor.CurrentFunction cast
        /// to BZoneBasicFunction, and 0 is passed for the line and the time.
        /// </summary>
        private void ShowBZoneErrorWindow(int nErrorCode)
        {
            m_nbZoneError = nErrorCode;
            if (nErrorCode == 0)
            {
                if (m_alarmWindow != null && m_alarmWindow.isShow)
                {
                    m_alarmWindow.Close();
                    m_alarmWindow = null;
                }
                return;
            }

            foreach (BZoneProcessMonitor.ErrorCode enErrorCode in Enum.GetValues(typeof(BZoneProcessMonitor.ErrorCode)))
            {
                if (nErrorCode == (int)enErrorCode && enErrorCode != BZoneProcessMonitor.ErrorCode.Normal)
                {
                    int nCurrentFunction = ProcessMonitor.CurrentFunction;
                    BZoneBasicFunction bzoneCurrentFunction = (BZoneBasicFunction)nCurrentFunction;
                    string szErrors = enErrorCode.ToString();

                    if (m_alarmWindow == null || !m_alarmWindow.isShow)
                    {
                        m_alarmWindow = new AlarmWindow(0, bzoneCurrentFunction.ToString(), 0, szErrors);
                    }
                    else
                    {
                        m_alarmWindow.UpdateMessage(0, bzoneCurrentFunction.ToString(), 0, szErrors);
                    }
                    m_alarmWindow.Show();

                    break;
                }
            }
        }


        /// <summary>
        /// Keeps the history newest-first. The whole file is read, then rewritten with the new line
        /// in front of the old text. The file is created empty the first time. Codes with no named
        /// ErrorCode value, and NO_ERROR, leave the file untouched.
        /// </summary>
        private void AlarmHappened(int nErrorCode)
        {
            string szHistory = "";
            if (!File.Exists("AlarmHistory.txt"))
            {
                // File.Create returns an open stream, and the using block closes it at once so
                // that the StreamReader below can open the file.
                using (File.Create("AlarmHistory.txt"))
                {

                }
            }

            using (StreamReader sw = new StreamReader("AlarmHistory.txt"))
            {
                szHistory = sw.ReadToEnd();
            }

            foreach (ProcessMonitor.ErrorCode enErrorCode in Enum.GetValues(typeof(ProcessMonitor.ErrorCode)))
            {
                if (nErrorCode == (int)enErrorCode && enErrorCode != ProcessMonitor.ErrorCode.NO_ERROR)
                {
                    string szErrors = enErrorCode.ToString();
                    using (StreamWriter sw = new StreamWriter("AlarmHistory.txt"))
                    {
                        // Each entry is the date, then the time, then the error name, ending with
                        // CRLF. In these custom formats, "/" and ":" are the current culture's
                        // date and time separators.
                        string szNewAlarm = DateTime.Now.ToString("yyyy/MM/dd") + " " + DateTime.Now.ToString("HH:mm:ss") + " " + szErrors + "\r\n";
                        string sz = szNewAlarm + szHistory;
                        sw.Write(sz);
                    }

                    break;
                }
            }

            // Refreshes the history page only if it has been created. A page created later reads
            // the file when it is first opened.
            if (m_alarmHistory != null)
            {
                m_alarmHistory.Update();
            }
        }

        /// <summary>
        /// Same newest-first rewrite as AlarmHappened, but for BzoneAlarmHistory.txt and the B-zone
        /// error names. Normal plays the role of NO_ERROR.
        /// </summary>
        private void BzoneAlarmHappened(int nErrorCode)
        {
            string szHistory = "";
            if (!File.Exists("BzoneAlarmHistory.txt"))
            {
                using (File.Create("BzoneAlarmHistory.txt"))
                {

                }
            }

            using (StreamReader sw = new StreamReader("BzoneAlarmHistory.txt"))
            {
                szHistory = sw.ReadToEnd();
            }

            foreach (BZoneProcessMonitor.ErrorCode enErrorCode in Enum.GetValues(typeof(BZoneProcessMonitor.ErrorCode)))
            {
                if (nErrorCode == (int)enErrorCode && enErrorCode != BZoneProcessMonitor.ErrorCode.Normal)
                {
                    string szErrors = enErrorCode.ToString();
                    using (StreamWriter sw = new StreamWriter("BzoneAlarmHistory.txt"))
                    {
                        string szNewAlarm = DateTime.Now.ToString("yyyy/MM/dd") + " " + DateTime.Now.ToString("HH:mm:ss") + " " + szErrors + "\r\n";
                        string sz = szNewAlarm + szHistory;
                        sw.Write(sz);
                    }

                    break;
                }
            }

            if (m_alarmHistory != null)
            {
                m_alarmHistory.Update();
            }
        }

        /// <summary>
        /// Test hook that sends a typed code through the B-zone window and history path. int.Parse
        /// throws if the box does not hold a whole number.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            int nModelDefine = int.Parse(tbxAlarmTest.Text);
            ShowBZoneErrorWindow(nModelDefine);
            BzoneAlarmHappened(nModelDefine);
        }

        /// <summary>
        /// Reconnects only when the AZone channel reports that it is disconnected, so a click while
        /// connected does nothing.
        /// </summary>
        private void btnAZoneConnectStatus_Click(object sender, RoutedEventArgs e)
        {

            if (ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].IsConnected)
            {
                return;
            }
            else
            {
                ModbusManager.Connect((int)MODBUSTest.BasePage.ModelType.AZone, 192, 168, 5, 20);
            }
        }

        /// <summary>
        /// Connects the BZone channel slot to the same fixed address, with no check of its current
        /// state.
        /// </summary>
        private void btnBZoneConnectStatus_Click(object sender, RoutedEventArgs e)
        {
            ModbusManager.Connect((int)MODBUSTest.BasePage.ModelType.BZone, 192, 168, 5, 20);
        }

        /// <summary>
        /// Same XML export as ScreenManager_SaveEventCallback, but the path is not added to the
        /// file history.
        /// </summary>
        private void btnSaveFile_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "PCR|*.pcr";
            sfd.Title = "Save PCR File";
            sfd.ShowDialog();

            XmlDocument xmlDoc = new XmlDocument();
            XmlElement SettingEle = xmlDoc.CreateElement("Settings");

            if (sfd.FileName == "")
                return;

            if (m_aZone != null)
            {
                XmlElement aZoneEle = m_aZone.CollectAZoneSetting(xmlDoc);
                SettingEle.AppendChild(aZoneEle);
            }

            if (m_bZone != null)
            {
                XmlElement bZoneEle = m_bZone.CollectBZoneSetting(xmlDoc);
                SettingEle.AppendChild(bZoneEle);
            }

            xmlDoc.AppendChild(SettingEle);
            xmlDoc.Save(sfd.FileName);
        }

        /// <summary>
        /// Both zone pages read their part from the same .pcr file, and the path is then moved into
        /// the file history.
        /// </summary>
        private void LoadFile(string szFilePath)
        {
            m_aZone.LoadAZoneSetting(szFilePath);
            m_bZone.LoadBZoneSetting(szFilePath);
            FileManager.UpdateFileHistory(szFilePath);
        }

        /// <summary>
        /// Clears both zone pages and sets the shared sample data to null. Code that reads
        /// SampleDatas or Members afterwards has to handle null until new data is loaded.
        /// </summary>
        private void ClearAllSettings()
        {
            m_aZone.ClearAZoneSettings();
            m_bZone.ClearBZoneSettings();
            AzoneReport.SampleDatas = null;
            SampleSourceData.Members = null;
        }

        /// <summary>
        /// Each of the six navigation items gets the highlight fill, the "At" image and the accent
        /// text colour when it matches the argument, and the plain style otherwise. Exactly one
        /// item ends up highlighted. Export Report is not part of this set.
        /// </summary>
        private void UpdateCurrentSelectPage(CurrentSelectPage currentSelectPage)
        {
            //Highlight current page icon panel

            homePanel.Fill = currentSelectPage == CurrentSelectPage.Home ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC")) : Brushes.White;
            homeImage.Source = currentSelectPage == CurrentSelectPage.Home ? FindResource("HomeAt") as ImageSource : FindResource("Home") as ImageSource;
            homeText.Foreground = currentSelectPage == CurrentSelectPage.Home ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF717071"));

            ReviewSettingPanel.Fill = currentSelectPage == CurrentSelectPage.ReviewSetting ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC")) : Brushes.White;
            ReviewSettingImage.Source = currentSelectPage == CurrentSelectPage.ReviewSetting ? FindResource("ReviewSettingAt") as ImageSource : FindResource("ReviewSetting") as ImageSource;
            ReviewSettingText.Foreground = currentSelectPage == CurrentSelectPage.ReviewSetting ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF717071"));

            LoadFilePanel.Fill = currentSelectPage == CurrentSelectPage.LoadFile ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC")) : Brushes.White;
            LoadFileImage.Source = currentSelectPage == CurrentSelectPage.LoadFile ? FindResource("LoadFileAt") as ImageSource : FindResource("LoadFile") as ImageSource;
            LoadFileText.Foreground = currentSelectPage == CurrentSelectPage.LoadFile ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF717071"));

            SettingPanel.Fill = currentSelectPage == CurrentSelectPage.Setting ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC")) : Brushes.White;
            SettingImage.Source = currentSelectPage == CurrentSelectPage.Setting ? FindResource("SettingAt") as ImageSource : FindResource("Setting") as ImageSource;
            SettingText.Foreground = currentSelectPage == CurrentSelectPage.Setting ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF717071"));

            ViewManualPanel.Fill = currentSelectPage == CurrentSelectPage.ViewManual ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC")) : Brushes.White;
            ViewManualImage.Source = currentSelectPage == CurrentSelectPage.ViewManual ? FindResource("ViewManualAt") as ImageSource : FindResource("ViewManual") as ImageSource;
            ViewManualText.Foreground = currentSelectPage == CurrentSelectPage.ViewManual ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF717071"));

            ViewReport.Fill = currentSelectPage == CurrentSelectPage.ViewReport ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC")) : Brushes.White;
            ViewReportImage.Source = currentSelectPage == CurrentSelectPage.ViewReport ? FindResource("ViewReportAt") as ImageSource : FindResource("ViewReport") as ImageSource;
            ViewReportText.Foreground = currentSelectPage == CurrentSelectPage.ViewReport ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF717071"));

            m_CurrentSelectPage = currentSelectPage;
        }

        /// <summary>
        /// Full return to the start: the finished flag is cleared, Home is highlighted, both zones'
        /// settings are wiped, the home page is shown, and the PLC alarm reset and E-stop release
        /// are written.
        /// </summary>
        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            ProcessMonitor.isAllFinished = false;
            UpdateCurrentSelectPage(CurrentSelectPage.Home);
            ClearAllSettings();
            SwitchToHome();
            UpdateCurrentPageName("Home");
            Reset();
        }

        private void btnHome_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            homeImage.Source = FindResource("HomeAt") as ImageSource;
            homeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC"));
        }

        /// <summary>
        /// The selected item keeps its hover look, so moving the mouse away does not un-highlight
        /// it.
        /// </summary>
        private void btnHome_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_CurrentSelectPage == CurrentSelectPage.Home)
            {
                return;
            }

            homeImage.Source = FindResource("Home") as ImageSource;
            homeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF717071"));
        }

        /// <summary>
        /// Marks Review Setting as selected but shows the home page and labels it Home. Unlike
        /// Home, it keeps the current settings and writes nothing to the PLC.
        /// </summary>
        private void btnReviewSetting_Click(object sender, RoutedEventArgs e)
        {
            UpdateCurrentSelectPage(CurrentSelectPage.ReviewSetting);
            SwitchToHome();
            UpdateCurrentPageName("Home");
        }

        private void btnReviewSetting_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ReviewSettingImage.Source = FindResource("ReviewSettingAt") as ImageSource;
            ReviewSettingText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC"));
        }

        private void btnReviewSetting_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_CurrentSelectPage == CurrentSelectPage.ReviewSetting)
            {
                return;
            }

            ReviewSettingImage.Source = FindResource("ReviewSetting") as ImageSource;
            ReviewSettingText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF717071"));
        }

        /// <summary>
        /// The highlight moves to Load File before the dialog opens, so it stays there even when
        /// the dialog is cancelled.
        /// </summary>
        private void btnLoadFile_Click(object sender, RoutedEventArgs e)
        {
            UpdateCurrentSelectPage(CurrentSelectPage.LoadFile);

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "PCR|*.pcr";
            ofd.Title = "Open PCR File";
            ofd.ShowDialog();

            if (ofd.FileName == "")
                return;

            LoadFile(ofd.FileName);
        }

        private void btnLoadFile_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LoadFileImage.Source = FindResource("LoadFileAt") as ImageSource;
            LoadFileText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC"));
        }

        private void btnLoadFile_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_CurrentSelectPage == CurrentSelectPage.LoadFile)
            {
                return;
            }

            LoadFileImage.Source = FindResource("LoadFile") as ImageSource;
            LoadFileText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF717071"));
        }

        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            UpdateCurrentSelectPage(CurrentSelectPage.Setting);
            ScreenManager.ToSettingPage();
            UpdateCurrentPageName("Setting");
        }

        private void btnSetting_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            SettingImage.Source = FindResource("SettingAt") as ImageSource;
            SettingText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC"));
        }

        private void btnSetting_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_CurrentSelectPage == CurrentSelectPage.Setting)
            {
                return;
            }

            SettingImage.Source = FindResource("Setting") as ImageSource;
            SettingText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF717071"));
        }

        private void btnViewManual_Click(object sender, RoutedEventArgs e)
        {
            UpdateCurrentSelectPage(CurrentSelectPage.ViewManual);
            ScreenManager.ToViewMaunal();
            UpdateCurrentPageName("View Manual");
        }

        private void btnViewManual_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ViewManualImage.Source = FindResource("ViewManualAt") as ImageSource;
            ViewManualText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC"));
        }

        private void btnViewManual_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_CurrentSelectPage == CurrentSelectPage.ViewManual)
            {
                return;
            }

            ViewManualImage.Source = FindResource("ViewManual") as ImageSource;
            ViewManualText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF717071"));
        }

        /// <summary>
        /// The highlight moves only after a file is picked. The CSV title cell picks the report
        /// type. The two tests are separate, so a title containing neither marker switches no page,
        /// although the label still changes to View Report.
        /// </summary>
        private void btnViewReport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "CSV|*.csv";
            ofd.Title = "Open CSV File";
            ofd.ShowDialog();

            if (ofd.FileName == "")
                return;

            UpdateCurrentSelectPage(CurrentSelectPage.ViewReport);

            CSVTool.OpenFile(ofd.FileName);
            if (CSVTool.GetCell(BzoneReport.Title).IndexOf("IXTETOR A Zone Report") != -1)
            {
                ScreenManager.ToAZoneReport(ofd.FileName);
            }

            if (CSVTool.GetCell(BzoneReport.Title).IndexOf("IXTETOR B Zone Run Report") != -1)
            {
                ScreenManager.ToBZoneFinalReport(ofd.FileName);
            }


            UpdateCurrentPageName("View Report");

        }

        private void btnViewReport_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ViewReportImage.Source = FindResource("ViewReportAt") as ImageSource;
            ViewReportText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC"));
        }

        private void btnViewReport_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_CurrentSelectPage == CurrentSelectPage.ViewReport)
            {
                return;
            }

            ViewReportImage.Source = FindResource("ViewReport") as ImageSource;
            ViewReportText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF717071"));
        }

        /// <summary>
        /// Starts the export tool from the working directory. WaitForExit runs on the UI thread, so
        /// this window does not respond until the tool closes.
        /// </summary>
        private void btnExportReport_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.ProcessStartInfo StartInfo = new System.Diagnostics.ProcessStartInfo("ExportFile.exe");
            System.Diagnostics.Process proc = System.Diagnostics.Process.Start(StartInfo);
            proc.WaitForExit();
        }

        private void btnExportReport_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ExportReportImage.Source = FindResource("ExportReportAt") as ImageSource;
            ExportReportText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5D82BC"));
        }

        /// <summary>
        /// Export Report has no selected state, so leaving it always restores the plain style.
        /// </summary>
        private void btnExportReport_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ExportReportImage.Source = FindResource("ExportReport") as ImageSource;
            ExportReportText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF717071"));
        }

        /// <summary>
        /// Keeps the window at 16:9. For example, a width change to 1600 sets the height to 1600 *
        /// 1080 / 1920 = 900. The values are doubles, so nothing is truncated, and the follow-up
        /// event gives a matching width that changes nothing further.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged) Height = Width * 1080 / 1920;
            if (e.HeightChanged) Width = Height * 1920 / 1080;
        }

        /// <summary>
        /// Test hook that feeds fixed addresses into DoorStatusUpdate as open. Only addresses equal
        /// to one of the four M_Address cases change an icon, and the combined door state is
        /// recomputed after each call.
        /// </summary>
        private void BtnTestDoor_Click(object sender, RoutedEventArgs e)
        {
            DoorStatusUpdate(7016, false);
            DoorStatusUpdate(7040, false);
            DoorStatusUpdate(7042, false);
            DoorStatusUpdate(7041, false);
        }

        /// <summary>
        /// Same four addresses reported as closed. Once all four sensor flags are true, the monitor
        /// pages receive a single closed notification.
        /// </summary>
        private void BtnTestDoorClosed_Click(object sender, RoutedEventArgs e)
        {
            DoorStatusUpdate(7016, true);
            DoorStatusUpdate(7040, true);
            DoorStatusUpdate(7042, true);
            DoorStatusUpdate(7041, true);
        }

        /// <summary>
        /// Clicking the logo image runs the same PLC reset as the Reset button.
        /// </summary>
        private void imgIXTETOR_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Reset();
        }

        /// <summary>
        /// Sets ALARM_RESET, clears E_STOP, then reads E_STOP back, so the E-stop button shows what
        /// the PLC actually holds rather than what was written.
        /// </summary>
        private void Reset()
        {
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].WriteMValue((int)DeviceChannel.M_Address.ALARM_RESET, true);
            ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].WriteMValue((int)DeviceChannel.M_Address.E_STOP, false);
            bool nEstop = ModbusManager.modbusChannels[(int)MODBUSTest.BasePage.ModelType.AZone].ReadMValue((int)DeviceChannel.M_Address.E_STOP, 1)[0];

            if (nEstop) //調整Estop狀態  
            {
                EstopImage.Source = FindResource("EstopOn") as ImageSource;
                EstopText.Foreground = Brushes.White;
                btnEStop.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF960000");
            }
            else
            {
                EstopImage.Source = FindResource("EstopOff") as ImageSource;
                EstopText.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF960000");
                btnEStop.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDDDDDD");
            }
        }



        /// <summary>
        /// Asks Windows for the hardware address behind an IPv4 address through ARP.
        /// GetAddressBytes gives the bytes in network order, and BitConverter packs them as-is,
        /// which is the form SendARP takes. The result is lowercase hex pairs joined by colons, for
        /// example bytes 0A 1B 2C 3D 4E 5F become "0a:1b:2c:3d:4e:5f". A non-zero return code
        /// yields the "(NO ARP result)" text instead.
        /// </summary>
        private string GetMacAddress(string ipAddress)
        {
            // IPAddress.Parse throws on text that is not an address, which can come from the PlcIp
            // setting.
            IPAddress address = IPAddress.Parse(ipAddress);
            int intAddress = BitConverter.ToInt32(address.GetAddressBytes(), 0);
            byte[] macAddr = new byte[6];
            uint macAddrLen = (uint)macAddr.Length;
            if (SendARP(intAddress, 0, macAddr, ref macAddrLen) != 0)
            {
                return "(NO ARP result)";
            }
            // Only the byte count that SendARP reports is formatted, which may be less than the
            // six-byte buffer.
            string[] str = new string[(int)macAddrLen];
            for (int i = 0; i < macAddrLen; i++)
            {
                str[i] = macAddr[i].ToString("x2");
            }
            return string.Join(":", str);
        }

        /// <summary>
        /// The Reset button has no selected state, so its hover style is applied on enter and fully
        /// restored on leave.
        /// </summary>
        private void btnReset_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ResetImage.Source = FindResource("ResetAt") as ImageSource;
            ResetText.Foreground = Brushes.White;
            btnReset.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00A99C"));
        }

        private void btnReset_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ResetImage.Source = FindResource("Reset") as ImageSource;
            ResetText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00A99C"));
            btnReset.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFDDDDDD"));
        }
    }
}
