/*
 * Gives the floating meeting window the Win32 tool-window extended style once it has loaded, which
 * keeps it off the taskbar and the Alt+Tab list. It does this by OR-ing WS_EX_TOOLWINDOW into the
 * style read through GetWindowLong, and it keeps the earlier style in _oldValue. When the user
 * session switches or the display settings change, Refresh writes that earlier style back and
 * zeroes the field, so the style is restored at most once. Closing the window unsubscribes both
 * SystemEvents handlers.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;

namespace WelriLix.Views.Meeting.Float
{
    /// <summary>
    /// MeetingFloatView.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingFloatView
    {
        public static int WS_EX_TOOLWINDOW = 0x00000080;

        public const int GWL_EXSTYLE = -20;

        /// <summary>
        /// Zero means there is nothing to restore, either because the style was never changed or
        /// because it has already been restored.
        /// </summary>
        private int _oldValue;
     
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hwnd, int index);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hwnd, int index, int newValue);
        public MeetingFloatView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            SystemEvents.SessionSwitch += SystemEventsOnSessionSwitch;
            SystemEvents.DisplaySettingsChanged += SystemEventsOnDisplaySettingsChanged;
            Closed += OnClosed;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // SystemEvents are static, so these handlers would otherwise keep referencing the
            // window after it closes.
            SystemEvents.SessionSwitch -= SystemEventsOnSessionSwitch;
            SystemEvents.DisplaySettingsChanged -= SystemEventsOnDisplaySettingsChanged;
        }

        private void SystemEventsOnDisplaySettingsChanged(object sender, EventArgs e)
        {
            Refresh(this, ref _oldValue);
        }

        private void SystemEventsOnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            Refresh(this, ref _oldValue);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _oldValue = SetFormToolWindowStyle(this);
        }
        public static int AddWindowExStyle(IntPtr hwnd, int val)
        {
            var oldValue = GetWindowLong(hwnd, GWL_EXSTYLE);
            // GetWindowLong returns zero on failure or when no extended style is set, and in that
            // case nothing is written.
            if (oldValue == 0)
            {
                return 0;
            }
            SetWindowLong(hwnd, GWL_EXSTYLE,oldValue | val);
            return oldValue;
        }
        public static int SetFormToolWindowStyle(Window window)
        {
            WindowInteropHelper interop = new WindowInteropHelper(window);
            return AddWindowExStyle(interop.Handle, WS_EX_TOOLWINDOW);
        }

        private static void Refresh(Window window,ref int oldValue)
        {
            if (oldValue == 0)
            {
                return;
            }
            WindowInteropHelper interop = new WindowInteropHelper(window);
            SetWindowLong(interop.Handle, GWL_EXSTYLE, oldValue);
            oldValue = 0;
        }
    }
}
