using System;
using WelriLix.PlainObject.Enum;

namespace WelriLix.agsXMPPNet.EventArg
{
	/// <summary>
	/// 消息发送的回执参数
	/// </summary>
	public class MessageReceiptEventArgs : EventArgs
	{
		/// <summary>
		/// 发送状态
		/// </summary>
		public MessageSendStatus SendStatus { get; set; }

		/// <summary>
		/// 透传参数
		/// </summary>
		public object UserState { get; set; }

		/// <summary>
		/// 源信息
		/// </summary>
		public string MsgId { get; set; }

		/// <summary>
		/// 使用者的源状态信息
		/// </summary>
		public object SrcUserState { get; set; }
	}
}
