/*
 * Handles the "_screenShot" and "OpenShieldMessageSet" notifications. The first opens the screen
 * capture tool. The second shows the message-shielding settings as a modal dialog. When a capture
 * closes, its image is copied to the clipboard and sent through the MVVM Light messenger under
 * MScreenShotResult. A cancelled or failed capture sends null.
 */
using System;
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
    public class MainScreenShotMedistor : MediatorBase
    {
        private MainWindow1 window;

        /// <summary>
        /// The capture tool that is open now; it is reset to null when the tool closes or fails to
        /// open, which allows the next capture.
        /// </summary>
        private CaptureImageTool capture;

        public MainScreenShotMedistor(MainWindow1 main) : base("MainScreenShotMedistor", main)
        {
            window = main;
        }

        public override System.Collections.Generic.List<string> LstNotification()
        {
            var list = base.LstNotification();
            list.Add("_screenShot");
            list.Add("OpenShieldMessageSet");
            return list;
        }

        public override void RefreshUI(INotification action)
        {
            base.RefreshUI(action);

            switch (action.GetNotificationType())
            {
                case "_screenShot":
                    ScreenShot();
                    break;
                case "OpenShieldMessageSet":
                    OpenShieldMessageSetWindow();
                    break;
            }
        }

        private void OpenShieldMessageSetWindow()
        {
            // ShowDialog blocks until the settings window is closed.
            var window = new ShieldSetView
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            window.ShowDialog();
        }

        public void ScreenShot()
        {
            try
            {
                // A second request while a capture is open brings the existing tool forward
                // instead of opening another one.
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
                capture.Closed +=
                    (sender, args) =>
                    {
                        // The image is cloned before the tool's own copy is disposed, so the
                        // clipboard and the messenger get a bitmap that stays valid.
                        if (capture.DialogResult == System.Windows.Forms.DialogResult.OK)
                        {
                            if (capture.Image != null)
                            {
                                var sourceImage = capture.Image.Clone() as Image;
                                capture.Image.Dispose(); // 释放资源

                                Clipboard.SetDataObject(sourceImage);

                                ScreenShotCompleted(sourceImage);
                            }
                        }
                        else
                        {
                            ScreenShotCompleted(null);
                        }
                        capture = null;
                    };
            }
            catch (Exception e)
            {
                capture = null;

                ScreenShotCompleted(null);
                LogHelper.WriteLog(this.GetType(), e);
            }
        }

        /// <summary>
        /// Listeners registered for MScreenShotResult get the image, or null when nothing was
        /// captured.
        /// </summary>
        private void ScreenShotCompleted(Image img)
        {
            Messenger.Default.Send(img, MessengerTokenEnum.MScreenShotResult);
        }
    }
}
