/*
 * Models the service's JSON reply: message and status in every reply, a typed result in the
 * generic subclass, and token-error fields. HttpStatus is excluded from JSON, so it is never
 * filled by deserialization.
 */
using Newtonsoft.Json;

namespace Reloader.JsonModel
{
    public class Json_ResposeResultBase<T> : Json_ResposeBase where T: class
    {
        [JsonProperty("result")]
        public T Result { get; set; }
    }

    public class Json_ResposeBase
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonIgnore]
        public int HttpStatus {
            get; set;
        }

        [JsonProperty("invalid_token")]
        public string InvalidToken { get; set; }

        [JsonProperty("msg")]
        public string InvalidTokenMsg { get; set; }
    }

    public class Json_ResposeResultDefault : Json_ResposeResultBase<object>
    {

    }
}
