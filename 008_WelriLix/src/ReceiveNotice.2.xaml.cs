/*
 * Builds the window's XAML-declared content in its constructor and adds no behaviour of its own,
 * so everything the window shows comes from its paired markup.
 */
using System.Windows;
using System.Windows.Controls;
using WelriLix.common;
using WelriLix.core;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.SocketWS;
using WelriLix.Ui.Controls.WPF.ImageInfo;
using WelriLix.Ui.Controls.WPF.Controls.ImageInfo;
using WelriLix.mvc.core;


namespace WelriLix
{
    /// <summary>
    /// Interaction logic for ReceiveNotice.xaml
    /// </summary>
    public partial class ReceiveNotice : Window
    {
        public ReceiveNotice()
        {
            InitializeComponent();
        }
    }
}
