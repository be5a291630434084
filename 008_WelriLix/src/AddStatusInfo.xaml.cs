/*
 * Code-behind for the AddStatusInfo window; its only logic is the constructor building the
 * controls declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using WelriLix.Common;


namespace WelriLix
{
    /// <summary>
    /// AddStatusInfo.xaml 的交互逻辑
    /// </summary>
    public partial class AddStatusInfo : Window
    {
        public AddStatusInfo()
        {
            InitializeComponent();
        }
    }
}
