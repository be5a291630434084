/*
 * Keeps the client's login history and a verification-code counter in XML files under the roaming
 * application data folder. Every public call reloads the history from disk through
 * GetHistoryLoginUser. That method prefers the current file. When only the legacy file exists, it
 * builds account entries from that file instead. Every change is written by SaveLoginUser, which
 * rewrites the whole file. Objects and XML are converted both ways through JSON with Json.NET,
 * account passwords are stored encoded by EncryptHelper with one fixed key, and a single shared
 * instance is reached through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using WelriLix.Common;
using WelriLix.PlainObject.Login;
using Newtonsoft.Json;



namespace WelriLix.Services
{
    /// <summary>
    /// 配置服务
    /// </summary>
    public class ConfigService
    {
        /// <summary>
        /// The current store; whenever it exists, the legacy file below is not read at all.
        /// </summary>
        private string _userPath = Path.Combine(GetAppDirectory(), "UserData", "LoginUserNew.xml");

        /// <summary>
        /// Legacy store, read only when the current file is absent; entries converted from it reach
        /// disk only when one of the save methods next runs.
        /// </summary>
        private string _oldUserPath = Path.Combine(GetAppDirectory(), "UserData", "LoginUser.xml");

        /// <summary>
        /// Holds a single count that is not split by phone number.
        /// </summary>
        private string _validCodePath = Path.Combine(GetAppDirectory(), "UserData", "ValidCodeConfigSmesis.xml");

        /// <summary>
        /// Updated on each successful load of the current file; GetHistoryLoginUser reads the file
        /// again on every call rather than reusing this value.
        /// </summary>
        private LoginUserInfo _loginUserInfo = null;

        /// <summary>
        /// 单件实例
        /// </summary>
        public static ConfigService Instance
        {
            get 
            {
                return ConfigService._instance; 
            }
        }

        /// <summary>
        /// Created by the static initializer, so Instance never returns null.
        /// </summary>
        private static ConfigService _instance = new ConfigService();

        /// <summary>
        /// 获取应用程序目录
        /// </summary>
        public static string GetAppDirectory()
        {
            // Ends with the directory separator (a backslash on Windows), so callers can append
            // "UserData\\" straight onto it, as GetOldAllUserList does.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElleTia", "WelriLix") + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// 获取账号登录历史记录
        /// </summary>
        public List<LoginAccountUserData> GetHistoryLoginAccountUser()
        {
            // A fresh copy is loaded on every call, so decoding the passwords in place below
            // changes only the returned objects, not the stored file.
            LoginUserInfo loginUserInfo = GetHistoryLoginUser();
            if (loginUserInfo!=null && loginUserInfo.AccountUsers!=null && loginUserInfo.AccountUsers.Any())
            {
                EncryptHelper decript = new EncryptHelper();
                foreach (LoginAccountUserData item in loginUserInfo.AccountUsers)
                {
                    // Reverses the encoding applied with the same key in SaveAccountLoginUser and
                    // in the legacy conversion, giving callers the plain password.
                    item.Password = decript.Decode(item.Password, "learning");
                }
                return loginUserInfo.AccountUsers;
            }
            else
            {
                // An empty list rather than null covers a missing file, no accounts and a read
                // error alike, so callers can enumerate without checks.
                return new List<LoginAccountUserData>();
            }
        }

        /// <summary>
        /// 获取当前登录的短信用户
        /// </summary>
        public LoginSmsUserData GetHistoryLoginSmsUser()
        {
            LoginUserInfo loginUserInfo = GetHistoryLoginUser();
            if (loginUserInfo != null && loginUserInfo.SmsUsers != null)
            {
                // SaveSmsLoginUser keeps at most one SMS entry, so the first is the latest saved.
                return loginUserInfo.SmsUsers.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Returns the stored history, or null when neither file exists, the legacy reader yields
        /// null, or any step throws; a throw is logged before null is returned.
        /// </summary>
        private LoginUserInfo GetHistoryLoginUser()
        {
            try
            {
                if (!File.Exists(_userPath))
                {
                    if (File.Exists(_oldUserPath))
                    {
                        List<LoginUserData> oldUsers = GetOldAllUserList();
                        if (oldUsers == null)
                        {
                            return null;
                        }
                        else
                        {
                            List<LoginAccountUserData> accountUsers = new List<LoginAccountUserData>();

                            // GetOldAllUserList has already decoded the legacy passwords, so they
                            // are encoded again below to match what the current format stores.
                            EncryptHelper decript = new EncryptHelper();
                            //老版本只考虑账号登录方式
                            foreach (LoginUserData item in oldUsers)
                            {
                                // Convert.ToBoolean accepts only "true" or "false" in any case; a
                                // legacy isSave such as "1" throws FormatException, the catch
                                // below handles it, and the whole history then reads as null.
                                accountUsers.Add(new LoginAccountUserData()
                                {
                                    AutoLoginTime = DateTime.Now,
                                    IsSave = Convert.ToBoolean(item.IsSave),
                                    LastLoginTime = item.RegisterTime,
                                    Password = decript.Encode(item.Password, "learning"),
                                    LoginPassword = string.Empty,//老版本不需要初始密码
                                    UserName = item.UserName,
                                    UserNo = item.UserNo,
                                });
                            }

                            LoginUserInfo userInfo = new LoginUserInfo()
                            {
                                AccountUsers = accountUsers,
                            };
                            return userInfo;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    // With no resolver, loading does not fetch external resources such as a DTD or
                    // external entities.
                    xmlDocument.XmlResolver = null;
                    xmlDocument.Load(_userPath);

                    // Mirrors the conversion in SaveLoginUser (object to JSON to XML), so the
                    // XmlUserInfo shape must stay the same for both directions.
                    XmlUserInfo obj = JsonConvert.DeserializeObject<XmlUserInfo>(JsonConvert.SerializeXmlNode(xmlDocument));
                    _loginUserInfo = obj.UserList;
                    return _loginUserInfo;
                }
            }
            catch (Exception)
            {
                // Malformed XML, a failed conversion or a null root object all end here, and
                // callers treat the null result as no history.
                LogHelper.WriteLog(this.GetType(), "获取历史登录用户数据失败");
            }
            return null;
        }

        /// <summary>
        /// 保存短信登录用户信息
        /// </summary>
        /// <param name="smsData">短信登录用户</param>
        public void SaveSmsLoginUser(LoginSmsUserData smsData)
        {
            LoginUserInfo userInfo = GetHistoryLoginUser();
            if (userInfo == null) userInfo = new LoginUserInfo();
            if (userInfo.SmsUsers == null) userInfo.SmsUsers = new List<LoginSmsUserData>();
            // Clearing before adding leaves exactly one SMS user, the one just passed in.
            userInfo.SmsUsers.Clear();
            userInfo.SmsUsers.Add(smsData);
            SaveLoginUser(userInfo);
        }

        /// <summary>
        /// 保存账号登录用户信息
        /// </summary>
        /// <param name="userInfo">登录账号</param>
        public void SaveAccountLoginUser(LoginAccountUserData userInfo)
        {
            EncryptHelper encript = new EncryptHelper();
            // Encodes the caller's object in place, so after this call userInfo.Password holds the
            // encoded text.
            userInfo.Password = encript.Encode(userInfo.Password, "learning");

            LoginUserInfo loginUserInfo = GetHistoryLoginUser();
            if (loginUserInfo == null) loginUserInfo = new LoginUserInfo();
            if (loginUserInfo.AccountUsers == null) loginUserInfo.AccountUsers = new List<LoginAccountUserData>();
            // Removing by user name and then inserting at the front keeps one entry per name, most
            // recent first; e.g. history [a, b, c] saving b gives [b, a, c].
            loginUserInfo.AccountUsers.RemoveAll(m => m.UserName == userInfo.UserName);
            loginUserInfo.AccountUsers.Insert(0, userInfo);
            SaveLoginUser(loginUserInfo);
        }

        /// <summary>
        /// 获取当前是否保存密码
        /// </summary>
        /// <param name="userName">登录用户账号</param>
        /// <returns>是否保存状态</returns>
        public bool GetAccountIsSavePassword(string userName)
        {
            // An unknown user name or unreadable history yields false.
            bool isSave = false;
            LoginUserInfo loginUserInfo = GetHistoryLoginUser();
            if (loginUserInfo != null && loginUserInfo.AccountUsers != null)
            {
                LoginAccountUserData item = loginUserInfo.AccountUsers.FirstOrDefault(m => m.UserName == userName);
                if (item!=null)
                {
                    isSave = item.IsSave;
                }
            }
            return isSave;
        }

        /// <summary>
        /// 保存账号是否记住密码的状态
        /// </summary>
        /// <param name="userName">登录账号</param>
        /// <param name="isSave">是否保存密码</param>
        public void SaveAccountIsSavePasswor(string userName, bool isSave)
        {
            LoginUserInfo loginUserInfo = GetHistoryLoginUser();
            if (loginUserInfo != null && loginUserInfo.AccountUsers != null)
            {
                LoginAccountUserData item = loginUserInfo.AccountUsers.FirstOrDefault(m => m.UserName == userName);
                // Nothing is written when no entry has this user name.
                if (item != null)
                {
                    item.IsSave = isSave;
                    SaveLoginUser(loginUserInfo);
                }
            }
        }

        /// <summary>
        /// 移除退出的账号
        /// </summary>
        public void RemoveAccountLoginUser(LoginAccountUserData userInfo)
        {
            LoginUserInfo loginUserInfo = GetHistoryLoginUser();
            if (loginUserInfo == null) loginUserInfo = new LoginUserInfo();
            if (loginUserInfo.AccountUsers == null) loginUserInfo.AccountUsers = new List<LoginAccountUserData>();
            // The file is written only when at least one entry matched, so removing an unknown
            // user leaves the disk untouched and creates no file.
            if (loginUserInfo.AccountUsers.RemoveAll(m => m.UserName == userInfo.UserName)>0)
            {
                SaveLoginUser(loginUserInfo);
            }
        }

        private void SaveLoginUser(LoginUserInfo info)
        {
            try
            {
                // Builds an XmlDocument from the JSON form and saves it over the whole file; if
                // the UserData folder does not exist, Save throws and the failure is only logged.
                JsonConvert.DeserializeXmlNode(JsonConvert.SerializeObject(new XmlUserInfo() { UserList = info })).Save(_userPath);                                
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("保存账号登录信息失败：", ex);
            }
        }

        #region  验证码相关
        public int GetValidCodeCount(string phoneNumber)
        {
            // Returns the shared count, which is 0 when the file is missing or unreadable.
            return GetValidCount();
        }
        public void AddValidCodeCount(string phoneNumber, int count = 1)
        {
            int validCount = GetValidCount();
            // A negative stored count restarts from 0; e.g. stored -2 with count 1 saves 1, while
            // stored 3 saves 4.
            if (validCount < 0)
            {
                validCount = 0;
            }
            validCount += count;
            SaveValidCount(validCount);
        }
        public void ClearValidCodeCount(string phoneNumber)
        {
            SaveValidCount(0);
        }

        /// <summary>
        /// Any load or conversion failure is logged and reported as 0, the same value a cleared
        /// counter has.
        /// </summary>
        private int GetValidCount()
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(_validCodePath);

                PhoneValidCodeRootInfo obj = JsonConvert.DeserializeObject<PhoneValidCodeRootInfo>(JsonConvert.SerializeXmlNode(xmlDocument));
                return obj.Root.ValidCount;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("获取验证码次数配置文件失败", ex);
            }            
            return 0;
        }

        /// <summary>
        /// 保存验证码次数配置文件
        /// </summary>
        /// <param name="count"></param>
        private void SaveValidCount(int count)
        {
            try
            {
                // Writes a fresh file holding only this count, replacing whatever was there.
                JsonConvert.DeserializeXmlNode(JsonConvert.SerializeObject(new PhoneValidCodeRootInfo() { Root = new XmlPhoneValidCodeInfo { ValidCount = count } })).Save(_validCodePath);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("保存账号登录信息失败：", ex);
            }
        }
        #endregion
        /// <summary>
        /// Reads the legacy user elements and skips any entry with no userName, a repeated
        /// userName, no userNo, or no folder for that userNo under UserData; the result is ordered
        /// newest registerTime first.
        /// </summary>
        private List<LoginUserData> GetOldAllUserList()
        {
            List<LoginUserData> users = new List<LoginUserData>();
            try
            {
                XMLHelper xmlHelper = new XMLHelper();
                xmlHelper.FilePath = _oldUserPath;
                xmlHelper.OpenXML();
                users = new List<LoginUserData>();
                XmlNodeList nodeList = xmlHelper.xmlDoc.GetElementsByTagName("user");
                string isAuto = null;
                string isSave = null;
                string userName = null;
                string password = null;
                string userNo = string.Empty;
                string userDataPath = string.Empty;
                EncryptHelper encryptHelper = new EncryptHelper();
                // Skipped nodes are collected and removed after the loop, because removing them
                // while the node list is being enumerated would disturb the iteration.
                List<XmlNode> nodeToDelList = new List<XmlNode>();
                foreach (XmlNode node in nodeList)
                {
                    var ele = node.SelectSingleNode("userName");
                    userName = ele == null ? string.Empty : ele.InnerText;
                    if(string.IsNullOrEmpty(userName))
                    {
                        nodeToDelList.Add(node);
                        continue;
                    }
                    // The first element with a given user name is kept, and later duplicates are
                    // dropped.
                    if (users.Exists(m => m.UserName == userName))
                    {
                        nodeToDelList.Add(node);
                        continue;
                    }
                    ele = node.SelectSingleNode("userNo");
                    if(ele == null || string.IsNullOrEmpty(ele.InnerText))
                    {
                        nodeToDelList.Add(node);
                        continue;
                    }

                    userNo = ele.InnerText;
                    // GetAppDirectory ends with a separator, so this yields the UserData folder
                    // with a trailing backslash.
                    userDataPath = GetAppDirectory() + "UserData\\";
                    if (!HasUser(userNo, userDataPath))
                    {
                        nodeToDelList.Add(node);
                        continue;
                    }

                    ele = node.SelectSingleNode("isAuto");
                    // A missing isAuto or isSave element defaults to the text "false".
                    isAuto = ele==null ? "false" : ele.InnerText;

                    ele = node.SelectSingleNode("isSave");
                    isSave = ele == null ? "false" : ele.InnerText;

                    ele = node.SelectSingleNode("password");
                    password = ele == null ? "false" : ele.InnerText;
                    if (!string.IsNullOrEmpty(password))
                    {
                        // Legacy passwords are decoded with the same fixed key used for the
                        // current file.
                        password = encryptHelper.Decode(password, "learning");
                    }

                    ele = node.SelectSingleNode("registerTime");
                    DateTime registerTime;
                    // The TryParse result is ignored; on failure registerTime stays
                    // DateTime.MinValue, which sorts that user last.
                    DateTime.TryParse(ele == null ? "false" : ele.InnerText, out registerTime);

                    LoginUserData data = new LoginUserData()
                    {
                        UserName = userName,
                        UserNo = userNo,
                        IsAuto = isAuto,
                        RegisterTime = registerTime,
                        IsSave = isSave,
                        UserDataPath = userDataPath,
                        Password = password,
                    };
                    users.Add(data);
                }

                foreach(XmlNode nd in nodeToDelList)
                {
                    // Detached nodes have no parent, so they are skipped rather than causing a
                    // null reference.
                    if (nd.ParentNode != null)
                    {
                        nd.ParentNode.RemoveChild(nd);
                    }
                }
            }
            catch (Exception)
            {
            }

            // OrderByDescending is a stable sort, so users with equal times keep their file order.
            users = users.OrderByDescending(it => it.RegisterTime).ToList();
            return users;
        }


        /// <summary>
        /// Checks only that a folder named after the given value exists under userDataPath;
        /// GetOldAllUserList passes the userNo as username.
        /// </summary>
        private static bool HasUser(string username, string userDataPath)
        {
            var fullPath = string.Format("{0}\\{1}", userDataPath, username);
            return Directory.Exists(fullPath);
        }
    }
}
