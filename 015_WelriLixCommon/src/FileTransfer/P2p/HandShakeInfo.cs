/*
 * Holds a file's size, key and name in a fixed layout, so the record can be marshalled to and from
 * a flat block of unmanaged memory.
 */
using System;
using System.Runtime.InteropServices;

namespace WelriLix.Common.FileTransfer.P2p
{
    /// <summary>
    /// Pack=1 removes padding between fields, so with the default ANSI charset the marshalled size
    /// is 8 + 50 + 200 = 258 bytes, and longer strings are cut short.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack =1)]
    public struct HandShakeInfo
    {
        /// <summary>
        /// 文件大小
        /// </summary>
        public Int64 FileSize;
        /// <summary>
        /// 验证Key
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public String Key;
        /// <summary>
        /// 文件名
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 200)]
        public String FileName;
    }
}
