/*
 * Registers global hotkeys on the main window for reading messages, opening the message box and
 * taking a screenshot, using the values held by AppInitProxy when the mediator registers. A
 * _systemHotKey notification carrying a HotKeyValue replaces one of them: the old registration is
 * removed before the new one is created. Every press arrives in HotKeyOnOnHotKey, which identifies
 * the firing HotKey by reference and sends the matching notification.
 */
using System.Collections.Generic;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.mediators;
using WelriLix.mvc.Common.HotKey;
using WelriLix.proxys;

namespace WelriLix.mvc.mediators
{
    /// <summary>
    /// 设置全局热键
    /// </summary>
    public class MainHotKeyMediator : MediatorBase
    {
        private MainWindow1 window;

        /// <summary>
        /// 阅读消息
        /// </summary>
        private HotKey hotReadMessage;
        /// <summary>
        /// 打聊天窗口
        /// </summary>
        private HotKey hotOpenMessageBox;
        /// <summary>
        /// 截屏
        /// </summary>
        private HotKey hotScreenshot;
        /// <summary>
        /// 屏蔽消息
        /// </summary>
        private HotKey hotShield;

        /// <summary>
        /// The window is kept because each HotKey is created against it.
        /// </summary>
        public MainHotKeyMediator(MainWindow1 main) : base("MainHotKeyMediator", main)
        {
            this.window = main;
        }

        #region 消息处理

        public override List<string> LstNotification()
        {
            var lst = base.LstNotification();
            lst.Add(NotificationName._systemHotKey);
            return lst;
        }

        public override void RefreshUI(INotification action)
        {
            base.RefreshUI(action);
            switch (action.GetNotificationType())
            {
                case NotificationName._systemHotKey:
                    UpdateHotKey(action.GetBody() as HotKeyValue);
                    break;
            }
        }
        #endregion

        protected override void RegistSubMediator()
        {
            base.RegistSubMediator();
            var app = AppInitProxy.Instance;
            // Only hotkeys with a stored value are registered; empty ones leave their field null.
            if (!app.HotKeyValueReadMessage.IsNull)
            {
                SetHotKey( app.HotKeyValueReadMessage,out hotReadMessage);
            }
            if (!app.HotkeyOpenMessageBox.IsNull)
            {
                SetHotKey(app.HotkeyOpenMessageBox, out hotOpenMessageBox);
            }
            if (!app.HotKeyScreenShot.IsNull)
            {
                SetHotKey(app.HotKeyScreenShot, out hotScreenshot);
            }
        }


        private void UpdateHotKey(HotKeyValue keyValue)
        {
            // The old HotKey is removed first so the same window never holds two registrations for
            // one action. A new value that IsNull leaves the field null, which clears that hotkey.
            // Types other than these three are ignored.
            switch (keyValue.HotKeyType)
            {
                case HotKeyType.OpenMessageBox:
                    if (hotOpenMessageBox != null)
                    {
                        hotOpenMessageBox.removeHotHey();
                    }
                    SetHotKey(keyValue, out hotOpenMessageBox);
                    break;
                case HotKeyType.ReadMessage:
                    if (hotReadMessage != null)
                    {
                        hotReadMessage.removeHotHey();
                    }
                    SetHotKey(keyValue, out hotReadMessage);
                    break;
                case HotKeyType.ScreenShot:
                    if (hotScreenshot != null)
                    {
                        hotScreenshot.removeHotHey();
                    }
                    SetHotKey(keyValue, out hotScreenshot);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// 设置热键
        /// </summary>
        private void SetHotKey(HotKeyValue keyValue, out HotKey hotKey)
        {
            // The out parameter is assigned on every path. Any exception while creating the HotKey
            // is logged and leaves the field null, so that action has no hotkey until a new value
            // arrives.
            try
            {
                //如果有热键,设置
                if (!keyValue.IsNull)
                {
                    hotKey = new HotKey(window, GetHotKeyFlag(keyValue), keyValue.Key);
                    hotKey.OnHotKey += HotKeyOnOnHotKey;
                }
                else
                {
                    hotKey = null;
                }
            }
            catch (System.Exception ex)
            {
                hotKey = null;
                LogHelper.WriteLog(GetType(), "热键注册失败：" + keyValue + ex);
            }
        }

        #region 处理点击通知
        private void HotKeyOnOnHotKey(object hot, uint control, uint key)
        {
            var action = (HotKey)hot;
            // Casting to object makes each comparison a reference check against the stored fields.
            if ((object)action == hotReadMessage)
            {
                SendNotification(NotificationName._readMessage);
            }
            else if ((object)action == hotOpenMessageBox)
            {
                SendNotification(NotificationName.OpenMessageBoxWindows);
            }
            else if ((object)action == hotScreenshot)
            {
                SendNotification(NotificationName._screenShot);
            }
            else if ((object)action == hotShield)
            {
                SendNotification(NotificationName.OpenShieldMessageSet);
            }
        }
        #endregion

        private HotKey.KeyFlags GetHotKeyFlag(HotKeyValue hotKey)
        {
            // Flags build up from MOD_NONE. For example, Ctrl+Alt gives MOD_CONTROL | MOD_ALT, and
            // a value with no modifiers stays MOD_NONE.
            var flag = HotKey.KeyFlags.MOD_NONE;
            if (hotKey.IsCtrl)
            {
                flag = HotKey.KeyFlags.MOD_CONTROL;
            }
            if (hotKey.IsShift)
            {
                flag |= HotKey.KeyFlags.MOD_SHIFT;
            }
            if (hotKey.IsAlt)
            {
                flag |= HotKey.KeyFlags.MOD_ALT;
            }
            return flag;
        }
    }
}
