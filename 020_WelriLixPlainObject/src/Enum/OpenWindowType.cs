namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 打开窗口类型
    /// </summary>
    public enum OpenWindowType
    {
        /// <summary>
        /// 新窗口
        /// </summary>
        New = 0,
        /// <summary>
        /// 打开窗口
        /// </summary>
        Open = 1,
        /// <summary>
        /// 关闭窗口
        /// </summary>
        Close = 2
    }
}
