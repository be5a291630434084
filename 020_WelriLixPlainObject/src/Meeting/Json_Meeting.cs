namespace WelriLix.PlainObject.Meeting
{
    using System.Collections.Generic;
    using WelriLix.PlainObject.Common;
    using WelriLix.PlainObject.Meeting.MeetingInfo;

    /// <summary>
    /// 会议列表（一页）
    /// </summary>
    public class Json_GetAllMeetingPage : Json_ResposeResultBase<PageInfo<MeetingInfo.MeetingInfo>>
    {
    }

    /// <summary>
    /// 一个会议
    /// </summary>
    public class Json_GetMeetingInfo : Json_ResposeResultBase<MeetingInfo.MeetingInfo>
    {
    }

    /// <summary>
    /// 参会人（一页）
    /// </summary>
    public class Json_GetMeetingMembers : Json_ResposeResultBase<PageInfo<MeetingMemberInfo>>
    {
    }

    /// <summary>
    /// 签到人（一页）
    /// </summary>
    public class Json_GetSignUsers : Json_ResposeResultBase<PageInfo<SignInUserInfo>>
    {
    }

    /// <summary>
    /// 冲突的会议室与参会人
    /// </summary>
    public class Json_GetConflictInfo : Json_ResposeResultBase<List<ConflictInfo>>
    {
    }

    /// <summary>
    /// 会议室及其在查询时段内是否被占用
    /// </summary>
    public class Json_GetMeetingRooms : Json_ResposeResultBase<List<SelectMeetingRoomInfo>>
    {
    }
}
