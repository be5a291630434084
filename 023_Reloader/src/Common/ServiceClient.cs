/*
 * CommonToken requests a token by posting JSON to "auth/token.htm". The JSON carries an access
 * key, a hyphen-free GUID nonce, a UTC millisecond timestamp, and a Base64 HMAC-SHA1 signature
 * over those values. ServiceClient gets its token from a ServiceClientLongToken, which trades a
 * long token at "identification/long-token" and reads the new token from the response headers.
 * ServiceClient then replaces its access token whenever a later response header carries one. The
 * long-token client sends no access token and no extra headers. It also strips "/drareren" from
 * the address and adds client=pc-message to the submitted parameters.
 */
#region

using CommonJson;

using Newtonsoft.Json.Linq;

using Reloader.JsonModel;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WelriLix.Common.Http;

#endregion

namespace Reloader.Common
{
    public static class CommonToken
    {
        private const string _accessKey = "ACCESS_KEY_PLACEHOLDER";
        private const string _accessSecret = "ACCESS_SECRET_PLACEHOLDER";

        public static Task<string> GetTokenAsync(string address)
        {
            // The blocking GetToken call is moved onto a thread-pool task so callers can await it.
            return Task.Factory.StartNew(() => { return CommonToken.GetToken(address); });
        }

        public static string GetToken(string address)
        {
            var timestamp = GetNowTimestamp();
            // The "N" format gives 32 hex digits without hyphens. A fresh nonce makes every
            // signature differ even within the same millisecond.
            var nonce = Guid.NewGuid().ToString("N");

            // The timestamp is sent as a string, but it has the same digits as the long value that
            // was signed, so the server can rebuild the signed text.
            var jobj = new JObject
            {
                ["accessKey"] = _accessKey,
                ["nonce"] = nonce,
                ["sign"] = GetSign(timestamp, nonce, _accessKey, _accessSecret),
                ["timestamp"] = timestamp.ToString(),
            };
            var jsonParam = jobj.ToString();
            var requestStr = "auth/token.htm";
            // No extra headers, no request customizer and no response-header callback are passed.
            // The raw response text is returned as the token result.
            return HttpHelper.QueryStrPostJsonWebService(address, requestStr, jsonParam,
                (Hashtable)null, (Action<HttpWebRequest>)null, (Action<Dictionary<string, string>>)null);
        }

        /// <summary>
        /// 签名方法
        /// 
        /// JS:
        /// const hash = crypto.createHmac('sha1', accessSecret)
        //.update(`accessKey=${accessKey}&nonce=${nonce}&timestamp=${timeStamp}`)
        //.digest('base64')
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <param name="nonce"></param>
        /// <param name="accessKey"></param>
        /// <param name="accessSecret"></param>
        /// <returns></returns>
        public static string GetSign(long timeStamp, string nonce, string accessKey, string accessSecret)
        {
            // The signed text must keep this exact key order and format, e.g.
            // "accessKey=K&nonce=N&timestamp=T". Any change produces a different HMAC and the
            // signature no longer matches.
            return HmacSHA1($"accessKey={accessKey}&nonce={nonce}&timestamp={timeStamp}", accessSecret);
        }

        private static string HmacSHA1(string str, string secret)
        {
            var hmac = new HMACSHA1();
            // Both the secret and the signed text are encoded as UTF-8. The digest is returned as
            // Base64.
            hmac.Key = Encoding.UTF8.GetBytes(secret);
            byte[] buffer = Encoding.UTF8.GetBytes(str);
            return Convert.ToBase64String(hmac.ComputeHash(buffer));
        }

        private static long GetNowTimestamp()
        {
            return GetTimestamp(DateTime.Now);
        }

        /// <summary>
        /// 获取时间戳（毫秒）
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private static long GetTimestamp(DateTime time)
        {
            var dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // DateTime.Now has local kind, so it is converted to UTC before subtracting the epoch.
            // For example, 1970-01-01 00:00:01.5 UTC gives 1500.
            var timeStart = time.ToUniversalTime();

            var timeSpan = timeStart.Subtract(dtStart).TotalMilliseconds;
            // The cast truncates any fractional milliseconds.
            return (long)timeSpan;
        }
    }

    public class ServiceClient : AbstractService
    {
        private readonly ServiceClientLongToken _longToken;

        public ServiceClient(string address, string longToken) : base(address)
        {
            _longToken = new ServiceClientLongToken(address, longToken);
        }

        protected override string GetTokenResult()
        {
            // Instead of a direct token request, the token comes from the long-token exchange.
            return _longToken.GetToken();
        }

        protected override void SetResponseHeader(Dictionary<string, string> dict)
        {
            // Base handling runs first, then any token in the headers is captured.
            base.SetResponseHeader(dict);
            SetToken(dict);
        }


        private void SetToken(Dictionary<string, string> dict)
        {
            string token;
            // The stored token is replaced only when the headers contain one. Otherwise the
            // previous access token is kept.
            if (JsonResponseEx.TryGetToken(dict, out token))
            {
                _accessToken = token;
            }
        }
    }

    public class ServiceClientLongToken : AbstractService
    {
        private readonly string _longToken;

        public ServiceClientLongToken(string address, string longToken) : base(address)
        {
            _longToken = longToken;
        }

        /// <summary>
        /// The long-token exchange itself is sent without an access token.
        /// </summary>
        protected override string GetTokenResult()
        {
            return string.Empty;
        }

        public override Dictionary<string, string> GetHeaderParam()
        {
            return new Dictionary<string, string>();
        }

        public override string GetAddress()
        {
            var address = base.GetAddress();
            if (string.IsNullOrEmpty(address))
            {
                // A null or empty address is returned as is, because Regex.Replace rejects null
                // input.
                return address;
            }
            // Removes "/drareren" wherever it appears in the address, ignoring case, so the
            // long-token exchange is sent without that path segment.
            address = Regex.Replace(address, "/drareren", "", RegexOptions.IgnoreCase);
            return address;
        }

        public override Hashtable GetSubmitBaseParams()
        {
            // A null base result is replaced by a new table, so the client key can always be
            // added.
            var submitParam = (base.GetSubmitBaseParams() as Hashtable) ?? new Hashtable();
            submitParam["client"] = "pc-message";
            return submitParam;
        }

        public string GetToken()
        {
            var jobj = new JObject();
            jobj["token"] = (_longToken);
            string token = null;
            if (JsonResponseEx.GetIsSuccess(
                    QueryStrPostJsonWebService<Json_ResposeResultBase<object>>("identification/long-token",
                        jobj.JsonSerializeObject(), null, null, dict => { JsonResponseEx.TryGetToken(dict, out token); }),
                    1))
            {
                return token;
            }

            // An empty string is returned when the exchange is not successful.
            return string.Empty;
        }
    }
}
