using System;
using System.IO;

namespace PCRPrepare
{
    /// <summary>
    /// Who is logged in, this PC's ARP answer for the controller (set by Home), and the kit modes
    /// and kit brands enabled by Authority\KitAuthority.prm.
    /// </summary>
    public static class SystemEnviroment
    {
        public static string UserName;
        public static string MacAddress;
        public static bool isManualEnable;
        public static bool isAgentKitEnable;
        public static bool isAutoModeEnable;

        /// <summary>
        /// Reads the file as BZoneRDPage.btn_WriteKitAuthority_Click writes it: AES/Base64 text of
        /// "KitMode:Manual=True", "KitMode:AgentKit=..", "KitMode:Automatic=.." and then one
        /// "Brand=True/False" line per kit, joined with "\n". The brand lines replace
        /// KitManager.KitAuthority. Without the file nothing changes.
        /// </summary>
        public static void GetAuthorities(string szPath = "Authority\\KitAuthority.prm")
        {
            if (!File.Exists(szPath))
            {
                return;
            }
            string szText;
            using (StreamReader reader = new StreamReader(szPath))
            {
                szText = StringEncrypt.aesDecryptBase64(reader.ReadToEnd());
            }

            KitManager.KitAuthority.Clear();
            foreach (string szLine in szText.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int nSplit = szLine.LastIndexOf('=');
                string szName = szLine.Substring(0, nSplit);
                bool isEnable;
                bool.TryParse(szLine.Substring(nSplit + 1), out isEnable);
                switch (szName)
                {
                    case "KitMode:Manual": isManualEnable = isEnable; break;
                    case "KitMode:AgentKit": isAgentKitEnable = isEnable; break;
                    case "KitMode:Automatic": isAutoModeEnable = isEnable; break;
                    default: KitManager.KitAuthority.Add(new KitAuthority() { KitBrand = szName, IsAuthorityEnable = isEnable }); break;
                }
            }
        }
    }
}
