/*
 * Checks a cloud update service for a newer build of the running product and reports the outcome
 * either to the host through events or through an update window. A public GetDependProVersionCode
 * overload sets the mode and starts CheckUpdate on a worker task. In non-login mode it also opens
 * the window on the WPF dispatcher. The worker may first fetch an OAuth token and the dependency
 * version, then requests update info, maps the service status to an UpdateStatus and passes it to
 * OnUpdateDetectionCompleted. UpdateConfig loads its settings from an INI file under the Update
 * folder and caches them, while StartUpdateExe launches Update.exe elevated with a serialized
 * DownloadArg. The isLogin and dependVersionCode fields carry state from detection to the later
 * notification and launch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.TextFormatting;
using System.Web;
using UpdateDetection.Common;
using UpdateDetection.Enum;
using UpdateDetection.Model;
using UpdateDetection.View;
using System.IO;

namespace UpdateDetection
{
    public class UpdateDetectionHelper
    {
        /// <summary>
        /// Assigned by the constructor, so Instance returns the most recently constructed helper,
        /// and internal logging goes through it.
        /// </summary>
        private static UpdateDetectionHelper instance = null;
        /// <summary>
        /// Created on the UI thread by ShowUpdateWindow on first use and reused afterwards; it
        /// stays null in login mode until an update actually has to be shown.
        /// </summary>
        private WinUpdate updateWindow;
        public Func<KeyValuePair<bool, string>> UploadingFunc;

        public UpdateDetectionHelper()
        {
            instance = this;
        }

        internal static UpdateDetectionHelper Instance
        {
            get
            {
                return instance;
            }
        }
        public event UpdateDetectionCompletedHandel UpdateDetectionCompleted;

        public event UpdateDetectionHintHandel UpdateDetectionHint;
        /// <summary>
        /// 打印日志
        /// </summary>
        /// <param name="type"></param>
        /// <param name="message"></param>
        internal void ShowLog(Type type, string message)
        {
            // With no hint handler attached, log messages are dropped.
            if (UpdateDetectionHint != null)
            {
                UpdateDetectionHint(type, message);
            }
        }
        /// <summary>
        /// 是否登录时检测，显示不同的提示，登录时是提示是否进入，否则退出
        /// </summary>
        private bool isLogin = true;
        /// <summary>
        /// 依赖的版本号
        /// </summary>
        private string dependVersionCode = string.Empty;

        /// <summary>
        /// 依赖版本号
        /// </summary>
        /// <param name="url">云中心地址</param>
        public void GetDependProVersionCode(string url, bool isLogin = false)
        {
            // Passes a null dependency version, so CheckUpdate fetches a token and the dependency
            // version from the server at url, and the cached config is kept as is.
            GetDependProVersionCode(url, isLogin, null);
        }

        /// <summary>
        /// 依赖版本号
        /// </summary>
        /// <param name="url">云中心地址</param>
        public void GetDependProVersionCode(string url, string dependVersionCode, string centerAddress, bool isLogin)
        {
            // Clear drops the UpdateConfig singleton, so this Instance access builds a new one and
            // Config re-reads the INI file. The Address set here goes onto that freshly loaded
            // object.
            UpdateConfig.Instance.Clear();
            UpdateConfig.Instance.Config.Address = centerAddress;
            GetDependProVersionCode(url, isLogin, dependVersionCode);
        }

        /// <summary>
        /// 依赖版本号（新增云中心地址）
        /// </summary>
        /// <param name="url">云中心地址</param>
        public void GetDependProVersionCode(string url, bool isLogin, string dependVersionCode, string cloudAddress)
        {
            UpdateConfig.Instance.Clear();
            // Unlike the overload above, an empty cloudAddress keeps the address read from the INI
            // file.
            if (!string.IsNullOrEmpty(cloudAddress))
            {
                UpdateConfig.Instance.Config.Address = cloudAddress;
            }
            GetDependProVersionCode(url, isLogin, dependVersionCode);
        }

        private void GetDependProVersionCode(string url, bool isLogin, string dependVersionCode)  
        {
            // Stored before the task starts, because OnUpdateDetectionCompleted and
            // CheckUpdate(JsonUpdateResult) read the field rather than the parameter.
            this.isLogin = isLogin;
            // Detection runs on a thread-pool task so the caller is not blocked; its results are
            // reported from that worker thread.
            Task.Factory.StartNew(() => { this.CheckUpdate(url, isLogin, dependVersionCode); });
            //如果是登录时调用，就不显示界面
            if (!isLogin)
            {
                ShowUpdateWindow();
            }
        }

        /// <summary>
        /// Uses the given dependency version or fetches one, then queries update info. Token or
        /// dependency-version failures end with their own status, and an unusable update response
        /// falls through to the CheckIsLogin fallback.
        /// </summary>
        private void CheckUpdate(string url, bool isLogin, string dependCode)
        {
            if (!isLogin)
            {
                // In non-login mode the results go straight to updateWindow, which the caller has
                // just queued for creation on the dispatcher; the one-second wait comes before any
                // network work.
                Thread.Sleep(1000);
            }
            string serverVersion = string.Empty;
            string token = string.Empty;
            //依赖版本号是否为空
            if (string.IsNullOrEmpty(dependCode))
            {
                //获取token
                if (!GetToken(url, ref token))
                {
                    OnUpdateDetectionCompleted(UpdateStatus.GetTokenError);
                    return;
                }
                //获取依赖的版本号
                if (!GetDependVersion(url, token, ref serverVersion))
                {
                    OnUpdateDetectionCompleted(UpdateStatus.GetDependVersionError);
                    return;
                }
                // Kept in the field so StartUpdateExe can hand the same dependency version to the
                // updater.
                dependVersionCode = serverVersion;
            }
            else
            {
                serverVersion = dependCode;
                dependVersionCode = dependCode;
            }
            JsonUpdateStatusInfo result = null;
            //判断是否可以更新
            if (GetUpdateUrl(serverVersion, UpdateConfig.Instance.Config.DependProVersionCode, out result))
            {
                //检测更新判断
                if (CheckUpdate(result))
                {
                    // A status was reported or update handling started, so the fallback below must
                    // not run.
                    return;
                }
            }
            //判断是否登录失败
            if (CheckIsLogin(UpdateConfig.Instance.Config.DependProVersionCode, serverVersion))
            {
                OnUpdateDetectionCompleted(UpdateStatus.GetUpdateErrorLogin);
            }
            else
            {
                OnUpdateDetectionCompleted(UpdateStatus.GetUpdateErrorUnLogin);
            }
        }

        /// <summary>
        /// 通知界面检测结果（先保存，再显示到界面）
        /// </summary>
        /// <param name="status"></param>
        /// <param name="message"></param>
        internal void OnUpdateDetectionCompleted(UpdateStatus status, string message = null)
        {
            // Login mode builds UpdateArgs that tell the host whether to keep running (IsRun) or
            // exit, plus a message; with no subscriber nothing happens. Non-login mode first shows
            // the result in updateWindow, always sets IsRun to true, then raises the event if
            // anyone listens.
            if (isLogin)
            {
                if (UpdateDetectionCompleted == null)
                {
                    return;
                }
                UpdateArgs args = new UpdateArgs();
                args.Status = status;
                args.ErrorMessage = message ?? string.Empty;
                args.IsRun = false;
                args.IsExit = false;
                // IsRun is true only for NoRefresh, ReminUpdate, GetUpdateErrorLogin and
                // CancelUpdateLogin, and only CancelUpdateExit sets IsExit. Most error statuses
                // carry the same connection-error text.
                switch (status)
                {
                    case UpdateStatus.NoRefresh:
                        args.IsRun = true;
                        break;
                    case UpdateStatus.ReminUpdate:
                        args.IsRun = true;
                        break;
                    case UpdateStatus.GetTokenError:
                        args.IsRun = false;
                        args.StatusMessage = "服务器连接异常！";
                        break;
                    case UpdateStatus.GetDependVersionError:
                        args.IsRun = false;
                        args.StatusMessage = "服务器连接异常！";
                        break;
                    case UpdateStatus.GetVersionError:
                        args.IsRun = false;
                        args.StatusMessage = "服务器连接异常！";
                        break;
                    case UpdateStatus.GetUpdateErrorLogin:
                        args.IsRun = true;
                        break;
                    case UpdateStatus.GetUpdateErrorUnLogin:
                        args.IsRun = false;
                        args.StatusMessage = "服务器连接异常！";
                        break;
                    case UpdateStatus.CancelUpdateLogin:
                        args.IsRun = true;
                        break;
                    case UpdateStatus.CancelUpdateExit:
                        args.IsRun = false;
                        args.IsExit = true;
                        break;
                    case UpdateStatus.VersionUnExist:
                        args.IsRun = false;
                        args.StatusMessage = "服务器连接异常！";
                        break;
                    case UpdateStatus.VersionHigh:
                        args.IsRun = false;
                        // Here message holds the newest version code passed from CheckUpdate. It
                        // may be empty, and it is formatted for display by
                        // CommonHelper.GetShowVersion.
                        args.StatusMessage = "当前版本不可用，请卸载后安装：" + CommonHelper.GetShowVersion(message);
                        break;
                    case UpdateStatus.DependVersionError:
                        args.IsRun = false;
                        args.StatusMessage = "服务器连接异常！";
                        break;
                    case UpdateStatus.StartUpdateError:
                        args.IsRun = false;
                        break;
                    default:
                        break;
                }
                UpdateDetectionCompleted(this, args);
            }
            else
            {
                UpdateArgs args = new UpdateArgs();
                args.Status = status;
                args.IsRun = true;
                args.IsExit = false;
                args.ErrorMessage = message ?? string.Empty;
                switch (status)
                {
                    case UpdateStatus.NoRefresh:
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
                    // Exit is only flagged in the args; no message is shown in the window.
                    case UpdateStatus.CancelUpdateExit:
                        args.IsExit = true;
                        break;
                    case UpdateStatus.VersionHigh:
                        updateWindow.ShowMessage("当前版本不可用，请卸载后安装：" + CommonHelper.GetShowVersion(message), "错误");
                        break;
                    case UpdateStatus.VersionUnExist:
                        updateWindow.ShowMessage("服务器连接异常！", "错误");
                        break;
                    case UpdateStatus.DependVersionError:
                        updateWindow.ShowMessage("服务器连接异常！", "错误");
                        break;
                    case UpdateStatus.StartUpdateError:
                        break;
                    default:
                        break;
                }
                // The window has already been updated, so a missing subscriber only skips the
                // event.
                if (UpdateDetectionCompleted == null)
                {
                    return;
                }
                UpdateDetectionCompleted(this, args);
            }
        }

        #region 检测逻辑

        /// <summary>
        /// 获取Token
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="token">token值</param>
        /// <returns></returns>
        private bool GetToken(string url, ref string token)
        {
            try
            {
                // Form fields for a password-grant token request sent to oauth/token.htm.
                Hashtable ht = new Hashtable();
                ht["client_id"] = "YOUR_CLIENT_ID";
                ht["client_secret"] = "YOUR_CLIENT_SECRET";
                ht["grant_type"] = "password";
                string methodName = "oauth/token.htm";
                string status;
                string result = WebRequestHelper.QueryStrGetWebService(url, methodName, out status, ht, false);
                //方便调试，打印日志
                Instance.ShowLog(this.GetType(), "返回token：\r\n" + (string.IsNullOrEmpty(result) ? string.Empty : "******"));
                JsonAccessTokenInfo node = SerializeHelper.JsonDeserialize<JsonAccessTokenInfo>(result);
                token = node.TokenValue;
                // True only for a non-empty token. Any exception, including one from a missing
                // response object, is logged and turns into false.
                return !string.IsNullOrEmpty(token);
            }
            catch (Exception ex)
            {
                //打印日志，方便调试
                Instance.ShowLog(this.GetType(), "获取token错误：" + ex);
                return false;
            }
        }
        /// <summary>
        /// 获取依赖的版本号
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="token">token</param>
        /// <param name="version">依赖的版本号</param>
        /// <returns></returns>
        private bool GetDependVersion(string url, string token, ref string version)
        {
            try
            {
                Hashtable ht = new Hashtable();
                ht["version"] = string.Empty;
                ht["access_token"] = token;
                string methodName = "third/version/getCurrentVersion.htm";
                string status;
                string result = WebRequestHelper.QueryStrGetWebService(url, methodName, out status, ht, false, true);
                Instance.ShowLog(this.GetType(), "返回依赖版本信息：\r\n" + result);
                JsonVersionInfo node = SerializeHelper.JsonDeserialize<JsonVersionInfo>(result);
                version = node.Version;
                // Success needs Status == 1 and a non-empty Version; version is assigned even when
                // this returns false.
                return node.Status == 1 && !string.IsNullOrEmpty(version);
            }
            catch (Exception ex)
            {
                //打印日志，方便调试
                string ms = "获取依赖版本号错误：" + ex;
                Instance.ShowLog(this.GetType(), ms);
                return false;
            }
        }

        /// <summary>
        /// 获取更新地址和版本信息
        /// </summary>
        /// <returns></returns>
        private bool GetUpdateUrl(string dependProVersionCode, string localDependProVersionCode, out JsonUpdateStatusInfo statusInfo)
        {
            try
            {
                UpdateConfigInfo configInfo = UpdateConfig.Instance.Config;
                // The query combines the configured address, product code, product version and
                // dependency product code with the server and local dependency versions.
                string url = UrlHelper.GetUpdateInfoUrl(configInfo.Address, configInfo.ProductCode, configInfo.ProVersionCode, configInfo.DependProductCode, dependProVersionCode, localDependProVersionCode);
                //打印日志，方便调试
                Instance.ShowLog(this.GetType(), url);
                string result = WebRequestHelper.HttpGet(url);
                Instance.ShowLog(this.GetType(), "返回云平台信息：\r\n" + result);
                statusInfo = SerializeHelper.JsonDeserialize<JsonUpdateStatusInfo>(result);
                // A null response or RedisError counts as failure, so CheckUpdate(string, …) goes
                // to its CheckIsLogin fallback.
                return !(statusInfo == null || statusInfo.Status == JsonUpdateStatus.RedisError);
            }
            catch (Exception ex)
            {
                //打印日志，方便调试
                string exstr = string.Format("获取云中心更新信息失败：{0}", ex);
                Instance.ShowLog(this.GetType(), exstr);
                statusInfo = null;
                return false;
            }
        }
        /// <summary>
        /// 检测是否能更新
        /// </summary>
        /// <param name="result">检测结果</param>
        /// <returns>是否获取到检测结果</returns>
        private bool CheckUpdate(JsonUpdateStatusInfo result)
        {
            // Returns true once a status is reported or update handling starts. RedisError,
            // unknown statuses and exceptions return false, so the caller's fallback runs.
            bool isGetInfo = false;
            try
            {
                switch (result.Status)
                {
                    case JsonUpdateStatus.NoRefresh:
                        OnUpdateDetectionCompleted(UpdateStatus.NoRefresh);
                        isGetInfo = true;
                        break;
                    case JsonUpdateStatus.Error:
                        OnUpdateDetectionCompleted(UpdateStatus.GetVersionError);
                        isGetInfo = true;
                        break;
                    //需重复获取
                    case JsonUpdateStatus.RedisError:
                        isGetInfo = false;
                        break;
                    case JsonUpdateStatus.Success:
                        // Success passes the inner result on; that overload either reports
                        // ReminUpdate or shows the update window.
                        CheckUpdate(result.Result);
                        isGetInfo = true;
                        break;
                    case JsonUpdateStatus.VersionUnExists:
                        OnUpdateDetectionCompleted(UpdateStatus.VersionUnExist);
                        isGetInfo = true;
                        break;
                    case JsonUpdateStatus.VersionHigh:
                        string message = string.Empty;
                        // For VersionHigh the inner result may be absent, and then the message
                        // stays empty.
                        if (result.Result != null)
                        {
                            message = result.Result.NewesProVersionCode;
                        }
                        OnUpdateDetectionCompleted(UpdateStatus.VersionHigh, message);
                        isGetInfo = true;
                        break;
                    case JsonUpdateStatus.DependError:
                        OnUpdateDetectionCompleted(UpdateStatus.DependVersionError);
                        isGetInfo = true;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                string extr = string.Format("对云平台数据更新判断出错：" + ex);
                Instance.ShowLog(this.GetType(), extr);
                isGetInfo = false;
            }
            return isGetInfo;
        }

        /// <summary>
        /// 获取数据或者更新错误的时候，判断是否登录失败
        /// </summary>
        /// <returns></returns>
        private bool CheckIsLogin(string localVersion, string serverVersion)
        {
            //判断versioncode谁大，相等返回false
            int versionLocalCode = 0;
            int serverLocalCode = 0;
            // A value that fails to parse becomes 0. For example, "abc" against "2" compares 0 <=
            // 2 and returns true; equal versions also return true.
            int.TryParse(localVersion, out versionLocalCode);
            int.TryParse(serverVersion, out serverLocalCode);
            string msg = string.Format("获取更新失败，依赖版本和本地版本比较：依赖版本：{0} 本地内置依赖版本：{1}", serverVersion, localVersion);
            Instance.ShowLog(this.GetType(), msg);
            return versionLocalCode <= serverLocalCode;
        }
        /// <summary>
        /// 判断是否更新
        /// </summary>
        /// <param name="result"></param>
        private void CheckUpdate(JsonUpdateResult result)
        {
            // Only an optional update in login mode can be deferred. If IsRemine is "true" (any
            // casing) or RemineVersion matches the newest version, ReminUpdate is reported and no
            // window opens. A null IsRemine throws here, which the calling CheckUpdate catches and
            // treats as no result.
            if (!result.IsMustUpdate && isLogin)
            {
                UpdateConfigInfo config = UpdateConfig.Instance.Config;
                if (config.IsRemine.ToLower() == "true" || config.RemineVersion == result.NewesProVersionCode)
                {
                    OnUpdateDetectionCompleted(UpdateStatus.ReminUpdate);
                    return;
                }
            }
            // Mandatory updates, and every update in non-login mode, open the window with the
            // result.
            ShowUpdateWindow(result);
        }

        /// <summary>
        /// 窗口呈现
        /// </summary>
        private void ShowUpdateWindow(JsonUpdateResult result = null)
        {
            // Marshalled to the UI thread because callers run on the detection task. The window is
            // created once and linked to this helper through Helper, and later calls reuse it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.updateWindow == null)
                {
                    this.updateWindow = new WinUpdate();
                    this.updateWindow.Helper = this;
                    this.updateWindow.ShowWindow(result);
                }
                else
                {
                    this.updateWindow.ShowWindow(result);
                }
            }));
        }

        /// <summary>
        /// 使程序激活
        /// </summary>
        public void ShowUpdateActiveWindow()
        {
            //激活窗口
            if (this.updateWindow == null)
            {
                // Nothing is shown yet, so there is nothing to activate.
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Any exception from Activate is swallowed.
                    this.updateWindow.Activate();
                }
                catch (Exception)
                {
                }
            }));
        }

        /// <summary>
        /// Describes the download in a DownloadArg and serializes it to JSON. It then starts
        /// Update.exe from the running executable's folder with the runas verb, which only works
        /// with UseShellExecute set.
        /// </summary>
        internal void StartUpdateExe(JsonUpdateResult result)
        {
            try
            {
                DownloadArg arg = new DownloadArg();
                //文件大小
                arg.FileSize = result.FileSize;
                //启动程序
                arg.StartName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                //下载文件路径
                arg.DownloadUrl = UrlHelper.GetDownloadFileUrl(UpdateConfig.Instance.Config.Address, result.AttachmentId);
                //本地的版本
                arg.ProductCode = UpdateConfig.Instance.Config.ProductCode;
                // The version to install is the newest one reported by the service, not the local
                // one.
                arg.ProVersionCode = result.NewesProVersionCode;
                //依赖的产品
                arg.DependProductCode = UpdateConfig.Instance.Config.DependProductCode;
                // The dependency version resolved by the last CheckUpdate run.
                arg.DependProVersionCode = dependVersionCode;
                string arg1 = SerializeHelper.JsonSerialize<DownloadArg>(arg);
                // Quotes and spaces are swapped for fixed token sequences, so the JSON travels as
                // one command-line argument with neither character in it.
                arg1 = arg1.Replace("\"", "!~&$#");
                arg1 = arg1.Replace(" ", "*^&%");
                string curDirect = Path.GetDirectoryName(arg.StartName);
                // Update.exe must sit beside the running executable, and the working directory is
                // set to that folder.
                string dirctionrayFile = Path.Combine(curDirect, "Update.exe");
                this.ShowLog(this.GetType(), dirctionrayFile);


                ProcessStartInfo p = new ProcessStartInfo()
                {
                    UseShellExecute = true,
                    //必须添加工作（WorkingDirectory）目录
                    WorkingDirectory = curDirect,
                    //启动程序
                    FileName = dirctionrayFile,
                    Verb = "runas",
                    Arguments = arg1
                };
                // If the user declines elevation, Process.Start throws and the catch below handles
                // it.
                System.Diagnostics.Process.Start(p);

            }
            catch (Exception ex)
            {
                //打印日志，方便调试
                string exstr = "启动更新程序异常：" + ex;
                Instance.ShowLog(this.GetType(), exstr);
                // Reports the failure on the window and then raises StartUpdateError with the
                // exception text.
                updateWindow.ShowMessage("启动下载程序失败", "错误");
                this.OnUpdateDetectionCompleted(UpdateStatus.StartUpdateError, ex.ToString());
            }
        }
        #endregion

        #region 界面调用

        /// <summary>
        /// 版本号
        /// </summary>
        public string ProduceVersion
        {
            get
            {
                // The configured product version, formatted for display.
                return CommonHelper.GetShowVersion(UpdateConfig.Instance.Config.ProVersionCode);
            }
        }

        public string ProductCode
        {
            get
            {
                return UpdateConfig.Instance.Config.ProductCode;
            }
        }
        #endregion
    }

    /// <summary>
    /// Update 目录的配置文件
    /// </summary>
    internal class UpdateConfig
    {
        #region 实例化
        private static UpdateConfig instance;
        /// <summary>
        /// Created on first access; Clear resets it, so the next access builds a new instance that
        /// re-reads the INI file.
        /// </summary>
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
            // Example: a base directory of "C:\App\" gives "C:\App\Update\UpdateConfig.ini"; no
            // separator is inserted after the base directory.
            configFile = string.Format(@"{0}{1}\{2}", AppDomain.CurrentDomain.BaseDirectory, floder, fileName);
        }
        /// <summary>
        /// 版本号信息
        /// </summary>
        private UpdateConfigInfo configInfo;
        public UpdateConfigInfo Config
        {
            get
            {
                // Cached after the first read, so in-memory changes such as Address last until
                // Clear replaces the instance.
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
            return ini.IniReadValue(block, name);
        }

        public void Clear()
        {
            // Only the static field is reset; code still holding the old instance keeps its old
            // config.
            instance = null;
        }

        #endregion

    }
}
