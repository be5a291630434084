/*
 * Makes the file service's HTTP calls through one shared HttpClient with a ten-minute timeout.
 * JSON posts and GETs go through Send, which builds a fresh request and headers for each attempt.
 * On a 401 it runs the unauthorized callback once and retries; a second 401, or no callback,
 * yields default(T). Downloads and whole-file uploads stream through a fixed buffer and report
 * percent and bytes to a callback that cancels by returning true. Parts are PUT as byte arrays,
 * and file MD5 is computed on the thread pool.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommonJson;
using QuaneVan.Models.Json;

namespace QuaneVan
{
    /// <summary>
    /// 文件服务的http请求
    /// </summary>
    internal static class HttpHelper
    {
        /// <summary>
        /// 上传签名有效期（秒）
        /// </summary>
        public const int FileUploadAgeing = 3600;

        /// <summary>
        /// 80 KB per read and write when streaming downloads and uploads.
        /// </summary>
        private const int BufferSize = 81920;

        /// <summary>
        /// Shared by every call so connections are reused; the timeout bounds each whole request,
        /// including large uploads.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };

        /// <summary>
        /// 平台返回成功：status为1或200
        /// </summary>
        public static bool CheckResponse<T>(Json_RequestBaseInfo<T> result)
        {
            // A null result counts as failure, the same as any status other than 1 or 200.
            return result != null && (result.Status == 1 || result.Status == 200);
        }

        /// <summary>
        /// 拼接url参数（url已带参数时用&amp;连接）
        /// </summary>
        public static string ConvertHttpUrl(string url, Hashtable pars)
        {
            // No parameters means the URL is returned unchanged.
            if (pars == null || pars.Count == 0)
            {
                return url;
            }
            var sb = new StringBuilder();
            foreach (DictionaryEntry item in pars)
            {
                if (sb.Length > 0)
                {
                    sb.Append("&");
                }
                // Keys and values are escaped, and a null value becomes empty: {a: "x y", b: null}
                // gives "a=x%20y&b=". Order follows Hashtable enumeration, not insertion order.
                sb.Append(Uri.EscapeDataString(item.Key.ToString())).Append("=").Append(Uri.EscapeDataString(item.Value?.ToString() ?? ""));
            }
            // A URL that already holds '?' gets '&' appended, any other gets '?'.
            return url + (url.Contains("?") ? "&" : "?") + sb;
        }

        /// <summary>
        /// post json，401时调用unauthorizedFunc后重试一次
        /// </summary>
        public static Task<T> PostJosn<T>(Func<Task<string>> funcUrl, string json, Func<Task<Hashtable>> headers, Func<Task> unauthorizedFunc)
        {
            // The URL is awaited inside the factory, so each retry calls funcUrl again and builds
            // a new message; a message HttpClient has sent can't be sent again.
            return Send<T>(async () => new HttpRequestMessage(HttpMethod.Post, await funcUrl().ConfigureAwait(false))
            {
                Content = new StringContent(json ?? "", Encoding.UTF8, "application/json")
            }, headers, unauthorizedFunc);
        }

        /// <summary>
        /// get请求，401时调用unauthorizedFunc后重试一次
        /// </summary>
        public static Task<T> Get<T>(Func<Task<string>> funcUrl, NameValueCollection query, Func<Task<Hashtable>> headers, Func<Task> unauthorizedFunc)
        {
            return Send<T>(async () =>
            {
                var pars = new Hashtable();
                if (query != null)
                {
                    // A key with several values is sent once, with its values joined by commas, as
                    // the NameValueCollection indexer returns them.
                    foreach (string key in query)
                    {
                        pars[key] = query[key];
                    }
                }
                return new HttpRequestMessage(HttpMethod.Get, ConvertHttpUrl(await funcUrl().ConfigureAwait(false), pars));
            }, headers, unauthorizedFunc);
        }

        private static async Task<T> Send<T>(Func<Task<HttpRequestMessage>> createRequest, Func<Task<Hashtable>> headers, Func<Task> unauthorizedFunc)
        {
            // Only a 401 loops back, so there are at most two attempts.
            for (int count = 0; ; count++)
            {
                using (var request = await createRequest().ConfigureAwait(false))
                {
                    // Headers are fetched per attempt, so a token refreshed by unauthorizedFunc is
                    // used on the retry.
                    var headerTable = headers == null ? null : await headers().ConfigureAwait(false);
                    if (headerTable != null)
                    {
                        foreach (DictionaryEntry item in headerTable)
                        {
                            // Format checks are skipped. A header the request collection rejects,
                            // such as a content header, is dropped without error.
                            request.Headers.TryAddWithoutValidation(item.Key.ToString(), item.Value?.ToString());
                        }
                    }
                    using (var response = await Http.SendAsync(request).ConfigureAwait(false))
                    {
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            // A second 401, or no way to refresh, returns default(T) instead of
                            // throwing.
                            if (unauthorizedFunc == null || count > 0)
                            {
                                return default(T);
                            }
                            await unauthorizedFunc().ConfigureAwait(false);
                            continue;
                        }
                        // Every status other than 401 goes this way: the body is deserialized
                        // whatever the code.
                        var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        return text.JsonDeserializeObject<T>();
                    }
                }
            }
        }

        /// <summary>
        /// 下载文件，progress返回true时取消
        /// </summary>
        public static async Task<bool> DownloadFile(string url, string filePath, Func<double, long, bool> progress)
        {
            // ResponseHeadersRead returns once headers arrive, so the body streams to disk instead
            // of being buffered in memory first.
            using (var response = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    return false;
                }
                // Without a Content-Length, total is 0 and every progress report says 100.
                var total = response.Content.Headers.ContentLength ?? 0;
                var dir = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                bool cancel = false;
                using (var input = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var output = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    var buffer = new byte[BufferSize];
                    long size = 0;
                    int read;
                    while ((read = await input.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                    {
                        await output.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                        size += read;
                        // The callback gets percent and bytes so far; after 40960 of 163840 bytes
                        // it gets 25.
                        if (progress != null && progress(total > 0 ? size * 100d / total : 100, size))
                        {
                            cancel = true;
                            break;
                        }
                    }
                }
                // The file is deleted only after the using block has closed the FileStream, which
                // would otherwise hold it open.
                if (cancel)
                {
                    File.Delete(filePath);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 整个文件上传到签名地址，progress返回true时取消
        /// </summary>
        public static async Task<bool> SingleFileTaskAsync(string url, string filePath, Func<double, long, bool> progress)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            using (var content = new ProgressContent(stream, progress))
            {
                // Only a cancellation raised through progress is turned into false; any other
                // failure propagates to the caller.
                try
                {
                    using (var response = await Http.PutAsync(url, content).ConfigureAwait(false))
                    {
                        return response.IsSuccessStatusCode;
                    }
                }
                catch (Exception) when (content.IsCancel)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 上传一个分片到签名地址
        /// </summary>
        public static async Task<bool> HttpUploadByte(string url, byte[] data)
        {
            // The whole part is held in memory, and any 2xx status counts as success.
            using (var content = new ByteArrayContent(data))
            using (var response = await Http.PutAsync(url, content).ConfigureAwait(false))
            {
                return response.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// 文件md5（小写十六进制）
        /// </summary>
        public static Task<string> GetMD5ByMD5CryptoService(string filePath)
        {
            // Runs on the thread pool so hashing a large file doesn't block the caller.
            return Task.Run(() =>
            {
                using (var md5 = MD5.Create())
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    var hash = md5.ComputeHash(stream);
                    var sb = new StringBuilder();
                    foreach (var b in hash)
                    {
                        // "x2" writes two lowercase hex digits per byte, 32 characters for the
                        // 16-byte hash.
                        sb.Append(b.ToString("x2"));
                    }
                    return sb.ToString();
                }
            });
        }

        /// <summary>
        /// 带进度的上传内容
        /// </summary>
        private class ProgressContent : HttpContent
        {
            private readonly Stream _stream;
            private readonly Func<double, long, bool> _progress;

            public ProgressContent(Stream stream, Func<double, long, bool> progress)
            {
                _stream = stream;
                _progress = progress;
            }

            public bool IsCancel { get; private set; }

            /// <summary>
            /// HttpClient calls this to write the body. Throwing here aborts the PUT, and IsCancel
            /// lets SingleFileTaskAsync tell a cancellation from other errors.
            /// </summary>
            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                var buffer = new byte[BufferSize];
                long size = 0;
                // The file stream is freshly opened at position 0, so its length is the full body
                // size.
                long total = _stream.Length;
                int read;
                while ((read = await _stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                {
                    await stream.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                    size += read;
                    if (_progress != null && _progress(total > 0 ? size * 100d / total : 100, size))
                    {
                        IsCancel = true;
                        throw new OperationCanceledException();
                    }
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                // Reporting the file length lets the request carry a Content-Length instead of
                // using chunked transfer.
                length = _stream.Length;
                return true;
            }
        }
    }
}
