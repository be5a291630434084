/*
 * Carries a single opsid string under the JSON key opsid.
 */
using Newtonsoft.Json;

namespace WelriLix.PlainObject.Login
{
    public class OpsIdInfo
    {
        [JsonProperty("opsid")]
        public string OpsId { get; set; }
    }
}
