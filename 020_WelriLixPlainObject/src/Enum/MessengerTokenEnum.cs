namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 消息总线标记枚举
    /// </summary>
    public enum MessengerTokenEnum
    {
        /// <summary>
        /// 初始化
        /// </summary>
        ChangeLoginWay,
        /// <summary>
        /// 服务器地址加载完成
        /// </summary>
        ServerAddressLoad,
        /// <summary>
        /// 页面加载完成
        /// </summary>
        PDCAPageUpdate,
        /// <summary>
        /// 更新服务器地址
        /// </summary>
        UpdateServerAddress,
        /// <summary>
        /// 设置验证码输入
        /// </summary>
        SetValidCodeInput,
        /// <summary>
        /// 跳转多账号登录
        /// </summary>
        JumpMuticPage,
        /// <summary>
        /// 跳转页面
        /// </summary>
        JumpPage,
        /// <summary>
        /// 多账号选择完成
        /// </summary>
        MuticAccountSelectCompleted,
        /// <summary>
        /// 登录状态
        /// </summary>
        LoginStatus,
        /// <summary>
        /// 登录超时
        /// </summary>
        LoginReadTimeOut,
        /// <summary>
        /// 登录成功
        /// </summary>
        LoginConnectSuccess,
        /// <summary>
        /// 正在登录
        /// </summary>
        ShowLoginingText,
        /// <summary>
        /// 关闭登录界面
        /// </summary>
        CloseLoginView,
        /// <summary>
        /// 保存用户信息
        /// </summary>
        SaveUserInfo,
        /// <summary>
        /// 检查未联网超时
        /// </summary>
        CheckAutoLoginTimeout,
        /// <summary>
        /// 登录取消
        /// </summary>
        CancelLogin,
        /// <summary>
        /// 刷新关注计划
        /// </summary>
        RefreshTodayPDCAData,
        /// <summary>
        /// 打开关注计划界面
        /// </summary>
        OpenTodayPDCAView,
        /// <summary>
        /// 加载近期项目
        /// </summary>
        LoadPDCAProject,
        /// <summary>
        /// 初始化5完成
        /// </summary>
        MessengerInitComplete,
        /// <summary>
        /// WEB 页面跳转
        /// </summary>
        PDCAPageChange,
        /// <summary>
        /// P计划总结
        /// </summary>
        PDCASummary,
        /// <summary>
        /// 在线文件中的流文件生成
        /// </summary>
        OnLineFileHandShakeReturn,
        /// <summary>
        /// 获取在线文件时的句柄信息
        /// </summary>
        GetOnLineReceiveInfo,
        /// <summary>
        /// 显示对话框
        /// </summary>
        ShowMessage,
        /// <summary>
        /// 对话框返回结果
        /// </summary>
        ShowMessageResult,
        /// <summary>
        /// 获取文件接收数量中的接受文件数量
        /// </summary>
        GetFileReceivingCount,
        /// <summary>
        /// 设置是否继续接收
        /// </summary>
        SetFileReceiveCancel,
        /// <summary>
        /// 用户上下线
        /// </summary>
        UserStatusChanged,
        /// <summary>
        /// 显示气泡提醒
        /// </summary>
        ShowBubble,
        /// <summary>
        /// 讨论组置顶
        /// </summary>
        DiscussTop,
        /// <summary>
        /// 讨论组排序
        /// </summary>
        DiscussSort,
        /// <summary>
        /// 退出讨论组提示
        /// </summary>
        ExitDiscussHint,
        /// <summary>
        /// 缓存更新
        /// </summary>
        MessageCacheUpdate,
        /// <summary>
        /// 组织加载完成
        /// </summary>
        OrganUpdateOk,
        /// <summary>
        /// 组织加载完成
        /// </summary>
        OrganInitOk,
        /// <summary>
        /// 头像改变
        /// </summary>
        UserHeaderChanged,
        /// <summary>
        /// 通知消息主题
        /// </summary>
        ChangeSubject,
        /// <summary>
        /// 显示聊天消息详情
        /// </summary>
        GetChatMessage,
        /// <summary>
        /// 打开选择界面
        /// </summary>
        OpenNoticePersonSelectWindow,
        /// <summary>
        /// 打开工作协同
        /// </summary>
        OpenWorkAssistView,
        /// <summary>
        /// 打开选择界面
        /// </summary>
        OpenParticipantSelectView,

        /// <summary>
        /// Every member here takes its number from its position, starting at 0 with ChangeLoginWay.
        /// Adding, removing or moving one renumbers every member after it, so any code that stores
        /// or compares the raw numbers sees them shift. Several summaries repeat: OrganUpdateOk and
        /// OrganInitOk, GetChatMessage and ShowChatMessage, and OpenNoticePersonSelectWindow and
        /// OpenParticipantSelectView each share the same text, so go by the member names. This
        /// member directly follows OpenParticipantSelectView. OpenCreateLiveView carries Obsolete
        /// with no message, so any reference to it raises a compiler warning but still compiles.
        /// ShowMessage and ShowMessageResult sit side by side as a request and its answer.
        /// RevokeMessage here is a separate member from IqReqReturnType.RevokeMessage and has a
        /// different number.
        /// </summary>
        ParticipantSelectViewCompleted,
        /// <summary>
        /// 打开新建会议
        /// </summary>
        [System.Obsolete]
        OpenCreateLiveView,
        /// <summary>
        /// 打开编辑会议
        /// </summary>
        OpenEditLiveView,
        /// <summary>
        /// 编辑完成
        /// </summary>
        EditLiveInfoComplete,
        /// <summary>
        /// 发送会议内消息
        /// </summary>
        SendLiveMessage,

        /// <summary>
        /// 会议状态通知用户
        /// </summary>
        SendLiveStatusMessage,

        /// <summary>
        /// 打开会议主界面
        /// </summary>
        OpenLiveMainView,

        /// <summary>
        /// 显示聊天消息详情
        /// </summary>
        ShowChatMessage,

        /// <summary>
        /// 截图完成
        /// </summary>
        ScreenShotCompleted,
        /// <summary>
        /// 回执完成
        /// </summary>
        MessageReceiptCompleted,

        /// <summary>
        /// 获取会议信息完成
        /// </summary>
        GetLiveInfoCompleted,
        /// <summary>
        /// 权限信息发生了更改
        /// </summary>
        GroupMemberChanged,

        /// <summary>
        /// 更新短信未读消息条数
        /// </summary>
        UpdateSmsCount,

        /// <summary>
        /// 更新直播未读消息条数
        /// </summary>
        UpdateLiveCount,

        /// <summary>
        /// 文件状态切换
        /// </summary>
        FileReSend,
        /// <summary>
        /// 撤销消息
        /// </summary>
        RevokeMessage,
        /// <summary>
        /// 当日PDCA数据已更新
        /// </summary>
        GetOnPDCADataCompleted,
        /// <summary>
        /// 关闭忘记密码窗口
        /// </summary>
        AutoCloseForgetPW,
        /// <summary>
        /// 显示遮罩
        /// </summary>
        IsShowMask,
        /// <summary>
        /// 登录数据加载完成
        /// </summary>
        LoadLogin,
        /// <summary>
        /// 主窗口显示
        /// </summary>
        MainWindowShow,
        /// <summary>
        /// 重连后加载离线消息
        /// </summary>
        OffLineMessageFormMsgxml,
        /// <summary>
        /// 刷新群聊天窗口成员面板
        /// </summary>
        RefTalkingLocalPanel,
        /// <summary>
        /// 移除聊天链接文字
        /// </summary>
        RemoveChatLinkText,
        /// <summary>
        /// 显示消息控件
        /// </summary>
        ShowMessageControl,
        /// <summary>
        /// 文件消息重新发送
        /// </summary>
        FileReSendMsg,
        /// <summary>
        /// 消息进入缓存（收到、发出），打开的聊天窗口读取它
        /// </summary>
        ReceiveMessage,
        /// <summary>
        /// 消息发送状态更新（服务器回执或发送失败）
        /// </summary>
        UPDATE_MESSAGE_STATUS,
        /// <summary>
        /// 设置直播会议聊天的目标群（直播窗口的聊天区）
        /// </summary>
        SetGroupTargetId,
        /// <summary>
        /// 把聊天消息显示到直播窗口的聊天区（后接窗口的消息键）
        /// </summary>
        ShowChatMessageToWindow,
        /// <summary>
        /// 直播会议消息（转给打开的直播窗口）
        /// </summary>
        LiveMessage,
        /// <summary>
        /// 工作计划：刷新计划状态
        /// </summary>
        GetPlanState,
        /// <summary>
        /// 工作计划：切换日期页
        /// </summary>
        PDCATabSelectedChanger,
        /// <summary>
        /// 工作计划：取每日工作日志设置
        /// </summary>
        PDCAInitToken,
        /// <summary>
        /// 工作计划：新建任务
        /// </summary>
        PDCACreateTask,
        /// <summary>
        /// 工作计划：弹出保存的任务
        /// </summary>
        PopupMessageWindow,
        /// <summary>
        /// 工作计划：总结返回上一界面
        /// </summary>
        ReturnWindowParent,
        /// <summary>
        /// 广播：打开接收人选择
        /// </summary>
        UserSelectView_LoadDate
    }
}
