// Stand-in for the platform's web API: the file routes 025 QuaneVan calls (signed single and multipart upload, parts, merge, download, batch save/delete, appendix).
namespace PlatformServer
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using Newtonsoft.Json.Linq;

    public class RoutesQuaneVan : IRouteModule
    {
        private const string StoragePath = "quanevan/storage/";

        /// <summary>Signed storage keys: key to (file id or upload id, part number; 0 = whole file).</summary>
        private readonly ConcurrentDictionary<string, Tuple<string, int>> _signed = new ConcurrentDictionary<string, Tuple<string, int>>();

        /// <summary>Parts received per upload id: part number to (md5, size, time).</summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, JObject>> _parts = new ConcurrentDictionary<string, ConcurrentDictionary<int, JObject>>();

        private Server _server;

        public void Register(Server server)
        {
            _server = server;
            MapApi("file/sign/upload", r => SignUpload(r, false));
            MapApi("file/sign/multipart-upload", r => SignUpload(r, true));
            MapApi("file/query/parts", QueryParts);
            MapApi("file/upload/merge", Merge);
            MapApi("file/sign/download", SignDownload);
            MapApi("file/operate/batch-save", BatchSave);
            MapApi("file/operate/batch-delete", BatchDelete);
            MapApi("file/operate/appendix", Appendix);
            server.Map(StoragePath + "*", Storage);
        }

        /// <summary>Maps a route with and without the ".htm" suffix; a stale or missing token gets 401.</summary>
        private void MapApi(string path, Func<Request, Response> handler)
        {
            Func<Request, Response> checkedHandler = r => _server.Data.UserOfToken(r.Token) == null
                ? new Response { Status = 401, Text = "invalid token" }
                : handler(r);
            _server.Map(path + ".htm", checkedHandler);
            _server.Map(path, checkedHandler);
        }

        private static Response Ok(object result)
        {
            return Response.Json(new JObject { ["status"] = 1, ["message"] = "", ["result"] = result == null ? null : JToken.FromObject(result) });
        }

        private static Response Fail(string message)
        {
            return Response.Json(new JObject { ["status"] = 0, ["message"] = message, ["result"] = null });
        }

        private string SignUrl(string id, int part)
        {
            string key = Guid.NewGuid().ToString("N");
            _signed[key] = Tuple.Create(id, part);
            return _server.BaseAddress + StoragePath + key;
        }

        private Response SignUpload(Request r, bool multipart)
        {
            JObject body = r.Json;
            string fileName = (string)body["filename"];
            string signature = (string)body["signature"];
            long fileSize = (long?)body["filesize"] ?? -1;
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(signature) || fileSize < 0)
            {
                return Fail("参数错误");
            }
            string storedName = (string)body["appointName"] ?? fileName;
            JObject existing;
            lock (_server.Data.Data)
            {
                existing = _server.Data.List("files").OfType<JObject>().FirstOrDefault(f =>
                    (bool)f["complete"] && (string)f["signature"] == signature && (long)f["filesize"] == fileSize);
            }
            if (existing != null)
            {
                return Ok(new JObject { ["exist"] = true, ["fileId"] = existing["fileId"], ["filename"] = existing["filename"], ["storage"] = "local" });
            }

            string fileId = Guid.NewGuid().ToString("N");
            _server.Data.Add("files", new JObject
            {
                ["fileId"] = fileId,
                ["filename"] = storedName,
                ["filesize"] = fileSize,
                ["signature"] = signature,
                ["source"] = body["source"],
                ["type"] = body["type"],
                ["user"] = _server.Data.UserOfToken(r.Token),
                ["complete"] = false,
                ["saved"] = false
            });
            var result = new JObject { ["exist"] = false, ["fileId"] = fileId, ["filename"] = storedName, ["storage"] = "local" };
            if (!multipart)
            {
                result["url"] = SignUrl(fileId, 0);
                return Ok(result);
            }

            int chunkNumber = (int?)body["chunkNumber"] ?? 0;
            if (chunkNumber <= 0)
            {
                return Fail("分片数错误");
            }
            string uploadId = Guid.NewGuid().ToString("N");
            _parts[uploadId] = new ConcurrentDictionary<int, JObject>();
            _server.Data.Add("uploads", new JObject { ["uploadId"] = uploadId, ["fileId"] = fileId, ["chunkNumber"] = chunkNumber });
            result["uploadId"] = uploadId;
            result["parts"] = new JArray(Enumerable.Range(1, chunkNumber).Select(n => new JObject { ["part"] = n, ["url"] = SignUrl(uploadId, n) }));
            return Ok(result);
        }

        private Response Storage(Request r)
        {
            string key = r.Path.Substring(r.Path.LastIndexOf('/') + 1);
            if (!_signed.TryGetValue(key, out Tuple<string, int> target))
            {
                return new Response { Status = 403, Text = "bad signature" };
            }
            if (r.Method == "GET")
            {
                byte[] data = _server.Data.GetFile(target.Item1);
                return data == null ? new Response { Status = 404, Text = "no file" } : Response.Bytes(data);
            }
            if (r.Method != "PUT")
            {
                return new Response { Status = 405, Text = "method" };
            }
            if (target.Item2 > 0)
            {
                if (!_parts.TryGetValue(target.Item1, out var parts))
                {
                    return new Response { Status = 404, Text = "no upload" };
                }
                parts[target.Item2] = new JObject
                {
                    ["partNumber"] = target.Item2,
                    ["lastModified"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    ["eTag"] = Md5(r.Body),
                    ["size"] = r.Body.Length
                };
                _server.Data.SaveFile(target.Item1 + "_" + target.Item2, r.Body);
                return new Response { Status = 200, Text = "" };
            }
            JObject file = _server.Data.Find("files", "fileId", target.Item1);
            if (file == null)
            {
                return new Response { Status = 404, Text = "no file" };
            }
            if ((long)file["filesize"] != r.Body.Length || (string)file["signature"] != Md5(r.Body))
            {
                return new Response { Status = 400, Text = "content does not match the signature" };
            }
            _server.Data.SaveFile(target.Item1, r.Body);
            lock (_server.Data.Data) { file["complete"] = true; }
            _signed.TryRemove(key, out _);
            return new Response { Status = 200, Text = "" };
        }

        private Response QueryParts(Request r)
        {
            JObject body = r.Json;
            string uploadId = (string)body["uploadId"];
            if (uploadId == null || !_parts.TryGetValue(uploadId, out var parts))
            {
                return Fail("上传不存在");
            }
            return Ok(new JObject
            {
                ["fileId"] = body["fileId"],
                ["uploadId"] = uploadId,
                ["parts"] = new JArray(parts.OrderBy(p => p.Key).Select(p => p.Value))
            });
        }

        private Response Merge(Request r)
        {
            JObject body = r.Json;
            string uploadId = (string)body["uploadId"];
            string fileId = (string)body["fileId"];
            JObject upload = uploadId == null ? null : _server.Data.Find("uploads", "uploadId", uploadId);
            JObject file = fileId == null ? null : _server.Data.Find("files", "fileId", fileId);
            if (upload == null || file == null || (string)upload["fileId"] != fileId || !_parts.TryGetValue(uploadId, out var parts))
            {
                return Fail("上传不存在");
            }
            int chunkNumber = (int)upload["chunkNumber"];
            var merged = new System.IO.MemoryStream();
            for (int n = 1; n <= chunkNumber; n++)
            {
                byte[] part = parts.ContainsKey(n) ? _server.Data.GetFile(uploadId + "_" + n) : null;
                if (part == null)
                {
                    return Response.Json(new JObject { ["status"] = 0, ["message"] = "分片不全：" + n, ["result"] = false });
                }
                merged.Write(part, 0, part.Length);
            }
            byte[] data = merged.ToArray();
            if ((long)file["filesize"] != data.Length || (string)file["signature"] != Md5(data))
            {
                return Response.Json(new JObject { ["status"] = 0, ["message"] = "合并后文件校验失败", ["result"] = false });
            }
            _server.Data.SaveFile(fileId, data);
            lock (_server.Data.Data) { file["complete"] = true; }
            _parts.TryRemove(uploadId, out _);
            return Ok(true);
        }

        private Response SignDownload(Request r)
        {
            string fileId = r["fileId"];
            JObject file = fileId == null ? null : _server.Data.Find("files", "fileId", fileId);
            if (file == null || !(bool)file["complete"])
            {
                return Fail("文件不存在");
            }
            return Ok(new JObject { ["exist"] = true, ["fileId"] = fileId, ["filename"] = file["filename"], ["storage"] = "local", ["url"] = SignUrl(fileId, 0) });
        }

        private Response BatchSave(Request r)
        {
            var ids = JArray.Parse(r.BodyText).Select(t => (string)t).ToList();
            var files = ids.Select(id => _server.Data.Find("files", "fileId", id)).ToList();
            if (ids.Count == 0 || files.Any(f => f == null || !(bool)f["complete"]))
            {
                return Fail("文件不存在");
            }
            lock (_server.Data.Data) { files.ForEach(f => f["saved"] = true); }
            return Ok("");
        }

        private Response BatchDelete(Request r)
        {
            var ids = JArray.Parse(r.BodyText).Select(t => (string)t).ToList();
            var files = ids.Select(id => _server.Data.Find("files", "fileId", id)).ToList();
            if (ids.Count == 0 || files.Any(f => f == null))
            {
                return Fail("文件不存在");
            }
            lock (_server.Data.Data) { files.ForEach(f => f.Remove()); }
            return Ok("");
        }

        private Response Appendix(Request r)
        {
            JObject file = _server.Data.Find("files", "fileId", r.Query["fileId"] ?? "");
            JObject body = r.Json;
            JObject appendix = _server.Data.Find("files", "fileId", (string)body["fileId"] ?? "");
            if (file == null || appendix == null)
            {
                return Fail("文件不存在");
            }
            lock (_server.Data.Data) { file["appendix"] = body; }
            return Ok(true);
        }

        private static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
            }
        }
    }
}
