using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace WelriLix.mvc.Common.HotKey
{
    /// <summary>
    /// 全局热键：在窗口上注册（RegisterHotKey），按下时触发 OnHotKey
    /// </summary>
    public class HotKey
    {
        private const int WM_HOTKEY = 0x0312;

        private static int _nextId = 0xA000;

        private readonly IntPtr _handle;
        private readonly int _id;
        private readonly uint _control;
        private readonly uint _key;
        private HwndSource _source;

        /// <summary>
        /// 热键按下：(热键, 修饰键, 虚拟键码)
        /// </summary>
        public delegate void OnHotKeyEventHandler(object hotKey, uint control, uint key);

        public event OnHotKeyEventHandler OnHotKey;

        [Flags]
        public enum KeyFlags
        {
            MOD_NONE = 0x0,
            MOD_ALT = 0x1,
            MOD_CONTROL = 0x2,
            MOD_SHIFT = 0x4,
            MOD_WIN = 0x8
        }

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// 注册失败时抛出异常
        /// </summary>
        public HotKey(Window window, KeyFlags control, Key key)
        {
            _handle = new WindowInteropHelper(window).EnsureHandle();
            _control = (uint)control;
            _key = (uint)KeyInterop.VirtualKeyFromKey(key);
            _id = _nextId++;
            if (!RegisterHotKey(_handle, _id, _control, _key))
            {
                throw new Exception("热键已被占用");
            }
            _source = HwndSource.FromHwnd(_handle);
            _source?.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY && wParam.ToInt32() == _id)
            {
                OnHotKey?.Invoke(this, _control, _key);
                handled = true;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 注销热键
        /// </summary>
        public void removeHotHey()
        {
            _source?.RemoveHook(WndProc);
            _source = null;
            UnregisterHotKey(_handle, _id);
        }
    }
}
