/*
 * Third-party message kinds. None is byte.MaxValue (255), which sits outside the 0–2 range, and
 * only System and Notice carry DataAnalysis keys.
 */
using WelriLix.PlainObject.DataAnalysis;

namespace WelriLix.PlainObject.Enum
{
	public enum ThirdMessageType
	{
        None =byte.MaxValue,
        /// <summary>
        /// 系统消息
        /// </summary>
        [DataAnalysis("E10041", "系统消息")]
        System =0,

        [DataAnalysis("E10040", "通知消息")]
        Notice =1,

        Messenger = 2
	}
}
