/*
 * Sends HTTP GET and POST requests to a base address joined with a method path. Parameters come
 * from a Hashtable and travel either as a query string or as a form-encoded UTF-8 body, both built
 * by ParsToString, so GET and POST encode values the same way. Every variant applies the same
 * credentials and 120-second timeouts. Replies are read whole, either as a string (undoing gzip or
 * deflate) or as an XmlDocument. Each variant rethrows failures, and the string GET also logs
 * them.
 */
using System;
using System.Collections;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ExamQueCollect.ServiceClient
{
    /// <summary>
    ///     网络请求帮助类
    /// </summary>
    internal class WebRequestHelper
    {
        /// <summary>
        /// get请求
        /// </summary>
        /// <param name="URL">请求地址</param>
        /// <param name="MethodName">方法名</param>
        /// <param name="Pars">对应参数</param>
        /// <returns></returns>
        private static XmlDocument QueryGetWebService(string URL, string MethodName, Hashtable Pars)
        {
            XmlDocument returnXmlDoc = null;
            try
            {
                var ParsString = ParsToString(Pars);
                string url = URL + "/" + MethodName + "?" + ParsString;
                if (string.IsNullOrEmpty(ParsString))
                {
                    url = url.Substring(0, url.Length - 1);
                }

                var reqout = (HttpWebRequest) HttpWebRequest.Create(url);
                reqout.Method = "GET";
                reqout.ContentType = "application/x-www-form-urlencoded";
                SetWebRequest(reqout);
                // The reply must be well-formed XML; LoadXml throws otherwise, and the exception
                // is rethrown below.
                returnXmlDoc = ReadXmlResponse(reqout.GetResponse());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return returnXmlDoc;
        }

        /// <summary>
        /// Post请求
        /// </summary>
        /// <param name="URL">请求地址</param>
        /// <param name="MethodName">方法名</param>
        /// <param name="Pars">对应参数</param>
        /// <returns></returns>
        private static XmlDocument QueryPostWebService(string url, string MethodName, Hashtable Pars)
        {
            XmlDocument returnXmlDoc = null;
            try
            {
                var reqout = (HttpWebRequest) HttpWebRequest.Create(url + "/" + MethodName);
                reqout.Method = "POST";
                reqout.ContentType = "application/x-www-form-urlencoded";
                SetWebRequest(reqout);
                byte[] _Parsbyte = EncodePars(Pars);
                // The body has to be fully written before GetResponse is called, so encoding and
                // writing come first.
                WriteRequestData(reqout, _Parsbyte);
                returnXmlDoc = ReadXmlResponse(reqout.GetResponse());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return returnXmlDoc;
        }

        /// <summary>
        /// GET请求返回字符串
        /// </summary>
        /// <param name="url">基本地址</param>
        /// <param name="methodName">方法名</param>
        /// <param name="param">参数</param>
        /// <returns></returns>
        public static string QueryStrGetWebService(string url, string methodName, Hashtable param = null)
        {
            string returnStr = "";
            try
            {
                var paramStr = ParsToString(param);
                url = url + "/" + methodName + "?" + paramStr;
                if (string.IsNullOrEmpty(paramStr))
                {
                    url = url.Substring(0, url.Length - 1);
                }

                var reqout = (HttpWebRequest) HttpWebRequest.Create(url);
                // Only the part before "?" goes to the debug output, keeping parameter values such
                // as the token out of it.
                System.Diagnostics.Debug.WriteLine(url.Split('?')[0]);
                reqout.Method = "GET";
                reqout.ContentType = "application/x-www-form-urlencoded";
                SetWebRequest(reqout);
                returnStr = ReadStringResponse(reqout.GetResponse());
            }
            catch (Exception ex)
            {
                // The logged URL is also cut at "?", and the null check covers the case where url
                // was never assigned.
                Common.Log.LogHelper.Error("http get失败，url：\r\n" + (url ?? string.Empty).Split('?')[0], ex);
                throw ex;
            }
            return returnStr;
        }

        /// <summary>
        /// 普通POST请求返回字符串
        /// </summary>
        /// <param name="URL">基本地址</param>
        /// <param name="MethodName">方法名</param>
        /// <param name="Pars">参数列表—调用时传动哈希表</param>
        /// <returns></returns>
        public static string QueryStrPostWebService(string URL, string MethodName, Hashtable Pars = null)
        {
            string returnStr;
            try
            {
                var reqout = (HttpWebRequest) HttpWebRequest.Create(URL + "/" + MethodName);
                reqout.Method = "POST";
                reqout.ContentType = "application/x-www-form-urlencoded";
                SetWebRequest(reqout);
                byte[] _Parsbyte = EncodePars(Pars);
                WriteRequestData(reqout, _Parsbyte);
                // Unlike the string GET, this variant does not log a failure before rethrowing it.
                returnStr = ReadStringResponse(reqout.GetResponse());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return returnStr;
        }
        /// <summary>
        /// 从Xml字符串中获取根元素值  
        /// <RootInfo>50000/要查找的值</RootInfo>
        /// 结果为：50000
        /// </summary>
        /// <param name="strXml"></param>
        /// <returns></returns>
        public static string ExtractInnerTextFromXml(string strXml)
        {
            string returnStr = "";
            XElement element = null;
            try
            {
                // Parse throws on malformed input; Value joins the text of all descendants, so
                // "<a>1<b>2</b></a>" yields "12".
                element = XElement.Parse(strXml);
            }
            catch (Exception exp)
            {
                throw exp;
            }
            if (element != null)
            {
                returnStr = element.Value;
            }
            return returnStr;
        }
        #region 静态函数

        /// <summary>
        /// 参数组Hashtable转换成String
        /// </summary>
        /// <param name="Pars"></param>
        /// <returns></returns>
        private static string ParsToString(Hashtable Pars)
        {
            // Pairs are joined with "&" and both sides are URL-encoded, so {loginName: "u 1",
            // version: "V1.0"} gives "loginName=u+1&version=V1.0". Hashtable key order is
            // unspecified, so the pair order can vary.
            var returnStr = new StringBuilder();
            if (Pars == null || Pars.Count == 0)
            {
                return returnStr.ToString();
            }
            string value;
            // Each key is cast to string, so a key of any other type throws InvalidCastException.
            foreach (string key in Pars.Keys)
            {
                if (returnStr.Length > 0)
                {
                    returnStr.Append("&");
                }
                // A null value still emits the key, as "key=".
                value = Pars[key] == null ? string.Empty : Pars[key].ToString();
                returnStr.Append(System.Web.HttpUtility.UrlEncode(key) + "=" + System.Web.HttpUtility.UrlEncode(value));
            }
            return returnStr.ToString();
        }

        private static void SetWebRequest(HttpWebRequest request)
        {
            // Uses the process's default credentials; Timeout bounds GetResponse and
            // GetRequestStream, and ReadWriteTimeout bounds each stream read or write, both at
            // 120000 ms (2 minutes).
            request.Credentials = CredentialCache.DefaultCredentials;
            request.Timeout = 120000;
            request.ReadWriteTimeout = 120000;
        }

        private static XmlDocument ReadXmlResponse(WebResponse response)
        {
            var reader = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8);
            var retXml = reader.ReadToEnd();
            reader.Close();
            var doc = new XmlDocument();
            doc.LoadXml(retXml);
            return doc;
        }

        private static string ReadStringResponse(WebResponse response)
        {
            string returnStr = "";
            HttpWebResponse httpWebResponse = (HttpWebResponse) response;
            // gzip is checked before deflate, and any other or missing encoding is read as plain
            // UTF-8 text.
            var httpWebResponseContentEncoding = httpWebResponse.ContentEncoding.ToLower();
            if (httpWebResponseContentEncoding.Contains("gzip"))
            {
                using (var gZipStream = new GZipStream(httpWebResponse.GetResponseStream(), CompressionMode.Decompress))
                {
                    using (System.IO.StreamReader streamReader = new System.IO.StreamReader(gZipStream))
                    {
                        returnStr = streamReader.ReadToEnd();
                    }
                }
            }
            else if (httpWebResponseContentEncoding.Contains("deflate"))
            {
                using (
                    DeflateStream InflaterInputStream = new DeflateStream(response.GetResponseStream(),
                        CompressionMode.Decompress))
                {
                    using (
                        System.IO.StreamReader streamReader = new System.IO.StreamReader(InflaterInputStream,
                            Encoding.UTF8))
                    {
                        returnStr = streamReader.ReadToEnd();
                    }
                }
            }
            else
            {
                    System.IO.StreamReader streamReader = new System.IO.StreamReader(response.GetResponseStream(),
                        Encoding.UTF8);
                    returnStr = streamReader.ReadToEnd();
                    streamReader.Close();
            }
            // Closing the response releases the connection after the body has been fully read.
            response.Close();
            return returnStr;
        }

        private static byte[] EncodePars(Hashtable Pars)
        {
            // For a null or empty table this gives a zero-length body, the same as ParsToString's
            // empty string would.
            if (Pars == null || Pars.Count == 0)
            {
                return Encoding.UTF8.GetBytes(string.Empty);
            }
            var parsString = ParsToString(Pars);
            return Encoding.UTF8.GetBytes(parsString);
        }

        private static void WriteRequestData(HttpWebRequest request, byte[] data)
        {
            // ContentLength has to be set before GetRequestStream opens the body, and closing the
            // stream completes the body before the response is requested.
            request.ContentLength = data.Length;
            var writer = request.GetRequestStream();
            writer.Write(data, 0, data.Length);
            writer.Close();
        }

        #endregion
    }
}
