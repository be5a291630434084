/*
 * Maps a one-to-one chat row and adds only how TargetId picks the other party.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 二人会话消息（chat表）
    /// </summary>
    public class chatMessageModel : MessageModelBase
    {
        /// <summary>
        /// 会话对方：收到的消息为发送人，其余为接收人
        /// </summary>
        public override String TargetId
        {
            // Every MessageType except ReceiveMeg yields ToUserNo.
            get { return MessageType == ChatMesType.ReceiveMeg ? FromUserNo : ToUserNo; }
        }
    }
}
