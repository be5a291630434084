/*
 * Who may download meeting recordings: all members (0) or only the presenter or creator (1).
 */
using System.ComponentModel;

namespace WelriLix.PlainObject.Meeting
{
	/// <summary>
	/// 会议录像下载权限
	/// </summary>
	public enum RecordDownloadRightType
	{
		[Description("会议全体成员可下载")]
		All=0,
		[Description("仅主持人、发起人可下载")]
		OnlyPresenterOrCreater=1
	}
}
