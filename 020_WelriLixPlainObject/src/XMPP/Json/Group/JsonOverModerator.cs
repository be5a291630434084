namespace WelriLix.PlainObject.XMPP.Json.Group
{
    /// <summary>
    /// 转让管理员/群主
    /// </summary>
    public class JsonOverModerator
    {
        /// <summary>
        /// 群名
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// 原用户账号
        /// </summary>
        public string UserNo { get; set; }

        /// <summary>
        /// 原用户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 接收用户账号
        /// </summary>
        public string OverUserNo { get; set; }

        /// <summary>
        /// 接收用户名称
        /// </summary>
        public string OverUserName { get; set; }
    }
}
