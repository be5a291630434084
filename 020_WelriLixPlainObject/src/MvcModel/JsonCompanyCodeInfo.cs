/*
 * Adds the "result" field to the shared response base; it carries one CompanyCodeInfo, null when
 * the server sends none.
 */
namespace WelriLix.PlainObject.MvcModel
{
    using Newtonsoft.Json;
    using WelriLix.PlainObject.Common;

    /// <summary>
    /// 版本接口的返回：单位码信息
    /// </summary>
    public class JsonCompanyCodeInfo : Json_ResposeBase
    {
        [JsonProperty("result")]
        public CompanyCodeInfo CompanyCodeInfo { get; set; }
    }
}
