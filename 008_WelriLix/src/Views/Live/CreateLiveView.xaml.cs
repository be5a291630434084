/*
 * Window for creating or editing a live meeting: it registers as draggable, with close handling,
 * and runs the CreateLiveViewModel's LoadedCommand once loaded.
 */
using System.Windows;
using WelriLix.ViewModels.Live;

namespace WelriLix.Views.Live
{
    /// <summary>
    /// 创建/修改直播会议（数据上下文为 CreateLiveViewModel）
    /// </summary>
    public partial class CreateLiveView : Window
    {
        public CreateLiveView()
        {
            InitializeComponent();
            CommonWindowBase.RegisterWindow(this, true);
            Loaded += (sender, e) => (DataContext as CreateLiveViewModel)?.LoadedCommand.Execute(null);
        }
    }
}
