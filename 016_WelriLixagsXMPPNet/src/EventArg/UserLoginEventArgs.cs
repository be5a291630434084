using System;
using WelriLix.PlainObject.Enum;

namespace WelriLix.agsXMPPNet.EventArg
{
	/// <summary>
	/// 用户登录事件参数
	/// </summary>
	public class UserLoginEventArgs : EventArgs
	{
		/// <summary>
		/// 用户登录的验证状态
		/// </summary>
		public UserLoginStatus Status { get; set; }

		/// <summary>
		/// 验证的透传参数
		/// </summary>
		public object param { get; set; }

	}
}
