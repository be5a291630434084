// Stand-in for Microsoft.International.Converters.PinYinConverter (not served): gives the initial letter of a GB2312 level-1 character, table-free.
using System;
using System.Collections.ObjectModel;
using System.Text;

namespace Microsoft.International.Converters.PinYinConverter
{
    /// <summary>
    /// Level-1 characters of GB2312 (0xB0A1-0xD7F9) are ordered by their reading, so the code
    /// alone tells the initial letter. A reading is that letter followed by the neutral tone
    /// digit 5; full spellings are not known to this stand-in.
    /// </summary>
    public class ChineseChar
    {
        // First GB2312 code of each initial letter, A to Z (I, U and V start no reading).
        private static readonly int[] letterStarts =
        {
            0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, -1, 0xBBF7,
            0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA,
            -1, -1, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1,
        };

        private const int LevelOneEnd = 0xD7F9;

        private static Encoding gb2312;

        private readonly ReadOnlyCollection<string> pinyins;

        public ChineseChar(char ch)
        {
            char letter = GetInitial(ch);
            if (letter == '\0')
                throw new NotSupportedException("Not a GB2312 level-1 character: " + ch);
            pinyins = new ReadOnlyCollection<string>(new[] { letter + "5" });
        }

        public ReadOnlyCollection<string> Pinyins
        {
            get { return pinyins; }
        }

        public static bool IsValidChar(char ch)
        {
            return GetInitial(ch) != '\0';
        }

        private static char GetInitial(char ch)
        {
            if (ch < 0x4E00 || ch > 0x9FFF)
                return '\0';
            if (gb2312 == null)
                gb2312 = Encoding.GetEncoding(936);
            byte[] bytes = gb2312.GetBytes(new[] { ch });
            if (bytes.Length != 2)
                return '\0';
            int code = bytes[0] << 8 | bytes[1];
            if (code < letterStarts[0] || code > LevelOneEnd)
                return '\0';
            char result = '\0';
            for (int i = 0; i < letterStarts.Length; i++)
            {
                if (letterStarts[i] >= 0 && code >= letterStarts[i])
                    result = (char)('A' + i);
            }
            return result;
        }
    }
}
