/*
 * Reads one value from an INI file by scanning the whole file on each call, with no caching, so
 * later edits to the file are seen. Section and key names match case-insensitively after trimming,
 * and lines starting with ";" are skipped.
 */
using System;
using System.IO;
using System.Text;

namespace UpdateDetection.Common
{
    /// <summary>
    /// 读取 INI 文件
    /// </summary>
    internal class IniHelper
    {
        private string path;

        public IniHelper(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// 读取段落下的值，文件、段落或键不存在时返回空串
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            bool inSection = false;
            // Encoding.Default is the system ANSI code page, so a file saved in that encoding
            // reads correctly.
            foreach (string raw in File.ReadAllLines(path, Encoding.Default))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Each section header resets the flag, so only keys between the matching
                    // header and the next header count.
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int pos = line.IndexOf('=');
                // pos > 0 skips lines that start with "=". Only the first "=" splits, so "Key =
                // a=b" yields "a=b", and the first matching key wins.
                if (inSection && pos > 0 && string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(pos + 1).Trim();
                }
            }
            return string.Empty;
        }
    }
}
