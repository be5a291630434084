namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 接口返回的状态（Json_ResposeBase.Status）
    /// </summary>
    public static class ResultType
    {
        /// <summary>
        /// 成功
        /// </summary>
        public const int Success = 0;
    }
}
