namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// Values rise as sizes fall, from 126 at 0 to 16 at 5, and Size40Cover sits between 40 and 20.
    /// </summary>
    public enum ImageSize
    {
        /// <summary>
        /// 126头像
        /// </summary>
        Size126 = 0,
        /// <summary>
        /// 80头像
        /// </summary>
        Size80 = 1,
        /// <summary>
        /// 40头像
        /// </summary>
        Size40 = 2,
        /// <summary>
        /// 40头像含覆盖
        /// </summary>
        Size40Cover = 3,
        /// <summary>
        /// 20头像
        /// </summary>
        Size20 = 4,
        /// <summary>
        /// 16头像
        /// </summary>
        Size16 = 5
    }
}
