// Stand-in for the IM server's file routes (015's GetFileURL): upload, download and the avatars' headdownload under plugins/orgmanager/welrilix/.
namespace PlatformServer
{
    using System.Linq;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// An upload (multipart: "params" JSON with token, licensee, useType and fileId, and the file) is
    /// stored under its fileId; download hands it back by fileId, headdownload hands back the last
    /// avatar (useType 5) uploaded for the first user asked. A missing file is answered as text with
    /// code 702, as the IM server does for a deleted file.
    /// </summary>
    public class RoutesImFiles : IRouteModule
    {
        private const int HeadIcon = 5;

        public void Register(Server server)
        {
            server.Map("plugins/orgmanager/welrilix/upload", r =>
            {
                JObject param = JObject.Parse(r.Form["params"] ?? "{}");
                var file = r.Files.FirstOrDefault();
                string fileId = (string)param["fileId"];
                if (string.IsNullOrEmpty((string)param["token"]) || string.IsNullOrEmpty(fileId) || file == null)
                {
                    return new Response { Status = 400, Text = "{\"code\":\"400\"}" };
                }
                server.Data.SaveFile(fileId, file.Item3);
                server.Data.Add("imFiles", new JObject
                {
                    ["fileId"] = fileId,
                    ["fileName"] = file.Item2,
                    ["fileSize"] = file.Item3.Length,
                    ["licensee"] = param["licensee"],
                    ["useType"] = param["useType"],
                });
                return Response.Json(new JObject { ["fileId"] = fileId, ["fileName"] = file.Item2, ["fileSize"] = file.Item3.Length });
            });
            server.Map("plugins/orgmanager/welrilix/download", r =>
                Stored(server, string.IsNullOrEmpty(r.Query["token"]) ? null : r.Query["fileId"]));
            server.Map("plugins/orgmanager/welrilix/headdownload", r =>
            {
                JObject param = JObject.Parse(r.Query["params"] ?? "{}");
                string userNo = (string)param["userNoList"]?.FirstOrDefault();
                JObject head;
                lock (server.Data.Data)
                {
                    head = server.Data.List("imFiles").OfType<JObject>()
                        .LastOrDefault(f => (int?)f["useType"] == HeadIcon && (string)f["licensee"] == userNo);
                }
                return Stored(server, string.IsNullOrEmpty((string)param["token"]) ? null : (string)head?["fileId"]);
            });
        }

        private static Response Stored(Server server, string fileId)
        {
            byte[] data = server.Data.GetFile(fileId);
            return data == null ? new Response { Text = "{\"code\":\"702\"}" } : Response.Bytes(data);
        }
    }
}
