/*
 * Lets a received Revoke revoke itself by handing it to XMPPServerProxy.Instance, which clears it
 * from cache and history and broadcasts it.
 */
using AgsXmpp.protocol.extensions.revoke;

namespace WelriLix.proxys
{
    /// <summary>
    /// 收到的撤回
    /// </summary>
    public static class RevokeExtensions
    {
        /// <summary>
        /// 撤回缓存、界面和历史记录中的这条消息
        /// </summary>
        public static void RevokeMessage(this Revoke revoke)
        {
            XMPPServerProxy.Instance.RevokeMessage(revoke);
        }
    }
}
