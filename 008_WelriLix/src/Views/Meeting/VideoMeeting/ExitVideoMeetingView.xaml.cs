/*
 * Dialog shown when leaving a video meeting: one button asks the supplied model to just close its
 * view, another asks it to end the meeting, and dragging the title bar moves the window. While
 * open it listens for a PresenterCloseView message for this meeting and closes itself when one
 * arrives.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using System.Windows.Input;
using System.Windows.Controls;

namespace WelriLix.Views.Meeting.VideoMeeting
{
    /// <summary>
    /// ExitVideoMeetingView.xaml 的交互逻辑
    /// </summary>
    public partial class ExitVideoMeetingView : Window
    {
        private bool? _exitStatus;

        public ExitVideoMeetingView(VideoMeetingDefaultModel model)
        {
            InitializeComponent();
            VModel = model;
            Closed += ExitVideoMeetingView_Closed;

            BrTitle.MouseLeftButtonDown += BrTitleOnMouseLeftButtonDown;

            // The token ends with the meeting id, so only messages for this meeting close the
            // dialog; the bool payload is ignored.
            Messenger.Default.Register<bool>(this, "PresenterCloseView" + VModel.MeetingId, M =>
            {
                Close();
            });
        }

        private void BrTitleOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left mouse button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        void ExitVideoMeetingView_Closed(object sender, EventArgs e)
        {
            // Drops every Messenger registration of this window, so a later close message cannot
            // reach a window that is already closed.
            Messenger.Default.Unregister(this);
        }

        private VideoMeetingDefaultModel VModel { get; set; }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (VModel != null)
            {
                VModel.ExitCloseView();
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (VModel != null)
            {
                VModel.ExitEndMetting();
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
