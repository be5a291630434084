/*
 * Hosts a video player whose WinForms surface handle is handed to VideoMeetingVModel for
 * rendering. Full screen works by moving the videoPlayer element out of this control's grid into a
 * maximized, borderless VideoFullScreen window, and back again on exit. A "PlayerFillScreen" bool
 * message or a double-click on the surface starts the switch. Messenger registrations made on
 * DataContext changes are dropped on Unloaded.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WelriLix.Common;
using WelriLix.Views;
using WelriLix.Views.Live;
using WelriLix.ViewModels.Meeting.VideoMeeting;

namespace WelriLix
{
    /// <summary>
    /// TXLivePlayerControl.xaml 的交互逻辑
    /// </summary>
    public partial class TXLivePlayerControl : UserControl
    {
        private VideoFullScreen winFull;//全屏窗口

        public TXLivePlayerControl()
        {
            InitializeComponent();
            DataContextChanged += TXLivePlayerControl_DataContextChanged;
            this.Loaded += TXLivePlayerControl_Loaded;
        }

        /// <summary>
        /// 在unloaded中注销消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TXLivePlayerControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (CommonWindowBase.IsInDesignMode(this))
            {
                return;
            }
            // Removing before adding keeps exactly one Unloaded subscription, even when the
            // control is loaded several times.
            this.Unloaded -= TXLivePlayerControl_Unloaded;
            this.Unloaded += TXLivePlayerControl_Unloaded;

        }
        /// <summary>
        /// 注销消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TXLivePlayerControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);//unloaded中注销消息
        }

        /// <summary>
        /// datacontext绑定监听
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TXLivePlayerControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = this.DataContext as VideoMeetingVModel;
            if (vm != null)
            {
                // Passes the native window handle of the WinForms player to the view model, which
                // is how the player knows where to draw.
                vm.TXLivePlayer = winfrom_palyer.Handle;//给Txlive播放参数
                // Registered against this control, so the Unregister call in the Unloaded handler
                // also removes it.
                Messenger.Default.Register<bool>(this, "PlayerFillScreen", M =>
                {
                    if (M)
                    {
                        this.FullScreen();
                    }
                    else
                    {
                        this.ExitFullScreen();
                    }
                });
            }
        }

        /// <summary>
        /// 执行全屏
        /// </summary>
        private void FullScreen()
        {
            // Entering full screen a second time does nothing while a full-screen window already
            // exists.
            if (this.winFull != null)
            {
                return;
            }
            this.winFull = new VideoFullScreen();
            this.winFull.Background = new SolidColorBrush(System.Windows.Media.Colors.Black);
            this.winFull.WindowStyle = WindowStyle.None;
            this.winFull.WindowState = WindowState.Maximized;
            this.winFull.ShowInTaskbar = false;
            this.winFull.KeyDown += winFull_KeyDown;
            this.winFull.DataContext = this.DataContext;
            this.winFull.Show();
            // A WPF element can have only one parent, so videoPlayer has to leave grd before it is
            // added to the full-screen window's grid.
            this.grd.Children.Remove(this.videoPlayer);  //从本控件中将wpf控件移除
            this.winFull.grd.Children.Add(this.videoPlayer);//添加wpf控件到全屏窗口
          
           
        }
        /// <summary>
        /// 双击退出全屏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WinFull_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.ExitFullScreen();
        }

        private void winFull_KeyDown(object sender, KeyEventArgs e)
        {
            // Both branches call ExitFullScreen, so any key pressed in the full-screen window
            // exits it.
            switch (e.Key)
            {
                case Key.Escape:
                case Key.Space:
                    this.ExitFullScreen();
                    break;
                default:
                    this.ExitFullScreen();
                    break;
            }
        }

        /// <summary>
        /// 退出全屏
        /// </summary>
        private void ExitFullScreen()
        {
            // Returns without doing anything when full screen is not active.
            if (this.winFull == null || this.winFull.Content == null)
            {
                return;
            }
            // Moves the player back before closing the window, so videoPlayer is not closed along
            // with it.
            this.winFull.grd.Children.Remove(this.videoPlayer);  //从全屏窗口中将wpf控件移除
            this.grd.Children.Add(this.videoPlayer);  //添加wpf控件到本控件容器
            this.winFull.KeyDown -= winFull_KeyDown;
            this.winFull.Close();
            this.winFull = null;
            var vm = this.DataContext as VideoMeetingVModel;
            if (vm != null)
            {
                // Clears the view model's full-screen flag so its state matches the restored
                // layout.
                vm.IsFullScreen = false;
            }
        }

        private void Winfrom_palyer_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.FullScreen();
        }
    }
}
