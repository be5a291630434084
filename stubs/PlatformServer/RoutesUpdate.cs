// Stand-in for the platform's web API: the update-check routes (oauth token, platform version, cloud-centre update info, client version info).
namespace PlatformServer
{
    using System.Linq;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Data file: "platformVersion" (the version getCurrentVersion.htm reports) and "productVersions",
    /// a list of published client versions: {productCode, proVersionCode, dependProVersionCode (lowest
    /// platform version it needs), isMustUpdate, changeNote, fileSize, attachmentId, publishTime}.
    /// </summary>
    public class RoutesUpdate : IRouteModule
    {
        // Reply codes of the cloud centre, in the client's order: Success, Error, NoRefresh, RedisError, VersionUnExists, VersionHigh, DependError.
        private const int Success = 0, NoRefresh = 2, VersionUnExists = 4, VersionHigh = 5, DependError = 6;

        public void Register(Server server)
        {
            server.Map("oauth/token.htm", r => Response.Json(new
            {
                access_token = server.Data.IssueToken(r["username"] ?? r["client_id"]),
                token_type = "bearer",
                expires_in = 1800,
            }));

            server.Map("third/version/getCurrentVersion.htm", r =>
            {
                if (server.Data.UserOfToken(r.Token) == null)
                {
                    return Response.Json(new { status = 0, message = "invalid token" }, 401);
                }
                return Response.Json(new { status = 1, version = (string)server.Data.Data["platformVersion"] });
            });

            server.Map("productUpdate/getUpdateInfo.htm", r =>
            {
                JObject newest = Newest(server, r["productCode"]);
                if (newest == null)
                {
                    return Response.Json(new { status = VersionUnExists, message = "no version" });
                }
                long local = Code(r["proVersionCode"]);
                long latest = Code((string)newest["proVersionCode"]);
                if (local > latest)
                {
                    return Response.Json(new { status = VersionHigh, message = "version high", result = UpdateResult(newest) });
                }
                if (local == latest)
                {
                    return Response.Json(new { status = NoRefresh, message = "latest" });
                }
                if (Code(r["dependProVersionCode"]) < Code((string)newest["dependProVersionCode"]))
                {
                    return Response.Json(new { status = DependError, message = "platform too old" });
                }
                return Response.Json(new { status = Success, message = "ok", result = UpdateResult(newest) });
            });

            server.Map("third/client/queryClientVersionInfo.htm", r =>
            {
                JObject newest = Newest(server, r["productCode"]);
                if (newest == null || Code((string)newest["proVersionCode"]) <= Code(r["lastVersion"]))
                {
                    return Response.Json(new { status = -3, message = "no data" });
                }
                return Response.Json(new
                {
                    status = 1,
                    message = "ok",
                    result = new
                    {
                        productVersion = (string)newest["proVersionCode"],
                        publishTime = (string)newest["publishTime"],
                        changeNote = (string)newest["changeNote"],
                        fileSize = ((long?)newest["fileSize"] ?? 0).ToString(),
                        isCenterUrl = false,
                        subUrl = "productUpdate/download.htm?attachmentId=" + (string)newest["attachmentId"],
                    },
                });
            });

            server.Map("productUpdate/download.htm", r =>
            {
                byte[] data = server.Data.GetFile(r["attachmentId"]);
                return data == null ? new Response { Status = 404, Text = "no file" } : Response.Bytes(data);
            });
        }

        private static JObject Newest(Server server, string productCode)
        {
            lock (server.Data.Data)
            {
                return server.Data.List("productVersions").OfType<JObject>()
                    .Where(v => (string)v["productCode"] == productCode)
                    .OrderByDescending(v => Code((string)v["proVersionCode"]))
                    .FirstOrDefault();
            }
        }

        private static object UpdateResult(JObject v)
        {
            return new
            {
                isMustUpdate = (bool?)v["isMustUpdate"] ?? false,
                publishTime = (string)v["publishTime"],
                newesProVersionCode = (string)v["proVersionCode"],
                changeNote = (string)v["changeNote"],
                fileSize = (long?)v["fileSize"] ?? 0,
                attachmentId = (string)v["attachmentId"],
            };
        }

        private static long Code(string version)
        {
            long.TryParse(version, out long code);
            return code;
        }
    }
}
