/*
 * Serializes one long tick as servertime to form the organization-info request body.
 */
namespace WelriLix.Common.Request
{
    /// <summary>
    /// 组织架构
    /// </summary>
    public class RequestJsonOrgInfo
    {
        public static string JsonRequestOrganzationInfo(long tick)
        {
            AttrRequestJsonOrgInfo orginfo = new AttrRequestJsonOrgInfo();
            orginfo.servertime = tick;
            return ObjectToJson.ToJson(orginfo);
        }
    }
}
