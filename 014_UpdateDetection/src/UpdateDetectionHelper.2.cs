/*
 * Checks a desktop product for updates on a background task and reports the outcome as an
 * UpdateArgs event or as messages in a shared update window. It can ask a cloud center, after
 * optionally fetching a token and the dependency system's version, or ask a Drareren server whose
 * reply is mapped into the center's status shape. Both paths feed CheckUpdate, which either raises
 * a completion status or opens the window. The window can later call StartUpdateExe to launch
 * Update.exe with the chosen version serialized as its argument. Product codes, versions and the
 * center address come from the lazily loaded UpdateConfig singleton.
 */
using System;
using System.Collections.Generic;
using UpdateDetection.Common;
using UpdateDetection.Model;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using System.Windows;
using UpdateDetection.View;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using UpdateDetection.Enum;

namespace UpdateDetection
{
    /// <summary>
    /// Holds per-run state in isLogin and dependVersionCode, and one lazily created update window
    /// reused across runs, so instances are meant to be long-lived rather than one per check.
    /// </summary>
    public class UpdateDetectionHelper
    {
        /// <summary>
        /// 更新检测完成
        /// </summary>
        public event UpdateDetectionCompletedHandel UpdateDetectionCompleted;

        /// <summary>
        /// 更新检测日志事件，用于显示更新日志
        /// </summary>
        public event UpdateDetectionHintHandel UpdateDetectionHint;

        /// <summary>
        /// Newest version reported by the Drareren path; stays null until GetUpdateFromDrareren has
        /// run and is never set by the center path.
        /// </summary>
        string newProductVersion;

        public Func<KeyValuePair<bool, string>> UploadingFunc;

        /// <summary>
        /// 是否从云平台获取更新
        /// </summary>
        public bool IsFromCenterUpdate { get; set; }

        /// <summary>
        /// 获得依赖系统版本号，并检测更新
        /// </summary>
        public void GetDependProVersionCode(string url, bool isLogin = false)
        {
            // The three-argument call binds to the (url, isLogin, dependVersionCode) overload with
            // a null dependency code, so in center mode the dependency version is always fetched
            // from the server.
            GetDependProVersionCode(url, isLogin, null);
        }

        /// <summary>
        /// 获得依赖系统版本号，并检测更新
        /// </summary>
        /// <param name="url">环境地址</param> 
        /// <param name="dependVersionCode">依赖产品系统版本号</param>
        /// <param name="centerAddress">云平台地址</param>
        /// <param name="isLogin"></param>
        public void GetDependProVersionCode(string url, string dependVersionCode, string centerAddress, bool isLogin)
        {
            // Clear discards the cached singleton, so the next Instance access rereads the ini
            // file; the address is then written into that fresh in-memory config only, not saved
            // to disk.
            UpdateConfig.Instance.Clear();
            UpdateConfig.Instance.Config.Address = centerAddress;
            GetDependProVersionCode(url, isLogin, dependVersionCode);
        }

        /// <summary>
        /// 获得依赖系统版本号，并检测更新
        /// </summary>
        /// <param name="url">环境地址</param> 
        /// <param name="dependVersionCode">依赖产品系统版本号</param>
        /// <param name="cloudAddress">云平台地址，为空使用config数据</param>
        /// <param name="isLogin"></param>
        public void GetDependProVersionCode(string url,  bool isLogin, string dependVersionCode, string cloudAddress)
        {
            // Unlike the overload above, an empty or null address keeps the Address value read
            // from the ini file.
            UpdateConfig.Instance.Clear();
            if(!string.IsNullOrEmpty(cloudAddress))
                UpdateConfig.Instance.Config.Address = cloudAddress;
            GetDependProVersionCode(url, isLogin, dependVersionCode);
        }


     

        /// <summary>
        /// Selects login-time behaviour (results go to the event with IsRun decided per status) or
        /// menu behaviour (results also shown in the update window); set at the start of each run
        /// and read by the background task.
        /// </summary>
        private bool isLogin = true;

        /// <summary>
        /// 依赖系统版本号
        /// </summary>
        private string dependVersionCode = string.Empty;

        /// <summary>
        /// 获得依赖系统版本号，并检测更新.
        /// </summary>
        /// <param name="url">环境地址</param> 
        /// <param name="dependVersionCode">依赖项目版本号</param>
        /// <param name="isLogin"></param>
        public void GetDependProVersionCode(string url, bool isLogin, string dependVersionCode)
        {
            // Stored before the task starts because OnUpdateDetectionCompleted and
            // CheckUpdate(JsonUpdateResult) read the field, not the parameter.
            this.isLogin = isLogin;
            // The check runs on a thread-pool task, so every completion event below is raised off
            // the UI thread.
            Task.Factory.StartNew(() =>
            {
                CheckUpdate1(url, isLogin, dependVersionCode);

            });

            // In menu mode the window is queued for display straight away with no update data; the
            // background check later fills or replaces it.
            if (!isLogin)
            {
                ShowUpdateWindow();
            }
        }

        /// <summary>
        /// 并检测更新
        /// </summary>
        /// <param name="url"></param>
        /// <param name="isLogin"></param>
        /// <param name="dependCode"></param>
        void CheckUpdate1(string url, bool isLogin, string dependCode)
        {
            // The menu branch of OnUpdateDetectionCompleted dereferences updateWindow, which is
            // assigned only when the dispatcher runs the action queued by ShowUpdateWindow; this
            // one-second pause comes before any such call.
            if (!isLogin)
            {
                Thread.Sleep(1000);
            }

            string dependProVersionCode = string.Empty;
            string token = string.Empty;

            // Only the center path needs the dependency version; the Drareren path passes
            // dependCode through as its query string.
            if (IsFromCenterUpdate)
            {
                //如果依赖系统的依赖编码为空，则本系统为原始系统，需要获取依赖系统版本号
                if (string.IsNullOrEmpty(dependCode))
                {
                    // A token is needed only to read the dependency version; either failure ends
                    // the run with its own status and no update query.
                    if (!GetToken(url, ref token))
                    {
                        OnUpdateDetectionCompleted(UpdateStatus.GetTokenError);
                        return;
                    }
                    if (!GetDependVersion(url, token, ref dependProVersionCode))
                    {
                        OnUpdateDetectionCompleted(UpdateStatus.GetDependVersionError);
                        return;
                    }
                    // Kept in the field because StartUpdateExe passes it to Update.exe as
                    // DependProVersionCode.
                    dependVersionCode = dependProVersionCode;
                }
                else
                {
                    dependProVersionCode = dependCode;
                    dependVersionCode = dependCode;
                }
            }
            JsonUpdateStatusInfo result = null;

            if (IsFromCenterUpdate)
            {
                // Sends both the server-side dependency version and the one built into the local
                // config, so the center can judge compatibility.
                result = GetUpdateFromCenter(dependProVersionCode, UpdateConfig.Instance.Config.DependProVersionCode);
            }
            else
            {
                result = GetUpdateFromDrareren(url, dependCode);
            }
            


            /*判断是否依赖版本更新，如果依赖版本更新提示有版本更新*/
            if (result != null && CheckUpdate(result))
            {
                return;
            }
            if (IsFromCenterUpdate)
            {
                // Reached when the center returned nothing usable: the user may still enter if the
                // built-in dependency version does not exceed the server's, e.g. local "3" and
                // server "5" gives GetUpdateErrorLogin (IsRun true), local "7" and server "5"
                // gives GetUpdateErrorUnLogin.
                if (CheckIsLogin(UpdateConfig.Instance.Config.DependProVersionCode, dependProVersionCode))
                {
                    OnUpdateDetectionCompleted(UpdateStatus.GetUpdateErrorLogin);
                    return;
                }
                else
                {
                    OnUpdateDetectionCompleted(UpdateStatus.GetUpdateErrorUnLogin);
                } 
            }
            else if (result != null)
            {
                OnUpdateDetectionCompleted(UpdateStatus.GetUpdateErrorUnLogin);
            }
        }

        /// <summary>
        /// 触发更新检测完成事件
        /// </summary>
        internal void OnUpdateDetectionCompleted(UpdateStatus status,string message = null)
        {
            // At login, only the event matters: IsRun tells the caller whether to start the
            // program and IsExit whether to quit, and no window messages are shown.
            if (isLogin)
            {
                if (UpdateDetectionCompleted != null)
                {
                    var result = new UpdateArgs();
                    result.Status = status;
                    result.ErrorMessage = message ?? string.Empty;
                    result.IsRun = false;
                    result.IsExit = false;
                    // Any status not listed keeps the defaults set above, IsRun false and IsExit
                    // false, with no StatusMessage.
                    switch (status)
                    {
                        case UpdateStatus.NoRefresh:  //未刷新，不能更新同时不提示
                            result.IsRun = true;
                            break;
                        case UpdateStatus.ReminUpdate://登录时提醒：提示有版本更新
                        case UpdateStatus.TodayJumpUpdate:  //今天不再提醒 可以进入系统
                            result.IsRun = true;
                            break;
                        case UpdateStatus.GetTokenError:
                            result.IsRun = false;
                            result.StatusMessage = "服务器连接异常！";
                            break;
                        case UpdateStatus.GetDependVersionError:
                            result.IsRun = false;
                            result.StatusMessage = "服务器连接异常！"; 
                            break;
                        case UpdateStatus.GetVersionError:
                            result.IsRun = false;
                            result.StatusMessage = "服务器连接异常！";
                            break;
                        case UpdateStatus.GetUpdateErrorLogin:
                            result.IsRun = true;
                            break;
                        case UpdateStatus.GetUpdateErrorUnLogin:
                            result.IsRun = false;
                            result.StatusMessage = "服务器连接异常！";
                            break;
                        case UpdateStatus.CancelUpdateLogin:
                            result.IsRun = true;
                            break;
                        case UpdateStatus.CancelUpdateExit:
                            result.IsRun = false;
                            result.IsExit = true;
                            break;
                        case UpdateStatus.VersionUnExist:
                            result.IsRun = false;
                            result.StatusMessage = "服务器连接异常！";
                            break;
                        case UpdateStatus.VersionHigh:  //预发布版本发生错误，提示无效并退出程序
                            result.IsRun = false;
                            // For VersionHigh the message argument carries the newest version
                            // string from CheckUpdate, formatted for display.
                            result.StatusMessage = "当前版本不可用，请卸载后安装：" + message.GetShowVersion();
                            break;
                        case UpdateStatus.DependVersionError:
                            result.IsRun = false;
                            result.StatusMessage = "服务器连接异常！";
                            break;
                        case UpdateStatus.StartUpdateError:
                            result.IsRun = false;
                            break;
                    }
                    this.UpdateDetectionCompleted(this, result);
                }
            }
            else//菜单正常情况
            {
                UpdateArgs argResult = new UpdateArgs();
                argResult.Status = status;
                argResult.IsRun = true;
                argResult.IsExit = false;
                argResult.ErrorMessage = message ?? string.Empty;

                // ReminUpdate, TodayJumpUpdate and CancelUpdateLogin have no case here, so they
                // only raise the event.
                switch (status)
                {
                    case UpdateStatus.NoRefresh:  //未刷新，不能更新同时不提示
                        updateWindow.ShowNoRefresh();
                        break;
                    case UpdateStatus.GetTokenError:
                        updateWindow.ShowMessage("服务器连接异常！", "错误");
                        break;
                    case UpdateStatus.GetDependVersionError:
                        updateWindow.ShowMessage("服务器连接异常！", "错误");
                        break;
                    case UpdateStatus.GetVersionError:
                        updateWindow.ShowMessage("服务器连接异常！", "错误");
                        break;
                    case UpdateStatus.GetUpdateErrorLogin:
                        updateWindow.ShowNoRefresh();
                        break;
                    case UpdateStatus.GetUpdateErrorUnLogin:
                        updateWindow.ShowMessage("服务器连接异常！", "错误");
                        break;
                    case UpdateStatus.CancelUpdateExit:
                        argResult.IsExit = true;
                        break;
                    case UpdateStatus.VersionHigh:  //预发布版本发生错误，提示无效并退出程序
                        updateWindow.ShowMessage("当前版本不可用，请卸载后安装：" + message.GetShowVersion(), "错误");
                        break;
                    case UpdateStatus.VersionUnExist:
                        updateWindow.ShowMessage("服务器连接异常！", "错误");
                        break;
                    case UpdateStatus.DependVersionError:
                        updateWindow.ShowMessage("服务器连接异常！", "错误");
                        break;
                    case UpdateStatus.StartUpdateError:
                        break;
                }
                // Raised for every status in menu mode, after any window message has been shown.
                if (this.UpdateDetectionCompleted != null)
                {
                    this.UpdateDetectionCompleted(this, argResult);
                }
            }
        }

        /// <summary>
        /// 获得token
        /// </summary>
        /// <param name="url">环境地址</param>  
        /// <param name="token">返回获得的token</param>
        /// <returns>是否获得token</returns>
        bool GetToken(string url, ref string token)
        {
            // Any exception, including a null deserialized object, is logged through ShowLog and
            // yields false.
            try
            {
                Hashtable hashtable = new Hashtable();
                hashtable["client_id"] = "<client-id>";
                hashtable["client_secret"] = "<client-secret>";
                hashtable["grant_type"] = "password";
                string graphql = "oauth/token.htm";
                string fileNameOut;
                // Requests the token endpoint relative to the environment address with the fixed
                // client fields and the password grant type.
                var result = WebRequestHelper.QueryStrGetWebService(url, graphql, out fileNameOut, hashtable, false, false);
                var tokenObj = SerializeHelper.JsonDeserialize<JsonAccessTokenInfo>(result);
                token = tokenObj.TokenValue;

                // Success requires a non-empty token value; an empty token is treated as failure.
                return !string.IsNullOrEmpty(token);
            }
            catch (Exception ex)
            {
                ShowLog(GetType(), "获取token错误：" + ex);
            }

            return false;
        }

        /// <summary>
        /// 获得依赖系统版本号
        /// </summary>
        /// <param name="url">环境地址</param>  
        /// <param name="version">依赖系统版本号</param>
        /// <returns>是否获得依赖系统版本号</returns>
        bool GetDependVersion(string url, string token, ref string version)
        {
            try
            {
                // An empty version parameter is sent together with the access token.
                Hashtable hashtable = new Hashtable();
                hashtable["version"] = string.Empty;
                hashtable["access_token"] = token;

                string graphql = "third/version/getCurrentVersion.htm";
                string fileNameOut;
                string result = WebRequestHelper.QueryStrGetWebService(url, graphql, out fileNameOut, hashtable, false, true);

                ShowLog(GetType(), "返回依赖版本信息：\r\n" + result);

                var jsonResult = SerializeHelper.JsonDeserialize<JsonVersionInfo>(result);
                // version is assigned from the reply before the check, so the caller's variable
                // may hold a value even when false is returned.
                version = jsonResult.Version;
                // Both a status of 1 and a non-empty version are required.
                return jsonResult.Status == 1 && !string.IsNullOrEmpty(version);
            }
            catch (Exception ex)
            {
                string message = "获取依赖版本号错误：" + ex;
            }
            return false;
        }

        /// <summary>
        /// 获取最新版本号信息
        /// </summary>
        /// <param name="dependProVersionCode">依赖系统版本号</param>
        /// <param name="localDependProVersionCode">本地内置依赖系统版本号</param>
        /// <returns></returns>
        JsonUpdateStatusInfo GetUpdateFromCenter(string dependProVersionCode, string localDependProVersionCode)
        {
            // Returns null on any request or parsing failure, which CheckUpdate1 treats as an
            // unusable result.
            JsonUpdateStatusInfo obj = null;
            try
            {
                UpdateConfigInfo config = UpdateConfig.Instance.Config;

                // The query URL is built from the config's address, product code, current version
                // and dependency product code, plus both dependency versions.
                string result = WebRequestHelper.HttpGet(UrlHelper.GetUpdateInfoUrl(config.Address, config.ProductCode, config.ProVersionCode, config.DependProductCode, dependProVersionCode, localDependProVersionCode));
                ShowLog(GetType(), "返回云平台信息：\r\n" + result);
                obj = SerializeHelper.JsonDeserialize<JsonUpdateStatusInfo>(result);
            }
            catch (Exception ex)
            {
                string message = string.Format("获取云中心更新信息失败：{0}", ex);
                ShowLog(GetType(), message);
            }
            return obj;
        }


        /// <summary>
        /// 更新判断
        /// </summary>
        /// <param name="result">云平台返回的更新信息</param>
        /// <returns>是否已处理</returns>
        bool CheckUpdate(JsonUpdateStatusInfo result)
        {
            // Maps the service status onto UpdateStatus; statuses with no case, like RedisError,
            // leave isOk false so the caller applies its fallback.
            bool isOk = false;
            try
            {
                switch (result.Status)
                {
                    case JsonUpdateStatus.NoRefresh:  //未刷新，不能更新同时不提示 并且没有最新版本信息
                        OnUpdateDetectionCompleted(UpdateStatus.NoRefresh);
                        isOk = true;
                        break;
                    case JsonUpdateStatus.Error:
                        OnUpdateDetectionCompleted(UpdateStatus.GetVersionError);
                        isOk = true;
                        break;
                    case JsonUpdateStatus.RedisError:
                        isOk = false;
                        break;
                    case JsonUpdateStatus.Success:
                        // Success hands the version details to the overload, which either raises
                        // ReminUpdate or opens the window.
                        CheckUpdate(result.Result);
                        isOk = true;
                        break;
                    case JsonUpdateStatus.VersionUnExists:
                        OnUpdateDetectionCompleted(UpdateStatus.VersionUnExist);
                        isOk = true;
                        break;
                    case JsonUpdateStatus.VersionHigh:
                        var productVersion = string.Empty;
                        // Result may be absent in a VersionHigh reply, in which case an empty
                        // version string is passed on.
                        if (result.Result != null)
                        {
                            productVersion = result.Result.NewesProVersionCode;
                        }
                        OnUpdateDetectionCompleted(UpdateStatus.VersionHigh,productVersion);
                        isOk = true;
                        break;
                    case JsonUpdateStatus.DependError:
                        OnUpdateDetectionCompleted(UpdateStatus.DependVersionError);
                        isOk = true;
                        break;
                } 
            }
            catch (Exception ex)
            {
                string message = string.Format("对云平台数据更新判断出错：" + ex);
                ShowLog(GetType(), message);

                isOk = false;
            }

            return isOk;
        }

        /// <summary>
        /// 是否能够进入
        /// </summary>
        /// <param name="localVersion"></param>
        /// <param name="serverVersion"></param>
        /// <returns></returns>
        bool CheckIsLogin(string localVersion, string serverVersion)
        {
            // A value that fails to parse stays 0, e.g. an empty local version gives 0, which
            // never exceeds a non-negative server version, so entry is allowed.
            int i = 0, j = 0;
            int.TryParse(localVersion, out i);
            int.TryParse(serverVersion, out j);

            var messag = $"获取更新失败，依赖版本和本地版本比较：依赖版本：{serverVersion} 本地内置依赖版本：{localVersion}";


            return i <= j;
        }

        /// <summary>
        /// 更新判断
        /// </summary>
        /// <param name="result">最新版本信息</param>
        private void CheckUpdate(JsonUpdateResult result)
        {
            // Reminder suppression applies only to optional updates at login; mandatory updates
            // and the menu path always open the window.
            if (!result.IsMustUpdate && isLogin)
            {
                UpdateConfigInfo config = UpdateConfig.Instance.Config;
                // IsRemine is compared case-insensitively with "true"; matching RemineVersion to
                // the newest version also counts, so a version already set for reminding raises
                // ReminUpdate instead of the window.
                if (config.IsRemine.ToLower() == "true" || config.RemineVersion == result.NewesProVersionCode)
                {
                    OnUpdateDetectionCompleted(UpdateStatus.ReminUpdate);
                    return;
                }
            }
            ShowUpdateWindow(result);
        }

        /// <summary>
        /// Created once on the UI thread by ShowUpdateWindow and reused for every later run; null
        /// until the first show.
        /// </summary>
        UpdateDetection.View.IWinUpdate updateWindow;
        private void ShowUpdateWindow(JsonUpdateResult result=null)
        {
            // Marshals to the WPF dispatcher because callers include the background check;
            // BeginInvoke returns at once, so the window may not exist yet when this method
            // returns.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (updateWindow == null)
                {
                    updateWindow = new WinUpdate();
                    // The back-reference lets the window call StartUpdateExe and the helper's
                    // other internal members.
                    updateWindow.Helper = this;
                }
                // A null result shows the window without version details, as in menu mode before
                // the check finishes.
                updateWindow.ShowWindow(result);
            }));
        }

        /// <summary>
        /// 激活更新窗口
        /// </summary>
        public void ShowUpdateActiveWindow()
        {
            // Does nothing if no window has ever been shown; errors from Activate are swallowed on
            // the dispatcher.
            if (updateWindow == null)
                return;

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    updateWindow.Activate();
                }
                catch (Exception )
                { 
                }
            }));
        }

        /// <summary>
        /// 开始调用下载程序，并退出自身。
        /// </summary>
        /// <param name="result">检测到的更新信息</param>
        internal void StartUpdateExe(JsonUpdateResult result)
        {
            try
            {
                DownloadArg arg = new DownloadArg();

                arg.FileSize = result.FileSize;
                // The running executable's path is passed as StartName, and its folder is where
                // Update.exe is looked for.
                arg.StartName = Process.GetCurrentProcess().MainModule.FileName;

                // Drareren results always carry FileDataMetaTempVo, so the attachment-id URL is
                // used only for center results that lack it.
                if (result.FileDataMetaTempVo != null)
                {
                    arg.DownloadUrl = result.FileDataMetaTempVo.ServerFilePath;
                }
                else
                {
                    arg.DownloadUrl = UrlHelper.GetDownloadFileUrl(string.Empty, result.AttachmentId);
                }
                arg.ProductCode = UpdateConfig.Instance.Config.ProductCode;
                arg.ProVersionCode = result.NewesProVersionCode;
                arg.DependProductCode = UpdateConfig.Instance.Config.DependProductCode;
                // Empty unless the center path ran in this helper, because only CheckUpdate1 sets
                // the field.
                arg.DependProVersionCode = dependVersionCode;

                var json = SerializeHelper.JsonSerialize(arg);
                // Every double quote and space in the JSON is replaced by a fixed marker sequence
                // so the whole object is passed as one argument without quotes or spaces; reading
                // it back as JSON needs the reverse substitutions.
                json = json.Replace("\"", "!~&$#");
                json = json.Replace(" ", "*^&%");

                string workingDirectory = Path.GetDirectoryName(arg.StartName);
                var fileUpdate = Path.Combine(workingDirectory, "Update.exe");
                ShowLog(GetType(), fileUpdate);
                // Shell execution with the runas verb starts Update.exe elevated, which can show a
                // consent prompt; declining it throws and lands in the catch below.
                ProcessStartInfo info = new ProcessStartInfo() { UseShellExecute = true, WorkingDirectory = workingDirectory, FileName = fileUpdate, Verb = "runas", Arguments = json };

                Process.Start(info);
            }
            catch (Exception ex)
            {
                string message = "启动更新程序异常：" + ex.ToString();

                // Shows the failure in the window and then raises StartUpdateError with the
                // exception text as the message.
                updateWindow.ShowMessage("启动下载程序失败","错误");
                
                OnUpdateDetectionCompleted(UpdateStatus.StartUpdateError,ex.ToString());
            }
        }
         
        /// <summary>
        /// 获取产品的显示版本号，升级前的版本号
        /// </summary>
        public string ProduceVersion
        {
            get
            {
                // Current version from the config, formatted by GetShowVersion.
                return UpdateConfig.Instance.Config.ProVersionCode.GetShowVersion();
            }
        }

        /// <summary>
        /// 显示日志
        /// </summary>
        /// <param name="type"></param>
        /// <param name="message"></param>
        internal void ShowLog(Type type, string message)
        {
            // Log text goes only to UpdateDetectionHint subscribers; with none, messages are
            // dropped.
            if (UpdateDetectionHint != null)
                UpdateDetectionHint(type, message);
        }

        /// <summary>
        /// 获取预发布版本产品的显示版本号，升级后的版本号
        /// </summary>
        public string ProductVersionNew
        {
            get
            {
                // Null until a Drareren check has run.
                return newProductVersion;
            }
        }

        public string ProductVersionRaw
        {
            get { return UpdateConfig.Instance.Config.ProVersionCode; }
        }

        public string ProductCode
        {
            get
            {
                return UpdateConfig.Instance.Config.ProductCode;
            }
        }

        /// <summary>
        /// 从YNedut获取更新信息
        /// </summary>
        /// <param name="url"></param>
        /// <param name="paramstr">参数：productCode + lastVersion + updateStatus</param>
        /// <returns></returns>
        JsonUpdateStatusInfo GetUpdateFromDrareren(string url, string paramstr)
        {
            // Only when both are null is the check skipped with TodayJumpUpdate and a null result;
            // a null paramstr alone still queries the server.
            if (url == null && paramstr == null)
            {
                OnUpdateDetectionCompleted(UpdateStatus.TodayJumpUpdate);
                return null;
            }
           

            //http://address/drareren/third/client/queryClientVersionInfo.htm?productCode=’产品代码’&lastVersion=’最新版本’
            var obj = GetUpdateInfo2(url, paramstr);
           

            // A failed request is treated like the server's -3 "no data" reply, so it maps to
            // NoRefresh rather than to an error.
            if(obj == null)
            {
                obj = new JsonUpdateStatusInfo2();
                obj.Status = -3;
            }


            // Any code other than -3, -4 or 1 stays Error, which CheckUpdate reports as
            // GetVersionError.
            JsonUpdateStatus status = JsonUpdateStatus.Error;
            switch (obj.Status)
            {
                case -3://没有数据
                    status = JsonUpdateStatus.NoRefresh;
                    break;
                case -4://其它错误
                    status = JsonUpdateStatus.RedisError;
                    break;
                case 1://成功
                    status = JsonUpdateStatus.Success;
                    break;
            }

            newProductVersion = obj.Result?.ProductVersion;

            var result = new JsonUpdateStatusInfo
            {
                Message = obj.Message,
                Status = status
            };

            // The last character of paramstr marks a mandatory update, e.g. a string ending in "1"
            // sets IsMustUpdate, one ending in "0" does not.
            var isMustUpdate = paramstr != null && paramstr.EndsWith("1");

            // A JsonUpdateResult is always attached, even for failure statuses; with no server
            // Result the version fields are null and the size converts to 0.
            var jsonResult = new JsonUpdateResult
            {
                IsMustUpdate = isMustUpdate,
                PublishTime = obj.Result?.PublishTime,
                NewesProVersionCode = obj.Result?.ProductVersion,
                ChangeNote = obj.Result?.ChangeNote,
                FileSize = Convert.ToInt64(obj.Result?.FileSize),
                FileDataMetaTempVo = new JsonFileData
                {
                    Size= Convert.ToInt64(obj.Result?.FileSize),
                    ServerFilePath = GetDownloadUrl(obj.Result, url)
                }
            };
            result.Result = jsonResult;

            return result;
        }

        /// <summary>
        /// 获取文件下载地址
        /// </summary>
        string GetDownloadUrl(JsonUpdateInfoOfDrareren info, string serverAddress)
        {
            // With no info there is nothing to download, so null is returned.
            if (info == null) return null;
            if (info.IsCenterUrl)
            {
                return info.DownloadUrl;
            }
            else
            {
                int pos =serverAddress.LastIndexOf("drareren", StringComparison.OrdinalIgnoreCase);
                if (pos > 0)
                {
                    serverAddress =serverAddress.Substring(0, pos);
                }
                return serverAddress + info.SubUrl;
            }
        }

        /// <summary>
        /// 获取更新信息
        /// </summary>
        /// <param name="ynurl"></param>
        /// <param name="paramstr"></param>
        /// <returns></returns>
        JsonUpdateStatusInfo2 GetUpdateInfo2(string ynurl, string paramstr)
        {
            try
            {
                // paramstr is appended to the query as given, with no encoding; a null paramstr
                // adds nothing.
                var url = ynurl +
                          "/third/client/queryClientVersionInfo.htm?" +
                          paramstr;

                string result = string.Empty;
                result = WebRequestHelper.HttpGet(url);

                ShowLog(GetType(), "返回Ynedut更新信息：\r\n" + result);

                // Returns null on any request or parsing failure, which the caller maps to
                // NoRefresh.
                return SerializeHelper.JsonDeserialize<JsonUpdateStatusInfo2>(result);
            }
            catch (Exception ex)
            {
                string message = string.Format("从YNedut平台获取更新信息失败：{0}", ex);
                ShowLog(GetType(), message);

                return null;
            }
        } 
    }

    /// <summary>
    /// Update 目录的配置文件
    /// </summary>
    internal class UpdateConfig
    {
        #region 实例化
        /// <summary>
        /// Single shared instance, created on first access and replaced after Clear.
        /// </summary>
        private static UpdateConfig instance;
        internal static UpdateConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UpdateConfig();
                }
                return instance;
            }
        }
        #endregion
        #region 配置文件
        private string configFile = string.Empty;

        private UpdateConfig()
        {
            string floder = "Update";
            string fileName = "UpdateConfig.ini";
            // The ini path is fixed: Update\UpdateConfig.ini under the application's base
            // directory.
            configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, floder, fileName);
        }
        /// <summary>
        /// 版本号信息
        /// </summary>
        private UpdateConfigInfo configInfo;
        public UpdateConfigInfo Config
        {
            get
            {
                // Loaded once per instance; later edits such as setting Address live only in this
                // cached object until Clear drops it.
                if (this.configInfo != null)
                {
                    return this.configInfo;
                }
                configInfo = new UpdateConfigInfo();
                Type myType = typeof(UpdateConfigInfo);
                UpdateDetection.Common.IniHelper ini = new Common.IniHelper(configFile);
                //遍历属性，帮助从INI文件中读取
                foreach (PropertyInfo property in myType.GetProperties())
                {
                    //从ini文件中读取属性对应文件
                    string val = this.ReadIniValue(ini, property.Name);
                    // Every public property of UpdateConfigInfo is filled with the string read
                    // under its own name, so each must accept a string value.
                    property.SetValue(configInfo, val, null);
                }
                return configInfo;
            }
        }

        /// <summary>
        /// 此方法与Update.config相同
        /// </summary>
        /// <param name="ini"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private string ReadIniValue(Common.IniHelper ini, string name)
        {
            string block = "PreUpdateInfo";
            // All keys are read from the PreUpdateInfo section.
            return ini.IniReadValue(block, name);
        }

        public void Clear()
        {
            // Drops the whole singleton, so the next Instance access re-reads the ini file and
            // discards any in-memory changes.
            instance = null;
        }

        #endregion

    }
}
