/*
 * Code-behind for the SMS login user control; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace WelriLix.Views.Login
{
    /// <summary>
    /// SmsLoginControl.xaml 的交互逻辑
    /// </summary>
    public partial class SmsLoginControl : UserControl
    {
        public SmsLoginControl()
        {
            InitializeComponent();
        }
    }
}
