namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 最近会话列表（historyMessage表）
    /// </summary>
    public class historyMessageModel
    {
        public Int32 id { get; set; }

        /// <summary>
        /// 最后一条消息的发送人ID
        /// </summary>
        public String FromNo { get; set; }

        /// <summary>
        /// 最后一条消息的发送人名称
        /// </summary>
        public String FromName { get; set; }

        /// <summary>
        /// 会话对象ID（群为“群号@conference”）
        /// </summary>
        public String ToNo { get; set; }

        public String Message { get; set; }

        public String Mtime { get; set; }

        public ChatMesType MessageType { get; set; }

        /// <summary>
        /// 置顶排序
        /// </summary>
        public String OrderId { get; set; }
    }
}
