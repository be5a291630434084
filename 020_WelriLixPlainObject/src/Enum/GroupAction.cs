namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 群组IQ的操作类型（以数字字符串作为action发送）。
    /// 14 is taken by the project-group query, which XmppClient sends as a bare number.
    /// </summary>
    public enum GroupAction
    {
        /// <summary>
        /// 获取个人加入的群组
        /// </summary>
        Get = 0,
        /// <summary>
        /// 创建群
        /// </summary>
        CreateGroup = 1,
        /// <summary>
        /// 加人
        /// </summary>
        AddUser = 2,
        /// <summary>
        /// 踢人
        /// </summary>
        DeleteUser = 3,
        /// <summary>
        /// 退出群
        /// </summary>
        Exit = 4,
        /// <summary>
        /// 解散群
        /// </summary>
        Dismiss = 5,
        /// <summary>
        /// 更新群信息
        /// </summary>
        Update = 6,
        /// <summary>
        /// 设置管理员
        /// </summary>
        SetAdmin = 7,
        /// <summary>
        /// 转让管理员
        /// </summary>
        OverAdmin = 8,
        /// <summary>
        /// 转让群主
        /// </summary>
        OverCreater = 9,
        /// <summary>
        /// 获取群共享文件列表
        /// </summary>
        GetGroupFileList = 10,
        /// <summary>
        /// 删除群共享文件
        /// </summary>
        DeleteGroupFile = 11,
        /// <summary>
        /// 获取讨论组
        /// </summary>
        GetDiscuss = 12,
        /// <summary>
        /// 获取群或讨论组信息
        /// </summary>
        GetGroupDiscuss = 13,
        /// <summary>
        /// 添加群共享文件
        /// </summary>
        AddGroupFile = 15
    }
}
