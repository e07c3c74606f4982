using System;
using System.Security.Cryptography;
using System.Text;

namespace PCRPrepare
{
    /// <summary>
    /// The program's own file format for every .rsp/.prm file: AES (CBC, PKCS7) with the program's key,
    /// the cipher text written as Base64.
    /// </summary>
    public static class StringEncrypt
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("PCRPrepare-Recipe-Key-2016-AES32");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("PCRPrepare-IV-16");

        public static string aesEncryptBase64(string szSource)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Key, IV))
            {
                byte[] data = Encoding.UTF8.GetBytes(szSource);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string aesDecryptBase64(string szEncrypted)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(Key, IV))
            {
                byte[] data = Convert.FromBase64String(szEncrypted);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
