/*
 * Loads the XAML-defined content of QRImageControl and adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace WelriLix
{
    /// <summary>
    /// QRImageControl.xaml 的交互逻辑
    /// </summary>
    public partial class QRImageControl : UserControl
    {
        public QRImageControl()
        {
            InitializeComponent();
        }
    }
}
