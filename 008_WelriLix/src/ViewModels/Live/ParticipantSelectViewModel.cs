/*
 * Backs a dialog in which the user picks one discussion group, group or project as the
 * participants. Initialize creates three empty lists, RegisterEvent wires the confirm and loaded
 * commands, and Loaded fills the lists from GroupFactory by prefix. Confirm reads SelectIndex to
 * choose which selection to use, copies its GroupName into GroupId, then closes and broadcasts
 * this instance through the Messenger. Close broadcasts the same message, so receivers get it both
 * after a confirm and after a plain close.
 */
using System;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Enum;
using WelriLix.ViewModels.Common;
using WelriLix.mvc.proxys.GroupInfoDir;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Messaging;

namespace WelriLix.ViewModels.Live
{
    /// <summary>
    /// 参会人选择弹窗
    /// </summary>
    public class ParticipantSelectViewModel : CommonModelBase
    {
        /// <summary>
        /// Key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 群ID
        /// </summary>
        public string GroupId { get; set; }
        
        private ObservableCollection<GroupInfoModelBase> _groupItems;
        
        private ObservableCollection<GroupInfoModelBase> _discussItems;

        private ObservableCollection<GroupInfoModelBase> _projectItems;

        private GroupInfoModelBase _selectGroup;
        private GroupInfoModelBase _selectDiscuss;
        private GroupInfoModelBase _selectProject;

        /// <summary>
        /// Holds the tab index that Confirm switches on: 0 is discussion, 1 is group and 2 is
        /// project.
        /// </summary>
        private int _selectType;
        /// <summary>
        /// 选择的类型
        /// </summary>
        public int SelectIndex
        {
            get { return _selectType; }
            set { Set("SelectType", ref _selectType, value); }
        }

        /// <summary>
        /// 选择的项目
        /// </summary>
        public GroupInfoModelBase SelectProject
        {
            get { return _selectProject; }
            set { Set("SelectProject", ref _selectProject, value); }
        }

        /// <summary>
        /// 选择的讨论组
        /// </summary>
        public GroupInfoModelBase SelectDiscuss
        {
            get { return _selectDiscuss; }
            set { Set("SelectDiscuss", ref _selectDiscuss, value); }
        }

        /// <summary>
        /// 选择的群组
        /// </summary>
        public GroupInfoModelBase SelectGroup
        {
            get { return _selectGroup; }
            set { Set("SelectGroup", ref _selectGroup, value); }
        }
        
        /// <summary>
        /// 项目列表
        /// </summary>
        public ObservableCollection<GroupInfoModelBase> ProjectItems
        {
            get { return _projectItems; }
            set { Set("ProjectItems", ref _projectItems, value); }
        }

        /// <summary>
        /// 讨论组列表
        /// </summary>
        public ObservableCollection<GroupInfoModelBase> DiscussItems
        {
            get { return _discussItems; }
            set { Set("DiscussItems", ref _discussItems, value); }
        }

        /// <summary>
        /// 群组列表
        /// </summary>
        public ObservableCollection<GroupInfoModelBase> GroupItems
        {
            get { return _groupItems; }
            set { Set("GroupItems", ref _groupItems, value); }
        }

        /// <summary>
        /// 确认命令
        /// </summary>
        public ICommand ConfirmCommand
        { get; set; }

        /// <summary>
        /// 加载
        /// </summary>
        public ICommand LoadedCommand
        { get; set; }


        #region Override Function

        /// <summary>
        /// 初始化控件事件
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // A fresh GUID is made for each instance, so each dialog carries its own Key when it
            // is sent through the Messenger.
            Key = Guid.NewGuid().ToString();
            SelectIndex = 0;
            // The backing fields are assigned directly, without change notification. Loaded later
            // adds into these same instances, and ObservableCollection raises its own change
            // events, so bound lists update.
            _discussItems = new ObservableCollection<GroupInfoModelBase>();
            _groupItems = new ObservableCollection<GroupInfoModelBase>();
            _projectItems=new ObservableCollection<GroupInfoModelBase>();
        }

        /// <summary>
        /// 注册控件的事件处理函数
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            this.ConfirmCommand = new RelayCommand(this.Confirm); 
            this.LoadedCommand = new RelayCommand(this.Loaded); 
        }

        #endregion

        #region 

        /// <summary>
        /// 加载Loaded事件
        /// </summary>
        private void Loaded()
        {
            // Items are appended without clearing first, so each run adds every item the factory
            // returns for the prefix again. ToList takes a copy before the loop starts.
            foreach (var item in GroupFactory.GetGroupItems("group_").ToList())
            {
                _groupItems.Add(item);
            }
            foreach (var item in GroupFactory.GetGroupItems("dis_").ToList())
            {
                _discussItems.Add(item);
            }
            foreach (var item in GroupFactory.GetGroupItems("third_").ToList())
            {
                _projectItems.Add(item);
            }
        }
        /// <summary>
        /// 确认
        /// </summary>
        private void Confirm()
        {
            // The index order differs from the field order: 0 reads SelectDiscuss, 1 reads
            // SelectGroup and 2 reads SelectProject. For example, with SelectIndex 1 and a group
            // chosen, GroupId becomes that group's GroupName and the dialog closes; with no group
            // chosen the prompt is shown and the dialog stays open. Any other index shows the same
            // prompt.
            switch (SelectIndex)
            {
                case 0:
                    if (SelectDiscuss==null)
                    {
                        ShowDialog("请选择参会人", "提示", null);
                        return;
                    }
                    GroupId = SelectDiscuss.GroupName;
                    break;
                case 1:
                    if (SelectGroup==null)
                    {
                        ShowDialog("请选择参会人", "提示", null);
                        return;
                    }
                    GroupId = SelectGroup.GroupName;
                    break;
                case 2:
                    if (SelectProject==null)
                    {
                        ShowDialog("请选择参会人", "提示", null);
                        return;
                    }
                    GroupId = SelectProject.GroupName;
                    break;
                default:
                    ShowDialog("请选择参会人", "提示", null);
                    return;
            }
            // base.Close is called rather than the override, because the override also sends the
            // completion message, and calling it here would send the message twice.
            base.Close();
            SelectCompleted();
        }
        /// <summary>
        /// 关闭
        /// </summary>
        public override void Close()
        {
            // Closing without confirming also sends the completion message, so a receiver sees
            // GroupId left unchanged, which is null unless Confirm or an outside caller set it.
            base.Close();
            SelectCompleted();
        }

        /// <summary>
        /// 选择
        /// </summary>
        private void SelectCompleted()
        {
            // Sends the whole view model under the ParticipantSelectViewCompleted token, so
            // registered receivers can read GroupId and Key from it.
            Messenger.Default.Send<ParticipantSelectViewModel>(this, MessengerTokenEnum.ParticipantSelectViewCompleted);
        }
        #endregion
    }
}
