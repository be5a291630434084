using Newtonsoft.Json;

namespace Reloader.JsonModel
{
    /// <summary>
    /// User details from the sign-in reply; each property maps to the camel-case JSON name in its
    /// attribute.
    /// </summary>
    public class LoginUserInfo
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        [JsonProperty("userName")]
        public string UserName { get; set; }

        /// <summary>
        /// Integer fields deserialize to 0 when the key is absent, so a missing userType or gender
        /// reads the same as a zero value.
        /// </summary>
        [JsonProperty("userType")]
        public int UserType { get; set; }

        /// <summary>
        /// 性别 0男 1女
        /// </summary>
        [JsonProperty("gender")]
        public int Gender { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        [JsonProperty("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        [JsonProperty("imageUrl")]
        public string ImageUrl { get; set; }

        /// <summary>
        /// 组织名字
        /// </summary>
        [JsonProperty("orgName")]
        public string OrgName { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// im账号
        /// </summary>
        [JsonProperty("imId")]
        public string ImId { get; set; }

        /// <summary>
        /// Held separately from userId; both are kept as strings exactly as the service sends them.
        /// </summary>
        [JsonProperty("smeUserId")]
        public string SmeUserId { get; set; }

        /// <summary>
        /// 用户工号
        /// </summary>
        [JsonProperty("userNumber")]
        public string UserNumber { get; set; }

        /// <summary>
        /// 登录账户
        /// </summary>
        [JsonProperty("loginName")]
        public string LoginName { get; set; }
    }
}
