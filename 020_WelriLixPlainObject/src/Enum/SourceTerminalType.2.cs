using System;
namespace WelriLix.PlainObject.Enum
{
	/// <summary>
	/// 消息来源终端类型
	/// </summary>
	public enum SourceTerminalType
	{
		/// <summary>
		/// oa
		/// </summary>
		OA = 0,

		/// <summary>
		/// Has no description here. Use the name as it is.
		/// </summary>
		Drareren = 1,
		/// <summary>
		/// 私有化
		/// </summary>
		SMEsis = 2
	}
}
