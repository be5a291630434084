using System.Collections.Generic;

namespace WelriLix.PlainObject.Meeting.MeetingInfo
{
    /// <summary>
    /// 基础会议属性
    /// </summary>
    public interface IMeetingPublicVo
    {
		/// <summary>
		/// 变更过的会议id
		/// </summary>
		string MeetingId { get; set; }

		/// <summary>
		/// 会议主题
		/// </summary>
		string Subject { get; set; }

		/// <summary>
		/// 开始时间
		/// </summary>
		string MeetingStartTime { get; set; }

		/// <summary>
		/// 结束时间
		/// </summary>
		string MeetingEndTime { get; set; }

		/// <summary>
		/// 会议形式 Meeting_Type
		/// </summary>
		MeetingFromType? MeetingType { get; set; }

		/// <summary>
		/// 会议场所 会议平台选择
		/// </summary>
		System.Collections.Generic.IList<MeetingRoomInfoBase> PlaceList { get; set; }

		/// <summary>
		/// 会议主持人
		/// </summary>
		string Presenter { get; set; }

		/// <summary>
		/// 召开事由
		/// </summary>
		string Topics { get; set; }

		/// <summary>
		/// 会前提交资料
		/// </summary>
        System.Collections.Generic.IList<MeetingFileInfo> BeforeFileFastDfs { get; set; }

		/// <summary>
		/// 会前通知时间提醒 SYS_NOTICETIME
		/// </summary>
		MeetingPreRemindType? NoticTime { get; set; }

		
    }
}
