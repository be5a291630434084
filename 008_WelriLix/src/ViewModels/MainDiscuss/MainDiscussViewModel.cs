/*
 * Exposes the main window's discussion-group list by asking GroupFactory for the items under the
 * "dis_" argument each time the property is read.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;

namespace WelriLix.ViewModels.MainDiscuss
{
    /// <summary>
    /// 主界面讨论组列表
    /// </summary>
    public class MainDiscussViewModel : ViewModelBase
    {
        /// <summary>
        /// 讨论组列表：讨论组代理的集合，增删讨论组时随之变化
        /// </summary>
        public ObservableCollection<GroupInfoModelBase> DiscussItems
        {
            // Nothing is stored in this view model, so every read of DiscussItems goes back to
            // GroupFactory with the same argument.
            get { return GroupFactory.GetGroupItems("dis_"); }
        }
    }
}
