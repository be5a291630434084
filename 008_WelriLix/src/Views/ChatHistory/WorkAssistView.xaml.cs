/*
 * Loads the window's markup and registers it with CommonWindowBase as draggable, with close
 * handling.
 */
using System.Windows;

namespace WelriLix.Views.ChatHistory
{
    /// <summary>
    /// WorkAssistView.xaml 的交互逻辑
    /// </summary>
    public partial class WorkAssistView : Window
    {
        public WorkAssistView()
        {
            InitializeComponent();
            CommonWindowBase.RegisterWindow(this, true);
        }
    }
}
