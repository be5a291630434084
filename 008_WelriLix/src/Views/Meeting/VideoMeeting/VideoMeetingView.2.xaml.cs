/*
 * Code-behind for the main video-meeting window, which maximizes by hand instead of through
 * WindowState: maximizing copies the work area into its bounds and restoring puts back the saved
 * rcnormal. When loaded, it switches to software rendering, runs the view model's LoadedICommand
 * and subscribes to Messenger tokens for the exit prompt, screen-capture mode, the video partial
 * and a return to Normal; closing drops every subscription. During screen capture a one-second
 * timer applies Topmost again. Hiding the video partial shrinks the window to the width of columns
 * Cl1 and Cl2 near a screen's top-right corner, converting between pixels and DIPs with the scale
 * read at load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ManageLiteAV;
using WelriLix.Common;
using WelriLix.Services;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using Forms = System.Windows.Forms;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Windows.Threading;

namespace WelriLix.Views.Meeting.VideoMeeting
{
    /// <summary>
    /// VideoMeetingView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoMeetingView : ITXLivePlayerListener
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public VideoMeetingView()
        {            
            // A failure while building the UI or attaching handlers is logged instead of thrown,
            // so the window can be left partly set up.
            try
            {
                InitializeComponent();

                this.Loaded += VideoMeetingView_Loaded;
                StateChanged += VideoMeetingView_StateChanged;
                this.SizeChanged += Window_SizeChanged;
                this.KeyDown += VideoMeetingView_KeyDown;
                CommonWindowBase.RegisterWindow(this, true);
            }
            catch (Exception e)
            {
                LogHelper.SaveLogInfo(this.GetType(), "加载视频会议UI出现错误：" + e?.ToString(), LogHelper.LogLevel.Error);
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A window larger than the work area in either direction is forced back to Normal and
            // then fitted to the work area by btnMaximize_Click.
            if (this.ActualHeight > System.Windows.SystemParameters.WorkArea.Height || this.ActualWidth > System.Windows.SystemParameters.WorkArea.Width)
            {
                WindowState = WindowState.Normal;
                btnMaximize_Click(null, null);
            }
        }

        Rect rcnormal;
        private void btnMaximize_Click(object sender, RoutedEventArgs e)
        {
            // The current bounds are saved before they change so that btnNormal_Click can restore
            // them.
            rcnormal = new Rect(this.Left, this.Top, this.Width, this.Height);
            this.Left = 0;
            this.Top = 0;
            Rect rc = System.Windows.SystemParameters.WorkArea;
            this.Width = rc.Width;
            this.Height = rc.Height;
        }
        private void btnNormal_Click(object sender, RoutedEventArgs e)
        {
            this.Left = rcnormal.Left;
            this.Top = rcnormal.Top;
            this.Width = rcnormal.Width;
            this.Height = rcnormal.Height;
        }

        private void VideoMeetingView_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void Updatepreview_Click(object sender, RoutedEventArgs e)
        {
        }

        private void VideoMeetingView_StateChanged(object sender, EventArgs e)
        {
            //0  正常化(最大化之前的原始大小窗口)
            //1  最小化
            //2 最大化
            if (this.WindowState == System.Windows.WindowState.Minimized)
            {
                if (vm != null)
                {
                    vm.IsMinimized = true;
                }
            }
            if (this.WindowState == System.Windows.WindowState.Maximized || this.WindowState == System.Windows.WindowState.Normal)
            {
                if (vm != null)
                {
                    vm.IsMinimized = false;
                }
            }
        }
        VideoMeetingVModel vm;

        bool _isFirstHide = true;

        private void VideoMeetingView_Loaded(object sender, RoutedEventArgs e)
        {
            // 降低图形硬件加速级别
            (HwndSource.FromVisual(this) as HwndSource).CompositionTarget.RenderMode = RenderMode.SoftwareOnly;

            // The close-hint registration below reads vm.MeetingId, so it is skipped when the
            // DataContext is not a VideoMeetingVModel.
            vm = this.DataContext as VideoMeetingVModel;

            if (vm != null)
            {
                if (vm.LoadedICommand != null)
                {
                    vm.LoadedICommand.Execute(null);
                }
            }

            this.Closed += OnClosed;

            if (vm != null)
            {
                Messenger.Default.Register<bool>(this, "CloseVideoMeetingHint" + vm.MeetingId, CloseVideoMeetingHint);
            }
            // These three subscriptions do not depend on the view model, so they are made even
            // when vm is null.
            Messenger.Default.Register<KeyValuePair<bool,int>>(this, "ScreenCapture", ScreenCapture);
            Messenger.Default.Register<bool>(this, "ShowMeetingVideoPartial", ShowMeetingVideoPartial);
            Messenger.Default.Register<bool>(this, "ChangeMeetingViewNormal", ChangeMeetingViewNormal);

            // Bounds captured at load. The video partial takes its width from here when shown
            // again, and its height from here on the first hide.
            _normalRect = new Rect(Left, Top, Width, Height);

            SetScreenDpi();
        }

        private void ChangeMeetingViewNormal(bool obj)
        {
            WindowState = WindowState.Normal;
        }

        private Rect _normalRect;
        private double _dpi;
        private void SetScreenDpi()
        {
            // Graphics.FromHwnd(IntPtr.Zero) reads the desktop's horizontal DPI, which becomes the
            // scale factor used by the two conversion helpers below.
            using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                _dpi = GetDpi(g.DpiX);
            }
        }

        private double GetDpi(float dpi)
        {
            double dpiValue;
            // Maps standard DPI settings to scale factors, for example 144 becomes 1.5; any DPI
            // other than the five listed falls back to 1.
            switch ((int)dpi)
            {
                case 96:
                    dpiValue = 1;
                    break;
                case 120:
                    dpiValue = 1.25;
                    break;
                case 144:
                    dpiValue = 1.5;
                    break;
                case 168:
                    dpiValue = 1.75;
                    break;
                case 192:
                    dpiValue = 2;
                    break;
                default:
                    dpiValue = 1;
                    break;
            }
            return dpiValue;
        }

        private double GetDpiValue(double value)
        {
            // Converts device pixels to DIPs: at scale 1.5, 1350 pixels become 900.
            return value / _dpi;
        }

        private double GetNormalValue(double value)
        {
            // Converts DIPs to device pixels, the inverse of GetDpiValue.
            return value * _dpi;
        }

        bool _isScreenCapture;
        int _screenIndex = 1;
        /// <summary>
        /// The key switches capture mode on or off, and the value picks the screen used by the next
        /// first hide. _isFirstHide is reset so that the next hide docks to that screen again.
        /// </summary>
        private void ScreenCapture(KeyValuePair<bool,int> keyValue)
        {
            _isFirstHide = true;
            _screenIndex = keyValue.Value;
            _isScreenCapture = keyValue.Key;
            if (_isScreenCapture)
            {
                TopMostAlway();
            }
        }

        private void TopMostAlway()
        {
            // Each call creates a new timer; a timer stops itself on its first tick after capture
            // mode is switched off.
            var dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += TimerOnTick;
            dispatcherTimer.Interval = TimeSpan.FromSeconds(1);
            dispatcherTimer.Start();
        }

        private void TimerOnTick(object sender, EventArgs e)
        {
            // Each tick clears Topmost and sets it again, which applies the topmost flag once
            // more. When capture has ended, the timer stops and the window returns to Normal.
            Topmost = false;
            if (!_isScreenCapture)
            {
                (sender as DispatcherTimer).Stop();
                this.WindowState = System.Windows.WindowState.Normal;
                return;
            }
            Topmost = true;
        }

        bool _isShowVideo = true;
        private void ShowMeetingVideoPartial(bool isShow)
        {
            // A message with the same value as the current state is ignored, so show and hide run
            // only on a change.
            if (_isShowVideo == isShow) return;
            _isShowVideo = isShow;
            this.Dispatcher?.BeginInvoke(new Action(() =>
            {

                if (isShow)
                {
                    var sc = Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
                    var width = _normalRect.Width;
                    // Keeps the right edge in place while restoring the saved width. At scale 1.5
                    // with Left 100 and Width 800 DIPs, the right edge is 1350 pixels and a saved
                    // width of 600 is 900 pixels, so left is 450 pixels, or 300 DIPs. A left
                    // beyond the working area's left edge snaps to 0.
                    double left = GetNormalValue(Left + Width) - GetNormalValue(width);
                    if (left < sc.WorkingArea.Left)
                        left = 0;
                    this.Left = GetDpiValue(left);
                    this.Width = width;
                }
                else
                {
                    double width = 0, left = 0, height = 0;
                    // The collapsed width is the combined actual width of columns Cl1 and Cl2.
                    var fifterWidth = Cl1.ActualWidth + Cl2.ActualWidth;
                    if (!_isFirstHide)
                    {
                        var sc = Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
                        // Later hides keep the current right edge, pulled 10 pixels inside the
                        // working area if it reaches the screen's right edge. The top stays where
                        // it is, and the variable named width holds that top in pixels.
                        var right = GetNormalValue(Left + this.ActualWidth);
                        if (right >= sc.WorkingArea.Right)
                        {
                            right = sc.WorkingArea.Right - 10;
                        }
                        left = right - GetNormalValue(fifterWidth);
                        width = GetNormalValue(Top);
                        height = this.Height;
                    }
                    else
                    {
                        _isFirstHide = false;
                        // The first hide docks to the screen chosen by the capture message, or to
                        // the first screen when the index is out of range. It sits 10 pixels in
                        // from that screen's top and right edges and uses the saved height.
                        var sc = Forms.Screen.AllScreens.ElementAtOrDefault(_screenIndex);
                        if (sc == null)
                        {
                            sc =  Forms.Screen.AllScreens.ElementAt(0);
                        }
                        height = _normalRect.Height;
                        width = sc.WorkingArea.Top + 10;
                        left = sc.WorkingArea.Right - 10 - GetNormalValue(fifterWidth);
                    }
                    // Width and Height are applied without scaling, while Left and Top are
                    // converted from pixels back to DIPs.
                    this.Width = fifterWidth;
                    this.Left = GetDpiValue(left);
                    this.Top = GetDpiValue(width);
                    this.Height = height;
                }
            }));
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="obj"></param>
        private void CloseVideoMeetingHint(bool obj)
        {
            //主动退出选择后，提示弹窗
            ExitVideoMeetingView exit = new ExitVideoMeetingView(vm);
            // Shown modally and centred on this window, so the meeting window stays blocked until
            // the exit prompt is dismissed.
            exit.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            exit.Owner = this;
            exit.ShowDialog();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Drops every Messenger registration made for this window, whatever its token.
            Messenger.Default.Unregister(this);
        }

        private void WMbtMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void WMbtMax_Click(object sender, RoutedEventArgs e)
        {
            WindowChange();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Required by ITXLivePlayerListener; player events are ignored here.
        /// </summary>
        public void onEventCallback(int eventId, Dictionary<string, string> paramsDic, IntPtr pUserData)
        {
        }

        private void WinWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A double click toggles between maximized and restored, the same as the maximize
            // button.
            if (e.ClickCount == 2)
            {
                WindowChange();
            }
        }
        public void WindowChange()
        {
            // The window counts as maximized when its actual width equals the work area width, and
            // then the saved bounds are restored; any other width maximizes it.
            if (this.ActualWidth == System.Windows.SystemParameters.WorkArea.Width)
            {
                btnNormal_Click(null, null);
                return;
            }
            btnMaximize_Click(null, null);
        }
    }
}
