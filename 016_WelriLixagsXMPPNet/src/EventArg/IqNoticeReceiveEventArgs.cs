using System;
using WelriLix.PlainObject.Enum;

namespace WelriLix.agsXMPPNet.EventArg
{
	/// <summary>
	/// iq通知事件参数
	/// </summary>
	public class IqNoticeReceiveEventArgs : EventArgs
	{
		/// <summary>
		/// 提醒类型
		/// </summary>
		public IqNoticeType NoticeType { get; set; }

		/// <summary>
		/// 透传参数
		/// </summary>
		public object UserState { get; set; }
	}
}
