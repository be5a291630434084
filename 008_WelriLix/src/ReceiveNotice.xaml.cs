/*
 * Window code-behind whose constructor only builds its XAML content; none of the imported service
 * or data namespaces are used here.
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
    /// ReceiveNotice.xaml 的交互逻辑
    /// </summary>
    public partial class ReceiveNotice : Window
    {
        public ReceiveNotice()
        {
            InitializeComponent();
        }
    }
}
