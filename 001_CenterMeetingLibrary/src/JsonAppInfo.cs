/*
 * Response wrapper whose Result is an AppInfo, plus the AppInfo shape that GetAppInfo returns.
 * JsonProperty maps the camel-case JSON names, and the numeric fields are nullable so a missing
 * value stays null.
 */
using Newtonsoft.Json;
using WelriLix.PlainObject.Common;

namespace CenterMeetingLibrary
{
    public class JsonAppInfo:Json_ResposeResultBase<AppInfo>
    {
    }

    public class AppInfo
    {

        [JsonProperty("domain")]
        public string Domain { get; set; }

        [JsonProperty("appId")]
        public int? Appid { get; set; }

        [JsonProperty("byPassLiveAppId")]
        public int? ByPassLiveAppId { get; set; }

        [JsonProperty("sdkAppId")]
        public uint? SdkAppId { get; set; }

        [JsonProperty("mixedFlowAppId")]
        public int? MixedFlowAppId { get; set; }

        [JsonProperty("userSign")]
        public string UserSign { get; set; }
    }
}
