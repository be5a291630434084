/*
 * Code-behind for a WPF window that loads its XAML layout, then registers itself with
 * CommonWindowBase when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelriLix.Views.Meeting
{
    /// <summary>
    /// FreeMeetingRoomView.xaml 的交互逻辑
    /// </summary>
    public partial class FreeMeetingRoomView : Window
    {
        public FreeMeetingRoomView()
        {
            InitializeComponent();

            CommonWindowBase.RegisterWindow(this, true);
        }
    }
}
