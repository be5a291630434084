namespace WelriLix
{
    /// <summary>
    /// 聊天消息类型（消息体 MsgType 中以数值传送）
    /// </summary>
    public enum ChatType
    {
        /// <summary>
        /// 单聊
        /// </summary>
        Single = 0,
        /// <summary>
        /// 窗口抖动
        /// </summary>
        shake = 1,
        WindowShake = shake,
        /// <summary>
        /// 自动回复
        /// </summary>
        AutoReply = 2,
        /// <summary>
        /// 文件状态
        /// </summary>
        FileStatus = 3,
        /// <summary>
        /// 文件回执
        /// </summary>
        FileReceipt = 4,
        /// <summary>
        /// 在线文件
        /// </summary>
        OnlineFile = 5,
        OnlineFileSend = OnlineFile,
        /// <summary>
        /// 视频会议
        /// </summary>
        LiveMeeting = 6,
        Live = LiveMeeting,
        /// <summary>
        /// 网页消息
        /// </summary>
        HttpMessage = 7,
        VoiceTextMessage = 8,
        VoiceMeetingMessage = 9,
        PictureMeetingMessage = 10,
        multipartyMessage = 11,
        chart = 12,
        /// <summary>
        /// 群聊
        /// </summary>
        GroupChat = 13,
        GroupsChat = GroupChat,
        GroupTalk = GroupChat,
        GroudMsg = GroupChat,
        /// <summary>
        /// 讨论组
        /// </summary>
        Discussion = 14,
        /// <summary>
        /// 项目群
        /// </summary>
        MainProjectChat = 15,
        /// <summary>
        /// 广播
        /// </summary>
        BroadCast = 16,
        BroadcastMessage = BroadCast,
        /// <summary>
        /// 公告
        /// </summary>
        AnnouncementMessage = 17,
        PersonalMessage = Single,
        PersonalAudio = 18,
        GroupAudio = 19,
        BroadcastAudio = 20,
        MeetingGroupMessage = 21,
        MeetingType = 22,
        AMark = 23,
        Space = 24
    }
}
