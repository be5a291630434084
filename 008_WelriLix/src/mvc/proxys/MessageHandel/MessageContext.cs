using agsXMPP.protocol.client;
using WelriLix.Common.Receive;
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.mvc.proxys.MessageHandel
{
    /// <summary>
    /// 消息处理上下文：收到的消息、组装的聊天记录、解析的消息数据
    /// </summary>
    public class MessageContext
    {
        /// <summary>
        /// 收到的消息
        /// </summary>
        public Message Message { get; set; }

        /// <summary>
        /// 聊天记录
        /// </summary>
        public IChatMessageModel ChatModel { get; set; }

        /// <summary>
        /// 消息数据
        /// </summary>
        public ClientMessageData MsgData { get; set; }

        /// <summary>
        /// 已处理，不再交给后续处理
        /// </summary>
        public bool IsBreak { get; set; }
    }
}
