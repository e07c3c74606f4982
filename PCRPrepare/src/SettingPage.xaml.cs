/*
 * Settings menu page with three buttons: system info, eject tip and maintenance. Each button swaps
 * its icon between a normal and a hover image resource as the mouse enters and leaves, and a click
 * hands navigation to ScreenManager. All three buttons follow the same pattern, where the resource
 * key with the "At" suffix is the hover image and the plain key is the normal one. The page keeps
 * no state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace PCRPrepare
{
    /// <summary>
    /// SettingPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingPage : Page
    {
        public SettingPage()
        {
            InitializeComponent();
        }
        #region 鼠标进入，离开事件
        private void btnSystem_MouseEnter(object sender, MouseEventArgs e)
        {
            // FindResource throws if the key cannot be found, and the "as" cast yields null, which
            // clears the image, if the resource is not an ImageSource.
            SystemImage.Source = FindResource("SystemAt") as ImageSource;
        }
        private void btnSystem_MouseLeave(object sender, MouseEventArgs e)
        {
            // Sets the plain key so that leaving undoes the image set on enter.
            SystemImage.Source = FindResource("System") as ImageSource;
        }
        private void btnEjectTip_MouseEnter(object sender, MouseEventArgs e)
        {
            EjectTipImage.Source = FindResource("EjectTipAt") as ImageSource;
        }
        private void btnEjectTip_MouseLeave(object sender, MouseEventArgs e)
        {
            EjectTipImage.Source = FindResource("EjectTip") as ImageSource;
        }
        private void btnMaintainance_MouseEnter(object sender, MouseEventArgs e)
        {
            MaintainanceImage.Source = FindResource("MaintainanceAt") as ImageSource;
        }
        private void btnMaintainance_MouseLeave(object sender, MouseEventArgs e)
        {
            MaintainanceImage.Source = FindResource("Maintainance") as ImageSource;
        }
        #endregion
        #region 按钮响应事件
        /// <summary>
        /// 系统信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSystem_Click(object sender, RoutedEventArgs e)
        {
            // Moving between screens is left entirely to ScreenManager.
            ScreenManager.ToSystemInfo();
        }
        /// <summary>
        /// 弹枪管理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEjectTip_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToEjectTip();
        }
        /// <summary>
        /// 维护保养
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMaintainance_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToMaintain();
        }
        #endregion
    }
}
