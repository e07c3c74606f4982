/*
 * Dialog that adds a login account. Authority.AddAccount receives the typed name and password, and
 * its result decides the message shown in lblResult.
 */
using System.Windows;

namespace PCRPrepare
{
    /// <summary>
    /// Adds a login account to Authority\Authority.prm; LogIn reads the file when it is next opened.
    /// </summary>
    public partial class PasswordAuthority : Window
    {
        public PasswordAuthority()
        {
            InitializeComponent();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Only on success are the boxes cleared for the next entry; on failure they keep their
            // text so it can be corrected.
            if (Authority.AddAccount(@"Authority\Authority.prm", tbxUserName.Text, tbxPassword.Password))
            {
                lblResult.Content = "User " + tbxUserName.Text + " added";
                tbxUserName.Text = "";
                tbxPassword.Password = "";
            }
            else
            {
                lblResult.Content = "Name exists, or name/password empty or with spaces";
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
