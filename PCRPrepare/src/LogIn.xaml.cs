/*
 * Login window that checks a user name and password against a table built from the
 * Authority\Authority.prm file plus built-in accounts, and opens the Home window for that user on
 * success. InitUser fills the table. After the authority window closes, the table is cleared and
 * rebuilt. The remember-me box saves or clears the user name in application settings, and the
 * constructor reads it back to fill in the name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO;
using System.Windows.Markup;

namespace PCRPrepare
{
    /// <summary>
    /// LogIn.xaml 的交互逻辑
    /// </summary>
    public partial class LogIn : Window
    {
        /// <summary>
        /// Maps user name to password. The default comparer makes lookups exact and case-sensitive.
        /// </summary>
        private Dictionary<string, string> m_KeyList = new Dictionary<string, string>();
        
        public LogIn()
        {
            InitializeComponent();
            InitUser();

            //设置窗体的初始位置屏幕中央
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Only the user name is restored; the password must always be typed.
            if (Properties.Settings.Default.RemenberMe)
            {
                tbxUserName.Text = Properties.Settings.Default.UserName;
                            
                cbxRememberMe.IsChecked = true;
            }
        }

        private void btnLogIn_Click(object sender, RoutedEventArgs e)
        {
            // Unknown names and wrong passwords are reported separately, and both leave the window
            // open.
            if (!m_KeyList.ContainsKey(tbxUserName.Text))
            {
                MessageBox.Show("No user data, please add a new user");
                return;
            }
            string pwd = m_KeyList[tbxUserName.Text];
            if (pwd != tbxPassword.Password)
            {
                MessageBox.Show("Password Error");
                return;
            }

            // Saving again here stores the name that actually logged in, even if the box was
            // ticked before the name was typed.
            if (cbxRememberMe.IsChecked == true)
            {
                Properties.Settings.Default.UserName = tbxUserName.Text;
                Properties.Settings.Default.RemenberMe = true;
                Properties.Settings.Default.Save();
            }

            // The Home window receives the user name and is shown before this window closes.
            Home mhome = new Home(tbxUserName.Text);
            mhome.Show();
            Close();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btn_SetAuthoroty_Click(object sender, RoutedEventArgs e)
        {
            PasswordAuthority m = new PasswordAuthority();
            // Accounts added there can log in as soon as it closes.
            m.Closed += delegate { m_KeyList.Clear(); InitUser(); };
            m.Show();
        }

        private void InitUser()
        {
            // to read password file
            StreamReader reader = new StreamReader(@"Authority\Authority.prm", Encoding.GetEncoding("big5"));
            // The file is read as big5 text, passed through StringEncrypt.aesDecryptBase64, and
            // split into non-empty CRLF lines, one account per line.
            string[] fileLines = StringEncrypt.aesDecryptBase64(reader.ReadToEnd()).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Closed here so PasswordAuthority can write the file while LogIn is open.
            reader.Close();

            foreach (string tempLine in fileLines)
            {

                Authority tempAuthority = new Authority();
                // Within a line, the first non-empty space-separated token is the name and the
                // second is the password; extra tokens are ignored. For example, "op1  pw1 x"
                // splits into "op1", "", "pw1", "x" and gives name op1 and password pw1.
                string[] tempListString = tempLine.Split(' ');

                int count = 0;
                for (int i = 0; i < tempListString.Length; i++)
                {
                    if (tempListString[i] != "")
                        count++;
                    if (tempListString[i] != "" && count == 1)
                        tempAuthority.Name = tempListString[i];
                    if (tempListString[i] != "" && count == 2)
                        tempAuthority.Password = tempListString[i];
                    
                }
                // Add throws if a name appears twice in the file.
                m_KeyList.Add(tempAuthority.Name, tempAuthority.Password);
            }

            // The built-in accounts are added after the file's entries, so a file line using one
            // of these names also makes Add throw.
            m_KeyList.Add("vender", "<VENDER_PASSWORD>");
            m_KeyList.Add("ZALVOLOR", "<SERVICE_PASSWORD>");
            m_KeyList.Add("MT168", "<MT168_PASSWORD>");
            m_KeyList.Add("Demo", "<DEMO_PASSWORD>");


        }

        private void cbxRememberMe_Checked(object sender, RoutedEventArgs e)
        {
            // The box saves whatever name is typed at the moment it is ticked.
            Properties.Settings.Default.UserName = tbxUserName.Text;
            Properties.Settings.Default.RemenberMe = true;
            Properties.Settings.Default.Save();
        }

        private void cbxRememberMe_Unchecked(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.UserName = "";
            Properties.Settings.Default.RemenberMe = false;
            Properties.Settings.Default.Save();
        }
    }
}
