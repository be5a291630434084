using System.Windows;
using System.Windows.Controls;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    /// <summary>
    /// Chooses what a single click on the split button does.
    /// </summary>
    public enum SplitButtonMode
    {
        /// <summary>
        /// 单击执行split的command.
        /// </summary>
        Split,

        /// <summary>
        /// 单击弹出下拉框.
        /// </summary>
        Dropdown,

        /// <summary>
        /// 单击执行Button的command.
        /// </summary>
        Button,
    }

}
