/*
 * Adds a typed payload, read from the "result" key, to the base response.
 */
namespace WelriLix.PlainObject.Common
{
    using Newtonsoft.Json;

    public class Json_ResposeResultBase<T> : Json_ResposeBase where T : class
    {
        [JsonProperty("result")]
        public T Result { get; set; }
    }
}
