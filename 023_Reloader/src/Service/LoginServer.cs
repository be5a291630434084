/*
 * Logs in through four numbered stages: 0 fetches a permission token, 1 posts the credentials with
 * it, 2 downloads base data, and 3 replaces the local copies. Login returns the failing stage, or
 * -1 on success. AutoLogin runs Login on a background thread and forwards a failing stage to
 * failCallback. The stages share state through _permissionToken and the static CONSTANT fields, so
 * CheckPermission must precede UserLogin. UserLogin must also set M_ID before stage 3 names the
 * tree file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using CommonJson;
using Reloader.Common;
using Reloader.DAL;
using Reloader.JsonModel;
using Reloader.Model;
using WelriLix.Common.Http;

namespace Reloader.Service
{
    /// <summary>
    /// 登录：权限验证(0)、登录(1)、获取基础数据(2)、更新本地基础数据(3)
    /// </summary>
    public class LoginServer
    {
        /// <summary>
        /// Only the most recent AutoLogin thread is kept; IsThreadRun and StopThread act on it.
        /// </summary>
        private Thread t1;

        /// <summary>
        /// 权限验证得到的平台token，登录请求带上
        /// </summary>
        private string _permissionToken;

        /// <summary>
        /// 自动登录：用CONSTANT中的用户、密码和服务器地址在线程中登录。
        /// 登录成功回调loginCallback(true)；基础数据的进度0、50、100经progressCallback报告；
        /// 失败时failCallback给出阶段与原因
        /// </summary>
        public void AutoLogin(Action<bool> loginCallback, Action<int> progressCallback, Action<int, string> failCallback)
        {
            t1 = new Thread(() =>
            {
                // An abort from StopThread reaches here as ThreadAbortException, which Login
                // rethrows, so stopping reports no failure.
                try
                {
                    int step = Login(CONSTANT.UserName, CONSTANT.UserPassWord, CONSTANT.ServerUrl, CONSTANT.isAutoLogin, loginCallback, progressCallback, out string error);
                    // A stage of 0 or more means failure; on -1 nothing goes to failCallback,
                    // because loginCallback already signalled success.
                    if (step >= 0)
                    {
                        failCallback(step, error);
                    }
                }
                catch (ThreadAbortException)
                {
                }
            });
            t1.IsBackground = true;
            t1.Start();
        }

        /// <summary>
        /// 登录并更新基础数据，返回-1表示成功，否则返回出错的阶段
        /// </summary>
        public int Login(string userName, string passWord, string serverUrl, bool isAutoLogin, Action<bool> loginCallback, Action<int> progressCallback, out string error)
        {
            // The catch below returns the stage in progress; for example, an exception while
            // fetching courses returns 2.
            int step = 0;
            error = string.Empty;
            try
            {
                // Both addresses are set before any request, so they keep the new URL even when
                // login then fails.
                CONSTANT.ServerUrl = serverUrl;
                CONSTANT.V8ServerUrl = serverUrl;
                if (!CheckPermission(serverUrl, out error))
                {
                    return step;
                }

                step = 1;
                if (!UserLogin(userName, passWord, serverUrl, isAutoLogin, out error))
                {
                    return step;
                }
                // Only success is signalled here, before base data loads; later failures come back
                // through the return value.
                loginCallback?.Invoke(true);
                progressCallback?.Invoke(0);

                step = 2;
                // Every download finishes before stage 3 writes anything, so a failed request
                // leaves the stored base data untouched.
                var resourceTypes = GetList<ResourceType>(ServiceV8Helper.ResourceTypeMethod);
                var documentConfig = GetResult<DocumentConfigInfo>(ServiceV8Helper.DocumentConfigMethod);
                List<LMS_SPECIALTY_COURSE> courses = null;
                List<TreeItem> categories = null;
                // Cloud resource mode fetches the category tree; course mode fetches the user's
                // courses. The other list stays null and unused.
                if (CONSTANT.isCloudResource)
                {
                    categories = GetList<TreeItem>(ServiceV8Helper.CategoryTreeMethod);
                }
                else
                {
                    courses = GetList<LMS_SPECIALTY_COURSE>(ServiceV8Helper.MyCourseMethod);
                }
                progressCallback?.Invoke(50);

                step = 3;
                dBASE_DATA dbBase = new dBASE_DATA();
                // Delete-then-insert replaces the whole local resource type table with the
                // downloaded list.
                dbBase.LearningResourceType_deleteAll();
                dbBase.LearningResourceType_Insert(resourceTypes);
                CONSTANT.DocumentConfigInfo = documentConfig;
                if (CONSTANT.isCloudResource)
                {
                    // One tree file per user: M_ID 42 gives user_42.json in the user data folder.
                    string treeFile = Path.Combine(CONSTANT.userAppDataDirectory, "user_" + CONSTANT.currentUser.M_ID + ".json");
                    File.WriteAllText(treeFile, categories.JsonSerializeObject());
                }
                else
                {
                    dLMS_SPECIALTY_COURSE dbCourse = new dLMS_SPECIALTY_COURSE();
                    // Clears only this user's stored courses, then tags each downloaded course
                    // with the same M_ID before inserting it.
                    dbCourse.MyCourser_deleteALL(CONSTANT.currentUser.M_ID);
                    foreach (var course in courses)
                    {
                        course.UserID = CONSTANT.currentUser.M_ID;
                    }
                    dbCourse.MyCourse_Insert(courses);
                }
                progressCallback?.Invoke(100);
                return -1;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogHelper.Error("登录失败", ex);
                error = ex.Message;
                return step;
            }
        }

        /// <summary>
        /// 用客户端的访问密钥向平台取token
        /// </summary>
        private bool CheckPermission(string serverUrl, out string error)
        {
            // A trailing '/' is trimmed from the address. The call fails on a null reply, a
            // non-zero status or an empty token; a valid token is kept for UserLogin's header.
            var result = CommonToken.GetToken(serverUrl.TrimEnd('/')).JsonDeserializeObject<Json_ResposeResultBase<string>>();
            if (result == null || result.Status != 0 || string.IsNullOrEmpty(result.Result))
            {
                error = result == null ? string.Empty : result.Message;
                return false;
            }
            _permissionToken = result.Result;
            error = string.Empty;
            return true;
        }

        private bool UserLogin(string userName, string passWord, string serverUrl, bool isAutoLogin, out string error)
        {
            var pars = new Hashtable { { "userName", userName }, { "password", passWord } };
            // Sends the token from CheckPermission in the Authorization header, so this call
            // depends on that one succeeding first.
            var result = HttpHelper.QueryStrPostWebService(serverUrl.TrimEnd('/'), ServiceV8Helper.LoginMethod, pars,
                request => request.Headers["Authorization"] = _permissionToken).JsonDeserializeObject<Json_LoginResult>();
            // Success needs status "0" as a string plus a non-null result and loginInfo; otherwise
            // the server message, or empty text, becomes the error.
            if (result == null || result.status != "0" || result.result == null || result.result.loginInfo == null)
            {
                error = result == null ? string.Empty : result.message;
                return false;
            }
            LoginInfoDetail info = result.result.loginInfo;
            CONSTANT.currentUser.M_ID = info.userId;
            CONSTANT.currentUser.M_Name = info.userName;
            CONSTANT.currentUser.M_Cookie = info.token;
            CONSTANT.UserName = userName;
            CONSTANT.UserPassWord = passWord;
            CONSTANT.isAutoLogin = isAutoLogin;

            // 由消息程序启动时不保存其用户与密码
            if (!CONSTANT.IsMessageLogin)
            {
                SaveUser(userName, passWord, serverUrl, isAutoLogin, info);
            }
            error = string.Empty;
            return true;
        }

        /// <summary>
        /// Upserts the saved login by user ID. An existing row is updated; otherwise a new one is
        /// added, with IsAutoLogin stored as 1 or 0.
        /// </summary>
        private static void SaveUser(string userName, string passWord, string serverUrl, bool isAutoLogin, LoginInfoDetail info)
        {
            dUser bllUser = new dUser();
            User user = new User
            {
                UserID = info.userId,
                UserName = userName,
                UserPassWord = passWord,
                IsAutoLogin = isAutoLogin ? 1 : 0,
                LoginDate = DateTime.Now,
                ServerUrl = serverUrl,
                UserCookie = info.token
            };
            DataTable dt = bllUser.User_SelectByUserId(info.userId);
            if (dt != null && dt.Rows.Count > 0)
            {
                bllUser.UpdateByUserID(user);
            }
            else
            {
                bllUser.Add(user);
            }
        }

        /// <summary>
        /// A non-zero status throws with the server message, which Login's catch turns into the
        /// current stage; status 0 returns Result, which may be null.
        /// </summary>
        private static T GetResult<T>(string method) where T : class
        {
            var response = ServiceV8Helper.GetServiceClient().QueryStrPostWebService<Json_ResposeResultBase<T>>(method);
            if (response.Status != 0)
            {
                throw new Exception(response.Message);
            }
            return response.Result;
        }

        private static List<T> GetList<T>(string method)
        {
            // A null result becomes an empty list, so stage 3's loop and inserts always receive a
            // list.
            return GetResult<List<T>>(method) ?? new List<T>();
        }

        public bool IsThreadRun()
        {
            return t1 != null && t1.IsAlive;
        }

        public void StopThread()
        {
            if (IsThreadRun())
            {
                // Abort raises ThreadAbortException in the login thread; Login rethrows it and
                // AutoLogin's lambda absorbs it.
                t1.Abort();
            }
        }
    }
}
