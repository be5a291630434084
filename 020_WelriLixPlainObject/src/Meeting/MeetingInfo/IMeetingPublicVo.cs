namespace WelriLix.PlainObject.Meeting.MeetingInfo
{
    using System;
    using System.Collections.Generic;
    /// <summary>
    /// Start and end times are plain strings, so no format is enforced here. MeetingType and
    /// NoticTime are nullable, so null means unset, which differs from MeetingPreRemindType.Not at
    /// 0.
    /// </summary>
    public interface IMeetingPublicVo
    {
        // Summary:
        //     会议ID
        string MeetingId { get; set; }
        //
        // Summary:
        //     会议主题
        string Subject { get; set; }
        //
        // Summary:
        //     会议开始时间
        string MeetingStartTime { get; set; }
        //
        // Summary:
        //     会议结束时间
        string MeetingEndTime { get; set; }
        //
        // Summary:
        //     会议类型 1 线下 2 视频 3 线上 线下
        Nullable<MeetingFromType> MeetingType { get; set; }
        //
        // Summary:
        //     会议地点列表
        IList<MeetingRoomInfoBase> PlaceList { get; set; }
        //
        // Summary:
        //     主持人
        string Presenter { get; set; }
        //
        // Summary:
        //     会议议题
        string Topics { get; set; }
        //
        // Summary:
        //     会前消息
        IList<MeetingFileInfo> BeforeFileFastDfs { get; set; }
        //
        // Summary:
        //     通话前提醒类型 取消、5、10、15、30
        Nullable<MeetingPreRemindType> NoticTime { get; set; }

    }
}
