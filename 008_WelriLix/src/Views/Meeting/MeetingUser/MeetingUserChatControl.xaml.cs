/*
 * Chat panel for a meeting user view. One MeetingChatMessage instance does the chat work. Once the
 * control loads, this code-behind hands it the window and the XAML elements. Later, when the view
 * model reports that its XMPP setup has finished, the control gives it the room, the meeting and
 * the XMPP client. These two steps come from separate events, so the chat object gets its control
 * wiring and its connection wiring at different times.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WelriLix.ViewModels.Meeting.MeetingUser;
using CenterMeetingLibrary;

namespace WelriLix.Views.Meeting.MeetingUser
{
    /// <summary>
    /// MeetingUserChatControl.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingUserChatControl : UserControl
    {
        /// <summary>
        /// Used by both the load wiring and the XMPP callback; the callback also passes this same
        /// instance to the view model through SetChatMessage.
        /// </summary>
        MeetingChatMessage _chatMessage = new MeetingChatMessage();

        public MeetingUserChatControl()
        {
            this.InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // In the designer there is no running window or chat backend, so all chat setup is
            // skipped.
            if (CommonWindowBase.IsInDesignMode(this))
            {
                return;
            }

            _chatMessage.InitWindow(Window.GetWindow(this));
            // The font column receives the input box before InitFont is handed that column.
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

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MeetingUserControlModel viewModel = DataContext as MeetingUserControlModel;
            if (viewModel == null)
            {
                return;
            }

            // This is an assignment, not an event subscription, so the view model holds only this
            // control's callback.
            viewModel.InitCenterXmppCompleted = UserModelOnInitCenterXmppCompleted;
        }

        private void UserModelOnInitCenterXmppCompleted(XmppClient xmppClient)
        {
            // The thread the callback arrives on is not known here, so the setup is queued on this
            // control's dispatcher; DataContext is read again when the queued action runs.
            Dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        var viewModel = DataContext as MeetingUserControlModel;
                        viewModel.SetChatMessage(_chatMessage);
                        _chatMessage.InitTarget(viewModel.RoomNo, viewModel.MeetingId);
                        _chatMessage.InitXmpp(xmppClient);
                    }));
        }
    }
}
