/*
 * Wraps HTTP calls made through HttpHelper so that each request carries an Authorization header
 * built from a token that is fetched on first use and then cached. Each response body is
 * deserialized into a Json_ResposeBase subclass. The public Query* overloads pass a request lambda
 * to GetResult<T>, which merges the base parameters with the caller's dictionary, sends the
 * request, optionally transforms the body and deserializes it. When the model reports an invalid
 * token, the cached token is cleared and the request is sent once more, so SetRequestHeader
 * fetches a new token. Failures come back as models with Status -1 instead of as exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using CommonJson;
using Reloader.JsonModel;
using WelriLix.Common.Http;


namespace Reloader.Common
{
  public abstract class AbstractService
  {
    /// <summary>
    /// Cached token; when it is null or empty, the next Token read calls GetTokenResult.
    /// </summary>
    protected string _accessToken;
    protected string _address;

    public AbstractService(string address)
    {
      this._address = address;
    }

    /// <summary>
    /// Subclasses implement this to obtain a fresh token; a null or empty result is not cached, so
    /// the next read tries again.
    /// </summary>
    protected abstract string GetTokenResult();

    public string GetInitAddress()
    {
      return this._address;
    }

    /// <summary>
    /// Address used by the overloads that take no address argument; subclasses may override it,
    /// while GetInitAddress keeps returning the value passed to the constructor.
    /// </summary>
    public virtual string GetAddress()
    {
      return this._address;
    }

    public string Token
    {
      get { return GetToken(); }
    }

    /// <summary>
    /// Returns the cached token if there is one; otherwise it asks GetTokenResult and caches only a
    /// non-empty result, and it never returns null.
    /// </summary>
    private string GetToken()
    {
      string token = this._accessToken;
      if (string.IsNullOrEmpty(token))
      {
        token = GetTokenResult();
        if (!string.IsNullOrEmpty(token))
        {
            this._accessToken = token;
        }
      }
      return token ?? string.Empty;
    }

    /// <summary>
    /// Forces the next Token read to fetch a new token; GetResult&lt;T&gt; calls this before its
    /// single retry.
    /// </summary>
    public void ClearToken()
    {
      this._accessToken = string.Empty;
    }

    private static readonly string _version = "V1.0";
    /// <summary>
    /// The base implementation builds a new table on each call, so GetParam can add the caller's
    /// keys without changing shared state.
    /// </summary>
    public virtual Hashtable GetSubmitBaseParams()
    {
      var hashtable = new Hashtable {{"version", _version}};
      return hashtable;
    }

    /// <summary>
    /// Throws when no token can be obtained instead of returning a header with an empty value.
    /// </summary>
    public virtual Dictionary<string, string> GetHeaderParam()
    {
      string token = this.Token;
      if (string.IsNullOrEmpty(token))
      {
        throw new System.ArgumentNullException("获取token失败");
      }
      return new Dictionary<string, string> { { "Authorization", token } };
    }

    /// <summary>
    /// Passed to HttpHelper as the request callback; it reads Token through GetHeaderParam on every
    /// call, so after ClearToken the retried request picks up a new token.
    /// </summary>
    public void SetRequestHeader(HttpWebRequest request)
    {
      var dicHeadrs = this.GetHeaderParam();
      if (dicHeadrs == null)
      {
        return;
      }
      foreach (var item in dicHeadrs)
      {
        request.Headers[item.Key] = item.Value;
      }
    }

    /// <summary>
    /// Hook that lets subclasses inspect response headers; it does nothing by default.
    /// </summary>
    protected virtual void SetResponseHeader(Dictionary<string, string> dict)
    { }
    /// <summary>
    /// Runs the caller's per-request callback first, then the overridable hook.
    /// </summary>
    private void SetResponseHeader(Dictionary<string ,string> dict, System.Action<Dictionary<string, string>> responseHeaderAction)
    {
      if(responseHeaderAction != null)
      {
        responseHeaderAction(dict);
      }
      SetResponseHeader(dict);
    }
    public T QueryStrGetWebService<T>(string method, Dictionary<string, object> dict = null, System.Action<string> actionUrl = null, System.Func<string, string> func = null, System.Action<Dictionary<string, string>> responseHeaderAction = null) 
      where T : Json_ResposeBase, new()
    {
      return QueryStrGetWebService<T>(this.GetAddress(), method, dict, actionUrl, func, responseHeaderAction);
    }
    public T QueryStrGetWebService<T>(string address, string method, Dictionary<string, object> dict = null, System.Action<string> actionUrl = null, System.Func<string, string> func = null, System.Action<Dictionary<string, string>> responseHeaderAction = null)
      where T : Json_ResposeBase, new()
    {
      // Only the GET overload falls back to a built-in default when the address is null; the POST
      // overloads pass the address through unchanged.
      return GetResult<T>(table => HttpHelper.QueryStrGetWebService(address ?? "http://203.0.113.20:801/", method, table, actionUrl, SetRequestHeader,
                                                                    dictionary => SetResponseHeader(dictionary, responseHeaderAction)), func, dict);
    }

    public T QueryStrPostWebService<T>(string method, Dictionary<string, object> dict = null, System.Func<string, string> func = null, System.Action<Dictionary<string, string>> responseHeaderAction = null)
      where T : Json_ResposeBase, new()
    {
      return QueryStrPostWebService<T>(this.GetAddress(), method, dict, func, responseHeaderAction);
    }
    public T QueryStrPostWebService<T>(string address, string method, Dictionary<string, object> dict = null, System.Func<string, string> func = null, System.Action<Dictionary<string, string>> responseHeaderAction = null)
      where T : Json_ResposeBase, new()
    {
      return GetResult<T>(table => HttpHelper.QueryStrPostWebService(address, method, table, SetRequestHeader,
                  dictionary => SetResponseHeader(dictionary, responseHeaderAction)), func, dict);
    }

    public T QueryStrPostJsonWebService<T>(string method, string jsonStr, Dictionary<string, object> dict = null,
                                          System.Func<string, string> func = null, System.Action<Dictionary<string, string>> responseHeaderAction = null)
      where T : Json_ResposeBase, new()
    {
      return QueryStrPostJsonWebService<T>(this.GetAddress(), method, jsonStr, dict, func, responseHeaderAction);
    }
    public T QueryStrPostJsonWebService<T>(string address, string method, string jsonStr, Dictionary<string, object> dict = null,
                                           System.Func<string, string> func = null, System.Action<Dictionary<string, string>> responseHeaderAction = null)
      where T : Json_ResposeBase, new()
    {
      return GetResult<T>(table => HttpHelper.QueryStrPostJsonWebService(address, method, jsonStr, table, SetRequestHeader,
                    dictionary => SetResponseHeader(dictionary, responseHeaderAction)), func, dict);
    }

    T GetResultOne<T>(System.Func<Hashtable, string> funGet, System.Func<string, string> func,
                            Dictionary<string, object> dict)
      where T : Json_ResposeBase, new()
    {
      // Keys from the caller overwrite the base keys, including version.
      var table = GetParam(dict);
      var tp = GetResult(funGet, table);
      bool isOk = tp.Item1;
      var result = tp.Item2;
      // The transform runs only on a successful body; a 401 body returned by GetResult is
      // deserialized as received.
      if (isOk && func != null)
      {
        result = func(result);
      }
      var model = result.JsonDeserializeObject<T>();
      // The raw body is logged whenever Status is non-zero.
      if (model.Status != 0)
      {
        LogHelper.Info(result);
      }
      return model;
    }

    /// <summary>
    /// Returns (true, body) on success. For a WebException with a 401 Unauthorized response, it
    /// returns (false, error body) so the caller can deserialize that body and detect the invalid
    /// token. Any other WebException is rethrown to the catch in GetResult&lt;T&gt;.
    /// </summary>
    Tuple<bool, string> GetResult(System.Func<Hashtable, string> func, Hashtable table)
    {
      try
      {
        string result = func(table);
        return new Tuple<bool, string>(true, result);
      }
      catch (System.Net.WebException ex)
      {
        if (ex.Response != null)
        {
          var response = (HttpWebResponse)ex.Response;
          if (response.StatusCode == HttpStatusCode.Unauthorized)
          {
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
              //token 失效
              string html = reader.ReadToEnd();
              return new Tuple<bool, string>(false, html);
            }
          }
        }
        throw;
      }
    }
    /// <summary>
    /// 获取返回结果
    /// </summary>
    T GetResult<T>(System.Func<Hashtable, string> funGet, System.Func<string, string> func,
                            Dictionary<string, object> dict)
      where T : Json_ResposeBase, new()
    {
      try
      {
        var rt = GetResultOne<T>(funGet, func, dict);
        //若是token失效，则重新获取token并再次尝试
        if (rt.GetIsInvalidToken())
        {
          //清除Token
          this.ClearToken();            
          // There is only one retry; if the token is still reported invalid, a new model with
          // Status -2 and the reported message replaces the response.
          rt = GetResultOne<T>(funGet, func, dict);
          string msg;
          if (rt.GetIsInvalidToken(out msg))
          {
            var model = new T() { Message = msg, Status = -2 };
            return model;
          }
        }
        return rt;
      }
      catch (WebException ex)
      {
        // Status -1 marks a failure. If the error body deserializes, that model is returned with
        // HttpStatus set and keeps its own Message. Otherwise HttpStatus is set on this model and
        // a fixed message is added. Example: a 500 response with an empty body yields Status -1,
        // HttpStatus 500 and the fixed message.
        var errorModel = new T() { Status = -1 };
        if (ex.Response != null)
        {
          var response = (HttpWebResponse)ex.Response;

          string result = GetErrorInfo(response);
          LogHelper.Info(result);
          if (!string.IsNullOrEmpty(result))
          {
            try
            {
              errorModel = result.JsonDeserializeObject<T>();
              errorModel.HttpStatus = (int)response.StatusCode;
              return errorModel;
            }
            catch
            {
            }
          }
          errorModel.HttpStatus = (int)response.StatusCode;
        }
        else
        {
          // A WebException with no response, such as a failed connection, is logged in full.
          LogHelper.Error(ex);
        }
        errorModel.Message = "连接服务器失败";
        return errorModel;
      }
      catch (System.Exception ex)
      {
        // Any exception other than WebException is logged and becomes a Status -1 model with a
        // fixed message.
        LogHelper.Error(ex);
        var errorModel = new T
        {
          Message = "网络异常，请检查网络设置",
          Status = -1
        };
        return errorModel;
      }

    }

    /// <summary>
    /// Starts from GetSubmitBaseParams and overlays the caller's entries; a null dict yields only
    /// the base parameters.
    /// </summary>
    private Hashtable GetParam(Dictionary<string, object> dict)
    {
      var table = GetSubmitBaseParams();
      if (dict != null)
      {
        foreach (var item in dict)
        {
          table[item.Key] = item.Value;
        }
      }
      return table;
    }

    private static string GetErrorInfo(HttpWebResponse response)
    {
      var info = HttpHelper.ReadStringResponse(response, "");
      return info;
    }
  }
}
