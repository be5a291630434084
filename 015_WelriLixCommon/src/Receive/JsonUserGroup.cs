/*
 * Describes a user's groups: JsonUserGroup reads roomList into Group and userList into Member.
 * Group and Member are also LinqToDB-mapped to usergroup and usermember, and both carry a
 * groupName. JsonGroup holds the same two lists, plus an int groupType, under field names that
 * match the JSON keys without attributes.
 */
using System.Collections.Generic;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;

namespace WelriLix.Common.Receive
{
    // 用户的群
    public class JsonUserGroup
    {
        /// <summary>
        /// 群信息列表
        /// </summary>
        [JsonProperty("roomList")]
        public List<Group> LstGroup;

        /// <summary>
        /// 群成员列表
        /// </summary>
        [JsonProperty("userList")]
        public List<Member> LstMember;
    }

    [Table("usergroup")]
    public class Group
    {
        /// <summary>
        /// Group.Id has no JsonProperty and serves as the local identity key.
        /// </summary>
        [Column("id"), PrimaryKey, Identity]
        public int Id { get; set; }

        /// <summary>
        /// CreateTime is a string here, unlike the long used in Org, Rel and User.
        /// </summary>
        [JsonProperty("createTime")]
        [Column("createTime"), Nullable]
        public string CreateTime { get; set; }

        [JsonProperty("groupName")]
        [Column("groupName"), Nullable]
        public string GroupName { get; set; }

        [JsonProperty("naturalName")]
        [Column("naturalName"), Nullable]
        public string NaturalName { get; set; }

        /// <summary>
        /// 自然英语名称
        /// </summary>
        [JsonProperty("subject")]
        [Column("subject"), Nullable]
        public string Subject { get; set; }

        [JsonProperty("desc")]
        [Column("desc"), Nullable]
        public string Desc { get; set; }

        /// <summary>
        /// MaxUsers is an int here, while JsonUserInitialData carries the group limits as strings.
        /// </summary>
        [JsonProperty("maxUsers")]
        [Column("maxUsers"), Nullable]
        public int MaxUsers { get; set; }

        /// <summary>
        /// RemoveTag is a bool with no JSON key and no column name, so its column is named after
        /// the property.
        /// </summary>
        [Column, Nullable]
        public bool RemoveTag { get; set; }
    }

    [Table("usermember")]
    public class Member
    {
        /// <summary>
        /// The lower-case id is the identity key and is not part of the JSON.
        /// </summary>
        [Column("id"), PrimaryKey, Identity]
        public int id { get; set; }

        [JsonProperty("groupName")]
        [Column("groupName"), Nullable]
        public string GroupName { get; set; }

        /// <summary>
        /// Jid identifies the member in the group; UserNo is kept separately and is ignored by both
        /// JSON and the table.
        /// </summary>
        [JsonProperty("jid")]
        [Column("jid"), Nullable]
        public string Jid { get; set; }

        /// <summary>
        /// The role is read straight into the GroupUserRole enum.
        /// </summary>
        [JsonProperty("role")]
        [Column("role"), Nullable]
        public GroupUserRole UserRole { get; set; }
        /// <summary>
        /// 成员用户账号
        /// </summary>
        [JsonIgnore, NotColumn]
        public string UserNo { get; set; }
    }

    /// <summary>
    /// 群用户
    /// </summary>
    public class JsonGroup
    {
        public List<Group> roomList;

        public List<Member> userList;

        /// <summary>
        /// groupType is a plain int field; Group has no matching column.
        /// </summary>
        public int groupType;

    }
}
