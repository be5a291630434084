/*
 * Meeting formats, each with a Description label. Values are explicit, so the combined offline and
 * video format is 3 even though it is declared second.
 */
using System.ComponentModel;

namespace WelriLix.PlainObject.Meeting
{
    /// <summary>
    /// 会议类型 Meeting_Type-4.0
    /// </summary>
	public enum MeetingFromType
	{
        [Description("线下会议")]
        OfflineMeeting = 1,
		[Description("线下+视频会议")]
		OfflineAndVideo =3,
		[Description("视频会议")]
		VideoMeeging =2
	}
}
