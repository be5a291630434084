/*
 * V8Service is a single shared client for an external web service. It builds request URLs from
 * format templates supplied to Init, so Init must run before the other methods. GetAccessToken
 * fetches a token and caches it for its reported lifetime. OpenPage, SetMessageRead and
 * GetAppcenterData each call it first and then read the cached accessToken field, not its return
 * value.
 */
using System;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelriLix.Common;
using WelriLix.Common.Http;
using WelriLix.PlainObject.Enum;
using WelriLix.Common.Receive.msginfo;
namespace WelriLix.agsXMPPNet.Third
{
    public class V8Service
    {
        private string strGetAccessTokenReqUrl;
        private string strOpenPageReqUrl;
        private string strAppcenterReqUrl;
        //jump Backlog url
        private string strJumpBacklogUrl;

        /// <summary>
        /// These three fields are the token cache: the token, its lifetime in seconds, and when it
        /// was fetched.
        /// </summary>
        private string accessToken;
        private int expires_in;
        private DateTime firstVisitedDate; //首次成功获取的时间

        private string strResourceUploadToolUrl;
        public string ResourceUploadToolUrl
        {
            get { return strResourceUploadToolUrl; }
        }

        #region Singleton

        /// <summary>
        /// Created when the class is initialized, so Instance returns this same object on every
        /// call.
        /// </summary>
        private static V8Service Thisobj = new V8Service();

        public static V8Service Instance
        {
            get
            {
                if (Thisobj == null)
                {
                    Thisobj = new V8Service();
                }
                return Thisobj;
            }
        }

        #endregion

        public string ThirdUrl { get; set; }

        /// <summary>
        /// Template placeholders, as filled below: openurl takes {0} token, {1} user number, {2}
        /// encoded target url, {3} 0, {4} terminal number; appcenter takes {0} token, {1} user
        /// number, {2} 0.
        /// </summary>
        public void Init(string thirdUrl, string v8gettoken, string openurl, string appcenter,string backlogStr,string resourceUploadToolUrl)
        {
            ThirdUrl = thirdUrl;

            strOpenPageReqUrl = openurl;
            strGetAccessTokenReqUrl = v8gettoken;
            strAppcenterReqUrl = appcenter;

            strJumpBacklogUrl = backlogStr;
            strResourceUploadToolUrl = resourceUploadToolUrl;
        }

        public string GetAccessToken()
        {
            // Without a configured token URL, no request is made and null is returned.
            if (strGetAccessTokenReqUrl == null) return null;

            try
            {
                // Elapsed whole seconds since the last fetch. For example, with expires_in 7200
                // and a fetch 100 s ago, 100 < 7200 and the cached token is reused. Before any
                // fetch, accessToken is null, which forces a request.
                long lexpires = (DateTime.Now.Ticks - firstVisitedDate.Ticks) / TimeSpan.TicksPerSecond;
                if (lexpires < expires_in && accessToken != null)
                {
                    return accessToken;
                }
                else
                {
                    string str = HttpHelper.HttpGet(strGetAccessTokenReqUrl);
                    JObject jsonDe = JObject.Parse(str);
                    // A missing key or bad JSON throws. The catch then logs, and the previous
                    // token, possibly expired or null, is returned.
                    accessToken = jsonDe["access_token"].ToString();
                    expires_in = int.Parse(jsonDe["expires_in"].ToString());
                    firstVisitedDate = DateTime.Now;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("GetAccessToken Error##" + e.ToString());
                LogHelper.SaveLogInfo(this.GetType(), "#从V8获取Token失败#", LogHelper.LogLevel.Error);
            }

            return accessToken;
        }

        public void OpenPage(string url, string usrno, SourceTerminalType sourceTerminal)
        {
            if (strOpenPageReqUrl == null) return;

            string urlStr = "";
            try
            {
                // If the refresh failed and the field is still null, string.Format inserts an
                // empty string for the token.
                GetAccessToken();
                string encUrl = HttpUtility.UrlEncode(url);
                urlStr = string.Format(strOpenPageReqUrl, accessToken, usrno, encUrl, 0, (int)sourceTerminal);
                // Hands the formatted URL to the operating system to open.
                System.Diagnostics.Process.Start(urlStr);
            }
            catch (Exception)
            {
                // Logs the unformatted template, not the URL that was attempted.
                LogHelper.SaveLogInfo(this.GetType(), "#打开页面失败#url->" + url + " ,formatUrl->" + strOpenPageReqUrl, LogHelper.LogLevel.Error);
            }
        }

        /// <summary>
        /// 用跳转的方式打开待办
        /// </summary>
        /// <param name="model"></param>
        public void SetMessageRead(ThirdReadDataModel model)
        {
            GetAccessToken();
            if (string.IsNullOrEmpty(accessToken))
            {
                LogHelper.WriteLog(this.GetType(), "获取token失败");
                return;
            }

            string temp = this.ThirdUrl;
            if (!temp.EndsWith("/"))
            {
                temp += "/";
            }

            string urlStr = "{0}third/msg/changeMessageStatus.htm?access_token={1}&content={2}";
            // The model is serialized to JSON and URL-encoded into the content query parameter.
            string fromdUrl = string.Format(urlStr, temp, accessToken, HttpUtility.UrlEncode(JsonConvert.SerializeObject(model)));
            Console.WriteLine(temp + "third/msg/changeMessageStatus.htm");
            // The response is ignored, so the caller cannot tell whether the status change
            // succeeded.
            HttpHelper.HttpGet(fromdUrl);
        }

        public string GetAppcenterData(string usno)
        {
            GetAccessToken();
            if (string.IsNullOrEmpty(accessToken))
            {
                // Unlike SetMessageRead, which only logs and returns, a missing token here throws
                // to the caller.
                throw new Exception("获取V8加密信息失败！");
            }

            string fromdUrl = string.Format(strAppcenterReqUrl, accessToken, usno, 0);
            // Returns the raw response body unparsed.
            string str = HttpHelper.HttpGet(fromdUrl);
            return str;
        }

    }
}
