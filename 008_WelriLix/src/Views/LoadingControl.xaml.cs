/*
 * Code-behind for a loading control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelriLix.Views
{
    /// <summary>
    /// LoadingControl.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingControl : UserControl
    {
        public LoadingControl()
        {
            InitializeComponent();
        }
    }
}
