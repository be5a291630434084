/*
 * Generic JSON response envelope: a status code and a message around a payload of type T.
 */
using Newtonsoft.Json;

namespace QuaneVan.Models.Json
{
    public class Json_RequestBaseInfo<T>
    {
        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("result")]
        public T Result { get; set; }
        [JsonProperty("status")]
        public int Status { get; set; }
    }
}
