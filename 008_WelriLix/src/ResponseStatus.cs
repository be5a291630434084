namespace WelriLix
{
    /// <summary>
    /// 系统提示消息的状态（决定提示图标）
    /// </summary>
    public enum ResponseStatus
    {
        None = 0,
        OK = 1,
        Warning = 2,
        Exception = 3,
        sys = 4,
        Success = OK,
        Error = Exception,
        正常 = OK,
        失败 = None,
        警告 = Warning,
        错误 = Exception
    }
}
