/*
 * Drives the application-center popup, which has three lists: shortcut and available web apps from
 * a service reply, and locally installed desktop tools found in the registry. InitUI creates the
 * collections, binds them to the window's list views, hooks the click handlers and starts both
 * loads. The service reply is fetched on a worker task, cached in a static field and added to the
 * lists on the UI dispatcher. Clicking a web app opens its page through V8Service, while clicking
 * a tool starts its executable. Dispose unhooks the handlers and clears and nulls the collections,
 * which the pending dispatcher callback checks before adding items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelriLix.Common;
using WelriLix.Common.Utils;
using WelriLix.mediators;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.Model;
using WelriLix.PlainObject.XMPP;
using WelriLix.proxys;
using WelriLix.Services;

namespace WelriLix.mvc.mediators.AppCenter
{
    public class AppCenterMediator : PopUpMangerMediator
    {
        #region mediatorName
        private static string mediatorName = POPWindowType.WinAppCenter.ToString();
        #endregion
        #region Class Variable

        private WinAppCenter window;

        private string productCode { get { return "welrilix_pc"; } }

        private ObservableCollection<AppCenterInfoModel> lstAppQuick;

        private ObservableCollection<AppCenterInfoModel> lstAppSystem;

        private ObservableCollection<AppCenterInfoModel> lstTools;

        #endregion

        #region Class Method
        public AppCenterMediator(WinAppCenter ui ): base(mediatorName, ui)
        {
            this.window = ui;
            InitDestopProduct();
        }

        protected override void InitUI()
        {
            base.InitUI();
            window.LvwQuic.PreviewMouseLeftButtonDown += LvwQuicOnPreviewMouseLeftButtonDown;
            window.LvwSystgem.PreviewMouseLeftButtonDown += LvwQuicOnPreviewMouseLeftButtonDown;
            window.LvwTools.PreviewMouseLeftButtonDown += LvwToolsPreviewMouseLeftButtonDown;
            window.btnDownload.Click += BtnDownloadClick;

            lstAppQuick = new ObservableCollection<AppCenterInfoModel>();
            lstAppSystem = new ObservableCollection<AppCenterInfoModel>();
            lstTools = new ObservableCollection<AppCenterInfoModel>();
            window.LvwQuic.ItemsSource = lstAppQuick;
            window.LvwSystgem.ItemsSource = lstAppSystem;
            window.LvwTools.ItemsSource = lstTools;
            GetAppCenterInfo();
            SearchRegiedit();
        }

        /// <summary>
        /// Walks up from the clicked element to its ListViewItem and starts the model's Url as a
        /// process; clicks outside an item are ignored. The tested name is toolsLocal's display
        /// name for V8PKTool.exe. For that entry, Update.exe in the path is replaced by
        /// V8PKTool.exe, while a path without that text is started unchanged.
        /// </summary>
        private void LvwToolsPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ListView)) return;
            var item = VisualUpwardSearch<ListViewItem>(e.OriginalSource as DependencyObject) as ListViewItem;
            if (item == null) return;
            AppCenterInfoModel model = item.Content as AppCenterInfoModel;
            if (model == null) return;
            var userData = XMPPServerProxy.Instance.GetLoginUser();
            JObject obj = new JObject();
            obj.Add("productCode", productCode);
            obj.Add("userName", userData.UserName);
            obj.Add("password", userData.PassWord);
            LogHelper.SaveLogInfo(GetType(),string.Format("#149#打开本地应用： productCode={0}, name={1},url={2}", productCode, userData.UserName, model.Url));
            try
            {
                if (model.Name == "YNedut智能排课")
                {
                    Process.Start(model.Url.Replace("Update.exe", "V8PKTool.exe"));
                    return;
                }
                Process.Start(model.Url);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(GetType(), "打开本地应用失败：" + ex);
            }
        }

        private void BtnDownloadClick(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.vendor.example/support/download/index.html");
        }


        /// <summary>
        /// Maps App Paths subkey names (executable file names, matched with exact case) to display
        /// names. It is static and filled once, so later mediators reuse it.
        /// </summary>
        private static Dictionary<string, string> toolsLocal = null;
        private void InitDestopProduct()
        {
            if (toolsLocal != null) return;
            toolsLocal = new Dictionary<string, string>();
            toolsLocal.Add("MicroLecturer.exe", "微课制作工具");
            toolsLocal.Add("V8PKTool.exe", "YNedut智能排课");
        }


        /// <summary>
        /// A subkey is listed if its name is in toolsLocal, or if it has an JalneZa value, in which
        /// case ProductName supplies the display name. The key's default value is the executable
        /// path. Any exception ends the scan and is logged, and entries already added stay in the
        /// list.
        /// </summary>
        private void SearchRegiedit()
        {
            try
            {
                RegistryKey regSelf = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths");
                string[] strName = regSelf.GetSubKeyNames();
                int iLen = strName.Count();
                for (int i = 0; i < iLen; i++)
                {
                    RegistryKey regist = regSelf.OpenSubKey(strName[i]);
                    object objResult = regist.GetValue(string.Empty);
                    AppCenterInfoModel model = null;

                    if (toolsLocal.ContainsKey(strName[i]))
                    {
                        model = new AppCenterInfoModel();
                        model.Name = toolsLocal[strName[i]];
                    }
                    else
                    {
                        string[] valueNames = regist.GetValueNames();
                        if (regist.GetValue("JalneZa") != null)
                        {
                            model = new AppCenterInfoModel();
                            // A JalneZa key without a ProductName value makes ToString throw,
                            // which ends the scan.
                            model.Name = regist.GetValue("ProductName").ToString();
                        }
                    }

                    if (model!=null)
                    {
                        // A tool is listed only when its key has a default value, the executable
                        // path. The item is added before its icon is extracted, so a failing
                        // ExtractAssociatedIcon leaves it listed without an icon and ends the
                        // scan.
                        if (objResult!=null)
                        {
                            model.Url = objResult.ToString();
                            lstTools.Add(model);;
                            ImageSource imageSourceTemp = ImageConvter.IconToBitmapSource(System.Drawing.Icon.ExtractAssociatedIcon(model.Url));
                            model.Icon = imageSourceTemp;
                        }
                        else
                        {
                            LogHelper.SaveLogInfo(GetType(), string.Format("{0} 安装包中一些关键的注册表项未写入！", strName[i]));
                        }
                       
                    }
                }
            }
            catch (Exception e)
            {
                WelriLix.Common.LogHelper.SaveLogInfo(GetType(), "搜索注册表中本机已安装的桌面产品#224# " + e.ToString());
            }
        }
        /// <summary>
        /// Shared by the shortcut and available-resource lists. It opens the clicked item's Url for
        /// the current third-party user number, passing the item's SourceTerminal.
        /// </summary>
        private void LvwQuicOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(!(sender is ListView)) return;
            var item = VisualUpwardSearch<ListViewItem>(e.OriginalSource as DependencyObject) as ListViewItem;
            if (item == null) return;
            AppCenterInfoModel model = item.Content as AppCenterInfoModel;
            if (model==null) return;
            LogHelper.SaveLogInfo(GetType(), string.Format("应用中心#341# v8Url={0}", model.Url));
            V8Service.Instance.OpenPage(model.Url, UserProxy.Instance.ThirdUserNo, model.SourceTerminal);
        }

        /// <summary>
        /// Returns the nearest visual ancestor, or the source itself, whose runtime type is exactly
        /// T. Derived types do not match, and null comes back once the root has been passed.
        /// </summary>
        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }
        /// <summary>
        /// Raw service reply shared by all instances. Once non-empty it is never fetched again,
        /// while an empty reply is requested anew on the next load.
        /// </summary>
        private static string appStr = string.Empty;

        private void GetAppCenterInfo()
        {
            // The continuation runs off the UI thread, so items reach the bound
            // ObservableCollections through DispatcherHelper.BeginInvoke. The null check inside
            // covers a Dispose that ran before the callback.
            Task.Factory.StartNew(()=>
                {
                    if (string.IsNullOrEmpty(appStr))
                    {
                        appStr = V8Service.Instance.GetAppcenterData(UserProxy.Instance.ThirdUserNo);
                    }
                    return appStr;
                }).ContinueWith(task =>
                    {
                        var result = task.Result;
                        if (string.IsNullOrEmpty(result)) return;
                        try
                        {
                            var jsonAppInfo = JsonConvert.DeserializeObject<JsonAppInfo>(result);
                            if (jsonAppInfo != null)
                                DispatcherHelper.BeginInvoke(() =>
                                    {
                                        if (lstAppQuick == null || lstAppSystem == null) return;
                                        if (jsonAppInfo.LstAppQuick != null)
                                            foreach (var appInfo in jsonAppInfo.LstAppQuick)
                                                lstAppQuick.Add(appInfo);
                                        if (jsonAppInfo.LstAppSystem != null)
                                            foreach (var appInfo in jsonAppInfo.LstAppSystem)
                                                lstAppSystem.Add(appInfo);
                                    });
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteLog(GetType(), "获取应用错误：" + e);
                        }
                    });
        }


        /// <summary>
        /// Removes exactly the handlers InitUI added and empties and drops the collections. It then
        /// releases the popup registered under mediatorName before the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            window.LvwQuic.PreviewMouseLeftButtonDown -= LvwQuicOnPreviewMouseLeftButtonDown;
            window.LvwSystgem.PreviewMouseLeftButtonDown -= LvwQuicOnPreviewMouseLeftButtonDown;
            window.LvwTools.PreviewMouseLeftButtonDown -= LvwToolsPreviewMouseLeftButtonDown;

            window.btnDownload.Click -= BtnDownloadClick;

            lstAppQuick.Clear();
            lstAppSystem.Clear();
            lstTools.Clear();

            lstTools = null;
            lstAppSystem = null;
            lstAppQuick = null;

            PopWindowMangerProxy.Instance.Dispose(mediatorName);
            base.Dispose();   
        }
        #region JsonObj
        /// <summary>
        /// Shape of the service reply: shortcutMenus fill the quick list and availableResource
        /// fills the system list. The tools list is never filled from here.
        /// </summary>
        class JsonAppInfo  
        {
            [JsonProperty("shortcutMenus")]
            public List<AppCenterInfoModel> LstAppQuick { set; get; }
            [JsonProperty("availableResource")]
            public List<AppCenterInfoModel> LstAppSystem { set; get; }
        }



        #endregion

        #endregion
    }
}
