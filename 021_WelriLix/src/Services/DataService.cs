/*
 * Wraps the client side of a login service: it turns a user-supplied server address into candidate
 * URLs, probes each with a version request, and caches a login client for the first address that
 * answers with company code info. Init stores the address, drops the cached client, builds a new
 * one and registers it in SimpleIoc as the AbstractService that GetFindRotateImages resolves. The
 * login calls (SMS code, password, QR scan, auto login, captcha) all go through the cached
 * LoginClient and return the token and long token that their response callbacks pick out. The
 * shared state is the address, the cached client and the lock guarding both, and LoginClient
 * builds its client from whatever address Init last stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.Enum;
using WelriLix.Common;
using Newtonsoft.Json.Linq;
using GalaSoft.MvvmLight.Ioc;
using CommonJson;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.Login.JsonModels;
using WelriLix.Services.Exceptions;
using System.Collections;

namespace WelriLix.Services
{
    /// <summary>
    /// 数据服务
    /// </summary>
    public class DataService
    {
        /// <summary>
        /// The public key the login password is encrypted with (a setting, so another key pair can be used).
        /// </summary>
        public static string PublicXmlKey = "<RSAKeyValue><Modulus>l402+qEfHM8B5453wSa5fAug1h83dAnuPVgsSJ344kYfQWKurcAEtq99OswNKZzD3yIki2FzLdTHJ772iEme2VJxIAOVki0yQZrTqk3GPX+g0aWUJloNE7bA5j3CabyzO0ov/Hgw+4gDZsFjXKZGAZz6mMzNCvtyn9amhy1W7JE=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Serializes creation of the cached login client and the swap of the IoC registration, so
        /// concurrent callers don't build or register two clients.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Last address passed to Init; it starts empty, so the first Init with a different address
        /// rebuilds the client.
        /// </summary>
        private string _serviceUrl = string.Empty;

        /// <summary>
        /// 获取服务的url地址
        /// </summary>
        public string ServerUrl => LoginClient?.GetInitAddress();

        /// <summary>
        /// 初始化服务
        /// </summary>
        public void Init(string serviceUrl)
        {
            // Calling Init again with the same address keeps the current client and registration;
            // serviceUrl must not be null because Equals is called on it.
            if (serviceUrl.Equals(_serviceUrl))
            {
                return;
            }

            _serviceUrl = serviceUrl;
            // Clearing the cache forces the next LoginClient read to probe the new address instead
            // of returning the client for the old one.
            _loginClient = null;

            // 矫正一下路径
            var loginClient = LoginClient;
            // The registration holds the client captured above, which is null when no candidate
            // address answered; Unregister comes first so Register replaces the previous factory.
            lock (_lock)
            {
                SimpleIoc.Default.Unregister<AbstractService>();
                SimpleIoc.Default.Register<AbstractService>(() => loginClient);
            }
        }

        /// <summary>
        /// 获取登录服务客户端
        /// </summary>
        public ServiceClientLogin LoginClient
        {
            get
            {
                // Fast path without locking; the null check is repeated inside the lock so only
                // one thread probes and builds the client.
                if (_loginClient != null)
                {
                    return _loginClient;
                }

                lock (_lock)
                {
                    if (_loginClient == null)
                    {
                        // Probing sends a network request for each candidate, so it can be slow;
                        // if none works the field stays null and the next read probes again.
                        var validAddress = GetValidAddress(_serviceUrl);
                        if (!string.IsNullOrEmpty(validAddress))
                        {
                            _loginClient = new ServiceClientLogin(validAddress);
                        }
                    }
                }

                return _loginClient;
            }
        }
        /// <summary>
        /// Cached client, null until a candidate address answers; read and filled by LoginClient
        /// and reset by Init.
        /// </summary>
        private ServiceClientLogin _loginClient;

        /// <summary>
        /// 可以根据提供的一个地址去分析获取一个有效的地址，找不到时返回null
        /// </summary>
        private string GetValidAddress(string address)
        {
            ServiceClientCommonToken serviceClientCommon;
            foreach (var tempAddress in GetFullAddress(address).Distinct())
            {
                serviceClientCommon = new ServiceClientCommonToken(tempAddress);
                // An address counts as valid only when its version endpoint returns an object with
                // non-null CompanyCodeInfo; candidates are tried in order, so https is tried
                // before http.
                if (TryGetCompanyCodeInfo(serviceClientCommon, out var companyCodeInfo))
                {
                    return tempAddress;
                }
            }

            // null tells LoginClient that no candidate responded.
            return null;
        }

        /// <summary>
        /// 获取单位二维码客户端
        /// </summary>
        public bool TryGetCompanyCodeInfo(AbstractService service, out JsonCompanyCodeInfo companyCodeInfo)
        {
            // Any response without CompanyCodeInfo, including a null response, counts as failure,
            // yet companyCodeInfo still carries whatever was returned.
            companyCodeInfo = GetServiceVersion(service);
            return companyCodeInfo?.CompanyCodeInfo != null;
        }

        /// <summary>
        /// 获取单位二维码对象(包括了企业码和个人码的对象)
        /// </summary>
        public JsonCompanyCodeInfo GetCompanyCodeInfo()
        {
            if (LoginClient == null)
            {
                return null;
            }

            // Queries through a fresh token client on the address the login client was built with,
            // so the result reflects the server currently in use.
            var address = LoginClient?.GetInitAddress();
            TryGetCompanyCodeInfo(new ServiceClientCommonToken(address), out var companyCodeInfo);

            return companyCodeInfo;
        }

        /// <summary>
        /// 获取某个版本（get请求）
        /// </summary>
        private JsonCompanyCodeInfo GetServiceVersion(AbstractService clientLogin)
        {
            // The callback logs and passes the raw response text through unchanged.
            var result = clientLogin.QueryStrGetWebService<JsonCompanyCodeInfo>(@"third/version/getCurVersion.htm", null, null, str =>
            {
                LogHelper.Info("获取版本号成功");
                return str;
            });
            return result;
        }

        /// <summary>
        /// 获取验证码
        /// </summary>
        public Json_ResposeBase GetVaildCode(string phoneNumber, string opsId, string captcha)
        {
            // Sends phone, operation id and image captcha; when LoginClient is null the method
            // returns null without a request.
            var jsonContent = new JObject
            {
                ["phone"] = phoneNumber,
                ["opsid"] = opsId,
                ["captcha"] = captcha
            }.JsonSerializeObject();
            return LoginClient?.QueryStrPostJsonWebService<Json_ResposeBase>(@"identification/short-msg/rp", jsonContent, null, useDataSourceObj: str =>
            {
                LogHelper.Info($"获取验证码的返回结果：{str}");
                return str;
            });
        }

        /// <summary>
        /// 验证图片验证码的验证码 返回bool表示成功失败，out参数有服务器返回的对象
        /// </summary>
        public bool CheckValidCode(string opsId, string validCode, out JsonPhoneCodeInfo codeInfo, out string token, out string longToken)
        {
            var jsonContent = new JObject
            {
                ["opsid"] = opsId,
                ["code"] = validCode
            }.JsonSerializeObject();

            // Out parameters cannot be assigned inside a lambda, so the callback writes into these
            // locals, which are copied to token and longToken after the call.
            string tempToken = null;
            string tempLongToken = null;

            codeInfo = LoginClient?.QueryStrPostJsonWebService<JsonPhoneCodeInfo>(@"identification/short-msg/eu", jsonContent, null, useDataSourceObj: str =>
            {
                LogHelper.Info($"检测手机号验证码返回结果：{str}");
                return str;
            }, dict =>
            {
                dict.TryGetToken(out tempToken);
                dict.TryGetLongToken(out tempLongToken);
            });

            token = tempToken;
            longToken = tempLongToken;

            // Success needs a response with non-negative Status; a null client or no response
            // gives false.
            return codeInfo != null && codeInfo.Status >= 0;
        }

        /// <summary>
        /// 检查用户的登录名和密码
        /// </summary>
        public Json_ResposeBase CheckAccountLogin(string userName, string password, string opsId, string captcha,
            out string token, out string longToken)
        {
            try
            {
                // The salt is a random integer in [10000, 100000), so always five digits; it is
                // prepended to the password before RSA encryption and also sent in plain as
                // "salt".
                var salt = NextSalt(10000, 100000).ToString();

                var jsonContent = new JObject
                {
                    ["un"] = userName,
                    ["up"] = EncryptHelper.RSAEncrypt(salt + password, PublicXmlKey),
                    ["salt"] = salt,
                    ["captcha"] = captcha,
                    ["opsid"] = opsId
                }.JsonSerializeObject();

                string tempToken = null;
                string tempLongToken = null;

                // LoginClient is used without a null check; if it is null, the
                // NullReferenceException lands in the catch below and the call reports a failed
                // login.
                var resultJson = LoginClient.QueryStrPostJsonWebService<Json_ResposeResultDefault>(@"identification/user-pass", jsonContent, null, null, dictionary =>
                {
                    dictionary.TryGetToken(out tempToken);
                    dictionary.TryGetLongToken(out tempLongToken);
                });


                token = tempToken;
                longToken = tempLongToken;
                return resultJson;
            }
            catch (Exception ex)
            {
                // Every exception becomes a response with Status -1 and null tokens, so callers
                // never see the exception itself.
                LogHelper.Error(ex);
                token = null;
                longToken = null;
                return new Json_ResposeResultDefault
                {
                    Status = -1,
                    Message = "登录失败"
                };
            }
        }

        /// <summary>
        /// 生成盐值，范围为[minValue, maxValue)
        /// </summary>
        private static int NextSalt(int minValue, int maxValue)
        {
            // Callers must pass minValue < maxValue; a zero range would make the modulo below
            // divide by zero.
            var range = (uint)(maxValue - minValue);
            // Rejection sampling keeps the result uniform: for the range 90000 used by
            // CheckAccountLogin, uint.MaxValue % 90000 is 77295, so limit is 4294890000, exactly
            // 47721 × 90000, and every remainder comes from the same number of raw values.
            var limit = uint.MaxValue - uint.MaxValue % range;
            var bytes = new byte[4];
            using (var rng = new RNGCryptoServiceProvider())
            {
                uint value;
                do
                {
                    // Raw values at or above limit are discarded and redrawn; for this range the
                    // chance of a redraw is below one in fifty thousand.
                    rng.GetBytes(bytes);
                    value = BitConverter.ToUInt32(bytes, 0);
                } while (value >= limit);

                // Adding minValue shifts the remainder into range, e.g. value 123456 gives 10000 +
                // 123456 % 90000 = 43456.
                return (int)(minValue + value % range);
            }
        }

        /// <summary>
        /// 获取换肤推送的图片
        /// </summary>
        public JsonFindRotateByAddressNumber GetFindRotateImages(string typeNumber, int total, int userType = 0)
        {
            // Sends the address number, the user type as "personStart", and how many images to
            // fetch.
            var dictionary = new Dictionary<string, object>
            {
                {"number", typeNumber},
                {"personStart", userType},
                {"total", total} // 获取图片数量
            };

            // Resolves the client from SimpleIoc rather than LoginClient, so Init must have
            // registered one beforehand.
            var jsonResultBase = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<AbstractService>().
                QueryStrGetWebService<JsonFindRotateByAddressNumber>(@"third/pictureRotateAddress/findRotateByAddressNumber.htm", dictionary, url =>
                {
                    LogHelper.Info($"获取推送图片：{url}");
                }, useDataSourceObj: str =>
                {
                    LogHelper.Info($"获取推送图片返回结果：{str}");
                    return str;
                });

            return jsonResultBase;
        }

        /// <summary>
        /// 返回 登录用的二维码对象
        /// </summary>
        public QRCodeInfo GetQRCode()
        {
            var directionary = new Dictionary<string, object>
            {
                {"client", "pc-message"},
                {"version", "V1.0"}
            };

            // Plain GET with fixed client and version values; a response whose HTTP status check
            // fails yields null.
            var jsonResultBase = LoginClient?.QueryStrGetWebService<JsonLoginQRCodeInfo>(@"identification/qr/rp", directionary);
            if (!jsonResultBase.CheckHttpStatusTo200())
            {
                return null;
            }

            return jsonResultBase.Result;
        }

        /// <summary>
        /// 二维码返回的队形
        /// </summary>
        public JsonScanCodeResultInfo GetScanCodeResultInfo(string opsId, out string token, out string longToken)
        {
            var jsonContent = new JObject
            {
                ["opsid"] = opsId
            }.JsonSerializeObject();

            var directionary = new Dictionary<string, object>
            {
                {"client", "pc-message"},
                {"version", "V1.0"}
            };

            string tempToken = null;
            string tempLongToken = null;

            // Posts to the same path GetQRCode reads with GET, sending the operation id in the
            // body plus the same client and version values; tokens come from the response
            // callback.
            var jsonResultBase = LoginClient?.QueryStrPostJsonWebService<JsonScanCodeResultInfo>(@"identification/qr/rp", jsonContent, directionary, useDataSourceObj: null, dict =>
            {
                dict.TryGetToken(out tempToken);
                dict.TryGetLongToken(out tempLongToken);
            });

            token = tempToken;
            longToken = tempLongToken;

            return jsonResultBase;
        }

        /// <summary>
        /// 判断登录
        /// </summary>
        public bool SelectLoginUserName(string opsId, string userId, out string token, out string longToken)
        {
            string tempToken = null;
            string tempLongToken = null;
            try
            {
                var keyValuePairs = new Dictionary<string, object>();
                keyValuePairs.Add("opsid", opsId);
                keyValuePairs.Add("userId", userId);

                // GET on the path CheckValidCode posts to, with opsid and userId as parameters.
                var returnObj = LoginClient?.QueryStrGetWebService<JsonScanCodeResultInfo>(@"identification/short-msg/eu", keyValuePairs, null, useDataSourceObj: null, dict =>
                {
                    dict.TryGetToken(out tempToken);
                    dict.TryGetLongToken(out tempLongToken);
                });

                token = tempToken;
                longToken = tempLongToken;

                // The result is only whether the HTTP status check passes; the body is not
                // otherwise inspected.
                return returnObj.CheckHttpStatusTo200();
            }
            catch (Exception)
            {
                // Any exception returns false with both tokens null.
                token = null;
                longToken = null;
                return false;
            }
        }
        /// <summary>
        /// 从一个未知的address信息里分析到一个完整的地址队列（就是地址的可能放下你）
        /// </summary>
        public static IEnumerable<string> GetFullAddress(string address, string defaultSuffis = "ynedut")
        {
            // Blank input is yielded unchanged as the only candidate, with no normalization.
            if (string.IsNullOrWhiteSpace(address))
            {
                yield return address;
                yield break;
            }

            var tempAddress = address.Trim().ToLower();

            // 如果没有http或者https，给它加上https和http
            var isHttp = false;
            // Addresses without a scheme get a leading "://", ":" or "//" removed and are later
            // offered with both https and http; addresses that have a scheme keep it.
            if (tempAddress.StartsWith("http://") || tempAddress.StartsWith("https://"))
            {
                // nothing
            }
            else
            {
                // 去掉开头的"://"或":"，否则地址解析失败
                if (tempAddress.StartsWith("://"))
                    tempAddress = tempAddress.Substring(3);
                if (tempAddress.StartsWith(":"))
                    tempAddress = tempAddress.Substring(1);


                // 去掉开头的"//"，否则地址解析失败
                if (tempAddress.StartsWith("//"))
                    tempAddress = tempAddress.Substring(2);
                // http没有，加上去
                isHttp = true;
            }

            // Trailing backslashes are stripped before slashes, so "host/\" ends as "host" but
            // "host\/" keeps its backslash.
            while (tempAddress.EndsWith("\\"))
            {
                tempAddress = tempAddress.Substring(0, tempAddress.Length - 1);
            }

            while (tempAddress.EndsWith("/"))
            {
                tempAddress = tempAddress.Substring(0, tempAddress.Length - 1);
            }

            // The suffix is appended only when missing, so an address already ending in it is not
            // doubled; the check is a plain EndsWith, so any address ending in those letters
            // counts.
            if (!tempAddress.EndsWith(defaultSuffis))
            {
                tempAddress = tempAddress + "/" + defaultSuffis;
            }

            if (isHttp)
            {
                yield return "https://" + tempAddress;
                yield return "http://" + tempAddress;
            }
            else
            {
                yield return tempAddress;
            }

            // The untouched original is yielded last as a fallback.
            yield return address;
        }

        /// <summary>
        /// 获取登录服务日志输入参数
        /// </summary>
        private static Dictionary<string, object> GetLogDictionary(LoginWay loginWay, string productVersion)
        {
            // Both values are computed at call time; GetLocalIp does a DNS lookup of the local
            // host name.
            return new Dictionary<string, object>
            {
                { "ip", GetLocalIp() },
                { "desc", GetDesc(productVersion) }
            };
        }

        /// <summary>
        /// 获取ip
        /// </summary>
        private static string GetLocalIp()
        {
            System.Net.IPAddress ipV4Address = null;

            var ipHostEntry = System.Net.Dns.GetHostName();
            // Takes the first IPv4 address of the local host; with none, it falls back to
            // loopback.
            ipV4Address = System.Net.Dns.GetHostAddresses(ipHostEntry).FirstOrDefault(ip =>
                ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);

            if (ipV4Address == null)
            {
                ipV4Address = System.Net.IPAddress.Parse("127.0.0.1");
            }

            return ipV4Address.ToString();
        }

        /// <summary>
        /// 获取编号，主要用于日志
        /// </summary>
        private static string GetDesc(string productVersion)
        {
            // 获取的是否是64位的编码
            var bitDesc = Environment.Is64BitOperatingSystem ? "64" : "32";
            var osVersion = Environment.OSVersion.ToString();

            // Combines the software version, the OS version string and 64 or 32 bit into one line.
            return $"软件版本号:{productVersion}，操作系统:{ osVersion },{ bitDesc }位";
        }

        /// <summary>
        /// 获取是否显示图形验证码
        /// </summary>
        public Tuple<bool/*是否显示图形验证码*/, string/*opsid*/> GetIsShowImageValidCode(string type, string value)
        {
            // Default: no captcha and no operation id.
            var returnBoolTuple = new Tuple<bool, string>(false, null);

            // An empty value skips the request entirely.
            if (string.IsNullOrEmpty(value))
            {
                return returnBoolTuple;
            }

            var dictionary = new Dictionary<string, object>();
            dictionary["type"] = type;
            dictionary["value"] = value;
            var result = LoginClient?.QueryStrGetWebService<Json_ResposeResultBase<OpsIdInfo>>(@"identification/captcha", dictionary);

            // Status 2003 is the only status treated as requiring an image captcha; the operation
            // id is returned either way, and a null response gives (false, null).
            return new Tuple<bool, string>(result?.Status == 2003, result?.Result?.OpsId);
        }

        /// <summary>
        /// 获取图片验证
        /// </summary>
        public ImageValidCodeInfo GetImageValidCode(string opsId)
        {
            // The operation id is the one GetIsShowImageValidCode returns, and it is required.
            if (string.IsNullOrEmpty(opsId))
            {
                throw new ArgumentNullException("获取图形验证码接口中，ospid参数不能为空");
            }

            // Posts to the same captcha path that GetIsShowImageValidCode reads with GET; a null
            // client or response gives null.
            var result = LoginClient?.QueryStrPostJsonWebService<Json_ResposeResultBase<ImageValidCodeInfo>>(@"identification/captcha", new OpsIdInfo()
            {
                OpsId = opsId
            }.JsonSerializeObject());

            return result?.Result;
        }

        /// <summary>
        /// 自动登录服务
        /// </summary>
        public Json_ResposeResultBase<string> AutoLogin(string loginWay, string longToken)
        {
            // The long token from an earlier login is sent to obtain a new token.
            var jsonParam = new JObject
            {
                ["token"] = longToken,
                ["loginWay"] = loginWay
            }.JsonSerializeObject();

            string tempToken = null;
            var result = LoginClient?.QueryStrPostJsonWebService<Json_ResposeResultBase<string>>(@"identification/token/eu", jsonParam, null, useDataSourceObj: null, dictionary =>
            {
                dictionary.TryGetToken(out tempToken);
            });

            // No client or no response gives a failure with Status -1 rather than null.
            if (result == null)
            {
                return new Json_ResposeResultBase<string> { Status = -1 };
            }

            if (result.GetIsSuccess())
            {
                // On success the Result from the body is replaced by the token read in the
                // callback, so callers get that token in Result.
                result.Result = tempToken;
            }

            return result;
        }

        /// <summary>
        /// Created eagerly when the class is first used; Instance always returns this object.
        /// </summary>
        private static DataService _instance = new DataService();

        /// <summary>
        /// 单例
        /// </summary>
        public static DataService Instance => _instance;
    }
}
