/*
 * Maps a LinqToDB data connection onto a chat database. WelriLixDB derives from DataConnection and
 * exposes seventeen ITable properties, one per mapped class, and each class below ties its
 * properties to one table's columns through Table, Column, PrimaryKey, Identity, NotNull and
 * Nullable attributes. Code queries or changes data by writing LINQ over these properties on a
 * WelriLixDB instance, and LinqToDB turns that LINQ into SQL run through the instance's
 * connection. The entity classes hold no logic and share no state; the trailing comment on each
 * property records the database column type, which is not always the CLR type chosen.
 */
using System;

using LinqToDB;
using LinqToDB.Mapping;

namespace WelriLix.Models
{
	/// <summary>
	/// Each ITable property calls GetTable on every read and returns a query source bound to this
	/// connection; nothing is fetched until a query built on it is enumerated or executed.
	/// DataConnection is IDisposable, so an instance is normally scoped with using.
	/// </summary>
	public class WelriLixDB : LinqToDB.Data.DataConnection
	{
		public ITable<Appstatu>      Appstatus             { get { return this.GetTable<Appstatu>(); } }
		public ITable<Chat>          Chats                 { get { return this.GetTable<Chat>(); } }
		public ITable<ChatVoice>     ChatVoices            { get { return this.GetTable<ChatVoice>(); } }
		public ITable<FileInfo>      FileInfo              { get { return this.GetTable<FileInfo>(); } }
		public ITable<Groupchat>     Groupchats            { get { return this.GetTable<Groupchat>(); } }
		public ITable<HistoryMessage> HistoryMessages      { get { return this.GetTable<HistoryMessage>(); } }
		public ITable<Member>        Members               { get { return this.GetTable<Member>(); } }
		public ITable<MessageReply>  MessageReplies        { get { return this.GetTable<MessageReply>(); } }
		public ITable<NoticeMessage> NoticeMessages        { get { return this.GetTable<NoticeMessage>(); } }
		public ITable<NoticeMessageOld20171226> NoticeMessageOld20171226 { get { return this.GetTable<NoticeMessageOld20171226>(); } }
		public ITable<Organiztion>   Organiztions          { get { return this.GetTable<Organiztion>(); } }
		public ITable<Relative>      Relatives             { get { return this.GetTable<Relative>(); } }
		public ITable<ThirdMessage>  ThirdMessages         { get { return this.GetTable<ThirdMessage>(); } }
		public ITable<Usergroup>     Usergroups            { get { return this.GetTable<Usergroup>(); } }
		public ITable<UserInfo>      UserInfo              { get { return this.GetTable<UserInfo>(); } }
		public ITable<Usermember>    Usermembers           { get { return this.GetTable<Usermember>(); } }
		public ITable<Usersetting>   Usersettings          { get { return this.GetTable<Usersetting>(); } }

		/// <summary>
		/// Takes the provider and connection string from LinqToDB's default configuration.
		/// </summary>
		public WelriLixDB()
		{
		}

		/// <summary>
		/// Passes the configuration name or string to DataConnection unchanged; LinqToDB resolves
		/// it to a provider and connection string.
		/// </summary>
		public WelriLixDB(string configuration)
			: base(configuration)
		{
		}
	}

	/// <summary>
	/// A property marked [Column] with no name maps to a column of the property's own name, so Name
	/// reads column Name, while the key is given the name id explicitly.
	/// </summary>
	[Table("appstatus")]
	public class Appstatu
	{
		/// <summary>
		/// Identity marks Id as generated by the database, so LinqToDB leaves it out of inserts and
		/// InsertWithIdentity returns the new value.
		/// </summary>
		[Column("id"), PrimaryKey, Identity] public long    Id        { get; set; }
		[Column,     NotNull           ] public string  Name      { get; set; } // text
		/// <summary>
		/// IsDefault and Online are char(1) flags read as char?, so a NULL column gives null rather
		/// than a character.
		/// </summary>
		[Column,     Nullable          ] public char?   IsDefault { get; set; } // char(1)
		[Column,     Nullable          ] public char?   Online    { get; set; } // char(1)
		[Column,     Nullable          ] public string  Value     { get; set; } // text
	}

	/// <summary>
	/// Groupchat repeats this column set exactly; NoticeMessage adds Subject and makes Mtime
	/// nullable.
	/// </summary>
	[Table("chat")]
	public class Chat
	{
		[Column("id"),  PrimaryKey, Identity] public long     Id           { get; set; }
		[Column,         NotNull           ] public string   FromUserNo   { get; set; } // text
		[Column,         NotNull           ] public string   ToUserNo     { get; set; } // text
		[Column,         Nullable          ] public string   MessageType  { get; set; } // text
		[Column,         Nullable          ] public string   Message      { get; set; } // text
		/// <summary>
		/// Mtime is a non-nullable DateTime marked NotNull, so a row inserted without setting it
		/// stores DateTime.MinValue rather than NULL.
		/// </summary>
		[Column,         NotNull           ] public DateTime Mtime        { get; set; } // datetime
		/// <summary>
		/// Readed is a bigint read as long?, unlike ChatVoice.Readed, which is a bit read as bool?.
		/// </summary>
		[Column,         Nullable          ] public long?    Readed       { get; set; } // bigint
		[Column,         Nullable          ] public string   MsgId        { get; set; } // text
		[Column,         Nullable          ] public int?     IsServer     { get; set; } // int
		[Column,         Nullable          ] public string   ServerMsgId  { get; set; } // text
		[Column,         Nullable          ] public string   Key          { get; set; } // text
		[Column,         Nullable          ] public int?     IsFirst      { get; set; } // int
	}

	[Table("chatVoice")]
	public class ChatVoice
	{
		/// <summary>
		/// Unlike the other keys here, Id has no Column attribute, so no explicit column name is
		/// given for it.
		/// </summary>
		[PrimaryKey, Identity] public long  Id      { get; set; }
		[Column,     NotNull ] public string VoiceId { get; set; } // text
		[Column,     Nullable] public bool? Readed  { get; set; } // bit
	}

	/// <summary>
	/// The class name matches System.IO.FileInfo; only System is imported here, but a file that
	/// imports both System.IO and WelriLix.Models must qualify the type. Every column in this class
	/// is named explicitly in lower camel case.
	/// </summary>
	[Table("fileInfo")]
	public class FileInfo
	{
		[Column("id"),  PrimaryKey, Identity] public long     Id          { get; set; }
		[Column("fileId"),    Nullable          ] public string   FileId      { get; set; } // text
		[Column("fileType"),  Nullable          ] public string   FileType    { get; set; } // text
		[Column("key"),       Nullable          ] public string   Key         { get; set; } // text
		[Column("name"),      Nullable          ] public string   Name        { get; set; } // text
		/// <summary>
		/// Size, Width and Height are stored as text, so numeric filters or sorting need a
		/// conversion; compared as strings, "100" sorts before "9".
		/// </summary>
		[Column("size"),      Nullable          ] public string   Size        { get; set; } // text
		[Column("sourceUrl"), Nullable          ] public string   SourceUrl   { get; set; } // text
		[Column("thumbUrl"),  Nullable          ] public string   ThumbUrl    { get; set; } // text
		[Column("width"),     Nullable          ] public string   Width       { get; set; } // text
		[Column("height"),    Nullable          ] public string   Height      { get; set; } // text
		[Column("status"),    Nullable          ] public long?    Status      { get; set; } // bigint
		[Column("mtime"),     Nullable          ] public DateTime? Mtime       { get; set; } // datetime
	}

	[Table("groupchat")]
	public class Groupchat
	{
		[Column("id"), PrimaryKey, Identity] public long     Id          { get; set; }
		[Column,     Nullable          ] public string   MessageType { get; set; } // text
		[Column,     NotNull           ] public string   FromUserNo  { get; set; } // text
		[Column,     NotNull           ] public string   ToUserNo    { get; set; } // text
		[Column,     Nullable          ] public string   Message     { get; set; } // text
		[Column,     NotNull           ] public DateTime Mtime       { get; set; } // datetime
		[Column,     Nullable          ] public long?    Readed      { get; set; } // bigint
		[Column,     Nullable          ] public string   MsgId       { get; set; } // text
		[Column,     Nullable          ] public int?     IsServer    { get; set; } // int
		[Column,     Nullable          ] public string   ServerMsgId { get; set; } // text
		[Column,     Nullable          ] public string   Key         { get; set; } // text
		[Column,     Nullable          ] public int?     IsFirst     { get; set; } // int
	}

	/// <summary>
	/// Uses FromNo, ToNo and FromName instead of the FromUserNo/ToUserNo pair of the chat tables,
	/// and every column except the key is nullable.
	/// </summary>
	[Table("historyMessage")]
	public class HistoryMessage
	{
		[Column("id"), PrimaryKey, Identity] public long     Id          { get; set; }
		[Column,     Nullable          ] public DateTime? Mtime       { get; set; } // datetime
		[Column,     Nullable          ] public string   Message     { get; set; } // text
		[Column,     Nullable          ] public string   FromNo      { get; set; } // text
		[Column,     Nullable          ] public string   ToNo        { get; set; } // text
		[Column,     Nullable          ] public string   FromName    { get; set; } // text
		[Column,     Nullable          ] public string   MessageType { get; set; } // text
		[Column,     Nullable          ] public long?    OrderId     { get; set; } // bigint
	}

	[Table("member")]
	public class Member
	{
		[Column("id"), PrimaryKey, Identity] public long   Id        { get; set; }
		[Column("groupName"), Nullable          ] public string GroupName { get; set; } // text
		[Column("jid"),       Nullable          ] public string Jid       { get; set; } // text
		/// <summary>
		/// Role is declared long? over a column whose type is recorded as int.
		/// </summary>
		[Column("role"),      Nullable          ] public long?  Role      { get; set; } // int
	}

	[Table("messageReply")]
	public class MessageReply
	{
		[Column("id"), PrimaryKey, Identity] public long   Id        { get; set; }
		/// <summary>
		/// ReplyType is a non-nullable int, so a reply created without setting it is stored with
		/// type 0.
		/// </summary>
		[Column,     NotNull           ] public int    ReplyType { get; set; } // int
		[Column,     Nullable          ] public string Message   { get; set; } // text
		/// <summary>
		/// IsDefault is a bit read as bool? here, while Appstatu.IsDefault is a char(1) read as
		/// char?.
		/// </summary>
		[Column,     Nullable          ] public bool?  IsDefault { get; set; } // bit
	}

	[Table("noticeMessage")]
	public class NoticeMessage
	{
		[Column("id"), PrimaryKey, Identity] public long    Id          { get; set; }
		[Column,     Nullable          ] public string  MessageType { get; set; } // text
		[Column,     NotNull           ] public string  FromUserNo  { get; set; } // text
		[Column,     NotNull           ] public string  ToUserNo    { get; set; } // text
		[Column,     Nullable          ] public DateTime? Mtime       { get; set; } // datetime
		[Column,     Nullable          ] public string  Subject     { get; set; } // text
		[Column,     Nullable          ] public string  Message     { get; set; } // text
		[Column,     Nullable          ] public long?   Readed      { get; set; } // bigint
		[Column,     Nullable          ] public string  MsgId       { get; set; } // text
		[Column,     Nullable          ] public int?    IsServer    { get; set; } // int
		[Column,     Nullable          ] public string  ServerMsgId { get; set; } // text
		[Column,     Nullable          ] public string  Key         { get; set; } // text
		[Column,     Nullable          ] public int?    IsFirst     { get; set; } // int
	}

	/// <summary>
	/// Has the NoticeMessage columns up to MsgId but lacks IsServer, ServerMsgId, Key and IsFirst,
	/// so copying a NoticeMessage into it drops those four values.
	/// </summary>
	[Table("_noticeMessage_old_20171226")]
	public class NoticeMessageOld20171226
	{
		[Column("id"), PrimaryKey, Identity] public long    Id          { get; set; }
		[Column,     Nullable          ] public string  MessageType { get; set; } // text
		[Column,     NotNull           ] public string  FromUserNo  { get; set; } // text
		[Column,     NotNull           ] public string  ToUserNo    { get; set; } // text
		[Column,     Nullable          ] public DateTime? Mtime       { get; set; } // datetime
		[Column,     Nullable          ] public string  Subject     { get; set; } // text
		[Column,     Nullable          ] public string  Message     { get; set; } // text
		[Column,     Nullable          ] public long?   Readed      { get; set; } // bigint
		[Column,     Nullable          ] public string  MsgId       { get; set; } // text
	}

	[Table("organiztion")]
	public class Organiztion
	{
		[Column("id"), PrimaryKey, Identity] public long    Id           { get; set; }
		[Column,     Nullable          ] public long?   OrgType      { get; set; } // int
		/// <summary>
		/// CreateTime and ModifyTime are timestamp columns read as long?, so callers get a number
		/// and must turn it into a date themselves.
		/// </summary>
		[Column,     Nullable          ] public long?   CreateTime   { get; set; } // timestamp
		[Column,     Nullable          ] public long?   RemoveTag    { get; set; } // int
		/// <summary>
		/// OrdId is decimal(18,0), a whole number of up to 18 digits, held as decimal?.
		/// </summary>
		[Column,     Nullable          ] public decimal? OrdId        { get; set; } // decimal(18,0)
		/// <summary>
		/// OrgNo, OrgName, ParentOrgNo and Profile are typed object, so readers get whatever value
		/// the provider returns and must cast it; these properties do not check the varchar lengths
		/// in the trailing comments.
		/// </summary>
		[Column,     Nullable          ] public object  OrgNo        { get; set; } // varchar(14)
		[Column,     Nullable          ] public object  OrgName      { get; set; } // varchar(20)
		[Column,     Nullable          ] public long?   ModifyTime   { get; set; } // timestamp
		[Column,     Nullable          ] public object  ParentOrgNo  { get; set; } // varchar(14)
		[Column,     Nullable          ] public object  Profile      { get; set; } // varchar(256)
	}
}
