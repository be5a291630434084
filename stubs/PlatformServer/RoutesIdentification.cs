// Stand-in for the platform's web API: the login routes 021 WelriLix.Services calls (password, SMS code, captcha, long-token exchange, auto login); tokens it issues go through Store.
namespace PlatformServer
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using Newtonsoft.Json.Linq;

    public class RoutesIdentification : IRouteModule
    {
        /// <summary>Operations (captcha / SMS login): opsid to its state (type, value, sms code, verified phone).</summary>
        private readonly ConcurrentDictionary<string, JObject> _operations = new ConcurrentDictionary<string, JObject>();

        /// <summary>Failed password logins per user name; from the third on, a captcha is asked for.</summary>
        private readonly ConcurrentDictionary<string, int> _failures = new ConcurrentDictionary<string, int>();

        /// <summary>Long tokens issued at login: long token to user name.</summary>
        private readonly ConcurrentDictionary<string, string> _longTokens = new ConcurrentDictionary<string, string>();

        private Server _server;

        public void Register(Server server)
        {
            _server = server;
            server.Map("identification/user-pass", UserPass);
            // Under the 021 suffix only: 023 Reloader exchanges its long tokens at the host's own identification/long-token.
            server.Map("ynedut/identification/long-token", LongToken);
            server.Map("identification/token/eu", TokenEu);
            server.Map("identification/captcha", Captcha);
            server.Map("identification/short-msg/rp", SendSmsCode);
            server.Map("identification/short-msg/eu", SmsLogin);
        }

        private static Response Reply(int status, string message, JToken result = null)
        {
            return Response.Json(new JObject { ["status"] = status, ["message"] = message, ["result"] = result });
        }

        private Response UserPass(Request r)
        {
            JObject body = r.Json;
            string userName = (string)body["un"];
            string salt = (string)body["salt"] ?? "";
            string password = Decrypt((string)body["up"]);
            if (password == null || !password.StartsWith(salt))
            {
                return Reply(2001, "密码解析失败");
            }
            JObject account = _server.Data.Login(userName, password.Substring(salt.Length));
            if (account == null)
            {
                _failures.AddOrUpdate(userName ?? "", 1, (k, n) => n + 1);
                return Reply(2002, "用户名或密码错误");
            }
            _failures.TryRemove(userName ?? "", out _);
            return LoggedIn((string)account["userName"], 200, new JObject { ["userId"] = account["userId"], ["userName"] = account["userName"] }, true);
        }

        private Response LoggedIn(string user, int status, JToken result, bool withLongToken)
        {
            Response response = Reply(status, "", result);
            response.Headers["Authorization"] = _server.Data.IssueToken(user);
            if (withLongToken)
            {
                string longToken = Guid.NewGuid().ToString("N");
                _longTokens[longToken] = user;
                response.Headers["X-Long-Token"] = longToken;
            }
            return response;
        }

        private Response LongToken(Request r)
        {
            string longToken = (string)r.Json["token"];
            if (longToken == null || !_longTokens.TryGetValue(longToken, out string user))
            {
                return Response.Json(new JObject { ["status"] = 3002, ["message"] = "长效token无效" }, 401);
            }
            return LoggedIn(user, 200, null, false);
        }

        private Response TokenEu(Request r)
        {
            string longToken = (string)r.Json["token"];
            if (longToken == null || !_longTokens.TryGetValue(longToken, out string user))
            {
                return Reply(3002, "自动登录已失效");
            }
            return LoggedIn(user, 200, null, false);
        }

        /// <summary>GET: a new operation id for an account or phone, with status 2003 when a captcha is needed.</summary>
        private Response Captcha(Request r)
        {
            if (r.Method != "GET")
            {
                return Reply(1, "不支持图形验证码");
            }
            string opsid = Guid.NewGuid().ToString("N");
            _operations[opsid] = new JObject { ["type"] = r["type"], ["value"] = r["value"] };
            bool needed = r["type"] == "account" && _failures.TryGetValue(r["value"] ?? "", out int failures) && failures >= 3;
            return Reply(needed ? 2003 : 200, "", new JObject { ["opsid"] = opsid });
        }

        /// <summary>Sends an SMS code for an operation: the stand-in keeps it in the "smsSent" list in place of the phone.</summary>
        private Response SendSmsCode(Request r)
        {
            JObject body = r.Json;
            string phone = (string)body["phone"];
            string opsid = (string)body["opsid"];
            if (opsid == null || !_operations.TryGetValue(opsid, out JObject operation))
            {
                return Reply(2013, "操作已失效，请重试");
            }
            if (phone == null || _server.Data.Find("accounts", "phone", phone) == null)
            {
                return Reply(2004, "手机号未注册");
            }
            string code = new Random().Next(100000, 1000000).ToString();
            lock (_server.Data.Data) { operation["phone"] = phone; operation["code"] = code; }
            _server.Data.Add("smsSent", new JObject { ["phone"] = phone, ["code"] = code });
            return Reply(200, "验证码已发送");
        }

        /// <summary>POST checks the SMS code of an operation; GET logs in one account of the verified phone.</summary>
        private Response SmsLogin(Request r)
        {
            string opsid = r["opsid"];
            if (opsid == null || !_operations.TryGetValue(opsid, out JObject operation))
            {
                return Reply(2013, "操作已失效，请重试");
            }
            string phone = (string)operation["phone"];
            JObject account;
            if (r.Method == "GET")
            {
                account = (bool?)operation["verified"] == true ? _server.Data.Find("accounts", "userId", r["userId"]) : null;
                return account == null || (string)account["phone"] != phone
                    ? Reply(2014, "账号不可用")
                    : LoggedIn((string)account["userName"], 200, null, true);
            }
            if (phone == null || (string)operation["code"] != r["code"])
            {
                return Reply(2007, "验证码错误");
            }
            lock (_server.Data.Data) { operation["verified"] = true; }
            var accounts = _server.Data.List("accounts").OfType<JObject>().Where(a => (string)a["phone"] == phone).ToList();
            if (accounts.Count > 1)
            {
                return Reply(2012, "请选择账号", new JObject
                {
                    ["accountList"] = new JArray(accounts.Select(a => new JObject { ["userId"] = a["userId"], ["account"] = a["userName"], ["showInfo"] = a["userName"] }))
                });
            }
            return LoggedIn((string)accounts[0]["userName"], 200, null, true);
        }

        private string Decrypt(string encrypted)
        {
            string key = (string)_server.Data.Data["rsaPrivateKey"];
            if (key == null || encrypted == null)
            {
                return null;
            }
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(key);
                    return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(encrypted), false));
                }
            }
            catch (CryptographicException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
