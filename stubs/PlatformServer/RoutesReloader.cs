// Stand-in for the platform's web API: the routes the course-resource uploader (023 Reloader) calls: access-key token, login, long-token exchange, base data, resumable uploads and resource metadata.
namespace PlatformServer
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using Newtonsoft.Json.Linq;

    /// <remarks>
    /// Data file: "accessKeys" [{accessKey, accessSecret}], "accounts" [{userName, password, userId, name}],
    /// "resourceTypes" [{id, resTypeName}], "courses" [{userId, courseId, courseName, specialtyId, ...}],
    /// "documentConfig" {FiletypeLimit, ResourceTypeList, MaterialTypeList}, "categories" [{id, name, child}],
    /// "reloaderInByte" (bytes a request may carry, 1 MB by default).
    /// What is sent is kept in the lists "reloaderScorms", "reloaderKnowledges", "reloaderDirs",
    /// "reloaderWebSites", "reloaderDocuments".
    /// </remarks>
    public class RoutesReloader : IRouteModule
    {
        /// <summary>Long tokens handed out at login: token to user id.</summary>
        private readonly ConcurrentDictionary<string, string> _longTokens = new ConcurrentDictionary<string, string>();

        /// <summary>Uploads by upload key.</summary>
        private readonly ConcurrentDictionary<string, Upload> _uploads = new ConcurrentDictionary<string, Upload>();

        private Server _server;

        private class Upload
        {
            public JArray Files = new JArray();
            public readonly Dictionary<string, JObject> Pending = new Dictionary<string, JObject>();
            public readonly Dictionary<string, JObject> Errors = new Dictionary<string, JObject>();
            public readonly Dictionary<string, Dictionary<long, byte[]>> Parts = new Dictionary<string, Dictionary<long, byte[]>>();
            public readonly Dictionary<string, JArray> ZipMapping = new Dictionary<string, JArray>();
        }

        public void Register(Server server)
        {
            _server = server;
            server.Map("auth/token.htm", AccessToken);
            server.Map("reloader/user/login.htm", Login);
            server.Map("identification/long-token", LongToken);
            MapUser("reloader/base/resource-type.htm", (r, user) => Ok(_server.Data.List("resourceTypes")));
            MapUser("reloader/base/my-course.htm", (r, user) => Ok(new JArray(_server.Data.List("courses").OfType<JObject>().Where(c => (string)c["userId"] == user))));
            MapUser("reloader/base/document-config.htm", (r, user) => Ok(_server.Data.Data["documentConfig"]));
            MapUser("reloader/base/category-tree.htm", (r, user) => Ok(_server.Data.List("categories")));
            MapUser("reloader/upload/process.htm", Process);
            MapUser("reloader/upload/config.htm", Config);
            MapUser("reloader/upload/file.htm", File);
            MapUser("reloader/upload/zip-mapping.htm", ZipMapping);
            MapUser("reloader/lms/scorm/save.htm", (r, user) => Ok(Save("reloaderScorms", r.Json, user)));
            MapUser("reloader/lms/scorm/delete.htm", DeleteScorm);
            MapUser("reloader/lms/knowledge/save.htm", SaveKnowledges);
            MapUser("reloader/fs/dir/save.htm", SaveDirs);
            MapUser("reloader/lms/website/save.htm", (r, user) => Response.Json(new JObject { ["status"] = 0, ["message"] = Save("reloaderWebSites", r.Json, user), ["result"] = null }));
            MapUser("reloader/lms/document/save.htm", SaveDocument);
        }

        /// <summary>A route for a logged-in user's access token; a stale or missing token gets 401.</summary>
        private void MapUser(string path, Func<Request, string, Response> handler)
        {
            _server.Map(path, r =>
            {
                string user = _server.Data.UserOfToken(r.Token);
                // The client reads a 401's body for the invalid-token status (3001) and renews its token.
                return user == null || user.StartsWith("app:")
                    ? Response.Json(new JObject { ["status"] = 3001, ["message"] = "访问令牌已失效" }, 401)
                    : handler(r, user);
            });
        }

        private static Response Ok(object result)
        {
            return Response.Json(new JObject { ["status"] = 0, ["message"] = "", ["result"] = result == null ? null : JToken.FromObject(result) });
        }

        private static Response Fail(string message)
        {
            return Response.Json(new JObject { ["status"] = 1, ["message"] = message, ["result"] = null });
        }

        /// <summary>A token for a client whose signature of accessKey, nonce and timestamp its secret makes.</summary>
        private Response AccessToken(Request r)
        {
            JObject body = r.Json;
            string accessKey = (string)body["accessKey"];
            JObject key = _server.Data.Find("accessKeys", "accessKey", accessKey);
            if (key == null)
            {
                return Fail("无效的accessKey");
            }
            string text = "accessKey=" + accessKey + "&nonce=" + (string)body["nonce"] + "&timestamp=" + (string)body["timestamp"];
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes((string)key["accessSecret"])))
            {
                if (Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))) != (string)body["sign"])
                {
                    return Fail("签名错误");
                }
            }
            return Ok(_server.Data.IssueToken("app:" + accessKey));
        }

        private Response Login(Request r)
        {
            string app = _server.Data.UserOfToken(r.Token);
            if (app == null || !app.StartsWith("app:"))
            {
                return new Response { Status = 401, Text = "invalid token" };
            }
            JObject account = _server.Data.Login(r["userName"], r["password"]);
            if (account == null)
            {
                return Response.Json(new JObject { ["status"] = "1", ["message"] = "用户名或密码错误", ["result"] = null });
            }
            string userId = (string)account["userId"];
            string longToken = Guid.NewGuid().ToString("N");
            _longTokens[longToken] = userId;
            return Response.Json(new JObject
            {
                ["status"] = "0",
                ["message"] = "",
                ["result"] = new JObject
                {
                    ["loginInfo"] = new JObject
                    {
                        ["userId"] = userId,
                        ["userName"] = (string)account["name"] ?? (string)account["userName"],
                        ["token"] = longToken
                    }
                }
            });
        }

        /// <summary>An access token in the Authorization header for a long token of a login.</summary>
        private Response LongToken(Request r)
        {
            string userId;
            if (!_longTokens.TryGetValue((string)r.Json["token"] ?? "", out userId))
            {
                return Response.Json(new JObject { ["status"] = 3002, ["message"] = "登录已失效" });
            }
            var response = Response.Json(new JObject { ["status"] = 1, ["message"] = "" });
            response.Headers["Authorization"] = _server.Data.IssueToken(userId);
            return response;
        }

        private Upload GetUpload(string key)
        {
            return _uploads.GetOrAdd(key ?? "", k => new Upload());
        }

        private int InByte
        {
            get { return (int?)_server.Data.Data["reloaderInByte"] ?? 1024 * 1024; }
        }

        private Response Process(Request r, string user)
        {
            Upload upload = GetUpload(r["key"]);
            lock (upload)
            {
                var process = new JObject
                {
                    ["InByte"] = InByte,
                    ["TotalNum"] = upload.Files.Count,
                    ["PendingFiles"] = new JArray(upload.Pending.Values.Select(p => p.DeepClone())),
                    ["ErrorFiles"] = new JArray(upload.Errors.Values.Select(p => p.DeepClone()))
                };
                // Once all planned files have come in the upload is forgotten (its zip mappings stay
                // for the client to read): the client drops its plan then, and starts a new one.
                if (upload.Files.Count > 0 && upload.Pending.Count == upload.Files.Count && upload.Pending.Values.All(p => (bool)p["IsComplete"]))
                {
                    upload.Files = new JArray();
                    upload.Pending.Clear();
                }
                return Ok(process);
            }
        }

        private Response Config(Request r, string user)
        {
            JObject body = r.Json;
            Upload upload = GetUpload((string)body["key"]);
            lock (upload)
            {
                upload.Files = (JArray)body["files"];
                upload.Pending.Clear();
                upload.Errors.Clear();
                upload.Parts.Clear();
                upload.ZipMapping.Clear();
            }
            return Ok(null);
        }

        /// <summary>
        /// A whole file, a part, or a zip batch (whose files are stored one by one). A size that is
        /// not the planned one is kept as an error, which the client sends again.
        /// </summary>
        private Response File(Request r, string user)
        {
            JObject body = r.Json;
            Upload upload = GetUpload((string)body["clientId"]);
            string key = (string)body["key"];
            byte[] data = Convert.FromBase64String((string)body["data"] ?? "");
            lock (upload)
            {
                JObject plan = upload.Files.OfType<JObject>().FirstOrDefault(f => (string)f["Key"] == key);
                if (plan == null)
                {
                    return Fail("文件不在上传计划中");
                }
                string type = (string)plan["Type"];
                var part = body["part"] as JObject;
                long expected = part != null ? (long)part["Size"] : (long)plan["Size"];
                if (data.Length != expected)
                {
                    var error = upload.Errors.ContainsKey(key) ? upload.Errors[key] : (upload.Errors[key] = new JObject { ["Key"] = key, ["Parts"] = new JArray() });
                    if (part != null)
                    {
                        ((JArray)error["Parts"]).Add((string)part["Part"]);
                    }
                    return Ok(null);
                }
                upload.Errors.Remove(key);
                JObject pending = upload.Pending.ContainsKey(key) ? upload.Pending[key]
                    : (upload.Pending[key] = new JObject { ["Key"] = key, ["Type"] = type, ["Size"] = plan["Size"], ["IsComplete"] = false, ["PartTags"] = new JArray() });
                if (type == "SLICE_OF_FILE")
                {
                    if (!upload.Parts.ContainsKey(key))
                    {
                        upload.Parts[key] = new Dictionary<long, byte[]>();
                    }
                    upload.Parts[key][(long)part["Num"]] = data;
                    var tags = (JArray)pending["PartTags"];
                    if (!tags.OfType<JObject>().Any(t => (string)t["Part"] == (string)part["Part"]))
                    {
                        tags.Add(new JObject { ["Part"] = part["Part"], ["Size"] = data.Length, ["IsComplete"] = true });
                    }
                    if (upload.Parts[key].Count == ((JArray)plan["PartMetas"]).Count)
                    {
                        pending["FileId"] = _server.Data.SaveFile(upload.Parts[key].OrderBy(p => p.Key).SelectMany(p => p.Value).ToArray());
                        pending["IsComplete"] = true;
                    }
                    return Ok(null);
                }
                pending["FileId"] = _server.Data.SaveFile(data);
                if (type == "ZIP_FILES")
                {
                    upload.ZipMapping[key] = new JArray(ReadZip(data).Select(entry => new JObject
                    {
                        ["FilePath"] = entry.Key,
                        ["FileId"] = _server.Data.SaveFile(entry.Value)
                    }));
                }
                pending["IsComplete"] = true;
                return Ok(null);
            }
        }

        private Response ZipMapping(Request r, string user)
        {
            Upload upload = GetUpload(r["clientId"]);
            lock (upload)
            {
                JArray mapping;
                return upload.ZipMapping.TryGetValue(r["key"] ?? "", out mapping) ? Ok(mapping) : Fail("没有该压缩包");
            }
        }

        /// <summary>The files of a zip archive by their path inside it, read from its central directory.</summary>
        private static IEnumerable<KeyValuePair<string, byte[]>> ReadZip(byte[] zip)
        {
            int end = zip.Length - 22;
            while (end >= 0 && BitConverter.ToUInt32(zip, end) != 0x06054b50)
            {
                end--;
            }
            if (end < 0)
            {
                throw new InvalidDataException("not a zip archive");
            }
            int count = BitConverter.ToUInt16(zip, end + 10);
            int entry = (int)BitConverter.ToUInt32(zip, end + 16);
            for (int i = 0; i < count; i++)
            {
                int method = BitConverter.ToUInt16(zip, entry + 10);
                int compressedSize = (int)BitConverter.ToUInt32(zip, entry + 20);
                int nameLength = BitConverter.ToUInt16(zip, entry + 28);
                int extraLength = BitConverter.ToUInt16(zip, entry + 30);
                int commentLength = BitConverter.ToUInt16(zip, entry + 32);
                int local = (int)BitConverter.ToUInt32(zip, entry + 42);
                string name = Encoding.UTF8.GetString(zip, entry + 46, nameLength);
                entry += 46 + nameLength + extraLength + commentLength;
                if (name.EndsWith("/"))
                {
                    continue;
                }
                int dataStart = local + 30 + BitConverter.ToUInt16(zip, local + 26) + BitConverter.ToUInt16(zip, local + 28);
                using (var compressed = new MemoryStream(zip, dataStart, compressedSize))
                using (var output = new MemoryStream())
                {
                    if (method == 8)
                    {
                        using (var inflate = new DeflateStream(compressed, CompressionMode.Decompress))
                        {
                            inflate.CopyTo(output);
                        }
                    }
                    else
                    {
                        compressed.CopyTo(output);
                    }
                    yield return new KeyValuePair<string, byte[]>(name, output.ToArray());
                }
            }
        }

        private string Save(string list, JToken record, string user)
        {
            string id = Guid.NewGuid().ToString("N");
            _server.Data.Add(list, new JObject { ["id"] = id, ["userId"] = user, ["data"] = record });
            return id;
        }

        private Response DeleteScorm(Request r, string user)
        {
            JArray list = _server.Data.List("reloaderScorms");
            lock (_server.Data.Data)
            {
                foreach (var scorm in list.OfType<JObject>().Where(s => (string)s["id"] == r["id"]).ToList())
                {
                    scorm.Remove();
                }
            }
            return Ok(null);
        }

        private Response SaveKnowledges(Request r, string user)
        {
            var results = new JArray();
            foreach (JObject lo in JArray.Parse(r.BodyText).OfType<JObject>())
            {
                results.Add(new JObject { ["id"] = Save("reloaderKnowledges", lo, user), ["reloaderId"] = lo["reloaderId"], ["result"] = "0", ["msg"] = "" });
            }
            return Ok(results);
        }

        /// <summary>Folder trees whose files all were uploaded.</summary>
        private Response SaveDirs(Request r, string user)
        {
            JArray dirs = JArray.Parse(r.BodyText);
            foreach (JToken file in dirs.SelectTokens("$..sourceVOList[*]"))
            {
                if (_server.Data.GetFile((string)file["fileUrlMappingId"]) == null)
                {
                    return Fail("文件不存在：" + (string)file["fileName"]);
                }
            }
            foreach (JObject dir in dirs.OfType<JObject>())
            {
                Save("reloaderDirs", dir, user);
            }
            return Ok(null);
        }

        private Response SaveDocument(Request r, string user)
        {
            JObject document = r.Json;
            foreach (JToken attachment in document["attachmentList"] ?? new JArray())
            {
                if (_server.Data.GetFile((string)attachment["fsAttachId"]) == null)
                {
                    return Fail("附件不存在：" + (string)attachment["name"]);
                }
            }
            return Ok(Save("reloaderDocuments", document, user));
        }
    }
}
