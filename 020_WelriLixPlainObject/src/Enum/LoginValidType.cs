namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 账号密码验证结果（JsonAccountCheckResultInfo.TypeCode）
    /// </summary>
    public enum LoginValidType
    {
        /// <summary>
        /// 验证通过
        /// </summary>
        Success = 0,
        /// <summary>
        /// 密码错误
        /// </summary>
        PasswordError = 1,
        /// <summary>
        /// 弱密码，需修改
        /// </summary>
        Weak = 2,
        /// <summary>
        /// 首次登录，需修改密码
        /// </summary>
        First = 3,
        /// <summary>
        /// 密码被重置后未修改
        /// </summary>
        NotUpdate = 4
    }
}
