/*
 * Window whose code-behind only loads its XAML markup and adds no logic of its own.
 */
namespace WelriLix
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// MessageRecivedBox.xaml 的交互逻辑
    /// </summary>
    public partial class MessageRecivedBox : Window
    {
        public MessageRecivedBox()
        {
            this.InitializeComponent();
        }
    }
}
