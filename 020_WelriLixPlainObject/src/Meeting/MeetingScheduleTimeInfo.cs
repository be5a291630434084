/*
 * Start and end are TimeSpan values, and MeetingInfo is typed object, so callers must cast it back
 * to the meeting type they stored.
 */
using System;

namespace WelriLix.PlainObject.Meeting
{
    /// <summary>
    /// 会议日程中的一段占用时间，MeetingInfo 是这段时间所属的会议
    /// </summary>
    public class MeetingScheduleTimeInfo
    {
        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public object MeetingInfo { get; set; }
    }
}
