/*
 * Defines the columns shared by locally stored chat, group and notice messages. Subclasses compute
 * TargetId from these columns instead of storing it.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 二人会话、群会话、通知三种本地消息共有的列；会话对象由各自的表决定
    /// </summary>
    public abstract class MessageModelBase : IChatMessageModel
    {
        public Int32 id { get; set; }

        public ChatMesType MessageType { get; set; }

        public String FromUserNo { get; set; }

        public String ToUserNo { get; set; }

        /// <summary>
        /// Read-only and computed by each subclass: chatMessageModel picks by direction,
        /// groupMessageModel uses ToUserNo, and noticeMessageModel uses FromUserNo.
        /// </summary>
        public abstract String TargetId { get; }

        public String Message { get; set; }

        public String Subject { get; set; }

        public String Mtime { get; set; }

        public Boolean IsRevoke { get; set; }

        public String MsgId { get; set; }

        public Boolean IsServer { get; set; }

        public String ServerMsgId { get; set; }

        public String Key { get; set; }

        public Boolean IsFirst { get; set; }
    }
}
