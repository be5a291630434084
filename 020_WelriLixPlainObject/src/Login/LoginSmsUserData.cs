/*
 * Saved SMS-login data. Each LoginSmsUserData holds a phone number, its login timestamps and the
 * SmsAccountData accounts tied to that number. Both classes set the same private "@json:Array"
 * marker in their constructors, so entries keep converting as arrays even when a phone has only
 * one account.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelriLix.PlainObject.Login
{
    /// <summary>
    /// 登录短信账户
    /// </summary>
    public class LoginSmsUserData
    {
        #region 构造函数
        public LoginSmsUserData()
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

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Non-nullable DateTime: an absent value is left as DateTime.MinValue, and the same holds
        /// for AutoLoginTime.
        /// </summary>
        [JsonProperty("lastLoginTime")]
        public DateTime LastLoginTime { get; set; }

        [JsonProperty("autoLoginTime")]
        public DateTime AutoLoginTime { get; set; }

        /// <summary>
        /// ItemIsReference=true makes Newtonsoft write $id/$ref metadata for each account item, so
        /// an instance that appears twice is written once and then referenced.
        /// </summary>
        [JsonProperty(PropertyName = "account", ItemIsReference = true)]
        public List<SmsAccountData> Account { get; set; }

        #endregion
    }

    /// <summary>
    /// One account reachable through a phone number; it carries its own copy of the array marker.
    /// </summary>
    public class SmsAccountData
	{
		#region 构造函数
        public SmsAccountData()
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

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("userNo")]
        public string UserNo { get; set; }

        [JsonProperty("password")]
		public string Password { get; set; }

        /// <summary>
        /// IsDefault flags an account in its phone's list; nothing in these classes limits how many
        /// accounts may have it set.
        /// </summary>
        [JsonProperty("isDefault")]
        public bool IsDefault { get; set; }

        [JsonProperty("smeUserId")]
        public string SmeUserId { get; set; }

        [JsonProperty("userType")]
        public int UserType { get; set; }

        /// <summary>
        /// 临时显示用
        /// </summary>
        [JsonProperty("accountShow")]
        public string AccountShow { get; set; }

        [JsonProperty("imId")]
        public string ImId { get; set; }
        #endregion


    }

}
