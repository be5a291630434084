namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 底部显示的APP类型
    /// </summary>
    public enum BottomAppType
    {
        /// <summary>
        /// 短信
        /// </summary>
        Sms = 0,
        /// <summary>
        /// 待办
        /// </summary>
        Backlog = 1,
        /// <summary>
        /// Explicit values run from 0 to 8 without gaps, and Sms at 0 is the default.
        /// </summary>
        AppCenter = 2,
        Reloader = 3,
        /// <summary>
        /// 微课综评
        /// </summary>
        WeiKe = 4,
        PkTool = 5,
        Question = 6,
        Live = 7,
        Home = 8


    }
}
