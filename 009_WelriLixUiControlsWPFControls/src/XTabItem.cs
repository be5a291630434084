using System.Windows.Controls;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    /// <summary>
    /// Tab of XTabControl.
    /// </summary>
    public class XTabItem : TabItem
    {
    }
}
