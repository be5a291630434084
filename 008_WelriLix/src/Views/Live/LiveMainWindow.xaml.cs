/*
 * Main live-meeting window. It is wired up like the other draggable windows and runs LoadedCommand
 * on load. Any exception during construction is logged and recorded in IsInitError instead of
 * leaving the constructor.
 */
using System;
using System.Windows;
using WelriLix.Common;
using WelriLix.ViewModels.Live;

namespace WelriLix.Views.Live
{
    /// <summary>
    /// 直播会议主窗口（数据上下文为 LiveMainWindowViewModel）
    /// </summary>
    public partial class LiveMainWindow : Window
    {
        /// <summary>
        /// 窗口初始化失败（如视频组件加载失败），打开方不再显示它
        /// </summary>
        public bool IsInitError { get; private set; }

        public LiveMainWindow()
        {
            try
            {
                InitializeComponent();
                CommonWindowBase.RegisterWindow(this, true);
                Loaded += (sender, e) => (DataContext as LiveMainWindowViewModel)?.LoadedCommand.Execute(null);
            }
            catch (Exception ex)
            {
                // Setup stops at the failing step, so a window with IsInitError set may lack its
                // markup, registration or Loaded handler.
                IsInitError = true;
                LogHelper.SaveLogInfo(GetType(), "直播窗口初始化失败：" + ex, LogHelper.LogLevel.Error);
            }
        }
    }
}
