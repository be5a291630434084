namespace WelriLix.PlainObject.Sqlite
{
    /// <summary>
    /// AutoReply is 0, so an unset value reads as AutoReply.
    /// </summary>
    public enum ReplyType
    {
        /// <summary>
        /// 自动回复
        /// </summary>
        AutoReply=0,
        /// <summary>
        /// 快捷回复
        /// </summary>
        QuickReply = 1
    }
}
