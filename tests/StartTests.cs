// Start: the shipped account file opens LogIn with no file accounts; Home's start reads the kit
// authority file as BZoneRDPage writes it.
using System;
using System.IO;
using System.Text;
using Xunit;

namespace PCRPrepare.Tests
{
    public class StartTests
    {
        [Fact]
        public void ShippedAccountFileHoldsNoAccounts()
        {
            // The shipped account file is read as Big5 and then decrypted; splitting on CRLF and
            // dropping empty entries lets a file of blank lines still count as holding no
            // accounts.
            string text = StringEncrypt.aesDecryptBase64(File.ReadAllText(@"Authority\Authority.prm", Encoding.GetEncoding("big5")));
            Assert.Empty(text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void GetAuthoritiesReadsWhatBZoneRDPageWrites()
        {
            // GetTempFileName creates an empty file that the write below replaces, and the finally
            // block removes it even when an assertion fails.
            string path = Path.GetTempFileName();
            try
            {
                // Lines are separated by a bare "\n"; the two brand lines after the KitMode lines,
                // one name with a space, are expected as KitAuthority entries in file order.
                File.WriteAllText(path, StringEncrypt.aesEncryptBase64(
                    "KitMode:Manual=True\nKitMode:AgentKit=False\nKitMode:Automatic=True\nBrandA=True\nBrand B=False"));
                SystemEnviroment.GetAuthorities(path);

                Assert.True(SystemEnviroment.isManualEnable);
                Assert.False(SystemEnviroment.isAgentKitEnable);
                Assert.True(SystemEnviroment.isAutoModeEnable);
                Assert.Equal(2, KitManager.KitAuthority.Count);
                Assert.Equal("Brand B", KitManager.KitAuthority[1].KitBrand);
                Assert.True(KitManager.KitAuthority[0].IsAuthorityEnable);
                Assert.False(KitManager.KitAuthority[1].IsAuthorityEnable);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
