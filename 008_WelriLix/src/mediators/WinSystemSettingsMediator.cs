/*
 * Runs the settings window. InitUI copies each stored value from AppInitProxy, either parameter
 * strings or typed properties, into the controls, and then hooks change events that write each
 * change back at once. Changes that others must know about (window on top, auto-hide, send
 * shortcut, hot keys) also send notifications. Buttons open modal dialogs whose mediators are
 * registered on the facade first, and a QuickReplyNavigation notification opens the quick-reply
 * editor. Dispose unhooks the named button handlers and releases the window from
 * PopWindowMangerProxy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.DataAccess.XMPP;
using WelriLix.mvc.Common.HotKey;
using WelriLix.mvc.mediators;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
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

        /// <summary>
        /// Registered under the name "WinSystemSettings", the same name Dispose later releases.
        /// </summary>
        public WinSystemSettingsMediator(WinSystemSettings window)
            : base("WinSystemSettings", window)
        {
            _window = window;
        }

        /// <summary>
        /// Adds QuickReplyNavigation to the base list, so RefreshUI also receives it.
        /// </summary>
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
                    // Scrolls to the quick-reply button and focuses it before opening the editor
                    // as a modal dialog.
                    _window.btnSetQuickReply.BringIntoView();
                    _window.btnSetQuickReply.Focus();
                    OpenReplySet(ReplyType.QuickReply);
                    break;
            }
        }

        protected override void InitUI()
        {
            base.InitUI();
            var app = AppInitProxy.Instance;
            // All values are loaded before any handler is hooked, so setting IsChecked here writes
            // nothing back.
            _window.chkRememberPwd.IsChecked = GetBool(SettingParameterName.ISREMEMBERPWD);
            _window.cbStartComputerStartSys.IsChecked = GetBool(SettingParameterName.STARTCOMPUTERSTARTSYSTEM);
            _window.cbStartComputerAutoRegister.IsChecked = GetBool(SettingParameterName.STARTCOMPUTERAUTOREGISTER);
            // Window-on-top, auto-hide and the close action come from typed AppInitProxy
            // properties rather than from GetBool.
            _window.chkWindowIsTop.IsChecked = app.IsWindowTop;
            _window.cbAutoHideForms.IsChecked = app.IsAutoHideWindow;
            // If the stored action is neither Close nor Min, both radio buttons stay unchecked.
            _window.rbExitProgramWhenClose.IsChecked = app.CloseMainAction == CloseMainAction.Close;
            _window.rbHideWindowWhenClose.IsChecked = app.CloseMainAction == CloseMainAction.Min;
            _window.chkIsAutoReply.IsChecked = GetBool(SettingParameterName.ISAUTOREPLY);
            _window.chkNoActionOfMouse.IsChecked = GetBool(SettingParameterName.ISNOACTIONOFMOUSE);

            SaveOnChange(_window.chkRememberPwd, SettingParameterName.ISREMEMBERPWD);
            SaveOnChange(_window.cbStartComputerStartSys, SettingParameterName.STARTCOMPUTERSTARTSYSTEM);
            SaveOnChange(_window.cbStartComputerAutoRegister, SettingParameterName.STARTCOMPUTERAUTOREGISTER);
            SaveOnChange(_window.chkWindowIsTop, SettingParameterName.ISWINDOWTOP);
            // Click fires only on user clicks, so this notification is not sent when the value is
            // set in code; the value itself is saved by the handler above.
            _window.chkWindowIsTop.Click += (sender, e) => SendNotification(LocalCmdType.CHANGE_ISWINDOWTOP);
            SaveOnChange(_window.cbAutoHideForms, SettingParameterName.AUTOHIDEFORMS);
            _window.cbAutoHideForms.Click += (sender, e) => SendNotification(LocalCmdType.CHANGE_ISAUTOHIDEWINDOW);
            SaveOnChange(_window.chkIsAutoReply, SettingParameterName.ISAUTOREPLY);
            SaveOnChange(_window.chkNoActionOfMouse, SettingParameterName.ISNOACTIONOFMOUSE);
            // The close action is stored as the enum member's name.
            _window.rbExitProgramWhenClose.Checked += (sender, e) =>
                app.UpdateParameterValue(SettingParameterName.CLOSEMAINFORMACTION, CloseMainAction.Close.ToString());
            _window.rbHideWindowWhenClose.Checked += (sender, e) =>
                app.UpdateParameterValue(SettingParameterName.CLOSEMAINFORMACTION, CloseMainAction.Min.ToString());

            _window.btnPasswordSet.Click += BtnPasswordSetOnClick;
            _window.btnCleanFile.Click += BtnCleanFileOnClick;
            _window.btOpenUserFolder.Click += BtOpenUserFolderOnClick;
            _window.btnLineUpdate.Click += BtnLineUpdateOnClick;

            _window.chkFullScreen.IsChecked = GetBool(LoginUserSetting.ISFULLSCREEN);
            // This setting uses the same parameter store through LoginUserSetting.ISFULLSCREEN.
            SaveOnChange(_window.chkFullScreen, LoginUserSetting.ISFULLSCREEN);
            _window.rbSendEnter.IsChecked = app.IsSendEnter;
            _window.rbSendCtrl.IsChecked = !app.IsSendEnter;
            // Each radio button has two Checked handlers that run in subscription order: the
            // property is set first, and then the notification carries the same bool.
            _window.rbSendEnter.Checked += (sender, e) => app.IsSendEnter = true;
            _window.rbSendCtrl.Checked += (sender, e) => app.IsSendEnter = false;
            _window.rbSendEnter.Checked += (sender, e) => SendNotification(LocalCmdType.CHANGE_SENDSHORTCUTKEY_SET, true);
            _window.rbSendCtrl.Checked += (sender, e) => SendNotification(LocalCmdType.CHANGE_SENDSHORTCUTKEY_SET, false);
            InitNoAction();
            ShowHotKeys();
            _window.btnRecoverDefaultHotKey.Click += BtnRecoverDefaultHotKeyOnClick;
            _window.btnSetAutoReply.Click += (sender, e) => OpenReplySet(ReplyType.AutoReply);
            _window.btnSetQuickReply.Click += (sender, e) => OpenReplySet(ReplyType.QuickReply);
            _window.btnChangeDirectories.Click += BtnChangeDirectoriesOnClick;
        }

        /// <summary>
        /// 无操作多久（分钟）后切换到哪个状态
        /// </summary>
        private void InitNoAction()
        {
            // The combo boxes are filled before SelectAndSave runs, because it selects by matching
            // the stored value against these Tags.
            var app = AppInitProxy.Instance;
            foreach (var minutes in new[] { 5, 10, 15, 30, 60 })
            {
                // Tag holds the minutes as a string to match the stored value: 15 shows as "15分钟"
                // with Tag "15".
                _window.cboTimeOfNoAciton.Items.Add(new ComboBoxItem { Content = minutes + "分钟", Tag = minutes.ToString() });
            }
            foreach (var state in new[] { UserState.Leaveing, UserState.Busy, UserState.Disturb })
            {
                // The Tag is the UserState member name, which is the value saved.
                _window.cboNoActionCvrStatus.Items.Add(new ComboBoxItem { Content = UserStatus.GetUserStatus(state), Tag = state.ToString() });
            }
            SelectAndSave(_window.cboTimeOfNoAciton, SettingParameterName.NOACTIONTIME);
            SelectAndSave(_window.cboNoActionCvrStatus, SettingParameterName.NOACTIONSTATE);
            // Both combo boxes are enabled only when the checkbox is exactly true, judged by its
            // state at load.
            _window.cboTimeOfNoAciton.IsEnabled = _window.cboNoActionCvrStatus.IsEnabled = _window.chkNoActionOfMouse.IsChecked == true;
        }

        private static void SelectAndSave(ComboBox comboBox, string parameterName)
        {
            // If no item's Tag equals the stored value, nothing is selected.
            string value = AppInitProxy.Instance.GetParameterValue(parameterName);
            comboBox.SelectedItem = comboBox.Items.Cast<ComboBoxItem>().FirstOrDefault(item => (string)item.Tag == value);
            // The handler is hooked after the initial selection, so only later changes are
            // written.
            comboBox.SelectionChanged += (sender, e) =>
                AppInitProxy.Instance.UpdateParameterValue(parameterName, (string)((ComboBoxItem)comboBox.SelectedItem).Tag);
        }

        private void ShowHotKeys()
        {
            var app = AppInitProxy.Instance;
            // The array order is read message, open message box, then screenshot, and it is
            // rebuilt from the properties on each call.
            _window.HotKeyView.ItemsSource = new[] { app.HotKeyValueReadMessage, app.HotkeyOpenMessageBox, app.HotKeyScreenShot };
        }

        /// <summary>
        /// 恢复默认热键（未保存时用默认值），并重新注册
        /// </summary>
        private void BtnRecoverDefaultHotKeyOnClick(object sender, RoutedEventArgs e)
        {
            // Each stored hot key is set to an empty string, so the defaults apply. ShowHotKeys
            // then reads them again and each one is sent through _systemHotKey to be registered
            // again.
            foreach (var parameterName in new[] { SettingParameterName.HOTKEYREADMESSAGE, SettingParameterName.HOTKEYOPENMESSAGEBOX, SettingParameterName.HOTKEYSCREENSHOT })
            {
                AppInitProxy.Instance.UpdateParameterValue(parameterName, string.Empty);
            }
            ShowHotKeys();
            foreach (HotKeyValue hotKey in _window.HotKeyView.ItemsSource)
            {
                SendNotification(NotificationName._systemHotKey, hotKey);
            }
        }

        /// <summary>
        /// 编辑自动回复或快捷回复
        /// </summary>
        private void OpenReplySet(ReplyType replyType)
        {
            // A new dialog and mediator are made on each call; the mediator is registered before
            // ShowDialog blocks, and Owner keeps the dialog over the settings window.
            var window = new WinAutoReplySet();
            _facde.RegistMediator(new WinReplySetMediator(window, replyType));
            window.Owner = _window;
            window.ShowDialog();
        }

        /// <summary>
        /// 更改文件保存目录
        /// </summary>
        private void BtnChangeDirectoriesOnClick(object sender, RoutedEventArgs e)
        {
            // Opens the WinForms folder picker at the current save path; cancelling leaves the
            // path as it was.
            var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = AppInitProxy.Instance.FileSaveAsPath };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                AppInitProxy.Instance.FileSaveAsPath = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Missing or unparsable values read as false; bool.TryParse ignores case, so "True" and
        /// "true" give true while "" gives false.
        /// </summary>
        private static bool GetBool(string parameterName)
        {
            bool value;
            return bool.TryParse(AppInitProxy.Instance.GetParameterValue(parameterName), out value) && value;
        }

        /// <summary>
        /// Writes "True" or "False" through bool.ToString, which GetBool reads back.
        /// </summary>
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
            // This dialog comes from PopWindowMangerProxy, keyed by its type name, rather than
            // being constructed here.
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
            // Failures in creating or opening the folder are logged, and the user sees nothing.
            try
            {
                var path = MyXmppObject.Userdirectorypath;
                // The folder is created first, so Process.Start always has a directory to open in
                // the shell.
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
            // Sends only the "OnLineUpdate" notification; the update itself runs in whichever
            // mediator handles it.
            SendNotification("OnLineUpdate");
        }

        public override void Dispose()
        {
            // Only the named method handlers are removed here; the base removes the close and
            // minimise handlers.
            _window.btnPasswordSet.Click -= BtnPasswordSetOnClick;
            _window.btnCleanFile.Click -= BtnCleanFileOnClick;
            _window.btOpenUserFolder.Click -= BtOpenUserFolderOnClick;
            _window.btnLineUpdate.Click -= BtnLineUpdateOnClick;
            _window.btnRecoverDefaultHotKey.Click -= BtnRecoverDefaultHotKeyOnClick;
            _window.btnChangeDirectories.Click -= BtnChangeDirectoriesOnClick;
            // Releases the popup entry for this window type, so the next open builds a new
            // instance.
            PopWindowMangerProxy.Instance.Dispose(POPWindowType.WinSystemSettings.ToString());
            base.Dispose();
        }
    }
}
