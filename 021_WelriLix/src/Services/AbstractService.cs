/*
 * Base class for clients of one service address. Each request merges a cached access token and a
 * version into the caller's parameters, sends them through HttpHelper as a GET, a form POST or a
 * JSON POST, and parses the reply into a Json_ResposeBase type. The token is fetched lazily
 * through the subclass's GetTokenResult and fetched again once it goes stale. Failures caught
 * during a request are returned as a new T with Status -1 and a user-facing message.
 */
namespace WelriLix.Services
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Net;
    using System.Text;

    using CommonHelper.Json;

    using WelriLix.Common;
    using WelriLix.Common.Http;
    using WelriLix.PlainObject.Common;

    public abstract class AbstractService
    {
        private JsonAccessToken _accessToken;

        /// <summary>
        /// Sent as the "version" parameter on every request unless the caller's dictionary supplies
        /// its own value, because GetParam lets caller keys win.
        /// </summary>
        private static string _version = "V1.0";

        protected string _address;
        public AbstractService(string address)
        {
            this._address = address;
        }
        protected abstract string GetTokenResult();

        public string GetAddress()
        {
            return this._address;
        }

        /// <summary>
        /// Only an empty address is refused here, since GetTokenResult does the actual fetch. Any
        /// exception, or JSON that parses to null, yields null. A parsed token is stamped with the
        /// local time of parsing.
        /// </summary>
        private JsonAccessToken UserAuthenticate(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }
            try
            {
                var result = GetTokenResult();
                var accessToken = CommonHelper.Json.Json.ToObject<JsonAccessToken>(result);
                if (accessToken != null)
                {
                    accessToken.Time = DateTime.Now;
                    return accessToken;
                }
                return null;
            }
            catch (Exception ex)
            {
                LogHelper.Error("获取Token失败", ex);
                return null;
            }
        }

        /// <summary>
        /// Overwrites the cached token even on failure, so a failed refresh clears it and the next
        /// Token read tries again.
        /// </summary>
        protected bool UserAuthenticate()
        {
            var token = UserAuthenticate(this._address);
            this._accessToken = token;
            return token != null;
        }


        private static bool IsTimeOut(DateTime oldTime, int compareValue)
        {
            return DateTime.Now.Subtract(oldTime).TotalSeconds > compareValue;
        }

        public string Token
        {
            get
            {
                return GetToken();
            }
        }

        private string GetToken()
        {
            var accessToken = this._accessToken;
            // Refreshes when there is no token or it is older than the shorter of 1800 seconds and
            // its ExpiresIn. With ExpiresIn 7200 it is fetched again after 30 minutes, with 600
            // after 10 minutes, and an ExpiresIn of 0 counts as expired as soon as any time
            // passes.
            if (accessToken == null || IsTimeOut(accessToken.Time, 1800) || IsTimeOut(accessToken.Time, accessToken.ExpiresIn))
            {
                if (UserAuthenticate())
                {
                    return this._accessToken.Token;
                }
                else
                {
                    // An empty string signals failure to GetSubmitBaseParams, which turns it into
                    // an exception.
                    return "";
                }
            }
            else
            {
                return accessToken.Token;
            }
        }

        /// <summary>
        /// Builds a fresh table on each call, so the token is checked, and possibly refreshed, on
        /// every request.
        /// </summary>
        public virtual Hashtable GetSubmitBaseParams()
        {
            string token = Token;
            if (string.IsNullOrEmpty(token))
            {
                // Inside GetResult this throw is caught by the general handler, so a token failure
                // reaches callers as Status -1 with the network message.
                throw new ArgumentNullException("获取token失败");
            }
            return new Hashtable
            {
                { "version", _version },
                {"access_token",token }
            };
        }

        #region Method

        public T QueryStrGetWebService<T>(string method, Dictionary<string, object> dict = null, Action<string> actionUrl = null, Func<string, string> func = null)
            where T : Json_ResposeBase, new()
        {
            return QueryStrGetWebService<T>(this._address, method, dict, actionUrl, func);
        }

        public T QueryStrGetWebService<T>(string address, string method, Dictionary<string, object> dict = null, Action<string> actionUrl = null, Func<string, string> func = null)
            where T : Json_ResposeBase, new()
        {

            return GetResult<T>(
                   (table) =>
                   {
                       return HttpHelper.QueryStrGetWebService(address, method, table, actionUrl);
                   }, func, dict);
        }

        public T QueryStrPostWebService<T>(string method, Dictionary<string, object> dict = null, Func<string, string> func = null)
            where T : Json_ResposeBase, new()
        {
            return QueryStrPostWebService<T>(this._address, method, dict, func);
        }
        public T QueryStrPostWebService<T>(string address, string method, Dictionary<string, object> dict = null, Func<string, string> func = null)
            where T : Json_ResposeBase, new()
        {
            return GetResult<T>(
                   (table) =>
                   {
                       return HttpHelper.QueryStrPostWebService(address, method, table);
                   }, func, dict);
        }

        public T QueryStrPostJsonWebService<T>(string method, string jsonStr, Dictionary<string, object> dict = null, Func<string, string> func = null)
            where T : Json_ResposeBase, new()
        {
            return QueryStrPostJsonWebService<T>(this._address, method, jsonStr, dict, func);
        }

        public T QueryStrPostJsonWebService<T>(string address, string method, string jsonStr, Dictionary<string, object> dict = null, Func<string, string> func = null)
            where T : Json_ResposeBase, new()
        {
            return GetResult<T>(
                   (table) =>
                   {
                       return HttpHelper.QueryStrPostJsonWebService(address, method, jsonStr, table);
                   }, func, dict);
        }

        /// <summary>
        /// funGet performs the transport call with the merged parameters. func sees the raw reply
        /// before parsing and may replace it, which callers use to capture the text.
        /// </summary>
        private T GetResult<T>(
            Func<Hashtable, string> funGet,
            Func<string, string> func, Dictionary<string, object> dict = null) where T : Json_ResposeBase, new()
        {
            try
            {
                var paramHash = GetParam(dict);
                string jsondata = funGet.Invoke(paramHash);
                if (func != null)
                {
                    jsondata = func.Invoke(jsondata);
                }
                // If parsing yields null, reading Status throws and the general catch returns the
                // Status -1 result.
                var result = Json.ToObject<T>(jsondata);
                if (result.Status != 0)
                {
                    LogHelper.Info(jsondata);
                }
                return result;
            }
            catch (WebException webEx)
            {
                var errMsg = new StringBuilder();
                if (webEx.Response != null)
                {
                    var response = (HttpWebResponse)webEx.Response;
                    var statusCode = (Int32)response.StatusCode;
                    // 408 maps to a timeout message, other 4xx codes to an invalid-request
                    // message, and everything else to a retry message. The response body is logged
                    // in every case.
                    if (statusCode == 408)
                    {
                        errMsg.Append("请求超时，请重试");
                    }
                    else if (statusCode >= 400 && statusCode < 500)
                    {
                        errMsg.Append("无效请求");
                    }
                    else if (statusCode >= 500)
                    {
                        errMsg.Append("操作失败，请重试");
                    }
                    else
                    {
                        errMsg.Append("操作失败，请重试");
                    }
                    LogErrorInfo(response);
                }
                else
                {
                    // There is no HTTP response here, for example after a connection failure, so
                    // the exception text itself becomes the message.
                    errMsg.Append(webEx.Message);
                }
                return new T() { Message = errMsg.ToString(), Status = -1 };
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return new T() { Message = "网络异常，请检查网络设置", Status = -1 };
            }
        }

        /// <summary>
        /// Caller keys are copied over the base table, so a dictionary entry such as "version"
        /// replaces the default V1.0 for that request.
        /// </summary>
        private Hashtable GetParam(Dictionary<string, object> dict)
        {
            var values = this.GetSubmitBaseParams();
            if (dict != null)
            {
                foreach (var kv in dict)
                {
                    values[kv.Key] = kv.Value;
                }
            }
            return values;
        }
        #endregion

        private static void LogErrorInfo(HttpWebResponse response)
        {
            LogHelper.Info(HttpHelper.ReadStringResponse(response));
        }
    }
}
