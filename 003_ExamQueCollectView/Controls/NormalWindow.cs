/*
 * Base window for the tool's main window and dialogs: white background, centred on the screen and
 * listed in the taskbar.
 */
using System.Windows;
using System.Windows.Media;

namespace ExamQueCollect.Controls
{
    /// <summary>
    /// 工具的窗口（主窗口与对话框共用的外观）
    /// </summary>
    public class NormalWindow : Window
    {
        public NormalWindow()
        {
            Background = Brushes.White;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = true;
        }
    }
}
