/*
 * A group or discussion group as the client handles it, without JSON attributes. No constructor
 * creates LstUser, so it stays null until assigned, unlike the lists of OrganizationMvcModel.
 */
namespace WelriLix.PlainObject.MvcModel
{
    using System.Collections.Generic;
    using WelriLix.PlainObject.Enum;

    /// <summary>
    /// 群/讨论组
    /// </summary>
    public class GroupMvcModel
    {
        public string CreateTime { get; set; }

        public string GroupName { get; set; }

        public string NaturalName { get; set; }

        public string Subject { get; set; }

        public string Desc { get; set; }

        public int MaxUsers { get; set; }

        public bool RemoveTag { get; set; }

        public GroupDbType GroupType { get; set; }

        /// <summary>
        /// 成员
        /// </summary>
        public List<UserMemberMvcModel> LstUser { get; set; }
    }
}
