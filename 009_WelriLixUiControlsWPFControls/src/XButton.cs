using System.Windows.Controls;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    /// <summary>
    /// Button used for window and toolbar buttons.
    /// </summary>
    public class XButton : Button
    {
    }
}
