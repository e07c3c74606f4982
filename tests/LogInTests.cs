// Set Authority → log in: the account file PasswordAuthority writes (Authority.AddAccount) is the text
// LogIn.InitUser decrypts and splits ("name password" lines ended by CRLF).
using System.IO;
using System.Text;
using Xunit;

namespace PCRPrepare.Tests
{
    public class LogInTests
    {
        [Fact]
        public void AddedAccountsAreTheLinesLogInReads()
        {
            string path = Path.GetTempFileName();
            File.Delete(path);
            try
            {
                Assert.True(Authority.AddAccount(path, "alice", "pw1"));
                Assert.True(Authority.AddAccount(path, "bob", "pw2"));
                // A name LogIn already has would make its constructor throw: refused, file unchanged.
                Assert.False(Authority.AddAccount(path, "alice", "other"));
                Assert.False(Authority.AddAccount(path, "Demo", "other"));
                // Names Home exempts from the machine-ID check: refused too.
                Assert.False(Authority.AddAccount(path, "service01", "other"));
                Assert.False(Authority.AddAccount(path, "service02", "other"));

                string text = StringEncrypt.aesDecryptBase64(File.ReadAllText(path, Encoding.GetEncoding("big5")));
                Assert.Equal("alice pw1\r\nbob pw2\r\n", text);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
