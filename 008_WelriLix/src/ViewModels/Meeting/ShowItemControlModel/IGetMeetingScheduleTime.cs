/*
 * Declares the time span of a meeting arrangement as a fixed start time and an end time that is
 * computed on request.
 */
using System;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    /// <summary>
    /// 会议安排的时间段
    /// </summary>
    public interface IGetMeetingScheduleTime
    {
        DateTime StartTime { get; }

        DateTime GetEndTime();
    }
}
