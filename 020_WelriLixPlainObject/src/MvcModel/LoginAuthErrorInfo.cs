namespace WelriLix.PlainObject.MvcModel
{
    /// <summary>
    /// 登录认证失败信息
    /// </summary>
    public class LoginAuthErrorInfo
    {
        /// <summary>
        /// 服务器返回的错误信息
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
