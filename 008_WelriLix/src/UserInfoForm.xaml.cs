/*
 * Code-behind for a window that only loads its XAML-defined layout and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Security.Cryptography;
using System.Security.Permissions;
using WelriLix.Common;
using WelriLix.DataAccess;
using WelriLix.Services;
using WelriLix;

namespace WelriLix
{
    public partial class UserInfoForm : System.Windows.Window
    {
        public UserInfoForm()
        {
            InitializeComponent();
        }

    }
}
