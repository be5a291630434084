/*
 * Client for the meeting service's HTTP API. It gets an access token and caches it, then uses it
 * to register users, create, start and stop meetings, fetch app configuration and signatures, and
 * upload files. Each request appends a path to Meeting_Live_Address and goes through
 * QueryStrPostWebService (form parameters) or QueryStrPostJsonWebService (JSON body). Both feed
 * into GetResult, which deserializes the response and maps errors. GetBaseParam asks GetToken for
 * the token held in _token, so every authenticated call shares that cached token and may cause it
 * to be refreshed. Failures come back as response objects with Status -1, unless a caller turns a
 * non-200 status into an exception.
 */
using CommonJson;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using WelriLix.Common;
using WelriLix.Common.Http;
using WelriLix.PlainObject.Common;

namespace CenterMeetingLibrary
{
    /// <summary> 云中会议帮助类 </summary>
    public class CenterMeetingHelper
    {
        #region PrivateField

        /// <summary>
        /// Account code from the constructor. It is sent in the token request, hashed into that
        /// request's sign, and prefixed to the customer field of created meetings.
        /// </summary>
        private string _code;
        /// <summary>
        /// Cached token. It stays null until the first authenticated call, and GetToken replaces it
        /// once it ages out.
        /// </summary>
        private Json_Token _token;

        private string _tokenType
        {
            get
            {
                return "DRAREREN";
            }
        }
        /// <summary>
        /// Put in front of _code before hashing to form the sign field of the token request.
        /// </summary>
        private string _key
        {
            get
            {
                return "YOUR_SIGN_KEY";
            }
        }

        #endregion

        /// <summary> 云中会议服务地址（以 / 结尾） </summary>
        public String Meeting_Live_Address { get; set; } = "http://live.meeting.example/live/";

        public CenterMeetingHelper(string code)
        {
            _code = code;
        }

        /// <summary>
        /// Sends the credentials as a JSON body, with the token as a parameter. Returns true only
        /// for status 200; any other status, or a logged exception, gives false.
        /// </summary>
        public bool RegistUser(string userName,string password)
        {
            try
            {
                JObject jObject = new JObject();
                jObject["username"] = userName;
                jObject["password"] = password;

                var result =QueryStrPostJsonWebService<Json_ResposeResultDefault>("im/api/v1/register", GetBaseParam(), jObject.ToString());
                return result.Status == 200;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("", ex);
                return false;
            }
        }

        /// <summary>
        /// The customer field joins the account code and codeName with a colon. For example, code
        /// A1 and codeName room7 give A1:room7. The response is thrown away, so a failure shows
        /// only in the log GetResult writes.
        /// </summary>
        public void CreateMeeting(string meetingId,string subject,string codeName,string roomNo)
        {
            JObject post = new JObject();
            post["meetingId"] = meetingId;
            post["name"] = subject;
            post["customer"] = $"{_code}:{codeName}";
            post["terminal"] = "01:PCMessage";
            post["roomNo"] = roomNo;

            QueryStrPostJsonWebService<Json_ResposeResultDefault>("video-meeting/api/v1/create", GetBaseParam(), post.ToString());
        }

        public void StartMeeting(string meetingId)
        {
            Hashtable postObj = GetBaseParam();
            postObj["meetingId"] = meetingId;
            QueryStrPostWebService<Json_ResposeResultDefault>("video-meeting/api/v1/start", postObj);
        }

        public void StopMeeting(string meetingId)
        {
            Hashtable postObj = GetBaseParam();
            postObj["meetingId"] = meetingId;
            QueryStrPostWebService<Json_ResposeResultDefault>("video-meeting/api/v1/stop", postObj);
        }

        /// <summary>
        /// Returns null for any status other than 200, which includes the -1 that GetResult makes
        /// from network failures.
        /// </summary>
        public AppInfo GetAppInfo(string userId)
        {
            try
            {
                Hashtable postObj = GetBaseParam();
                postObj["userId"] = userId;

                var result = QueryStrPostWebService<JsonAppInfo>("video-meeting/api/v2/getAppConfig", postObj);
                if (result.Status == 200)
                {
                    return result.Result;
                }
                else
                {
                    return null;
                }
               

            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }

        //签名
        public string GetSign(string userId)
        {
            // Unlike GetAppInfo, this throws on any status other than 200, including the -1 that
            // stands for a network failure.
            Hashtable postObj = GetBaseParam();
            postObj["userId"] = userId;

            var result = QueryStrPostWebService<Json_ResposeResultDefault>("video-meeting/api/v2/userSig", postObj);
            if (result.Status == 200)
            {
                return result.Result.ToString();
            }
            else
            {
                throw new Exception("获取签名失败");
            }


        }


        /// <summary>
        /// The token is fetched on the calling thread before the task starts, so a failed token
        /// request throws from UploadFile itself instead of faulting the task. The task returns
        /// true only for status 200. In that case action receives Result as a string, on the task's
        /// thread. Any exception is logged and gives false.
        /// </summary>
        public Task<bool> UploadFile(string fileName, string meetingId, Action<string> action)
        {
            string token = GetToken();

            return Task.Factory.StartNew(() =>
            {
                try
                {
                    using (WebClient wc = new WebClient())
                    {
                        string file_fn = Path.GetFileName(fileName);
                        //UploadFile函数中没有指定请求头中content-Type的属性，可以在这里单独设置
                        wc.Headers.Add("Content-Type", "application/form-data");
                        wc.Headers.Add("UserAgent", "Mozilla/5.0 (Windows NT 6.1; Win64; x64; rv:67.0) Gecko/20100101 Firefox/67.0");
                        wc.QueryString["file"] = file_fn;
                        // Token and meetingId go in the URL directly here, because this path does
                        // not use GetBaseParam.
                        string server_ip = Meeting_Live_Address + "im/api/v1/upload?access_token="+token+"&meetingId="+meetingId;
                        byte[] result = wc.UploadFile(new Uri(server_ip), "POST", fileName);
                        Json_ResposeResultDefault _result = System.Text.Encoding.UTF8.GetString(result).JsonDeserializeObject<Json_ResposeResultDefault>();
                        bool isok = _result.Status == 200;
                        if (isok)
                        {
                            action.Invoke(_result.Result.ToString());
                        }

                        return isok;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("上传文件失败：", ex);
                    return false;
                }

            });
        }


        /// <summary>
        /// Every call to this may fetch or refresh the token, so each authenticated request begins
        /// with the current one.
        /// </summary>
        private Hashtable GetBaseParam()
        {
            return new Hashtable
            { { "access_token", GetToken() } };
        }

        /// <summary>
        /// Refreshes when the cached token is older than 20 minutes or within 20 seconds of its
        /// expires_in lifetime, whichever comes first. With expires_in 7200 the 20-minute rule
        /// fires at 1200 s; with expires_in 600 the other rule fires at 580 s. Time is stamped
        /// locally right after each fetch.
        /// </summary>
        private string GetToken()
        {
            if (_token == null)
            {
                _token = GetTokenOnly();
                _token.Time = DateTime.Now;
            }
            else
            {
                var currentTime = DateTime.Now;
                var beforeTime = _token.Time;

                if (beforeTime.AddMinutes(20) < currentTime || beforeTime.AddSeconds(_token.Expires_in.Value - 20) < currentTime)
                {
                    _token = GetTokenOnly();
                    _token.Time = DateTime.Now;
                }
            }

            return _token.Access_token;
        }

        /// <summary>
        /// paramtable is null because no token exists yet. Any status other than 200, including the
        /// -1 that GetResult makes from a network failure, becomes an exception here.
        /// </summary>
        private Json_Token GetTokenOnly()
        {
            JObject post = new JObject();
            post["tokenType"] = _tokenType;
            post["code"] = _code;
            post["sign"] = EncryptHelper.Md5To32Lower(_key + _code);

            var result = QueryStrPostJsonWebService<Json_ResposeResultBase<Json_Token>>("oauth/token", null, post.ToString());
            if (result.Status != 200)
            {
                throw new Exception("get token error");
            }

            return result.Result;
        }



        /// <summary>
        /// Form表单Post请求 接口
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="method"></param>
        /// <param name="paramtable"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        protected T QueryStrPostWebService<T>(string method, Hashtable paramtable, Func<string, string> func = null) where T : Json_ResposeBase, new()
        {
            string url = Meeting_Live_Address + method;
            // The lambda ignores its argument and posts the captured paramtable instead.
            return GetResult<T>(paramtable, func, (hashtable) =>
            {
                return HttpHelper.QueryStrPostWebService(url, paramtable);
            });
        }

        /// <summary>
        /// Json Post请求 接口
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="method"></param>
        /// <param name="paramtable"></param>
        /// <param name="jsonStr"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        protected T QueryStrPostJsonWebService<T>(string method, Hashtable paramtable, string jsonStr, Func<string, string> func = null) where T : Json_ResposeBase, new()
        {
            string url = Meeting_Live_Address + method;
            // Same path as the form variant, but jsonStr is the body and paramtable is passed as
            // given; it is null for the token request.
            return GetResult<T>(paramtable, func, (hashtable) =>
            {
                return HttpHelper.QueryStrPostJsonWebService(url, jsonStr, paramtable);
            });
        }

        /// <summary>
        /// Runs the post, lets func rewrite the raw response text if one is given, then
        /// deserializes it into T. A non-200 status is logged with the raw body but returned
        /// unchanged. Exceptions never leave this method: each becomes a new T with Status -1 and a
        /// readable message.
        /// </summary>
        protected T GetResult<T>(Hashtable paramtable, Func<string,string> func, Func<Hashtable, string> funPostData) where T : Json_ResposeBase, new()
        {
            try
            {
                var result = funPostData(paramtable);
                if (func != null)
                {
                    result = func(result);
                }

                var _result = result.JsonDeserializeObject<T>();
                if (_result.Status != 200)
                {
                    LogHelper.WriteLog(result);
                }

                return _result;
            }
            catch (WebException webEx)
            {
                LogHelper.WriteLog(webEx.ToString());
                string reaumsg = null;
                if (webEx.Response != null)
                {
                    // 408 gets the timeout message and other 4xx the invalid-request message; 5xx
                    // and anything else get the retry message. For example, 404 maps to invalid
                    // request and 503 to retry.
                    var code = (int)((HttpWebResponse)webEx.Response).StatusCode;
                    if (code == 408)
                    {
                        reaumsg = "请求超时，请重试";
                    }
                    else if (code >= 400 && code < 500)
                    {
                        reaumsg = "无效请求";
                    }
                    else if (code >= 500)
                    {
                        reaumsg = "操作失败，请重试";
                    }
                    else
                    {
                        reaumsg = "操作失败，请重试";
                    }
                }
                else
                {
                    // A WebException with no response, such as a failed connection, also gets the
                    // retry message.
                    reaumsg = "操作失败，请重试";
                }
                T result = new T();
                result.Message = reaumsg;
                result.Status = -1;
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
                T result = new T();
                result.Message = "网络异常，请检查网络设置";
                result.Status = -1;
                return result;
            }
        }

    }
}
