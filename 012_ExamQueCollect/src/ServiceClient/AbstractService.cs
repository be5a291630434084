/*
 * Base class for the JSON service clients. It caches an access token from the subclass's
 * GetTokenResult, sends it as the Authorization header of every request, and merges caller
 * parameters over the base parameters. Each call runs through GetResult<T>, which calls HttpHelper
 * and deserializes the body into T. When the reply reports an invalid token, it clears the cache
 * and retries once with a new token. Failures come back as a T with Status -1, or -2 when the
 * token is still invalid after the retry, and are not thrown. Response headers flow back through
 * the SetResponseHeader hook, so subclasses can pick up a refreshed token.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using CommonJson;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Extension;
using ExamQueCollect.Service;

namespace ExamQueCollect.ServiceClient
{
    public abstract class AbstractService
    {
        /// <summary>
        /// Sent as the "version" parameter by GetSubmitBaseParams.
        /// </summary>
        private static readonly string _version = "V1.0";
        /// <summary>
        /// Cached token; null or empty means the next Token read calls GetTokenResult again.
        /// Subclasses may overwrite it from response headers.
        /// </summary>
        protected string _accessToken;      // 请求access_token

        public AbstractService(string address)
        {
            _address = address;
        }

        public string GetInitAddress()
        {
            return _address;
        }

        /// <summary>
        /// Address used by the overloads that take no address; GetInitAddress always returns the
        /// constructor value, even when this is overridden.
        /// </summary>
        public virtual string GetAddress()
        {
            return _address;
        }
        protected string _address;

        public string Token
        {
            get { return GetToken(); }
        }

        /// <summary>
        /// Only a non-empty token is cached, so a failed fetch is tried again on the next read; the
        /// result is never null, since a GetTokenResult returning null yields "".
        /// </summary>
        private string GetToken()
        {
            var token = _accessToken;
            if (String.IsNullOrEmpty(token))
            {
               token = GetTokenResult();
                if (!String.IsNullOrEmpty(token))
                {
                    _accessToken = token;
                }
            }
            return token ?? String.Empty;
        }

        /// <summary>
        /// 获取令牌
        /// </summary>
        /// <returns></returns>
        protected abstract string GetTokenResult();

        /// <summary>
        /// 清除之前的Token.
        /// </summary>
        public void ClearToken()
        {
            // The next Token read calls GetTokenResult again; GetResult<T> and the file service's
            // unauthorized callback rely on this.
            _accessToken = string.Empty;
        }

        public virtual Hashtable GetSubmitBaseParams()
        {
            var param = new Hashtable()
            {
                {"version",_version},
            };
            return param;
        }

        /// <summary>
        /// Throws when no token can be obtained; during a request, GetResult&lt;T&gt;'s general
        /// catch turns this into a Status -1 result.
        /// </summary>
        public virtual Dictionary<string, string> GetHeaderParam()
        {
            var token = Token;
            if (String.IsNullOrEmpty(token))
            {
                throw new ArgumentNullException("获取token失败");
            }
            return new Dictionary<string, string>()
            {
                {"Authorization",token}
            };
        }

        /// <summary>
        /// Passed to HttpHelper as requestAction, so it runs after HttpHelper's defaults; the
        /// indexer replaces a header of the same name instead of adding a second one.
        /// </summary>
        public void SetRequestHeader(HttpWebRequest request)
        {
            var headerDict = GetHeaderParam();
            if (headerDict == null)
            {
                return;
            }
            foreach (var item in headerDict)
            {
                request.Headers[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// 请求返回头部信息
        /// </summary>
        /// <param name="dict"></param>
        protected virtual void SetResponseHeader(Dictionary<string, string> dict)
        {

        }
        /// <summary>
        /// The caller's callback runs first, then the virtual hook, and both receive the same
        /// dictionary.
        /// </summary>
        private void SetResponseHeader(Dictionary<string, string> dict, Action<Dictionary<string, string>> responseHeaderAction)
        {
            if (responseHeaderAction != null)
            {
                responseHeaderAction(dict);
            }
            SetResponseHeader(dict);
        }

        public T QueryStrGetWebService<T>(string method, Dictionary<string, Object> dict = null,Action<string> actionUrl=null,Func<string, string> func = null, Action<Dictionary<string, string>> responseHeaderAction=null) where T : Json_ResposeBase,new()
        {
            return QueryStrGetWebService<T>(GetAddress(), method, dict, actionUrl,func, responseHeaderAction);
        }

        /// <summary>
        /// Only this GET overload falls back to CommonConst.ServiceAddress; the POST overloads pass
        /// address to HttpHelper unchanged.
        /// </summary>
        public T QueryStrGetWebService<T>(string address, string method, Dictionary<string, Object> dict = null, Action<string> actionUrl = null, Func<string, string> func = null, Action<Dictionary<string, string>> responseHeaderAction = null) where T : Json_ResposeBase, new()
        {
            // A null address falls back to the address the program was started with.
            return GetResult<T>(table => HttpHelper.QueryStrGetWebService(address ?? CommonConst.ServiceAddress, method, table, actionUrl, SetRequestHeader, (dictionary) =>
            {
                SetResponseHeader(dictionary, responseHeaderAction);
            }), func, dict);
        }

        public T QueryStrPostWebService<T>(string method, Dictionary<string, Object> dict = null, Func<string, string> func = null, Action<Dictionary<string, string>> responseHeaderAction = null) where T : Json_ResposeBase,new()
        {
            return QueryStrPostWebService<T>(GetAddress(), method, dict,func, responseHeaderAction);
        }

        public T QueryStrPostWebService<T>(string address, string method, Dictionary<string, Object> dict = null, Func<string, string> func = null, Action<Dictionary<string, string>> responseHeaderAction = null) where T : Json_ResposeBase, new()
        {
            return GetResult<T>(table => HttpHelper.QueryStrPostWebService(address, method, table, SetRequestHeader, (dictionary) =>
            {
                SetResponseHeader(dictionary, responseHeaderAction);
            }), func, dict);
        }


        public T QueryStrPostJsonWebService<T>(string method, string jsonStr, Dictionary<string, Object> dict = null,Func<string,string> func = null, Action<Dictionary<string,string>> responseHeaderAction = null) where T : Json_ResposeBase,new()
        {
            return QueryStrPostJsonWebService<T>(GetAddress(), method, jsonStr, dict, func, responseHeaderAction);
        }

        public T QueryStrPostJsonWebService<T>(string address, string method, string jsonStr, Dictionary<string, Object> dict = null, Func<string, string> func = null, Action<Dictionary<string, string>> responseHeaderAction = null) where T : Json_ResposeBase, new()
        {
            return GetResult<T>(table => HttpHelper.QueryStrPostJsonWebService(address, method, jsonStr, table, SetRequestHeader, (dictionary) =>
            {
                SetResponseHeader(dictionary, responseHeaderAction);
            }), func, dict);
        }

        /// <summary>
        /// A single attempt. Parameters are rebuilt on every call, func rewrites the raw body only
        /// when the request succeeded (not for a 401 body), and any Status other than 0 is logged
        /// with the raw text.
        /// </summary>
        private T GetResultOne<T>(Func<Hashtable, string> funGet, Func<string, string> func, Dictionary<string, object> dict) where T : Json_ResposeBase, new()
        {
            var table = GetParam(dict);

            var tuple = GetResult(funGet, table);
            var isWeaterSuccess = tuple.Item1;
            string Fresultstr = tuple.Item2;
            if (isWeaterSuccess && func != null)
                Fresultstr = func(Fresultstr);
            T result = Fresultstr.JsonDeserializeObject<T>();
            if (result.Status != 0)
            {
                LogHelper.Info(Fresultstr);
            }
            return result;
        }

        /// <summary>
        /// A 401 response does not throw here: its body is read and returned with false, so
        /// GetResultOne can deserialize it and GetResult&lt;T&gt; can detect an invalid token.
        /// Every other WebException is rethrown.
        /// </summary>
        private Tuple<bool, string> GetResult(Func<Hashtable, string> func, Hashtable table)
        {
            try
            {
                string Fresultstr = func(table);
                return new Tuple<bool, string>(true, Fresultstr);
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    var response = (HttpWebResponse)ex.Response;
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                        {
                            string resultStr = sr.ReadToEnd();
                            return new Tuple<bool, string>(false, resultStr);
                        }
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// After an invalid-token reply, the cache is cleared and the request repeated once; the
        /// retry's SetRequestHeader reads Token again, which now fetches a new token. A second
        /// invalid-token reply becomes a new T with Status -2 and the server's message.
        /// </summary>
        private T GetResult<T>(Func<Hashtable, string> funGet, Func<string, string> func, Dictionary<string, object> dict) where T : Json_ResposeBase, new()
        {
            try
            {
                var result = GetResultOne<T>(funGet, func, dict);
                if (result.GetIsInvalidToken())
                {
                    ClearToken();
                    result = GetResultOne<T>(funGet, func, dict);
                    string invlidTokenMsg;
                    if (result.GetIsInvalidToken(out invlidTokenMsg))
                    {
                        return new T
                        {
                            Message = invlidTokenMsg,
                            Status = -2
                        };
                    }
                }

                return result;
            }
            catch (WebException err)
            {
                // A WebException defaults to Status -1. If the server sent an error body that
                // parses as T, that object is returned with HttpStatus set to the response code.
                // Otherwise HttpStatus is set when a response exists, and the fixed
                // connection-failure message is used.
                var result = new T
                {
                    Status = -1
                };

                if (err.Response != null)
                {
                    var response = (HttpWebResponse)err.Response;
                    var errorInfo = GetErrorInfo(response);
                    LogHelper.Info(errorInfo);
                    if (!string.IsNullOrEmpty(errorInfo))
                    {
                        try
                        {
                            result = errorInfo.JsonDeserializeObject<T>();
                            result.HttpStatus = (int)response.StatusCode;
                            return result;
                        }
                        catch { }
                    }

                    result.HttpStatus = (int)response.StatusCode;
                }
                else
                {
                    LogHelper.Error(err);
                }

                result.Message = "连接服务器失败";
                return result;
            }
            catch (Exception err)
            {
                // Any other failure, including the missing-token exception from GetHeaderParam,
                // becomes Status -1 with the fixed network-error message.
                LogHelper.Error(err);
                return new T
                {
                    Message = "网络异常，请检查网络设置",
                    Status = -1
                };
            }

        }

        /// <summary>
        /// Base parameters go in first and caller entries after them, so the caller wins on a
        /// shared key: {"version": "V2"} replaces "V1.0".
        /// </summary>
        private Hashtable GetParam(Dictionary<string, object> dict)
        {
            var projTable = GetSubmitBaseParams();
            if (dict != null)
            {
                foreach (var item in dict)
                {
                    projTable[item.Key] = item.Value;
                }
            }

            return projTable;
        }


        /// <summary>
        /// Passes an empty URL so that reading an error body does not fire HttpHelper's
        /// UpdateResponseAction.
        /// </summary>
        private static string GetErrorInfo(HttpWebResponse response)
        {
            return HttpHelper.ReadStringResponse(response, "");
        }
    }
}
