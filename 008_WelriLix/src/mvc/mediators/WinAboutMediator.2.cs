using System;
using System.Windows;
using WelriLix.mediators;
using WelriLix.mvc.Common.Update;
using WelriLix.proxys;

/*
 * 关于窗口视图
 */

namespace WelriLix.mvc.mediators
{
    public class WinAboutMediator : PopUpMangerMediator
    {
        private WinAbout window;

        public WinAboutMediator(WinAbout ui)
            : base("WinAbout", ui)
        {
            window = ui;
        }

        public override void Dispose()
        {
            // The popup manager's "WinAbout" entry is released along with the click handler.
            window.OkButton.Click -= OkButtonOnClick;
            (_facde.GetProxy("PopWindowMangerProxy") as PopWindowMangerProxy).Dispose("WinAbout");
            base.Dispose();
        }

        protected override void InitUI()
        {
            base.InitUI();

            var ver = UpdateHelper.ShowVersion;
            window.txtName.Text = String.Format("Contoso智慧校园 {0}", ver);
            // The end year comes from the local clock each time the window opens.
            window.txtCopyright.Text = String.Format("Copyright (C)2004-{0}.All Right Reserved", DateTime.Now.Year);

            window.OkButton.Click += OkButtonOnClick;
        }

        private void OkButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            WMbtClose_Click(null, null);
        }
    }
}
