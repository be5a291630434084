/*
 * Starts the collection tool as a single instance. Main first tries to hand its arguments to a
 * running instance over a named pipe, and exits if that works. Otherwise it parses the arguments,
 * then sets up logging, the platform client, the per-user SQLite file and service registration, in
 * that order, since the later steps read values that LoginService.Init stores. The WPF Startup
 * handler builds the main view model and window, then starts a pipe server so later launches bring
 * this window forward.
 */
using System;
using System.IO;
using System.Windows;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Common.NamePipe;
using ExamQueCollect.DataAccess.Common;
using ExamQueCollect.Extension;
using ExamQueCollect.Service;
using ExamQueCollect.ServiceClient;
using ExamQueCollect.View.Views;
using ExamQueCollect.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Threading;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace ExamQueCollect
{
    /// <summary>
    /// 试题采集工具的启动。参数：平台地址 工号 单位编码 [V8|SMEsis] [长效Token]
    /// </summary>
    public class App : Application
    {
        private const string PipeName = "ExamQueCollect";

        [STAThread]
        public static void Main(string[] args)
        {
            // 已有实例在运行时通知它（它还原并激活窗口），本实例退出
            if (NamePipeClient.Connect(PipeName, string.Join(" ", args)))
            {
                return;
            }
            var loginService = new LoginService();
            // Must run first: it fills CommonConst.ServiceAddress and UserNo, which logging,
            // ServiceV8.Init and the data directory below all read.
            loginService.Init(args);
            ConfigureLog();
            ServiceV8.Init(CommonConst.ServiceAddress, CommonConst.UserNo, loginService.CompanyCode);
            var dataDir = Path.Combine(CommonConst.UserDirectory, "UserData", CommonConst.UserNo);
            // CreateDirectory does nothing when the folder already exists; each user number gets
            // its own database file.
            Directory.CreateDirectory(dataDir);
            CreateSqliteHelper.CreateSqlite(Path.Combine(dataDir, "ExamQueCollect.db"));
            ServiceRegister.Register(loginService);

            var app = new App();
            app.Startup += (sender, e) =>
            {
                // MvvmLight's DispatcherHelper captures the current UI dispatcher, so it is
                // initialised here on the UI thread before the view model is created.
                DispatcherHelper.Initialize();
                var viewModel = new MainViewModel();
                viewModel.LoadData();
                var mainView = new MainView { DataContext = viewModel };
                var pipeServer = new NamePipeServer();
                // The received text is not used: any message restores a minimised window and
                // activates it, marshalled onto the window's dispatcher.
                pipeServer.DataReceived += (o, message) => mainView.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (mainView.WindowState == WindowState.Minimized)
                    {
                        mainView.WindowState = WindowState.Normal;
                    }
                    mainView.Activate();
                }));
                // Started only after mainView exists, since the DataReceived handler uses it.
                pipeServer.StartServer(PipeName);
                mainView.Show();
            };
            app.Run();
        }

        private static void ConfigureLog()
        {
            var layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
            // log4net layouts need ActivateOptions after their properties are set, before use.
            layout.ActivateOptions();
            // With StaticLogFileName false and Date rolling, the date pattern is appended to the
            // log file name, giving one .log file per day.
            var appender = new RollingFileAppender
            {
                AppendToFile = true,
                StaticLogFileName = false,
                RollingStyle = RollingFileAppender.RollingMode.Date,
                DatePattern = "yyyyMMdd'.log'",
                Layout = layout
            };
            // Attaches this appender to the log4net root logger.
            BasicConfigurator.Configure(appender);
            LogHelper.Configure(CommonConst.UserDirectory, CommonConst.UserNo);
        }
    }
}
