/*
 * Turns JSON strings received from the server into the matching request and receive types, one
 * static method per type. Each method is a direct Json.NET DeserializeObject call with default
 * settings: properties absent from the JSON keep their default values and unknown properties are
 * ignored. Malformed JSON throws from Json.NET rather than returning null.
 */
namespace WelriLix.Common
{
    using Newtonsoft.Json;
    using WelriLix.Common.Receive;
    using WelriLix.Common.Request;
    public class JsonToObject
    {

        /// <summary>
        /// 机构组织JSON格式转成对象
        /// </summary>
        /// <param name="jsonStr">json字符串</param>
        /// <returns>返回机构对象</returns>
        public static JsonOrganizaion GetOrganizaionData(string jsonStr)
        {
            // The JSON text "null" gives a null result, which callers must check before use.
            JsonOrganizaion res = JsonConvert.DeserializeObject<JsonOrganizaion>(jsonStr);
            return res;
        }

        /// <summary>
        /// 典型群同步Json数据
        /// </summary>
        /// <param name="jsonStr">json字符串</param>
        /// <returns>返回用户群对象</returns>
        public static JsonUserGroup GetUserUserGroup(string jsonStr)
        {
            JsonUserGroup res = JsonConvert.DeserializeObject<JsonUserGroup>(jsonStr);
            return res;
        }

        /// <summary>
        /// 讨论群JSON格式转成对象
        /// </summary>
        /// <param name="jsonStr">json字符串</param>
        /// <returns>返回是讨论群格式对象</returns>
        public static JsonGroup GetGroupInfoData(string jsonStr)
        {
            JsonGroup res = JsonConvert.DeserializeObject<JsonGroup>(jsonStr);
            return res;
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="jsonStr">json字符串</param>
        /// <returns>返回是用户实体</returns>
        public static JsonUserinfoData GetUserInfo(string jsonStr)
        {
            JsonUserinfoData res = JsonConvert.DeserializeObject<JsonUserinfoData>(jsonStr);
            return res;
        }

        /// <summary>
        /// 获取离线数据实体
        /// </summary>
        /// <param name="jsonStr">离线数据消息JOSN格式</param>
        /// <returns>返回离线数据实体</returns>
        public static JsonOfflineMessage GetOfflineMessage(string jsonStr)
        {
            JsonOfflineMessage rs = JsonConvert.DeserializeObject<JsonOfflineMessage>(jsonStr);
            return rs;
        }

        /// <summary>
        /// Same pattern for received file information.
        /// </summary>
        public static JsonReceiveFileInfo getReceiveFileInfo(string jsonStr)
        {
            JsonReceiveFileInfo res = JsonConvert.DeserializeObject<JsonReceiveFileInfo>(jsonStr);
            return res;
        }

        /// <summary>
        /// Maps notice messages onto the JsonBroadCast type.
        /// </summary>
        public static JsonBroadCast GetNOticeMessage(string jsonStr)
        {
            JsonBroadCast rs = JsonConvert.DeserializeObject<JsonBroadCast>(jsonStr);
            return rs;
        }
    }
}
