/*
 * Appends each chat message the Messenger delivers for the current data context's MessageKey as
 * one text line. The subscription follows the data context: each change drops the old
 * registration, and a new one is made only for a ChatLiveMessageControlModel.
 */
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.ViewModels.Live.Chat;

namespace WelriLix.Views.Live.Chat
{
    /// <summary>
    /// 直播窗口的聊天面板（数据上下文为 ChatLiveMessageControlModel）：显示它按 MessageKey 转来的消息
    /// </summary>
    public partial class ChatLiveMessageControl : UserControl
    {
        public ChatLiveMessageControl()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) =>
            {
                // Unregistering first keeps a single subscription, so messages for a previous key
                // stop arriving.
                Messenger.Default.Unregister(this);
                if (e.NewValue is ChatLiveMessageControlModel model)
                {
                    Messenger.Default.Register<IChatMessageModel>(this, MessengerTokenEnum.ShowChatMessageToWindow.ToString() + model.MessageKey, ShowMessage);
                }
            };
        }

        private void ShowMessage(IChatMessageModel model)
        {
            var user = UserProxy.Instance.GetUserBy(model.FromUserNo);
            // Shows the user name when UserProxy finds the sender, otherwise the raw FromUserNo; a
            // message without parsed data shows nothing after the colon.
            lb_Messages.Items.Add((user != null ? user.UserName : model.FromUserNo) + "：" + ChatProcess2.GetMessageData(model.Message)?.Content);
        }
    }
}
