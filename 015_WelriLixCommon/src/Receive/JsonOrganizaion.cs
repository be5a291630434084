/*
 * Describes the organization payload: lists of orgs, users and org–user relations, plus a server
 * time. Org, Rel and User are also LinqToDB-mapped to the local tables organiztion, relative and
 * userInfo. The same objects parsed from JSON can therefore be written to the database. User
 * exposes UserNo and UserName through IGetId and IGetName. State holds one user's presence, with
 * separate PC and phone values.
 */
using System.Collections.Generic;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.XMPP.Json.User.UserStatus;

namespace WelriLix.Common.Receive
{
    /// <summary>
    /// JsonOrganizaion itself is not table-mapped. Its lists are public fields filled from orgList,
    /// userList and relList, and a missing key leaves its field null.
    /// </summary>
    public class JsonOrganizaion
    {
        /// <summary>
        /// 组织机构列表
        /// </summary>
        [JsonProperty("orgList")]
        public List<Org> LstOrgan;


        [JsonProperty("userList")]
        public List<User> LstUser;

        /// <summary>
        /// 组织机构和用户关系列表
        /// </summary>
        [JsonProperty("relList")]
        public List<Rel> LstRel;

        /// <summary>
        /// Read here as a string, although RequestJsonOrgInfo sends servertime as a long.
        /// </summary>
        [JsonProperty("servertime")]
        public string ServerTime { get; set; }
    }

    [Table("organiztion")]
    public class Org
    {
        /// <summary>
        /// Id is both the JSON id and the identity primary key, so the database is expected to
        /// assign it on insert.
        /// </summary>
        [JsonProperty("id")]
        [Column("id"), PrimaryKey, Identity]
        public int Id { get; set; }

        /// <summary>
        /// mainorg-主机构 underorg-下属机构 specialorg-机构分组
        /// </summary>
        [JsonProperty("OrgType")]
        [Column, Nullable]
        public int OrgType { get; set; }

        /// <summary>
        /// Org's JSON keys are PascalCase, such as CreateTime and OrgNo, while Rel and User use
        /// camelCase.
        /// </summary>
        [JsonProperty("CreateTime")]
        [Column, Nullable]
        public long CreateTime { get; set; }

        /// <summary>
        /// RemoveTag is an int in Org, Rel and User, but a bool in Group.
        /// </summary>
        [JsonProperty("RemoveTag")]
        [Column, Nullable]
        public int RemoveTag { get; set; }

        /// <summary>
        /// OrdId is a double in Org, Rel and User.
        /// </summary>
        [JsonProperty("OrdId")]
        [Column, Nullable]
        public double OrdId { get; set; }

        /// <summary>
        /// A bare Column attribute names the column after the property, here OrgNo.
        /// </summary>
        [JsonProperty("OrgNo")]
        [Column, Nullable]
        public string OrgNo { get; set; }

        [JsonProperty("OrgName")]
        [Column, Nullable]
        public string OrgName { get; set; }

        [JsonProperty("ModifyTime")]
        [Column, Nullable]
        public long ModifyTime { get; set; }

        /// <summary>
        /// A string that links to an org number rather than to the numeric Id.
        /// </summary>
        [JsonProperty("ParentOrgNo")]
        [Column, Nullable]
        public string ParentOrgNo { get; set; }

        /// <summary>
        /// 一个 JSON 值，表示机构人员的权限情况。
        /// JSON 对象中的每一个 key-value 是一种具体的权限设置。
        /// key 是权限的标示，
        ///     iptalk_communicate: 表示用户是否具有通信权限，value 是 0 和 1, 0-表示禁用，1-表示启用；
        ///     email_communicate：表示用户是否具有邮件通讯的权限。
        /// value 是 0 和 1，0-表示禁用，1-表示启用；
        /// </summary>
        [JsonProperty("Profile")]
        [Column, Nullable]
        public string Profile { get; set; }
    }
    /// <summary>
    /// Rel stores one relation between an OrgNo and a UserNo. Its columns are named explicitly to
    /// match its camelCase JSON keys.
    /// </summary>
    [Table("relative")]
    public class Rel
    {
        [JsonProperty("ordId")]
        [Column, Nullable]
        public double OrdId { get; set; }

        [JsonProperty("orgNo")]
        [Column("orgNo"), Nullable]
        public string OrgNo { get; set; }

        [JsonProperty("userNo")]
        [Column("userNo"), Nullable]
        public string UserNo { get; set; }

        /// <summary>
        /// RelationType is kept as free text; the code defines no fixed set of values.
        /// </summary>
        [JsonProperty("relationType")]
        [Column("relationType"), Nullable]
        public string RelationType { get; set; }

        [JsonProperty("createTime")]
        [Column("createTime"), Nullable]
        public long CreateTime { get; set; }

        /// <summary>
        /// This is the local identity key and is unrelated to OrgNo and UserNo.
        /// </summary>
        [JsonProperty("id")]
        [Column("id"), PrimaryKey, Identity]
        public int Id { get; set; }

        [JsonProperty("modifyTime")]
        [Column("modifyTime"), Nullable]
        public long ModifyTime { get; set; }

        [JsonProperty("removeTag")]
        [Column("removeTag"), Nullable]
        public int RemoveTag { get; set; }
    }

    /// <summary>
    /// 和用户表一致 多了个机构名字
    /// </summary>
    public class Rel2 : Rel
    {
        /// <summary>
        /// OrgName has only a JsonProperty and no Column attribute.
        /// </summary>
        [JsonProperty("orgName")]
        public string OrgName { get; set; }
    }

    /// <summary>
    /// User is the row type of the userInfo table.
    /// </summary>
    [Table("userInfo")]
    public class User : IGetId, IGetName
    {
        [JsonProperty("id")]
        [Column("id"), PrimaryKey, Identity]
        public int Id { get; set; }

        [JsonProperty("ordId")]
        [Column("ordId"), Nullable]
        public double OrdId { get; set; }

        [JsonProperty("userNo")]
        [Column("userNo"), Nullable]
        public string UserNo { get; set; }

        [JsonProperty("userName")]
        [Column("userName"), Nullable]
        public string UserName { get; set; }

        [JsonProperty("password")]
        [Column("password"), Nullable]
        public string Password { get; set; }

        [JsonProperty("gender")]
        [Column("gender"), Nullable]
        public string Gender { get; set; }

        [JsonProperty("dayOfBirth")]
        [Column("dayOfBirth"), Nullable]
        public string DayOfBirth { get; set; }

        [JsonProperty("telephone")]
        [Column("telephone"), Nullable]
        public string Telephone { get; set; }

        /// <summary>
        /// OfficeTelephone, LoginName and MainOrgName have no Column attribute, so they are not
        /// among the explicitly mapped columns.
        /// </summary>
        [JsonProperty("officeTelephone")]
        public string OfficeTelephone { get; set; }

        [JsonProperty("email")]
        [Column("email"), Nullable]
        public string Email { get; set; }

        [JsonProperty("post")]
        [Column("post"), Nullable]
        public string Post { get; set; }

        [JsonProperty("joinTime")]
        [Column("joinTime"), Nullable]
        public string JoinTime { get; set; }

        [JsonProperty("headUrl")]
        [Column("headUrl"), Nullable]
        public string HeadUrl { get; set; }

        /// <summary>
        /// The JSON key signature maps to property Sigature and column sigature, so a schema must
        /// keep that spelling.
        /// </summary>
        [JsonProperty("signature")]
        [Column("sigature"), Nullable]
        public string Sigature { get; set; }

        [JsonProperty("userType")]
        [Column("userType"), Nullable]
        public int UserType { get; set; }

        [JsonProperty("createTime")]
        [Column("createTime"), Nullable]
        public long CreateTime { get; set; }

        [JsonProperty("modifyTime")]
        [Column("modifyTime"), Nullable]
        public long ModifyTime { get; set; }

        [JsonProperty("removeTag")]
        [Column("removeTag"), Nullable]
        public int RemoveTag { get; set; }

        [JsonProperty("loginName")]
        public string LoginName { get; set; }
        /// <summary>
        /// MainOrgName is read from the JSON key mainOrg.
        /// </summary>
        [JsonProperty("mainOrg")]
        public string MainOrgName { get; set; }

        /// <summary>
        /// UserStatus is never read from or written to JSON; it is set only in memory.
        /// </summary>
        [JsonIgnore]
        public UserStatusResource UserStatus { get; set; }

        /// <summary>
        /// Returns UserNo, not the numeric Id, so anything that looks users up through IGetId uses
        /// the account number.
        /// </summary>
        public string GetId()
        {
            return UserNo;
        }

        public string GetName()
        {
            return UserName;
        }
    }

    /// <summary>
    /// State is neither table-mapped nor given JSON names, apart from userNo.
    /// </summary>
    public class State
    {
        [JsonProperty("userNo")]
        public string UserNo { get; set; }
        public WelriLix.PlainObject.Enum.UserState UserState { get; set; }

        /// <summary>
        /// IsPhone is set to false explicitly, which is also its default.
        /// </summary>
        public State()
        {
            this.IsPhone = false;
        }
        /// <summary>
        /// 是否是手机端
        /// </summary>
        public bool IsPhone { get; set; }
        /// <summary>
        /// PcState and PhoneState are kept apart from the overall UserState, so each terminal has
        /// its own value.
        /// </summary>
        public WelriLix.PlainObject.Enum.UserState PcState { get; set; }
        public WelriLix.PlainObject.Enum.UserState PhoneState { get; set; }
    }
}
