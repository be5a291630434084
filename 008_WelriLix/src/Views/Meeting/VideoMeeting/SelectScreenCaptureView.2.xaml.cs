/*
 * Code-behind for the screen-selection window. After loading, if its DataContext is a
 * VideoMeetingDefaultModel, it listens for a bool message whose token ends with the meeting id and
 * closes itself when one arrives; the close button also closes it.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using WelriLix.ViewModels.Meeting.VideoMeeting;

namespace WelriLix.Views.Meeting.VideoMeeting
{
    /// <summary>
    /// SelectScreenCaptureView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectScreenCaptureView : Window
    {
        /// <summary>
        /// 创建推流窗体
        /// </summary>
        public SelectScreenCaptureView()
        {
            InitializeComponent();
            this.Loaded += SelectScreenCaptureView_Loaded;
        }

        private void SelectScreenCaptureView_Loaded(object sender, RoutedEventArgs e)
        {
            VideoMeetingDefaultModel vm = this.DataContext as VideoMeetingDefaultModel;
            if (vm != null)
            {
                // Because the token carries the meeting id, only the close message for the
                // matching meeting reaches this window. The payload is ignored, and every
                // registration of this window is dropped before it closes.
                Messenger.Default.Register<bool>(this, "CloseSelectScreenCapture" + vm._meetingInfo.MeetingId,M => 
                {
                    Messenger.Default.Unregister(this);
                    this.Close();
                });
            }
        }
        /// <summary>
        /// 关闭选择窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Windows_CloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void WMbtMin_OnClick(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
