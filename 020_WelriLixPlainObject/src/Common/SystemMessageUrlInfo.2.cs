/*
 * JSON model that pairs a string id with module data kept as an untyped object.
 */
using Newtonsoft.Json;

namespace WelriLix.PlainObject.Common
{
    public class SystemMessageUrlInfo
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("moduleData")]
        public object ModuleData { get; set; }
    }
}
