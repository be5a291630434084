/*
 * Constructs the window by loading its paired XAML markup through InitializeComponent, and defines
 * no fields, handlers or other logic beyond that.
 */
using System.Windows;
using System.Windows.Controls;
using WelriLix.common;
using WelriLix.core;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.mvc.core;
using WelriLix.SocketWS;


namespace WelriLix
{
    /// <summary>
    /// Interaction logic for SendNotice.xaml
    /// </summary>
    public partial class SendNotice : Window
    {
        public SendNotice()
        {
            InitializeComponent();
        }
    }
}
