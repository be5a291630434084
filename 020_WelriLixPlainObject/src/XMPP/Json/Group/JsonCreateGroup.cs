namespace WelriLix.PlainObject.XMPP.Json.Group
{
    using System.Collections.Generic;

    /// <summary>
    /// 创建群/讨论组
    /// </summary>
    public class JsonCreateGroup
    {
        /// <summary>
        /// 群名（由服务器生成时为空）
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string NaturalName { get; set; }

        /// <summary>
        /// 主题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// 群类型
        /// </summary>
        public int GroupType { get; set; }

        /// <summary>
        /// 成员账号
        /// </summary>
        public List<string> MemberList { get; set; }
    }
}
