/*
 * Starts and supervises the WPF client. On startup it may start a new instance through the shell
 * and exit. Otherwise it checks a named startup mutex, registers setting and popup proxies and
 * commands on the shared facade, configures logging, time and JSON formats, and shows the login
 * window. A ConnectSuccess message later creates the main window once and shows it. Dispatcher and
 * app-domain exceptions feed one counter that swallows early failures and exits the process after
 * enough of them, and four shutdown events each release the per-user login mutex.
 */
namespace WelriLix
{
    using ManageLiteAV.SdkWrapper.Meeting;
    using WelriLix.Common;
    using WelriLix.core;
    using WelriLix.ctrol;
    using WelriLix.DataAccess.XMPP;
    using WelriLix.facd;
    using WelriLix.mediators;
    using WelriLix.mvc.Common.Update;
    using WelriLix.PlainObject.Enum;
    using WelriLix.proxys;
    using WelriLix.Views.Login;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Security.Principal;
    using System.Windows;
    using System.Windows.Threading;
    using System.Threading;
    using System.Reflection;
    using GalaSoft.MvvmLight.Messaging;
    using GalaSoft.MvvmLight.Threading;
    using System.Runtime.InteropServices;
    using System.Management;
    using System.Text.RegularExpressions;
    using Newtonsoft.Json;

    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Fixed name passed to IsUserLogin.IsLogin in InitFrameWork; the lock it yields is
        /// released by UnLogin right after the update step.
        /// </summary>
        private static string startMutexStr = "jalneza_soft_WelriLix_pc_bb_2015_start_mutex";
        public static Mutex SystemMutex = null;    //初始化系统锁
        private static Mutex systemStartMutex = null;    //启动时判断初始化系统锁

        [DllImport("User32.dll", EntryPoint = "SetProcessDPIAware")]
        private static extern int SetProcessDPIAware();

        private string RootPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase.Trim();
        private IFacde _facde = AppFacde.GetInstance();
        /// <summary>
        /// ExitAppWhenUnhandException swallows the first 49 unhandled exceptions and ends the
        /// process on the 50th.
        /// </summary>
        private int intTryCount = 50; //错误尝试次数
        private int intUnhandexception;
        /// <summary>
        /// Set before the exit dialog so it and Environment.Exit run at most once, even if another
        /// exception arrives while the modal box pumps messages.
        /// </summary>
        private bool _isReturn;
        /// <summary>
        /// Application_Startup tests this after each step because calling Shutdown does not stop
        /// the rest of that handler from running.
        /// </summary>
        private bool _shutdownRequested;

        MainWindow1 mainwindow;

        public App()
        {
            //注册全局异常处理函数
            Current.DispatcherUnhandledException += Application_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
            //应用程序退出时释放会话锁
            Current.SessionEnding += Application_SessionEnding;

            Current.Exit += Application_Exit;

            Current.Dispatcher.ShutdownFinished += this.Dispatcher_ShutdownFinished;

            Current.Dispatcher.UnhandledException += Dispatcher_UnhandledException;
        }


        private void InitFrameWork()
        {
            //初始化系统锁
            IsUserLogin IsLogin = new IsUserLogin();
            // A true result from IsLogin on the startup name shuts the app down before any proxy
            // or command is registered.
            if (IsLogin.IsLogin(startMutexStr, ref WelriLix.App.systemStartMutex))
            {
                _shutdownRequested = true;
                this.Shutdown();
                return;
            }
            //注册配置文件代理
            LocalSettingProxy localSetting = LocalSettingProxy.GetInstance();
            _facde.RegistProxy(localSetting.Key, localSetting);

            UpdateHelper.UpdateProgram(localSetting.PreviousVersion);

            IsLogin.UnLogin(WelriLix.App.systemStartMutex);

            PopWindowMangerProxy popProxy = PopWindowMangerProxy.Instance;
            _facde.RegistProxy(popProxy.Key, popProxy);

            _facde.RegistCommand("_mainWinStartUp", typeof(LoginSuccessCommand)); //主窗体
            _facde.RegistCommand("loadUserInfo", typeof(LoadUserInfoCommand)); //在线用户信息

            _facde.RegistCommand("_groupMemberChanged_iq", typeof(GroupMemberChangedCommand));   //群成员变更
        }

        private void Application_Startup(object sender, StartupEventArgs startupArge)
        {
            // OnExplicitShutdown keeps the process alive when the login window closes before the
            // main window exists; the app ends only through Shutdown or Environment.Exit.
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            CheckCustomUac();
            if (_shutdownRequested)
            {
                return;
            }
            InitFrameWork();
            if (_shutdownRequested)
            {
                return;
            }
            log4net.Config.XmlConfigurator.Configure();//从配置文件读取日志配置信息
            //设置当前线程的格式化字符串,用于字符串与日期格式的相互转换
            DateTimeUtil.SetCurrentThreadTimeFormat();
            this.InitJsonDateFormat();

            GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();//为线程提供实例

            Messenger.Default.Register<string>(this, MessengerTokenEnum.ConnectSuccess, LoginConnectSuccess);

            FixPopupBug();

            LoginView login = new LoginView();
            // Places the window against the right edge of the Location area, e.g. WindowWidth
            // 1920, Width 300 and WindowLeft 20 give Left 1600.
            login.Left = Location.WindowWidth - login.Width - Location.WindowLeft;
            login.Top = Location.WindowTop;
            login.Show();
        }

        private void LoginConnectSuccess(string obj)
        {
            // BeginInvoke runs the work on the UI thread whatever thread sent the message, and
            // returns without waiting.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The window and its mediator are created only on the first message; later
                // messages just show the same window again.
                if (mainwindow == null)
                {

                    mainwindow = new MainWindow1();
                    mainwindow.Left = Location.WindowWidth - mainwindow.Width - Location.WindowLeft;
                    mainwindow.Top = Location.WindowTop;
                    // Keeps the bottom 50 units above Location.WindowHeight, e.g. WindowHeight
                    // 1080 and WindowTop 20 cap Height at 1010.
                    double maxHeight = Location.WindowHeight - Location.WindowTop - 50;
                    if (mainwindow.Height > maxHeight)
                    {
                        mainwindow.Height = maxHeight;
                    }
                    _facde.RegistMediator(new MainWindowMediator(mainwindow));

                }
                mainwindow.Show();
            }));
        }

        private void InitJsonDateFormat()
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            // The same settings object is returned each time Json.NET asks for defaults, so
            // JsonConvert calls without their own settings write dates as year-month-day
            // hour:minute:second.
            JsonConvert.DefaultSettings = () =>
            {
                setting.DateFormatHandling = DateFormatHandling.IsoDateFormat;
                setting.DateFormatString = "yyyy-MM-dd HH:mm:ss";
                return setting;
            };
        }

        #region 退出系统

        public void UnLogin()
        {
            if (!String.IsNullOrEmpty(MyXmppObject.RegisterUser.UserName))
            {
                IsUserLogin IsLogin = new IsUserLogin();
                IsLogin.UnLogin(WelriLix.App.SystemMutex);
            }
        }
        #endregion

        #region  验证当前用户是否已经登录
        public static bool CheckUserIsLogin(string userNo)
        {
            // One mutex name per user, e.g. user number 1001 gives "WelriLix_1001"; the lock is
            // kept in SystemMutex for UnLogin.
            String RoomNo = "WelriLix_" + userNo;
            IsUserLogin IsLogin = new IsUserLogin();
            bool flag = IsLogin.IsLogin(RoomNo, ref WelriLix.App.SystemMutex);
            return flag;
        }
        #endregion


        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Exit, SessionEnding, ShutdownFinished and ProcessExit can all call UnLogin during
            // one shutdown; each swallows exceptions so a failed release does not interrupt exit.
            try
            {
                this.UnLogin();
            }
            catch
            {
            }
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            LogHelper.WriteLog(GetType(), "#未处理的异常#172#" + e.Exception?.ToString());
            // If the exception text mentions ManageLiteAV.dll, the video SDK is re-initialised
            // synchronously on the UI thread with WindowHandle before the usual handling.
            if (e.Exception.ToString().Contains("ManageLiteAV.dll"))
            {
                LogHelper.WriteLog(this.GetType(), "#进入视频环境检测#");
                this.Dispatcher.Invoke(new Action(() =>
                {
                    YNManageLiteAV.MonitorDevices();
                    YNManageLiteAV.InitEnviroment(WelriLix.App.WindowHandle, "", "");
                    YNManageLiteAV.EnableMic(true);
                }));

            }
            // Returns early, so the exception is neither counted nor marked handled by this
            // handler.
            if (e.Exception is InvalidOperationException)
            {
                // "Cannot attach child (Popup) nonparallel to its Parent (ComboBox) that" Popup 
                //this视图切换的错误,导致此种情况的错误
                return;
            }
            ExitAppWhenUnhandException(e);
        }

        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            LogHelper.WriteLog(this.GetType(), "UI线程异常：" + e.Exception?.ToString());
            // Both this and Application.DispatcherUnhandledException are attached, so one
            // UI-thread exception may pass through both and count twice.
            ExitAppWhenUnhandException(e);
        }
        /// <summary>
        /// 处理非Application线程异常
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            LogHelper.WriteLog(this.GetType(), "197#" + e.ToString());
            // These event args cannot be marked handled, so here the counter only decides whether
            // the exit dialog is shown.
            ExitAppWhenUnhandException(e);
        }


        private void ExitAppWhenUnhandException(Object e)
        {
            // Example: calls 1 to 49 mark dispatcher exceptions handled and return; call 50 fails
            // the test and leads to the dialog and Environment.Exit.
            intUnhandexception++;
            if (intUnhandexception < intTryCount)
            {
                if (e is DispatcherUnhandledExceptionEventArgs)
                {
                    (e as DispatcherUnhandledExceptionEventArgs).Handled = true;
                }
                return;
            }
            if (_isReturn)
            {
                return;
            }
            _isReturn = true;
            System.Windows.MessageBox.Show("发生未知异常，应用程序将退出！");
            Environment.Exit(Environment.ExitCode);
        }


        private void View_RetryClick(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("如果您安装了系统补丁,");
        }


        private void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            try
            {
                this.UnLogin();
            }
            catch
            {
            }
        }

        private void Dispatcher_ShutdownFinished(object sender, EventArgs e)
        {
            try
            {
                this.UnLogin();
            }
            catch
            {
            }
        }

        private void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            try
            {
                this.UnLogin();
            }
            catch
            {
            }
        }
        //解决IE中打开可能导致Popup无法正确定位的bug
        private static void FixPopupBug()
        {
            //不存在BUG时返回
            if (!SystemParameters.MenuDropAlignment)
            {
                return;
            }
            Type type = typeof(SystemParameters);

            // With MenuDropAlignment true, menus and popups drop toward the left; clearing this
            // private static field makes SystemParameters report false for this process.
            FieldInfo field = type.GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);

            Debug.Assert(field != null);

            // Debug.Assert only runs in debug builds, so the null-conditional call avoids a throw
            // elsewhere if the field is absent.
            field?.SetValue(null, false);
        }

        private void CheckCustomUac()
        {
            // 1. 检查是否管理员启动
            bool isAdmin = new WindowsPrincipal(WindowsIdentity.GetCurrent())
                .IsInRole(WindowsBuiltInRole.Administrator);

            if (!isAdmin)
            {
                return;
            }

            // 2. 检查是否使用自定义 UAC 重新启动
            var parentProcessName = GetParentProcessName();
            // The pattern matches names that start with explorer or end with devenv, ignoring
            // case; such a parent, or an unknown one, keeps this instance running.
            if (string.IsNullOrEmpty(parentProcessName) || Regex.IsMatch(parentProcessName, @"^(explorer)|(devenv)$", RegexOptions.IgnoreCase))
            {
                return;
            }

            // 3. 获取当前进程路径
            String currentExe = Process.GetCurrentProcess().MainModule.FileName;

            // 4. 给 Explorer 提权，然后再重启此进程
            try
            {
                // The quoted path stays one argument even with spaces; if starting explorer.exe
                // throws, the method returns and this instance carries on.
                Process.Start(new ProcessStartInfo
                {
                    FileName = "explorer.exe",
                    Arguments = "\"" + currentExe + "\"",
                    WorkingDirectory = Path.GetDirectoryName(currentExe),
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden
                });
            }
            catch (Exception)
            {
                return;
            }

            // 5. 退出当前进程
            _shutdownRequested = true;
            this.Shutdown();
            return;
        }


        private string GetParentProcessName()
        {
            try
            {
                var currentId = Process.GetCurrentProcess().Id;
                string query = $"SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = {currentId}";
                var searcher = new ManagementObjectSearcher("root\\CIMV2", query);
                var first = searcher.Get().GetEnumerator();
                // The MoveNext result is not checked; with no match, reading Current throws and
                // the catch returns null, as it does when the parent has exited.
                first.MoveNext();
                var parentId = (uint)first.Current["ParentProcessId"];
                var parent = Process.GetProcessById((int)parentId);
                return parent?.ProcessName;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
