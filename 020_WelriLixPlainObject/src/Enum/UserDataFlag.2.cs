namespace WelriLix.PlainObject.Enum
{
	/// <summary>
	/// 用户数据标识
	/// </summary>
	public enum UserDataFlag
	{
		/// <summary>
		/// 推送消息用户
		/// </summary>
		PusherFlag = 0,
		/// <summary>
		/// 接收数据用户
		/// </summary>
		PlayerFlag = 1,
	}
}
