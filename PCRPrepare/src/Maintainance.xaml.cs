/*
 * Code-behind for the maintenance page: each button either calls a ScreenManager navigation method
 * or shows or hides an overlay canvas. On load, the mechanical-setting button is shown only for
 * two user names taken from SystemEnviroment.UserName. That button opens the RD canvas, whose
 * A-zone and B-zone buttons hide it and navigate with true. The advanced button reveals a password
 * box, and a matching entry opens the user RD canvas, whose buttons hide it and navigate with
 * false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PCRPrepare
{
    /// <summary>
    /// Maintainance.xaml 的交互逻辑
    /// </summary>
    public partial class Maintainance : Page
    {
        public Maintainance()
        {
            InitializeComponent();
        }

        private void btnBackToSetting_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToSettingPage();
        }

        private void btnUVSterilization_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToUVSterilization();
        }

        private void btnReplaceORing_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToOringReplace();
        }

        private void btnAlarmHistory_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToAlarmHistory();
        }

        private void btnCleanNeedle_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToCleanNeedle();
        }

        private void btnMotorTest_Click(object sender, RoutedEventArgs e)
        {           
            ScreenManager.ToMotorTest();
        }

        private void btnHeaterTest_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToHeaterTest();
        }

        private void btnPistonTest_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToPistonTest();
        }

        private void btn_MechanicalSetting_Click(object sender, RoutedEventArgs e)
        {
            // The canvas stays visible until one of its zone buttons hides it, because no other
            // handler on this page hides it.
            CanvasRDPage.Visibility = Visibility.Visible;
        }

        private void btnToAZoneRD_Click(object sender, RoutedEventArgs e)
        {
            CanvasRDPage.Visibility = Visibility.Hidden;
            // The overlay is hidden before navigating so it is not left open on this page
            // instance; true marks entry from the mechanical-setting canvas, while the
            // password-gated canvas passes false.
            ScreenManager.ToRDPage(true);
        }

        private void btnToBZoneRD_Click(object sender, RoutedEventArgs e)
        {
            CanvasRDPage.Visibility = Visibility.Hidden;
            ScreenManager.ToBZoneRDPage(true);
        }

        private void btnToAZoneUserRD_Click(object sender, RoutedEventArgs e)
        {
            CanvasUserRDPage.Visibility = Visibility.Hidden;
            ScreenManager.ToRDPage(false);
        }

        private void btnToBZoneUserRD_Click(object sender, RoutedEventArgs e)
        {
            CanvasUserRDPage.Visibility = Visibility.Hidden;
            ScreenManager.ToBZoneRDPage(false);
        }

        private void btnIOTable_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToIOTable();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // "vender" and "Demo" fall through to default, so every name other than the two
            // engineer accounts hides the button, including unknown names.
            switch (SystemEnviroment.UserName)
            {
                case "EngineerA":
                case "EngineerB":
                    {
                        btn_MechanicalSetting.Visibility = Visibility.Visible;
                        break;
                    }
                case "vender":
                case "Demo":
                default:
                    {
                        btn_MechanicalSetting.Visibility = Visibility.Hidden;
                        break;
                    }
            }
        }

        private void btnAdvanced_Click(object sender, RoutedEventArgs e)
        {
            tbxPassword.Visibility = Visibility.Visible;
        }

        private void passwordBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return submits; other keys pass through so typing continues normally.
            if (e.Key != Key.Return) return;

            // The box is hidden whether or not the entry matches, so a failed attempt needs the
            // advanced button again.
            tbxPassword.Visibility = Visibility.Hidden;

            if (passwordBox1.Password != "5987")
            {
                // The field is cleared on both paths so the entered text is not shown the next
                // time the box is revealed.
                passwordBox1.Password = "";
                MessageBox.Show("Password Error");
            }
            else
            {
                passwordBox1.Password = "";
                CanvasUserRDPage.Visibility = Visibility.Visible;
            }         
        }

        /// <summary>
        /// Performs the same check as the KeyDown handler for a confirm-button press, so any change
        /// to the password test must be made in both.
        /// </summary>
        private void btnPasswordEnter(object sender, RoutedEventArgs e)
        {
            tbxPassword.Visibility = Visibility.Hidden;

            if (passwordBox1.Password != "5987")
            {
                passwordBox1.Password = "";
                MessageBox.Show("Password Error");
            }
            else
            {
                passwordBox1.Password = "";
                CanvasUserRDPage.Visibility = Visibility.Visible;
            }
        }
    }
}
