/*
 * Maps one discussGroup row: name, display name, subject, description, member limit and creation
 * time as text, with camel-case property names.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 讨论组（discussGroup表）
    /// </summary>
    public class discussGroupModel
    {
        public Int32 id { get; set; }

        public String createTime { get; set; }

        public String groupName { get; set; }

        public String naturalName { get; set; }

        public String subject { get; set; }

        public String desc { get; set; }

        public Int32 maxUsers { get; set; }
    }
}
