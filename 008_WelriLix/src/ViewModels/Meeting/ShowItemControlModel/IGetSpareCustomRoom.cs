/*
 * Lets a meeting arrangement supply the custom meeting places that can still be chosen for it.
 */
using System.Collections.Generic;
using WelriLix.PlainObject.Meeting;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    /// <summary>
    /// 会议安排中可选的自定义会议地点
    /// </summary>
    public interface IGetSpareCustomRoom
    {
        IEnumerable<MeetingRoomInfoBase> GetSpareCustomRooms();
    }
}
