/*
 * Wraps the per-user status entries; LstStatus stays null until something assigns it.
 */
namespace WelriLix.PlainObject.XMPP.Json.User.UserStatus
{
    using System.Collections.Generic;

    /// <summary>
    /// 服务器返回的用户状态列表
    /// </summary>
    public class JsonUserStatus
    {
        public List<UserStatusResource> LstStatus { get; set; }
    }
}
