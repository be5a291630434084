// Stand-in for the platform's web API: the cloud meeting routes 001 CenterMeetingLibrary calls (token, meeting users, meetings, app config, user signature, file upload), under live/.
namespace PlatformServer
{
    using System;
    using Newtonsoft.Json.Linq;

    public class RoutesCenterMeeting : IRouteModule
    {
        private Server _server;

        public void Register(Server server)
        {
            _server = server;
            server.Map("live/oauth/token", Token);
            Map("live/im/api/v1/register", RegisterUser);
            Map("live/im/api/v1/upload", Upload);
            Map("live/video-meeting/api/v1/create", CreateMeeting);
            Map("live/video-meeting/api/v1/start", r => SetMeetingStatus(r, "started"));
            Map("live/video-meeting/api/v1/stop", r => SetMeetingStatus(r, "stopped"));
            Map("live/video-meeting/api/v2/getAppConfig", AppConfig);
            Map("live/video-meeting/api/v2/userSig", r => Reply(200, "", UserSig(r["userId"])));
        }

        /// <summary>Routes that need a token issued by live/oauth/token.</summary>
        private void Map(string path, Func<Request, Response> handler)
        {
            _server.Map(path, r => _server.Data.UserOfToken(r.Token) == null ? Reply(401, "invalid token", null) : handler(r));
        }

        private static Response Reply(int status, string message, object result)
        {
            return Response.Json(new { status, message, result });
        }

        /// <summary>Issues a token to the company code that asks with a sign.</summary>
        private Response Token(Request r)
        {
            JObject body = r.Json;
            string code = (string)body["code"];
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty((string)body["sign"]))
            {
                return Reply(400, "code and sign required", null);
            }
            return Reply(200, "", new { access_token = _server.Data.IssueToken(code), expires_in = 7200 });
        }

        private Response RegisterUser(Request r)
        {
            JObject body = r.Json;
            string userName = (string)body["username"];
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty((string)body["password"]))
            {
                return Reply(400, "username and password required", null);
            }
            if (_server.Data.Find("meetingUsers", "username", userName) != null)
            {
                return Reply(409, "user exists", null);
            }
            _server.Data.Add("meetingUsers", new JObject { ["username"] = userName, ["password"] = body["password"] });
            return Reply(200, "", null);
        }

        private Response CreateMeeting(Request r)
        {
            JObject body = r.Json;
            string meetingId = (string)body["meetingId"];
            if (string.IsNullOrEmpty(meetingId))
            {
                return Reply(400, "meetingId required", null);
            }
            body["status"] = "created";
            _server.Data.Add("meetings", body);
            return Reply(200, "", meetingId);
        }

        private Response SetMeetingStatus(Request r, string status)
        {
            JObject meeting = _server.Data.Find("meetings", "meetingId", r["meetingId"]);
            if (meeting == null)
            {
                return Reply(404, "no such meeting", null);
            }
            lock (_server.Data.Data)
            {
                meeting["status"] = status;
            }
            return Reply(200, "", null);
        }

        /// <summary>The app config from the data file's "meetingAppConfig", with the user's signature.</summary>
        private Response AppConfig(Request r)
        {
            string userId = r["userId"];
            JObject config = (_server.Data.Data["meetingAppConfig"] as JObject ?? new JObject()).DeepClone() as JObject;
            config["userSign"] = UserSig(userId);
            return Reply(200, "", config);
        }

        /// <summary>A signature issued to the user (a token of the stand-in).</summary>
        private string UserSig(string userId)
        {
            return _server.Data.IssueToken(userId);
        }

        private Response Upload(Request r)
        {
            if (r.Files.Count == 0)
            {
                return Reply(400, "no file", null);
            }
            string id = _server.Data.SaveFile(r.Files[0].Item3);
            _server.Data.Add("meetingFiles", new JObject { ["fileId"] = id, ["meetingId"] = r["meetingId"], ["fileName"] = r.Files[0].Item2 });
            return Reply(200, "", id);
        }
    }
}
