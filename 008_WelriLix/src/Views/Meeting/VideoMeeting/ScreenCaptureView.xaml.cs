/*
 * Small always-on-top toolbar shown during screen capture. It sits centred at the top of the
 * primary screen, shows elapsed time, and lets the user toggle the microphone and loudspeaker or
 * end the capture through commands on a VideoMeetingRunningModel data context. A background task
 * ticks once a second and queues each tick onto the UI thread. Each tick refreshes both time
 * labels. While the pointer is outside, the tick counts up to five and then swaps the full info
 * panel for the compact preview. Mouse enter shows the full panel and pauses counting; mouse leave
 * or a drag over resets the count.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using System.Windows.Media;
using System.Timers;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace WelriLix.Views.Meeting.VideoMeeting
{
    /// <summary>
    /// ScreenCaptureView.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenCaptureView : Window
    {
        /// <summary>
        /// False while the pointer is over the grid; ticks then still update the time but leave the
        /// panels alone.
        /// </summary>
        bool isStartTime = true;

        /// <summary>
        /// True while br_preview is shown instead of br_ScreenCaptureInfo, so a tick flips
        /// visibility only when the state actually changes.
        /// </summary>
        private bool IsPreview = false;

        private bool IsDragOver = false;

        /// <summary>
        /// 控制预览展开时间
        /// </summary>
        int number = 0;

        /// <summary>
        /// Set on load; the elapsed time shown on every tick is measured from here.
        /// </summary>
        private DateTime StartTime;

        public ScreenCaptureView()
        {
            InitializeComponent();
            Topmost = true;
            this.Loaded += ScreenCaptureView_Loaded;
        }

        private void ScreenCaptureView_Loaded(object sender, RoutedEventArgs e)
        {
            StartTime = DateTime.Now;
            // 初始化窗口位置 屏幕顶部中间
            Top = 0;
            // Left is shifted by half the width plus half the screen space left after twice the
            // width. With Width 400 on a 1920-unit screen that is 200 + (1920 - 800) / 2 = 760, so
            // starting from Left 0 the window spans 760 to 1160, centred on 960.
            double LeftWidth = Width / 2;
            using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                // Screen bounds are in physical pixels; dividing by the scale from GetDpi converts
                // them to WPF units, e.g. 1920 at 144 DPI gives 1280.
                double WindowWidth = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / GetDpi(g.DpiX));
                double WindowMax = ((int)WindowWidth - Width * 2) / 2 ;
                Left += LeftWidth + WindowMax;
            }

            // 启用子线程
            Task.Factory.StartNew(() => {
                // Runs for the life of the process; each pass sleeps one second and then queues
                // the UI work, because controls may only be touched on the dispatcher thread.
                while (true)
                {
                    System.Threading.Thread.Sleep(1000);
                    try
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                            // Total minutes are not wrapped at 60: 125 seconds shows 02:05 and
                            // 3700 seconds shows 61:40.
                            TimeSpan timeSpan = DateTime.Now.Subtract(StartTime);
                            // 时间格式化问题
                            String time = String.Format("{0:00}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
                            r_previewTime.Text = time;
                            r_time.Text = time;
                            // Topmost is re-applied every second, not only at construction.
                            Topmost = true;
                            if (!isStartTime) return;
                            // After five counted ticks with the pointer outside, the compact
                            // preview replaces the info panel; number is then held at 5 so it
                            // stops growing.
                            if (number >= 5)
                            {
                                if (!IsPreview)
                                {
                                    br_ScreenCaptureInfo.Visibility = Visibility.Collapsed;
                                    br_preview.Visibility = Visibility.Visible;
                                    IsPreview = true;
                                }

                                number = 5;
                            }
                            else
                            {
                                // Below five, the full info panel is restored if the preview was
                                // showing, and the count advances by one.
                                if (IsPreview)
                                {
                                    br_ScreenCaptureInfo.Visibility = Visibility.Visible;
                                    br_preview.Visibility = Visibility.Collapsed;
                                    IsPreview = false;
                                }
                                number++;
                            }
                        }));
                    }
                    catch (Exception) {
                    }
                }
            });
        }

        /// <summary>
        /// 获取DPI缩放比例
        /// </summary>
        /// <param name="dpi"></param>
        /// <returns></returns>
        private double GetDpi(float dpi)
        {
            // Only four scaling steps are recognised (100, 125, 150 and 200 percent); any other
            // DPI is treated as scale 1.
            if (dpi == 96)
                return 1;
            if (dpi == 120)
                return 1.25;
            if (dpi == 144)
                return 1.5;
            if (dpi == 192)
                return 2;
            return 1;
        }

        /// <summary>
        /// 初始化麦克风和扬声器
        /// </summary>
        /// <param name="hasMicrophones"></param>
        /// <param name="hasLoudspeaker"></param>
        public void InitDevice(bool hasMicrophones, bool hasLoudspeaker)
        {

            // Device status uses 1 for present and 0 for absent; the toggle handlers later use -1
            // for a device the user switched off.
            var viewmodel = DataContext as VideoMeetingRunningModel;
            viewmodel.DeviceStauts.HasAudioDevice = hasMicrophones == true ? 1 : 0;
            viewmodel.DeviceStauts.HasLoudspeakerDevice = hasLoudspeaker == true ? 1 : 0;

            //麦克风
            if (!hasMicrophones)
            {
                this.img_Microphones.ToolTip = "请插入麦克风";
            }
            else
            {
                this.img_Microphones.ToolTip = "关闭麦克风";
            }

            //扬声器
            if (!hasLoudspeaker)
            {
                this.img_Loudspeaker.ToolTip = "请插入扬声器";
            }
            else
            {
                this.img_Loudspeaker.ToolTip = "关闭扬声器";
            }
        }

        /// <summary>
        /// Loudspeaker toggle. The button's Tag holds its current on/off state, read back through
        /// ToString and bool.Parse. When on, it switches off, runs the command with false and sets
        /// status -1. Otherwise it does the reverse and sets status 1.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            Button img = sender as Button;
            if (img == null)
            {
                return;
            }

            var viewmodel = DataContext as VideoMeetingRunningModel;
            if (viewmodel == null)
            {
                Console.WriteLine("禁用/启用扬声器viewmodel对象为空");
                LogHelper.SaveLogInfo(this.GetType(), "禁用/启用扬声器获取viewmodel对象为空", LogHelper.LogLevel.Error); 
                return;
            }

            if (img != null && bool.Parse(img.Tag.ToString())) 
            {
                img.ToolTip = "打开扬声器";

                img.Tag = false; 
                viewmodel.LoudspeakerStatusChangeICommand?.Execute(false);

                viewmodel.DeviceStauts.HasLoudspeakerDevice = -1; 
            }
            else
            {
                img.Tag = true;
                viewmodel.LoudspeakerStatusChangeICommand?.Execute(true);

                img.ToolTip = "关闭扬声器"; 
                viewmodel.DeviceStauts.HasLoudspeakerDevice = 1; 
            }
        }

        /// <summary>
        /// 音频静音功能
        /// </summary>
        private void Image_AudioMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            Button img = sender as Button;
            if (img == null)
            {
                return;
            }

            var viewmodel = this.DataContext as VideoMeetingRunningModel;
            if (viewmodel == null)
            {
                Console.WriteLine("禁用/启用麦克风获取viewmodel对象为空");
                LogHelper.SaveLogInfo(this.GetType(), "禁用/启用麦克风获取viewmodel对象为空", LogHelper.LogLevel.Error);
                return;
            }

            // Same Tag-driven toggle as the loudspeaker: on goes to off with command false and
            // status -1, and off goes to on with command true and status 1.
            if (img != null && bool.Parse(img.Tag.ToString()))
            {
                img.Tag = false;
                viewmodel.MicrophoneStatusChangeICommand?.Execute(false);

                img.ToolTip = "打开麦克风";
                viewmodel.DeviceStauts.HasAudioDevice = -1; 
            }
            else
            {
                img.Tag = true;
                viewmodel.MicrophoneStatusChangeICommand?.Execute(true);

                img.ToolTip = "关闭麦克风";
                viewmodel.DeviceStauts.HasAudioDevice = 1; 
            }
        }

        /// <summary>
        /// 预览拖拽
        /// </summary>
        private void Grid_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Restarts the five-tick count, so the next tick shows the full panel again if the
            // preview was up.
            number = 0;
        }

        private void Grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Stops ticks from changing panels, so the full info panel stays visible while the
            // pointer is over the grid.
            isStartTime = false;
            br_ScreenCaptureInfo.Visibility = Visibility.Visible;
            br_preview.Visibility = Visibility.Collapsed;
            IsPreview = false;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Counting resumes from zero, so the preview comes back about five ticks after the
            // pointer leaves.
            isStartTime = true;
            number = 0;
        }

        private void Image_CloseScreenCaptureView(object sender, RoutedEventArgs e)
        {
            // 关闭时暂停屏幕录制
            if (!(sender is Button)) return;
            var viewmodel = this.DataContext as VideoMeetingRunningModel;
            if (viewmodel == null)
            {
                Console.WriteLine("禁用/启用麦克风获取viewmodel对象为空");
                LogHelper.SaveLogInfo(this.GetType(), "禁用/启用麦克风获取viewmodel对象为空", LogHelper.LogLevel.Error);
                return;
            }
            // Only the capture-ending command runs here; this handler does not close the window
            // itself.
            viewmodel.EndScreenCaptureICommand?.Execute(true);
        }
    }
}
