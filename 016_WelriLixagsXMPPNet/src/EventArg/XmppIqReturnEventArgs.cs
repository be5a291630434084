using System;
using WelriLix.PlainObject.Enum;

namespace WelriLix.agsXMPPNet.EventArg
{
	/// <summary>
	/// iq请求返回的消息
	/// </summary>
	public class XmppIqReturnEventArgs:EventArgs
	{
		/// <summary>
		/// 返回类型
		/// </summary>
		public IqReqReturnType IqType { get; set; }

		/// <summary>
		/// 透传参数
		/// </summary>
		public object UserState { get; set; }

		/// <summary>
		/// 接收状态
		/// </summary>
		public IqReceiveStatus Status { get; set; }

		/// <summary>
		/// 源请求透传参数
		/// </summary>
		public object SrcUserState { get; set; }

		/// <summary>
		/// IQ id
		/// </summary>
		public string IqId { get; set; }
	}
}
