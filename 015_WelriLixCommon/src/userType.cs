namespace WelriLix.Common
{
    /// <summary>
    /// Request kinds numbered 1 to 7; each name carries only its number, so the meaning is in its
    /// summary.
    /// </summary>
    public class userType
    {
        /// <summary>
        /// 登录到服务器
        /// </summary>
        public const int oneUserType = 1;
        /// <summary>
        /// 聊天
        /// </summary>
        public const int twoUserType = 2;
        /// <summary>
        /// 传送文件到服务器
        /// </summary>
        public const int threeUserType = 3;
        /// <summary>
        /// 发送各类消息
        /// </summary>
        public const int fourUserType = 4;
        /// <summary>
        /// 接收文件
        /// </summary>
        public const int fiveUserType = 5;
        /// <summary>
        /// 更新方法
        /// </summary>
        public const int sixUserType = 6;
        /// <summary>
        /// 发送文件到客户端
        /// </summary>
        public const int sevenUserType = 7;
    }
}
