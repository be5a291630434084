/*
 * Token payload from oauth/token. GetToken reads expires_in as seconds and sets Time after each
 * fetch.
 */
using Newtonsoft.Json;
using System;

namespace CenterMeetingLibrary
{
    class Json_Token
    {
        [JsonProperty("access_token")]
        public string Access_token { get; set; }

        [JsonProperty("expires_in")]
        public int? Expires_in { get; set; }

        public  DateTime Time { get; set; }
    }
}
