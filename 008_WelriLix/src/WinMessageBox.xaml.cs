/*
 * Code-behind for a message box window that loads its XAML and lets its own button minimize it.
 */
using System.Windows;
using System.Windows.Controls;

using WelriLix.Services;
namespace WelriLix
{
    public partial class WinMessageBox : Window
    {
        public WinMessageBox()
        {
            InitializeComponent();


        }

        private void WMbtMin_Click(object sender, RoutedEventArgs e) {

            this.WindowState = WindowState.Minimized;

        }
    }
}
