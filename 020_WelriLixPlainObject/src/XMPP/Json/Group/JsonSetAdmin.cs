namespace WelriLix.PlainObject.XMPP.Json.Group
{
    /// <summary>
    /// 设置/取消管理员
    /// </summary>
    public class JsonSetAdmin
    {
        /// <summary>
        /// 群名
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// "1" 设置，"0" 取消
        /// </summary>
        public string IsAdmin { get; set; }

        /// <summary>
        /// 用户账号
        /// </summary>
        public string UserNo { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 操作人名称
        /// </summary>
        public string OwnerName { get; set; }
    }
}
