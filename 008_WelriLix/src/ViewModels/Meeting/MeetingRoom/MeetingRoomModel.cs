/*
 * Wraps a MeetingRoomInfoBase for room lists. Id and names come straight from Info. IsCustom is
 * fixed at construction and false unless stated; SelectMeetingRoomViewModel sets it from the ids
 * it recorded as custom.
 */
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting.MeetingRoom
{
    /// <summary>
    /// 会议室；IsCustom 为自定义的会议地点（不是预定的会议室）
    /// </summary>
    public class MeetingRoomModel : CommonModelBase, IGetId, IGetName
    {
        public MeetingRoomInfoBase Info { get; }

        public bool IsCustom { get; }

        public string RoomName => Info.RoomName;

        public string AreaName => Info.AreaName;

        public MeetingRoomModel(MeetingRoomInfoBase info, bool isCustom = false)
        {
            Info = info;
            IsCustom = isCustom;
        }

        public string GetId()
        {
            return Info.RoomId;
        }

        public string GetName()
        {
            return Info.RoomName;
        }
    }
}
