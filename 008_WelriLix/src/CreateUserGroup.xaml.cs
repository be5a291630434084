/*
 * Code-behind for the CreateUserGroup window; its constructor only loads the XAML layout and adds
 * no behaviour of its own.
 */
using WelriLix.PlainObject;
using System.Windows;
using System.Windows.Controls;
using WelriLix.DataAccess;
using WelriLix.Common;

namespace WelriLix
{
    /// <summary>
    /// CreateUserGroup.xaml 的交互逻辑
    /// </summary>
    public partial class CreateUserGroup : System.Windows.Window
    {
        public CreateUserGroup()
        {
            InitializeComponent();
        }
    }
}
