/*
 * Reads and writes INI-file values through the Win32 profile-string functions, with every call
 * bound to the file path given to the constructor.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace WelriLix.Common
{
    public class IniHelper
    {
        /// <summary>
        /// Two overloads of one Win32 function: the StringBuilder form returns text up to the first
        /// null character, the byte array form keeps embedded null characters.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string defVal, System.Text.StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string defVal, byte[] retVal, int size, string filePath);

        [DllImport("kernel32")]
        private static extern Int64 WritePrivateProfileString(string section, string key, string val, string filePath);

        private string path;

        public IniHelper(string path) { this.path = path; }

        public void IniWriteValue(string section, string key, string iValue)
        {
            WritePrivateProfileString(section, key, iValue, path);
        }

        public string IniReadValue(
             string section,
             string key)
        {
            System.Text.StringBuilder temp = new System.Text.StringBuilder(65535);
            // Reads up to 65535 characters; a missing key yields the default "", and the returned
            // length is not used.
            int i = GetPrivateProfileString(section, key, "", temp, 65535, path);
            return temp.ToString();
        }

        public byte[] IniReadValues(
             string section,
             string key)
        {
            // Returns the whole 65535-byte buffer with unused bytes left zero, so callers must
            // find the end of the data themselves.
            byte[] temp = new byte[65535];
            int i = GetPrivateProfileString(section, key, "", temp, 65535, path);
            return temp;
        }
    }
}
