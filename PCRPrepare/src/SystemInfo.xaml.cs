/*
 * Page that, when loaded, fills its labels with device information read over Modbus channel 0,
 * plus the program version from the application's config file. Its back button returns to the
 * settings page.
 */
using System.Windows;
using System.Windows.Controls;

namespace PCRPrepare
{
    /// <summary>
    /// SystemInfo.xaml 的交互逻辑
    /// </summary>
    public partial class SystemInfo : Page
    {
        public SystemInfo()
        {
            InitializeComponent();
        }
        #region 响应函数
        private void btnBackToSetting_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToSettingPage();//返回设置界面
        }
        #endregion

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // All reads run on the UI thread during load and are outside the try block below, so
            // an exception from any read leaves the handler before the version label is set.
            lblAZonePLCVersion.Content = MODBUSTest.ModbusManager.modbusChannels[0].ReadStringFromD(7500, 10);
            lblSerialNumber.Content = MODBUSTest.ModbusManager.modbusChannels[0].ReadStringFromD(1480, 10);
            // Each counter is divided by 60 before display: 150 becomes 2 if ReadParam returns an
            // integer type, or 2.5 if it returns a floating type.
            lblPowerOnTime.Content = MODBUSTest.ModbusManager.modbusChannels[0].ReadParam(94) / 60;
            lblUVTime.Content = MODBUSTest.ModbusManager.modbusChannels[0].ReadParam(96) / 60;
            lblD2Time.Content = MODBUSTest.ModbusManager.modbusChannels[0].ReadParam(7498) / 60;
            lblBVTime.Content = MODBUSTest.ModbusManager.modbusChannels[0].ReadParam(164) / 60;
            lblOpticsVersion.Content = MODBUSTest.ModbusManager.modbusChannels[0].ReadStringFromD(7510, 20);
            lblPressureVersion.Content = MODBUSTest.ModbusManager.modbusChannels[0].ReadStringFromD(430, 5);
            try
            {
                // The AppSettings indexer returns null for a missing key, so ToString throws and
                // the empty catch leaves the label unchanged.
                lblProgramVersion.Content = System.Configuration.ConfigurationManager.AppSettings["ProgramVersion"].ToString();
            }
            catch
            {

            }
        }
    }
}
