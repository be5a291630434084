/*
 * Who may upload meeting recordings: all members (0) or only the presenter or creator (1).
 */
using System.ComponentModel;

namespace WelriLix.PlainObject.Meeting
{
	/// <summary>
	/// 会议录像上传权限
	/// </summary>
	public enum RecordUploadRightType
	{
		[Description("会议全体成员可上传")]
		All=0,
		[Description("仅主持人、发起人可上传")]
		OnlyPresenterOrCreater=1
	}
}
