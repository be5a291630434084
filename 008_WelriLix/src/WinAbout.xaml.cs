/*
 * Shows an about window and opens its hyperlinks by passing each link's address to Process.Start,
 * instead of navigating to it inside WPF.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Security.Cryptography;
using WelriLix.DataAccess;
using WelriLix.Services;
using WelriLix.Common;


namespace WelriLix
{
    /// <summary>
    /// WinAbout.xaml 的交互逻辑
    /// </summary>
    public partial class WinAbout : Window
    {
        public WinAbout()
        {
            InitializeComponent();
        }

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.ToString());
            // Marking the event handled stops it from routing any further once the link has been
            // opened.
            e.Handled = true;
        }

    }
}
