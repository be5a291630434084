// Stand-in for the platform's web API: the app centre's menu (008's V8Service.GetAppcenterData).
namespace PlatformServer
{
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The apps of the app centre ("apps" in the data file: shortcutMenus and availableResource),
    /// answered only for a token the platform issued, with the user the token was issued to.
    /// </summary>
    public class RoutesAppCenter : IRouteModule
    {
        public void Register(Server server)
        {
            server.Map("third/appCenter/getMenus.htm", r =>
            {
                string user = server.Data.UserOfToken(r.Token);
                if (user == null)
                {
                    return Response.Json(new { status = 0, message = "invalid token" }, 401);
                }
                JToken apps = server.Data.Data["apps"] ?? new JObject();
                var reply = (JObject)apps.DeepClone();
                reply["userNo"] = r["userNo"];
                return Response.Json(reply);
            });
        }
    }
}
