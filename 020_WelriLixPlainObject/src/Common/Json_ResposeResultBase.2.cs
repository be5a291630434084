/*
 * JSON response envelopes. Json_ResposeBase reads the message and status header fields.
 * Json_ResposeResultBase<T> adds a typed payload read from the "result" key.
 * Json_ResposeResultDefault leaves that payload as an untyped object for callers that only check
 * the header.
 */
using Newtonsoft.Json;


namespace WelriLix.PlainObject.Common
{
    /// <summary>
    ///响应json 自定义  业务数据为对象的，可使用该泛型公共类
    /// </summary>
    public class Json_ResposeResultBase<T> : Json_ResposeBase where T : class
    {

        [JsonProperty("result")]
        public T Result { get; set; }
    }

    /// <summary>
    /// 响应json 基类，用于头信息解析
    /// </summary>
    public class Json_ResposeBase
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }
    }

    public class Json_ResposeResultDefault : Json_ResposeResultBase<object>
    {

    }
}
