using System;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.PlainObject.MvcModel;

namespace WelriLix.proxys
{
    public partial class XMPPServerProxy
    {
        /// <summary>
        /// 群共享添加文件记录
        /// </summary>
        public void AddGroupShareFileInfo(GroupFileModel model, Action<XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.AddGroupShareFileInfo(model);
            // The callback is registered under the id of the request just sent.
            ActionId(id, action);
        }
    }
}
