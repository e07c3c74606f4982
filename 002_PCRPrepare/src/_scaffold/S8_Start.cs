// SCAFFOLD (temporary, replaced by the issue-8 owner)
namespace PCRPrepare
{
    public static class SystemEnviroment
    {
        public static string UserName; public static string MacAddress; public static bool isManualEnable, isAgentKitEnable, isAutoModeEnable;
        public static void GetAuthorities() { }
    }
    public class PasswordAuthority : System.Windows.Window { }
    public class ViewManualPage : System.Windows.Controls.Page { }
    public class IOTable : System.Windows.Controls.Page { }
    public class App : System.Windows.Application { [System.STAThread] public static void Main() { new App().Run(new LogIn()); } }
}
namespace MODBUSTest { public class BasePage { public enum ModelType { AZone = 0, BZone = 1 } } }
namespace PCRPrepare.Properties
{
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default { get; } = new Settings();
        public string UserName { get; set; } public bool RemenberMe { get; set; }
    }
}
