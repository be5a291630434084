using System;
using System.Windows.Media;

namespace WelriLix
{
    /// <summary>
    /// 颜色兑换
    /// Ff640000: 表示不透明度的00-ff, 以及格式： aRGB都位于一个8位的16进制中;
    /// </summary>
    public class ColorConvert
    {
        /// <summary>
        /// 颜色兑换
        /// </summary>
        /// <param name="v">aRGB都位于一个8位的16进制中,其中透明度不起作用;长度为8;format: *******</param>
        /// <returns></returns>
        public static Color ParseAbgrColor(string v)
        {
            // Strings shorter than eight characters fall back to opaque black instead of indexing
            // past the end.
            if (v.Length < 8) return Color.FromArgb(255, 0, 0, 0);//默认黑色

            return Color.FromArgb((byte)(16 * HexToI(v[0]) + HexToI(v[1])),//透明度
                                  (byte)(16 * HexToI(v[2]) + HexToI(v[3])),//Red
                                  (byte)(16 * HexToI(v[4]) + HexToI(v[5])),//Green
                                  (byte)(16 * HexToI(v[6]) + HexToI(v[7]))//Blue
                                 );
        }
        /// <summary>
        /// 颜色兑换
        /// </summary>
        /// <param name="v">aRGB都位于一个8位的16进制中,其中透明度不起作用;长度为8;format: ********* 第1个字符为#</param>
        /// <returns></returns>
        public static Color ParseAbgrColorEx(string v)
        {
            // A nine-character value is taken as "#" plus eight digits; "#FF102030" becomes
            // "FF102030". Any other length is passed through unchanged.
            if (v.Length == 9)
            {
                string[] spt = v.Split('#');
                v = spt[1];                
            }
            return ParseAbgrColor(v);
        }
        /// <summary>
        /// 取出颜色的参数值
        /// </summary>
        /// <param name="c">出入的字符串</param>
        /// <returns></returns>
        private static int HexToI(char c)
        {
            // Hex letters are accepted in either case, so 'a' and 'A' both give 10.
            if (c >= 'a' && c <= 'f') return (c - 'a' + 10);
            if (c >= 'A' && c <= 'F') return (c - 'A' + 10);
            return (c - '0');
        }

    }
}
