/*
 * Saved login account record. It holds the identity, stored password fields, login timestamps, a
 * numeric user type and an IM id, and it is serialized through Newtonsoft.Json for a stored list
 * of accounts.
 */
using System;
using Newtonsoft.Json;

namespace WelriLix.PlainObject.Login
{
	/// <summary>
	/// 登录账户 用户数据
	/// </summary>
	public class LoginAccountUserData
	{
		#region 构造函数
		public LoginAccountUserData()
		{
			// Newtonsoft serializes this private property because of its JsonProperty attribute,
			// writing it under "@json:Array". Its own comment says this marker makes the record
			// convert as an array, so a single saved account is still read back as a list.
			IsArray = "true";
		}
		#endregion

		#region 属性

		/// <summary>
		/// 指定json数据转model时，转为数组类型
		/// </summary>
		[JsonProperty("@json:Array")]
		private string IsArray { get; set; }

		[JsonProperty("userName")]
		public string UserName { get; set; }

		[JsonProperty("userNo")]
		public string UserNo { get; set; }

		[JsonProperty("isSave")]
		public bool IsSave { get; set; }

		[JsonProperty("password")]
		public string Password { get; set; }

        [JsonProperty("loginPassword")]
        public string LoginPassword { get; set; }

		/// <summary>
		/// Non-nullable: when the key is absent the value stays DateTime.MinValue.
		/// </summary>
		[JsonProperty("lastLoginTime")]
		public DateTime LastLoginTime { get; set; }

		[JsonProperty("smeUserId")]
		public string SmeUserId { get; set; }

		[JsonProperty("userType")]
		public int UserType { get; set; }

        [JsonProperty("autoLoginTime")]
        public DateTime AutoLoginTime { get; set; }

        [JsonProperty("imId")]
        public string ImId { get; set; }
		#endregion

		#region 方法
        public override string ToString()
        {
            // Any display that calls ToString shows the user name; the result is null when
            // UserName is unset.
            return this.UserName;
        }
		#endregion
	}
}
