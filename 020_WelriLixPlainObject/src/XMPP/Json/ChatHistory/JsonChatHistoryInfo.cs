namespace WelriLix.PlainObject.XMPP.Json.ChatHistory
{
    /// <summary>
    /// 服务器返回的一条聊天记录
    /// </summary>
    public class JsonChatHistoryInfo
    {
        /// <summary>
        /// 消息ID
        /// </summary>
        public string msgId { get; set; }

        /// <summary>
        /// 发送人账号
        /// </summary>
        public string from { get; set; }

        /// <summary>
        /// 接收人账号或群名
        /// </summary>
        public string to { get; set; }

        /// <summary>
        /// 会话类型：1 单聊，2 群聊，3 广播
        /// </summary>
        public int chatType { get; set; }

        /// <summary>
        /// 消息类型（chat、groupchat、headline...）
        /// </summary>
        public string type { get; set; }

        public string body { get; set; }

        public string subject { get; set; }

        /// <summary>
        /// 服务器发送时间
        /// </summary>
        public string sendTime { get; set; }

        /// <summary>
        /// 是否已撤回
        /// </summary>
        public bool isRevoke { get; set; }
    }
}
