/*
 * Claims any message that carries a revoke element. Revokes with a missing chat id or message id
 * are claimed and dropped. For valid ones, RevokeMessage runs on the revoke element, after the
 * chat id has been adjusted for one-to-one chats.
 */
using agsXMPP.protocol.client;
using WelriLix.proxys;

namespace WelriLix.mvc.proxys.MessageHandel.HandelDir
{
    /// <summary>
    /// 撤销消息处理
    /// </summary>
    public class RevokeMessageHandel : IMessageHandel
    {
        public void Handel(MessageContext msgContext)
        {
            msgContext.IsBreak = HandelRevokeMessage(msgContext.Message);
        }

        #region private method

        /// <summary>
        /// 处理撤销消息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool HandelRevokeMessage(Message msg)
        {
            if (msg.Revoke == null)
            {
                return false;
            }

            // An empty chat id or message id still returns true, so an incomplete revoke is
            // consumed without any effect.
            if (string.IsNullOrEmpty(msg.Revoke.ChatId))
            {
                return true;//忽略
            }
            if (string.IsNullOrEmpty(msg.Revoke.MsgId))
            {
                return true;//忽略
            }

            if (msg.Type != MessageType.groupchat)
            {
                // In a non-group chat, a revoke whose chat id is the current user's own number is
                // re-keyed to the To user, so the chat is identified by the other party and not by
                // the current user.
                if (msg.Revoke.ChatId == UserProxy.Instance.CurrentUserNo)
                {
                    msg.Revoke.ChatId = msg.To.User;
                }
            }

            msg.Revoke.RevokeMessage();

            return true;
        }

        #endregion
    }
}
