/*
 * Code-behind for the CloseWindowTip window; the constructor only builds the controls declared in
 * its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using WelriLix.PlainObject;

namespace WelriLix
{
    /// <summary>
    /// CloseWindowTip.xaml 的交互逻辑
    /// </summary>
    public partial class CloseWindowTip : Window
    {
        public CloseWindowTip()
        {
            InitializeComponent();
        }
    }
}
