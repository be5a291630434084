/*
 * Maps six database tables to LinqToDB entity classes and adds Find extension methods that fetch
 * one row by its Id. Each class's attributes give LinqToDB the table name, the column names, the
 * identity primary key and nullability, while the trailing comments record the database column
 * types. A Find call becomes a single query that filters on Id and takes the first match,
 * returning null when no row matches.
 */
using LinqToDB;
using LinqToDB.Mapping;
using System;
using System.Linq;

namespace WelriLix.Models
{
	[Table("relative")]
	public class Relative
	{
		/// <summary>
		/// Identity marks the key as generated by the database, so a new Relative is inserted with
		/// Id left unset and the database supplies the value.
		/// </summary>
		[Column("id")               , PrimaryKey, Identity] public long     Id          { get; set; } // int(11)
		[Column("orgNo")            , Nullable] public object OrgNo       { get; set; } // varchar(50)
		[Column("userNo")           , Nullable] public object UserNo      { get; set; } // varchar(50)
		[Column("relationType")     , Nullable] public object RelationType { get; set; } // varchar(50)
		/// <summary>
		/// With no name given, the column name is the property name, OrdId, unlike the explicit
		/// camelCase names around it; here it is decimal? while UserInfo.OrdId is long?.
		/// </summary>
		[Column                     , Nullable] public decimal? OrdId       { get; set; }
		[Column("createTime")       , Nullable] public long?    CreateTime  { get; set; } // int(11)
		[Column("modifyTime")       , Nullable] public long?    ModifyTime  { get; set; } // int(11)
		[Column("removeTag")        , Nullable] public long?    RemoveTag   { get; set; } // int(11)

		#region Associations

		#endregion
	}

	/// <summary>
	/// The table has no explicit column names at all, so every column name, Id included, is taken
	/// from its property name.
	/// </summary>
	[Table("thirdMessage")]
	public class ThirdMessage
	{
		[PrimaryKey, Identity] public long     Id             { get; set; } // int(11)
		/// <summary>
		/// NotNull makes LinqToDB treat MsgId as non-nullable, so each row must carry a message id
		/// string.
		/// </summary>
		[Column, NotNull   ] public string MsgId          { get; set; } // varchar(100)
		[Column, Nullable  ] public int?    MessageType    { get; set; } // int(11)
		[Column, Nullable  ] public int?    SourceTerminal { get; set; } // int(11)
		[Column, Nullable  ] public string Subject        { get; set; } // varchar(100)
		[Column, Nullable  ] public string Content        { get; set; } // varchar(500)
		[Column, Nullable  ] public string Mtime          { get; set; } // varchar(100)
		/// <summary>
		/// A tinyint(1) column is read as bool?, so rows whose value is NULL come back as null
		/// rather than false.
		/// </summary>
		[Column, Nullable  ] public bool?   Readed         { get; set; } // tinyint(1)
		[Column, Nullable  ] public string ReserveOne     { get; set; } // varchar(100)
		[Column, Nullable  ] public string ReserveTwo     { get; set; } // varchar(100)
		[Column, Nullable  ] public string ReserveThree   { get; set; } // varchar(100)

		#region Associations

		#endregion
	}

	[Table("usergroup")]
	public class Usergroup
	{
		[Column("id")               , PrimaryKey, Identity] public long     Id        { get; set; } // int(11)
		[Column("groupName")        , Nullable] public string GroupName { get; set; } // varchar(255)
		[Column("naturalName")      , Nullable] public string NaturalName { get; set; } // varchar(255)
		[Column("subject")          , Nullable] public string Subject   { get; set; } // varchar(255)
		[Column("desc")             , Nullable] public string Desc      { get; set; } // varchar(500)
		[Column("maxUsers")         , Nullable] public long?    MaxUsers  { get; set; } // int(11)
		/// <summary>
		/// CreateTime is a varchar(50) string here but an int(11) long? in Relative and UserInfo,
		/// so values from different tables need converting before they can be compared.
		/// </summary>
		[Column("createTime")       , Nullable] public string CreateTime { get; set; } // varchar(50)
		/// <summary>
		/// RemoveTag and GroupType take their names from the properties, not the camelCase style
		/// used for the other columns of this table.
		/// </summary>
		[Column, Nullable  ] public long?    RemoveTag { get; set; } // int(11)
		[Column, Nullable  ] public long?    GroupType { get; set; } // int(11)

		#region Associations

		#endregion
	}

	[Table("userInfo")]
	public class UserInfo
	{
		[Column("id")               , PrimaryKey, Identity] public long     Id          { get; set; } // int(11)
		[Column("ordId")            , Nullable] public long?    OrdId       { get; set; } // int(11)
		[Column("userNo")           , Nullable] public string UserNo      { get; set; } // varchar(50)
		[Column("userName")         , Nullable] public string UserName    { get; set; } // varchar(255)
		[Column("password")         , Nullable] public string Password    { get; set; } // varchar(50)
		[Column("gender")           , Nullable] public string Gender      { get; set; } // varchar(50)
		[Column("dayOfBirth")       , Nullable] public string DayOfBirth  { get; set; } // varchar(50)
		[Column("telephone")        , Nullable] public string Telephone   { get; set; } // varchar(50)
		[Column("email")            , Nullable] public string Email       { get; set; } // varchar(50)
		[Column("post")             , Nullable] public string Post        { get; set; } // varchar(50)
		[Column("joinTime")         , Nullable] public string JoinTime    { get; set; } // varchar(50)
		[Column("headUrl")          , Nullable] public string HeadUrl     { get; set; } // varchar(255)
		/// <summary>
		/// The string must match the database column exactly; the property can be renamed freely,
		/// but changing this string changes which column is read and written.
		/// </summary>
		[Column("sigature")         , Nullable] public string Sigature    { get; set; } // varchar(500)
		[Column("userType")         , Nullable] public long?    UserType    { get; set; } // int(11)
		[Column("createTime")       , Nullable] public long?    CreateTime  { get; set; } // int(11)
		[Column("modifyTime")       , Nullable] public long?    ModifyTime  { get; set; } // int(11)
		[Column("removeTag")        , Nullable] public long?    RemoveTag   { get; set; } // int(11)

		#region Associations

		#endregion
	}

	[Table("usermember")]
	public class Usermember
	{
		[Column("id")               , PrimaryKey, Identity] public long     Id        { get; set; } // int(11)
		[Column("groupName")        , Nullable] public string GroupName { get; set; } // varchar(255)
		/// <summary>
		/// Membership links a group and a member by the groupName and jid strings rather than by
		/// Id, and the empty Associations region gives no navigation to Usergroup.
		/// </summary>
		[Column("jid")              , Nullable] public string Jid       { get; set; } // varchar(255)
		[Column("role")             , Nullable] public long?    Role      { get; set; } // int(11)

		#region Associations

		#endregion
	}

	[Table("usersetting")]
	public class Usersetting
	{
		[Column("id")               , PrimaryKey, Identity] public long   Id             { get; set; } // int(11)
		/// <summary>
		/// Settings are stored as name and value rows per UserNo; nothing in this mapping stops the
		/// same UserNo and ParameterName pair from appearing twice.
		/// </summary>
		[Column, Nullable  ] public string UserNo       { get; set; } // varchar(50)
		[Column, Nullable  ] public string ParameterName  { get; set; } // varchar(50)
		[Column, Nullable  ] public string ParameterValue { get; set; } // varchar(100)
		[Column, Nullable  ] public string Description     { get; set; } // varchar(500)

		#region Associations

		#endregion
	}

}
namespace WelriLix.Models
{
	/// <summary>
	/// Every Find here has the same shape: FirstOrDefault with an Id predicate runs at once against
	/// the table and returns one entity or null.
	/// </summary>
	public static class TableExtensions
	{
        public static Appstatu Find(this ITable<Appstatu> table, long Id)
		{
			// For example, table.Find(5) queries for Id = 5 and yields that row, or null if none
			// exists; since Id is the primary key, at most one row can match.
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        public static Chat Find(this ITable<Chat> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        public static ChatVoice Find(this ITable<ChatVoice> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        public static FileInfo Find(this ITable<FileInfo> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        public static Groupchat Find(this ITable<Groupchat> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        public static HistoryMessage Find(this ITable<HistoryMessage> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        public static Member Find(this ITable<Member> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        public static MessageReply Find(this ITable<MessageReply> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        public static NoticeMessage Find(this ITable<NoticeMessage> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        public static NoticeMessageOld20171226 Find(this ITable<NoticeMessageOld20171226> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        public static Organiztion Find(this ITable<Organiztion> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        /// <summary>
        /// For Relative the Id property maps to the column named "id", so the filter is on that
        /// column.
        /// </summary>
        public static Relative Find(this ITable<Relative> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        /// <summary>
        /// ThirdMessage maps Id without an explicit name, so this filter is on the column named Id.
        /// </summary>
        public static ThirdMessage Find(this ITable<ThirdMessage> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        public static Usergroup Find(this ITable<Usergroup> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        /// <summary>
        /// UserInfo rows are looked up by the identity key here, not by UserNo or UserName; a
        /// lookup by those needs its own query.
        /// </summary>
        public static UserInfo Find(this ITable<UserInfo> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        public static Usermember Find(this ITable<Usermember> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}

        public static Usersetting Find(this ITable<Usersetting> table, long Id)
		{
			return table.FirstOrDefault(t =>
				t.Id == Id);
		}
	}
}
