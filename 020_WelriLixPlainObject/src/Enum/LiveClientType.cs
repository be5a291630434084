/*
 * Client platforms numbered from 1, so default zero matches none.
 */
namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 直播客户端操作类型
    /// </summary>
    public enum LiveClientType
    {
        PC = 1,
        Android = 2,
        Ios = 3,
        Web = 4
    }
}
