using System;
using System.Collections.Generic;
using CommonJson;
using WelriLix.Common;
using WelriLix.Common.Http;
using WelriLix.Services.Helper;

namespace WelriLix.Services
{
    /// <summary>
    /// The logged-in user's client. Its token comes from the login (and is renewed from the long
    /// token), or, in the older flow, from the password grant; an Authorization header in any reply
    /// replaces the cached token.
    /// </summary>
    public class ServiceClient : AbstractService
    {
        private readonly ServiceClientLongToken _longToken;
        private readonly string _userNo;
        private readonly string _password;

        /// <summary>
        /// 通过登录客户端、登录返回的token和长效token创建
        /// </summary>
        public ServiceClient(AbstractService clientLogin, string token, string longToken)
            : base(clientLogin.GetInitAddress())
        {
            _accessToken = token;
            _longToken = new ServiceClientLongToken(clientLogin.GetInitAddress(), longToken);
        }

        /// <summary>
        /// 通过用户名和密码获取token（老版本的登录方式）
        /// </summary>
        public ServiceClient(string address, string userNo, string password)
            : base(address)
        {
            _userNo = userNo;
            _password = password;
        }

        public string GetLongToken()
        {
            return _longToken?.GetLongToken();
        }

        protected override string GetTokenResult()
        {
            if (_longToken != null)
            {
                return _longToken.GetToken();
            }
            return GetPasswordToken();
        }

        /// <summary>
        /// oauth/token.htm with the password grant; the reply is a JsonAccessToken.
        /// </summary>
        private string GetPasswordToken()
        {
            if (string.IsNullOrEmpty(_address))
            {
                return string.Empty;
            }
            try
            {
                var table = new System.Collections.Hashtable
                {
                    { "grant_type", "password" },
                    { "username", _userNo },
                    { "password", _password }
                };
                var result = HttpHelper.QueryStrGetWebService(_address, "oauth/token.htm", table);
                var accessToken = result.JsonDeserializeObject<JsonAccessToken>();
                return accessToken?.Token ?? string.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.Error("获取Token失败", ex);
                return string.Empty;
            }
        }

        protected override void SetResponseHeader(Dictionary<string, string> dict)
        {
            base.SetResponseHeader(dict);
            if (dict.TryGetToken(out var token) && !string.IsNullOrEmpty(token))
            {
                _accessToken = token;
            }
        }
    }
}
