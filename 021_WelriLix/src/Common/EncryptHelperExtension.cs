using System;
using System.Security.Cryptography;
using System.Text;

namespace WelriLix.Common
{
    /// <summary>
    /// EncryptHelper (WelriLix.Common) has Encode but not its inverse, which the saved-login config
    /// reads back with; once EncryptHelper holds a Decode of its own, that one is called instead.
    /// </summary>
    public static class EncryptHelperExtension
    {
        /// <summary>
        /// DES解密，与EncryptHelper.Encode相反（密钥的前8个字节同时作向量，输入为Base64）
        /// </summary>
        public static string Decode(this EncryptHelper helper, string data, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key.PadRight(8).Substring(0, 8));
            using (var des = new DESCryptoServiceProvider())
            using (ICryptoTransform decryptor = des.CreateDecryptor(keyBytes, keyBytes))
            {
                byte[] input = Convert.FromBase64String(data);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(input, 0, input.Length));
            }
        }
    }
}
