using System.Collections.Generic;
using CommonJson;
using Newtonsoft.Json.Linq;
using WelriLix.PlainObject.Common;

namespace WelriLix.Services.Helper
{
    /// <summary>
    /// Exchanges the long-lived token for an access token. The long token travels in the body, so
    /// no Authorization header is sent.
    /// </summary>
    public class ServiceClientLongToken : AbstractService
    {
        private readonly string _longToken;

        public ServiceClientLongToken(string address, string longToken)
            : base(address)
        {
            _longToken = longToken;
        }

        protected override string GetTokenResult()
        {
            return string.Empty;
        }

        public override Dictionary<string, string> GetHeaderParam()
        {
            return new Dictionary<string, string>();
        }

        public string GetLongToken()
        {
            return _longToken;
        }

        /// <summary>
        /// The access token comes back in the Authorization header of the reply; empty on failure.
        /// </summary>
        public string GetToken()
        {
            if (string.IsNullOrEmpty(_longToken))
            {
                return string.Empty;
            }
            var jo = new JObject();
            jo["token"] = _longToken;
            string token = null;
            var result = QueryStrPostJsonWebService<Json_ResposeResultBase<object>>("identification/long-token", jo.JsonSerializeObject(), null, null, dict =>
            {
                dict.TryGetToken(out token);
            });
            if (result.GetIsSuccess())
            {
                return token ?? string.Empty;
            }
            return string.Empty;
        }
    }
}
