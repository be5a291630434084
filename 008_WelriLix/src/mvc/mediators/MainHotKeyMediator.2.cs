/*
 * Registers system-wide hotkeys on the main window and turns each press into an application
 * notification. RegistSubMediator registers the read-message and screenshot keys from AppInitProxy
 * settings. A later "_systemHotKey" notification replaces the key of one type. When a key is
 * pressed, the handler works out which stored HotKey fired and sends the matching notification.
 */
using System.Collections.Generic;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.mediators;
using WelriLix.mvc.Common;
using WelriLix.mvc.Common.HotKey;
using WelriLix.proxys;

namespace WelriLix.mvc.mediators
{
    public class MainHotKeyMediator : MediatorBase
    {
        private MainWindow1 window;

        /// <summary>
        /// Each field holds the HotKey registered for one action, or null; HotKeyOnOnHotKey
        /// compares instances with these fields to decide what a press means.
        /// </summary>
        private HotKey hotReadMessage;
        private HotKey hotOpenMessageBox;
        private HotKey hotScreenshot;
        private HotKey hotShield;

        public MainHotKeyMediator(MainWindow1 main) : base("MainHotKeyMediator", main)
        {
            window = main;
        }

        public override List<string> LstNotification()
        {
            var list = base.LstNotification();
            list.Add("_systemHotKey");
            return list;
        }

        public override void RefreshUI(INotification action)
        {
            base.RefreshUI(action);

            var str = action.GetNotificationType();
            if (str == "_systemHotKey")
            {
                // 系统配置热键 值变更
                UpdateHotKey(action.GetBody() as HotKeyValue);
            }
        }

        protected override void RegistSubMediator()
        {
            base.RegistSubMediator();

            var app = AppInitProxy.Instance;

            // 热键：阅读消息、屏幕截图
            if (!app.HotKeyValueReadMessage.IsNull)
            {
                // Settings whose value is empty are skipped, so their field stays null and they
                // never fire.
                SetHotKey(app.HotKeyValueReadMessage, out hotReadMessage);
            }
            if (!app.HotKeyScreenShot.IsNull)
            {
                SetHotKey(app.HotKeyScreenShot, out hotScreenshot);
            }
        }

        /// <summary>
        /// The old key of the changed type is removed before its field is overwritten, so the
        /// previous binding does not stay active next to the new one.
        /// </summary>
        private void UpdateHotKey(HotKeyValue keyValue)
        {
            switch (keyValue.HotKeyType)
            {
                case HotKeyType.ReadMessage:
                    if (hotReadMessage != null)
                    {
                        hotReadMessage.removeHotHey();
                    }
                    SetHotKey(keyValue, out hotReadMessage);
                    break;
                case HotKeyType.OpenMessageBox:
                    if (hotOpenMessageBox != null)
                    {
                        hotOpenMessageBox.removeHotHey();
                    }
                    break;
                case HotKeyType.ScreenShot:
                    if (hotScreenshot != null)
                    {
                        hotScreenshot.removeHotHey();
                    }
                    SetHotKey(keyValue, out hotScreenshot);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Leaves hotKey null when the value is empty or when creating the HotKey throws; a failure
        /// is logged with the key value, and the other keys are not affected.
        /// </summary>
        private void SetHotKey(HotKeyValue keyValue, out HotKey hotKey)
        {
            try
            {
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
                LogHelper.WriteLog(this.GetType(), "热键注册失败：" + keyValue + ex);
            }
        }

        /// <summary>
        /// The sender is compared by reference with each stored key; a press from any other
        /// instance sends nothing.
        /// </summary>
        private void HotKeyOnOnHotKey(object hot, uint control, uint key)
        {
            var hotKey = (HotKey)hot;
            if (hotKey == hotReadMessage)
            {
                // 阅读新消息
                SendNotification("_readMessage", null);
            }
            else if (hotKey == hotOpenMessageBox)
            {
                // 开启消息发送框
                SendNotification("OpenMessageBoxWindows", null);
            }
            else if (hotKey == hotScreenshot)
            {
                // 开启屏幕截图
                SendNotification("_screenShot", null);
            }
            else if (hotKey == hotShield)
            {
                // 开启消息屏蔽设置
                SendNotification("OpenShieldMessageSet", null);
            }
        }

        /// <summary>
        /// Ctrl sets the flag and Shift and Alt are OR-ed in. For example, Ctrl+Alt gives
        /// MOD_CONTROL | MOD_ALT, and Shift alone gives MOD_NONE | MOD_SHIFT, which is MOD_SHIFT.
        /// </summary>
        private HotKey.KeyFlags GetHotKeyFlag(HotKeyValue hotKey)
        {
            var keyFlag = HotKey.KeyFlags.MOD_NONE;
            if (hotKey.IsCtrl)
            {
                keyFlag = HotKey.KeyFlags.MOD_CONTROL;
            }

            if (hotKey.IsShift)
            {
                keyFlag = keyFlag | HotKey.KeyFlags.MOD_SHIFT;
            }

            if (hotKey.IsAlt)
            {
                keyFlag = keyFlag | HotKey.KeyFlags.MOD_ALT;
            }
            return keyFlag;
        }

    }
}
