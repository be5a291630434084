/*
 * Maps one offlineMessage row: a user number, the message text and its time as text.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 离线消息（offlineMessage表）
    /// </summary>
    public class offlineMessageModel
    {
        public Int32 id { get; set; }

        public String UserNo { get; set; }

        public String Message { get; set; }

        public String Mtime { get; set; }
    }
}
