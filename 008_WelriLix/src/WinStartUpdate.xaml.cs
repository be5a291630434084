/*
 * Code-behind for the update start window, which loads its XAML and lets the user drag the window
 * around.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelriLix
{
    /// <summary>
    /// WinStartUpdate.xaml 的交互逻辑
    /// </summary>
    public partial class WinStartUpdate : Window
    {
        public WinStartUpdate()
        {
            InitializeComponent();
        }

        #region Event

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left mouse button is down, so the handler checks the
            // button state first.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        #endregion

    }
}
