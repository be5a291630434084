namespace WelriLix.PlainObject.XMPP.Json.Group
{
    using System.Collections.Generic;

    /// <summary>
    /// 群加人/踢人
    /// </summary>
    public class JsonGroupAddUser
    {
        /// <summary>
        /// 群名
        /// </summary>
        public string groupName { get; set; }

        /// <summary>
        /// 成员账号
        /// </summary>
        public List<string> memberList { get; set; }
    }
}
