/*
 * Lets the client authenticate with a long-lived token it was given at construction. It supplies
 * no token result and no extra headers of its own, strips a path segment from the base address,
 * and tags submitted parameters with a fixed client marker. GetToken trades the long token for a
 * token by posting it as JSON to an identification endpoint.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuaneVan;
using ExamQueCollect.Model;
using CommonJson;
using ExamQueCollect.Common;
using System;

namespace ExamQueCollect.ServiceClient
{
    public class ServiceClientLongToken : AbstractService
    {
        private readonly string _longToken;

        public ServiceClientLongToken(string address, string longToken)
            : base(address)
        {
            _longToken = longToken;
        }

        /// <summary>
        /// Supplies no token here; the long token is only used through GetToken.
        /// </summary>
        protected override string GetTokenResult()
        {
            return string.Empty;
        }

        public override Dictionary<string, string> GetHeaderParam()

        {
            var headerParam = new Dictionary<string, string>();


            return headerParam;
        }

        public override string GetAddress()
        {
            var address = base.GetAddress();
            if (string.IsNullOrEmpty(address))
            {
                return address;
            }
            // Drops every occurrence of the segment, in any letter case and anywhere in the
            // address, not just a leading or trailing one, so "/Drareren/api" becomes "/api".
            address = System.Text.RegularExpressions.Regex.Replace(address, "/drareren", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return address;
        }

        public override Hashtable GetSubmitBaseParams()
        {
            // The base parameters may be null, so a new table is used then; assigning "client"
            // replaces any value the base already set.
            var ht = base.GetSubmitBaseParams() ?? new Hashtable();
            ht["client"] = "pc-message";
            return ht;
        }

        public string GetLongToken()
        {
            return _longToken;
        }

        public string GetToken()
        {
            var jo = new JObject();
            jo["token"] = _longToken;
            string token=null;
            // Only TryGetToken in the callback sets token, so a success reply without one returns
            // null, while a failed reply returns String.Empty.
            if (JsonResponseEx.GetIsSuccess(
                 QueryStrPostJsonWebService<Json_ResposeResultBase<object>>(
                    "identification/long-token", jo.JsonSerializeObject(), null, null, dict =>
                    {
                        JsonResponseEx.TryGetToken(dict, out token);
                    })))
	    {
                return token;
	    }
	    else
	    return String.Empty;
        }
    }
}
