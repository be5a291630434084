/*
 * Window for choosing a screen capture. Once it loads with a VideoMeetingDefaultModel, it listens
 * on a Messenger token built from the meeting id and closes itself when a bool message arrives on
 * that token.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.ViewModels.Meeting.VideoMeeting;

namespace WelriLix.Views.Meeting.VideoMeeting
{
    /// <summary>
    /// SelectScreenCaptureView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectScreenCaptureView:Window
    {
        public SelectScreenCaptureView()
        {
            InitializeComponent();
            
            this.Loaded += SelectScreenCaptureView_Loaded;
        }

        private void SelectScreenCaptureView_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as VideoMeetingDefaultModel;
            if (viewModel != null)
            {
                // Because the token carries the meeting id, only messages for this meeting close
                // the window; the handler drops every registration of this window before closing
                // it.
                Messenger.Default.Register<bool>(this, $"CloseSelectScreenCapture{viewModel._meetingInfo.MeetingId}",
                    M =>
                    {
                        Messenger.Default.Unregister(this);
                        Close();
                    });
            }

        }
        /// <summary>
        /// 窗体的关闭
        /// </summary>
        private void Windows_CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// 窗体的最小化
        /// </summary>
        private void WMbtMin_OnClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
