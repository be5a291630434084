namespace WelriLix.Common
{
    /// <summary>
    /// 消息的长度,消息包括点对点
    /// 群,讨论组，公告，后续增加其他消息类型时在此定义.
    /// </summary>
    public class MessContentLength
    {
        /// <summary>
        /// 点对点消息的最大长度
        /// </summary>
        public const int P2PMAXLENGTH = 2000;

        /// <summary>
        /// 公告消息的最大长度
        /// </summary>
        public const int NOTICEMAXLENGTH = 2000;

        /// <summary>
        /// 群组消息的最大长度
        /// </summary>
        public const int USERGROUPMAXLENGTH = 2000;

        /// <summary>
        /// 讨论组消息的最大长度
        /// </summary>
        public const int DISCUSSGROUPMAXLENGTH = 2000;

        /// <summary>
        /// 最大个性签名长度
        /// </summary>
        public const int MAXUSERSIGNATURELENGTH = 100;
    }
}
