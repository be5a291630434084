/*
 * Small draggable message dialog: the constructor stores a title and text, Window_Loaded trims
 * them into the title and text controls, and the confirm button closes it.
 */
namespace WelriLix
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    public partial class TalroRex : System.Windows.Window
    {
        public TalroRex(string _MsgTitle, string _MsgInfo)
        {
            this.InitializeComponent();
            MsgTitle = _MsgTitle;
            MsgInfo = _MsgInfo;
        }

        private string MsgInfo;
        private string MsgTitle;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.lberror.Text = MsgInfo.ToString().Trim();
            lbTitle.Content = MsgTitle.ToString().Trim();
        }
        private void btConfirm_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left mouse button is pressed, so presses of other
                // buttons are swallowed here.
                this.DragMove();
            }
            catch
            { }
        }
    }
}
