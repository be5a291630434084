/*
 * Runs the WPF client's start-up and shutdown. Application_Startup first checks for an elevated
 * launch and then configures logging. InitFrameWork takes a start lock and registers the settings
 * and window proxies and the command names. Startup then sets JSON date defaults and analytics and
 * shows the login window; the main window appears only when a LoginConnectSuccess message arrives.
 * A per-user lock is kept in SystemMutex and released by UnLogin from four exit events. Unhandled
 * exceptions from the dispatcher and the app domain raise one shared counter, and the process ends
 * when it reaches fifty.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using PatchTesting;
using AlreRa;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WelriLix.Common;
using WelriLix.ctrol;
using WelriLix.DataAccess.XMPP;
using WelriLix.facd;
using WelriLix.mediators;
using WelriLix.mvc.Common.Update;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using WelriLix.Views.Login;
using WelriLix.core;
namespace WelriLix
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Holds the per-user lock taken by CheckUserIsLogin and released by UnLogin; static so
        /// both can reach it without an App instance.
        /// </summary>
        public static Mutex SystemMutex;
        private string RootPath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase.Trim();
        private IFacde _facde = AppFacde.GetInstance();
        /// <summary>
        /// Name of the lock that InitFrameWork holds only while settings are registered and update
        /// files are moved.
        /// </summary>
        private const string startMutexStr = "jalneza_soft_WelriLix_pc_bb_2015_start_mutex";
        private static Mutex systemStartMutex;
        [DllImport("User32.dll", EntryPoint = "SetProcessDPIAware")]
        private static extern int SetProcessDPIAware();
        /// <summary>
        /// Number of unhandled exceptions after which ExitAppWhenUnhandException shows a message
        /// and ends the process.
        /// </summary>
        private int intTryCount = 50;
        /// <summary>
        /// Counts every call to ExitAppWhenUnhandException, whatever the exception type or source.
        /// </summary>
        private int intUnhandexception = 0;
        /// <summary>
        /// Set once the exit path has started, so a later exception reaching the limit does not
        /// show the message twice.
        /// </summary>
        private bool _isReturn;
        /// <summary>
        /// Set by CheckCustomUac or InitFrameWork when this process has called Shutdown;
        /// Application_Startup checks it after each of them and stops.
        /// </summary>
        private bool _startAborted;


        /// <summary>
        /// Created on the first LoginConnectSuccess and reused afterwards, so the mediator is
        /// registered only once.
        /// </summary>
        private MainWindow1 mainwindow;

        /// <summary>
        /// Hooks the exception and exit handlers in the constructor, so they are in place before
        /// any start-up code runs.
        /// </summary>
        public App()
        {
            //未知异常处理 （UI线程异常捕获）

            Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(this.Application_DispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException
                += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
            Current.SessionEnding += new SessionEndingCancelEventHandler(Application_SessionEnding);
            Current.Exit += new ExitEventHandler(Application_Exit);
            Current.Dispatcher.ShutdownFinished += Dispatcher_ShutdownFinished;
            Current.Dispatcher.UnhandledException += Dispatcher_UnhandledException;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitFrameWork()
        {
            // When IsLogin returns true for the start lock, the process shuts down at once and
            // nothing else is registered.
            IsUserLogin login = new IsUserLogin();
            if (login.IsLogin(startMutexStr, ref systemStartMutex))
            {
                _startAborted = true;
                this.Shutdown();
                return;
            }

            LocalSettingProxy local = WelriLix.proxys.LocalSettingProxy.GetInstance();
            _facde.RegistProxy(local.Key, local);

            //迁移更新程序
            UpdateHelper.MoveUpdateProgram();
            UpdateHelper.SetupFramework452();
            // Releases the start lock only after the update program has been moved and the
            // framework step has run.
            login.UnLogin(systemStartMutex);
            
            //窗口控制
            PopWindowMangerProxy pop = PopWindowMangerProxy.Instance;
            _facde.RegistProxy(pop.Key, pop);

            // Command names are plain strings; a sender must use exactly these keys to reach the
            // command types.
            _facde.RegistCommand("_mainWinStartUp", typeof(LoginSuccessCommand));
            _facde.RegistCommand("loadUserInfo", typeof(LoadUserInfoCommand));

            //注册群添加、踢出等功能
            RegistGroupCommands();
        }
        /// <summary>
        /// OnExplicitShutdown keeps the process alive when the login or main window closes; only
        /// Shutdown or Environment.Exit end it.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //应用程序关掉时停止
            App.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // CheckCustomUac may relaunch the process and call Shutdown, so the flag is tested
            // before logging and the framework start.
            CheckCustomUac();
            if (_startAborted)
            {
                return;
            }

            log4net.Config.XmlConfigurator.Configure();
            //init framework

            InitFrameWork();
            if (_startAborted)
            {
                return;
            }
            // The JSON defaults are set here before InitGarmeNix, which passes
            // JsonConvert.SerializeObject and so picks up these defaults.
            DateTimeUtil.SetCurrentThreadTimeFormat();
            /** 设置Json日期格式 */
            this.InitJsonDateFormat();


            // Must run on the UI thread before any DispatcherHelper call, because it captures the
            // current dispatcher.
            DispatcherHelper.Initialize();
            
            // LoginConnectSuccess runs whenever a string message is sent with this token, possibly
            // more than once.
            Messenger.Default.Register<string>(this, MessengerTokenEnum.LoginConnectSuccess, LoginConnectSuccess);
            // 兼容win8
            FixPopupBug();
            // 初始化神策数据
            InitGarmeNix();
            LoginView view = new WelriLix.Views.Login.LoginView();
            // Aligns the window to the right: with WindowWidth 1920, a view width of 300 and
            // WindowLeft 10, Left is 1920 - 300 - 10 = 1610.
            view.Left = Location.WindowWidth - view.Width - Location.WindowLeft;
            view.Top = Location.WindowTop;
            view.Show();
        }
        /// <summary>
        /// 弹出并初始主窗口
        /// </summary>
        private void LoginConnectSuccess(string obj)
        {
            // BeginInvoke moves the work onto the UI thread, because the message can come from
            // another thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
             {
                 if (mainwindow == null)
                 {
                     mainwindow = new MainWindow1();
                     mainwindow.Left = Location.WindowWidth - mainwindow.Width - Location.WindowLeft;
                     mainwindow.Top = Location.WindowTop;
                     // Caps the height to the screen: with WindowHeight 900 and WindowTop 20 the
                     // limit is 900 - 20 - 50 = 830, and a taller window is shrunk to 830.
                     var Height = Location.WindowHeight - Location.WindowTop - 50;
                     if (mainwindow.Height > Height)
                     {
                         mainwindow.Height = Height;//适应不同分辨率显示，适应 125%（1600 * 900），非 100 ( 1535*860)
                     }
                     
                     _facde.RegistMediator(new MainWindowMediator(mainwindow));
                 }
                 App.Current.MainWindow = mainwindow;

                 mainwindow.Show();
             }));
        }

        /// <summary>
        /// 设置Json日期格式
        /// </summary>
        private void InitJsonDateFormat()
        {
            var setting = new JsonSerializerSettings();
            // JsonConvert calls made without explicit settings use this factory, so dates are
            // written as year-month-day and 24-hour time; each call gets the same settings object
            // back.
            JsonConvert.DefaultSettings =
                () =>
                {
                    setting.DateFormatHandling = DateFormatHandling.IsoDateFormat;
                    setting.DateFormatString = "yyyy-MM-dd HH:mm:ss";
                    return setting;
                };
        }
        /// <summary>
        /// 注销
        /// </summary>
        public void UnLogin()
        {
            // Returns without releasing anything when no user has registered or the user name is
            // empty.
            if (!(MyXmppObject.RegisterUser != null && !string.IsNullOrEmpty(MyXmppObject.RegisterUser.UserName)))
                return;
            IsUserLogin login = new IsUserLogin();
            login.UnLogin(SystemMutex);
        }
        public static bool CheckUserIsLogin(string userNo)
        {
            IsUserLogin login = new IsUserLogin();
            // The lock name is per user: userNo "1001" gives "WelriLix_1001". The lock is stored in
            // SystemMutex, which UnLogin releases.
            return login.IsLogin("WelriLix_" + userNo, ref SystemMutex);
        }
        /// <summary>
        /// 应用程序结束时
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Each exit handler wraps UnLogin and ignores its errors, so a failure while releasing
            // the lock cannot interrupt shutdown; UnLogin may run several times during one exit.
            try
            {
                UnLogin();
            }
            catch
            {
            }
        }


        #region 未知异常处理

        /// <summary>
        /// UI线程未捕获异常处理事件（UI主线程）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            LogHelper.WriteLog(this.GetType(), "#未处理的异常#172#" + e.Exception);

            // Exceptions whose text mentions this library first open a modal check window;
            // afterwards they are counted like any other exception.
            if (e.Exception.ToString().Contains("ManageLiteAV.dll"))
            {
                LogHelper.WriteLog(this.GetType(), "#进入视频环境检测#");
                this.Dispatcher.Invoke(new Action(() =>
                 {
                     PatchTesting.MainWindow view = new PatchTesting.MainWindow();
                     view.RetryClick += View_RetryClick;//添加重试触发事件
                     view.SetIsDisplayBut(false);
                     view.ShowDialog();
                 }));
            }
            // InvalidOperationException returns here without being counted or marked handled.
            if (e.Exception is InvalidOperationException)
            {
                return;
            }
            ExitAppWhenUnhandException(e, e.Exception.ToString());
        }

        /// <summary>
        /// UI线程未捕获异常处理事件（UI主线程）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Handles the same kind of dispatcher exception through the Dispatcher event and sends
            // it straight to the shared counter.
            LogHelper.WriteLog(this.GetType(), "UI线程异常：" + e.Exception);

            ExitAppWhenUnhandException(e, e.Exception.ToString());
        }

        /// <summary>
        /// 非UI线程未捕获异常处理事件(例如自己创建的一个子线程)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            LogHelper.WriteLog(this.GetType(), "197#" + e.ExceptionObject);

            // App-domain exceptions cannot be marked handled, so for them the method only counts
            // and, at the limit, exits.
            ExitAppWhenUnhandException(e, Convert.ToString(e.ExceptionObject));
        }

        /// <summary>
        /// 捕获到未知异常时，限制次数并退出应用程序
        /// </summary>
        /// <param name="e"></param>
        /// <param name="exception"></param>
        private void ExitAppWhenUnhandException(object e, string exception)
        {
            // On calls 1 to 49 a dispatcher exception is marked handled and the UI keeps running.
            // On call 50 the exception is sent to the tracker, a message is shown and the process
            // exits with the current exit code.
            this.intUnhandexception++;
            if (this.intUnhandexception >= this.intTryCount)
            {
                if (this._isReturn)
                {
                    return;
                }
                _isReturn = true;
                GarmeNixLocator.Current.TrackException(exception);
                MessageBox.Show("发生未知异常，应用程序将退出！");
                Environment.Exit(Environment.ExitCode);
                return;
            }

            if (e is DispatcherUnhandledExceptionEventArgs)
            {
                (e as DispatcherUnhandledExceptionEventArgs).Handled = true;
            }
        }
        private void View_RetryClick(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("如果您安装了系统补丁,");
        }
        #endregion
        /// <summary>
        /// 应用程序会话结束时
        /// </summary>
        private void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            try
            {
                UnLogin();
            }
            catch
            {
            }
        }
        private void Dispatcher_ShutdownFinished(object sender, EventArgs e)
        {
            try
            {
                UnLogin();
            }
            catch
            {
            }
        }

        private void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            try
            {
                UnLogin();
            }
            catch
            {
            }
        }

        /// <summary>
        /// //兼容win8
        /// </summary>
        private static void FixPopupBug()
        {
            // When MenuDropAlignment is true, menus and popups open on the opposite side. The
            // private static backing field is set to false through reflection, and the
            // null-conditional call skips this when the field is not found.
            if (SystemParameters.MenuDropAlignment)
            {
                Type t = typeof(SystemParameters);
                var field = t.GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
                field?.SetValue(null, false);
            }
        }


        /// <summary>
        /// 自定义UAC
        /// </summary>
        private void CheckCustomUac()
        {
            // Runs only for an administrator whose parent process is not matched by the regex. The
            // pattern matches names that begin with explorer or end with devenv, ignoring case.
            var pi = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            var isAdmin = pi.IsInRole(WindowsBuiltInRole.Administrator);
            if (!isAdmin) return;

            var parentName = ChangeExeNameHelper.GetParentProcessName();
            if (!string.IsNullOrEmpty(parentName) &&
                Regex.IsMatch(parentName, "^(explorer)|(devenv)$", RegexOptions.IgnoreCase)) return;

            
            LocalSettingProxy local = WelriLix.proxys.LocalSettingProxy.GetInstance();
            if(string.IsNullOrEmpty(local.SCRPara) || local.SCRPara.Equals("false"))
            {
                SaveRenewWaysToRegistry();
            }

            ChangeExeNameHelper changeExeNameHelper = new ChangeExeNameHelper();
            changeExeNameHelper.ChangeExeName();

            // Starts this executable again through explorer.exe, so the new instance has explorer
            // as its parent and passes the check above on its next start.
            var fileName = Process.GetCurrentProcess().MainModule.FileName;
            try
            {
                Process.Start(new ProcessStartInfo()
                {
                    FileName = "explorer.exe",
                    Arguments = "\"" + fileName + "\"",
                    WorkingDirectory = Path.GetDirectoryName(fileName),
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden
                });
            }
            catch (Exception)
            {
                // If the relaunch throws, start-up goes on in this process instead of shutting
                // down.
                return;
            }
            _startAborted = true;
            Shutdown();
        }

        /// <summary>
        /// 将需要的注册表修改保存到注册表里
        /// </summary>
        private void SaveRenewWaysToRegistry()
        {
            try
            {
                RegistryKey hklm = Registry.CurrentUser;

                // Creates the key under the current user when it is missing, sets the value to 1
                // and sets SCRPara to "true", so later starts skip this step. Any exception leaves
                // SCRPara unchanged, and the step is tried again.
                if (!this.IsRegeditItemExist("software", @"screen-capture-recorder"))
                {
                    hklm.CreateSubKey(@"software\screen-capture-recorder");
                }

                RegistryKey newDir = hklm.OpenSubKey(@"software\screen-capture-recorder", true);
                newDir.SetValue("capture_transparent_windows_including_mouse_in_non_aero_if_1_causes_annoying_mouse_flicker", 1);

                LocalSettingProxy local = WelriLix.proxys.LocalSettingProxy.GetInstance();
                local.SCRPara = "true";
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 判断注册表中某表是否存在
        /// </summary>
        /// <param name="subKey"> 父项名称 </param>
        /// <param name="value"> 子项名称 </param>
        /// <returns></returns>
        private bool IsRegeditItemExist(string subKey, string value)
        {
            try
            {
                RegistryKey hklm = Registry.CurrentUser;
                // Compares subkey names exactly and with case. A missing parent key gives null
                // here, and the exception that follows makes the method return false.
                string[] aimnames = hklm.OpenSubKey(subKey).GetSubKeyNames();
                foreach (string aimKey in aimnames)
                {
                    if (aimKey.Equals(value))
                    {
                        hklm.Close();
                        return true;
                    }
                }
                hklm.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }


        /// <summary>
        /// 初始化神策数据
        /// </summary>
        /// <returns></returns>
        private GarmeNix InitGarmeNix()
        {
            // The service address comes from the app config, and the product code and version come
            // from Update\UpdateConfig.ini in the section PreUpdateInfo.
            var analyticsUrl = System.Configuration.ConfigurationManager.AppSettings["AnalyticsUrl"];
            GarmeNixManager.ServiceUrl = analyticsUrl;

            var iniPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update", "UpdateConfig.ini");

            var productCode = AlreRa.IniHelper.ReadValue(iniPath, "PreUpdateInfo", "ProductCode");

            var proVersionCode = AlreRa.IniHelper.ReadValue(iniPath, "PreUpdateInfo", "ProVersionCode");
            var garmeNix = GarmeNixManager.GetGarmeNix(JsonConvert.SerializeObject, ProductLine.Client, productCode, proVersionCode);
            garmeNix.RegisterViewShowTrack().RegisterButtonClickTrack();
            // Stored as the current instance, which ExitAppWhenUnhandException later uses to
            // report the final exception.
            GarmeNixLocator.SetCurrent(garmeNix);
            return garmeNix;
        }

        /// <summary>
        /// 群成员变更命令（实现在 App.Groups.cs）
        /// </summary>
        partial void RegistGroupCommands();
    }
}
