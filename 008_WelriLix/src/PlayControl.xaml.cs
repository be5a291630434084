/*
 * Plays one live RTMP stream through a TXLivePlayer that draws into the embedded WinForms host
 * winfrom_palyer, and receives the player's events as its listener. Dependency properties drive
 * playback: a new RTMPUrl starts play unless IsStopVodieoPaly is true, IsStopVodieoPaly stops or
 * restarts, and IsDispose releases the player on a background task or restarts it. onEventCallback
 * switches between the loading, video and error panels, and after network or server errors it
 * retries up to three times, one second apart. Full screen passes the URL to a VideoFullScreen
 * window and stops the embedded player; while winFull is set, StartPlayer plays in that window
 * instead. IsStop, Retrytime and winFull are shared by all of these paths.
 */
using System;
using System.Collections.Generic;
using ManageLiteAV;
using log4net.Filter;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Threading;
using System.Threading;
using System.Diagnostics;
using WelriLix.Common;
using WelriLix.PlainObject;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.ViewModels.Live;
using WelriLix.Views;
using WelriLix.Views.Live;
using Application = System.Windows.Application;
using Forms = System.Windows.Forms;
using FontFamily = System.Windows.Media.FontFamily;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using RichTextBox = System.Windows.Controls.RichTextBox;
using Timer = System.Timers.Timer;

namespace WelriLix
{
    /// <summary>
    /// PlayControl.xaml 的交互逻辑
    /// </summary>
    public partial class PlayControl : UserControl, ManageLiteAV.ITXLivePlayerListener
    {
        #region 玩家事件逻辑

        /// <summary>
        /// 拉流地址
        /// </summary>
        public static readonly DependencyProperty RTMPUrlProperty = DependencyProperty.Register("RTMPUrl", typeof (System.Uri), typeof (PlayControl)
            , new PropertyMetadata(OnRTMPUrlChanged));

        /// <summary>
        /// 加载文字
        /// </summary>
        public static readonly DependencyProperty LoadContentProperty = DependencyProperty.Register("LoadContent", typeof(string), typeof(PlayControl)
               , new PropertyMetadata("正在加载", OnLoadContentChanged));

        /// <summary>
        /// No change callback is registered, so this value is only stored and bound.
        /// </summary>
        public static readonly DependencyProperty IsExistenceSpeakerProperty =
            DependencyProperty.Register("IsExistenceSpeaker", typeof (bool), typeof (PlayControl));

        /// <summary>
        /// 停止视频播放
        /// </summary>
        public static readonly DependencyProperty IsStopVodieoPalyProperty =
            DependencyProperty.Register("IsStopVodieoPaly", typeof(bool), typeof(PlayControl)
               , new PropertyMetadata(true, StopChanged));

        /// <summary>
        /// onEventCallback sets this to true when PlayEventBegin arrives and also when the retry
        /// limit is reached; nothing here sets it back to false.
        /// </summary>
        public static readonly DependencyProperty IsPalySucceedProperty =
            DependencyProperty.Register("IsPalySucceed", typeof(bool), typeof(PlayControl));


        /// <summary>
        /// 暂停或者播放视频
        /// </summary>
        public static readonly DependencyProperty IsDisposeProperty =
           DependencyProperty.Register("IsDispose", typeof(bool), typeof(PlayControl)                
                , new PropertyMetadata(false, OnPausePlayChanged));

        /// <summary>
        /// 音频输入设备
        /// </summary>
        public static readonly DependencyProperty AudioDeviceIDProperty = DependencyProperty.Register("AudioDeviceID", typeof(string),
                typeof(PlayControl), new PropertyMetadata( OnSetAudioChanged));

        /// <summary>
        /// 当前发言人姓名
        /// </summary>
        public static readonly DependencyProperty SpeakerNameProperty = DependencyProperty.Register("SpeakerName", typeof(string),
               typeof(PlayControl), new PropertyMetadata(SpeakerNameChanged));

        /// <summary>
        /// Used as the prefix of the "LiveMianDispaly" message token sent on entering and leaving
        /// full screen, so listeners can tell controls apart.
        /// </summary>
        public static readonly DependencyProperty LiveIDProperty = DependencyProperty.Register("LiveID", typeof (string),
             typeof (PlayControl));


        public bool IsExistenceSpeaker
        {
            get { return (bool) GetValue(IsExistenceSpeakerProperty); }
            set { SetValue(IsExistenceSpeakerProperty, value); }
        }


        public string LiveID
        {
            get { return (string) GetValue(LiveIDProperty); }
            set { SetValue(LiveIDProperty, value); }
        }



        /// <summary>
        /// Defaults to true, so a URL assigned before this is set to false is stored but not
        /// played; clearing it later starts play through SetStopCommand.
        /// </summary>
        public bool IsStopVodieoPaly
        {
            get { return (bool) GetValue(IsStopVodieoPalyProperty); }
            set { SetValue(IsStopVodieoPalyProperty, value); }
        }


        public bool IsPalySucceed
        {
            get { return (bool) GetValue(IsPalySucceedProperty); }
            set { SetValue(IsPalySucceedProperty, value); }
        }


        public bool IsDispose
        {
            get { return (bool) GetValue(IsDisposeProperty); }
            set { SetValue(IsDisposeProperty, value); }
        }



        /// <summary>
        /// 拉流地址
        /// </summary>
        public System.Uri RTMPUrl
        {
            get { return (System.Uri)GetValue(RTMPUrlProperty); }
            set { SetValue(RTMPUrlProperty, value); }
        }



        /// <summary>
        /// 加载内容
        /// </summary>
        public string LoadContent
        {
            get { return (string)GetValue(LoadContentProperty); }
            set { SetValue(LoadContentProperty, value); }
        }


        /// <summary>
        /// 当前音频设备
        /// </summary>
        public string AudioDeviceID
        {
            get { return (string)GetValue(AudioDeviceIDProperty); }
            set { SetValue(AudioDeviceIDProperty, value); }
        }


        /// <summary>
        /// 当前发言人名字
        /// </summary>
        public string SpeakerName
        {
            get { return (string)GetValue(SpeakerNameProperty); }
            set { SetValue(SpeakerNameProperty, value); }
        }


        /// <summary>
        /// 当前发言人姓名
        /// </summary>
        private static void SpeakerNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as PlayControl).SetSpeakerName(e.NewValue);
        }

        private void SetSpeakerName(object newValue)
        {
            // A null or empty name shows the default caption; any other value is shown with a
            // fixed suffix appended.
            if (newValue != null&&!string.IsNullOrEmpty(newValue.ToString()))
            {
                this.txt_SpeakerName.Text = newValue + "正在发言";
            }else
            {
                this.txt_SpeakerName.Text = "当前发言人视频";
            }
        }

        //设置加载文本
        private static void OnLoadContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as PlayControl).SetLoadContent(e.NewValue);
        }


        private void SetLoadContent(object newValue)
        {
            this.r_SpeakerName.Text = newValue.ToString();
        }

        public int CurrVolume
        {
            get { return (int)GetValue(CurrVolumeProperty); }
            set { SetValue(CurrVolumeProperty, value); }
        }

        public static readonly DependencyProperty CurrVolumeProperty =
            DependencyProperty.Register("CurrVolume", typeof(int), typeof(PlayControl), new PropertyMetadata(OnCurrVolumeChanged));


        private static void OnCurrVolumeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as PlayControl).SetCurrVolume(e.NewValue);
        }

        private static void OnPausePlayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as PlayControl).SetPalyOrPuasePlay(e.NewValue);
        }


        /// <summary>
        /// There is no equality check here; every change is forwarded to SetStopCommand.
        /// </summary>
        private static void StopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PlayControl).SetStopCommand(e.NewValue);
        }

        
        /// <summary>
        /// 停止播放或重新开始播放
        /// </summary>
        /// <param name="newValue"></param>
        private void SetStopCommand(object newValue)
        {
            // A stop request is ignored while IsError is true; otherwise IsStop is set first so
            // that pending retry tasks see it and do not restart, and the loading panel is shown.
            if ((bool)newValue&&!IsError)
            {
                IsStop = true;
                StopPlayer(true);
                return;
            }
            // Restart needs a URL; Retrytime is reset so the new session gets its full three
            // retries.
            if (!(bool) newValue&& RTMPUrl != null)
            {
                Retrytime = 0;
                IsOnRetryPlay = true;
                IsStop = false;
                StartPlayer();
            }
        }

        private static void OnSetAudioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as PlayControl).SetAudioDevice(e.NewValue);
        }

        private void SetAudioDevice(object audioDevice)
        {
        }


        /// <summary>
        /// 改变拉流地址
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnRTMPUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PlayControl).SetPlayRTMPUrl(e.NewValue);
        }

        #endregion

        #region VLC视频源玩家程序
        /// <summary>
        /// VLC库路径
        /// </summary>
        private string libVlcPath = AppDomain.CurrentDomain.BaseDirectory + "\\libvlc";
        private bool IsInit = false;
        /// <summary>
        /// Counts reconnect attempts after errors; onEventCallback caps it at 3 and resets it to 0
        /// when it gives up, and a URL change or stop-command restart also resets it.
        /// </summary>
        private int Retrytime;
        private bool IsOnRetryPlay;
        private bool IsCloseVideo;
        private bool IsOnPlay;

        /// <summary>
        /// Event ids compared in onEventCallback. PlayWarningServerConnectFail and
        /// PlayWarningServerDisconnect are used as an inclusive range, so 3002, 3003 and 3004 all
        /// count as errors.
        /// </summary>
        private const int PlayEventBegin = 2004;
        private const int PlayWarningReconnect = 2103;
        private const int PlayErrorNetDisconnect = -2301;
        private const int PlayWarningServerConnectFail = 3002;
        private const int PlayWarningServerDisconnect = 3004;

        /// <summary>
        /// One player instance is created with the control and reused by every StartPlayer call.
        /// </summary>
        private ManageLiteAV.TXLivePlayer mPlayer = new ManageLiteAV.TXLivePlayer();

        //设置停止USER视频
        bool IsStop = true;
        public PlayControl()
        {

            InitializeComponent();
            this.SizeChanged += PlayControl_SizeChanged;
            // InitVlc only puts the panels into the loading state; the player itself comes from
            // the field initializer.
            InitVlc();
        }

        private void PlayControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        //全屏逻辑
        #region 是否全屏
        private WelriLix.Views.Live.VideoFullScreen winFull;
        /// <summary>
        /// Closes the full-screen window, sends false on the LiveID-prefixed token and restarts the
        /// embedded player unless it was stopped. The elapsed time is written to the console.
        /// </summary>
        private void ExitFullScreen()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // A window without content returns here with winFull still set, so StartPlayer keeps
            // routing to it.
            if ((winFull.Content) == null)
            {
                return;
            }
            winFull.KeyDown -= winFull_KeyDown;
            winFull.Close();
            // winFull must be null before StartPlayer runs, because StartPlayer plays in the
            // full-screen window whenever winFull is set.
            winFull = null;
            if (!IsStop)
            {
                StartPlayer();

            }
            sw.Stop();
            Messenger.Default.Send<bool>(false, LiveID + "LiveMianDispaly");
            Console.WriteLine("*****************************************************还原窗口耗时：" + sw.ElapsedMilliseconds);
        }
        /// <summary>
        /// All three branches exit full screen, so any key closes the window.
        /// </summary>
        private void winFull_KeyDown(object sender, KeyEventArgs e)
        {
            Key keyType = e.Key;
            switch (keyType)
            {
                case Key.Escape:
                    ExitFullScreen();
                    break;
                case Key.Space:
                    ExitFullScreen();
                    break;
                default:
                    ExitFullScreen();
                    break;
            }
        }

        /// <summary>
        /// Creates a maximized, borderless black window and moves playback into it. winFull is
        /// assigned first, so a StartPlayer call from a retry during this time goes to the new
        /// window.
        /// </summary>
        void FullScreen()
        {
            winFull = new VideoFullScreen();
            winFull.Background = new SolidColorBrush(Colors.Black);
            winFull.WindowStyle = WindowStyle.None;
            winFull.WindowState = WindowState.Maximized;
            // The embedded player stops without the loading panel, because the full-screen window
            // now shows the video.
            StopPlayer(false);
            winFull.KeyDown += winFull_KeyDown;
            winFull.RTMPUrl = RTMPUrl;
            winFull.Show();
            winFull.StartPlayer();
            Messenger.Default.Send<bool>(true, LiveID + "LiveMianDispaly");
        }

        #endregion

        /// <summary>
        /// A double-click handled here leaves full screen.
        /// </summary>
        private void Winfrom_palyer_MouseDoubleClick(object sender, Forms.MouseEventArgs e)
        {
            ExitFullScreen();
        }



      

        /// <summary>
        /// 暂停播放与继续播放
        /// </summary>
        private void SetPalyOrPuasePlay(object newValue)
        {
            // True releases the player on a thread-pool task. IsStop is set first so retry tasks
            // and error callbacks stop restarting. Inside Disposed, StopPlayer marshals to the UI
            // thread and blocks the task until the stop is done, and only then is the player
            // disposed.
            if ((bool) newValue)
            {
                Task.Factory.StartNew(() =>
                {
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    IsCloseVideo = true;
                    IsStop = true;
                    Disposed();
                    sw.Stop();
                    Console.WriteLine("销毁播放器耗时：" + sw.ElapsedMilliseconds);
                });
            }
            else
            {
                // False restarts only when a URL is set; IsStop is not changed here.
                if ((RTMPUrl) != null)
                {
                    StartPlayer();
                }
            }
        }

        private void SetCurrVolume(object newValue)
        {
        }

        /// <summary>
        /// 当RTMP地址发生改变时候，立即重新播放人员视频
        /// </summary>
        /// <param name="newValue"></param>
        private void SetPlayRTMPUrl(object newValue)
        {

            // Example: with IsStopVodieoPaly true the new URL is only stored, and setting
            // IsStopVodieoPaly or IsDispose to false later starts it. A null or empty URL starts
            // nothing.
            if (newValue != null && !string.IsNullOrEmpty(newValue.ToString()) && !IsStopVodieoPaly)
            {

                // InitUI shows the loading panel and clears IsError; resetting Retrytime gives the
                // new URL three retries.
                InitUI();
                Retrytime = 0;
                IsStop = false;
                StartPlayer();
                Console.WriteLine("RTMP地址变更重新播放，RTMP地址：" + RTMPUrl.ToString());
            }
        }
        /// <summary>
        /// Cleared by InitUI; while true, SetStopCommand ignores stop requests.
        /// </summary>
        private bool IsError = false;

        /// <summary>
        /// 初始化播放器
        /// </summary>
        private void InitVlc()
        {
            try
            {
                InitUI();
            }
            catch (Exception ex)
            {
                LogHelper.SaveLogInfo(GetType(), "初始化播放器失败:" + ex,
                                     LogHelper.LogLevel.Error);
            }
        }
        /// <summary>
        /// 初始化UI
        /// </summary>
        private void InitUI()
        {
            // Loading state: the loading panel is visible, the video and tip are hidden, and the
            // error and no-video panels are collapsed.
            IsExistVideoSource = true;
            sp_init.Visibility = System.Windows.Visibility.Visible;
            videoPlayer.Visibility = System.Windows.Visibility.Hidden;
            videoPlayerTip.Visibility = System.Windows.Visibility.Hidden;
            sp_videoError.Visibility = System.Windows.Visibility.Collapsed;
            sp_OnNoVideo.Visibility = System.Windows.Visibility.Collapsed;
             IsError = false;

        }
        /// <summary>
        /// 停止播放；isShowInit 时回到加载中的画面
        /// </summary>
        private void StopPlayer(bool isShowInit)
        {
            // This can be called from background tasks, as Disposed is. Invoke runs the body on
            // the UI thread and waits, so stopPlay has finished before the caller goes on.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => StopPlayer(isShowInit)));
                return;
            }
            IsOnPlay = false;
            mPlayer.stopPlay();
            videoPlayer.Visibility = System.Windows.Visibility.Hidden;
            videoPlayerTip.Visibility = System.Windows.Visibility.Hidden;
            // The stop command passes true to show the loading panel; full screen and dispose pass
            // false, which collapses it.
            sp_init.Visibility = isShowInit ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 释放播放器（控件里的播放器之后可再次开始播放）
        /// </summary>
        private void Disposed()
        {
            // Playback is stopped before the player is disposed.
            StopPlayer(false);
            mPlayer.Dispose();
        }

        /// <summary>
        /// 是否有视频源
        /// </summary>
        public bool IsExistVideoSource { get; set; }

        /// <summary>
        /// 重新播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void but_StatrVideo(object sender, RoutedEventArgs e)
        {
            // Returns the panels to the loading state and plays again unless playback was stopped
            // by command.
            sp_init.Visibility = System.Windows.Visibility.Visible;
            videoPlayer.Visibility = System.Windows.Visibility.Hidden;
            videoPlayerTip.Visibility = System.Windows.Visibility.Hidden;
            sp_videoError.Visibility = System.Windows.Visibility.Collapsed;
            sp_OnNoVideo.Visibility = System.Windows.Visibility.Collapsed;
            IsOnPlay = false;
            if (!IsStop)
            {
                StartPlayer();
            }
        }
        /// <summary>
        /// Only a true double-click enters full screen.
        /// </summary>
        private void videoPlayer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                FullScreen();
            }
        }

        /// <summary>
        /// 开始播放
        /// </summary>
        public void StartPlayer()
        {
            // Invoke is synchronous, so a retry task that calls this waits until playback has been
            // started on the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
              
                // While full screen is active, the full-screen window plays the stream and the
                // embedded player stays stopped.
                if (winFull != null)
                {
                    winFull.StartPlayer();
                    Console.WriteLine("####407##RTMP地址变更重新播放，RTMP地址：" + RTMPUrl.ToString());
                }
                else
                {
                    // Called with no argument, so the embedded player always uses full-fill render
                    // mode.
                    ConfigFillMode();

                    // Registers this control to receive onEventCallback. The second argument comes
                    // back as pUserData, which onEventCallback does not read.
                    mPlayer.setListener(this, new IntPtr(1));
                    // The player draws into the native handle of the WinForms host control, not
                    // into a WPF element.
                    mPlayer.setRenderFrame(winfrom_palyer.Handle);
                    mPlayer.startPlay(RTMPUrl.ToString(), TXEPlayType.PLAY_TYPE_LIVE_RTMP);
                    Console.WriteLine("####407##RTMP地址变更重新播放，RTMP地址：" + RTMPUrl.ToString());
                }
                // Clearing IsStop after starting lets later error events trigger retries.
                IsStop = false;
            }));


        }


        /// <summary>
        /// Only 0 and 1 are mapped; any other index leaves the render mode unchanged.
        /// </summary>
        private void ConfigFillMode(int fillModeIndex = 0)
        {
            switch (fillModeIndex)
            {
                case 0:
                    mPlayer.setRenderMode(TXERenderMode.RENDER_MODE_FULL_FILL_SCREEN);
                    break;
                case 1:
                    mPlayer.setRenderMode(TXERenderMode.RENDER_MODE_ADJUST_RESOLUTION);
                    break;
            }
        }

        /// <summary>
        /// Handles player events. Every change to controls is queued on the application dispatcher
        /// with BeginInvoke, while the retry count and the IsStop check run on the calling thread.
        /// </summary>
        public void onEventCallback(int eventId, System.Collections.Generic.Dictionary<string, string> paramsDic, IntPtr pUserData)
        {
            // The first frame hides the loading panel and shows the video and tip.
            if (eventId == PlayEventBegin)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    sp_init.Visibility = System.Windows.Visibility.Collapsed;
                    videoPlayer.Visibility = System.Windows.Visibility.Visible;
                    videoPlayerTip.Visibility = System.Windows.Visibility.Visible;
                    sp_videoError.Visibility = System.Windows.Visibility.Collapsed;
                    sp_OnNoVideo.Visibility = System.Windows.Visibility.Collapsed;
                    IsPalySucceed = true;
                }));
            }
            else if (eventId == PlayWarningReconnect)
            {
                // A reconnect warning changes the panels only when playback is stopped by command.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (IsStop)
                    {
                        sp_init.Visibility = System.Windows.Visibility.Visible;
                        videoPlayer.Visibility = System.Windows.Visibility.Hidden;
                        videoPlayerTip.Visibility = System.Windows.Visibility.Hidden;
                        sp_videoError.Visibility = System.Windows.Visibility.Collapsed;
                        sp_OnNoVideo.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }));
            }
            else if (eventId == PlayErrorNetDisconnect
                            || (eventId >= PlayWarningServerConnectFail && eventId <= PlayWarningServerDisconnect)
                            )
            {
                // Errors are ignored after a stop, so a stopped player is never restarted here.
                if (!IsStop)
                {
                    // Example: the first error raises Retrytime from 0 to 1 and restarts after one
                    // second; the errors that follow raise it to 2 and 3; the fourth shows the
                    // error panel and resets it to 0.
                    if (Retrytime < 3)
                    {
                        Retrytime++;
                        Task.Factory.StartNew(() =>
                        {
                            // The delay runs on a thread-pool thread, and IsStop is checked again
                            // afterwards so a stop during the wait cancels the restart.
                            Thread.Sleep(1000);
                            if (!IsStop)
                            {
                                StartPlayer();
                            }
                        });
                    }
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            sp_init.Visibility = System.Windows.Visibility.Collapsed;
                            videoPlayer.Visibility = System.Windows.Visibility.Hidden;
                            videoPlayerTip.Visibility = System.Windows.Visibility.Hidden;
                            sp_videoError.Visibility = System.Windows.Visibility.Visible;
                            sp_OnNoVideo.Visibility = System.Windows.Visibility.Collapsed;
                            // Full screen is closed so that the error panel, which belongs to the
                            // embedded view, can be seen.
                            if (winFull != null)
                            {
                                ExitFullScreen();
                            }
                            IsPalySucceed = true;
                            // Reset so that a later retry from the error panel or a restart gets
                            // its attempts again.
                            Retrytime = 0;
                        }));
                    }

                }
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// A double-click on the WinForms host enters full screen, because the host receives mouse
        /// input rather than the WPF element.
        /// </summary>
        private void winfrom_palyer_MouseDoubleClick(object sender, Forms.MouseEventArgs e)
        {
            if (e.Clicks == 2)
            {
                FullScreen();
            }
        }

        /// <summary>
        /// Enters full screen from the button whatever the current play state.
        /// </summary>
        private void FullButton_OnClick(object sender, RoutedEventArgs e)
        {
            FullScreen();
        }
        #endregion
    }

}
