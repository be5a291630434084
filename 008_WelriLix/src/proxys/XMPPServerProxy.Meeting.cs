using WelriLix.ViewModels.Meeting.MeetingUser;

namespace WelriLix.proxys
{
    public partial class XMPPServerProxy
    {
        /// <summary>
        /// 收到的会议消息交给会议部分处理
        /// </summary>
        partial void HandleMeetingMessage(string subject, string body)
        {
            // Only the subject and body are passed on. Sender and recipient are not.
            MeetingUserExtensions.HandleMeetingMessage(subject, body);
        }
    }
}
