/*
 * Code-behind for a topmost toolbar window, sized to the primary screen, that is shown while the
 * screen is shared. When loaded, it centres the grd panel, ties a looping storyboard to the
 * "ApplySpeakChange" message and starts a background loop that writes the elapsed minutes and
 * seconds into tbl_time once a second. Each device button keeps its on-state in its Tag, calls the
 * matching command on the VideoMeetingRunningModel in DataContext and records the new state in
 * DeviceStauts. InitDevice seeds those states and tooltips from the detected hardware, and the end
 * button hands stopping the share to the view model.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using WelriLix.Common;
using WelriLix.Common.Common.Meeting;

namespace WelriLix.Views.Meeting.VideoMeeting
{
    /// <summary>
    /// ScreenCaptureView.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenCaptureView : Window
    {
        private bool IsPreview = false;
        private bool IsDragOver = false;
        /// <summary>
        /// 创建推流窗体
        /// </summary>
        public ScreenCaptureView()
        {
            InitializeComponent();
            this.Topmost = true;
            this.SizeChanged += ScreenCaptureView_SizeChanged;
            this.Loaded += ScreenCaptureView_Loaded;
        }

        private void ScreenCaptureView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Set on load, so the elapsed-time display counts from that moment and not from when the
        /// window was constructed.
        /// </summary>
        private DateTime StartTime;
        private Storyboard std;
        private bool isStartTime = true;
        private void ScreenCaptureView_Loaded(object sender, RoutedEventArgs e)
        {
            StartTime = DateTime.Now;
            this.Top = 0;
            this.ResizeMode = ResizeMode.NoResize;
            std = (Storyboard)Resources["OnLoaded1"];
            // Starting again on Completed makes the animation loop until std.Stop is called.
            std.Completed += (s, b) =>
            {
                std.Begin();
            };
            // A true message starts the animation only when it is not already playing. Any false
            // message, and a true one that arrives while it plays, stops it. The storyboard calls
            // are posted to the UI dispatcher so they run on the UI thread whichever thread sent
            // the message.
            Messenger.Default.Register<bool>(this, "ApplySpeakChange", M =>
            {
                if (M && !IsPaly)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        std.Begin();
                    }));
                    IsPaly = true;
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        std.Stop();
                    }));
                    IsPaly = false;
                }
            });
            // The native handle exists once Loaded fires, and the window then takes the width and
            // height of the primary screen bounds that TXTRTCHelper reports.
            Rect rc = TXTRTCHelper.GetPrimaryScreenBounds(new WindowInteropHelper(this).Handle);
            this.Width = rc.Width;
            this.Height = rc.Height;
            // Places grd's left edge 185 units left of the window's horizontal centre; for a
            // window 1920 wide that is 960 - 185 = 775.
            grd.Margin = new Thickness((this.Width / 2) - 185, 0, 0, 0);

            // Each pass sleeps one second and then posts the update to the UI thread, which owns
            // tbl_time; any exception from posting is swallowed so the loop keeps going.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(1000);

                    try
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var s = DateTime.Now.Subtract(StartTime);
                            // The first field is total minutes, so it passes 59 without rolling
                            // into hours: 75 seconds shows "01:15" and 3903 seconds shows "65:03".
                            string temp = string.Format("{0:00}:{1:00}", (int)s.TotalMinutes, s.Seconds);
                            this.tbl_time.Text = temp;
                        }));
                    }
                    catch (Exception ex)
                    {

                    }

                }
            });
        }

        bool IsPaly = false;
        /// <summary>
        /// DeviceStauts uses 1 for a present device and 0 for a missing one; the toggle handlers
        /// below add -1 for a device the user switched off. DataContext is expected to be a
        /// VideoMeetingRunningModel here.
        /// </summary>
        public void InitDevice(bool hasMicrophones, bool hasLoudspeaker)
        {
            VideoMeetingRunningModel vm = this.DataContext as VideoMeetingRunningModel;
            vm.DeviceStauts.HasAudioDevice = hasMicrophones ? 1 : 0;
            vm.DeviceStauts.HasLoudspeakerDevice = hasLoudspeaker ? 1 : 0;
            if (!hasMicrophones)
            {
                img_Microphones.ToolTip = "请插入麦克风";
            }
            else
            {
                img_Microphones.ToolTip = "关闭麦克风";
            }

            if (!hasLoudspeaker)
            {
                img_Loudspeaker.ToolTip = "请插入扬声器";
            }
            else
            {
                img_Loudspeaker.ToolTip = "关闭扬声器";
            }
        }

        /// <summary>
        /// Toggles the loudspeaker. The button's Tag holds its current on-state and must parse as a
        /// bool. When it is true the click turns the speaker off, runs the command with false and
        /// stores -1; otherwise it turns it back on and stores 1.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            Button Btn = sender as Button;
            if (Btn == null)
            {
                return;
            }
            VideoMeetingRunningModel vm = this.DataContext as VideoMeetingRunningModel;
            if (vm == null)
            {
                System.Console.WriteLine("禁用/启用扬声器viewmodel对象为空");
                LogHelper.SaveLogInfo(this.GetType(), "禁用/启用扬声器获取viewmodel对象为空", LogHelper.LogLevel.Error);
                return;
            }
            if (Btn != null && bool.Parse(Btn.Tag.ToString()))
            {

                Btn.ToolTip = "打开扬声器";
                Btn.Tag = false;
                vm.LoudspeakerStatusChangeICommand?.Execute(false);
                vm.DeviceStauts.HasLoudspeakerDevice = -1;
            }
            else
            {
                Btn.Tag = true;
                vm.LoudspeakerStatusChangeICommand?.Execute(true);
                Btn.ToolTip = "关闭扬声器";
                vm.DeviceStauts.HasLoudspeakerDevice = 1;
            }
        }

        /// <summary>
        /// Same toggle pattern as the loudspeaker handler, applied to
        /// MicrophoneStatusChangeICommand and HasAudioDevice.
        /// </summary>
        private void Image_AudioMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            Button Btn = sender as Button;
            if (Btn == null)
            {
                return;
            }
            VideoMeetingRunningModel vm = this.DataContext as VideoMeetingRunningModel;
            if (vm == null)
            {
                System.Console.WriteLine("禁用/启用麦克风获取viewmodel对象为空");
                LogHelper.SaveLogInfo(this.GetType(), "禁用/启用麦克风获取viewmodel对象为空", LogHelper.LogLevel.Error);
                return;
            }
            if (Btn != null && bool.Parse(Btn.Tag.ToString()))
            {
                Btn.Tag = false;
                vm.MicrophoneStatusChangeICommand?.Execute(false);
                Btn.ToolTip = " 打开麦克风";
                vm.DeviceStauts.HasAudioDevice = -1;
            }
            else
            {
                Btn.Tag = true;
                vm.MicrophoneStatusChangeICommand?.Execute(true);
                Btn.ToolTip = "关闭麦克风";
                vm.DeviceStauts.HasAudioDevice = 1;
            }
        }

        private void Grid_PreviewDragOver(object sender, DragEventArgs e)
        {
            number = 0;
        }

        private void Grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            isStartTime = false;
            IsPreview = false;
        }

        private void Grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            isStartTime = true;
            number = 0;
        }
        #region 用户控件部分事件
        /// <summary>
        /// 结束屏幕共享
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void Image_CloseScreenCaptureView(object sender, RoutedEventArgs e)
        {
            // Only clicks from a Button go on. The window is not closed here; ending the share is
            // handed to EndScreenCaptureICommand.
            if (!(sender is Button)) return;

            VideoMeetingRunningModel vm = this.DataContext as VideoMeetingRunningModel;
            if (vm == null)
            {
                System.Console.WriteLine("禁用/启用麦克风获取viewmodel对象为空");
                LogHelper.SaveLogInfo(this.GetType(), "禁用/启用麦克风获取viewmodel对象为空", LogHelper.LogLevel.Error);
                return;
            }
            vm.EndScreenCaptureICommand?.Execute(true);
        }
        #endregion

        int number = 0;
        private void grd_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        private void MainTitle_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // DragMove needs the left button held down, so it is called only while it is pressed,
            // and the whole window then follows the title area.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
