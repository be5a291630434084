namespace WelriLix.PlainObject.XMPP.Json.ChatHistory
{
    /// <summary>
    /// 服务器返回的一个最近会话
    /// </summary>
    public class JsonChatHistoryListInfo
    {
        /// <summary>
        /// 会话对象：用户账号或群名
        /// </summary>
        public string chatId { get; set; }

        /// <summary>
        /// 会话类型：1 单聊，2 群聊，3 广播
        /// </summary>
        public int chatType { get; set; }

        /// <summary>
        /// 最后一条消息的ID
        /// </summary>
        public string msgId { get; set; }

        /// <summary>
        /// 最后一条消息的发送人
        /// </summary>
        public string from { get; set; }

        /// <summary>
        /// 最后一条消息
        /// </summary>
        public string body { get; set; }

        public string sendTime { get; set; }
    }
}
