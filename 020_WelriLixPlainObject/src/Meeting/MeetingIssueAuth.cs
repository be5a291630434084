/*
 * Issue permission kinds and the user scope allowed them, each with a Description label. Both
 * enums are Obsolete in favour of separate upload and download control.
 */
using System;
using System.ComponentModel;

namespace WelriLix.PlainObject.Meeting
{
	[Obsolete("新的需求修改为上传下载分开控制，这个已经不适用了")]
	public enum MeetingIssueAuth
	{
		[Description("上传")]
		Upload=1,
		[Description("在线浏览")]
		OnlineBrowse = 2,
		[Description("下载")]
		Download =3
	}


	[Obsolete("新的需求修改为上传下载分开控制，这个已经不适用了")]
	public enum MeetingIssueAuthUser
	{
		[Description("会议全体成员可")]
		All = 2,
		[Description("仅会议主持人、发起人可")]
		Admin = 1
	}
}
