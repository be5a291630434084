using System.ComponentModel;

namespace WelriLix.PlainObject.Meeting
{
	/// <summary>
	/// Absent is 0, so an unset attendance value reads as absent.
	/// </summary>
	public enum MeetingAttendStatus
	{
		/// <summary>
		/// 缺勤
		/// </summary>
		[Description("缺席")]
		Absent = 0,
		/// <summary>
		/// 按时到
		/// </summary>
		[Description("按时到")]
		OnTime = 1,
		/// <summary>
		/// 迟到
		/// </summary>
		[Description("迟到")]
		Late = 2

	}
}
