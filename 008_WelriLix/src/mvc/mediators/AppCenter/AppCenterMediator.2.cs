/*
 * Backs the app center popup with three lists. Quick and system apps come from a JSON payload
 * fetched through V8Service and cached in a static string. Local tools are found by scanning the
 * registry App Paths key. The constructor fills the static tool-name map before InitUI binds the
 * lists, starts the fetch and runs the registry scan. Clicking a quick or system entry opens its
 * URL through V8Service, clicking a tool starts its executable, and Dispose detaches the handlers,
 * empties and drops the lists, and calls PopWindowMangerProxy's Dispose for this mediator name.
 */
namespace WelriLix.mvc.mediators.AppCenter
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Microsoft.Win32;

    using Newtonsoft.Json;

    using WelriLix.Common;
    using WelriLix.mediators;
    using WelriLix.Model.XmppMsg;
    using WelriLix.mvc.Common.ClassInfo;
    using WelriLix.mvc.Common.ClassInfo.WindowPopUpServiceDir;
    using WelriLix.mvc.Common.Utils;
    using WelriLix.mvc.Model;
    using WelriLix.PlainObject.XMPP;
    using WelriLix.proxys;
    using WelriLix.Services;

    using Common = WelriLix.Common;
    using CommonXmppCnRoot = WelriLix.Common.XmppCn.CommonXmppCnRoot;

    public class AppCenterMediator : PopUpMangerMediator
    {
        private static string mediatorName = POPWindowType.WinAppCenter.ToString();

        private WinAppCenter window;

        private ObservableCollection<AppCenterInfoModel> lstAppQuick;

        private ObservableCollection<AppCenterInfoModel> lstAppSystem;

        /// <summary>
        /// Maps App Paths subkey names, which are executable file names, to display names. It is
        /// static and filled once per process by InitDestopProduct.
        /// </summary>
        private static Dictionary<string, string> toolsLocal = null;

        private ObservableCollection<AppCenterInfoModel> lstTools;

        /// <summary>
        /// Holds the app center payload across instances. Once a non-empty payload has been
        /// fetched, later windows reuse it without calling the service.
        /// </summary>
        private static string appStr = string.Empty;

        private string productCode
        {
            get
            {
                // This value only appears in the log line written when a local tool is opened.
                return "welrilix_pc";
            }
        }

        public AppCenterMediator(WinAppCenter ui)
            : base(mediatorName, ui)
        {
            this.window = ui;
            this.InitDestopProduct();
        }

        protected override void InitUI()
        {
            base.InitUI();
            this.window.LvwQuic.PreviewMouseLeftButtonDown += this.LvwQuicOnPreviewMouseLeftButtonDown;
            this.window.LvwSystgem.PreviewMouseLeftButtonDown += this.LvwQuicOnPreviewMouseLeftButtonDown;
            this.window.LvwTools.PreviewMouseLeftButtonDown += this.LvwToolsPreviewMouseLeftButtonDown;
            this.window.btnDownload.Click += this.BtnDownloadClick;
            this.lstAppQuick = new ObservableCollection<AppCenterInfoModel>();
            this.lstAppSystem = new ObservableCollection<AppCenterInfoModel>();
            this.lstTools = new ObservableCollection<AppCenterInfoModel>();
            // The lists are created and bound before GetAppCenterInfo and SearchRegiedit fill
            // them, since both add to these collections.
            this.window.LvwQuic.ItemsSource = lstAppQuick;
            this.window.LvwSystgem.ItemsSource = lstAppSystem;
            this.window.LvwTools.ItemsSource = lstTools;
            GetAppCenterInfo();
            SearchRegiedit();
        }

        private void LvwToolsPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var sendObj = sender as ListView;
            if (sendObj == null)
            {
                return;
            }
            // The click may land on any element inside a row. Walking up the visual tree finds the
            // enclosing ListViewItem, and clicks outside every item end here.
            ListViewItem item = VisualUpwardSearch<ListViewItem>(e.OriginalSource as DependencyObject) as ListViewItem;
            if (item == null)
            {
                return;
            }
            AppCenterInfoModel appCenterInfo = item.Content as AppCenterInfoModel;
            if (appCenterInfo == null)
            {
                return;
            }
            UserData loginUser = XMPPServerProxy.Instance.GetLoginUser();
            LogHelper.SaveLogInfo(this.GetType(),
                                  "#149#打开本地应用： productCode=" + productCode + ", name=" + loginUser.UserName + ",url="
                                                + appCenterInfo.Url, LogHelper.LogLevel.Error);
            try
            {
                // For the entry named YN智能排课, any "Update.exe" in its path is replaced by
                // "V8PKTool.exe" so that executable starts. Other tools start at their registered
                // path.
                if (appCenterInfo.Name == "YN智能排课")
                {
                    Process.Start(appCenterInfo.Url.Replace("Update.exe", "V8PKTool.exe"));

                }
                else
                {
                    Process.Start(appCenterInfo.Url);
                }
            }
            catch (Exception ex)
            {
                WelriLix.Common.LogHelper.WriteLog(this.GetType(), "打开本地应用失败：" + ex);
            }
        }

        private void BtnDownloadClick(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.download-portal.example/support/download/index.html");
        }

        private void InitDestopProduct()
        {
            // The map is static, so only the first instance builds it and later instances return
            // at once.
            if (toolsLocal != null)
            {
                return;
            }
            toolsLocal = new Dictionary<string, string>();
            toolsLocal.Add("MicroLecturer.exe", "微课制作工具");
            toolsLocal.Add("V8PKTool.exe", "YN智能排课");
        }

        private void SearchRegiedit()
        {
            try
            {
                var rkLocal = Registry.LocalMachine;
                var rkAppInfo = rkLocal.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths");
                // Each subkey name under App Paths is an executable file name, and its default
                // value, read with an empty name, holds the full path.
                var rkAppInfoNames = rkAppInfo.GetSubKeyNames();

                int i = 0;
                var count = rkAppInfoNames.Count();
                for (i = 0; i < count; i++)
                {
                    var childKey = rkAppInfo.OpenSubKey(rkAppInfoNames[i]);
                    var value = childKey.GetValue(string.Empty);
                    AppCenterInfoModel model = null;
                    // The lookup uses the dictionary's default comparer, so a subkey name must
                    // match a toolsLocal key exactly, including case.
                    if (toolsLocal.ContainsKey(rkAppInfoNames[i]))
                    {
                        model = new AppCenterInfoModel();
                        model.Name = toolsLocal[rkAppInfoNames[i]];
                    }
                    else
                    {
                        var childrenValueNames = childKey.GetValueNames();
                        // Entries outside toolsLocal are listed only if they carry an "JalneZa"
                        // value. In that case ProductName must also exist, or ToString throws and
                        // the scan stops.
                        if (childKey.GetValue("JalneZa") != null)
                        {
                            model = new AppCenterInfoModel();
                            model.Name = childKey.GetValue("ProductName").ToString();
                        }

                    }
                    if (model != null)
                    {
                        // Only entries with a default path are listed, and entries without one are
                        // logged. An exception from icon extraction ends the whole scan through
                        // the outer catch, so later subkeys are not read.
                        if (value != null)
                        {
                            model.Url = value.ToString();
                            lstTools.Add(model);
                            ImageSource imageSource = Common.Utils.ImageConvter.IconToBitmapSource(Icon.ExtractAssociatedIcon(model.Url));
                            model.Icon = imageSource;
                        }
                        else
                        {
                            LogHelper.SaveLogInfo(this.GetType(), rkAppInfoNames[i] + " 安装包中一些关键的注册表项未写入！",
                                  LogHelper.LogLevel.Error);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.SaveLogInfo(this.GetType(), "搜索注册表中本机已安装的桌面产品#224# " + ex.ToString(),
                                      LogHelper.LogLevel.Error);
            }
        }

        private void LvwQuicOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var sendObj = sender as ListView;
            if (sendObj == null)
            {
                return;
            }
            ListViewItem item = VisualUpwardSearch<ListViewItem>(e.OriginalSource as DependencyObject) as ListViewItem;
            if (item == null)
            {
                return;
            }
            AppCenterInfoModel appCenterInfo = item.Content as AppCenterInfoModel;
            if (appCenterInfo != null)
            {
                LogHelper.SaveLogInfo(this.GetType(),
                                      "应用中心#341# v8Url=" + appCenterInfo.Url, LogHelper.LogLevel.Error);
                // The entry's URL is opened through V8Service together with the current
                // third-party user number and the entry's SourceTerminal.
                V8Service.Instance.OpenPage(appCenterInfo.Url, UserProxy.Instance.ThirdUserNo, appCenterInfo.SourceTerminal);
            }
        }

        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            // The match is on the exact type, so subclasses of T are not accepted. The result is
            // null when the walk reaches the top of the tree without a match.
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);
            return source;
        }

        private void GetAppCenterInfo()
        {
            // The service call runs on a background task. An empty or null reply leaves appStr
            // empty, so the next window fetches again.
            Task.Factory.StartNew(() =>
                {
                    if(string.IsNullOrEmpty(appStr))
                    appStr = V8Service.Instance.GetAppcenterData(UserProxy.Instance.ThirdUserNo);
                    return appStr;
                })
                .ContinueWith(task =>
                    {
                        var result = task.Result;
                        if (string.IsNullOrEmpty(result))
                        {
                            return;
                        }
                        try
                        {
                            var jsonAppInfo = JsonConvert.DeserializeObject<JsonAppInfo>(result);
                            if (jsonAppInfo != null)
                            {
                                // Parsing happens off the UI thread, but the adds are sent to the
                                // dispatcher because the collections are bound to the ListViews.
                                DispatcherHelper.BeginInvoke(() =>
                                    {
                                        // The null checks cover a Dispose that ran before this
                                        // queued work, since Dispose sets the lists to null.
                                        if (lstAppQuick == null || lstAppSystem == null)
                                        {
                                            return;
                                        }
                                        if (jsonAppInfo.LstAppQuick != null)
                                        {
                                            foreach (var model in jsonAppInfo.LstAppQuick)
                                            {
                                                lstAppQuick.Add(model);
                                            }
                                        }
                                        if (jsonAppInfo.LstAppSystem != null)
                                        {
                                            foreach (var model in jsonAppInfo.LstAppSystem)
                                            {
                                                lstAppSystem.Add(model);
                                            }
                                        }
                                    });

                            }
                        }
                        catch (Exception ex)
                        {
                            WelriLix.Common.LogHelper.WriteLog(this.GetType(), "获取应用错误：" + ex);
                        }
                    });
        }

        public override void Dispose()
        {
            this.window.LvwQuic.PreviewMouseLeftButtonDown -= this.LvwQuicOnPreviewMouseLeftButtonDown;
            this.window.LvwSystgem.PreviewMouseLeftButtonDown -= this.LvwQuicOnPreviewMouseLeftButtonDown;
            this.window.LvwTools.PreviewMouseLeftButtonDown -= this.LvwToolsPreviewMouseLeftButtonDown;
            this.window.btnDownload.Click -= this.BtnDownloadClick;
            // The lists are cleared and set to null after the handlers are detached.
            // GetAppCenterInfo's dispatched work checks for these nulls before adding.
            this.lstAppQuick.Clear();
            this.lstAppSystem.Clear();
            this.lstTools.Clear();
            this.lstTools = null;
            this.lstAppSystem = null;
            this.lstAppQuick = null;
            PopWindowMangerProxy.Instance.Dispose(mediatorName);
            base.Dispose();
        }
        /// <summary>
        /// Maps the payload's "shortcutMenus" array to the quick list and its "availableResource"
        /// array to the system list. A missing array leaves its list empty.
        /// </summary>
        class JsonAppInfo
        {
            [JsonPropertyAttribute("shortcutMenus")]
            public List<AppCenterInfoModel> LstAppQuick { get; set; }

            [JsonPropertyAttribute("availableResource")]
            public List<AppCenterInfoModel> LstAppSystem { get; set; }
        }
    }
}
