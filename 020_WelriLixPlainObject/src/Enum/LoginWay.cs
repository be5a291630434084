namespace WelriLix.PlainObject.Enum
{
    using System.ComponentModel;
    /// <summary>
    /// Each Description is the value written as two digits, for example Sms 1 gives "01".
    /// </summary>
    public enum LoginWay
    {
        /// <summary>
        /// 账户密码登录
        /// </summary>
        [Description("00")]
        Account = 0,
        /// <summary>
        /// 短信登录
        /// </summary>
        [Description("01")]
        Sms = 1,
        /// <summary>
        /// 扫码登录
        /// </summary>
        [Description("02")]
        ScanCode = 2,
    }
}
