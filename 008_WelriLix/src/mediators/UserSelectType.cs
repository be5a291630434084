namespace WelriLix.mediators
{
    /// <summary>
    /// 用户选择器类型
    /// </summary>
    public enum UserSelectType
    {
        /// <summary>
        /// 创建群
        /// </summary>
        GroupCreate,
        /// <summary>
        /// 创建讨论组
        /// </summary>
        DiscussCreate,
        /// <summary>
        /// 通知新增
        /// </summary>
        NoticeAdd,
        /// <summary>
        /// 添加群成员
        /// </summary>
        GroupAdd,
        /// <summary>
        /// 添加讨论组成员
        /// </summary>
        DiscussAdd
    }
}
