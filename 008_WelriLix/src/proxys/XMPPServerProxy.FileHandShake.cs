/*
 * Routes received online-file handshake messages from the partial hook to the online-file handling
 * of this class.
 */
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.proxys
{
    public partial class XMPPServerProxy
    {
        /// <summary>
        /// 收到的在线文件握手消息交给文件部分处理
        /// </summary>
        partial void OnLineFileHandShake(IChatMessageModel model)
        {
            HandelOnLineFileHandShakeMessage(model);
        }
    }
}
