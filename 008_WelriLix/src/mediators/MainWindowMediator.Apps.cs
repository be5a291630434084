/*
 * Main-window handlers for the app side of the UI: the about box, app center, system settings,
 * skin changer, work assistant, online customer service and quick-reply setup. Most follow one
 * pattern. The window is looked up by its POPWindowType name in _popWindowMangerProxy. If it is
 * absent, it is created and its mediator is registered with _facde; if it exists, it is restored
 * from minimized. Then it is activated and shown. HookAppHandlers, RegistAppMessengers and
 * RegistAppMediators connect these handlers to the view, the MVVM Light messenger and the facade.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Documents;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Views;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Login;
using WelriLix.mvc;
using WelriLix.mvc.Common;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.Common.Dialog;
using WelriLix.mvc.mediators;
using WelriLix.mvc.mediators.AppCenter;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.Service;
using WelriLix.ViewModels;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.Views.MainDiscuss;
using WelriLix.Views.ChatHistory;
using WelriLix.ViewModels.Common;
using agsXMPP.protocol.client;
using UpdateDetection.Model;
using UpdateDetection;
using WelriLix.mvc.Common.Update;
using agsXMPP;
using WelriLix.Services;
using WelriLix.ViewModels.ChatHistory;
using WelriLix.PlainObject.Live;
using OpenWebService;

namespace WelriLix.mediators
{
    public partial class MainWindowMediator
    {
        partial void MiAboutOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Closes the system menu popup first so it does not stay open behind the modal dialog.
            _UI.pupSysMenu.IsOpen = false;
            var window = new WinAbout();
            var winAboutMediator = new WinAboutMediator(window);
            // The mediator is registered before ShowDialog, because ShowDialog blocks until the
            // about window closes.
            _facde.RegistMediator(winAboutMediator);
            window.Owner = this.getUI();
            window.ShowDialog();
        }

        private void BtnAppCentorOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            var window = _popWindowMangerProxy.GetWindow(POPWindowType.WinAppCenter.ToString());
            if (window == null)
            {
                // Only when the window is first created, a missing or empty app-center URL makes
                // the handler show an error and return without creating anything.
                if (string.IsNullOrEmpty(AppInitProxy.Instance.GetServer(AddressKeyEnum.V8CenterMenuUrl, "应用中心")))
                {
                    this.ShowDialog("获取应用中心信息失败。", "提示");
                    return;
                }
                window = _popWindowMangerProxy.CreateInstance(POPWindowType.WinAppCenter, POPWindowType.WinAppCenter.ToString());
                AppCenterMediator appCenterMediator = new AppCenterMediator(window as WinAppCenter);
                this._facde.RegistMediator(appCenterMediator);
            }
            else if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
            window.Show();
        }

        void btnSystemSet_Click(object sender, RoutedEventArgs e)
        {
            this._UI.pupSysMenu.IsOpen = false;
            OpenSystemSet();
        }

        private bool OpenSystemSet()
        {
            // Both branches set true, so callers such as OpenQuickReplySet always go on after this
            // call.
            bool result = true;
            Window swin = _popWindowMangerProxy.GetWindow(POPWindowType.WinSystemSettings.ToString());
            if (swin == null)
            {
                swin = _popWindowMangerProxy.CreateInstance(POPWindowType.WinSystemSettings, POPWindowType.WinSystemSettings.ToString());
                var chatMediator = new WinSystemSettingsMediator(swin as WinSystemSettings);
                _facde.RegistMediator(chatMediator);
                // Owner is set only on first creation; a reused window keeps the owner it already
                // has.
                swin.Owner = this.getUI();
                result = true;
            }
            else
            {
                if (swin.WindowState == WindowState.Minimized)
                {
                    swin.WindowState = WindowState.Normal;
                }
                result = true;
            }
            swin.Activate();
            swin.Show();
            return result;
        }

        void skinButton_Click(object sender, EventArgs e)
        {

            // Unlike the other handlers here, this creates a new window and mediator on every
            // click without first looking up an existing one.
            Window win = _popWindowMangerProxy.CreateInstance(POPWindowType.ChangeSkin, POPWindowType.ChangeSkin.ToString());
            var chatMediator = new ChangeSkinMediator(POPWindowType.ChangeSkin.ToString(), win);
            _facde.RegistMediator(chatMediator);
            win.Show();
        }

        private void OpenWorkAssistView(string obj)
        {
            // The view is created lazily and reused while open. The Closed handler clears the
            // field, so the next request builds a fresh window and view model.
            if (_workAssistView == null)
            {
                _workAssistView = new WorkAssistView();
                _workAssistView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _workAssistView.Closed += (sender, args) => _workAssistView = null;
                _workAssistView.DataContext = new WorkAssistViewModel();
            }
            _workAssistView.Activate();
            _workAssistView.Show();
        }

        private WorkAssistView _workAssistView;

        partial void RegistAppMessengers()
        {
            // Routes OpenWorkAssistView messages, sent with a string payload from anywhere through
            // the default messenger, to the handler above.
            Messenger.Default.Register<string>(this, MessengerTokenEnum.OpenWorkAssistView, OpenWorkAssistView);
        }

        partial void OpenQuickReplySet()
        {
            // Opens or raises the settings window, then sends the quick-reply navigation
            // notification.
            if (OpenSystemSet())
            {
                // The notification is delayed about 100 ms on a pool thread and then marshalled
                // back with BeginInvoke. It therefore goes out on the UI thread, after the
                // settings window has been shown.
                System.Threading.ThreadPool.QueueUserWorkItem(delegate
                  {
                      System.Threading.Thread.Sleep(100);
                      this.getUI().Dispatcher.BeginInvoke(new Action(delegate()
                      {
                          SendNotification(NotificationsEnum.QuickReplyNavigation);
                      }));
                  });
            }
        }

        partial void HookAppHandlers()
        {
            _UI.skinButton.Click += skinButton_Click;
            _UI.miSystemSet.Click += btnSystemSet_Click;
            this._UI.btnAppCentor.Click += BtnAppCentorOnClick;
            this._UI.miAbout.Click += MiAboutOnClick;
            this._UI.miOnlineCustom.Click += MiOnlineCustomOnClick;
            // The online customer service entry is visible only for UserType 1 and collapsed for
            // every other value.
            _UI.miOnlineCustom.Visibility = (CommonDataHelper.UserType == 1) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void MiOnlineCustomOnClick(object sender, RoutedEventArgs e)
        {
            // All fields are filled from the company and current-user data. Empty strings are
            // passed on purpose for the org name and the title. The company data is the login's
            // (LoginTypeBaseModel hands its _companyCodeInfo to XMPPServerProxy.Init).
            WebServiceClass webServiceClass = new OpenWebService.WebServiceClass();
            Json_WebServicePara webServicePara = new OpenWebService.Json_WebServicePara();
            webServicePara.c_cf_pdName = "DrareRen-PC-MSG";
            webServicePara.c_cf_zdName = "DrareRen";
            // The company fields come from XMPPServerProxy.CompanyCodeInfo and the user fields
            // from UserProxy.CurrentUser. Both must be loaded, or these property reads fail.
            webServicePara.c_cf_cusCode = XMPPServerProxy.Instance.CompanyCodeInfo.Code;
            webServicePara.c_cf_cusFullName = XMPPServerProxy.Instance.CompanyCodeInfo.CompanyName;
            // The field mapping does not follow the names one to one: ShortName goes into c_org
            // and Province into c_tags.
            webServicePara.c_org = XMPPServerProxy.Instance.CompanyCodeInfo.ShortName;
            webServicePara.c_tags = XMPPServerProxy.Instance.CompanyCodeInfo.Province;
            webServicePara.c_cf_userCode = UserProxy.Instance.CurrentUser.UserNo;
            webServicePara.c_cf_city = XMPPServerProxy.Instance.CompanyCodeInfo.City;
            webServicePara.c_cf_orgName = "";
            webServicePara.c_cn_title = "";
            webServicePara.c_name = UserProxy.Instance.CurrentUser.UserName;
            webServiceClass.OpenWebService(webServicePara, 0, "APP_KEY_PLACEHOLDER");
        }

        partial void RegistAppMediators()
        {
            // Screenshot and hotkey handling are separate mediators bound to the same main window
            // UI.
            facde.RegistMediator(new WelriLix.mvc.mediators.MainScreenShotMedistor(_UI));
            facde.RegistMediator(new MainHotKeyMediator(_UI));
        }
    }
}
