namespace WelriLix.mvc.proxys.GroupInfoDir
{
    /// <summary>
    /// 群的种类，名称加 "_" 是群号的前缀（如 "group_"）
    /// </summary>
    public enum GroupInfoModelType
    {
        group,
        third
    }
}
