/*
 * Code-behind for the password-editing window; it only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelriLix
{
    /// <summary>
    /// WinEditPassword.xaml 的交互逻辑
    /// </summary>
    public partial class WinEditPassword : Window
    {
        public WinEditPassword()
        {
            InitializeComponent();
        }
    }
}
