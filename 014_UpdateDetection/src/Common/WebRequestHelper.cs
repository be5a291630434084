/*
 * Performs blocking HTTP GETs and returns the response body as UTF-8 text. QueryStrGetWebService
 * joins the base address and method name, appends the Hashtable as a query string, and reports the
 * numeric status code through its out parameter. HttpGet takes a finished address and discards the
 * status. Both share Get, so both share its 15-second timeouts. Failures surface as exceptions;
 * GetResponse throws WebException for error statuses, so status is set only when a response is
 * read successfully.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace UpdateDetection.Common
{
    /// <summary>
    /// HTTP 请求类
    /// </summary>
    internal static class WebRequestHelper
    {
        /// <summary>
        /// GET 请求：地址 + "/" + 方法名，参数拼成查询串
        /// </summary>
        /// <param name="url">服务地址</param>
        /// <param name="methodName">方法名</param>
        /// <param name="status">返回的 HTTP 状态码</param>
        /// <param name="pars">参数</param>
        /// <param name="isEncode">参数值是否做 URL 编码</param>
        /// <param name="isKeepEmpty">是否保留空值参数（如 version=）</param>
        /// <returns>返回内容</returns>
        public static string QueryStrGetWebService(string url, string methodName, out string status, Hashtable pars, bool isEncode, bool isKeepEmpty = false)
        {
            string fullUrl = url.TrimEnd('/') + "/" + methodName.TrimStart('/');
            string query = ParsToString(pars, isEncode, isKeepEmpty);
            if (!string.IsNullOrEmpty(query))
            {
                // "&" is used when the method name already carries a query string.
                fullUrl += (fullUrl.Contains("?") ? "&" : "?") + query;
            }
            return Get(fullUrl, out status);
        }

        /// <summary>
        /// GET 请求
        /// </summary>
        /// <param name="url">完整地址</param>
        /// <returns>返回内容</returns>
        public static string HttpGet(string url)
        {
            string status;
            return Get(url, out status);
        }

        private static string Get(string url, out string status)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            // Both timeouts are in milliseconds and cover connecting and reading alike.
            request.Timeout = 15000;
            request.ReadWriteTimeout = 15000;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                // The status is the numeric code as text, such as "200".
                status = ((int)response.StatusCode).ToString();
                return reader.ReadToEnd();
            }
        }

        private static string ParsToString(Hashtable pars, bool isEncode, bool isKeepEmpty)
        {
            if (pars == null)
            {
                return string.Empty;
            }
            List<string> items = new List<string>();
            foreach (DictionaryEntry entry in pars)
            {
                // A null value counts as empty. With isKeepEmpty false it is dropped, otherwise it
                // is sent as "name=". Keys are never encoded, and a Hashtable's order is
                // undefined. Example: {id:"a b", v:""} with encoding on gives "id=a+b".
                string value = entry.Value == null ? string.Empty : entry.Value.ToString();
                if (value.Length == 0 && !isKeepEmpty)
                {
                    continue;
                }
                items.Add(entry.Key + "=" + (isEncode ? HttpUtility.UrlEncode(value) : value));
            }
            return string.Join("&", items.ToArray());
        }
    }
}
