/*
 * Maps one messageReply row: a reply text of a given ReplyType, with IsDefault flagging the
 * default reply for that type.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 自动回复/快捷回复（messageReply表）
    /// </summary>
    public class messageReplyModel
    {
        public Int32 id { get; set; }

        public ReplyType ReplyType { get; set; }

        public String Message { get; set; }

        /// <summary>
        /// 是否为该类型的默认回复
        /// </summary>
        public Boolean IsDefault { get; set; }
    }
}
