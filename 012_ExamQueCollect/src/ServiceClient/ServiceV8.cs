/*
 * Static client for the remote question service. Init stores the address, user number and company
 * code in ServiceConst, and later requests read them from there. Each request reads the private
 * Token property while building its parameters. That property reuses the cached token, or first
 * fetches one from the oauth endpoint and throws if it cannot. Requests then go through
 * WebRequestHelper as a GET (the user tree) or a POST (the question upload), and results come back
 * as the raw string or as deserialized JSON models.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using ExamQueCollect.Model.JsonModel;
using ExamQueCollect.Extension.Extensions;
using GalaSoft.MvvmLight.Ioc;
using ExamQueCollect.IService;

namespace ExamQueCollect.ServiceClient
{
    public sealed class ServiceV8
    {
        /// <summary>
        /// Must run before any request: the address set here is the one ServiceAddress trims and
        /// every call targets, and UserNo becomes the loginName for GetTree() and UploadQuestion.
        /// </summary>
        public static void Init(string serviceAddress, string userNo, string companyCode)
        {
            ServiceConst.ServiceAddress = serviceAddress;
            ServiceConst.UserNo = userNo;
            ServiceConst.CompanyCode = companyCode;
        }

        /// <summary>
        /// 调用webserver接口授权
        /// </summary>
        /// <returns></returns>
        private static bool UserAuthenticate()
        {
            // Reads through the trimming ServiceAddress property; with no address from Init no
            // request is sent, authentication reports false, and the Token getter then throws.
            var serviceAddress = ServiceAddress;
            if (string.IsNullOrEmpty(serviceAddress))
            {
                return false;
            }
            try
            {
                // The token request parameters come from the ISourceService registered in
                // SimpleIoc.Default, so that registration must exist before the first token is
                // needed; a failed resolve lands in the catch and returns false.
                var theMainDbSource = SimpleIoc.Default.GetInstance<ISourceService>();
                var tokenParamHash = theMainDbSource.GetTokenParams();
                const string methodName = "oauth/token.htm";
                var reStr = WebRequestHelper.QueryStrGetWebService(serviceAddress, methodName,
                    tokenParamHash);
                // A body that Json.NET turns into null, such as an empty reply, counts as failure;
                // a malformed body throws and is logged below.
                var t = JsonConvert.DeserializeObject<JsonAccessToken>(reStr);
                if (t != null)
                {
                    // Stamps the local fetch time on the token before publishing it in
                    // ServiceConst, where every later Token read finds it.
                    t.Time = DateTime.Now;
                    ServiceConst.AccessToken = t;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false; the Token getter turns that false
                // into an exception.
                Common.Log.LogHelper.Error("获取Token失败", ex);
                return false;
            }
            
        }

        public static string GetUploadFileUrl()
        {
            return string.Format("{0}/third/file/upload.htm?version={1}&access_token={2}", ServiceAddress, Version,
                Token);
        }

        /// <summary>
        ///     根据工号获取用户班级课程数据
        /// </summary>
        /// <returns></returns>
        public static string GetTree()
        {
            // Uses the user number stored by Init.
            return GetTree(ServiceConst.UserNo);
        }
        /// <summary>
        ///     根据工号获取用户班级课程数据
        /// </summary>
        /// <returns></returns>
        public static string GetTree(string userNo)
        {
            // Token is read while the table is filled, so a missing or expired token causes an
            // authentication GET before the tree GET; the reply is returned as an unparsed JSON
            // string.
            var param = new Hashtable();
            param["version"] = Version;
            param["access_token"] = Token;
            param["loginName"] = userNo;
            var methodName = "third/ynst/getSTTreeByUser.htm";
            var reStr = WebRequestHelper.QueryStrGetWebService(ServiceAddress, methodName, param);
            return reStr;
        }

        //测试用
        public static JsonSpecialtyTree GetTestSpecialtyTree()
        {
            // Parses a fixed embedded JSON literal of two specialties, each with one course, one
            // chapter and two child sections, and makes no network call.
            var reStr = @"
{
    ""message"": ""获取数据成功！"",
    ""status"": 1,
    ""result"": [
        {
            ""specialtyId"": ""21"",
            ""specialtyName"": ""语文"",
            ""courseInfo"": [
                {
                    ""courseId"": ""df13df35-2ec3-47a5-b99a-16e6150a20f1"",
                    ""courseName"": ""认知实习"",
                    ""chapterInfo"": [
                        {
                            ""id"": ""90504fd8-902d-4477-b5ce-31f80d32dff8"",
                            ""name"": ""第一章"",
                            ""children"": [
                                {
                                    ""id"": ""283bae64-b3a9-4fd2-afc0-323b993fd99f"",
                                    ""name"": ""第一节"",
                                    ""children"": []
                                },
                                {
                                    ""id"": ""bc7e975c-5d22-480d-839a-2babb76bb8c2"",
                                    ""name"": ""第二节"",
                                    ""children"": []
                                }
                            ]
                        }
                    ]
                }
            ]
        },
        {
            ""specialtyId"": ""22"",
            ""specialtyName"": ""数学"",
            ""courseInfo"": [
                {
                    ""courseId"": ""df13df35-2ec3-47a5-b99a-16e6150a20f5"",
                    ""courseName"": ""学习知识"",
                    ""chapterInfo"": [
                        {
                            ""id"": ""90504fd8-902d-4477-b5ce-31f80d32dff5"",
                            ""name"": ""第二章"",
                            ""children"": [
                                {
                                    ""id"": ""283bae64-b3a9-4fd2-afc0-323b993fd995"",
                                    ""name"": ""第三节"",
                                    ""children"": []
                                },
                                {
                                    ""id"": ""bc7e975c-5d22-480d-839a-2babb76bb8c5"",
                                    ""name"": ""第四节"",
                                    ""children"": []
                                }
                            ]
                        }
                    ]
                }
            ]
        }
    ]
}
";
            return JsonConvert.DeserializeObject<JsonSpecialtyTree>(reStr);
        }

        /// <summary>
        /// A cached token is reused until IsTimeOut reports it stale; otherwise UserAuthenticate
        /// replaces ServiceConst.AccessToken and the new token is returned. On failure a plain
        /// Exception is thrown, which aborts whichever request was building its parameters.
        /// </summary>
        private static string Token
        {
            get
            {
                var accessToken = ServiceConst.AccessToken;
                if ((accessToken == null) || (accessToken.IsTimeOut()))
                {
                    var result = UserAuthenticate();
                    if (result)
                    {
                        return ServiceConst.AccessToken.Token;
                    }
                    throw new Exception("获取Token失败");
                }
                return accessToken.Token;
            }
        }

        private static string ServiceAddress
        {
            get
            {
                var strAddress = ServiceConst.ServiceAddress;
                if (!string.IsNullOrEmpty(strAddress))
                {
                    if (strAddress.EndsWith("/"))
                    {
                        strAddress = strAddress.Substring(0, strAddress.Length - 1);
                    }
                }
                return strAddress;
            }
        }

        /// <summary>
        /// ServiceConst's static constructor sets this to "V1.0".
        /// </summary>
        private static string Version
        {
            get { return ServiceConst.Version; }
        }
        
        /// <summary>
        ///     上传试题
        /// </summary>
        /// <param name="uploadJson">上传试题的Json字符串</param>
        /// <returns></returns>
        public static JsonUploadQuestionResult UploadQuestion(string uploadJson)
        {
            // Sent as a POST so the question JSON travels in the form-encoded body, where
            // ParsToString URL-encodes it; loginName comes from ServiceConst.UserNo.
            var param = new Hashtable();
            param["version"] = Version;
            param["access_token"] = Token;
            param["loginName"] = ServiceConst.UserNo;
            param["questionJson"] = uploadJson;
            var methodName = "third/ynst/uploadQuestionByUser.htm";
            var reStr = WebRequestHelper.QueryStrPostWebService(ServiceAddress, methodName, param);
            // The raw reply reaches the debug output before parsing, so it is visible even when
            // deserialization throws.
            System.Diagnostics.Debug.WriteLine("上传试题返回结果：" + reStr);
            // Malformed JSON throws straight to the caller, since nothing here catches it.
            var result = JsonConvert.DeserializeObject<JsonUploadQuestionResult>(reStr);   
            return result;
        }
    }
}
