using System.Collections.Generic;

namespace WelriLix.PlainObject.Login
{
	/// <summary>
	/// 多账户传递参数
	/// </summary>
	public class MuticAccountParam
	{
		/// <summary>
		/// 手机号
		/// </summary>
		public string phoneNumber { get; set; }

		/// <summary>
		/// 多账户信息
		/// </summary>
		public List<JsonAccountInfo> AccountInfos { get; set; }

		/// <summary>
		/// 是否选择
		/// </summary>
		public bool IsSelect { get; set; }

		/// <summary>
		/// 选中的账户
		/// </summary>
		public JsonAccountInfo SelectAccount { get; set; }
	}
}
