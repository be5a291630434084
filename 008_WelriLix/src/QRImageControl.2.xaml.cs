/*
 * Code-behind only loads the control's XAML content through InitializeComponent and adds no logic
 * of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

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
