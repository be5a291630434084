/*
 * Static HTTP client built on HttpWebRequest, offering GET, form POST and JSON POST helpers, file
 * downloads, and a few network and formatting utilities. Every request passes through
 * SetWebRequest, which applies shared timeouts, user agent, credentials, an optional Info header
 * and a caller hook. Most responses go through ReadStringResponse, which decompresses and decodes
 * the body and reports the response's Info header to a callback. That header value and callback
 * are static state set by SetUpdateCheckInfos and shared by all threads. The static constructor
 * sets process-wide connection and TLS settings on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace WelriLix.Common.Http
{
    public static class HttpHelper
    {
        /// <summary>
        /// Receives the response Info header and the request URL after each ReadStringResponse call
        /// made with a URL. Null means nothing is reported.
        /// </summary>
        private static Action<string, string> UpdateResponseAction;
        /// <summary>
        /// Sent as the Info request header on every request while it is non-empty.
        /// </summary>
        private static string updateReqHeader;

        static HttpHelper()
        {
            // ServicePointManager settings are process-wide, so this limit of 200 connections per
            // host applies to every HttpWebRequest in the application.
            ServicePointManager.DefaultConnectionLimit = 200;
            SetTlsSupport();
        }

        /// <summary>
        /// 设置对ssl和tls的支持
        /// </summary>
        private static void SetTlsSupport()
        {
            // This callback replaces any earlier one for the whole process.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);

            // The |= keeps protocols already enabled. If TLS 1.2 cannot be enabled, the method
            // returns before trying TLS 1.3.
            try
            {
                //尝试设置tls12
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }
            catch (Exception ex)
            {
                // .net版本过低时会报错，此处忽略不处理
                return;
            }

            try
            {
                //尝试设置tls13
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls13;
            }
            catch (Exception ex)
            {
                //.net版本过低时会报错，此处忽略不处理
            }
        }

        //注意：不要在此做修改操作（如增、删等），因为该方法会调用两次             
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // A server certificate is accepted only when no chain, name or availability error was
            // reported.
            return errors == SslPolicyErrors.None;
        }

        public static void Init()
        {
        }

        public static void SetUpdateCheckInfos(string reqheader, Action<string, string> response)
        {
            // Both values are static and affect every later request from any thread until
            // replaced.
            updateReqHeader = reqheader;
            UpdateResponseAction = response;
        }

        public static string QueryStrPostWebService(string url, string methodName, Hashtable pars = null, Action<HttpWebRequest> requestAction = null, Action<Dictionary<string, string>> responseHeaderAction = null)
        {
            return QueryStrPostWebService(url + "/" + methodName, pars, requestAction, responseHeaderAction);
        }


        public static string QueryStrPostWebService(string url, Hashtable pars = null, Action<HttpWebRequest> requestAction = null, Action<Dictionary<string, string>> responseHeaderAction = null)
        {
            string result;
            var postUrl = url;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(postUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // Request settings are applied before the body is written, since headers can no
                // longer change once the request stream is opened.
                SetWebRequest(request, requestAction);      //设置请求
                // Null or empty parameters give an empty body, which is still written.
                var data = EncodePars(pars);                //转化post数据
                WriteRequestData(request, data);            //写入请求数据
                using (WebResponse wr = request.GetResponse())
                {
                    SetWebResponseHeader(wr, responseHeaderAction);
                    result = ReadStringResponse(wr, url); //获取结果
                }
            }
            catch (Exception err)
            {
                // The failure log rebuilds the URL with the parameters appended as raw key=value
                // pairs so the attempted data is visible. The exception is then rethrown
                // unchanged.
                var failUrl = GetPostUrl(postUrl, pars);
                LogHelper.Info(String.Format("post失败，Url:\r\n{0}\r\n{1}", failUrl, err));
                throw;
            }
            return result;
        }

        private static void SetWebResponseHeader(WebResponse response, Action<Dictionary<string, string>> responseHeaderAction)
        {
            // The header callback runs only when there is a response, a callback and at least one
            // header. Otherwise it is skipped silently.
            if (response == null)
            {
                return;
            }

            if (responseHeaderAction == null)
            {
                return;
            }

            if (!response.Headers.HasKeys())
            {
                return;
            }

            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (string key in response.Headers.AllKeys)
            {
                // A header with several values arrives as the collection's comma-joined string.
                dict[key] = response.Headers[key];
            }

            responseHeaderAction(dict);
        }


        public static string QueryStrGetWebService(string url, string methodName, Hashtable param = null, Action<string> actionUrl = null, Action<HttpWebRequest> requestAction = null, Action<Dictionary<string, string>> responseHeaderAction = null)
        {
            return QueryStrGetWebService(url + "/" + methodName, param, actionUrl, requestAction, responseHeaderAction);
        }

        public static string QueryStrGetWebService(string url, Hashtable param = null, Action<string> actionUrl = null, Action<HttpWebRequest> requestAction = null, Action<Dictionary<string, string>> responseHeaderAction = null)
        {

            string result = "";
            try
            {
                var posparstr = ParsToString(param);
                if (!String.IsNullOrEmpty(posparstr))
                {
                    url = url + "?" + posparstr;
                }
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                if (actionUrl != null)
                {
                    // The callback sees the final URL, query string included, before the request
                    // is sent.
                    actionUrl(url);
                }
                req.Method = "GET";
                req.ContentType = "application/x-www-form-urlencoded";
                SetWebRequest(req, requestAction);          //设置请求
                using (WebResponse wr = req.GetResponse())
                {
                    SetWebResponseHeader(wr, responseHeaderAction);
                    result = ReadStringResponse(wr, url); //获取结果
                }
            }
            catch (Exception e)
            {
                LogHelper.Error("get请求异常url:" + url, e);
                // The error is logged with the full URL and then thrown to the caller.
                throw e;
            }
            return result;
        }

        public static string QueryStrPostJsonWebService(string url, string methodName, string json, Hashtable pars = null, Action<HttpWebRequest> requestAction = null, Action<Dictionary<string, string>> responseHeaderAction = null)
        {
            return QueryStrPostJsonWebService(url + "/" + methodName, json, pars, requestAction, responseHeaderAction);
        }

        public static string QueryStrPostJsonWebService(string url, string json, Hashtable pars = null, Action<HttpWebRequest> requestAction = null, Action<Dictionary<string, string>> responseHeaderAction = null)
        {
            string result = "";
            // Unlike the form POST, parameters go into the query string while the JSON text is the
            // body. GetPostUrl does not URL-encode them.
            var postUrl = GetPostUrl(url, pars);
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(postUrl);
                request.Method = "POST";
                request.ContentType = "application/json";
                // With KeepAlive off, the connection closes after this request instead of
                // returning to the pool.
                request.KeepAlive = false;
                SetWebRequest(request, requestAction);      //设置请求

                // The JSON is sent as UTF-8 bytes, and the content type names no charset.
                var data = Encoding.UTF8.GetBytes(json);    //转化post数据
                WriteRequestData(request, data);            //写入请求数据
                using (WebResponse wr = request.GetResponse())
                {
                    SetWebResponseHeader(wr, responseHeaderAction);
                    result = ReadStringResponse(wr, url); //获取结果
                }
            }
            catch (Exception err)
            {
                LogHelper.Info(String.Format("postJson失败，Url:\r\n{0}\r\njson: {1}\r\n{2}", postUrl, json, err));
                throw;
            }
            return result;

        }

        private static string GetPostUrl(string url, Hashtable pars)
        {
            if (pars == null || pars.Count == 0)
            {
                return url;
            }
            // Hashtable order is not defined, so pairs may appear in any order.
            string INParam = string.Join("&", pars.Cast<DictionaryEntry>().Select(keyPair =>
            {
                return String.Format("{0}={1}", keyPair.Key, keyPair.Value);
            }));
            // "&" extends an existing query string: "a?x=1" with {y=2} gives "a?x=1&y=2".
            var split = url.Contains("?") ? "&" : "?";
            return url + split + INParam;
        }


        /// <summary>
        /// 设置webrequest
        /// </summary>
        /// <param name="request"></param>
        /// <param name="requestAction"></param>
        private static void SetWebRequest(HttpWebRequest request, Action<HttpWebRequest> requestAction)
        {
            request.Credentials = CredentialCache.DefaultCredentials;
            // Both timeouts are ten minutes in milliseconds. HttpGet replaces them afterwards with
            // its own value.
            request.Timeout = 600000;
            request.ReadWriteTimeout = 600000;
            request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; Win64; x64; rv:67.0) Gecko/20100101 Firefox/67.0";     // 设为firefox的一般请求
            // Turning off Expect: 100-continue sends POST bodies at once instead of first waiting
            // for the server's go-ahead.
            request.ServicePoint.Expect100Continue = false;

            if (!String.IsNullOrEmpty(updateReqHeader))
            {
                // Add with a single "name:value" string adds a header named Info.
                request.Headers.Add("Info:" + updateReqHeader);
            }

            if (requestAction != null)
            {
                // The caller's hook runs last, so it can override any setting above.
                requestAction(request);
            }
        }
        /// <summary>
        /// 对post数据进行编码转换
        /// </summary>
        /// <param name="Pars"></param>
        /// <returns></returns>
        private static byte[] EncodePars(Hashtable Pars)
        {
            if (Pars == null || Pars.Count == 0)
            {
                return Encoding.UTF8.GetBytes(String.Empty);
            }

            string posparstr = ParsToString(Pars);
            return Encoding.UTF8.GetBytes(posparstr);
        }

        /// <summary>
        /// 写入请求数据
        /// </summary>
        /// <param name="request"></param>
        /// <param name="data"></param>
        private static void WriteRequestData(HttpWebRequest request, byte[] data)
        {
            using (Stream newStream = request.GetRequestStream()) //创建输入流
            {
                newStream.Write(data, 0, data.Length); //发送请求
            }
        }


        /// <summary>
        /// 将参数转换为String
        /// </summary>
        /// <param name="Pars"></param>
        /// <returns></returns>
        public static string ParsToString(Hashtable Pars)
        {
            StringBuilder sbParamContent = new StringBuilder();
            if (Pars == null || Pars.Count == 0)
            {
                return sbParamContent.ToString();
            }

            // Keys are cast to string, so a Hashtable with a non-string key throws
            // InvalidCastException here.
            foreach (string key in Pars.Keys)
            {
                if (sbParamContent.Length > 0)
                {
                    sbParamContent.Append("&");
                }

                // Null values become empty, giving "key=" rather than being skipped.
                string value = Pars[key] == null ? string.Empty : Pars[key].ToString();

                // Both key and value are URL-encoded: {name="a b"} gives "name=a+b".
                sbParamContent.Append(System.Web.HttpUtility.UrlEncode(key) + "=" + System.Web.HttpUtility.UrlEncode(value));
            }
            return sbParamContent.ToString();
        }

        public static string HttpGet(string url, int timeout = 30 * 1000, Action<HttpWebRequest> requestAction = null, Action<Dictionary<string, string>> responseHeaderAction = null)
        {
            string result = string.Empty;
            try
            {
                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                SetWebRequest(req, requestAction);      //设置请求
                // These are set after SetWebRequest, so the timeout argument replaces the
                // ten-minute default, and any Timeout set by requestAction as well.
                req.Timeout = timeout;
                req.ReadWriteTimeout = timeout;
                req.Method = "GET";
                req.KeepAlive = false;
                using (WebResponse wr = req.GetResponse())
                {
                    SetWebResponseHeader(wr, responseHeaderAction);
                    result = ReadStringResponse(wr, url); //获取结果 
                }
            }
            catch (WebException ex)
            {
                // Failures are logged and swallowed, so the caller receives an empty string
                // instead of an exception.
                LogHelper.Info("get失败: url:\r\n" + url + "\r\n,服务器详细信息：\r\n" + ex.ToString());
                // For HTTP error statuses, the server's error body is read and logged too.
                if (ex.Response != null)
                    LogHelper.Info(ReadStringResponse(ex.Response, url));
            }
            catch (Exception e)
            {
                LogHelper.Info(String.Format("get失败,url:\r\n{0}\r\n错误{1}", url, e));
            }
            return result;
        }

        public static string ReadStringResponse(WebResponse response, string requrl = null)
        {
            string result = "";
            // The cast throws InvalidCastException for responses that are not HTTP.
            HttpWebResponse httpResponse = (HttpWebResponse)response;
            // This is the Content-Encoding header. The body is unwrapped through gzip or deflate
            // when named there, and otherwise read as it is.
            string contentEncoding = httpResponse.ContentEncoding.ToLower();
            // The Info response header, or null when absent, is what the update callback receives
            // below.
            string netSpeedInfo = httpResponse.Headers.Get("Info");
            using (Stream stream = httpResponse.GetResponseStream())
            {
                if (contentEncoding.Contains("gzip"))
                {
                    // The gzip reader uses StreamReader's default UTF-8 with byte-order-mark
                    // detection, the same encoding the other branches pass explicitly.
                    using (GZipStream gzipStream = new GZipStream(stream, CompressionMode.Decompress))
                    using (StreamReader sr = new StreamReader(gzipStream))
                    {
                        result = sr.ReadToEnd();
                    }
                }
                else if (contentEncoding.Contains("deflate"))
                {
                    using (DeflateStream gzipStream = new DeflateStream(stream, CompressionMode.Decompress))
                    using (StreamReader sr = new StreamReader(gzipStream, Encoding.UTF8))
                    {
                        result = sr.ReadToEnd();
                    }
                }
                else
                {
                    using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                    {
                        result = sr.ReadToEnd();
                    }
                }
            }

            // 调试
            if (!String.IsNullOrEmpty(requrl))
            {
                // Callers that pass no URL skip the callback, even when one is set.
                if (UpdateResponseAction != null)
                {
                    UpdateResponseAction(netSpeedInfo, requrl);
                }

            }

            return result;
        }

        public static byte[] DownloadFile(string address, Hashtable table, Action<HttpWebRequest> requestHeaderAction = null)
        {
            // The "?" is appended even with no parameters, giving "address?".
            var url = address + "?" + ParsToString(table);
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(new Uri(url, UriKind.RelativeOrAbsolute));
                request.Method = "Get";
                SetWebRequest(request, requestHeaderAction);
                using (var response = request.GetResponse())
                {
                    // A Content-Disposition header, matched case-insensitively, is the only sign
                    // of a file. Without it, the body is read as text and thrown as an error,
                    // which the catch below logs and turns into null.
                    var contains = response.Headers.AllKeys.Contains("Content-Disposition", StringComparer.OrdinalIgnoreCase);
                    if (contains)
                    {
                        return ReadDataResponse(response);
                    }
                    else
                    {
                        var tempResult = ReadStringResponse(response, address);
                        throw new Exception("下载文件失败，结果：" + tempResult);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(url, ex);
                return null;
            }
        }

        private static byte[] ReadDataResponse(WebResponse response)
        {
            var result = new List<byte>();
            using (var stream = response.GetResponseStream())
            {
                // The body is read in 10 KB chunks. Only readCount bytes are copied from each
                // chunk, so a short final read adds no stale bytes.
                var bytes = new byte[10 * 1024];
                int readCount = 0;
                while ((readCount = stream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    result.AddRange(bytes.Take(readCount));
                    Thread.Sleep(0);
                    Array.Clear(bytes, 0, bytes.Length);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// 下载文件到本地路径，成功返回true
        /// </summary>
        public static Task<bool> DownloadFile(string url, string filePath)
        {
            // The blocking download runs on a thread-pool thread. The task result is false when
            // any step fails, including creating the file.
            return Task.Run(() =>
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "GET";
                    SetWebRequest(request, null);
                    // The file is created only after the response arrives, so request errors leave
                    // any existing file untouched. Otherwise, File.Create overwrites it.
                    using (var response = request.GetResponse())
                    using (var stream = response.GetResponseStream())
                    using (var file = File.Create(filePath))
                    {
                        stream.CopyTo(file);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    LogHelper.Error(url, ex);
                    return false;
                }
            });
        }

        /// <summary>
        /// 本机的IPv4地址（非回环），没有时返回空
        /// </summary>
        public static string GetLocalAddress()
        {
            try
            {
                // Takes the first IPv4 address of this host that is not loopback. With several
                // adapters, the choice follows the resolver's order.
                var address = Dns.GetHostAddresses(Dns.GetHostName())
                    .FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip));
                return address == null ? string.Empty : address.ToString();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 取一个未被占用的本地端口，失败返回-1
        /// </summary>
        public static int GetUnUsedPort()
        {
            try
            {
                // Port 0 lets the operating system pick a free port, which is read from the bound
                // endpoint before the listener is closed.
                var listener = new TcpListener(IPAddress.Any, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                return port;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 将主机名解析为IPv4地址，本身是IP时原样返回，解析失败返回空
        /// </summary>
        public static string ConvertIpAddress(string host)
        {
            IPAddress ip;
            // Text that already parses as an IP address, IPv6 included, is returned in normalized
            // form without a DNS lookup.
            if (IPAddress.TryParse(host, out ip))
            {
                return ip.ToString();
            }
            try
            {
                // Only an IPv4 result is taken, so a host resolving solely to IPv6 gives an empty
                // string.
                var address = Dns.GetHostAddresses(host).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                return address == null ? string.Empty : address.ToString();
            }
            catch (Exception ex)
            {
                LogHelper.Error(host, ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取时间字符串 时：分：秒
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetTimeStr(TimeSpan time)
        {
            if (time.TotalDays > 3)
            {
                return "超过3天";
            }

            // Hours, Minutes and Seconds are components rather than totals, each padded to two
            // digits: 1 h 5 min 3 s gives "01:05:03".
            return string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
        }

        /// <summary>
        /// 获取字节长度，格式{长度+单位}
        /// </summary>
        /// <param name="fileSize"></param>
        /// <returns></returns>
        public static string GetByteSizeStr(long fileSize)
        {
            string strResult = "";

            Int64 tempFileSize = 0;
            tempFileSize = fileSize;

            // Thresholds are powers of 1024: 500 gives "500.00 Byte", 1536 gives "1.50 Kb" and
            // 3145728 gives "3.00 M". Values under 1024, negatives included, take the Byte branch.
            if (tempFileSize < 1024.00)
                strResult = tempFileSize.ToString("F2") + " Byte"; //实际大小 Byte
            else if (tempFileSize >= 1024.00 && tempFileSize < 1048576)
                strResult = (tempFileSize / 1024.00).ToString("F2") + " Kb";//实际大小 Kb
            else if (tempFileSize >= 1048576 && tempFileSize < 1073741824)
                strResult = (tempFileSize / 1024.00 / 1024.00).ToString("F2") + " M";//实际大小 MB
            else if (tempFileSize >= 1073741824)
                strResult = (tempFileSize / 1024.00 / 1024.00 / 1024.00).ToString("F2") + " G";//实际大小 GB
            return strResult;
        }
    }
}
