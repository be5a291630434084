namespace WelriLix.PlainObject.MvcModel.Bubble
{
    /// <summary>
    /// 气泡提示样式（BubbleMsg.Type）
    /// </summary>
    public enum BubbleType
    {
        /// <summary>
        /// 加载中
        /// </summary>
        Loading = 0,
        /// <summary>
        /// 成功
        /// </summary>
        Success = 1,
        /// <summary>
        /// 提示
        /// </summary>
        Warning = 2,
        /// <summary>
        /// 错误
        /// </summary>
        Error = 3
    }
}
