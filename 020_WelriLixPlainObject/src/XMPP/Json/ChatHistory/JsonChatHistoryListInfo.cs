namespace WelriLix.PlainObject.XMPP.Json.ChatHistory
{
    /// <summary>
    /// 服务器返回的一个最近会话
    /// </summary>
    public class JsonChatHistoryListInfo
    {
    }
}
