/*
 * Maps one usergroup row, covering both groups and discussion groups. GroupType tells the two
 * apart, and usermember rows carry the same GroupName field.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;
    using WelriLix.PlainObject.Enum;

    /// <summary>
    /// 群组/讨论组（usergroup表）
    /// </summary>
    public class UsergroupModel
    {
        public Int32 Id { get; set; }

        public String GroupName { get; set; }

        public String NaturalName { get; set; }

        public String Subject { get; set; }

        public String Desc { get; set; }

        public Int32 MaxUsers { get; set; }

        public String CreateTime { get; set; }

        public GroupDbType GroupType { get; set; }

        /// <summary>
        /// 是否已解散或退出
        /// </summary>
        public Boolean RemoveTag { get; set; }
    }
}
