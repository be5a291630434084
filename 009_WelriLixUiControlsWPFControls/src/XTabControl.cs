using System.Windows.Controls;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    /// <summary>
    /// Tab control of the main window's lists.
    /// </summary>
    public class XTabControl : TabControl
    {
    }
}
