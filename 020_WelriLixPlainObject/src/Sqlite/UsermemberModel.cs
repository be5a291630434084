/*
 * Maps one usermember row that ties a group, named by GroupName, to a member Jid and role.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;
    using WelriLix.PlainObject.Enum;

    /// <summary>
    /// 群成员（usermember表）
    /// </summary>
    public class UsermemberModel
    {
        public Int32 id { get; set; }

        public String GroupName { get; set; }

        public String Jid { get; set; }

        public GroupUserRole UserRole { get; set; }

        /// <summary>
        /// Jid中“@”前的用户号，不存表
        /// </summary>
        public String UserNo { get; set; }
    }
}
