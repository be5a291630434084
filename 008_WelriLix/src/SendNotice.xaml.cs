/*
 * Window code-behind that does nothing beyond building its XAML layout in the constructor, with no
 * handlers or state.
 */
using System.Windows;
using System.Windows.Controls;
using WelriLix.Services;
using WelriLix.DataAccess;
using WelriLix.PlainObject;
using WelriLix.Models;

namespace WelriLix
{
    /// <summary>
    /// SendNotice.xaml 的交互逻辑
    /// </summary>
    public partial class SendNotice : Window
    {
        public SendNotice()
        {
            InitializeComponent();
        }
    }
}
