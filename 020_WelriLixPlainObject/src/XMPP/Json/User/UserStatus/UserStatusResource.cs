/*
 * Describes one user's status on each terminal. UserStatusResource pairs an account with its
 * StatusResource entries, and each entry holds a terminal name, a UserState value and the server's
 * own status text.
 */
namespace WelriLix.PlainObject.XMPP.Json.User.UserStatus
{
    using System.Collections.Generic;
    using WelriLix.PlainObject.Enum;

    /// <summary>
    /// 用户在各终端（资源）上的状态
    /// </summary>
    public class UserStatusResource
    {
        public string UserNo { get; set; }

        public List<StatusResource> LstResources { get; set; }
    }

    /// <summary>
    /// 一个终端（资源）的状态
    /// </summary>
    public class StatusResource
    {
        public string Resource { get; set; }

        /// <summary>
        /// Set separately from UserStatus; nothing here keeps the two in step.
        /// </summary>
        public UserState UserState { get; set; }

        /// <summary>
        /// 服务器返回的状态文字
        /// </summary>
        public string UserStatus { get; set; }
    }
}
