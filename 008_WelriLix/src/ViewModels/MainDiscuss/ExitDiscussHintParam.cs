namespace WelriLix.ViewModels.MainDiscuss
{
    /// <summary>
    /// 退出讨论组进度提示参数
    /// </summary>
    public class ExitDiscussHintParam
    {
        /// <summary>
        /// 关闭提示
        /// </summary>
        public bool IsClose { get; set; }

        /// <summary>
        /// 退出的讨论组总数
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// 已退出的讨论组数
        /// </summary>
        public int CurrentCount { get; set; }
    }
}
