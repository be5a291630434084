using System;
using System.Windows;
using WelriLix.mediators;
using WelriLix.mvc.Common.Update;
using WelriLix.proxys;

namespace WelriLix.mvc.mediators
{
    /// <summary>
    /// 关于软件
    /// </summary>
    public class WinAboutMediator : PopUpMangerMediator
    {
        WinAbout window;

        public WinAboutMediator(WinAbout ui)
            : base("WinAbout", ui)
        {
            this.window = ui;
        }
    

        public override void Dispose()
        {            
            window.OkButton.Click -= OkButtonOnClick;
            ((PopWindowMangerProxy)_facde.GetProxy(ProxyName.PopWindowMangerProxy)).Dispose("WinAbout");
            base.Dispose();
        }

        /// <summary>
        /// 初始化UI样式
        /// </summary>
        protected override void InitUI()
        {
            base.InitUI();
            string Version = UpdateHelper.ShowVersion;
            window.txtName.Text = string.Format("DrareRen PC版 {0}", Version);
            // The end year is read from the clock each time the window opens.
            window.txtCopyright.Text = string.Format("Copyright (C)2004-{0}.All Right Reserved",DateTime.Now.Year);
            window.OkButton.Click += OkButtonOnClick;
        }

        private void OkButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Uses the base class's close path, the same one the window's close button takes.
            WMbtClose_Click(null,null);
        }
    }
}
