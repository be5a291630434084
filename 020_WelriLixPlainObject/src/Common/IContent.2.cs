using Newtonsoft.Json;

namespace WelriLix.PlainObject.Common
{
	/// <summary>
	/// 业务数据实体
	/// </summary>
	public class IContent<T>
	{
		/// <summary>
		/// 业务数据key
		/// </summary>
		[JsonProperty("content")]
		public T Content { get; set; }
 	}
}
