/*
 * Lists the XMPP message types that a notification can be tagged with.
 */
namespace WelriLix.core
{
    /// <summary>
    /// 通知所带的XMPP消息类型
    /// </summary>
    public enum XMPPMsgType
    {
        normal,
        chat,
        groupchat,
        headline,
        error
    }
}
