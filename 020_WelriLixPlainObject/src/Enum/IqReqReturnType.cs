namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// Values are explicit and contiguous from MessageReceipt at 0 to RevokeMessage at 26, so an
    /// unset value reads as MessageReceipt and new kinds should take 27 onward. GetGroupOrDiscuss
    /// and GetUserRelation share the same summary text, so go by their names. This RevokeMessage is
    /// a separate member from the one in MessengerTokenEnum and does not share its number.
    /// </summary>
    public enum IqReqReturnType
    {
        /// <summary>
        /// 回执
        /// </summary>
        MessageReceipt = 0,
        /// <summary>
        /// 初始化
        /// </summary>
        GetInitData = 1,
        /// <summary>
        /// 获取组织机构
        /// </summary>
        GetOrganData = 2,
        /// <summary>
        /// 获取群信息
        /// </summary>
        GetGroupInfo = 3,
        /// <summary>
        /// 获取讨论组信息
        /// </summary>
        GetDiscussInfo = 4,
        /// <summary>
        /// 获取课题信息
        /// </summary>
        GetProjectInfo = 5,
        /// <summary>
        /// 获取群讨论组信息
        /// </summary>
        GetGroupOrDiscuss = 6,
        /// <summary>
        /// 更新群主题
        /// </summary>
        UpdateGroupSubject = 7,
        /// <summary>
        /// 获取人员信息
        /// </summary>
        GetUserInfo = 8,
        /// <summary>
        /// 创建群
        /// </summary>
        CreateGroup = 9,
        /// <summary>
        /// 创建讨论组
        /// </summary>
        CreateDissGroup = 10,
        /// <summary>
        /// 加人群
        /// </summary>
        GroupAddUser = 11,
        /// <summary>
        /// 群踢人
        /// </summary>
        GroupKickOutUser = 12,
        /// <summary>
        /// 群解散
        /// </summary>
        GroupDismiss = 13,
        /// <summary>
        /// 群退出
        /// </summary>
        ExitGroup = 14,
        /// <summary>
        /// 获取共享文件列表
        /// </summary>
        GetGroupShareFileList = 15,
        /// <summary>
        /// 删除共享文件
        /// </summary>
        DeleteGroupShareFile = 16,
        /// <summary>
        /// 获取离线消息
        /// </summary>
        GetOffLineMessage = 17,
        /// <summary>
        /// 获取用户在线状态
        /// </summary>
        GetUserStatus = 18,
        /// <summary>
        /// 修改密码
        /// </summary>
        UpdateUserPassword = 19,
        /// <summary>
        /// 修改个性签名
        /// </summary>
        UpdateUserSignature = 20,
        /// <summary>
        /// 获取群讨论组信息
        /// </summary>
        GetUserRelation = 21,
        /// <summary>
        /// 设置管理员
        /// </summary>
        SetAdmin = 22,
        /// <summary>
        /// 获取聊天记录
        /// </summary>
        GetChatHistory = 23,
        /// <summary>
        /// 获取会话列表
        /// </summary>
        GetChatHistoryList = 24,
        /// <summary>
        /// 获取消息实体
        /// </summary>
        GetMessageForId = 25,
        /// <summary>
        /// 阅后秒焚消息
        /// </summary>
        RevokeMessage = 26,
        /// <summary>
        /// 添加群共享文件
        /// </summary>
        AddGroupShareFile = 27
    }
}
