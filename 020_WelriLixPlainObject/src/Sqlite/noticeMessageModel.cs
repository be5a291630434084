/*
 * Maps a notice message. Its conversation is keyed by the sender in FromUserNo, whatever the
 * MessageType.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 通知/公告消息（noticeMessage表），广播时ToUserNo为接收用户和机构的json
    /// </summary>
    public class noticeMessageModel : MessageModelBase
    {
        /// <summary>
        /// 发送人ID
        /// </summary>
        public override String TargetId
        {
            get { return FromUserNo; }
        }
    }
}
