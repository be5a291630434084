namespace WelriLix.PlainObject.Login
{
    /// <summary>
    /// 界面类型
    /// </summary>
    public enum LoginPageType
    {
        /// <summary>
        /// 服务器地址设置界面
        /// </summary>
        ServerAddressSet = 0,
        /// <summary>
        /// 账号登录界面
        /// </summary>
        AccountLogin = 1,
        /// <summary>
        /// 短信登录界面
        /// </summary>
        SmsLogin = 2,
        /// <summary>
        /// 扫咖包登录界面
        /// </summary>
        ScanCodeLogin = 3,
        /// <summary>
        /// 登录中
        /// </summary>
        Logining = 4,
        /// <summary>
        /// 初始化
        /// </summary>
        Init = 5,
        /// <summary>
        /// 多账号选择
        /// </summary>
        MuticAccountSelect = 6,
        /// <summary>
        /// 启动界面
        /// </summary>
        Start=7        
    }
}
