/*
 * Handles any XMPP message that carries a Recipient, and marks it with IsBreak whether or not
 * anything is stored. A blank recipient is treated as a third-party notice: its data is parsed and
 * queued in ThirdMessageProxy. Live-meeting bodies are handed to the meeting handler. Any other
 * notice is cached and written to chat history, but only when its user exists.
 */
using agsXMPP.protocol.client;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.Common.Receive.msginfo;
using WelriLix.mediators;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.ViewModels.Meeting.MeetingUser;

namespace WelriLix.mvc.proxys.MessageHandel.HandelDir
{
    /// <summary>
    /// 通知消息处理
    /// </summary>
    public class NoticeMessageHandel : IMessageHandel
    {
        public void Handel(MessageContext msgContext)
        {
            //处理通知消息
            var isNotice = msgContext.Message.Recipient != null;
            // A present but empty Recipient still counts as a notice here; Notice then routes it
            // to the third-party path.
            if (isNotice)
            {
                Notice(msgContext);
            }

            msgContext.IsBreak = isNotice;
        }

        #region private method

        private void Notice(MessageContext msgContext)
        {
            var msg = msgContext.Message;
            if (string.IsNullOrWhiteSpace(msg.Recipient))
            {
                ThirdNoticeHandel(msgContext);
                return;
            }

            //处理会议通知消息
            if (ChatProcess2.IsLive(msg.Body))
            {
                // Meeting notices are passed on with subject and body and are neither cached nor
                // written to history.
                MeetingUserExtensions.HandleMeetingMessage(msg.Subject, msg.Body);
                return;
            }

            //保存到缓存队列
            if (XMPPServerProxy.CheckUserIsExist(msgContext.ChatModel))
            {
                // The message is cached first and then inserted into chat history.
                MessageCatcheProxy.Instance.InCacheMessage(msgContext.ChatModel);
                ChatHistoryHelper.Instance.Insert(msgContext.ChatModel);
            }
        }

        private void ThirdNoticeHandel(MessageContext msgContext)
        {
            // A null chat model passes a null message to the parser; if parsing yields no data,
            // the notice is dropped silently.
            var data = ChatProcess2.GetMessageData<ThirdMessageData>(msgContext.ChatModel?.Message);
            if (data == null)
            {
                return;
            }

            ThirdMessageInCache(msgContext.ChatModel, data);
        }

        /// <summary>
        /// 第三方消息发送到缓存中
        /// </summary>
        private void ThirdMessageInCache(IChatMessageModel model, ThirdMessageData data)
        {
            // The parsed data keeps a reference to the original chat model and copies its subject,
            // raw message and time before it is queued.
            data.NoticeMessageModel = model;
            data.Subject = model.Subject;
            data.SourceMessage = model.Message;
            data.Mtime = model.Mtime;
            ThirdMessageProxy.Instance.InCacheMessage(data);
        }

        #endregion
    }
}
