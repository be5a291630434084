// Stand-in for the platform's web API: the account check of 008's login (third/loginRule/validateUser.htm).
namespace PlatformServer
{
    using System;
    using System.Text;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Checks the account's password (sent base64-encoded) against "accounts" and answers the
    /// user's number and IM password ("passId" of the account, else its password).
    /// </summary>
    public class RoutesWelriLix : IRouteModule
    {
        public void Register(Server server)
        {
            server.Map("third/loginRule/validateUser.htm", r =>
            {
                string password;
                try
                {
                    password = Encoding.UTF8.GetString(Convert.FromBase64String(r["password"] ?? ""));
                }
                catch (FormatException)
                {
                    password = null;
                }
                JObject account = password == null ? null : server.Data.Login(r["userName"], password);
                if (account == null)
                {
                    return Response.Json(new JObject
                    {
                        ["status"] = 0,
                        ["message"] = "",
                        ["result"] = new JObject { ["typeCode"] = 1, ["typeDes"] = "用户名或密码错误" },
                    });
                }
                return Response.Json(new JObject
                {
                    ["status"] = 0,
                    ["message"] = "",
                    ["result"] = new JObject
                    {
                        ["typeCode"] = 0,
                        ["userId"] = account["userId"],
                        ["passId"] = account["passId"] ?? account["password"],
                        ["smeUserId"] = account["smeUserId"],
                        ["userType"] = account["userType"] ?? 0,
                    },
                });
            });
        }
    }
}
