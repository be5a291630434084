namespace WelriLix
{
    /// <summary>
    /// 头像上方显示的当前时间的来源类型
    /// </summary>
    public enum ShowTime
    {
        /// <summary>
        /// 当前电脑的实时时间
        /// </summary>
        Current = 0,
        /// <summary>
        /// 服务端时间
        /// </summary>
        Server = 1
    }
}
