/*
 * Main video meeting window backed by a VideoMeetingVModel. It mirrors minimize and restore into
 * the model's IsMinimized and runs the model's load command once the window is shown. Closing is
 * routed through the model. An ordinary close is cancelled and handed to
 * CloseVideoMeetingICommand. A bool message on the CloseVideoMeeting{MeetingId} token instead
 * marks the exit as confirmed and closes the window for real.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using CenterMeetingLibrary;
using System.Windows.Threading;

namespace WelriLix.Views.Meeting.VideoMeeting
{
    /// <summary>
    /// VideoMeetingView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoMeetingView : Window
    {
        private VideoMeetingVModel vm;
        /// <summary>
        /// Set only by the close message; it lets the next Closing event go through without being
        /// cancelled.
        /// </summary>
        private bool isOnExitRoom = false;

        public VideoMeetingView()
        {
            // Setup errors are logged rather than rethrown, so constructing the window does not
            // fail.
            try
            {
                InitializeComponent();

                this.Loaded += VideoMeetingView_Loaded;
                this.StateChanged += VideoMeetingView_StateChanged;
                CommonWindowBase.RegisterWindow(this, true);

                this.DataContextChanged += VideoMeetingView_DataContextChanged;
            }
            catch (Exception e)
            {
                LogHelper.SaveLogInfo(this.GetType(), $"加载视频会议UI出现错误：{e?.ToString()}", LogHelper.LogLevel.Error);
            }
        }

        private void VideoMeetingView_StateChanged(object sender, EventArgs e)
        {
            // IsMinimized becomes true on minimize and false on maximize or normal; nothing
            // changes while vm is still null.
            if (this.WindowState == WindowState.Minimized && vm != null)
            {
                vm.IsMinimized = true;
            }

            if (this.WindowState == WindowState.Maximized || this.WindowState == WindowState.Normal)
            {
                if (vm != null)
                {
                    vm.IsMinimized = false;
                }
            }
        }

        private void VideoMeetingView_Loaded(object sender, RoutedEventArgs e)
        {
            vm = DataContext as VideoMeetingVModel;
            if (vm != null)
            {
                vm.LoadedICommand?.Execute(null);
            }
        }

        private void VideoMeetingView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Window.GetWindow on a Window returns that window, so this hooks its own Closing
            // event; another handler is added on each data context change.
            Window.GetWindow(this).Closing += (_, x) =>
            {
                // Messenger registrations are dropped when the close is the confirmed exit or when
                // there is no VideoMeetingVModel, because in both cases the window really closes.
                if (isOnExitRoom || !(DataContext is VideoMeetingVModel))
                {
                    Messenger.Default.Unregister(this);
                }
                if (isOnExitRoom)
                {
                    return;
                }

                Console.WriteLine("**************************************************视频窗口即将关闭");

                var viewModel = DataContext as VideoMeetingVModel;
                if (viewModel != null)
                {
                    viewModel.CloseVideoMeetingICommand?.Execute(null);
                    // Cancelling keeps the window open and leaves the outcome to the model's close
                    // command.
                    x.Cancel = true;
                }
            };

            vm = DataContext as VideoMeetingVModel;
            if (vm != null)
            {
                Messenger.Default.Register<bool>(this, $"CloseVideoMeeting{vm.MeetingId}",
                    M =>
                    {
                        // The flag is set before Close so the Closing handler lets this close
                        // through.
                        isOnExitRoom = true;
                        Close();
                    });
            }
        }

        /// <summary>
        /// 窗体的最小化
        /// </summary>
        private void WMbtMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void WMbtMax_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState != WindowState.Maximized)
            {
                // The button's Tag is set to 1 when maximized and 0 when normal.
                WindowState = WindowState.Maximized;
                (sender as Button).Tag = 1;
            }
            else
            {
                WindowState = WindowState.Normal;
                (sender as Button).Tag = 0;
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // This passes through the Closing handler, so with a model present it asks the model
            // to close the meeting rather than closing at once.
            this.Close();
        }
    }
}
