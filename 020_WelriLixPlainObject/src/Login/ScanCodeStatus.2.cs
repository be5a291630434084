namespace WelriLix.PlainObject.Login
{
	/// <summary>
	/// 二维码状态
	/// </summary>
	public enum ScanCodeStatus
	{
		/// <summary>
		/// 扫描二维码加载中
		/// </summary>
		Loading,

		/// <summary>
		/// 加载错误
		/// </summary>
		LoadingError,

		/// <summary>
		/// 加载成功
		/// </summary>
		LoadingSuccess,

		/// <summary>
		/// 二维码失效
		/// </summary>
		InValid,

		/// <summary>
		/// 扫描成功
		/// </summary>
		ScanSuccess,
	}
}
