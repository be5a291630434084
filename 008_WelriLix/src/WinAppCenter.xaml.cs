/*
 * Code-behind for an application center window; the constructor only loads the XAML layout, and no
 * event handlers or other logic are defined.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using WelriLix.Common;
using WelriLix.PlainObject;
using WelriLix.Services;
using WelriLix.DataAccess;

namespace WelriLix
{
    /// <summary>
    /// WinAppCenter.xaml 的交互逻辑
    /// </summary>
    public partial class WinAppCenter : Window
    {
        
        public WinAppCenter()
        {
            InitializeComponent();
        }
    }
}
