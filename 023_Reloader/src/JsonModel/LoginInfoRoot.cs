/*
 * Deserialization target for JSON that holds platformInfo and a userInfo object.
 */
using Newtonsoft.Json;

namespace Reloader.JsonModel
{
  public class LoginInfoRoot
  {
    [JsonProperty("platformInfo")]
    public object PlatformInfo { get; set; }
    [JsonProperty("userInfo")]
    public LoginUserInfo UserInfo { get; set; }
  }
}
