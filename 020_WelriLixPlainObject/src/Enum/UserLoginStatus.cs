namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 用户登录状态
    /// </summary>
    public enum UserLoginStatus
    {
        /// <summary>
        /// 认证错误
        /// </summary>
        AuthError = 0,
        /// <summary>
        /// 连接服务器错误
        /// </summary>
        ConnectServerError = 1,
        /// <summary>
        /// 连接其他地方登陆
        /// </summary>
        LoginOtherPlace = 2,
        /// <summary>
        /// 登陆成功
        /// </summary>
        LoginSuccess = 3,
        /// <summary>
        /// 服务器关闭
        /// </summary>
        ServerClose = 4,
        /// <summary>
        /// 关闭
        /// </summary>
        Close = 5,
        /// <summary>
        /// 登录失败
        /// </summary>
        Error = 6,
        /// <summary>
        /// 账号在其他服务器登录
        /// </summary>
        XmppOtherServerLogin = 7,
        /// <summary>
        /// 消息被重新抢占
        /// </summary>
        ReSeizeMsg1 = 8,
    }
}
