using System;
using agsXMPP.Xml.Dom;

namespace WelriLix.agsXMPPNet.iq.chatHistory
{
    /// <summary>
    /// Root element "req" in namespace com:jalneza:chathistory, used for both the request and the
    /// server's reply.
    /// </summary>
    public class ChatHistory : Element
    {
        /// <summary>
        /// 消息历史
        /// </summary>
        public ChatHistory()
        {
            TagName = "req";
            Namespace = "com:jalneza:chathistory";
        }

        /// <summary>
        /// 请求类型
        /// </summary>
        public string Req
        {
            // Sets a child "req" element inside the root, which is itself named "req".
            set { SetTag("req", value); }
            get { return GetTag("req"); }
        }

        /// <summary>
        /// 返回的参数
        /// </summary>
        public string Params
        {
            set { SetTag("params", value); }
            get { return GetTag("params"); }
        }

        /// <summary>
        /// 操作
        /// </summary>
        public string Action
        {
            set { SetTag("action", value); }
            get { return GetTag("action"); }
        }

        /// <summary>
        /// 状态码
        /// </summary>
        public string Code
        {
            // Code and Resp are read from the reply; the caller sets Req, Params and Action.
            set { SetTag("code", value); }
            get { return GetTag("code"); }
        }

        /// <summary>
        /// 状态描述
        /// </summary>
        public string Resp
        {
            set { SetTag("resp", value); }
            get { return GetTag("resp"); }
        }
    }
}
