/*
 * Builds the hint window's XAML content, then registers the window through
 * CommonWindowBase.RegisterWindow with true.
 */
namespace WelriLix.Views.MainDiscuss
{
    
    /// <summary>
    /// ExitDiscussHintView.xaml 的交互逻辑
    /// </summary>
    public partial class ExitDiscussHintView
    {
        public ExitDiscussHintView()
        {
            InitializeComponent();
            CommonWindowBase.RegisterWindow(this, true);
        }
    }
}
