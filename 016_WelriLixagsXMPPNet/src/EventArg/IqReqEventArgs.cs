using System;
using WelriLix.PlainObject.Enum;

namespace WelriLix.agsXMPPNet.EventArg
{
	/// <summary>
	/// Arguments for the reply to an IQ request. IqId pairs the reply with its request.
	/// </summary>
	public class IqReqEventArgs:EventArgs
	{
		/// <summary>
		/// 接收状态
		/// </summary>
		public IqReceiveStatus ReceiveStatus { get; set; }

		/// <summary>
		/// iq请求返回的类型
		/// </summary>
		public IqReqReturnType Type { get; set; }

		/// <summary>
		/// 透传参数
		/// </summary>
		public object UserState { get; set; }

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
