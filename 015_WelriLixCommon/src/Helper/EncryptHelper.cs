/*
 * Holds one DES provider per instance for Encode and Decode, which turn UTF-8 text into Base64 and
 * back. It also offers static MD5 hex, Base64 and RSA public-key helpers. Encode and Decode only
 * round-trip when given the same key string, because both derive the DES key from its first eight
 * characters. Dispose releases the shared provider, so neither method can be used afterwards.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace WelriLix.Common
{
    /// <summary>
    /// 加密助手类
    /// </summary>
    public class EncryptHelper : IDisposable
    {
        private readonly DESCryptoServiceProvider des = new DESCryptoServiceProvider();

        /// <summary>
        /// DES加密（密钥的前8个字节同时作向量），结果为Base64
        /// </summary>
        public string Encode(string data, string key)
        {
            // Keys are right-padded with spaces or cut to eight characters, so "abc" becomes "abc
            // " and "abcdefghij" becomes "abcdefgh". Each of those characters must encode to one
            // UTF-8 byte to give the eight-byte key DES requires, and a null key throws.
            byte[] keyBytes = Encoding.UTF8.GetBytes(key.PadRight(8).Substring(0, 8));
            using (ICryptoTransform encryptor = des.CreateEncryptor(keyBytes, keyBytes))
            {
                byte[] input = Encoding.UTF8.GetBytes(data);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(input, 0, input.Length));
            }
        }

        /// <summary>
        /// DES解密，与Encode相反（密钥的前8个字节同时作向量，输入为Base64）
        /// </summary>
        public string Decode(string data, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key.PadRight(8).Substring(0, 8));
            using (ICryptoTransform decryptor = des.CreateDecryptor(keyBytes, keyBytes))
            {
                // FromBase64String throws on non-Base64 input. A wrong key typically surfaces as a
                // padding exception from TransformFinalBlock.
                byte[] input = Convert.FromBase64String(data);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(input, 0, input.Length));
            }
        }

        public void Dispose()
        {
            des.Dispose();
        }

        /// <summary>
        /// 32位小写MD5
        /// </summary>
        public static string Md5To32Lower(string str)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Each hash byte becomes two lowercase hex digits, so the 16-byte digest yields 32
                // characters.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 32位MD5
        /// </summary>
        public static string Md5Encrypt32(string str)
        {
            return Md5To32Lower(str);
        }

        public static string Base64Encode(string str)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// RSA公钥（XML格式）加密，结果为Base64
        /// </summary>
        public static string RSAEncrypt(string data, string publicXmlKey)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicXmlKey);
                // false selects PKCS#1 v1.5 padding rather than OAEP. The XML key needs only the
                // public modulus and exponent.
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(data), false));
            }
        }
    }
}
