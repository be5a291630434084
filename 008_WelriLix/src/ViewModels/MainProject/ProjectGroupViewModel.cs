/*
 * View model for a project group. It is created with a project id and takes its file list from a
 * GroupFileShareViewModel built for the same project. It also exposes two commands that broadcast
 * open requests through the MVVM Light messenger. The constructor stores ProjectId before calling
 * Ininialize, because both the file lookup and the message tokens read it. Each command sends the
 * value true with a token made by appending ProjectId to a fixed prefix, so only listeners
 * registered for this project's token receive it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WelriLix.mvc.ViewModel;

namespace WelriLix.ViewModels.MainProject
{
    /// <summary>
    /// 项目群组viewmodel
    /// </summary>
    public class ProjectGroupViewModel : ViewModelBase
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="pId">项目ID</param>
        public ProjectGroupViewModel(string pId)
        {
            this.ProjectId = pId;
            Ininialize();
            RegistCommand();
        }
        /// <summary>
        /// 项目ID
        /// </summary>
        public string ProjectId
        {
            get;
            set;
        }

        private ObservableCollection<GroupFileShareViewModel.FileShareDownloadItemModel> fileItems;
        /// <summary>
        /// 文件item列表
        /// </summary>
        public ObservableCollection<GroupFileShareViewModel.FileShareDownloadItemModel> FileItems
        {
            get
            {
                return fileItems;
            }
            set
            {
                fileItems = value;
                base.RaisePropertyChanged(()=>FileItems);
            }
        }
        /// <summary>
        /// 航信进入项目command
        /// </summary>
        public ICommand SmesisProjectEntranceCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// 航信任务command
        /// </summary>
        public ICommand SmesisPrjTaskCreatedCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Ininialize()
        {
            FileItems = new ObservableCollection<GroupFileShareViewModel.FileShareDownloadItemModel>();
            var fa = new GroupFileShareViewModel(ProjectId);
            // FileItems ends up referring to the GroupFileShareViewModel's own collection
            // instance, so changes made to that collection through either view model are visible
            // to both; the setter raises the FileItems change for bindings.
            FileItems = fa.FileItems;
        }
        /// <summary>
        /// 注册command
        /// </summary>
        private void RegistCommand()
        {
            SmesisProjectEntranceCommand = new RelayCommand(SmesisProjectEntranceClick);
            SmesisPrjTaskCreatedCommand = new RelayCommand(SmesisSmesisPrjTaskCreated);
        }
        /// <summary>
        /// 航信任务command
        /// </summary>
        private void SmesisSmesisPrjTaskCreated()
        {
            // For project id P the token is "OpenSMEsisPrjTask" + P; a receiver must register with
            // exactly that string to get the message, and the entrance command below works the
            // same way with its own prefix.
            Messenger.Default.Send(true, "OpenSMEsisPrjTask" + ProjectId);
        }
        /// <summary>
        /// 进入项目获取任务除了
        /// </summary>
        private void SmesisProjectEntranceClick()
        {
            Messenger.Default.Send(true, "OpenSMEsisProject" + ProjectId);
        }
    }
}
