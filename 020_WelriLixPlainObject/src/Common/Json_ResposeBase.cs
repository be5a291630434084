namespace WelriLix.PlainObject.Common
{
    using Newtonsoft.Json;

    public class Json_ResposeBase
    {
        [JsonProperty("message")]
        public string Message { get; set; }
        /// <summary>
        /// Status falls back to 0 when the JSON has no status field.
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }
    }

    public class Json_ResposeResultDefault : Json_ResposeResultBase<object>
    {
    }
}
