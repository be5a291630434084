/*
 * Message step that sets IsBreak when XMPPServerProxy.CheckUserIsExist rejects the chat model's
 * user, and clears it otherwise.
 */
using WelriLix.proxys;

namespace WelriLix.mvc.proxys.MessageHandel.HandelDir
{
    /// <summary>
    /// 检测用户是否存在
    /// </summary>
    public class CheckUserIsExistMessageHandel : IMessageHandel
    {
        public void Handel(MessageContext msgContext)
        {
            //忽略无效消息
            var notWorld = XMPPServerProxy.CheckUserIsExist(msgContext.ChatModel);

            msgContext.IsBreak = !notWorld;
        }
    }
}
