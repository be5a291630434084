/*
 * Maps a group chat message. Its conversation is always the group in ToUserNo, whatever the
 * direction.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 群会话消息（groupchat表），ToUserNo为群号
    /// </summary>
    public class groupMessageModel : MessageModelBase
    {
        /// <summary>
        /// 群号
        /// </summary>
        public override String TargetId
        {
            get { return ToUserNo; }
        }
    }
}
