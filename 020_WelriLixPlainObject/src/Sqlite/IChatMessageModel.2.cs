/*
 * Contract that a stored chat message implements. It carries routing numbers, a ChatMesType,
 * content, local and server ids, and status flags. TargetId has only a getter, so it cannot be
 * assigned through this interface and each implementer supplies it.
 */
namespace WelriLix.PlainObject.Sqlite
{
    /// <summary>
    /// 聊天消息接口
    /// </summary>
    public interface IChatMessageModel
    {
        int id { get; set; }
        ChatMesType MessageType { get; set; }
        string FromUserNo { get; set; }
        string ToUserNo { get; set; }
        string TargetId { get; }
        string Message { get; set; }
        string Subject { get; set; }
        string Mtime { get; set; }
        bool IsRevoke { get; set; }
        string MsgId { get; set; }
        bool IsServer { get; set; }
        string ServerMsgId { get; set; }
        string Key { get; set; }
        bool IsFirst { get; set; }
    }
}
