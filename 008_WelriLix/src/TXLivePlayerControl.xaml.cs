/*
 * Hosts a live video player that draws into a WinForms picture box handle and can switch between
 * inline and full-screen display. When the DataContext becomes a VideoMeetingVModel, the control
 * binds the player's render target and listens for the "PlayerFillScreen" bool message. True
 * enters full screen and false leaves it. Full screen moves the videoPlayer element out of grd
 * into the grid of a borderless, maximized VideoFullScreen window, and exiting moves it back. The
 * Messenger registrations are removed when the hosting window starts closing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Views.Live;

namespace WelriLix
{
    /// <summary>
    /// TXLivePlayerControl.xaml 的交互逻辑
    /// </summary>
    public partial class TXLivePlayerControl : UserControl
    {
        /// <summary>
        /// Non-null only while the full-screen window is open. FullScreen checks it to avoid
        /// opening a second window, and ExitFullScreen clears it.
        /// </summary>
        VideoFullScreen winFull;

        public TXLivePlayerControl()
        {
            InitializeComponent();

            this.DataContextChanged += TXLivePlayerControl_DataContextChanged;
            this.Loaded += TXLivePlayerControl_Loaded;
        }

        private void TXLivePlayerControl_Loaded(object sender, RoutedEventArgs e)
        {
            // At design time there is no real hosting window to hook, so the Closing subscription
            // is skipped.
            if (Views.CommonWindowBase.IsInDesignMode(this))
                return;
            var pW = Window.GetWindow(this);
            pW.Closing += OnClosing;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Removes every Messenger registration this control made, including the
            // "PlayerFillScreen" handler, so the message no longer reaches a control whose window
            // is gone.
            Messenger.Default.Unregister(this);
        }

        private void TXLivePlayerControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            VideoMeetingVModel vd = this.DataContext as VideoMeetingVModel;
            if (vd != null)
            {
                // The view model's player renders into the native handle of the WinForms picture
                // box, not a WPF element.
                vd.TXLivePlayer.setRenderFrame(winfrom_palyer.Handle);
                // Registered only when the new DataContext is a VideoMeetingVModel. Other
                // DataContext values leave full screen reachable only by double-clicking the
                // picture box.
                Messenger.Default.Register<bool>(this, "PlayerFillScreen", M =>
                {
                    if (M)
                    {
                        FullScreen();
                    }
                    else
                    {
                        ExitFullScreen();
                    }
                });
            }
        }

        private void FullScreen()
        {
            if (winFull != null)
            {
                return;
            }

            winFull = new VideoFullScreen();
            winFull.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            winFull.WindowStyle = WindowStyle.None;
            winFull.WindowState = WindowState.Maximized;
            winFull.ShowInTaskbar = false;
            winFull.KeyDown += winFull_KeyDown;
            // The full-screen window shares the same view model, so its bindings still work after
            // videoPlayer moves into it.
            winFull.DataContext = this.DataContext;

            winFull.Show();
            // A WPF element can have only one parent, so videoPlayer must be removed from grd
            // before it is added to the full-screen grid; adding it first would throw.
            grd.Children.Remove(videoPlayer);
            winFull.grd.Children.Add(videoPlayer);
        }


        private void WinFull_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ExitFullScreen();
        }

        void winFull_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape, Space and every other key all exit full screen.
            switch (e.Key)
            {
                case Key.Escape:
                case Key.Space:
                    ExitFullScreen(); break;
                default:
                    ExitFullScreen(); break;
            }
        }

        private void ExitFullScreen()
        {
            // Returns early when no full-screen window is open, so a repeated false message or a
            // second key press does nothing.
            if (winFull == null || winFull.Content == null)
                return;
            winFull.grd.Children.Remove(videoPlayer);
            grd.Children.Add(videoPlayer);

            winFull.KeyDown -= winFull_KeyDown;
            winFull.Close();
            winFull = null;

            VideoMeetingVModel vd = this.DataContext as VideoMeetingVModel;
            // Clears the view model's full-screen flag so it matches the inline layout that has
            // just been restored.
            if (vd != null) vd.IsFullScreen = false;

        }

        private void Winfrom_palyer_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            FullScreen();
        }
    }
}
