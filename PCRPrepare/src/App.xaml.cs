using System.Windows;

namespace PCRPrepare
{
    /// <summary>
    /// Opens LogIn first (shown from code, as App.xaml sits in src\ beside it) and holds the image
    /// resources the pages look up.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new LogIn().Show();
        }
    }
}
