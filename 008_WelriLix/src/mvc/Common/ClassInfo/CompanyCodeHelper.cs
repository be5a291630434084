/*
 * Gets a company code and login endpoint from a server base URL in two HTTP GETs: a password-grant
 * token request, then a version query that carries the returned access_token. The JSON reply is
 * deserialized, and SetLoginAddress fills LoginIp and LoginPort before the object is handed back.
 * The ref argument is assigned only on success, and every failure returns false.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelriLix.Common.Http;

namespace WelriLix.mvc.Common.ClassInfo
{
    public class CompanyCodeHelper
    {
        public bool GetCompanyCode(string url, ref PlainObject.MvcModel.CompanyCodeInfo companyCodeInfo)
        {
            if (string.IsNullOrEmpty(url))
            { return false; }

            try
            {
                if (url.Last() != '/')
                {
                    url += "/";
                }
                var queryTokrn = string.Format(@"{0}oauth/token.htm?grant_type=password&client_id=YOUR_CLIENT_ID&client_secret=YOUR_CLIENT_SECRET", url);

                WelriLix.Common.LogHelper.WriteLog("获取token url：\r\n" + url + "oauth/token.htm");
                var resultToken = HttpHelper.HttpGet(queryTokrn, 30000);
                WelriLix.Common.LogHelper.WriteLog(this.GetType(), "获取token结果：" + (string.IsNullOrEmpty(resultToken) ? "empty" : "received"));
                if (string.IsNullOrEmpty(resultToken))
                { return false; }

                // If the reply has no access_token, the indexer yields null and ToString throws,
                // which the catch turns into false.
                string token = JObject.Parse(resultToken)["access_token"].ToString();
                var queryCodeUrl = string.Format(@"{0}third/version/getCurVersion.htm?access_token={1}", url, token);

                WelriLix.Common.LogHelper.WriteLog(this.GetType(), "获取code url：\r\n" + url + "third/version/getCurVersion.htm");
                var resultCode = HttpHelper.HttpGet(queryCodeUrl, 30000);
                WelriLix.Common.LogHelper.WriteLog(this.GetType(), "获取code url结果：\r\n" + resultCode);
                if (string.IsNullOrEmpty(resultCode))
                { return false; }
                var jsonModel=JsonConvert.DeserializeObject<PlainObject.MvcModel.JsonCompanyCodeInfo>(resultCode);
                if (jsonModel == null || jsonModel.CompanyCodeInfo == null)
                {
                    return false;
                }
                var codeInfo = jsonModel.CompanyCodeInfo;
                // SetLoginAddress changes codeInfo in place and fails only when LoginAddress is
                // empty.
                if (!this.SetLoginAddress(codeInfo))
                {
                    WelriLix.Common.LogHelper.WriteLog("获取openfire登录地址失败：" + codeInfo.LoginAddress);
                    return false;
                }
                if (string.IsNullOrEmpty(codeInfo.CompanyCode))
                {
                    WelriLix.Common.LogHelper.WriteLog("获取公司code为空：" + codeInfo.CompanyCode);
                    return false;
                }
                
                companyCodeInfo = codeInfo;
                return true;
            }
            catch (Exception ex)
            {
                WelriLix.Common.LogHelper.WriteLog("获取公司code失败", ex);
                return false;
            }
        }

        private  bool SetLoginAddress(PlainObject.MvcModel.CompanyCodeInfo codeInfo)
        {
            if (string.IsNullOrEmpty(codeInfo.LoginAddress))
            {
                return false;
            }
            string ip = string.Empty;
            int port = 80;
            var connect = codeInfo.LoginAddress.Split(new char[]{':' });
            ip = connect[0];
            if (connect.Length > 1)
            {
                // A non-numeric port such as "host:abc" leaves port at 0, not 80, because TryParse
                // writes 0 when it fails.
                int.TryParse(connect[1], out port);
            }
            codeInfo.LoginIp = ip;
            codeInfo.LoginPort = port; 
            return true;
        }
    }
}
