namespace WelriLix.PlainObject.MvcModel
{
    using System.Collections.Generic;

    /// <summary>
    /// 广播消息
    /// </summary>
    public class BroadMessageMvcModel
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// 接收人账号
        /// </summary>
        public List<string> LstUser { get; set; }

        /// <summary>
        /// 接收机构
        /// </summary>
        public List<string> LstOrgan { get; set; }
    }
}
