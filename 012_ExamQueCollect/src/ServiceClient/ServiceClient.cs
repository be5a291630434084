/*
 * Concrete client that gets its access token from a ServiceClientLongToken built from the address
 * and the long token. It takes a new token from any authorization response header and adds the
 * user id as loginName to each request's base parameters.
 */
using System.Collections;
using System.Collections.Generic;

namespace ExamQueCollect.ServiceClient
{
    public class ServiceClient : AbstractService
    {
        private readonly string _userId;
        private readonly ServiceClientLongToken _longToken;
        public ServiceClient(string address,string userId,string longToken) 
            : base(address)
        {
            _userId = userId;
            _longToken = new ServiceClientLongToken(address,longToken);
        }

        public string GetLongToken()
        {
            return _longToken.GetLongToken();
        }

        protected override string GetTokenResult()
        {
            return _longToken.GetToken();
        }

        protected override void SetResponseHeader(Dictionary<string, string> dict)
        {
            base.SetResponseHeader(dict);
            SetToken(dict);
        }

        /// <summary>
        /// An authorization header in any letter case overwrites the cached token; an empty value
        /// leaves the cache empty, so the next Token read fetches again.
        /// </summary>
        private void SetToken(Dictionary<string, string> dict)
        {
            string token;
            if (!dict.TryGetToken(out token))
            {
                return;
            }
            _accessToken = token;
        }

        /// <summary>
        /// Caller parameters merged later in GetParam can still replace loginName.
        /// </summary>
        public override Hashtable GetSubmitBaseParams()
        {
            var table = base.GetSubmitBaseParams() ?? new Hashtable();
            table["loginName"] = _userId;
            return table;
        }
    }
}
