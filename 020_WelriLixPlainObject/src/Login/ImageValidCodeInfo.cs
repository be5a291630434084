/*
 * Holds the captcha string bound to the JSON key captcha.
 */
using Newtonsoft.Json;

namespace WelriLix.PlainObject.Login
{
    public class ImageValidCodeInfo
    {
        [JsonProperty("captcha")]
        public string Captcha { get; set; }
    }
}
