namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 会议直播状态
    /// </summary>
    public enum LiveStatusType
    {
        /// <summary>
        /// 进行中
        /// </summary>
        Running = 1,
        /// <summary>
        /// 未开始（会议预告）
        /// </summary>
        NoStart = 2,
        /// <summary>
        /// 取消
        /// </summary>
        Cancel = 3,
        /// <summary>
        /// 结束
        /// </summary>
        End = 4
    }
}
