/*
 * Code-behind for the account login user control; the constructor only loads the XAML-defined
 * layout and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using WelriLix.Common;
using WelriLix.PlainObject;
using WelriLix.Services;

namespace WelriLix.Views.Login
{
    /// <summary>
    /// AccountLoginControl.xaml 的交互逻辑
    /// </summary>
    public partial class AccountLoginControl : UserControl
    {
        public AccountLoginControl()
        {
            InitializeComponent();
        }
    }
}
