using System.Windows;
using System.Windows.Controls;
using WelriLix.Ui.Controls.WPF.Controls;

namespace WelriLix
{
    /// <summary>
    /// clean file window
    /// </summary>
    public partial class WinClearUserFile : Window
    {
        #region Construction

        /// <summary>
        /// 构造--initial the class
        /// </summary>
        public WinClearUserFile()
        {
            // Only builds the control tree from the XAML; no button or check box gets a handler in
            // this class.
            InitializeComponent();
        }

        #endregion

    }
}
