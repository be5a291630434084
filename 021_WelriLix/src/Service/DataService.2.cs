/*
 * Provides one shared client for a login service: version lookup, phone verification codes,
 * account and auto-login checks, rotating images, QR-code login and file download. Init stores a
 * base address and drops the cached client. The next read of LoginClient expands that address
 * through GetFullAddress into candidate URLs and keeps the first one whose Test succeeds. Most
 * request methods build a parameter dictionary, send it through that client with logging callbacks
 * and return the typed JSON model. Login checks start from the common fields built by
 * GetLogDictionary.
 */
using CommonHelper.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using WelriLix.Common;
using WelriLix.Common.Extend;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.Login.JsonModels;
using WelriLix.PlainObject.MvcModel;
using WelriLix.Services;

namespace WelriLix.Service
{
    /// <summary>
    /// Used as a singleton through Instance, which returns the static instance created when the
    /// type initializes.
    /// </summary>
    public class DataService
    {
        public static DataService Instance => _instance;
        private ServiceClientLogin _loginClient;
        private string _serviceUrl = string.Empty;
        /// <summary>
        /// Reading this can start address probing through LoginClient, and it is null when no
        /// candidate URL passed Test.
        /// </summary>
        public string ServerUrl => LoginClient?.GetAddress();
        public void Init(string serviceUrl)
        {
            // Calling again with the same address keeps the cached client and avoids probing
            // again. A new address clears the client so the next access probes afresh.
            if (serviceUrl.Equals(_serviceUrl))
            {
                return;
            }
            _serviceUrl = serviceUrl;
            _loginClient = null;
        }
        private ServiceClientLogin LoginClient
        {
            get
            {
                // The cache also stays null after a probe that found nothing, so every later
                // access probes all candidates again.
                if (_loginClient == null)
                {
                    _loginClient = GetValidAddress(_serviceUrl);
                }
                return _loginClient;
            }
        }
        private ServiceClientLogin GetValidAddress(string address)
        {
            // Distinct matters because the original address is yielded last and can equal an
            // already normalized candidate, which would otherwise be tested twice.
            foreach (var fullAddress in GetFullAddress(address).Distinct())
            {
                var serviceClient = new ServiceClientLogin(fullAddress);
                if (serviceClient.Test())
                {
                    return serviceClient;
                }
            }
            return null;
        }
        public JsonCompanyCodeInfo GetCompanyCodeInfo()
        {
            var clientLogin = LoginClient;
            if (clientLogin == null)
            {
                return null;
            }
            return GetServiceVersion(clientLogin);
        }
        private JsonCompanyCodeInfo GetServiceVersion(AbstractService clientLogin)
        {
            // The URL callback is empty here, and the response callback only logs before returning
            // the raw text unchanged.
            JsonCompanyCodeInfo serviceVersion = clientLogin.QueryStrGetWebService<JsonCompanyCodeInfo>("third/version/getCurVersion.htm", null,
                (url) =>
                {
                }, (str) =>
                {
                    LogHelper.Info("获取版本号成功");
                    return str;
                });
            return serviceVersion;
        }
        public JsonPhoneCodeInfo GetVaildCode(string phoneNumber)
        {
            var body = new Dictionary<string, object>
            {
                { "mobile", phoneNumber},
                { "terminalType", 1 }
            };
            // The null-conditional call makes this return null instead of throwing when no
            // reachable server was found.
            var codeInfo = LoginClient?.QueryStrGetWebService<JsonPhoneCodeInfo>("third/loginRule/genrateDynamicCode.htm", body,
                url => { LogHelper.Info("获取验证码的url：" + url); }, str =>
                {
                    LogHelper.Info("获取验证码的返回结果：" + str);
                    return str;
                });
            return codeInfo;
        }
        public bool CheckValidCode(string phoneNumber, string validCode, out JsonPhoneCodeInfo codeInfo)
        {
            var body = new Dictionary<string, object>
            {
                { "mobile", phoneNumber},
                {"code", validCode },
                { "terminalType", 1 }
            };
            codeInfo = LoginClient.QueryStrGetWebService<JsonPhoneCodeInfo>("third/loginRule/judgeDynamicCodeUseable.htm", body,
                url => { LogHelper.Info("检测手机号验证码是否有效的url：" + url); }, str =>
                {
                    LogHelper.Info("检测手机号验证码返回结果：" + str);
                    return str;
                });
            // A status of zero or above counts as a valid code, and any negative status as
            // rejected; the full reply still reaches the caller through codeInfo.
            return codeInfo.Status >= 0;
        }
        public JsonAccountCheckInfo CheckAccountLogin(string userName, string password, string productVersion)
        {
            // The common login fields come first, and the account credentials and fixed messenger
            // version are added on top.
            var body = GetLogDictionary(LoginWay.Account, productVersion);
            body["userName"] = userName;
            body["password"] = password;
            body["versionMessenger"] = "2.0";
            return LoginClient.QueryStrGetWebService<JsonAccountCheckInfo>("third/loginRule/validateUser.htm", body, url => { }, str =>
            {
                LogHelper.Info("账户登录验证...");
                return str;
            });
        }
        public JsonAccountCheckInfo ValidAutoLoginPwd(string userName, string password, LoginWay loginWay, string productVersion, bool isAutoLogin)
        {
            var body = GetLogDictionary(loginWay, productVersion);
            body["loginName"] = userName;
            body["passId"] = password;
            body["version"] = "V1.1";
            body["isAutoLogin"] = isAutoLogin;
            // The raw reply is captured by the response callback so it can be parsed again when
            // the typed result reports status -1.
            string resultStr = string.Empty;

            var resultData = LoginClient.QueryStrGetWebService<JsonAccountCheckInfo>("third/auth/isValidAuthInfo.htm", body, url =>
            {
                // Only the part before '?' is logged, so the query string is left out of the log.
                LogHelper.Info("账户自动登录密码验证的url：" + url?.Split('?')[0]);
            }, (rStr) =>
             {
                 resultStr = rStr;
                 LogHelper.Info("账户自动登录密码验证的返回结果：" + rStr);
                 return rStr;
             }); ;
            // Any status other than -1 is returned as it came back, and only -1 triggers the
            // second parse below.
            if (resultData.Status != -1)
            {
                return resultData;
            }
            // With no raw text there is nothing to parse again, so the -1 result is passed
            // through.
            if (string.IsNullOrEmpty(resultStr))
            {
                return resultData;
            }
            try
            {
                // The reply is parsed as a generic result. A non-zero status is copied with its
                // message, a boolean true becomes TypeCode 0, and anything else becomes TypeCode
                // 1. For example, status 0 with result false maps to TypeCode 1 with the
                // password-error text.
                var defaultResult = resultStr.ToObject<Json_ResposeResultDefault>();
                if (defaultResult.Status != 0)
                {
                    return new JsonAccountCheckInfo
                    {
                        Status = defaultResult.Status,
                        Message = defaultResult.Message,
                        Result = null,
                    };
                }
                if (defaultResult.Result is bool && ((bool)defaultResult.Result))
                {
                    return new JsonAccountCheckInfo
                    {
                        Status = 0,
                        Result = new JsonAccountCheckResultInfo { TypeCode = 0 }
                    };
                }
                return new JsonAccountCheckInfo
                {
                    Status = 0,
                    Result = new JsonAccountCheckResultInfo { TypeCode = 1, TypeDes = "密码错误。" }
                };
            }
            catch (Exception)
            {
                // If the second parse throws, the caller still gets the first typed result with
                // status -1.
                return resultData;
            }

        }
    
        /// <summary>
        /// 线上获取客户旋转图片数据
        /// </summary>
        /// <param name="typeNumber">账号或手机号</param>
        /// <param name="total">图片数量</param>
        /// <param name="userType">0普通用户 1会议特殊用户</param>
        public JsonFindRotateByAddressNumber GetFindRotateImages(string typeNumber, int total, int userType = 0)
        {
            // The userType argument is sent under the personStart key. The default 0 covers
            // ordinary users and 1 the special meeting users described above.
            var body = new Dictionary<string, object>
            {
                { "number", typeNumber},
                { "personStart", userType },
                { "total", total }
            };
            var jsonData = LoginClient.QueryStrGetWebService<JsonFindRotateByAddressNumber>("third/pictureRotateAddress/findRotateByAddressNumber.htm", body,
                url => { LogHelper.Info(string.Format("获取推送图片：{0}", url)); }, str =>
                {
                    LogHelper.Info(string.Format("获取推送图片返回结果：{0}", str));
                    return str;
                });
            return jsonData;
        }
        public string GetFindRotateImageById(string FileId)
        {
            var submitBaseParams = LoginClient.GetSubmitBaseParams();
            submitBaseParams["fileId"] = FileId;
            // Builds a GET URL from the client's base parameters plus fileId, joined as key=value
            // pairs in the dictionary's enumeration order. Values are inserted without encoding.
            var url = $"{ServerUrl}/third/file/download.htm?{string.Join("&", submitBaseParams.Cast<DictionaryEntry>().Select((keyVal => $"{keyVal.Key}={keyVal.Value}")))}";
            return url;
        }
        public JsonScanCodeInfo GetScanCodeInfo()
        {
            var body = new Dictionary<string, object>
            {
                { "qrCodeKey", "1|P|4"},
                { "qrCodeType", 0 },
                { "qrCodeValue", "" }
            };
            // This is a POST with fixed QR-code key, type and empty value, and it passes no
            // response callback.
            var codeInfo = LoginClient.QueryStrPostWebService<JsonScanCodeInfo>("third/qrcode/generateQrCodeAction.htm", body, null);
            return codeInfo;
        }
        public JsonScanCodeResultInfo GetScanCodeResultInfo(string qrCode)
        {
            var body = new Dictionary<string, object>
            {
                { "qrCode", qrCode},
            };
            var codeInfo = LoginClient.QueryStrPostWebService<JsonScanCodeResultInfo>("third/qrcode/judgeDynamicQrCodeConfirmStatus.htm", body, null);
            return codeInfo;
        }
        public byte[] DownloadFile(string fileId)
        {
            // A fresh nonce is made on every call. The sign is an MD5 of the nonce followed by the
            // static shared string, so each request carries a different signature.
            var nonce = Guid.NewGuid().ToString();
            var sigStr = _fsSecretStr;
            var sign = EncryptHelper.Md5Encrypt32(nonce + sigStr);
            var submitBaseParams = LoginClient.GetSubmitBaseParams();
            submitBaseParams["fsId"] = fileId;
            submitBaseParams["nonce"] = nonce;
            submitBaseParams["sign"] = sign;
            return Common.Http.HttpHelper.DownloadFile(Regex.Replace(ServerUrl, "/ynedut", "/fs", RegexOptions.IgnoreCase) + "/client/download", submitBaseParams);
        }

        public static IEnumerable<string> GetFullAddress(string address, string defaultSuffis = "ynedut")
        {
            // Blank input yields only itself, so GetValidAddress tests one client built from that
            // value.
            if (string.IsNullOrWhiteSpace(address))
            {
                yield return address;
                yield break;
            }
            var newAddress = address.Trim().ToLower();
            bool isAddSlat = false;
            if (!newAddress.StartsWith("http://") && !newAddress.StartsWith("https://"))
            {
                // These checks remove leftover fragments of a scheme separator, such as "://host",
                // ":host" or "//host", before a scheme is added.
                if (newAddress.StartsWith("://"))
                {
                    newAddress = newAddress.Substring(3);
                }
                if (newAddress.StartsWith(":"))
                {
                    newAddress = newAddress.Substring(1);
                }
                if (newAddress.StartsWith("//"))
                {
                    newAddress = newAddress.Substring(2);
                }
                isAddSlat = true;
            }
            // Backslashes are trimmed before slashes. "host/\" reduces to "host", but "host\/"
            // only loses the final slash and keeps the backslash.
            while (newAddress.EndsWith("\\"))
            {
                newAddress = newAddress.Substring(0, newAddress.Length - 1);
            }
            while (newAddress.EndsWith("/"))
            {
                newAddress = newAddress.Substring(0, newAddress.Length - 1);
            }
            // The suffix is appended unless the address already ends with it. Since the address
            // was lowercased, a mixed-case suffix in the input still matches.
            if (!newAddress.EndsWith(defaultSuffis))
            {
                newAddress = newAddress + "/" + defaultSuffis;
            }
            // When the input had no scheme, https is tried before http. When it had one, the
            // normalized address is used as it stands.
            if (isAddSlat)
            {
                yield return "https://" + newAddress;
                yield return "http://" + newAddress;
            }
            else
            {
                yield return newAddress;
            }
            // The raw, unnormalized address is always the last candidate.
            yield return address;
        }
        private static Dictionary<string, object> GetLogDictionary(LoginWay loginWay, string productVersion)
        {
            return new Dictionary<string, object>
            {
                { "productCode", "01" },
                { "ip", GetLocalIp() },
                { "desc", GetDesc(productVersion) },
                { "loginType", loginWay.GetDescription() }
            };
        }
        private static string GetLocalIp()
        {
            IPAddress ipAddress = null;
            // Takes the first IPv4 address of the local host name and falls back to loopback when
            // there is none.
            ipAddress = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            if (ipAddress == null)
            {
                ipAddress = IPAddress.Parse("127.0.0.1");
            }
            return ipAddress.ToString();
        }
        private static string GetDesc(string productVersion)
        {
            // Combines the product version, the OS version string and the OS bitness into the
            // description sent with each login check.
            var systemType = Environment.Is64BitOperatingSystem ? "64" : "32";
            var svrVersion = Environment.OSVersion.ToString();
            return "软件版本号:" + productVersion + "，操作系统:" + svrVersion + "," + systemType + "位";
        }
        /// <summary>
        /// This shared string is concatenated with the nonce to compute the DownloadFile signature.
        /// </summary>
        private static string _fsSecretStr = "<FS_SECRET>";
        private static DataService _instance = new DataService();
    }
}
