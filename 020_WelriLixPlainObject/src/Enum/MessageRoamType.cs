using System;

namespace WelriLix.PlainObject.Enum
{
	/// <summary>
	/// The byte underlying type keeps the value compact for storage.
	/// </summary>
	public enum MessageRoamType : byte
	{
		/// <summary>
		/// 不漫游
		/// </summary>
		Not =0,

		/// <summary>
		/// 所有人可见
		/// </summary>
		All =1,

		/// <summary>
		/// 仅发送人可见
		/// </summary>
		Send=2,

		/// <summary>
		/// 仅接收人可见
		/// </summary>
		Receive=3
	}
}
