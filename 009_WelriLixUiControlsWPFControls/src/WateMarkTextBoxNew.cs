namespace WelriLix.Ui.Controls.WPF.Controls
{
    /// <summary>
    /// The main window's search box: a SearchTextBox, with its watermark and delayed
    /// SearchTextChanged.
    /// </summary>
    public class WateMarkTextBoxNew : TextBox.SearchTextBox
    {
    }
}
