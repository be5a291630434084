/*
 * Hosts the meeting chat panel and a short join/leave banner. On Loaded it connects one
 * MeetingChatMessage helper to the window, the input box, the view box, the send menu items and
 * the toolbar buttons. When the DataContext becomes a MeetingUserControlModel, the control hands
 * that model two callbacks. When the model reports that its XMPP client is ready, the helper
 * receives its room and meeting target and the client on the UI thread. The helper therefore gets
 * its controls in Loaded and its target and client in that callback.
 */
using WelriLix.ViewModels.Meeting.MeetingUser;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.CodeDom;
using WelriLix.ViewModels.Meeting;
using WelriLix.ViewModels.Common;

namespace WelriLix.Views.Meeting.MeetingUser
{
    /// <summary>
    /// MeetingUserChatControl.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingUserChatControl : UserControl
    {
        /// <summary>
        /// A single helper is shared by the Loaded setup and the XMPP-ready callback.
        /// </summary>
        private readonly MeetingChatMessage _chatMessage = new MeetingChatMessage();
        public MeetingUserChatControl()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
        }
        /// <summary>
        /// The work is queued on the dispatcher, so a view-model caller on any thread starts the
        /// animation on the UI thread.
        /// </summary>
        private void ShowPersonInOutAnimation(Action completed)
        {
            this.Dispatcher?.BeginInvoke(new Action(() =>
            {
                AnimationPersonInOut(GrdPersonInOut, completed);
            }));
        }
        /// <summary>
        /// Slides the element in from one width to its left through Canvas.Left over 300 ms, then
        /// fades Opacity to 0 between 2.5 s and 3 s. For example, a banner 200 wide starts at Left
        /// -200. The slide has a visible effect only when the element sits in a Canvas.
        /// </summary>
        private void AnimationPersonInOut(FrameworkElement element, Action completed)
        {
            element.Visibility = Visibility.Visible;
            element.Opacity = 1;
            var mToLoginPageAnimation = new DoubleAnimation
            {
                To = 0,
                Duration = TimeSpan.FromMilliseconds(300),
                From = element.ActualWidth * -1
            };
            Storyboard.SetTargetProperty(mToLoginPageAnimation, new PropertyPath("(Canvas.Left)"));
            var opacity = new DoubleAnimation
            {
                BeginTime = TimeSpan.FromMilliseconds(2500),
                To = 0,
                Duration = TimeSpan.FromMilliseconds(500)
            };
            Storyboard.SetTargetProperty(opacity, new PropertyPath("Opacity"));
            var st = new Storyboard();
            Storyboard.SetTarget(st, element);
            st.Children.Add(mToLoginPageAnimation);
            st.Children.Add(opacity);
            // Stopping the storyboard drops the animated values and brings Opacity back to its
            // local value of 1, so Opacity is set to 0 afterwards to keep the banner hidden before
            // the caller's completion runs.
            st.Completed += (sender, args) =>
            {
                st.Stop();
                element.Opacity = 0;
                completed.Invoke();
            };
            st.Begin();
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // All wiring is skipped in the designer.
            if (CommonWindowBase.IsInDesignMode(this)) return;
            _chatMessage.InitWindow(Window.GetWindow(this));
            // FontColumn receives the input box directly; the calls that follow hand the named
            // XAML elements to the helper.
            FontColumn.MyMessageBox = MyMessageBox;
            _chatMessage.RegistSendShortKey();
            _chatMessage.InitSendEnterMenuItem(spEnterSendMenuItem);
            _chatMessage.InitSendCtrlEnterMenuItem(spCtrlEnterSendMenuItem);
            _chatMessage.RefreshSendMenuIcon();
            _chatMessage.BindingCopyRtbCommand(MyMessageBox, ViewMessgeBox);
            _chatMessage.BindingPastRtbCommand(MyMessageBox);
            _chatMessage.BindingCutRtbCommand(MyMessageBox);
            _chatMessage.InitFont(Img_Font, FontColumn);
            _chatMessage.InitFace(Img_Biaoqing);
            _chatMessage.InitScreenShot(BtnScreenShot);
            _chatMessage.InitSendImage(Img_SendPic);
            _chatMessage.RegisterScreenShotMessage();
            _chatMessage.InitSendMessageButton(spSendMessage, null);
            _chatMessage.InitViewMessageBox(ViewMessgeBox);
            _chatMessage.InitMyMessageBox(MyMessageBox);
        }

        /// <summary>
        /// The two callbacks are assigned, not added, so the control attached most recently is the
        /// one that receives them; other DataContext types are ignored.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is MeetingUserControlModel viewModel)) return;
            viewModel.InitCenterXmppCompleted = UserModelOnInitCenterXmppCompleted;
            viewModel.ShowPersonInOutAnimation = ShowPersonInOutAnimation;
        }

        /// <summary>
        /// Runs on the dispatcher, and the DataContext is read again when the queued work executes.
        /// </summary>
        private void UserModelOnInitCenterXmppCompleted(CenterMeetingLibrary.XmppClient xmppClient)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var viewModel = (DataContext as MeetingUserControlModel);

				viewModel.SetChatMessage(_chatMessage);
                _chatMessage.InitTarget(viewModel.RoomNo, viewModel.MeetingId);
                _chatMessage.InitXmpp(xmppClient);
            }));
        }
    }
}
