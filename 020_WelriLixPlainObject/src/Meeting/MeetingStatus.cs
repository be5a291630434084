using System.ComponentModel;

namespace WelriLix.PlainObject.Meeting
{
	/// <summary>
	/// 会议状态枚举
	/// </summary>
	public enum MeetingStatus
	{
		/// <summary>
		/// 进行中 meeting_Status = 1
		/// </summary>
		[Description("进行中")]
		Running=1,
		/// <summary>
		/// 未开始 meeting_Status = 2
		/// </summary>
		[Description("未开始")]
		NoStart =2,
		/// <summary>
		/// 已取消 meeting_Status = 3
		/// </summary>
		[Description("已取消")]
		Cancel=3,
		/// <summary>
		/// 已结束 meeting_Status = 4
		/// </summary>
		[Description("已结束")]
		End=4
	}
}
