using Newtonsoft.Json;
using WelriLix.PlainObject.Common;

namespace WelriLix.PlainObject.Login
{
    /// <summary>
    /// Wraps the reply to a QR-code request, and its status and message come from the base class.
    /// </summary>
    public class JsonScanCodeInfo : Json_ResposeResultBase<ScanCodeInfo>
    {

    }

    /// <summary>
    /// 扫描二维码信息
    /// </summary>
    public class ScanCodeInfo
    {
        /// <summary>
        /// 二维码key
        /// </summary>
        [JsonProperty("qrCode")]
        public string QrCode { get; set; }

        /// <summary>
        /// 二维码base64
        /// </summary>
        [JsonProperty("base64Data")]
        public string Base64Data { get; set; }

        /// <summary>
        /// 客户端标识
        /// </summary>
        [JsonProperty("client")]
        public string Client { get; set; }

        /// <summary>
        /// 生成时间
        /// </summary>
        [JsonProperty("createTime")]
        public string CreateTime { get; set; }

        /// <summary>
        /// 有效时间(秒)；为""或null表示无时间限制
        /// </summary>
        [JsonProperty("effectiveTime")]
        public int? EffectiveTime { get; set; }

        /// <summary>
        /// 确认时间
        /// </summary>
        [JsonProperty("confirmTime")]
        public int? ConfirmTime { get; set; }
    }

    /// <summary>
    /// Wraps the reply to a QR-code poll. Result stays null until the code has been scanned and
    /// confirmed.
    /// </summary>
    public class JsonScanCodeResultInfo : Json_ResposeResultBase<ScanCodeResultInfo>
    {

    }

    /// <summary>
    /// 扫描结果返回信息
    /// </summary>
    public class ScanCodeResultInfo
    {
        /// <summary>
        /// 头像
        /// </summary>
        [JsonProperty("headFsId")]
        public string HeadFsId { get; set; }

        /// <summary>
        /// 用户id
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        [JsonProperty("pwd")]
        public string Pwd { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        [JsonProperty("showName")]
        public string ShowName { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        [JsonProperty("gender")]
        public int? Gender { get; set; }

        /// <summary>
        /// 登录账号
        /// </summary>
        [JsonProperty("loginName")]
        public string LoginName { get; set; }

        /// <summary>
        /// 用户类型
        /// </summary>
        [JsonProperty("userType")]
        public int? UserType { get; set; }

        /// <summary>
        /// Absent from older replies, so this value can be null.
        /// </summary>
        [JsonProperty("imId")]
        public string ImId { get; set; }
    }
}
