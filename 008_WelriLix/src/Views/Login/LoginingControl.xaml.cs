/*
 * Code-behind for the LoginingControl user control; the constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;



namespace WelriLix.Views.Login
{
    /// <summary>
    /// LoginingControl.xaml 的交互逻辑
    /// </summary>
    public partial class LoginingControl : UserControl
    {
        public LoginingControl()
        {
            InitializeComponent();
        }

    }
}
