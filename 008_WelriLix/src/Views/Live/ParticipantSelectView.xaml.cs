/*
 * Group picker for live-meeting participants: it registers as draggable, with close handling, and
 * runs the view model's LoadedCommand on load.
 */
using System.Windows;
using WelriLix.ViewModels.Live;

namespace WelriLix.Views.Live
{
    /// <summary>
    /// 直播会议的参会群选择：讨论组、群组、项目（数据上下文为 ParticipantSelectViewModel）
    /// </summary>
    public partial class ParticipantSelectView : Window
    {
        public ParticipantSelectView()
        {
            InitializeComponent();
            CommonWindowBase.RegisterWindow(this, true);
            Loaded += (sender, e) => (DataContext as ParticipantSelectViewModel)?.LoadedCommand.Execute(null);
        }
    }
}
