/*
 * Base JSON response shape with message and status fields, an HTTP status kept outside JSON, and
 * token-expiry fields.
 */
namespace WelriLix.PlainObject.Common
{
    using Newtonsoft.Json;

    public class Json_ResposeBase
    {
        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("status")]
        public int Status { get; set; }

        /// <summary>
        /// Excluded from JSON, so deserializing never fills it.
        /// </summary>
        [JsonIgnore]
        public int HttpStatus { get; set; }

        /// <summary>
        /// The older token-expiry form: "error" when the token is invalid.
        /// </summary>
        [JsonProperty("invalid_token")]
        public string InvalidToken { get; set; }

        [JsonProperty("msg")]
        public string InvalidTokenMsg { get; set; }
    }

    /// <summary>
    /// Result type fixed to object, so the payload stays untyped.
    /// </summary>
    public class Json_ResposeResultDefault : Json_ResposeResultBase<object>
    {
    }
}
