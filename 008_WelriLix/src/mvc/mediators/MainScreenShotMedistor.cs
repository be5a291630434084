/*
 * Opens a single capture window on a _screenShot notification and calls the partial
 * OpenShieldMessageSetWindow on OpenShieldMessageSet. When the capture window closes with OK and
 * an image, a copy is put on the clipboard and sent through the MvvmLight Messenger under the
 * ScreenShotCompleted token. A cancel or a setup failure sends null instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.mediators;
using WelriLix.PlainObject.Enum;
using WelriLix.ThreeTools.CaptureImage;

namespace WelriLix.mvc.mediators
{
    /// <summary>
    /// 主界面截图
    /// </summary>
    public partial class MainScreenShotMedistor : MediatorBase
    {
        private MainWindow1 window;

        /// <summary>
        /// Non-null while a capture window is open; cleared when it closes or when setup fails.
        /// </summary>
        private CaptureImageTool capture;

        public MainScreenShotMedistor(MainWindow1 main) : base("MainScreenShotMedistor", main)
        {
            this.window = main;
        }
        #region 消息处理
        public override List<string> LstNotification()
        {
            List<string> lst = base.LstNotification();
            lst.Add(NotificationName._screenShot);
            lst.Add(NotificationName.OpenShieldMessageSet);
            return lst;
        }
        public override void RefreshUI(INotification action)
        {
            base.RefreshUI(action);
            switch (action.GetNotificationType())
            {

                case NotificationName._screenShot://截图
                    ScreenShot();
                    break;
                case NotificationName.OpenShieldMessageSet:
                    OpenShieldMessageSetWindow();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 屏蔽设置窗口（MainScreenShotMedistor.Shield.cs，随群组部分构建）
        /// </summary>
        partial void OpenShieldMessageSetWindow();

        public void ScreenShot()
        {
            try
            {
                // A second request while a capture is open only brings the existing window
                // forward.
                if (capture != null)
                {
                    capture.Activate();
                    return;
                }
                capture = new CaptureImageTool();
                capture.TopMost = true;
                capture.SelectCursor = CursorManager.Arrow;
                capture.DrawCursor = CursorManager.Cross;
                capture.Show();
                // The handler reads capture when the window closes, before the field is cleared
                // below.
                capture.Closed += (sender, args) =>
                {
                    if (capture.DialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        if (capture.Image != null)
                        {
                            // The image is cloned before the tool's own image is disposed, so the
                            // clipboard and the listeners get a copy that stays valid.
                            var img = capture.Image.Clone() as Image;
                            capture.Image.Dispose();
                            System.Windows.Clipboard.SetDataObject(img);
                            ScreenShotCompleted(img);
                        }
                    }
                    //如果退出截屏 什么东西都不要传过去，因为事件没有了
                    else
                    {
                        // Cancel sends null so listeners on ScreenShotCompleted are still
                        // notified.
                        ScreenShotCompleted(null);
                    }

                    // Clearing the field lets the next request create a fresh capture window.
                    capture = null;
                    GC.Collect();
                };
                
            }
            catch (Exception ex)
            {
                capture = null;
                // Listeners still receive a completion, with null, when the tool cannot be set up.
                ScreenShotCompleted(null);
                LogHelper.WriteLog(GetType(), ex);
            }
        }

        private void ScreenShotCompleted(Image img)
        {
            // Only recipients registered for Image messages with this token receive the result.
            Messenger.Default.Send(img,MessengerTokenEnum.ScreenShotCompleted);
        }
    }
}
