/*
 * Reads and writes single key values in INI files through the Win32 private-profile functions in
 * kernel32.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace AlreRa
{
	using System;
	using System.IO;

    /// <summary>
    /// 描述：INI文件操作
    /// </summary>
    public static class IniHelper
    {
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string defVal, StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string defVal, Byte[] retVal, int size, string filePath);
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// 写入INI文件
        /// </summary>
        /// <param name="filePath">INI文件存放目录</param>
        /// <param name="section">INI文件中所要写入的段落名称</param>
        /// <param name="key">定义该段落之下的变量名称</param>
        /// <param name="iValue">该变量的内容</param>
        public static void WriteValue(string filePath, string section, string key, string iValue)
        {
            // A missing file is created empty, along with its directory, before the Win32 call
            // adds the section and key to it.
            if (!File.Exists(filePath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                File.Create(filePath).Dispose();
            }

            WritePrivateProfileString(section, key, iValue, filePath);
        }

        /// <summary>
        /// 读出INI文件
        /// </summary>
        /// <param name="filePath">INI文件完整目录</param>
        /// <param name="section">INI文件中所要读取的段落名称</param>
        /// <param name="key">定义该段落之下的变量名称</param>
        /// <returns>变量对应的值，若不存在则返回空串</returns>
        public static string ReadValue(string filePath, string section, string key)
        {
            // An empty path or a missing file gives null. A file that exists but lacks the key
            // gives an empty string through the "" default, so callers can tell the two cases
            // apart.
            if (string.IsNullOrEmpty(filePath)) return null;
            if (!File.Exists(filePath)) return null;
            // The buffer and the size passed to the API are both 65535 characters, which caps the
            // length of a value that can be read back.
            StringBuilder retVal = new StringBuilder(65535);
            int size = GetPrivateProfileString(section, key, "", retVal, 65535, filePath);
            return retVal.ToString();
        }
    }
}
