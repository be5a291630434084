namespace WelriLix.PlainObject.Login
{
    /// <summary>
    /// 登录页面类型
    /// </summary>
	public enum LoginPageType
	{
        /// <summary>
        /// 服务器地址设置
        /// </summary>
        ServerAddressSet = 0,
		/// <summary>
		/// 帐户登录
		/// </summary>
		AccountLogin =1,
		/// <summary>
		/// 短信登录
		/// </summary>
		SmsLogin =2,
		/// <summary>
		/// 扫条码登录
		/// </summary>
		ScanCodeLogin =3,
        
        /// <summary>
        /// 登录中
        /// </summary>
        Logining =4,

        /// <summary>
        /// 初始化加载
        /// </summary>
        Init = 5,

        /// <summary>
        /// 多账户选择
        /// </summary>
        MuticAccountSelect = 6,

        /// <summary>
        /// Has no description here. Its value is 7.
        /// </summary>
        Start = 7
	}
}
