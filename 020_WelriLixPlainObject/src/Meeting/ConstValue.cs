namespace WelriLix.PlainObject.Meeting
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// 参数类型
    /// </summary>
    public enum MeetingParamType
    {
        /// <summary>
        /// 全部
        /// </summary>
        All,
        /// <summary>
        /// 会议室
        /// </summary>
        Room,
        /// <summary>
        /// 参与人
        /// </summary>
        User

    }

    /// <summary>
    /// 会议预警规则
    /// </summary>
    public enum MeetingPreRemindType
    {
        /// <summary>
        /// 不提醒
        /// </summary>
        [Description("不提醒")]
        Not = 0,
        /// <summary>
        /// Each value equals the minutes before the start, for example Minute15 is 15; Not at 0
        /// means no reminder.
        /// </summary>
        [Description("会前5分钟再次提醒")]
        Minute5 = 5,
        [Description("会前10分钟再次提醒")]
        Minute10 = 10,
        [Description("会前15分钟再次提醒")]
        Minute15 = 15,
        [Description("会前30分钟再次提醒")]
        Minute30 = 30
    }


    /// <summary>
    /// 字段类型
    /// </summary>
    public enum MeetingFieldType
    {
        /// <summary>
        /// 会议时间
        /// </summary>
        Time,
        /// <summary>
        /// 会议形式
        /// </summary>
        FromType,
        /// <summary>
        /// 会议室
        /// </summary>
        Place,
        /// <summary>
        /// 主持人
        /// </summary>
        Presenter,
        /// <summary>
        /// 成员
        /// </summary>
        Members,
        /// <summary>
        /// 会议主题
        /// </summary>
        Subject
    }

    /// <summary>
    /// 会议形式类型
    /// </summary>
    public enum MeetingFromType
    {
        /// <summary>
        /// Values are not in declaration order: OfflineAndVideo is 3, declared before VideoMeeging
        /// at 2. This matches 1 offline, 2 video and 3 both.
        /// </summary>
        [Description("线下会议")]
        OfflineMeeting = 1,
        [Description("线下+视频会议")]
        OfflineAndVideo = 3,
        [Description("视频会议")]
        VideoMeeging = 2
    }

    /// <summary>
    /// 会议状态
    /// </summary>
    public enum MeetingStatus
    {
        /// <summary>
        /// 进行中
        /// </summary>
        [Description("进行中")]
        Running = 1,
        /// <summary>
        /// 未开始
        /// </summary>
        [Description("未开始")]
        NoStart = 2,
        /// <summary>
        /// 已取消
        /// </summary>
        [Description("已取消")]
        Cancel = 3,
        /// <summary>
        /// 已结束
        /// </summary>
        [Description("已结束")]
        End = 4
    }

    /// <summary>
    /// 会议签到类型
    /// </summary>
    public enum MeetingSignType
    {
        /// <summary>
        /// 均不用签到签出
        /// </summary>
        [Description("均不用")]
        AllNot =0,
        /// <summary>
        /// 只签到
        /// </summary>
        [Description("只签到，不签退")]
        InOnly=1
    }

    /// <summary>
    /// 会议参数变更状态
    /// </summary>
    public enum MeetingAttendStatus
    {
        /// <summary>
        /// 缺席
        /// </summary>
        [Description("缺席")]
        Absent=0,
        /// <summary>
        /// 按时到
        /// </summary>
        [Description("按时到")]
        OnTime=1,
         /// <summary>
       /// 迟到
        /// </summary>
        [Description("迟到")]
        Late=2
    }


    /// <summary>
    /// Download at 0x3 equals Upload | OnlineBrowse, so these values are separate choices and
    /// cannot be combined as flags. Obsolete with a message, so every use warns; upload and
    /// download rights are now set by the separate enums below.
    /// </summary>
    [Obsolete("新的需求修改为上传下载分开控制，这个已经不适用了")]
    public enum MeetingIssueAuth
    {

        /// <summary>
        /// 可以上传
        /// </summary>
        [Description("上传")]
        Upload = 0x1,
        /// <summary>
        /// 可以在线浏览
        /// </summary>
        [Description("在线浏览")]
        OnlineBrowse = 0x2,
        /// <summary>
        /// 可以下载
        /// </summary>
        [Description("下载")]
        Download = 0x3
    }

    /// <summary>
    /// 可以应用或者下载材料的成员
    /// </summary>
    [Obsolete("新的需求修改为上传下载分开控制，这个已经不适用了")]
    public enum MeetingIssueAuthUser
    {
        /// <summary>
        /// 所有人
        /// </summary>
        [Description("会议全体成员可")]
        All = 0x2,
        /// <summary>
        /// 仅主持人和发起人
        /// </summary>
        [Description("仅会议主持人、发起人可")]
        Admin = 0x1
    }

    /// <summary>
    /// 会议记录上传权限
    /// </summary>
    public enum RecordUploadRightType
    {
        /// <summary>
        /// 会议全体成员可上传
        /// </summary>
        [Description("会议全体成员可上传")]
        All = 0x0,

        /// <summary>
        /// 仅主持人、发起人可上传
        /// </summary>
        [Description("仅主持人、发起人可上传")]
        OnlyPresenterOrCreater = 0x1
    }

    /// <summary>
    /// 会议记录下载权限
    /// </summary>
    public enum RecordDownloadRightType
    {
        /// <summary>
        /// 会议全体成员可下载
        /// </summary>
        [Description("会议全体成员可下载")]
        All = 0x0,

        /// <summary>
        /// 仅主持人、发起人可下载
        /// </summary>
        [Description("仅主持人、发起人可下载")]
        OnlyPresenterOrCreater = 0x1
    }
}
