using System.Windows.Controls.Primitives;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    /// <summary>
    /// Pop-up used for the search box and the search progress of the chat history.
    /// </summary>
    public class HdtPopup : Popup
    {
    }
}
