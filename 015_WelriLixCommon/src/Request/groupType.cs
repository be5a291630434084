namespace WelriLix.Common.Request
{
    /// <summary>
    /// 群或讨论组类型
    /// </summary>
    public class groupType
    {
        /// <summary>
        /// 群
        /// </summary>
        public const int GROUP = 1;
        /// <summary>
        /// 讨论组
        /// </summary>
        public const int DISCUSSIONS = 2;

    }
}
