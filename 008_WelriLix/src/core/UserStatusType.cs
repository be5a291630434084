namespace WelriLix.core
{
    /// <summary>
    /// 枚举表示用户当前状态
    /// </summary>
    public enum UserStatusType
    {
        OFFLINE,
        ONLINE,
        LEAVE,
        BUZY,
        WORKING
    }
}
