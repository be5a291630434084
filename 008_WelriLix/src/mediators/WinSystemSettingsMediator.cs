using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.DataAccess.XMPP;
using WelriLix.mvc.mediators;
using WelriLix.proxys;

namespace WelriLix.mediators
{
    /// <summary>
    /// 系统设置：登录、主面板、状态、热键和文件的设置，保存在用户库的设置表中；
    /// 从这里打开修改密码、清理文件和在线更新
    /// </summary>
    public class WinSystemSettingsMediator : PopUpMangerMediator
    {
        private readonly WinSystemSettings _window;

        public WinSystemSettingsMediator(WinSystemSettings window)
            : base("WinSystemSettings", window)
        {
            _window = window;
        }

        public override List<string> LstNotification()
        {
            var lst = base.LstNotification();
            lst.Add(NotificationsEnum.QuickReplyNavigation);
            return lst;
        }

        public override void RefreshUI(INotification action)
        {
            base.RefreshUI(action);
            switch (action.GetNotificationType())
            {
                case NotificationsEnum.QuickReplyNavigation:
                    _window.btnSetQuickReply.BringIntoView();
                    _window.btnSetQuickReply.Focus();
                    break;
            }
        }

        protected override void InitUI()
        {
            base.InitUI();
            var app = AppInitProxy.Instance;
            _window.chkRememberPwd.IsChecked = GetBool(SettingParameterName.ISREMEMBERPWD);
            _window.cbStartComputerStartSys.IsChecked = GetBool(SettingParameterName.STARTCOMPUTERSTARTSYSTEM);
            _window.cbStartComputerAutoRegister.IsChecked = GetBool(SettingParameterName.STARTCOMPUTERAUTOREGISTER);
            _window.chkWindowIsTop.IsChecked = app.IsWindowTop;
            _window.cbAutoHideForms.IsChecked = app.IsAutoHideWindow;
            _window.rbExitProgramWhenClose.IsChecked = app.CloseMainAction == CloseMainAction.Close;
            _window.rbHideWindowWhenClose.IsChecked = app.CloseMainAction == CloseMainAction.Min;
            _window.chkIsAutoReply.IsChecked = GetBool(SettingParameterName.ISAUTOREPLY);
            _window.chkNoActionOfMouse.IsChecked = GetBool(SettingParameterName.ISNOACTIONOFMOUSE);

            SaveOnChange(_window.chkRememberPwd, SettingParameterName.ISREMEMBERPWD);
            SaveOnChange(_window.cbStartComputerStartSys, SettingParameterName.STARTCOMPUTERSTARTSYSTEM);
            SaveOnChange(_window.cbStartComputerAutoRegister, SettingParameterName.STARTCOMPUTERAUTOREGISTER);
            SaveOnChange(_window.chkWindowIsTop, SettingParameterName.ISWINDOWTOP);
            SaveOnChange(_window.cbAutoHideForms, SettingParameterName.AUTOHIDEFORMS);
            SaveOnChange(_window.chkIsAutoReply, SettingParameterName.ISAUTOREPLY);
            SaveOnChange(_window.chkNoActionOfMouse, SettingParameterName.ISNOACTIONOFMOUSE);
            _window.rbExitProgramWhenClose.Checked += (sender, e) =>
                app.UpdateParameterValue(SettingParameterName.CLOSEMAINFORMACTION, CloseMainAction.Close.ToString());
            _window.rbHideWindowWhenClose.Checked += (sender, e) =>
                app.UpdateParameterValue(SettingParameterName.CLOSEMAINFORMACTION, CloseMainAction.Min.ToString());

            _window.btnPasswordSet.Click += BtnPasswordSetOnClick;
            _window.btnCleanFile.Click += BtnCleanFileOnClick;
            _window.btOpenUserFolder.Click += BtOpenUserFolderOnClick;
            _window.btnLineUpdate.Click += BtnLineUpdateOnClick;
        }

        private static bool GetBool(string parameterName)
        {
            bool value;
            return bool.TryParse(AppInitProxy.Instance.GetParameterValue(parameterName), out value) && value;
        }

        private static void SaveOnChange(CheckBox checkBox, string parameterName)
        {
            checkBox.Checked += (sender, e) => AppInitProxy.Instance.UpdateParameterValue(parameterName, true.ToString());
            checkBox.Unchecked += (sender, e) => AppInitProxy.Instance.UpdateParameterValue(parameterName, false.ToString());
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        private void BtnPasswordSetOnClick(object sender, RoutedEventArgs e)
        {
            var window = new WinEditPassword();
            _facde.RegistMediator(new WinEditPasswordMediator(window));
            window.Owner = _window;
            window.ShowDialog();
        }

        /// <summary>
        /// 清理文件
        /// </summary>
        private void BtnCleanFileOnClick(object sender, RoutedEventArgs e)
        {
            var window = PopWindowMangerProxy.Instance.CreateInstance(POPWindowType.WinClearUserFile, POPWindowType.WinClearUserFile.ToString());
            _facde.RegistMediator(new WinClearUserFileMediator(window as WinClearUserFile));
            window.Owner = _window;
            window.ShowDialog();
        }

        /// <summary>
        /// 打开用户文件夹
        /// </summary>
        private void BtOpenUserFolderOnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var path = MyXmppObject.Userdirectorypath;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                Process.Start(path);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(GetType(), ex);
            }
        }

        /// <summary>
        /// 在线更新（由主窗口执行）
        /// </summary>
        private void BtnLineUpdateOnClick(object sender, RoutedEventArgs e)
        {
            SendNotification("OnLineUpdate");
        }

        public override void Dispose()
        {
            _window.btnPasswordSet.Click -= BtnPasswordSetOnClick;
            _window.btnCleanFile.Click -= BtnCleanFileOnClick;
            _window.btOpenUserFolder.Click -= BtOpenUserFolderOnClick;
            _window.btnLineUpdate.Click -= BtnLineUpdateOnClick;
            PopWindowMangerProxy.Instance.Dispose(POPWindowType.WinSystemSettings.ToString());
            base.Dispose();
        }
    }
}
