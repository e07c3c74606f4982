using System;
using System.IO;
using System.Text;

namespace PCRPrepare
{
    /// <summary>
    /// Plain name and password pair with no checks; either value can be null.
    /// </summary>
    public class Authority
    {
        public string Name { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// The accounts LogIn.InitUser adds after the file's (a file account with one of these
        /// names would make LogIn throw), and the names Home exempts from its machine-ID check
        /// (D1510), which an account anyone can add must not take.
        /// </summary>
        private static readonly string[] BuiltInNames = { "vender", "ZALVOLOR", "MT168", "Demo", "service01", "service02" };

        /// <summary>
        /// Appends "name password" to the account file PasswordAuthority keeps
        /// (Authority\Authority.prm): the whole text, lines ended by CRLF, AES-encrypted to Base64,
        /// as LogIn.InitUser reads it. Refuses (false) an empty name or password, one holding a
        /// space (InitUser splits on spaces), a name LogIn already has, and a name Home exempts.
        /// </summary>
        public static bool AddAccount(string szPath, string szName, string szPassword)
        {
            if (string.IsNullOrEmpty(szName) || string.IsNullOrEmpty(szPassword) || szName.Contains(" ") || szPassword.Contains(" ")
                || Array.IndexOf(BuiltInNames, szName) != -1)
            {
                return false;
            }
            string szText = File.Exists(szPath) ? StringEncrypt.aesDecryptBase64(File.ReadAllText(szPath, Encoding.GetEncoding("big5"))) : "";
            foreach (string szLine in szText.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (szLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[0] == szName)
                {
                    return false;
                }
            }
            File.WriteAllText(szPath, StringEncrypt.aesEncryptBase64(szText + szName + " " + szPassword + "\r\n"), Encoding.GetEncoding("big5"));
            return true;
        }
    }
}
