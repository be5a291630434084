// Stand-in for the platform's web API: one request as the route handlers read it.
namespace PlatformServer
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Web;
    using Newtonsoft.Json.Linq;

    public class Request
    {
        public Request(HttpListenerRequest request)
        {
            Method = request.HttpMethod;
            Path = request.Url.AbsolutePath;
            Query = HttpUtility.ParseQueryString(request.Url.Query);
            Headers = request.Headers;
            ContentType = request.ContentType ?? "";
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                Body = ms.ToArray();
            }
            Form = new NameValueCollection();
            if (ContentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                Form = HttpUtility.ParseQueryString(BodyText);
            }
            else if (ContentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                ParseMultipart();
            }
        }

        public string Method { get; }
        public string Path { get; }
        public NameValueCollection Query { get; }
        public NameValueCollection Headers { get; }
        public string ContentType { get; }
        public byte[] Body { get; }
        public string BodyText => Encoding.UTF8.GetString(Body);

        /// <summary>Fields of a urlencoded or multipart body.</summary>
        public NameValueCollection Form { get; private set; }

        /// <summary>Files of a multipart body: field name, file name, bytes.</summary>
        public List<Tuple<string, string, byte[]>> Files { get; } = new List<Tuple<string, string, byte[]>>();

        /// <summary>A value from the query, then the form, then a JSON body.</summary>
        public string this[string name]
        {
            get
            {
                string value = Query[name] ?? Form[name];
                if (value == null && BodyText.TrimStart().StartsWith("{"))
                {
                    value = (string)Json[name];
                }
                return value;
            }
        }

        public JObject Json => JObject.Parse(BodyText);

        /// <summary>The bearer or plain token of the Authorization header, else an access_token / token parameter.</summary>
        public string Token
        {
            get
            {
                string auth = Headers["Authorization"];
                if (!string.IsNullOrEmpty(auth))
                {
                    return auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7) : auth;
                }
                return Query["access_token"] ?? Form["access_token"] ?? Query["token"] ?? Form["token"];
            }
        }

        private void ParseMultipart()
        {
            string boundary = "--" + ContentType.Substring(ContentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) + 9).Trim('"');
            byte[] marker = Encoding.ASCII.GetBytes(boundary);
            int pos = IndexOf(Body, marker, 0);
            while (pos >= 0)
            {
                int start = pos + marker.Length + 2;
                int next = IndexOf(Body, marker, start);
                if (next < 0 || start >= Body.Length) break;
                int headerEnd = IndexOf(Body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                string headers = Encoding.UTF8.GetString(Body, start, headerEnd - start);
                int dataStart = headerEnd + 4;
                byte[] data = new byte[Math.Max(0, next - 2 - dataStart)];
                Array.Copy(Body, dataStart, data, 0, data.Length);
                string name = HeaderValue(headers, "name");
                string fileName = HeaderValue(headers, "filename");
                if (fileName != null) Files.Add(Tuple.Create(name, fileName, data));
                else Form.Add(name, Encoding.UTF8.GetString(data));
                pos = next;
            }
        }

        private static string HeaderValue(string headers, string key)
        {
            // A parameter follows ";" with or without a space (the question tool's upload writes none).
            var match = System.Text.RegularExpressions.Regex.Match(headers, ";\\s*" + key + "=\"([^\"]*)\"", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return match.Success ? match.Groups[1].Value : null;
        }

        private static int IndexOf(byte[] data, byte[] what, int from)
        {
            for (int i = from; i <= data.Length - what.Length; i++)
            {
                int j = 0;
                while (j < what.Length && data[i + j] == what[j]) j++;
                if (j == what.Length) return i;
            }
            return -1;
        }
    }

    public class Response
    {
        public int Status { get; set; } = 200;
        public string ContentType { get; set; } = "application/json; charset=utf-8";
        public byte[] Body { get; set; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        public string Text
        {
            set { Body = Encoding.UTF8.GetBytes(value); ContentType = "text/plain; charset=utf-8"; }
        }

        public static Response Json(object value, int status = 200)
        {
            string text = value is string s ? s : Newtonsoft.Json.JsonConvert.SerializeObject(value);
            return new Response { Status = status, Body = Encoding.UTF8.GetBytes(text) };
        }

        public static Response Bytes(byte[] data)
        {
            return new Response { Body = data, ContentType = "application/octet-stream" };
        }
    }
}
