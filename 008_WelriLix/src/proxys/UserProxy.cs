/*
 * Keeps one shared in-memory list of User records for the signed-in session and answers lookups,
 * name and gender queries and per-user directory requests from it. LoadUserDb installs the list
 * wholesale; LoadUpdateUserInfo, UpdateUserData and the SaveUserInfo overloads merge changes into
 * it, and some of them also write to the SQLite user table through userInfoDAL. The current
 * account number sits in a static field that the static helpers read and that CurrentUser resolves
 * against the list. GetUnKownUser fetches missing users over XMPP and blocks the caller for up to
 * 20 seconds.
 */
using System;
using System.Collections.Generic;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.IEqualityComparer;
using WelriLix.Common.Receive;
using WelriLix.DataAccess.Sqlite;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
using WelriLix.facd;
using System.Linq;
using System.Drawing.Imaging;
using System.Windows;


namespace WelriLix.proxys
{
    /// <summary>
    /// 用户清单
    /// </summary>
    public class UserProxy
    {
        static UserProxy()
        {
        }

        /// <summary>
        /// Starts empty, so lookups before LoadUserDb find nothing rather than throwing; LoadUserDb
        /// replaces the reference.
        /// </summary>
        private List<User> _users = new List<User>();
        /// <summary>
        /// Creates the single instance on first read and returns the same object afterwards.
        /// </summary>
        public static UserProxy Instance
        {
            get {
                if (instance == null)
                {
                    instance = new UserProxy();
                }
                return instance;
            }
        }
        /// <summary>
        /// 400电话对应的商户账号 ，为空表示非400转接
        /// </summary>
        public string QuaradorUserNo { get; set; }

        /// <summary>
		/// 用户类型  = 0普通员工 1外线用户  2 医务端  3外部客户端   医视通的普通员工 
		/// </summary>
		public int UserType { get; set; }
        /// <summary>
        /// Backing field for Instance; static members such as LoadUserDb2 and UpdateUserData reach
        /// the list through it.
        /// </summary>
        private static UserProxy instance;

        /// <summary>
        /// Static, so GetUserNoFromThirdNo and IsCurUser can read the current account without an
        /// instance.
        /// </summary>
        private static string _currentUserNo;

        /// <summary>
        /// 当前用户账号，如果saas系统，包含后缀
        /// </summary>
        public string CurrentUserNo
        {
            get { return _currentUserNo; }
            set { _currentUserNo = value; }
        }

        /// <summary>
        /// Throws NullReferenceException while no current account has been set, because
        /// GetThirdUserNo splits the value directly.
        /// </summary>
        public string ThirdUserNo {
            get {
                 return  GetThirdUserNo(_currentUserNo);
            }
        }

        /// <summary>
        /// Applies GetThirdUserNo to each cached user's GetId() and returns the first whose prefix
        /// equals thirdId, or null if none matches.
        /// </summary>
        public User GetUserFromThirdId(string thirdId)
        {
            return GetAll().FirstOrDefault(m => GetThirdUserNo(m.GetId())== thirdId);
        }

        /// <summary>
        /// Keeps the text before the first underscore: "1001_shop" gives "1001", and a value with
        /// no underscore comes back whole.
        /// </summary>
        public static string GetThirdUserNo(string userNo)
        {
            return userNo.Split('_')[0];
        }


        /// <summary>
        /// The account of a third-party number: the number with the current account's suffix,
        /// so "1002" gives "1002_shop" when the current account is "1001_shop".
        /// </summary>
        public static string GetUserNoFromThirdNo(string thirdNo)
        {
            // The suffix starts at the first underscore, so for "1001_shop" the index is 4 and
            // Substring gives "_shop".
            int index = _currentUserNo == null ? -1 : _currentUserNo.IndexOf('_');
            // A null current account, one without an underscore, or a null thirdNo returns thirdNo
            // unchanged.
            return index < 0 || thirdNo == null ? thirdNo : thirdNo + _currentUserNo.Substring(index);
        }

        /// <summary>
        /// Plain string equality with no trimming or suffix handling, so "1001" does not match
        /// "1001_shop".
        /// </summary>
        public static bool IsCurUser(string userNo) {
            return _currentUserNo == userNo;
        }

        /// <summary>
        /// Caches the resolved current user; once set it is kept even if LoadUserDb later replaces
        /// the list.
        /// </summary>
        private User meObj;

        /// <summary>
        /// 当前用户信息
        /// </summary>
        public User CurrentUser {
            get {
                if (meObj != null)
                    return meObj;
                if (_currentUserNo != null)
                {
                    // Only a successful lookup is cached, so an unresolved user is searched again
                    // on the next read.
                    meObj=GetUserBy(_currentUserNo);
                }
                if (meObj == null)
                {
                    // Placeholder built fresh on every read while the account is not in the list;
                    // only UserNo is filled.
                    return new User() { UserNo = CurrentUserNo };
                }
                return meObj;
            }
            set { meObj = value; }
        }




        /// <summary>
        /// 获取清单
        /// </summary>
        /// <returns></returns>
        public List<User> GetAll()
        {
            // Returns a new list, so callers can add or remove without touching the cache, though
            // the User objects are shared.
            return _users == null ? new List<User>() : _users.ToList();
        }

        /// <summary>
        /// Reads straight from the database and leaves the in-memory list untouched.
        /// </summary>
        public List<User> GetAllFromDb()
        {
            userInfoDAL dal = new userInfoDAL();
           return  dal.GetAllList();
        }

        /// <summary>
        /// 获取相应的清单
        /// </summary>
        /// <returns></returns>
        public List<User> GetAll(List<string> userList)
        {
            // Output has one entry per input account in the same order; unknown accounts give null
            // entries rather than being dropped.
            List<User> list = new List<User>();
            foreach (var str in userList)
            {
                list.Add(GetUserBy(str));
            }
            return list;
        }

        /// <summary>
        /// 用户
        /// </summary>
        /// <param name="userNo"></param>
        /// <returns></returns>
        public User this[string userNo]
        {
            get
            {
                return GetUserBy(userNo);
            }
        }

        /// <summary>
        /// 根据用户账号获取用户详情
        /// </summary>
        /// <param name="usNo"></param>
        /// <returns></returns>
        public User GetUserBy(string usNo)
        {
            // Accepts a bare account or a JID-like form: "1001@host" is cut to "1001". An '@' at
            // position 0 or 1 is left in place.
            if (string.IsNullOrEmpty(usNo)) return null;
            if (usNo.IndexOf("@") > 1)
                usNo = usNo.Split('@')[0].ToString();

            
            // Only the argument is trimmed; stored UserNo values must already match exactly. The
            // first match wins.
            return _users.Find(c => c.UserNo == usNo.Trim());
        }



        public string GetUserName(string userNo)
        {
            var user = GetUserBy(userNo);
            // Unknown accounts give an empty string, never null.
            if (user == null) return string.Empty;
            return user.UserName;
        }

        public string GetUserName()
        {
            if (this.CurrentUser != null)
            {
                // The placeholder from CurrentUser carries no name, so this can still return null.
                return this.CurrentUser.UserName;
            }
            return string.Empty;
        }

        public bool GetUserIsGirl(string userNo)
        {
            var user = GetUserBy(userNo);
            // True for any gender other than "1", including null or empty; GetIsGirl instead
            // requires "2".
            return user != null && user.Gender != "1";
        }


        /// <summary>
        /// 获取某用户详情
        /// </summary>
        /// <param name="userNo"></param>
        public User GetUserDetail(string userNo)
        {
            return GetUserBy(userNo);
        }



        /// <summary>
        /// 根据DB的userInfo对象，转换为 User对象
        /// </summary>
        /// <param name="model">DB的userInfo对象</param>
        /// <returns></returns>
        private User ConvertToUserObject(userInfoModel model)
        {
            // Throws if userName is null because the name is trimmed; the JSON overload below
            // copies it untrimmed.
            return new User()
            {
                CreateTime = model.createTime,
                DayOfBirth = model.dayOfBirth,
                Email = model.email,
                Gender = model.gender,
                HeadUrl = model.headUrl,
                JoinTime = model.joinTime,
                OrdId = model.ordId,
                Post = model.post,
                RemoveTag = model.removeTag,
                Sigature = model.sigature,
                Telephone = model.telephone,
                UserName = model.userName.Trim(),
                UserNo = model.userNo,
                UserType = model.userType
            };
        }

        private User ConvertToUserObject(JsonUserinfoData jsonUser)
        {
            return new User()
            {
                CreateTime = jsonUser.createTime,
                DayOfBirth = jsonUser.dayOfBirth,
                Email = jsonUser.email,
                Gender = jsonUser.gender,
                HeadUrl = jsonUser.headUrl,
                JoinTime = jsonUser.joinTime,
                OrdId = jsonUser.ordId,
                Post = jsonUser.post,
                RemoveTag = jsonUser.removeTag,
                Sigature = jsonUser.signature,
                Telephone = jsonUser.telephone,
                UserName = jsonUser.userName,
                UserNo = jsonUser.userNo,
                UserType = jsonUser.userType
            };
        }
        /// <summary>
        /// 更改个人签名
        /// </summary>
        /// <param name="sigature"></param>
        /// <param name="action"></param>
        public void UpdateSigature(string usno, string sigature, Action<XmppIqReturnEventArgs> action)
        {
        }

        /// <summary>
        /// 更新自己的签名
        /// </summary>
        /// <param name="sigature"></param>
        public void UpdateSigatureDb(string sigature)
        {
            // Changes the object that CurrentUser returns, then persists it and broadcasts the new
            // text under "_updateSigature".
            this.CurrentUser.Sigature = sigature;
            userInfoDAL dal = new userInfoDAL();
            dal.Update(CurrentUser);
            AppFacde.GetInstance().SendNotification("_updateSigature", sigature);
        }

        /// <summary>
        /// 更改自己的登录密码
        /// </summary>
        /// <param name="password"></param>
        /// <param name="action"></param>
        public void UpdatePassword(string password, Action<XmppIqReturnEventArgs> action)
        {
            // Sends the change through the XMPP server; the action receives the IQ result and
            // nothing is written locally.
            XMPPServerProxy.Instance.UpdateUserPassword(password, action);
        }

        public static void LoadUserDb2(List<User> lstUser)
        {
            // Goes through the static field rather than Instance, so the singleton must already
            // exist or this throws.
            instance.LoadUserDb(lstUser);
        }
        /// <summary>
		/// 用户登录加载数据库数据
		/// </summary>
		/// <param name="lstUser"></param>
		public void LoadUserDb(List<User> lstUser)
        {
            // Keeps the caller's list itself as the cache, so later changes made through either
            // reference are shared.
            _users = lstUser;
        }

        /// <summary>
        /// Merges by UserNo: a known user is overwritten field by field and an unknown one is
        /// appended as given.
        /// </summary>
        public void LoadUpdateUserInfo(List<User> lstUser) {
            if (_users == null)
            {
                _users = new List<User>();
            }
            foreach (User user in lstUser)
            {
                User u2 = _users.FirstOrDefault(m => m.UserNo == user.UserNo);
                if (u2 != null)
                {
                    // Users marked removed or unknown are left as they are; Email, Post and
                    // signature are not copied in any case.
                    if (u2.RemoveTag == (int)RemoveTagEnum.NotRemove)
                    {
                        u2.UserName = user.UserName;
                        u2.Password = user.Password;
                        u2.Gender = user.Gender;
                        u2.DayOfBirth = user.DayOfBirth;
                        u2.JoinTime = user.JoinTime;
                        u2.UserType = user.UserType;
                        u2.CreateTime = user.CreateTime;
                        u2.ModifyTime = user.ModifyTime;
                        u2.Telephone = user.Telephone;
                        u2.HeadUrl = user.HeadUrl;
                    }
                }
                else
                {
                    this._users.Add(user);
                }
            }
        }

        /// <summary>
        /// 保存用户数据
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="telphone"></param>
        /// <param name="email"></param>
        /// <param name="signature"></param>
        public User SaveUserInfo(string uid, string telphone, string email, string signature)
        {
            userInfoDAL dal = new userInfoDAL();
            // The account must be in the list; otherwise userinfo is null and the next line
            // throws.
            User userinfo = GetUserBy(uid);
            userinfo.Telephone = telphone;
            userinfo.Email = email;
            userinfo.Sigature = signature;
            dal.Update(userinfo);
            return userinfo;
        }

        public static List<User>GetUnKownUser(List<string>lstUnKownUser)
        {
            List<User> lstUser = null;
            // Starts unsignalled; the callback sets it on success or failure, releasing the wait
            // below.
            var mEvent = new System.Threading.AutoResetEvent(false);
            XMPPServerProxy.Instance.GetUserInfo((arg) =>
            {
                if (arg.Status == IqReceiveStatus.Success)
                {
                    lstUser = arg.UserState as List<User>;
                }
                else
                {
                    LogHelper.SaveLogInfo(typeof(UserProxy), "获取未知用户数据失败或者超时...status->" + arg.Status + ", sendValue->" + arg.UserState, LogHelper.LogLevel.Error);
                }
                mEvent.Set();
            }, lstUnKownUser.ToArray(),true);
            // Blocks the calling thread for up to 20000 ms; on timeout or failure the method
            // returns null.
            mEvent.WaitOne(20000);
            return lstUser;
        }

        /// <summary>
        /// 保存未知用户到DB
        /// </summary>
        /// <param name="lstUnkownUser"></param>
        public void SaveUnKownUser(List<User> lstUnkownUser)
        {
            // Null or empty input does nothing, so no database call is made.
            if (lstUnkownUser == null || lstUnkownUser.Count == 0)
            {
                return;
            }

            userInfoDAL dal = new userInfoDAL();
            foreach (User user in lstUnkownUser)
            {
                // Tags every user as unknown before inserting them in one call; this changes the
                // caller's objects, and nothing is added to the in-memory list.
                user.RemoveTag = (int)RemoveTagEnum.UnKnowUser;
            }
            dal.Insert(lstUnkownUser);
        }

        public User SaveUserInfo(User infoData)
        {
            userInfoDAL dal = new userInfoDAL();
            User userinfo = null;
            userinfo = GetUserBy(infoData.UserNo);
            // A known user gets only the listed fields copied and is updated in place, and the
            // cached object is returned rather than infoData.
            if (userinfo != null)
            {
                userinfo.UserType = infoData.UserType;
                userinfo.DayOfBirth = infoData.DayOfBirth;
                userinfo.Telephone = infoData.Telephone;
                userinfo.OfficeTelephone = infoData.OfficeTelephone;
                userinfo.Email = infoData.Email;
                userinfo.HeadUrl = infoData.HeadUrl;
                userinfo.Post = infoData.Post;
                userinfo.Sigature = infoData.Sigature;
                userinfo.LoginName = infoData.LoginName;
                userinfo.MainOrgName = infoData.MainOrgName;
                dal.Update(userinfo);
                return userinfo;
            }
            else
            {
                // A new user is tagged unknown, added to the cache and inserted; the caller's own
                // object becomes the cached entry.
                infoData.RemoveTag = (int)RemoveTagEnum.UnKnowUser;
                this._users.Add(infoData);
                dal.Insert(infoData);
                return infoData;
            }
        }

        /// <summary>
        /// 保存用户数据
        /// </summary>
        /// <param name="json"></param>
        public User SaveUserInfo(string json)
        {
            JsonUserinfoData infoData = JsonToObject.GetUserInfo(json);


            userInfoDAL dal = new userInfoDAL();
            // The lookup uses userNo from the parsed JSON, so an '@' suffix there is stripped as
            // in GetUserBy.
            User userinfo = GetUserBy(infoData.userNo);

            if (userinfo != null)
            {
                userinfo.UserType = infoData.userType;
                userinfo.DayOfBirth = infoData.dayOfBirth;
                userinfo.Telephone = infoData.telephone;
                userinfo.Email = infoData.email;
                userinfo.HeadUrl = infoData.headUrl;
                userinfo.Post = infoData.post;
                userinfo.Sigature = infoData.signature;
                // The existing row is written back to the database with the copied fields.
                dal.Update(userinfo);
            }
            else
            {
                // On this branch the new user goes only into the in-memory list; no DAL call is
                // made and RemoveTag keeps its default.
                userinfo = new User();
                userinfo.UserNo = infoData.userNo;
                userinfo.UserName = infoData.userName;
                userinfo.Telephone = infoData.telephone;
                userinfo.Sigature = infoData.signature;
                userinfo.HeadUrl = infoData.headUrl;
                userinfo.Gender = infoData.gender;
                userinfo.JoinTime = infoData.joinTime;
                userinfo.DayOfBirth = infoData.dayOfBirth;

                _users.Add(userinfo);
            }
            return userinfo;
        }

        /// <summary>
        /// 获取接收到的图片保存的path
        /// </summary>
        /// <returns></returns>
        public string GetReceiveImageDirectory(string userNo)
        {
            // Null or empty means the current account; each directory getter below follows this
            // same fallback before calling LoginUserHelper.
            if (string.IsNullOrEmpty(userNo))
            {
                userNo = _currentUserNo;
            }
            return LoginUserHelper.CreateReceiveImageDirectory(userNo);
        }

        /// <summary>
        /// 获取接收到的文件保存的path
        /// </summary>
        /// <returns></returns>
        public string GetReceiveFileDirectory(string userNo)
        {
            // Same fallback to the current account as the image directory getter.
            if (string.IsNullOrEmpty(userNo))
            {
                userNo = _currentUserNo;
            }
            return LoginUserHelper.CreateReceiveFileDirectory(userNo);
        }

        /// <summary>
        /// 获取临时的文件保存的path
        /// </summary>
        /// <returns>没有/结尾</returns>
        public string GetUserTempFileDirectory(string userNo)
        {
            // Per the summary, the returned path has no trailing slash.
            if (string.IsNullOrEmpty(userNo))
            {
                userNo = _currentUserNo;
            }
            return LoginUserHelper.CreateUserTempFileDirectory(userNo);
        }

        /// <summary>
        /// 获取生成ico图片保存的path
        /// </summary>
        /// <returns></returns>
        public string GetSmallImageDirectory(string userNo)
        {
            // Same fallback to the current account before LoginUserHelper builds the path.
            if (string.IsNullOrEmpty(userNo))
            {
                userNo = _currentUserNo;
            }
            return LoginUserHelper.CreateSmallImageDirectory(userNo);
        }

        public string GetReceiveVoiceImageDirectory(string userNo)
        {
            // Same fallback to the current account before LoginUserHelper builds the path.
            if (string.IsNullOrEmpty(userNo))
            {
                userNo = _currentUserNo;
            }
            return LoginUserHelper.CreateVoiceImageDirectory(userNo);
        }

        /// <summary>
        ///  更新数据
        /// </summary>
        /// <param name="removeUsers"></param>
        /// <param name="addUsers"></param>
        /// <param name="updateUsers"></param>
        public static void UpdateUserData(IEnumerable<User> removeUsers, IEnumerable<User> addUsers, IEnumerable<User> updateUsers)
        {
            // Adds run before updates, so a user present in both ends up as the updated object.
            // Removal runs last, then the full list goes to the organization cache.
            Instance.AddUsers(addUsers);
            Instance.UpdateUsers(updateUsers);
            Instance.RemoveUsers(removeUsers);
            //更新组织架构缓存
            OrganizationDataProxy.Instance.UpdateUser(Instance._users);
        }

        private void RemoveUsers(IEnumerable<User> removeUsers)
        {
            foreach (User user in removeUsers)
            {
                // Only the tag is changed and nothing leaves the list, so the change reaches the
                // cache only if these are the cached objects.
                user.RemoveTag = (int)RemoveTagEnum.All;
            }
        }

        private void UpdateUsers(IEnumerable<User> updateUsers)
        {
            UserListEquality userEquality = new UserListEquality();
            // Drops every cached user that UserListEquality matches with an update, then appends
            // the update objects. Updated users therefore move to the end, and any earlier
            // reference such as the cached CurrentUser keeps the old object.
            _users.RemoveAll(user => updateUsers.Contains(user, userEquality));
            foreach (User user in updateUsers)
            {
                _users.Add(user);
            }
        }

        private void AddUsers(IEnumerable<User> addUsers)
        {
            // Appends without checking for duplicates; an account already in the list gets a
            // second entry.
            foreach (User user in addUsers)
            {
                _users.Add(user);
            }
        }

        /// <summary>
        /// 性别代码 "2" 为女
        /// </summary>
        public static bool GetIsGirl(string gender)
        {
            // Trims before comparing, so " 2" counts; null returns false.
            return gender != null && gender.Trim() == "2";
        }
    }
}
