using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using CommonJson;
using Newtonsoft.Json;
using WelriLix.Common.Extend;
using WelriLix.Common.Http;
using WelriLix.Common;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.Login.JsonModels;
using WelriLix.Services;
using WelriLix.PlainObject.MvcModel;

#if LOGINUSERDATA_COPY
// A copy of LoginUserData (LoginUserData.cs, the fuller one, is the one built); kept out of the build.
/// <summary>
/// 获取或保存登录前的数据
/// </summary>
internal class LoginUserData
{
    /// <summary>
    /// 用户名称
    /// </summary>
    public string UserName { get; set; }

    public override string ToString()
    {
        return this.UserName;
    }
    /// <summary>
    /// 工号
    /// </summary>
    public string UserNo { get; set; }

    /// <summary>
    /// 是否记住了密码
    /// </summary>
    public string IsSave { get; set; }

    /// <summary>
    /// 是否自动登录
    /// </summary>
    public string IsAuto { get; set; }

    /// <summary>
    /// 保存的登录密码
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// xml数据文件的路径
    /// </summary>
    public string UserDataPath { get; set; }

    /// <summary>
    /// 记录登录时间
    /// </summary>
    public DateTime RegisterTime { get; set; }

}
#endif
namespace WelriLix.Service
{
    public class DataService
    {
        private string _serviceUrl = string.Empty;

        private static string _fsSecretStr = "YOUR_FS_SECRET";

        private static DataService _instance = new DataService();

        private ServiceClientLogin _loginClient;

        public static DataService Instance
        {
            get
            {
                return DataService._instance;
            }
        }

        public string ServerUrl
        {
            get
            {
                ServiceClientLogin loginClient = this.LoginClient;
                if (loginClient == null)
                {
                    return null;
                }
                return loginClient.GetAddress();
            }
        }

        public void Init(string serviceUrl)
        {
            if (serviceUrl.Equals(this._serviceUrl))
            {
                return;
            }
            this._serviceUrl = serviceUrl;
            this._loginClient = null;
        }

        private ServiceClientLogin LoginClient
        {
            get
            {
                if (this._loginClient == null)
                {
                    this._loginClient = this.GetValidAddress(this._serviceUrl);
                }
                return this._loginClient;
            }
        }

        private ServiceClientLogin GetValidAddress(string address)
        {
            using (IEnumerator<string> enumerator = (from x in DataService.GetFullAddress(address, "ynedut") select x).Distinct<string>().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string current = enumerator.Current;
                    ServiceClientLogin serviceClientLogin = new ServiceClientLogin(current);
                    if (serviceClientLogin.Test())
                    {
                        return serviceClientLogin;
                    }
                }
            }
            return null;
        }

        #region 版本检查

        public JsonCompanyCodeInfo GetCompanyCodeInfo()
        {
            ServiceClientLogin clientLogin = this.LoginClient;
            if (clientLogin == null)
            {
                return null;
            }
            return GetServiceVersion(clientLogin);
        }

        private JsonCompanyCodeInfo GetServiceVersion(AbstractService clientLogin)
        {
            return clientLogin.QueryStrGetWebService<JsonCompanyCodeInfo>("third/version/getCurVersion.htm", null, (str) =>
            {
                LogHelper.Info("获取code url：\r\n" + str);
            },
            (str) =>
            {
                LogHelper.Info("获取code url结果：\r\n" + str);
                return str;
            });
        }
        #endregion 

        public JsonPhoneCodeInfo GetVaildCode(string phoneNumber)
        {
            var dict = new Dictionary<string, object>();
            dict["mobile"] = phoneNumber;
            dict["terminalType"] = 1;
            return this.LoginClient?.QueryStrGetWebService<JsonPhoneCodeInfo>("third/loginRule/genrateDynamicCode.htm", dict, (url) =>
            {
                LogHelper.Info("获取验证码的url：" + url);
            },
            (str) =>
            {
                LogHelper.Info("获取验证码的返回结果：" + str);
                return str;
            });
        }

        /// <summary>
        /// 检测手机验证码是否可用
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <param name="validCode"></param>
        /// <returns></returns>
        public bool CheckValidCode(string phoneNumber, string validCode, out JsonPhoneCodeInfo codeInfo)
        {
            var dict = new Dictionary<string, object>();
            dict["mobile"] = phoneNumber;
            dict["code"] = validCode;
            dict["terminalType"] = 1;
            codeInfo = this.LoginClient?.QueryStrGetWebService<JsonPhoneCodeInfo>("third/loginRule/judgeDynamicCodeUseable.htm", dict, (url) =>
            {
                LogHelper.Info("检测手机号验证码是否有效的url：" + url);

            },
            (str) =>
            {
                LogHelper.Info("检测手机号验证码返回结果：" + str);
                return str;
            });
            return codeInfo != null && codeInfo.Status >= 0;
        }

        public JsonAccountCheckInfo CheckAccountLogin(string userName, string password, string productVersion)
        {
            var dict = GetLogDictionary(LoginWay.Account, productVersion);
            dict["userName"] = userName;
            dict["password"] = password;
            dict["versionMessenger"] = "2.0";

            return this.LoginClient.QueryStrGetWebService<JsonAccountCheckInfo>("third/loginRule/validateUser.htm", dict, (url) =>
            {
                LogHelper.Info("账户登录验证的url：" + GetUrlWithoutQuery(url));
            },
            (str) =>
            {
                LogHelper.Info("账户登录验证返回结果：" + str);
                return str;
            });
        }

        /// <summary>
        /// 账户密码验证是否正确
        /// </summary>
        /// <returns></returns>
        public JsonAccountCheckInfo ValidAutoLoginPwd(string userName, string password, LoginWay loginWay, string productVersion,
                                                        bool isAutoLogin)
        {
            var dict = GetLogDictionary(loginWay, productVersion);
            dict["loginName"] = userName;
            dict["passId"] = password;
            dict["version"] = "V1.1";
            dict["isAutoLogin"] = isAutoLogin;
            string resultStr = string.Empty;
            var result = this.LoginClient.QueryStrGetWebService<JsonAccountCheckInfo>("third/auth/isValidAuthInfo.htm", dict, (url) =>
            {
                LogHelper.Info("账户自动登录密码验证的url：" + GetUrlWithoutQuery(url));
            },
            (str) =>
            {
                resultStr = str;
                LogHelper.Info("账户自动登录密码验证的返回结果：" + str);
                return str;
            });
            if (result.Status != -1)
            {
                return result;
            }
            if (string.IsNullOrEmpty(resultStr))
            {
                return result;
            }
            try
            {
                Json_ResposeResultDefault responseValue = resultStr.JsonDeserializeObject<Json_ResposeResultDefault>();
                if (responseValue.Status != 0)
                {                    
                    return new JsonAccountCheckInfo()
                    {
                        Status = responseValue.Status,
                        Message = responseValue.Message,                        
                        Result = null,
                    };
                }
                var value = responseValue.Result;
                if (value is bool && (bool)value)
                {
                    return new JsonAccountCheckInfo()
                    {
                        Status = 0,
                        Result = new JsonAccountCheckResultInfo
                        {
                            TypeCode = 0
                        }
                    };
                }
                return new JsonAccountCheckInfo()
                {
                    Status = 0,
                    Result = new JsonAccountCheckResultInfo
                    {
                        TypeCode = 1,
                        TypeDes = "密码错误。"
                    }
                };
            }
            catch (Exception)
            {
                return result;
            }
        }

        /// <summary>
        /// 获取推送公告
        /// </summary>
        /// <param name="typeNumber"></param>
        /// <param name="total"></param>
        /// <param name="userType"></param>
        /// <returns></returns>
        public JsonFindRotateByAddressNumber GetFindRotateImages(string typeNumber, int total, int userType = 0)
        {
            var dict = new Dictionary<string, object>();
            dict["number"] = typeNumber;
            dict["personStart"] = userType;
            dict["total"] = total;
            return this.LoginClient.QueryStrGetWebService<JsonFindRotateByAddressNumber>("third/pictureRotateAddress/findRotateByAddressNumber.htm", dict, (url) =>
            {
                LogHelper.Info("获取推送图片：" + url);
            },
            (str) =>
            {
                LogHelper.Info("获取推送图片返回结果：" + str);
                return str;
            });
        }

        public string GetFindRotateImageById(string FileId)
        {
            var client = this.LoginClient;
            var param = client.GetSubmitBaseParams();
            param["fileId"] = FileId;
            return string.Format("{0}/third/file/download.htm?{1}", _serviceUrl, string.Join("&", from DictionaryEntry keyVal in param select string.Format("{0}={1}", keyVal.Key, keyVal.Value)));
        }

        /// <summary>
        /// 获取二维码扫描信息
        /// </summary>
        /// <returns></returns>
        public JsonScanCodeInfo GetScanCodeInfo()
        {
            var dict = new Dictionary<string, object>();
            dict["qrCodeKey"] = "1|P|4";
            dict["qrCodeType"] = 0;
            dict["qrCodeValue"] = string.Empty;
            return this.LoginClient.QueryStrPostWebService<JsonScanCodeInfo>("third/qrcode/generateQrCodeAction.htm", dict);
        }

        public JsonScanCodeResultInfo GetScanCodeResultInfo(string qrCode)
        {
            var dict = new Dictionary<string, object>();
            dict["qrCode"] = qrCode;
            return this.LoginClient.QueryStrPostWebService<JsonScanCodeResultInfo>("third/qrcode/judgeDynamicQrCodeConfirmStatus.htm", dict);
        }

        public byte[] DownloadFile(string fileId)
        {
            var nonce = Guid.NewGuid().ToString();
            string sign = EncryptHelper.Md5Encrypt32(nonce + _fsSecretStr);
            var client = this.LoginClient;
            var param = client.GetSubmitBaseParams();
            param["fsId"] = fileId;
            param["nonce"] = nonce;
            param["sign"] = sign;
            return HttpHelper.DownloadFile(Regex.Replace(this.ServerUrl, "/ynedut", "/fs", RegexOptions.IgnoreCase) + "/client/download", param);
        }

        #region private method

        public static IEnumerable<string> GetFullAddress(string address, string defaultSuffis = "ynedut")
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                yield return address;
                yield break;
            }
            var tmpStr = address.Trim().ToLower();
            bool isHttps = false;
            if (!(tmpStr.StartsWith("http://") || tmpStr.StartsWith("https://")))
            {
                if (tmpStr.StartsWith("://"))
                {
                    tmpStr = tmpStr.Substring(3);
                }
                if (tmpStr.StartsWith(":"))
                {
                    tmpStr = tmpStr.Substring(1);
                }
                if (tmpStr.StartsWith("//"))
                {
                    tmpStr = tmpStr.Substring(2);
                }

                isHttps = true;
            }
            while (tmpStr.EndsWith(@"\"))
            {
                tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
            }
            while (tmpStr.EndsWith("/"))
            {
                tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
            }

            if (!tmpStr.EndsWith(defaultSuffis))
            {
                tmpStr = tmpStr + "/" + defaultSuffis;
            }
            if (isHttps)
            {
                yield return "https://" + tmpStr;
                yield return "http://" + tmpStr;
            }
            else
            {
                yield return tmpStr;
            }
            yield return address;
        }

        private static Dictionary<string, object> GetLogDictionary(LoginWay loginWay, string productVersion)
        {
            return new Dictionary<string, object>()
            {
               {"productCode","01"},
               {"ip",GetLocalIp()},
               {"desc",GetDesc(productVersion)},
               {"loginType",loginWay.GetDescription()}
            };
        }

        private static string GetLocalIp()
        {
            IPAddress ipAddress = null;
            ipAddress = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            if (ipAddress == null)
            {
                ipAddress = IPAddress.Parse("127.0.0.1");
            }
            return ipAddress.ToString();
        }

        private static string GetUrlWithoutQuery(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            int index = url.IndexOf('?');
            return index < 0 ? url : url.Substring(0, index);
        }

        private static string GetDesc(string productVersion)
        {
            string is64 = Environment.Is64BitOperatingSystem ? "64" : "32";
            var version = Environment.OSVersion.ToString();
            return "软件版本号:" + productVersion + "，操作系统:" + version + "," + is64 + "位";
        }
        #endregion
    }
}
