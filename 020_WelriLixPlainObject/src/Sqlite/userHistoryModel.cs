namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 聊天记录查询条件
    /// </summary>
    public class userHistoryModel
    {
        /// <summary>
        /// 会话对象ID
        /// </summary>
        public String UserNo { get; set; }

        /// <summary>
        /// 消息内容包含的文字
        /// </summary>
        public String Message { get; set; }

        public ChatMesType MessageType { get; set; }

        public String Mtime { get; set; }

        /// <summary>
        /// 开始时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public String StartDate { get; set; }

        /// <summary>
        /// 结束时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public String EndDate { get; set; }

        /// <summary>
        /// 页码，从1开始；为0时不分页
        /// </summary>
        public Int32 PageIndex { get; set; }

        public Int32 PageSize { get; set; }
    }
}
