/*
 * Reads the company code record from the version response. The JSON members come straight from the
 * server, while LoginIp, LoginPort and OpenfireFilePort are JsonIgnore, so they are never sent or
 * read from JSON and the client fills them in itself.
 */
namespace WelriLix.PlainObject.MvcModel
{
    using Newtonsoft.Json;

    /// <summary>
    /// 单位码信息：单位、版本、登录规则和即时通讯服务地址
    /// </summary>
    public class CompanyCodeInfo
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("companyCode")]
        public string CompanyCode { get; set; }

        [JsonProperty("companyName")]
        public string CompanyName { get; set; }

        [JsonProperty("shortName")]
        public string ShortName { get; set; }

        [JsonProperty("province")]
        public string Province { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("companyVersion")]
        public string CompanyVersion { get; set; }

        [JsonProperty("centerAddress")]
        public string CenterAddress { get; set; }

        /// <summary>
        /// 即时通讯服务地址（ip:port）
        /// </summary>
        [JsonProperty("loginAddress")]
        public string LoginAddress { get; set; }

        /// <summary>
        /// Nested object; when the field is absent LoginRule stays null, so callers check it before
        /// reading its flags.
        /// </summary>
        [JsonProperty("loginRule")]
        public LoginRule LoginRule { get; set; }

        [JsonProperty("isCloud")]
        public bool IsCloud { get; set; }

        /// <summary>
        /// Non-nullable int, so a missing openFirePort reads as 0.
        /// </summary>
        [JsonProperty("openFirePort")]
        public int OpenFirePort { get; set; }

        /// <summary>
        /// Not part of the JSON: the login ip worked out from LoginAddress or the server address.
        /// </summary>
        [JsonIgnore]
        public string LoginIp { get; set; }

        /// <summary>
        /// Set by the client together with LoginIp; it stays 0 until then.
        /// </summary>
        [JsonIgnore]
        public int LoginPort { get; set; }

        [JsonIgnore]
        public int OpenfireFilePort { get; set; }
    }
}
