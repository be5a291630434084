/*
 * Static login-form checks that each return a LoginResult pairing a LoginStatus with a message,
 * where Normal means the input passed and most methods use the string "true" as the success
 * message. CheckUserIsLogin asks the private IsUserLogin helper whether the trimmed account name
 * is already held on this machine, passing the caller's mutex by reference so the callee can
 * assign it. The other checks cover credentials, server settings, e-mail text and address fields
 * independently, testing in a fixed order and reporting only the first failure.
 */
namespace WelriLix
{
    using System.Text.RegularExpressions;
    using System.Threading;
    using WelriLix.Common;

    /// <summary>
    /// 登录结果
    /// </summary>
    public class LoginResult
    {
        /// <summary>
        /// Gets or sets 返回错误提示
        /// </summary>
        public string StrResult { get; set; }

        /// <summary>
        /// Gets or sets 登录状态
        /// </summary>
        public LoginStatus LoginStatus { get; set; }
    }

    /// <summary>
    /// 验证类Bll
    /// </summary>
    public class Validate
    {
        /// <summary>
        /// 验证是否登陆
        /// </summary>
        /// <param name="userNo">账号</param>
        /// <param name="mutex">应用程序互斥体</param>
        /// <returns>是否登陆</returns>
        public static LoginResult CheckUserIsLogin(string userNo, ref Mutex mutex)
        {
            // 登录状态
            LoginStatus loginStatus = LoginStatus.Normal;

            // 用户是否登陆
            string strLogin = "true";

            // Any exception inside the lookup is reported as not logged in, so the result then
            // stays Normal.
            if (IsUserLogin(userNo, ref mutex))
            {
                strLogin = "该用户在本机已经登录！";
                loginStatus = LoginStatus.AlreadyLogin;
            }

            return new LoginResult
            {
                LoginStatus = loginStatus,
                StrResult = strLogin
            };
        }

        /// <summary>
        /// 检测用户名有效性
        /// </summary>
        /// <param name="username">账号</param>
        /// <param name="password">密码</param>
        /// <returns>登录结果对象</returns>
        public static LoginResult LandVal(string username, string password)
        {
            // 登录状态
            LoginStatus loginStatus = LoginStatus.Normal;

            // The character class covers the CJK Unified Ideographs range U+4E00 to U+9FA5, so a
            // single Chinese character in the password fails the check.
            Regex regexCHN = new Regex("[\\u4e00-\\u9fa5]");
            string strUser = "true";
            
            // Checks stop at the first hit: empty account, empty password, account length,
            // password length, Chinese characters. Only exact "" counts as empty, so a value made
            // of spaces passes the first two checks.
            if (username == "")
            {
                strUser = "请输入账号后再登录。";
                loginStatus = LoginStatus.UserError;
            }
            else if (password == "")
            {
                strUser = "请输入密码后再登录。";
                loginStatus = LoginStatus.PasswordError;
            }
            else if (username != "admin" && username.Trim().Length > 50)
            {
                // The account "admin" is exempt from this 50-character limit, which is measured
                // after trimming, while the password limit below counts untrimmed characters.
                strUser = "账号长度不能大于50位。";
                loginStatus = LoginStatus.UserError;
            }
            else if (password.Length > 200)
            {
                strUser = "密码长度不能大于200位。";
                loginStatus = LoginStatus.PasswordError;
            }
            else if (regexCHN.IsMatch(password.Trim()))
            {
                strUser = "密码不能有中文。";
                loginStatus = LoginStatus.PasswordError;
            }

            return new LoginResult
            {
                LoginStatus = loginStatus,
                StrResult = strUser
            };
        }

        /// <summary>
        /// 验证第三方是否输入
        /// </summary>
        /// <param name="thirdServer">第三方</param>
        /// <returns>验证结果</returns>
        public static LoginResult ValideThirdServer(string thirdServer)
        {
            // 登录状态
            LoginStatus loginStatus = LoginStatus.Normal;

            // StrResult always carries this prompt, even when the server text is present, so
            // callers must read LoginStatus, not the message, to tell success from failure.
            string errorMessages = "请输入登录地址！";
            if (string.IsNullOrEmpty(thirdServer))
            {
                loginStatus = LoginStatus.IpError;
            }

            return new LoginResult
            {
                LoginStatus = loginStatus,
                StrResult = errorMessages
            };
        }

        /// <summary>
        /// 验证服务器配置信息
        /// </summary>
        /// <param name="dns">dns</param>
        /// <param name="ip">ip</param>
        /// <param name="port">端口</param>
        /// <returns>是否通过验证</returns>
        public static LoginResult ValideSettingParameter(string dns, string ip, string port)
        {
            // 登录状态
            LoginStatus loginStatus = LoginStatus.Normal;

            Regex regexCHN = new Regex("[\\u4e00-\\u9fa5]");
            string errorMessages = "true";
            // Presence is checked first for domain, IP and port, each returning at once; IP also
            // treats null as missing, while domain and port only treat "" that way.
            if (dns == "")
            {
                errorMessages = "请输入域名！";
                loginStatus = LoginStatus.DnsError;
                return new LoginResult
                {
                    LoginStatus = loginStatus,
                    StrResult = errorMessages
                };
            }
            else if (string.IsNullOrEmpty(ip))
            {
                errorMessages = "请输入IP地址！";
                loginStatus = LoginStatus.IpError;
                return new LoginResult
                {
                    LoginStatus = loginStatus,
                    StrResult = errorMessages
                };
            }
            else if (port == "")
            {
                errorMessages = "请输入Port端口地址！";
                loginStatus = LoginStatus.PortError;
                return new LoginResult
                {
                    LoginStatus = loginStatus,
                    StrResult = errorMessages
                };
            }

            if (dns != "")
            {
                // The 50-character limit counts the untrimmed domain, whereas the
                // Chinese-character test runs on the trimmed text.
                if (dns.Length > 50)
                {
                    errorMessages = "DNS域名长度不能大于50位！";
                    loginStatus = LoginStatus.DnsError;
                    return new LoginResult
                    {
                        LoginStatus = loginStatus,
                        StrResult = errorMessages
                    };
                }
                else if (regexCHN.IsMatch(dns.Trim()))
                {
                    errorMessages = "DNS域名不能有中文！";
                    loginStatus = LoginStatus.DnsError;
                    return new LoginResult
                    {
                        LoginStatus = loginStatus,
                        StrResult = errorMessages
                    };
                }
            }

            if (port != "")
            {
                int tempPort;
                // A non-numeric port such as "80a" fails parsing here; a numeric one is then
                // bounded above, so "8080" ends with Normal and "true" while "70000" gets
                // PortError.
                if (!int.TryParse(port, out tempPort))
                {
                    errorMessages = "该端口port不是合法的端口！";
                    loginStatus = LoginStatus.PortError;
                    return new LoginResult
                    {
                        LoginStatus = loginStatus,
                        StrResult = errorMessages
                    };
                }

                if (tempPort > 65535)
                {
                    errorMessages = "该端口port不是合法的端口！";
                    loginStatus = LoginStatus.PortError;
                    return new LoginResult
                    {
                        LoginStatus = loginStatus,
                        StrResult = errorMessages
                    };
                }
            }

            return new LoginResult
            {
                LoginStatus = loginStatus,
                StrResult = errorMessages
            };
        }

        /// <summary>
        /// 返回用户是否在本机登陆
        /// </summary>
        /// <param name="userName">用户账户</param>
        /// <param name="mutex">应用程序互斥体</param>
        /// <returns>是否登录</returns>
        private static bool IsUserLogin(string userName, ref Mutex mutex)
        {
            bool isLogin = false;
            Common.IsUserLogin loginClass = new Common.IsUserLogin();
            try
            {
                // The key is "WelriLix" followed by the trimmed name, so " bob " and "bob" map to
                // the same key.
                isLogin = loginClass.IsLogin("WelriLix" + userName.Trim(), ref mutex);
            }
            catch (System.Exception)
            {
                isLogin = false;
            }

            return isLogin;
        }

        /// <summary>
        /// 正则表达式验证邮箱
        /// </summary>
        /// <param name="data">需要验证的邮箱</param>
        /// <returns>验证结果</returns>
        public static bool isEmail(string data)
        {
            Regex r = new Regex("^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$");
            return r.IsMatch(data);
        }

        /// <summary>
        /// 验证是否填写地址信息
        /// </summary>
        /// <param name="ipAddress">地址</param>
        /// <param name="domain">域名</param>
        /// <param name="port">端口</param>
        /// <param name="strHint">提示信息</param>
        /// <returns>返回出错类型</returns>
        public static int IsLoginSetTrue(string ipAddress, string domain, string port, ref string strHint)
        {
            // Returns 0 when all fields are usable, 1 for a blank address, 2 for a blank domain
            // and 3 for a blank or out-of-range port; strHint gets the same hint text on every
            // path, success included.
            int retValue = 0;
            strHint = "请检查服务地址，端口是否正确！";
            if (string.IsNullOrWhiteSpace(ipAddress))
            {
                retValue = 1;
            }
            else if (string.IsNullOrWhiteSpace(domain))
            {
                retValue = 2;
            }
            else if (string.IsNullOrWhiteSpace(port))
            {
                retValue = 3;
            }
            else
            {
                int nPort = 0;
                // Unparsable text leaves nPort at 0, so "abc" and "0" are rejected along with
                // anything above 65535, such as "70000".
                int.TryParse(port.Trim(), out nPort);
                if (nPort <= 0 || nPort > 65535)
                {
                    retValue = 3;
                }
            }

            return retValue;
        }
    }
}
