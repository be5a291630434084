/*
 * JSON shape with a string id and an untyped moduleData value.
 */
namespace WelriLix.PlainObject.Common
{
    using Newtonsoft.Json;

    public class SystemMessageUrlInfo
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("moduleData")]
        public object ModuleData { get; set; }
    }
}
