/*
 * Hosts four video areas (the local camera and three participants) inside WinForms controls and
 * lets the user pick which one fills the large grid while the others sit in a strip below. On each
 * data-context change the view-model receives the native handles of those controls and the view
 * subscribes to Messenger tokens; the view-model uses those messages to swap the large picture,
 * toggle camera placeholders, expand the strip, enter full screen or switch to the screen-share
 * canvas. Each host grid's Tag records whether it is the large one. Swaps are refused while
 * sharing is on or while a share is being ended. Full screen moves the `controls` element into a
 * separate window and back.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using WelriLix.Common;
using WelriLix.PlainObject.Meeting.VideoMeeting;
using WelriLix.Views;
using WelriLix.Views.Live;
using VModel = WelriLix.ViewModels.Meeting.VideoMeeting.VideoMeetingVModel;

namespace WelriLix
{
    /// <summary>
    /// PreviewVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewVideoView : UserControl
    {

        /// <summary>
        /// Non-null exactly while the full-screen window is open; FullScreen, ExitFullScreen and
        /// the double-click handlers use it as the full-screen state.
        /// </summary>
        private VideoFullScreen winFull;//全屏窗口

        private System.Windows.Forms.Label label;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;

        /// <summary>
        /// View-model taken from DataContext; null until a matching DataContext is set, and several
        /// handlers return early in that case.
        /// </summary>
        private VModel VModel;

        public PreviewVideoView()
        {
            InitializeComponent();

            Loaded += PreviewVideoView_Loaded;
            SizeChanged += PreviewVideoView_SizeChanged;
            DataContextChanged += PreviewVideoView_DataContextChanged;
        }
        //系统tip
        private System.Windows.Forms.ToolTip p = new System.Windows.Forms.ToolTip();
        //视频画面
        private PanelControl.VideoPanelControl panelPreview88 = new PanelControl.VideoPanelControl();
        private PanelControl.VideoPanelControl panelPreview18 = new PanelControl.VideoPanelControl();
        private PanelControl.VideoPanelControl panelPreview28 = new PanelControl.VideoPanelControl();
        private PanelControl.VideoPanelControl panelPreview38 = new PanelControl.VideoPanelControl();
        //全屏面板，桌面共享时的画布
        private System.Windows.Forms.Panel pane33 = new System.Windows.Forms.Panel();
        #region 屏幕共享

        /// <summary>
        /// 是否正在屏幕共享中
        /// </summary>
        private bool IsScreenCapture = false;

        #endregion

        #region 用户视频尺寸

        /// <summary>
        /// Cached strip height; when it is zero or less, GetUserVideoHeight recomputes it from the
        /// control's own height.
        /// </summary>
        private double userVideoHeight = 0;//用户视频大画面的高度
        private double userVideoWidth = 0;//用户视频大画面的宽度
        #endregion
        private void PreviewVideoView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        #region 事件
        /// <summary>
        /// 当前页面关闭
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// 预览视频载入完成
        /// </summary>
        private void PreviewVideoView_Loaded(object sender, RoutedEventArgs e)
        {

            // Skips runtime setup in the designer, where the meeting view-model and layout sizes
            // are not available.
            if (CommonWindowBase.IsInDesignMode(this))
                return;
			this.IsScreenCapture = false;
            // May read 0 if the strip is collapsed or not yet measured; GetUserVideoHeight then
            // computes a fallback on first use.
            userVideoHeight = meetingUserVideo.ActualHeight;
            userVideoWidth = meetingUserVideo.ActualWidth;

            // Loaded can fire more than once, so the handler is removed before it is added to keep
            // exactly one Unloaded subscription.
            this.Unloaded -= PreviewVideoView_Unloaded;
            this.Unloaded += PreviewVideoView_Unloaded;

        }

        private void PreviewVideoView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops every Messenger registration made for this view in
            // PreviewVideoView_DataContextChanged, so the closures no longer touch controls that
            // are off screen.
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// 显示label的配置
        /// </summary>
        /// <returns></returns>
        public System.Windows.Forms.Label CreationLabelControl()
        {
            // Builds a 35×15 label docked to the top, with white bold 9-point text on black and a
            // 10-pixel left padding.
            return new System.Windows.Forms.Label()
            {
                Height = 15,
                Width = 35,
                Dock = System.Windows.Forms.DockStyle.Top,
                BackColor = System.Drawing.Color.Black,
                ForeColor = System.Drawing.Color.White,
                Font = new Font("微软雅黑", 9, System.Drawing.FontStyle.Bold),
                Padding = new System.Windows.Forms.Padding(10, 0, 0, 0)
            };
        }

        /// <summary>
        /// 上下文改变事件
        /// </summary>
        private void PreviewVideoView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The `as` cast yields null for any other DataContext type, and then no handles are
            // assigned and no messages are registered.
            VModel = this.DataContext as VModel;

            if (VModel != null)
            {
                // Reading Handle on a WinForms control creates its window handle if needed; the
                // view-model uses these four handles to tell the video areas apart, and the same
                // handles are compared in SetVideoPictureChange and SetMaxPreview.
                VModel.MCameraLocalVideo.Handle = ((System.Windows.Forms.Control)videoPreview).Handle;
                VModel.Addressor1View.Handle = ((System.Windows.Forms.Control)addressor1).Handle;
                VModel.Addressor2View.Handle = ((System.Windows.Forms.Control)addressor2).Handle;
                VModel.Addressor3View.Handle = ((System.Windows.Forms.Control)addressor3).Handle;

                // Resets the layout after data loads: the strip is collapsed to a 30-pixel row
                // with the expand bar showing, and butVideoDown.Tag is set to false, a value later
                // code reads through ToString.
                Messenger.Default.Register<bool>(this, "LoadDataComplete", (M) =>
                {
                    butVideoDown.Tag = false;

                    butVideoDown.Content = "展开";
                    //还原默认状态
                    bor_displayVideo.Visibility = Visibility.Visible;
                    meetingUserVideo.Visibility = Visibility.Collapsed;
                    row_userVideoHeight.Height = new GridLength(30);

                    grd_downControl.Visibility = Visibility.Visible;
                });
                //隐藏或显示底下画面
                Messenger.Default.Register<ViewHandleItem>(this, "UserPreviewChange", (M) =>
                {
                    // A null item carries no handle and only asks for the strip's visibility to be
                    // checked again.
                    if (M == null)
                    {
                        LogHelper.SaveLogInfo(this.GetType(), "窗口变成变化为事件调用UserPreviewChange");
                        UpdateControlsDisplay();
                        return;
                    }
                    // While sharing, the large grid is hidden behind the share canvas, so no host
                    // is moved into it.
                    if (IsScreenCapture == false)
                    {
                        SetMaxPreview(M);
                        UpdateControlsDisplay();
                    }

                });
                Messenger.Default.Register<KeyValuePair<ViewHandleItem, bool>>(this, "UserPictureChnage", (M) =>
                {
                    // The message pairs a video handle with whether its camera picture should
                    // show; see SetVideoPictureChange.
                    SetVideoPictureChange(M.Key.Handle, M.Value);
                });
                Messenger.Default.Register<bool>(this, "OpenUserPreview", (M) =>
                {
                    
                    // Acts only when the strip is collapsed (Tag not "true"), so repeated messages
                    // do not reset an already expanded strip.
                    if ((butVideoDown.Tag.ToString().ToLower() != "true"))
                    {
                        LogHelper.SaveLogInfo(this.GetType(), $"【OpenUserPreview】窗口变成变化为收起状态，大画面高度为：{userVideoHeight}");
                        butVideoDown.Tag = true;
                        butVideoDown.Content = "收起";
                        bor_displayVideo.Visibility = Visibility.Collapsed;
                        // Expands the strip row to the cached or computed height, for example 200
                        // for an 800-high control.
                        row_userVideoHeight.Height = new GridLength(GetUserVideoHeight());
                        meetingUserVideo.Visibility = Visibility.Visible;
                    }
                });
                //全屏
                Messenger.Default.Register<bool>(this, "VideoFullScreenChange", (M) =>
                {
                    // True enters full screen and false leaves it; both methods ignore calls that
                    // do not match the current state.
                    if (M)
                    {
                        FullScreen();
                    }
                    else
                    {
                        ExitFullScreen();
                    }
                });
                //屏幕共享
                Messenger.Default.Register<bool>(this, "ScreenCaptureViewChange", (M) =>
                {
                    // True hides whichever host is currently large and shows the share canvas
                    // grd_sc; the IsScreenCapture flag then makes the swap methods and FullScreen
                    // refuse to act.
                    if (M)
                    {
                        IsScreenCapture = true;
                        (GetMaxVideoPreview() as Grid).Visibility = Visibility.Collapsed;
                        grd_sc.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Ending the share also clears IsOnEndScreenCapture, which
                        // Button_PreviewMouseLeftButtonUp set when the end command was sent, so
                        // swaps are allowed again.
                        IsScreenCapture = false;
                        (GetMaxVideoPreview() as Grid).Visibility = Visibility.Visible;
                        grd_sc.Visibility = Visibility.Collapsed;
                        IsOnEndScreenCapture = false;
                    }
                });
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 获取用户视频区域的高度
        /// </summary>
        /// <returns></returns>
        public double GetUserVideoHeight()
        {
            // The value is computed only while no positive height is cached; after that the same
            // number is returned even if the control is resized.
            if (userVideoHeight <= 0)
            {
                // Before layout ActualHeight is 0, so the height comes from Tag, which must then
                // hold a boxed double for the unboxing cast.
                if (this.ActualHeight <= 0)
                {
                    userVideoHeight = (double)this.Tag / 10 * 2.5;
                }
                else
                {
                    // The strip takes a quarter of the height: 800 / 10 × 2.5 = 200.
                    userVideoHeight = this.ActualHeight / 10 * 2.5;
                }
            }
            return userVideoHeight;
        }

        /// <summary>
        /// 验证是否正在屏幕共享中
        /// </summary>
        /// <returns></returns>
        public bool VerifyIsScreenCapture()
        {
            // With no view-model there is no dialog to show, so sharing is reported as off.
            if (VModel == null)
                return false;
            // Returns true after telling the user they cannot switch pictures; the callers treat
            // true as "abort the swap".
            if (IsScreenCapture)
            {
                VModel.ShowDialog("您当前正在屏幕广播,不能切换画面!", "提示", null);
                return true;
            }
            return false;
        }
        #endregion
        #region 视频窗口交互
        #region 参会人1
        /// <summary>
        /// WinForms click on the first participant's control; SetMaxPreview also calls it with null
        /// arguments.
        /// </summary>
        private void Addressor1_Click(object sender, EventArgs e)
        {

            Addressor1Click();

        }

        private void Addressor1Click()
        {
            // Swaps are ignored while the end-share command is still running.
            if (IsOnEndScreenCapture)
            {
                //正在执行结束窗口操作
                return;
            }

            if (VerifyIsScreenCapture())
                return;

            // A Tag of true means this host is already the large one, so there is nothing to swap.
            if (wfiAddressor1.Tag == null || bool.Parse(wfiAddressor1.Tag.ToString()))
            {
                return;
            }
            UIElement preview1 = wfiAddressor1;

            UIElement preview2 = GetMaxVideoPreview();
            // The Tags are switched before the grids move, so GetMaxVideoPreview now reports the
            // clicked host as the large one.
            wfiAddressor1.Tag = true;
            (preview2 as Grid).Tag = false;
            //把最大图中的菜单栏转移
            userGrd.Children.Remove(preview1);
            // An element can have only one parent, so each grid is removed from its panel before
            // it is added to the other.
            grd.Children.Remove(preview2);
            // The old large host takes over the clicked host's column in the strip.
            Grid.SetColumn(preview2, Grid.GetColumn(preview1));
            userGrd.Children.Add(preview2);
            grd.Children.Add(preview1);

            // The view-model is told which native handle is now shown large.
            VModel.MaxPreview = ((System.Windows.Forms.Control)addressor1).Handle;

            // Keeps the playback tip on top after the strip's children change.
            UpdateDisplayControl(preview2);
        }

        #endregion
        #region 参会人摄像头
        private void videoPreview_Click(object sender, EventArgs e)
        {
            VideoPreviewClick();
        }

        /// <summary>
        /// Same swap as Addressor1Click but for the local camera host `wfi`; the camera control is
        /// hidden during the move and shown again at the end.
        /// </summary>
        private void VideoPreviewClick()
        {
            if (IsOnEndScreenCapture)
            {
                //正在执行结束窗口操作
                return;
            }
            if (VerifyIsScreenCapture())
                return;

            // `wfi` already being the large host ends the click here.
            if (wfi.Tag == null || bool.Parse(wfi.Tag.ToString()))
            {
                return;
            }
            UIElement preview1 = wfi;
            UIElement preview2 = GetMaxVideoPreview();
            wfi.Tag = true;
            (preview2 as Grid).Tag = false;
            videoPreview.Visible = false;
            //把最大图中的菜单栏转移
            userGrd.Children.Remove(preview1);
            grd.Children.Remove(preview2);
            grd.Children.Add(preview1);
            userGrd.Children.Add(preview2);
            VModel.MaxPreview = ((System.Windows.Forms.Control)videoPreview).Handle;
            // Whichever host was large, it takes the camera host's former column in the strip.
            if ((preview2 as Grid).Name.Equals("wfiAddressor1"))
            {
                Grid.SetColumn(preview2, Grid.GetColumn(preview1));
            }
            else if ((preview2 as Grid).Name.Equals("wfiaddressor2"))
            {
                Grid.SetColumn(preview2, Grid.GetColumn(preview1));
            }
            else
            {
                Grid.SetColumn(preview2, Grid.GetColumn(preview1));
            }
            UpdateDisplayControl(preview2);
            videoPreview.Visible = true;
        }
        #endregion

        #region 参会人2

        private void Addressor2_Click(object sender, EventArgs e)
        {

            Addressor2Click();

        }
        /// <summary>
        /// Same swap as Addressor1Click for the second participant, with a z-index set on the host
        /// that moves down.
        /// </summary>
        private void Addressor2Click()
        {

            if (IsOnEndScreenCapture)
            {
                //正在执行结束窗口操作
                return;
            }
            if (VerifyIsScreenCapture())
                return;

            // The second participant already being the large host ends the click here.
            if (wfiaddressor2.Tag == null || bool.Parse(wfiaddressor2.Tag.ToString()))
            {
                return;
            }
            UIElement preview1 = wfiaddressor2;

            UIElement preview2 = GetMaxVideoPreview();
            wfiaddressor2.Tag = true;
            (preview2 as Grid).Tag = false;
            //把最大图中的菜单栏转移
            userGrd.Children.Remove(preview1);
            grd.Children.Remove(preview2);
            grd.Children.Add(preview1);
            Grid.SetColumn(preview2, Grid.GetColumn(preview1));
            userGrd.Children.Add(preview2);

            VModel.MaxPreview = ((System.Windows.Forms.Control)addressor2).Handle;
            // ZIndex 1 draws the moved-down host above strip siblings left at the default 0.
            Panel.SetZIndex(preview2, 1);
            UpdateDisplayControl(preview2);
        }

        #endregion

        #region 参会人3
        private void Addressor3_Click(object sender, EventArgs e)
        {
            Addressor3Click();
        }

        /// <summary>
        /// Same swap as Addressor1Click for the third participant, with a z-index set on the host
        /// that moves down.
        /// </summary>
        private void Addressor3Click()
        {

            if (IsOnEndScreenCapture)
            {
                //正在执行结束窗口操作
                return;
            }
            if (VerifyIsScreenCapture())
                return;

            // The third participant already being the large host ends the click here.
            if (wfiaddressor3.Tag == null || bool.Parse(wfiaddressor3.Tag.ToString()))
            {
                return;
            }
            UIElement preview1 = wfiaddressor3;

            UIElement preview2 = GetMaxVideoPreview();
            wfiaddressor3.Tag = true;
            (preview2 as Grid).Tag = false;
            //把最大图中的菜单栏转移
            userGrd.Children.Remove(preview1);
            grd.Children.Remove(preview2);
            grd.Children.Add(preview1);
            Grid.SetColumn(preview2, Grid.GetColumn(preview1));
            userGrd.Children.Add(preview2);

            VModel.MaxPreview = ((System.Windows.Forms.Control)addressor3).Handle;
            // ZIndex 1 draws the moved-down host above strip siblings left at the default 0.
            Panel.SetZIndex(preview2, 1);
            UpdateDisplayControl(preview2);
        }

        #endregion



        /// <summary>
        /// 播放视频提示
        /// </summary>
        public void UpdateDisplayControl(UIElement control)
        {
            // The control argument is not read; removing and re-adding videoPlayerTip makes it the
            // last child of grd_downControl, so it draws over siblings that share its z-index.
            grd_downControl.Children.Remove(videoPlayerTip);
            grd_downControl.Children.Add(videoPlayerTip);
        }

        /// <summary>
        /// 获取最前面的视频窗口
        /// </summary>
        /// <returns></returns>
        private UIElement GetMaxVideoPreview()
        {
            // Checks the Tags in a fixed order (camera, then participants 1 to 3) and returns the
            // first marked true, or null when none is.
            UIElement preview = null;
            if (wfi.Tag != null && bool.Parse(wfi.Tag.ToString()))
            {
                preview = wfi;
            }
            else if (wfiAddressor1.Tag != null && bool.Parse(wfiAddressor1.Tag.ToString()))
            {
                preview = wfiAddressor1;
            }
            else if (wfiaddressor2.Tag != null && bool.Parse(wfiaddressor2.Tag.ToString()))
            {
                preview = wfiaddressor2;
            }
            else if (wfiaddressor3.Tag != null && bool.Parse(wfiaddressor3.Tag.ToString()))
            {
                preview = wfiaddressor3;
            }

            return preview;
        }

        /// <summary>
        /// 更新图像是否显示
        /// </summary>
        public void UpdateControlsDisplay()
        {
            // Only the three participant hosts are checked; when all are collapsed the strip is
            // closed to the 30-pixel expand bar.
            if (wfiAddressor1.Visibility == Visibility.Collapsed && wfiaddressor2.Visibility == Visibility.Collapsed
               && wfiaddressor3.Visibility == Visibility.Collapsed)
            {
                //大画面不显示
                LogHelper.SaveLogInfo(this.GetType(), "【UpdateControlsDisplay】窗口变成变化为收起状态，展开");
                butVideoDown.Tag = false;
                butVideoDown.Content = "展开";
                bor_displayVideo.Visibility = Visibility.Visible;
                meetingUserVideo.Visibility = Visibility.Collapsed;

                row_userVideoHeight.Height = new GridLength(30);//大图展开按钮高度
            }
        }

        /// <summary>
        /// Cleared while the full-screen window is being built, so a second request during that
        /// time is ignored.
        /// </summary>
        private bool FullScreenAccomplish = true;//全屏操作是否执行完毕
        /// <summary>
        /// Cleared while ExitFullScreen runs, so a re-entrant exit returns at once.
        /// </summary>
        private bool CloseAccomplish = true;//关闭操作是否执行完毕

        /// <summary>
        /// 全屏
        /// </summary>
        private void FullScreen()
        {
            if (this.FullScreenAccomplish == false)
            {
                return;
            }
            // Full screen is refused during sharing and the user is told why.
            if (IsScreenCapture)
            {
                VModel.ShowDialog("您当前正在屏幕广播,不能全屏!", "提示", null);
                return;
            }
            try
            {
                // A window that already exists means full screen is on, so a second request does
                // nothing.
                if (this.winFull != null)
                {
                    return;
                }
                Console.WriteLine("");
                this.FullScreenAccomplish = false;
                // A borderless, maximized black window kept out of the taskbar, sharing this
                // view's DataContext so its bindings resolve.
                winFull = new VideoFullScreen
                {
                    Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black),
                    ShowInTaskbar = false,
                    WindowStyle = WindowStyle.None,
                    WindowState = WindowState.Maximized
                };
                winFull.KeyDown += winFull_KeyDown;
                winFull.DataContext = this.DataContext;
                winFull.Show();

                // `controls` is moved out of the page grid into the window's grid; ExitFullScreen
                // moves it back.
                grid.Children.Remove(controls);
                // In full screen the strip uses 15% of the window height: 1080 / 10 × 1.5 = 162.
                meetingUserVideo.Height = winFull.ActualHeight / 10 * 1.5;
                winFull.grd.Children.Add(controls);
                FullScreenAccomplish = true;
            }
            catch (Exception)
            {
                // On any failure the window is unhooked, closed and dropped, so a later call can
                // try again.
                winFull.KeyDown -= winFull_KeyDown;
                winFull.Close();
                winFull = null;
            }
        }

        /// <summary>
        /// 画布双击退出全屏
        /// </summary>
        private void WinFull_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExitFullScreen();
        }

        /// <summary>
        /// 按键退出全屏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void winFull_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape, Space and every other key all leave full screen.
            switch (e.Key)
            {
                case System.Windows.Input.Key.Escape:
                case System.Windows.Input.Key.Space:
                    this.ExitFullScreen();
                    break;
                default:
                    this.ExitFullScreen();
                    break;
            }
        }

        /// <summary>
        /// 设置摄像头开关
        /// </summary>
        /// <param name="ipr">画面句柄</param>
        /// <param name="value">是否显示</param>
        public void SetVideoPictureChange(IntPtr ipr, bool value)
        {
            // The handle is compared with each of the four controls; false shows the placeholder
            // host and hides the video host, true does the reverse.
            if (ipr == ((System.Windows.Forms.Control)videoPreview).Handle)
            {
                if (value == false)
                {
                    trtcVideo.Visibility = Visibility.Collapsed;
                    wfh_initialHost.Visibility = Visibility.Visible;
                }
                else
                {
                    trtcVideo.Visibility = Visibility.Visible;
                    wfh_initialHost.Visibility = Visibility.Collapsed;
                }
            }
            if (ipr == ((System.Windows.Forms.Control)addressor1).Handle)
            {
                if (value == false)
                {
                    trtcVideo1.Visibility = Visibility.Collapsed;
                    wfh_Addressor1Host.Visibility = Visibility.Visible;
                }
                else
                {
                    trtcVideo1.Visibility = Visibility.Visible;
                    wfh_Addressor1Host.Visibility = Visibility.Collapsed;
                }
            }
            if (ipr == ((System.Windows.Forms.Control)addressor2).Handle)
            {
                if (value == false)
                {
                    trtcVideo2.Visibility = Visibility.Collapsed;
                    wfh_Addressor2Host.Visibility = Visibility.Visible;

                }
                else
                {
                    trtcVideo2.Visibility = Visibility.Visible;
                    wfh_Addressor2Host.Visibility = Visibility.Collapsed;
                }
            }
            if (ipr == ((System.Windows.Forms.Control)addressor3).Handle)
            {
                if (value == false)
                {
                    trtcVideo3.Visibility = Visibility.Collapsed;
                    wfh_Addressor3Host.Visibility = Visibility.Visible;

                }
                else
                {
                    trtcVideo3.Visibility = Visibility.Visible;
                    wfh_Addressor3Host.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Uses the same click path as the user, so the sharing, end-share and already-large checks
        /// all still apply.
        /// </summary>
        public void SetMaxPreview(ViewHandleItem ipr)
        {
            if (ipr.Handle == ((System.Windows.Forms.Control)videoPreview).Handle)
            {
                videoPreview_Click(null, null);
            }
            if (ipr.Handle == ((System.Windows.Forms.Control)addressor1).Handle)
            {
                Addressor1_Click(null, null);
            }
            if (ipr.Handle == ((System.Windows.Forms.Control)addressor2).Handle)
            {
                Addressor2_Click(null, null);
            }
            if (ipr.Handle == ((System.Windows.Forms.Control)addressor3).Handle)
            {
                Addressor3_Click(null, null);
            }
        }

        /// <summary>
        /// 退出全屏
        /// </summary>
        private void ExitFullScreen()
        {
            // Returns when not in full screen, when the window has no content, or when an exit is
            // already running.
            if (this.winFull == null || this.winFull.Content == null || CloseAccomplish == false)
            {
                return;
            }
            try
            {
                CloseAccomplish = false;

                // Reverses FullScreen: `controls` returns to `grid` and the strip gets its normal
                // height again.
                winFull.grd.Children.Remove(controls);
                meetingUserVideo.Height = GetUserVideoHeight();
                grid.Children.Add(controls);
                winFull.KeyDown -= winFull_KeyDown;
                winFull.Close();
                winFull = null;
                // The view-model's full-screen flag is cleared here because leaving by key or
                // double-click does not go through the view-model.
                VModel video = this.DataContext as VModel;
                if (video != null)
                {
                    video.IsFullScreen = false;
                }
                CloseAccomplish = true;
                // The row height follows the expand button: "false" means the strip is collapsed
                // to 30, otherwise it uses the strip height.
                if (this.butVideoDown.Tag.ToString().ToLower().Contains("false"))
                {
                    row_userVideoHeight.Height = new GridLength(30);
                }
                else
                {
                    row_userVideoHeight.Height = new GridLength(GetUserVideoHeight());
                }
            }
            catch (Exception)
            {

                // On failure the window is still closed and dropped so full screen can be entered
                // again.
                winFull.KeyDown -= winFull_KeyDown;
                winFull.Close();
                winFull = null;
            }
        }
        #endregion

        #region Tip
        /// <summary>
        /// 鼠标是否已进入本地摄像头
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VideoPreview_MouseEnter(object sender, EventArgs e)
        {
            // One shared ToolTip is used; RemoveAll clears the previous control's text so only the
            // hovered control's name shows.
            if (VModel == null)
                return;
            //本地摄像头名字
            p.RemoveAll();
            p.ShowAlways = true;
            p.SetToolTip(videoPreview, VModel?.MCameraLocalVideo.UserName);
        }
        /// <summary>
        /// 鼠标是否已进入参会人3
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Addressor3_Opened(object sender, RoutedEventArgs e)
        {
            // Sets the third participant's name as the tooltip without clearing the others first.
            if (VModel == null)
                return;
            p.ShowAlways = true;
            //参会人3名字
            p.SetToolTip(addressor3, VModel?.Addressor3View.UserName);
        }
        /// <summary>
        /// 鼠标是否已离开参会人3
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Addressor3_Closed(object sender, RoutedEventArgs e)
        {
            //取消参会人3名字
            p.RemoveAll();
        }

        /// <summary>
        /// 鼠标是否已离开参会人2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Addressor2_Closed(object sender, RoutedEventArgs e)
        {
            //取消参会人2名字
            p.RemoveAll();
        }

        /// <summary>
        /// 鼠标是否已进入参会人2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Addressor2_Opened(object sender, RoutedEventHandler e)
        {
            // Sets the second participant's name as the tooltip without clearing the others first.
            if (VModel == null)
                return;
            p.ShowAlways = true;
            //参会人2名字
            p.SetToolTip(addressor2, VModel?.Addressor2View.UserName);
        }

        /// <summary>
        /// 鼠标是否已进入参会人Mouse1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Addressor1_Opened(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 鼠标是否已离开参会人1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Addressor1_Closed_1(object sender, RoutedEventArgs e)
        {
            //取消参会人1名字
            p.RemoveAll();
        }

        /// <summary>
        /// 鼠标是否已离开参会人Mouse1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Addressor1_Closed(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 鼠标进入参会人3
        /// </summary>
        private void Addressor3_MouseEnter(object sender, EventArgs e)
        {
            // Clears any earlier tooltip, then shows the third participant's name.
            if (VModel == null)
                return;
            p.RemoveAll();
            p.ShowAlways = true;
            p.SetToolTip(addressor3, VModel?.Addressor3View.UserName);
        }

        /// <summary>
        /// 鼠标进入参会人2
        /// </summary>
        private void Addressor2_MouseEnter(object sender, EventArgs e)
        {
            // Clears any earlier tooltip, then shows the second participant's name.
            if (VModel == null)
                return;
            p.RemoveAll();
            p.ShowAlways = true;
            p.SetToolTip(addressor2, VModel?.Addressor2View.UserName);
        }

        /// <summary>
        /// 鼠标进入参会人1
        /// </summary>
        private void Addressor1_MouseEnter(object sender, EventArgs e)
        {
            // Clears any earlier tooltip, then shows the first participant's name.
            if (VModel == null)
                return;
            p.RemoveAll();
            p.ShowAlways = true;
            p.SetToolTip(addressor1, VModel?.Addressor1View.UserName);
        }
        #endregion
        #region 截屏按钮


        private void Button_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The flag is set before the command runs so swap clicks are ignored until the
            // "ScreenCaptureViewChange" false message clears it.
            IsOnEndScreenCapture = true;
            VModel.EndScreenCaptureICommand?.Execute(true);
            // Leaving Handled false lets the mouse-up keep routing, so the button's own click
            // handling still runs.
            e.Handled = false;
        }

        //正在执行结束窗口操作
        private bool IsOnEndScreenCapture = false;
        #endregion

        private void Grd_sc_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A single click does nothing; a double click toggles full screen on the share canvas.
            if (e.ClickCount < 2)
            {
                return;
            }
            if (this.winFull != null)
            {
                ExitFullScreen();
                return;
            }
            FullScreen();
        }

        /// <summary>
        /// A double click on the third participant's control toggles full screen the same way.
        /// </summary>
        private void Addressor3_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.winFull != null)
            {
                ExitFullScreen();
                return;
            }
            FullScreen();
        }

        /// <summary>
        /// 展开和收起大画面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The button toggles the strip; the log line marks the state change.
            LogHelper.SaveLogInfo(this.GetType(), "窗口变成变化为事件调用Button_Click");
            IsDisplayUserView();
        }
        /// <summary>
        /// 显示与隐藏放大图片和小窗口图片(用户展示)
        /// </summary>
        private void IsDisplayUserView()
        {
            // Tag "true" means the strip is open: it collapses to the 30-pixel bar and the button
            // reads 展开; otherwise it opens to GetUserVideoHeight and the button reads 收起.
            if (this.butVideoDown.Tag.ToString().ToLower().Contains("true"))
            {
                LogHelper.SaveLogInfo(this.GetType(), "【IsDisplayUserView】窗口变成变化为收起状态，展开");
                butVideoDown.Tag = false;
                butVideoDown.Content = "展开";
                meetingUserVideo.Visibility = Visibility.Collapsed;
                bor_displayVideo.Visibility = Visibility.Visible;
                row_userVideoHeight.Height = new GridLength(30);
            }
            else
            {
                LogHelper.SaveLogInfo(this.GetType(), "【IsDisplayUserView】窗口变成变化为收起状态，收起");
                butVideoDown.Tag = true;
                butVideoDown.Content = "收起";
                row_userVideoHeight.Height = new GridLength(GetUserVideoHeight());
                bor_displayVideo.Visibility = Visibility.Collapsed;
                meetingUserVideo.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 本地摄像头画面鼠标点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void videoPreviewClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // WPF mouse route into the same camera swap as the WinForms click.
            VideoPreviewClick();
        }

        /// <summary>
        /// 最大视频Addressor3鼠标点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Addressor3Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // WPF mouse route into the same third-participant swap.
            Addressor3Click();
        }
        /// <summary>
        /// 最大视频Addressor2鼠标点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Addressor2Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // WPF mouse route into the same second-participant swap.
            Addressor2Click();
        }

        /// <summary>
        /// 最大视频Addressor1鼠标点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Addressor1Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // WPF mouse route into the same first-participant swap.
            Addressor1Click();

        }

    }
}
