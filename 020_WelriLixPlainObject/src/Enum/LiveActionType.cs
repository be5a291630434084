namespace WelriLix.PlainObject.Enum
{
    using System;

    /// <summary>
    /// 会议操作接口枚举
    /// </summary>
    public enum LiveActionType
    {
        /// <summary>
        /// 发起会议
        /// </summary>
        Create = 1,
        /// <summary>
        /// 修改会议
        /// </summary>
        Edit = 21,
        /// <summary>
        /// 取消会议
        /// </summary>
        Cancel = 2,
        /// <summary>
        /// 开始会议
        /// </summary>
        Start = 3,
        /// <summary>
        /// 结束会议
        /// </summary>
        Stop = 4,
        /// <summary>
        ///  进入会议室
        /// </summary>
        UserEnter = 5,
        /// <summary>
        /// 离开会议室
        /// </summary>
        UserLeave = 6,
        /// <summary>
        /// 邀请主持人
        /// </summary>
        [Obsolete("主持人切换相关功能暂时屏蔽")]
        InvitePresenter = 7,
        /// <summary>
        /// 同意成为主持人
        /// </summary>
        [Obsolete("主持人切换相关功能暂时屏蔽")]
        AcceptInvitePresenter = 8,
        /// <summary>
        /// 主持人切换
        /// </summary>
        [Obsolete("主持人切换相关功能暂时屏蔽")]
        PresenterChange = 9,
        /// <summary>
        /// 拒绝成为主持人
        /// </summary>
        [Obsolete("主持人切换相关功能暂时屏蔽")]
        RefuseInvitePresenter = 10,
        /// <summary>
        /// 暂停会议
        /// </summary>
        [Obsolete("取消暂停会议")]
        Pause = 11,
        /// <summary>
        /// 举手
        /// </summary>
        HandAsk = 12,
        /// <summary>
        ///  申请发言
        /// </summary>
        SpeakStart = 13,
        /// <summary>
        /// 允许发言
        /// </summary>
        InviteSpeak = 14,
        /// <summary>
        /// 接受允许发言
        /// </summary>
        AcceptInviteSpeak = 15,

        /// <summary>
        /// 结束发言
        /// </summary>
        ReadySpeakEnd = 18,
        /// <summary>
        /// 拒绝允许发言
        /// </summary>
        RefuseInviteSpeak = 17,
        /// <summary>
        /// 撤销允许发言
        /// </summary>
        InviteSpeakCancel = 20,
        /// <summary>
        /// 开启视频美化
        /// </summary>
        StartPrevious = 22,
        /// <summary>
        /// 关闭发言
        /// </summary>
        SpeakClose = 23,
        /// <summary>
        /// 自由发言
        /// </summary>
        Continue = 24,
        /// <summary>
        /// 撤销主持人切换
        /// </summary>
        [Obsolete("主持人切换相关功能暂时屏蔽")]
        InvitePresenterCancel = 25,
        /// <summary>
        /// 取消举手
        /// </summary>
        HandAskCancel = 26,
        /// <summary>
        /// 发言失败
        /// </summary>
        SpeakFail = 27,
        /// <summary>
        /// 同意发言
        /// </summary>
        AgreeSpeak = 28,
        /// <summary>
        /// 更新流数据
        /// </summary>
        UpdateStreams = 29,
        /// <summary>
        /// 新增用户
        /// </summary>
        AddUser = 30,
        /// <summary>
        /// 静音
        /// </summary>
        SetVoice = 22312,
        /// <summary>
        /// 用户加载完毕
        /// </summary>
        UserLoadCompleted = 22313,
        /// <summary>
        /// 会议即将开始通知
        /// </summary>
        NoticeStart = 31,
        /// <summary>
        /// 查找会议（网页端）
        /// </summary>
        NeedFind = 32,
        /// <summary>
        /// 查找会议的结果
        /// </summary>
        FindResult = 33,
        /// <summary>
        /// 任务下发
        /// </summary>
        AddDispatch = 34,
        /// <summary>
        /// 任务变更
        /// </summary>
        EditDispatch = 35,
        /// <summary>
        /// 任务取消
        /// </summary>
        CancelDispatch = 36,
        /// <summary>
        /// 任务取消提醒
        /// </summary>
        RemoveDispatch = 37,
        /// <summary>
        /// 呼叫成员发言|摁铃
        /// </summary>
        BellVoice = 38,
        /// <summary>
        /// 呼叫成员发言，开启音视频
        /// </summary>
        BellAVideo = 39,
        /// <summary>
        /// 呼叫成员发言，开启屏幕共享
        /// </summary>
        BellSVideo = 40,
        /// <summary>
        /// 呼叫成员发言|摁铃---响应
        /// </summary>
        BellVoiceRsp = 41,
        /// <summary>
        /// 呼叫成员发言，开启音视频---响应
        /// </summary>
        BellAVideoRsp = 42,
        /// <summary>
        /// 呼叫成员发言，开启屏幕共享---响应
        /// </summary>
        BellSVideoRsp = 43,
        /// <summary>
        /// 停止屏幕共享
        /// </summary>
        StopSVideo = 44,
        /// <summary>
        /// 停止音视频
        /// </summary>
        StopAVideo = 45,
        /// <summary>
        /// 结束发言
        /// </summary>
        StopVoice = 46,
        /// <summary>
        /// 保存直播（录制）
        /// </summary>
        SaveLive = 47,
        /// <summary>
        /// 强制关闭发言
        /// </summary>
        ForceCloseSpeak = 48,
        /// <summary>
        /// 切换麦克风
        /// </summary>
        ChangeMic = 49,
        /// <summary>
        /// 会议室主题变化（主席台名单）
        /// </summary>
        SubjectChanged = 50,
        // 音视频通话的指令（聊天记录中的通话消息）
        发起单人音频 = 101,
        发起单人视频 = 102,
        发起群音频 = 103,
        发起群视频 = 104,
        邀请加入 = 105,
        请求加入 = 106,
        拒绝加入 = 107,
        发送音频指令 = 108,
        发送视频指令 = 109,
        发送网音频指令 = 110,
        发送网音频同意请求指令 = 111,
        发送网音频拒绝请求指令 = 112,
        发送信息 = 113,
        单人通话邀请 = 114,
        单人通话取消 = 115,
        单人通话拒绝 = 116,
        群邀请 = 117,
        群取消 = 118,
        群拒绝 = 119,
        大版本_发送视频邀请 = 120,
        大版本_发送视频取消邀请 = 121,
        大版本_发送视频指令 = 122,
    }
}
