/*
 * Describes one member of a named group, identified by Jid, user number and server. Role holds the
 * role as text and UserRole as a GroupUserRole.
 */
namespace WelriLix.PlainObject.MvcModel
{
    using WelriLix.PlainObject.Enum;

    /// <summary>
    /// 群成员
    /// </summary>
    public class UserMemberMvcModel
    {
        public string GroupName { get; set; }

        public string UserJid { get; set; }

        public string UserNo { get; set; }

        public string UserServer { get; set; }

        /// <summary>
        /// 角色（文本）
        /// </summary>
        public string Role { get; set; }

        public GroupUserRole UserRole { get; set; }
    }
}
