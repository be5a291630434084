using WelriLix.Common.Receive;
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.proxys
{
    public partial class XMPPServerProxy
    {
        /// <summary>
        /// 直播会议的模板消息由直播部分处理，不进聊天
        /// </summary>
        partial void CheckLiveTemplateMessage(IChatMessageModel model, ClientMessageData data, ref bool isLiveTemplate)
        {
            // A true result makes HandelMessage return before caching, history and auto reply.
            isLiveTemplate = XmppServerLive.IsLiveTemplateMessage(model, data);
        }
    }
}
