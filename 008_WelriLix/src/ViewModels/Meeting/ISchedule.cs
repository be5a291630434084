/*
 * One-method contract that FreeMeetingRoomViewModel implements to start booking from a picked
 * room.
 */
using WelriLix.ViewModels.Meeting.MeetingRoom;

namespace WelriLix.ViewModels.Meeting
{
    /// <summary>
    /// 按会议室预定会议
    /// </summary>
    public interface ISchedule
    {
        void Schedule(MeetingRoomModel model);
    }
}
