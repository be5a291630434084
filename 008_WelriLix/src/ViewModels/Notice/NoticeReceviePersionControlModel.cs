/*
 * Holds the recipient list of a notice being written, as organization and user nodes, plus a Count
 * of people. AddPersion passes the current selection's ids to a UserSelectViewModel sent through
 * the messenger, and that view model's Action is UserSelectCompleted, which replaces the list with
 * the result. SetNoticeUser fills the list from id strings matched against the organization nodes.
 * GetSelectPerson reads the list back as separate user and organization id lists.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Enum;
using System.Windows.Input;
using WelriLix.ViewModels.Common;
using System;
using WelriLix.mediators;
using System.Collections.Generic;
using WelriLix.proxys.vos;
using WelriLix.proxys;
using WelriLix.Common;

namespace WelriLix.ViewModels.Notice
{
    /// <summary>
    /// 通知接受人控件viewmodel
    /// </summary>
    public class NoticeReceviePersionControlModel : CommonModelBase
    {
        #region  Property

        private int _count = 0;

        private ObservableCollection<PropertyNodeItem> _receiveItems;

        /// <summary>
        /// 接受者列表
        /// </summary>
        public ObservableCollection<PropertyNodeItem> ReceiveItems
        {
            get { return _receiveItems; }
            set { Set(() => ReceiveItems, ref _receiveItems, value); }
        }

        /// <summary>
        /// 数量
        /// </summary>
        public int Count
        {
            get { return _count; }
            set { Set(() => Count, ref _count, value); }
        }

        /// <summary>
        /// 进入选择通知联系人界面
        /// </summary>
        public ICommand AddPersionCommand { get; set; }

        #endregion

        #region
        protected override void Initialize()
        {
            base.Initialize();
            this._receiveItems = new ObservableCollection<PropertyNodeItem>();
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            AddPersionCommand = new RelayCommand(AddPersion);
        }

        #endregion


        #region Command
        /// <summary>
        /// 添加人员数量
        /// </summary>
        private void AddPersion()
        {
            var userList=new List<string>();
            var orgLst=new List<string>();
            // The current selection is split into user and organization id lists so the selection
            // view model receives the existing choices.
            GetSelectPerson(userList, orgLst);
            var model = new UserSelectViewModel(UserSelectType.NoticeAdd, userList, organs: orgLst);
            userList.Clear();
            orgLst.Clear();
            model.Action = UserSelectCompleted;
            // Delivered with the UserSelectView_LoadDate token; whichever recipient registered for
            // that token handles the selection view.
            Messenger.Default.Send(model, MessengerTokenEnum.UserSelectView_LoadDate);
        }



        #endregion

        #region Private Method

        private void UserSelectCompleted(UserSelectViewModel model)
        {
            // A null result leaves the list and Count unchanged.
            if(model==null)
            {
                return;
            }
            List<PropertyNodeItem> items = model.SelectUserItems.ToList();
            List<PropertyNodeItem> lstOrgan = new List<PropertyNodeItem>();
            List<PropertyNodeItem> lstUser = new List<PropertyNodeItem>();
            int count = 0;
            // Each user node counts 1 and each organization node counts its GetTotalCount(); two
            // users and one organization reporting 5, for example, give Count 7.
            items.ForEach(item =>
            {
                if (item.isUserNode)
                {
                    lstUser.Add(item);
                    ++count;
                }
                else
                {
                    lstOrgan.Add(item);
                    count += item.GetTotalCount();
                }
            });
            items.Clear();
            // Organizations are put first and users after them, each group keeping selection
            // order.
            lstOrgan.ForEach(items.Add);
            lstUser.ForEach(items.Add);
            lstOrgan.Clear();
            lstUser.Clear();
            lstOrgan = null;
            lstUser = null;
            Count = count;
            // Count is set right away, while the collection itself is cleared and refilled inside
            // SyncContextPost.
            SyncContextPost(()=>
            {
                _receiveItems.Clear();
                items.ForEach(_receiveItems.Add);
                items.Clear();
                items = null;
            });
         
        }


        #endregion

        #region 外部方法

        /// <summary>
        /// 设置接受人员
        /// </summary>
        /// <param name="users"></param>
        public void SetNoticeUser(List<string> users)
        {
            // Each string is matched against node ids in OrganizationDataProxy.NodeLst and
            // unmatched ones are dropped; here Count is the number of matched nodes, not the
            // people under them.
            _receiveItems.Clear();
            var orgItems = OrganizationDataProxy.NodeLst;
            foreach (var user in users)
            {
                var node = orgItems.FirstOrDefault(m => m.id == user);
                if (node != null)
                {
                    _receiveItems.Add(node);
                }
            }
            Count = _receiveItems.Count;
        }

        /// <summary>
        /// 获取选中的人
        /// </summary>
        /// <param name="userLst"></param>
        /// <param name="organLst"></param>
        /// <returns></returns>
        public bool GetSelectPerson(List<string> userLst, List<string> organLst)
        {
            try
            {
                // Ids are appended to the caller's lists without clearing them; users and
                // organizations go to separate lists according to isUserNode.
                var items = _receiveItems.ToList();
                foreach (var item in items)
                {
                    if (item.isUserNode)
                    {
                        userLst.Add(item.id);
                    }
                    else
                    {
                        organLst.Add(item.id);
                    }
                }
                return true;
            }
            catch (Exception exp)
            {
                // On any exception the failure is logged and false is returned, leaving whatever
                // ids were already appended.
                LogHelper.WriteLog("获取选择人员失败", exp);
                return false;
            }
        }
        #endregion
    }
}
