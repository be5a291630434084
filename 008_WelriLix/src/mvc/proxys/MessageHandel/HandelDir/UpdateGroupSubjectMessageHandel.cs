/*
 * Claims body-less messages that carry a subject as group subject changes. It passes the sender's
 * user part and the new subject to GroupFactory.UpdateSubject.
 */
using agsXMPP.protocol.client;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;

namespace WelriLix.mvc.proxys.MessageHandel.HandelDir
{
    /// <summary>
    /// 更新群组主题消息处理
    /// </summary>
    public class UpdateGroupSubjectMessageHandel : IMessageHandel
    {
        public void Handel(MessageContext msgContext)
        {
            msgContext.IsBreak = UpdateSubject(msgContext.Message);
        }

        #region private method

        private bool UpdateSubject(Message msg)
        {
            // A subject that arrives together with a body is not treated as a subject change and
            // is not claimed.
            if (msg.Body == null && msg.Subject != null)
            {
                GroupFactory.UpdateSubject(msg.From.User, msg.Subject);
                return true;
            }
            return false;
        }

        #endregion
    }
}
