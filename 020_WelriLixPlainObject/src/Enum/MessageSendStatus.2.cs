namespace WelriLix.PlainObject.Enum
{
	/// <summary>
	/// 消息发送状态
	/// </summary>
	public enum MessageSendStatus
	{
		/// <summary>
		/// 发送中
		/// </summary>
		Sending =0,
		/// <summary>
		/// 发送成功
		/// </summary>
		Success =1,
		/// <summary>
		/// 发送失败
		/// </summary>
		Fail =2,
		/// <summary>
		/// 超时
		/// </summary>
		TimeOut =3
	}
}
