/*
 * Address kinds keyed by the numeric codes the backend returns. Values are explicit and not
 * contiguous (1–4, 19–25, 100), and declaration order differs from numeric order.
 */
using System;

namespace WelriLix.PlainObject.Enum
{
	/// <summary>
	/// 平台地址类型对应关系
	/// 后台接口返回地址类型
	/// </summary>
	public enum AddressKeyEnum
	{
		MessengerForChat = 1,
		MessengerForFile = 2,
		V8Clound = 3,
		ThirdServer = 4,
		/// <summary>
		/// 资源中转上传服务器地址
		/// </summary>
		ResourceUploadTool = 19,
		/// <summary>
		/// OA提供数据接口调用
		/// </summary>
		ThirdServerVisit = 22,

        V8_Get_Access_Token = 20,

        V8_JUMP_PAGE = 21,

        V8_MsgCenter = 23,

        V8_Backlog = 24,

        V8_Backlog_Jump = 25,

        Home = 100
    }
}
