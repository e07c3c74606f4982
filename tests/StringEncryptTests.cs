// StringEncrypt, the program's own .rsp/.prm file format: text comes back as written, and input that is not
// the format is refused rather than read as something else.
using System;
using System.Security.Cryptography;
using Xunit;

namespace PCRPrepare.Tests
{
    public class StringEncryptTests
    {
        [Fact]
        public void TextComesBackAsWritten()
        {
            string text = "Code No\r\n1001\r\n樣本 Sample Volume\r\n200\r\n";
            string file = StringEncrypt.aesEncryptBase64(text);
            Assert.DoesNotContain("Sample", file);
            Assert.Equal(text, StringEncrypt.aesDecryptBase64(file));
        }

        [Fact]
        public void InputNotInTheFormatIsRefused()
        {
            Assert.Throws<FormatException>(() => StringEncrypt.aesDecryptBase64("Display(\"plain text\")"));
            Assert.ThrowsAny<CryptographicException>(() => StringEncrypt.aesDecryptBase64(Convert.ToBase64String(new byte[16])));
        }
    }
}
