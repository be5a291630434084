namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 打开窗口方式
    /// </summary>
    public enum OpenWindowType
    {
        /// <summary>
        /// 新建页面
        /// </summary>
        New = 0,

        /// <summary>
        /// 切换页面
        /// </summary>
        Open = 1,

        /// <summary>
        /// 关闭页面
        /// </summary>
        Close = 2
    }
}
