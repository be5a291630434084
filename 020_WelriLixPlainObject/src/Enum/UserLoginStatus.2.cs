namespace WelriLix.PlainObject.Enum
{
	/// <summary>
	/// AuthError is 0, so an uninitialized status reads as an authentication failure.
	/// </summary>
	public enum UserLoginStatus
	{
		/// <summary>
		/// 认证错误
		/// </summary>
		AuthError =0,
		/// <summary>
		/// 连接超时
		/// </summary>
		ConnectServerError =1,
		/// <summary>
		/// 其他地方登录
		/// </summary>
		LoginOtherPlace =2,
		/// <summary>
		/// 登录成功
		/// </summary>
		LoginSuccess =3,
		/// <summary>
		/// 服务器关闭
		/// </summary>
		ServerClose =4,
		/// <summary>
		/// 关闭状态
		/// </summary>
		Close =5,

	}
}
