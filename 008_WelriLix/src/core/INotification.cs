/*
 * Declares a notification's name, payload and XMPP message type, which commands and mediators
 * read.
 */
namespace WelriLix.core
{
    /// <summary>
    /// 通知：名称、内容及XMPP消息类型
    /// </summary>
    public interface INotification
    {
        object GetBody();

        string GetNotificationType();

        XMPPMsgType GetXMPPType();
    }
}
