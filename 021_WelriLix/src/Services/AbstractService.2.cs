/*
 * Base for HTTP service clients: it sends GET, form POST or JSON POST requests through HttpHelper,
 * adds an Authorization header from a cached token, and turns each reply into a Json_ResposeBase
 * subtype. Every public query method goes through GetResult<T>. That method builds the parameter
 * table (the base "version" entry plus the caller's entries), runs the request in GetResultOne,
 * and retries once with a fresh token when the reply reports an invalid token. Subclasses supply
 * the token through GetTokenResult and may override the address, base params, headers and
 * response-header hook. Exceptions caught there come back as a result object with a negative
 * Status instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using WelriLix.PlainObject.Common;
using WelriLix.Services.IService;
using WelriLix.Services.Helper;
using WelriLix.Common;
using WelriLix.Common.Http;
using System.Collections;
using CommonJson;
using System.IO;

namespace WelriLix.Services
{
    public abstract class AbstractService
    {
        /// <summary>
        /// 接口版本号的配置
        /// </summary>
        private static readonly string _version = "V1.0";

        /// <summary>
        /// Cached token shared by all requests of this instance; null or empty means the next Token
        /// read calls GetTokenResult again.
        /// </summary>
        protected string _accessToken;

        /// <summary>
        /// Address given at construction; GetInitAddress always returns it, while GetAddress can be
        /// overridden to point requests elsewhere.
        /// </summary>
        protected string _address;

        public AbstractService(string address)
        {
            _address = address;
        }

        public string GetInitAddress() => _address;

        public virtual string GetAddress()
        {
            return _address;
        }

        /// <summary>
        /// 内部token 处理
        /// </summary>
        private string GetToken()
        {
            // The subclass is asked only when nothing is cached, and an empty answer is not
            // stored, so every later read asks again until one succeeds; callers get an empty
            // string, never null.
            var token = _accessToken;
            if (string.IsNullOrEmpty(token))
            {
                token = GetTokenResult();
                if (!string.IsNullOrEmpty(token))
                {
                    _accessToken = token;
                }
            }

            return token ?? string.Empty;
        }

        public void ClearToken()
        {
            _accessToken = string.Empty;
        }

        /// <summary>
        /// Reading this property can trigger a token request through GetTokenResult when the cache
        /// is empty.
        /// </summary>
        public string Token => GetToken();

        protected abstract string GetTokenResult();

        /// <summary>
        /// 获取向API传参的基类
        /// </summary>
        /// <returns></returns>
        public virtual Hashtable GetSubmitBaseParams()
        {
            // A new table is built on every call, so the caller's entries that GetParam adds do
            // not carry over into later requests.
            return new Hashtable()
            {
                {"version",_version}
            };
        }

        public virtual Dictionary<string, string> GetHeaderParam()
        {
            var token = Token;
            // An empty token throws here instead of sending a request without an Authorization
            // header.
            if (string.IsNullOrEmpty(token))
            {
                throw new ArgumentNullException("获取token失败");
            }
            return new Dictionary<string, string>()
            {
                {"Authorization", token }
            };
        }

        /// <summary>
        /// 设置Request
        /// </summary>
        /// <param name="request"></param>
        public void SetRequestHeader(HttpWebRequest request)
        {
            var dict = GetHeaderParam();
            // Overrides may return null to add no headers at all.
            if (dict == null)
            {
                return;
            }
            foreach (var item in dict)
            {
                // The indexer replaces any header already set with the same name.
                request.Headers[item.Key] = item.Value;
            }
        }
        /// <summary>
        /// 设置recpone 
        /// </summary>
        /// <param name="dict"></param>
        protected virtual void SetResponseHeader(Dictionary<string, string> dict)
        {

        }

        private void SetResponseHeader(Dictionary<string, string> dict, Action<Dictionary<string, string>> responseHeaderAction)
        {
            // The caller's callback sees the response headers first, then the virtual hook that
            // subclasses override.
            responseHeaderAction?.Invoke(dict);
            SetResponseHeader(dict);
        }

        /// <summary>
        /// 用get方式调用webservices
        /// </summary>
        /// <param name="method"></param>
        /// <param name="dict"></param>
        /// <returns></returns>
        public T QueryStrGetWebService<T>(string method, Dictionary<string, object> dict = null, Action<string> actionUrl = null, Func<string, string> useDataSourceObj = null, Action<Dictionary<string, string>> responseHeaderAction = null) where T : Json_ResposeBase, new()
        {
            return QueryStrGetWebService<T>(GetAddress(), method, dict, actionUrl, useDataSourceObj, responseHeaderAction);
        }

        public T QueryStrGetWebService<T>(string address, string method, Dictionary<string, object> dict = null, Action<string> actionUrl = null, Func<string, string> func = null, Action<Dictionary<string, string>> responseHeaderAction = null) where T : Json_ResposeBase, new()
        {
            // The lambda gets the parameter table that GetParam builds inside GetResultOne; the
            // address and callbacks are captured here.
            return GetResult<T>((table) =>
            {
                return HttpHelper.QueryStrGetWebService(address, method, table, actionUrl, SetRequestHeader, dictionary => SetResponseHeader(dictionary, responseHeaderAction));
            }, func, dict);
        }

        /// <summary>
        /// 通过post方式调用webservices
        /// </summary>
        /// <param name="method"></param>
        /// <param name="dict"></param>
        /// <returns></returns>
        public T QueryStrPostWebService<T>(string method, Dictionary<string, object> dict = null, Func<string, string> func = null, Action<Dictionary<string, string>> responseHeaderAction = null) where T : Json_ResposeBase, new()
        {
            return QueryStrPostWebService<T>(GetAddress(), method, dict, func, responseHeaderAction);
        }

        public T QueryStrPostWebService<T>(string address, string method, Dictionary<string, object> dict = null, Func<string, string> func = null, Action<Dictionary<string, string>> responseHeaderAction = null) where T : Json_ResposeBase, new()
        {
            return GetResult<T>((table) =>
            {
                return HttpHelper.QueryStrPostWebService(address, method, table, SetRequestHeader, dictionary => SetResponseHeader(dictionary, responseHeaderAction));
            }, func, dict);
        }

        /// <summary>
        /// 通过Post方式提交JSON数据传参
        /// </summary>
        public T QueryStrPostJsonWebService<T>(string method, string jsonStr, Dictionary<string, object> dict = null, Func<string, string> useDataSourceObj = null, Action<Dictionary<string, string>> responseHeaderAction = null) where T : Json_ResposeBase, new()
        {
            return QueryStrPostJsonWebService<T>(GetAddress(), method, jsonStr, dict, useDataSourceObj, responseHeaderAction);
        }

        public T QueryStrPostJsonWebService<T>(string address, string method, string jsonStr, Dictionary<string, object> dict = null, Func<string, string> func = null, Action<Dictionary<string, string>> responseHeaderAction = null) where T : Json_ResposeBase, new()
        {
            return GetResult<T>(
                (table) => HttpHelper.QueryStrPostJsonWebService(address, method, jsonStr, table, 
                SetRequestHeader, dictionary => SetResponseHeader(dictionary, responseHeaderAction)), 
                func, dict);
        }

        /// <summary>
        /// 调用接口，获取结果，无token校验
        /// </summary>
        /// <returns></returns>
        private T GetResultOne<T>(Func<Hashtable, string> funGet, Func<string, string> func, Dictionary<string, object> dict) where T : Json_ResposeBase, new()
        {
            // If GetResult returned a 401 body (isSuccess false), the transform func is skipped
            // and the raw body is deserialized directly. A token-status reply inside a 401 can
            // therefore still trigger the retry in GetResult<T>. Any nonzero Status is logged with
            // the text it was parsed from.
            var table = GetParam(dict);
            var response = GetResult(funGet, table);
            bool isSuccess = response.Item1;
            string str = response.Item2;
            if (isSuccess && func != null)
            {
                str = func(str);
            }
            var model = str.JsonDeserializeObject<T>();
            if (model.Status != 0)
            {
                LogHelper.Info(str);
            }
            return model;
        }

        private Tuple<bool, string> GetResult(Func<Hashtable, string> func, Hashtable table)
        {
            try
            {
                // Only an HTTP 401 that carries a response is turned into (false, body). Every
                // other WebException is rethrown with its stack intact and is handled by
                // GetResult<T>.
                var result = func(table);
                return new Tuple<bool, string>(true, result);
            }
            catch (WebException wex)
            {
                if (wex.Response != null)
                {
                    var httpResult = (HttpWebResponse)wex.Response;
                    if (httpResult.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        using (StreamReader answer = new StreamReader(httpResult.GetResponseStream()))
                        {
                            var s = answer.ReadToEnd();
                            return new Tuple<bool, string>(false, s);
                        }
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// 这里需要校验token，如果token是无效的则需要重新获取token并且再次重试一次
        /// </summary>
        private T GetResult<T>(Func<Hashtable, string> funGet, Func<string, string> func, Dictionary<string, object> dict) where T : Json_ResposeBase, new()
        {
            try
            {
                // Example: the first call returns Status 3001, so the token is cleared and the
                // second call makes Token fetch a new one. If that reply is still invalid, a new T
                // is returned with Status -2 and the server's message. At most one retry is made.
                var result = GetResultOne<T>(funGet, func, dict);
                if (result.GetIsInvalidToken())
                {
                    ClearToken();
                    result = GetResultOne<T>(funGet, func, dict);
                    if (result.GetIsInvalidToken(out string errMsg))
                    {
                        var r = new T
                        {
                            Message = errMsg,
                            Status = -2//自定义的
                        };
                        return r;
                    }
                }
                return result;
            }
            catch (WebException wex)
            {
                // Status -1 is the default here, but a response body that parses as T is returned
                // as-is, with its own Status and the HTTP code copied into HttpStatus.
                var result = new T
                {
                    Status = -1
                };
                if (wex.Response != null)
                {
                    var httpResult = (HttpWebResponse)wex.Response;
                    var errorJson = GetErrorInfo(httpResult);
                    LogHelper.Info(errorJson);

                    if (!string.IsNullOrEmpty(errorJson))
                    {
                        // Parse errors are swallowed so the code falls through to the generic
                        // "连接服务器失败" result below.
                        try
                        {
                            result = errorJson.JsonDeserializeObject<T>();
                            result.HttpStatus = (int)httpResult.StatusCode;
                            return result;
                        }
                        catch
                        {

                        }
                    }
                    result.HttpStatus = (int)httpResult.StatusCode;
                }
                else
                {
                    LogHelper.Error(wex);
                }

                result.Message = "连接服务器失败";
                return result;
            }
            catch (Exception e)
            {
                // Any other exception, including one thrown by the transform func or by
                // deserialization, becomes Status -1 with the network message.
                LogHelper.Error(e);
                return new T
                {
                    Message = "网络异常，请检查网络设置",
                    Status = -1
                };
            }
        }

        private Hashtable GetParam(Dictionary<string, object> dict)
        {
            // Caller entries are written after the base params, so a caller's "version" key
            // replaces the default one.
            var param = GetSubmitBaseParams();
            if (dict != null)
            {
                foreach (var item in dict)
                {
                    param[item.Key] = item.Value;
                }
            }

            return param;
        }

        /// <summary>
        /// 获取错误信息
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static string GetErrorInfo(HttpWebResponse response)
        {
            return HttpHelper.ReadStringResponse(response, "");
        }
    }
}
