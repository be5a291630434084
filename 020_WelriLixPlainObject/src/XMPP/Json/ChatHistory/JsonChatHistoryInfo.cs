namespace WelriLix.PlainObject.XMPP.Json.ChatHistory
{
    /// <summary>
    /// 服务器返回的一条聊天记录
    /// </summary>
    public class JsonChatHistoryInfo
    {
    }
}
