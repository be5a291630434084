namespace WelriLix.Ui.Controls.WPF.Controls
{
    /// <summary>
    /// Text box used in the pager's search pop-up.
    /// </summary>
    public class XTextBox : System.Windows.Controls.TextBox
    {
    }
}
