/*
 * Window code-behind whose constructor only builds its XAML content and adds no other behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace WelriLix
{
    /// <summary>
    /// PictureViewer.xaml 的交互逻辑
    /// </summary>
    public partial class PictureViewer : Window
    {
        public PictureViewer()
        {
            InitializeComponent();
        }
        
    }

}
