/*
 * Code-behind for the auto-reply settings window; it only loads the XAML-defined layout and adds
 * no logic.
 */
using System.Windows;
using System.Windows.Controls;

using WelriLix.Common;
using WelriLix.PlainObject;
using WelriLix.DataAccess;
using WelriLix.Services;


namespace WelriLix
{
    /// <summary>
    /// WinAutoReplySet.xaml 的交互逻辑
    /// </summary>
    public partial class WinAutoReplySet : Window
    {
        public WinAutoReplySet()
        {
            InitializeComponent();
        }
    }
}
