/*
 * Keeps the history of login users in an XML file under the user's roaming application data
 * folder, read and written through Json.NET's XML-to-JSON conversion. Each public method starts
 * from GetHistoryLoginUser, which reloads the file on every call or, when only the older file
 * exists, builds account entries from it in memory. Write methods change that object and pass it
 * to SaveLoginUser, which rewrites the whole file. Passwords stay encoded in the stored data with
 * EncryptHelper and a fixed key, and GetHistoryLoginAccountUser is the public method that decodes
 * them. At most one SMS user is kept, and account users are ordered most recent first.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using WelriLix.Common;
using WelriLix.PlainObject.Login;
using System.IO;

namespace WelriLix.Services
{
    /// <summary>
    /// 配置服务
    /// </summary>
    public class ConfigService
    {

        /// <summary>
        /// Current history file. GetAppDirectory ends with a backslash, so Path.Combine appends the
        /// parts directly.
        /// </summary>
        private string _userPath = Path.Combine(GetAppDirectory(), "UserData", "LoginUserNew.xml");

        /// <summary>
        /// Older-format history file, read only by the migration branch of GetHistoryLoginUser and
        /// by GetOldAllUserList.
        /// </summary>
        private string _oldUserPath = Path.Combine(GetAppDirectory(), "UserData", "LoginUser.xml");

        public ConfigService()
        {
        }

        private static ConfigService _instance = new ConfigService();

        public static ConfigService Instance
        {
            get { return ConfigService._instance; }
        }

        /// <summary>
        /// 应用程序的根目录
        /// WelriLix\
        /// </summary>
        /// <returns></returns>
        public static string GetAppDirectory()
        {
            // The path is built with literal backslashes and ends with one, so callers can append
            // names directly, as GetOldAllUserList does with "UserData\\".
            return String.Format("{0}\\ElleTia\\WelriLix\\", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
        }


        /// <summary>
        /// 获取账号登录历史用户
        /// </summary>
        /// <returns></returns>
        public List<LoginAccountUserData> GetHistoryLoginAccountUser()
        {
            // Returns an empty list rather than null when there is no file, the load failed, or no
            // accounts are stored, so callers can iterate without checks.
            var accountData = GetHistoryLoginUser();
            if (accountData == null
                || accountData.AccountUsers == null
                || !accountData.AccountUsers.Any())
            {
                return new List<LoginAccountUserData>();
            }
            var encrypt = new EncryptHelper();
            foreach (var item in accountData.AccountUsers)
            {
                // Passwords are decoded in place on the freshly loaded objects. Because every call
                // reloads from disk, this never changes what is stored.
                item.Password = encrypt.Decode(item.Password, "learning");
            }
            return accountData.AccountUsers;
        }

        /// <summary>
        /// 获取手机登录历史用户
        /// </summary>
        /// <returns></returns>
        public LoginSmsUserData GetHistoryLoginSmsUser()
        {
            var accountData = GetHistoryLoginUser();
            if (accountData == null || accountData.SmsUsers == null)
            {
                return null;
            }
            // Only the first SMS user is returned, and SaveSmsLoginUser keeps at most one.
            return accountData.SmsUsers.FirstOrDefault();
        }

        private XmlLoginUserInfo _loginUserInfo;

        /// <summary>
        /// 获取登录历史用户
        /// </summary>
        /// <returns>获取登录历史用户列表</returns>
        private XmlLoginUserInfo GetHistoryLoginUser()
        {
            try
            {
                // Migration path. When the new file is absent but the old one exists, old entries
                // are converted in memory. Nothing is written here, so the new file appears only
                // once a save method calls SaveLoginUser.
                if (!File.Exists(this._userPath))
                {
                    if (File.Exists(this._oldUserPath))
                    {
                        var oldData = GetOldAllUserList();
                        if (oldData == null)
                        {
                            return null;
                        }
                        var accountUserData = new List<LoginAccountUserData>();
                        var encrypt = new EncryptHelper();
                        foreach (var item in oldData)
                        {
                            accountUserData.Add(new LoginAccountUserData()
                            {
                                AutoLoginTime = DateTime.Now,
                                IsSave = Convert.ToBoolean(item.IsSave),
                                LastLoginTime = item.RegisterTime,
                                Password = encrypt.Encode(item.Password, "learning"),
                                LoginPassword = string.Empty,
                                UserName = item.UserName,
                                UserNo = item.UserNo,
                                LongToken = item.LongToken
                            });
                        }
                        return new XmlLoginUserInfo() { AccountUsers = accountUserData };
                    }
                    // Neither file exists. Callers treat null as "no history".
                    return null;
                }

                var xmldoc = new XmlDocument();
                xmldoc.Load(this._userPath);


                // The XML is converted to JSON text and then into XmlUserInfo, mirroring
                // SaveLoginUser, which wraps the data in XmlUserInfo before converting back to
                // XML.
                var json = JsonConvert.DeserializeObject<XmlUserInfo>(JsonConvert.SerializeXmlNode(xmldoc));

                this._loginUserInfo = json.UserList;
                var result = this._loginUserInfo;
                return result;

            }
            catch (Exception)
            {
                // Any load or parse failure, including a malformed file, is logged and reported as
                // null, so save methods then start from an empty history.
                LogHelper.WriteLog(GetType(), "获取历史登录用户数据失败");
            }
            return null;
        }

        /// <summary>
        /// 保存短信登录
        /// </summary>
        /// <param name="smsData"></param>
        public void SaveSmsLoginUser(LoginSmsUserData smsData)
        {
            var xmlData = GetHistoryLoginUser();
            if (xmlData == null)
            {
                xmlData = new XmlLoginUserInfo();
            }
            if (xmlData.SmsUsers == null)
            {
                xmlData.SmsUsers = new List<LoginSmsUserData>();
            }
            // Clearing before adding keeps exactly one SMS user: the latest one saved.
            xmlData.SmsUsers.Clear();
            xmlData.SmsUsers.Add(smsData);
            this.SaveLoginUser(xmlData);
        }

        /// <summary>
        /// 在XML文件中插入或者修改登录账号记录
        /// </summary>
        /// <param name="userInfo">登录的用户数据</param>
        public void SaveAccountLoginUser(LoginAccountUserData userInfo)
        {
            var encrypt = new EncryptHelper();
            // The caller's object is changed in place. After this call its Password holds the
            // encoded value.
            userInfo.Password = encrypt.Encode(userInfo.Password, "learning");

            var xmlData = GetHistoryLoginUser();
            if (xmlData == null)
            {
                xmlData = new XmlLoginUserInfo();
            }
            if (xmlData.AccountUsers == null)
            {
                xmlData.AccountUsers = new List<LoginAccountUserData>();
            }
            // Removing entries with the same user name and then inserting at index 0 keeps names
            // unique and the newest first. For example, [a, b, c] with b saved becomes [b, a, c].
            xmlData.AccountUsers.RemoveAll(m => m.UserName == userInfo.UserName);
            xmlData.AccountUsers.Insert(0, userInfo);

            this.SaveLoginUser(xmlData);

        }

        /// <summary>
        /// 获取账号密码框里面保存密码的状态
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public bool GetAccountIsSavePassword(string userName)
        {
            // Stays false when there is no history, or when no account matches the user name
            // (exact, case-sensitive comparison).
            var result = false;
            var xmlData = GetHistoryLoginUser();
            if (xmlData != null && xmlData.AccountUsers != null)
            {
                var accountData = xmlData.AccountUsers.FirstOrDefault(m => m.UserName == userName);
                if (accountData != null)
                {
                    result = accountData.IsSave;
                }
            }

            return result; ;
        }

        /// <summary>
        /// 账号密码框里面保存密码的状态
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="isSave"></param>
        public void SaveAccountIsSavePasswor(string userName, bool isSave)
        {
            var xmlData = GetHistoryLoginUser();
            if (xmlData != null && xmlData.AccountUsers != null)
            {
                var accountData = xmlData.AccountUsers.FirstOrDefault(m => m.UserName == userName);
                // The file is rewritten only when a matching account exists. Unknown names are
                // ignored without creating an entry.
                if (accountData != null)
                {
                    accountData.IsSave = isSave;
                    this.SaveLoginUser(xmlData);
                }
            }
        }


        /// <summary>
        /// 在XML文件中删除登录账号记录
        /// </summary>
        /// <param name="userInfo">登录的用户数据</param>
        public void RemoveAccountLoginUser(LoginAccountUserData userInfo)
        {
            var xmlData = GetHistoryLoginUser();
            if (xmlData == null)
            {
                xmlData = new XmlLoginUserInfo();
            }
            if (xmlData.AccountUsers == null)
            {
                xmlData.AccountUsers = new List<LoginAccountUserData>();
            }
            var count = xmlData.AccountUsers.RemoveAll(m => m.UserName == userInfo.UserName);
            // Nothing is written when no entry matched. In the migration case the new file
            // therefore stays absent.
            if (count > 0)
            {
                this.SaveLoginUser(xmlData);
            }
        }

        /// <summary>
        /// 保存登录用户的XML数据
        /// </summary>
        private void SaveLoginUser(XmlLoginUserInfo info)
        {
            try
            {
                // Wrapping in XmlUserInfo gives the JSON a single top-level property, which
                // DeserializeXmlNode needs as the XML root element.
                var xmlSource = JsonConvert.SerializeObject(new XmlUserInfo() { UserList = info });

                var xml = JsonConvert.DeserializeXmlNode(xmlSource);
                // The whole file is replaced with the given object. Failures such as a missing
                // UserData folder are logged, not rethrown, so callers cannot tell the save
                // failed.
                xml.Save(this._userPath);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("保存账号登录信息失败：", ex);
            }
        }

        /// <summary>
        /// 获取历史登录用户
        /// </summary>
        /// <returns>获取登录历史用户列表</returns>
        private List<LoginUserData> GetOldAllUserList()
        {
            var result = new List<LoginUserData>();
            try
            {
                var xmlDoc = new XMLHelper();
                xmlDoc.FilePath = _oldUserPath;
                xmlDoc.OpenXML();

                result = new List<LoginUserData>();

                // Each "user" element is one entry. Entries are skipped for an empty user name, a
                // repeated user name (the first one wins), a missing user number, or a missing
                // per-user folder.
                XmlNodeList userNodes = xmlDoc.xmlDoc.GetElementsByTagName("user");

                string isAuto = null;
                string isSave = null;
                string username = null;
                string password;
                string userDataPath = string.Empty;
                string userNo = string.Empty;
                EncryptHelper encrypt = new EncryptHelper();

                var discardNodes = new List<XmlNode>();

                foreach (XmlNode node in userNodes)
                {
                    XmlNode unNode = node.SelectSingleNode("userName");
                    username = unNode == null ? string.Empty : unNode.InnerText;
                    //用户名为空的，舍弃这个节点，防止出现null异常
                    if (string.IsNullOrEmpty(username))
                    {
                        discardNodes.Add(node);
                        continue;
                    }

                    // Matches only against entries already accepted, so the earliest node with a
                    // given name is kept.
                    if (result.Exists(m => m.UserName == username))
                    {
                        discardNodes.Add(node);
                        continue;
                    }

                    unNode = node.SelectSingleNode("userNo");
                    if (unNode == null || string.IsNullOrEmpty(unNode.InnerText))
                    {
                        discardNodes.Add(node);
                        continue;
                    }
                    userNo = unNode.InnerText;

                    // Each accepted entry must have a folder named after its user number under
                    // UserData.
                    userDataPath = GetAppDirectory() + "UserData\\";
                    if (!(HasUser(userNo, userDataPath)))
                    {
                        discardNodes.Add(node);
                        continue;
                    }


                    unNode = node.SelectSingleNode("isAuto");
                    // Missing isAuto and isSave elements default to the text "false", which the
                    // migration later converts with Convert.ToBoolean.
                    isAuto = unNode == null ? "false" : unNode.InnerText;
                    //记住账号
                    unNode = node.SelectSingleNode("isSave");
                    isSave = unNode == null ? "false" : unNode.InnerText;
                    //密码
                    unNode = node.SelectSingleNode("password");
                    password = unNode == null ? "false" : unNode.InnerText;
                    if (!string.IsNullOrEmpty(password))
                    {
                      password= encrypt.Decode(password, "learning"); 
                    }
                    //保存时间
                    unNode = node.SelectSingleNode("registerTime");

                    DateTime registerTime;
                    // If parsing fails, registerTime is DateTime.MinValue, so such entries sort
                    // last in the final ordering.
                    DateTime.TryParse(unNode == null ? "false" : unNode.InnerText, out registerTime);


                    unNode = node.SelectSingleNode("longToken");
                    string longToken = unNode?.InnerText;

                    LoginUserData userData = new LoginUserData();
                    userData.UserName = username;
                    userData.UserNo = userNo;
                    userData.IsAuto = isAuto;
                    userData.RegisterTime = registerTime;
                    userData.IsSave = isSave;
                    userData.UserDataPath = userDataPath;
                    userData.Password = password;
                    userData.LongToken = longToken;

                    result.Add(userData);
                }

                // Rejected nodes are removed only after the loop, because removing them while
                // enumerating the live node list would disturb it. Only the loaded document
                // changes, since this method makes no save call.
                foreach (var node in discardNodes)
                {
                    if (node.ParentNode != null)
                    {
                        node.ParentNode.RemoveChild(node);
                    }
                }
            }
            catch (Exception)
            {
            }

            // An exception inside the try is swallowed, so entries accepted before it are still
            // returned. Sorting newest first by registration time orders the migrated account
            // list.
            result = result.OrderByDescending(it => it.RegisterTime).ToList();
            return result;
        }

        /// <summary>
        /// 是否存在该用户的登录信息，存在则返回true，不存在返回false
        /// </summary>
        /// <param name="username">用户账号</param>
        private static bool HasUser(string username, string userDataPath)
        {
            // Receives the user number, not the name. It checks for a folder with that name under
            // the given user data path.
            return Directory.Exists(string.Format("{0}\\{1}", userDataPath, username));
        }


    }
}
