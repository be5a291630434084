/*
 * Models saved server addresses. XmlRootInfo wraps a root whose address list holds
 * ServerAddressInfo entries, each with the address, when it was set, a LoginRule and whether it
 * served the last login. Each entry sets the "@json:Array" marker so a single saved address still
 * converts as a list.
 */
using Newtonsoft.Json;
using System;
using WelriLix.PlainObject.MvcModel;

namespace WelriLix.PlainObject.Login
{
	/// <summary>
	/// 历史地址信息
	/// </summary>
	public class ServerAddressInfo
	{
		#region 构造函数
		public ServerAddressInfo()
		{
			IsArray = "true";
		}
		#endregion

		#region 属性
		/// <summary>
		/// 指定json数据转model时，转为数组类型
		/// </summary>
		[JsonProperty("@json:Array")]
		private string IsArray { get; set; }

		[JsonProperty("address")]
		public string Address { get; set; }

		/// <summary>
		/// Non-nullable: an absent value reads as DateTime.MinValue.
		/// </summary>
		[JsonProperty("lastSetTime")]
		public DateTime LastSetTime { get; set; }

		[JsonProperty("loginRule")]
        public LoginRule LoginRule { get; set; }

        /// <summary>
        /// Nothing here keeps IsLastLogin true on only one entry of the list.
        /// </summary>
        [JsonProperty("isLastLogin")]
        public bool IsLastLogin { get; set; }
		#endregion
	}

	/// <summary>
	/// 相应xml对象
	/// </summary>
	public class XmlRootInfo
	{
		/// <summary>
		/// 根元素对象
		/// </summary>
		[JsonProperty("root")]
		public XmlAddressInfo Root { get; set; }
	}

	/// <summary>
	/// 相应xml对象
	/// </summary>
	public class XmlAddressInfo
	{

		[JsonProperty(PropertyName = "address", ItemIsReference = true)]
		public System.Collections.Generic.List<ServerAddressInfo> Address { get; set; }

        [JsonProperty(PropertyName="todayCancelUpdate",ItemIsReference =true)]
        public string TodayCancelUpdate { get; set; }
	}


	//开发平台服务器地址
	public class ServerConfigInfo
	{

		//true 更新
		public bool IsTrue { get; set; }
	}
}
