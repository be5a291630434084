/*
 * Models a saved-login list for Json.NET: a userList holding account-login entries under "user"
 * and SMS-login entries under "sms". Each entry class sets a hidden json:Array marker in its
 * constructor.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace WelriLix.PlainObject.Login
{
    public class XmlUserInfo
    {
        [JsonProperty("userList")]
        public LoginUserInfo UserList { get; set; }
    }

    public class LoginUserInfo
    {
        /// <summary>
        /// ItemIsReference makes Json.NET write each entry with an $id, and any repeat of the same
        /// instance as a $ref.
        /// </summary>
        [JsonProperty(PropertyName = "user", ItemIsReference = true)]
        public List<LoginAccountUserData> AccountUsers { get; set; }

        [JsonProperty(PropertyName = "sms", ItemIsReference = true)]
        public List<LoginSmsUserData> SmsUsers { get; set; }
    }

    public class LoginAccountUserData
    {
        public LoginAccountUserData()
        {
            // Set here so every new entry serializes the marker; see IsArray.
            IsArray = "true";
        }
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
        /// A missing value deserializes to the default, DateTime.MinValue.
        /// </summary>
        [JsonProperty("lastLoginTime")]
        public DateTime LastLoginTime { get; set; }

        [JsonProperty("smeUserId")]
        public string SmeUserId { get; set; }

        [JsonProperty("userType")]
        public int UserType { get; set; }

        [JsonProperty("autoLoginTime")]
        public DateTime AutoLoginTime { get; set; }

        [JsonProperty("@json:Array")]
        private string IsArray { get; set; }

        /// <summary>
        /// Returns only UserName, so it is null if that is unset.
        /// </summary>
        public override string ToString()
        {
            return UserName;
        }
    }

    public class LoginSmsUserData
    {
        public LoginSmsUserData()
        {
            IsArray = "true";
        }

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }

        [JsonProperty("lastLoginTime")]
        public DateTime LastLoginTime { get; set; }

        [JsonProperty("autoLoginTime")]
        public DateTime AutoLoginTime { get; set; }


        [JsonProperty(PropertyName = "account", ItemIsReference = true)]
        public List<SmsAccountData> Account { get; set; }

        /// <summary>
        /// The same array marker as in LoginAccountUserData, also set in the constructor.
        /// </summary>
        [JsonProperty("@json:Array")]
        private string IsArray { get; set; }

    }

}
