/*
 * Produces a four-character verification code as a list of one-character strings, each drawn from
 * the digits 0-9 and the letters A-Z. GetCode pulls four random 32-bit values from the
 * cryptographic generator, reduces each to an index from 0 to 35 with a modulus, and hands it to
 * ValCode, which maps that index to its character. No state carries from one call to the next.
 */
namespace WelriLix.Common
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Static helper; callers use GetCode and need no instance.
    /// </summary>
    public class GetValidateCode
    {
        /// <summary>
        /// 验证码存储数组
        /// </summary>
        private static List<string> validateCode = new List<string>();
        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <returns>返回验证码</returns>
        public static List<string> GetCode()
        {
            // Each call builds its own list, so a list returned earlier does not change.
            List<string> validateCode = new List<string>();
            // The generator is created per call and disposed by the using block once the four
            // values are drawn.
            using (RNGCryptoServiceProvider random = new RNGCryptoServiceProvider())
            {
                // The same four-byte buffer is refilled on each pass, which is exactly the width
                // BitConverter.ToUInt32 reads.
                byte[] buffer = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    random.GetBytes(buffer);
                    // The unsigned value is reduced modulo 36 before the cast, so the index is
                    // always in 0-35 and never negative; for example a draw of 1000 gives 1000 %
                    // 36 = 28, which ValCode turns into "S".
                    validateCode.Add(ValCode((int)(BitConverter.ToUInt32(buffer, 0) % 36)));
                }
            }
            // Always exactly four entries, each a single character.
            return validateCode;
        }

        /// <summary>
        /// 获取对应随机数的数值
        /// </summary>
        /// <param name="num">0-35</param>
        /// <returns>返回验证码数字</returns>
        private static string ValCode(int num)
        {
            string val = "";
            // Index 0-9 maps to the matching digit and 10-35 to A-Z in order, so 10 is "A", 12 is
            // "C" and 35 is "Z".
            switch (num)
            {
                case 0:
                    val = "0";
                    break;
                case 1:
                    val = "1";
                    break;
                case 2:
                    val = "2";
                    break;
                case 3:
                    val = "3";
                    break;
                case 4:
                    val = "4";
                    break;
                case 5:
                    val = "5";
                    break;
                case 6:
                    val = "6";
                    break;
                case 7:
                    val = "7";
                    break;
                case 8:
                    val = "8";
                    break;
                case 9:
                    val = "9";
                    break;
                case 10:
                    val = "A";
                    break;
                case 11:
                    val = "B";
                    break;
                case 12:
                    val = "C";
                    break;
                case 13:
                    val = "D";
                    break;
                case 14:
                    val = "E";
                    break;
                case 15:
                    val = "F";
                    break;
                case 16:
                    val = "G";
                    break;
                case 17:
                    val = "H";
                    break;
                case 18:
                    val = "I";
                    break;
                case 19:
                    val = "J";
                    break;
                case 20:
                    val = "K";
                    break;
                case 21:
                    val = "L";
                    break;
                case 22:
                    val = "M";
                    break;
                case 23:
                    val = "N";
                    break;
                case 24:
                    val = "O";
                    break;
                case 25:
                    val = "P";
                    break;
                case 26:
                    val = "Q";
                    break;
                case 27:
                    val = "R";
                    break;
                case 28:
                    val = "S";
                    break;
                case 29:
                    val = "T";
                    break;
                case 30:
                    val = "U";
                    break;
                case 31:
                    val = "V";
                    break;
                case 32:
                    val = "W";
                    break;
                case 33:
                    val = "X";
                    break;
                case 34:
                    val = "Y";
                    break;
                case 35:
                    val = "Z";
                    break;
                // A value outside 0-35 leaves val empty, so the method returns "" instead of
                // throwing; GetCode never passes such a value.
                default:
                    break;
            }
            return val;
        }
    }
}
