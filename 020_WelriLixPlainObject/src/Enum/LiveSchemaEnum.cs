namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// Declared from 3 down to 1; only the numbers carry meaning.
    /// </summary>
    public enum LiveSchemaEnum
    {
        /// <summary>
        /// 自由发言
        /// </summary>
        FreeTalk = 3,
        /// <summary>
        /// 申请发言
        /// </summary>
        ApplyTalk = 2,
        /// <summary>
        /// 禁止发言
        /// </summary>
        ProhibitTalk = 1
    }
}
