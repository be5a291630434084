/*
 * Loads paged live-meeting lists from LiveMettingService on a background task and merges each page
 * into one master list, keyed by MettingId. A status filter then rebuilds the bound MettingItems
 * collection from that list. Scrolling down asks for the next page, and the refresh command
 * reloads the current one. Messenger messages patch items already on screen after a status change
 * or an edit. The commands open a meeting through a message or open an edit page once the user's
 * edit right is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Live;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.MessageParam;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.Services;
using WelriLix.ViewModels.Common;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.proxys;

namespace WelriLix.ViewModels.ChatHistory
{
    public class WorkVideosModel : CommonModelBase
    {
        #region 分页

        /// <summary>
        /// Sent as the page size with every GetAllMettingPage request.
        /// </summary>
        private int _pagesize = 20;
        /// <summary>
        /// Stays 1 until a response arrives, then takes TotalPages from each successful response;
        /// ScrollChanged stops paging once _pageIndex reaches it.
        /// </summary>
        private int _totalPage = 1;
        /// <summary>
        /// 当前页
        /// </summary>
        protected int pageIndex
        {
            get => _pageIndex;
            set => _pageIndex = value;
        }

        /// <summary>
        /// 总页数
        /// </summary>
        protected int totalPage
        {
            get { return _totalPage; }
        }

        /// <summary>
        /// 页大小
        /// </summary>
        protected int pageSize
        {
            get => _pagesize;
            set => _pagesize = value;
        }

        #endregion

        #region 成员变量 

        /// <summary>
        /// Set to true when any loaded meeting has Running status; AddAllMetting never sets it back
        /// to false.
        /// </summary>
        private bool _hasRuningMetting;
        /// <summary>
        /// Every meeting loaded so far, across pages and filters, with one entry per MettingId;
        /// MettingItems holds the same instances, filtered.
        /// </summary>
        private List<WorkAssistMettingViewModel> _allMettings;
        /// <summary>
        /// Starts at 0, is raised by ScrollChanged and is lowered by one again if the request for
        /// that page fails.
        /// </summary>
        private int _pageIndex;
        private bool _hasMetting;
        private ObservableCollection<WorkAssistMettingViewModel> _mettingItems;
        /// <summary>
        /// Current status filter: 0 shows all meetings, and any other value must equal the meeting
        /// status cast to int.
        /// </summary>
        protected int _selShowType;

        #endregion

        #region 绑定属性

        /// <summary>
        /// 存在正在直播
        /// </summary>
        public bool HasRuningMetting
        {
            get => _hasRuningMetting;
            set => Set(ref _hasRuningMetting, value);
        }

        public bool HasMetting
        {
            get => _hasMetting;
            set => Set(ref _hasMetting, value);
        }

        public ObservableCollection<WorkAssistMettingViewModel> MettingItems
        {
            get => _mettingItems;
            set => Set(ref _mettingItems, value);
        }

        /// <summary>
        /// Only a downward scroll loads more; an upward scroll does nothing.
        /// </summary>
        public void ScrollChanged(bool down)
        {
            // Paging is skipped while fewer than five meetings are loaded, so a short list never
            // requests further pages.
            if (_allMettings == null || _allMettings.Count < 5)
            {
                return;
            }

            if (down)
            {
                // Example: with _totalPage 3, a scroll at page 2 loads page 3, and a scroll at
                // page 3 returns without a request.
                if (_pageIndex < _totalPage)
                {
                    _pageIndex++;
                }
                else
                {
                    return;
                }


                GetMettingList(_selShowType);
            }
        }
        #endregion

        #region  绑定命令

        /// <summary>
        /// 直播状态改变触发  全部，未开始，进行中，已完成
        /// </summary>
        public ICommand LiveStatusChangedCommand { get; set; }

        /// <summary>
        /// 进入直播间命令
        /// </summary>
        public ICommand EnterCommand { get; set; }

        /// <summary>
        /// 编辑直播
        /// </summary>
        public ICommand ModifyCommand { get; set; }

        public ICommand RefreshDataCommand { get; set; }

        #endregion

        #region 命令触发

        /// <summary>
        /// 直播状态改变，筛选直播列表   全部，未开始，进行中，已完成
        /// </summary>
        /// <param name="status"></param>
        private void LiveStatusChanged(int status)
        {
            // Storing the filter lets later page loads in AddAllMetting apply it again; the list
            // is only re-filtered locally and nothing is fetched.
            _selShowType = status;
            this.addmetting2(status);
        }

        /// <summary>
        /// 进入会议直播 需要重写
        /// </summary>
        /// <param name="obj"></param>
        protected virtual void EnterMetting(WorkAssistMettingViewModel obj)
        {
            // The message is sent after a 100 ms wait on a worker thread and is then posted back
            // through SyncContextPost, so the caller returns at once.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(100);
                SyncContextPost(() => Messenger.Default.Send(new LiveMessageParam
                {
                    MettingId = obj.Metting.MettingId,
                    GroupId = obj.Metting.GroupId
                }, MessengerTokenEnum.OpenLiveMainView));
            });
        }

        /// <summary>
        /// 修改直播会议
        /// </summary>
        /// <param name="obj"></param>
        private void ModifyMetting(WorkAssistMettingViewModel obj)
        {
            // The right is queried from the service on every edit attempt; without it the user
            // only sees a dialog.
            if (!GetCanEditLive())
            {
                ShowDialog("您没有修改直播会议的权限，请联系管理员。", "提示");

                return;
            }
            var url = GetFileURL.GetEditLiveUrlStr(obj.Metting.MettingId);
            V8Service.Instance.OpenPage(url, UserProxy.Instance.ThirdUserNo);
        }

        private bool GetCanEditLive()
        {
            var result = new LiveMettingService().GetMettingEditRight();
            // The right holds only when the call succeeds with Status 0 and a Result whose string
            // form is exactly "1"; a null response or any other value denies it.
            if (result == null || result.Status != 0 || result.Result == null || result.Result.ToString() != "1")
            {
                return false;
            }
            return true;
        }

        #endregion

        #region 构造函数

        public WorkVideosModel() : base()
        {

        }
        public WorkVideosModel(object obj) : base(false)
        {
        }
        protected override void Initialize()
        {
            base.Initialize();

            // Both collections must exist before any command or page load runs, because
            // addmetting2 and AddAllMetting use them without null checks.
            MettingItems = new ObservableCollection<WorkAssistMettingViewModel>();
            _allMettings = new List<WorkAssistMettingViewModel>();


            LiveStatusChangedCommand = new RelayCommand<int>(LiveStatusChanged);
            EnterCommand = new RelayCommand<WorkAssistMettingViewModel>(EnterMetting);
            ModifyCommand = new RelayCommand<WorkAssistMettingViewModel>(ModifyMetting);
            RefreshDataCommand = new RelayCommand<WorkAssistMettingViewModel>(RefreshData);

        }

        private void RefreshData(WorkAssistMettingViewModel obj)
        {
            // Reloads with type 0 and keeps the current _pageIndex, so this reloads the current
            // page rather than the first page; the chosen filter is still applied when the results
            // are merged.
            this.GetMettingList(0);
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // Both handlers only patch meetings already loaded; they never add or remove entries.
            Messenger.Default.Register<VideoVo>(this, MessengerTokenEnum.EditLiveInfoComplete, EditLiveInfoComplete);
            Messenger.Default.Register<VideoVo>(this, MessengerTokenEnum.SendLiveStatusMessage, LiveStatusChanged2);
        }

        private void LiveStatusChanged2(VideoVo obj)
        {
            // Only the items on screen are searched, so a meeting hidden by the current filter is
            // not updated; Init is called so the item refreshes whatever depends on its new
            // Status.
            var m = MettingItems.FirstOrDefault(c => c.Metting.MettingId == obj.MettingId);
            if (m == null) return;
            m.Status = obj.Status;
            m.Init();
        }

        private void EditLiveInfoComplete(VideoVo obj)
        {
            var m = MettingItems.FirstOrDefault(c => c.Metting.MettingId == obj.MettingId);
            if (m == null) return;
            // Updates the shared instance in place; unlike a status change it does not call Init.
            m.Metting.Subject = obj.Subject;
            m.Metting.Presenter = obj.Presenter;
            m.ExpectedStartTime = obj.MeetingStartTime;
            m.PresenterName = UserProxy.Instance.GetUserName(obj.Presenter);
            m.MettingExpectedTime = obj.MettingExpectedTime;
        }

        #endregion

        #region  获取会议列表

        /// <summary>
        /// 获取会议列表
        /// </summary>
        protected void GetMettingList(int mettingType)
        {
            // Keeps the page number at call time so a failure handler can tell whether paging has
            // moved on since.
            int requestedPage = _pageIndex;
            Task.Factory.StartNew(() =>
            {
                LiveMettingService liveservice = new LiveMettingService();
                string groupid = GetGroupID();
                // _pageIndex is read when the task runs, not when GetMettingList was called.
                return liveservice.GetALLMettingPage(groupid, mettingType, _pageIndex, this.pageSize);
            }).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Console.WriteLine("#GetMettingList#" + t.Exception);
                    SyncContextPost(() =>
                    {
                        // Example: a scroll raises _pageIndex from 1 to 2 and the request fails,
                        // so _pageIndex returns to 1 and the next scroll asks for page 2 again; if
                        // another scroll has already moved the page, nothing changes.
                        if (requestedPage > 0 && _pageIndex == requestedPage)
                        {
                            _pageIndex = requestedPage - 1;
                        }
                    });
                    return;
                }
                if (t.Result == null || t.Result.Result == null)
                {
                    return;
                }
                // _totalPage is set on the continuation thread before the merge is posted to the
                // synchronization context.
                this._totalPage = t.Result.Result.TotalPages;

                SyncContextPost(() => AddAllMetting(t.Result.Result.Content));
            });
        }

        /// <summary>
        /// 获取群组列表
        /// </summary>
        /// <returns></returns>
        protected virtual string GetGroupID()
        {
            // Joins the names of the groups returned for "meeting_" with commas into one id
            // string; with no groups it is empty.
            var t = GroupFactory.GetGroupItems("meeting_").ToList();
            return string.Join(",", t.Select(p => p.GroupName));
        }
        #endregion

        #region 加载会议

        /// <summary>
        /// 获取全部会议
        /// </summary>
        /// <param name="contents"></param>
        protected virtual void AddAllMetting(List<Json_OneMettingInfo> contents)
        {
            if (contents == null) return;
            var currentUserNo = UserProxy.Instance.CurrentUserNo;
            // Within one page, newer start times come first, but pages are appended to
            // _allMettings in the order they arrive.
            foreach (var item in contents.OrderByDescending(G => G.MettingStartTime))
            {
                //正在直播的会议
                if (item.Status == MeetingStatus.Running)
                {
                    HasRuningMetting = true;
                }

                // Matching on MettingId means that reloading a page updates existing view models
                // instead of adding duplicates.
                WorkAssistMettingViewModel vm = _allMettings.FirstOrDefault(A => A.Metting.MettingId.Equals(item.MettingId));
                if (vm == null)
                {
                    vm = new WorkAssistMettingViewModel(item);
                    // A failed name lookup is logged and the meeting is still added, just without
                    // a presenter name.
                    try
                    {
                        vm.PresenterName = UserProxy.Instance.GetUserName(item.Presenter);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("#182#" + e);
                    }

                    _allMettings.Add(vm);
                }
                else
                {
                    vm.Metting.Subject = item.Subject;
                    vm.Metting.Status = item.Status;
                    vm.Metting.MettingStartTime = item.MettingStartTime;
                    // The presenter name is looked up again only when the presenter changes.
                    if (vm.Metting.Presenter != item.Presenter)
                    {
                        vm.Metting.Presenter = item.Presenter;
                        vm.PresenterName = UserProxy.Instance.GetUserName(item.Presenter);
                    }

                    vm.ExpectedStartTime = item.MettingStartTime;
                    vm.Status = item.Status;
                    vm.Subject = item.Subject;
                    vm.MettingExpectedTime = item.MettingExpectedTime;
                    // Init is called after all fields are copied so the item refreshes from the
                    // updated values.
                    vm.Init();
                }
            }

            HasMetting = _allMettings.Count > 0;
            // The visible list is rebuilt after every merge so that new or changed meetings follow
            // the current filter.
            this.addmetting2(_selShowType);
        }

        /// <summary>
        /// 每种类型处理方式不同，子类根据数据类型处理界面数据
        /// </summary>
        /// <param name="msgtype"></param>
        private void addmetting2(int msgtype)
        {
            // The list is cleared and rebuilt from _allMettings, so its order follows
            // _allMettings.
            MettingItems.Clear();
            int len = 0;
            var allcount = _allMettings.Count;
            for (len = 0; len < allcount; len++)
            {
                WorkAssistMettingViewModel m = _allMettings[len];
                if (msgtype != 0)
                {
                    // Example: with msgtype 2, only meetings whose Status cast to int is 2 are
                    // added; with msgtype 0 this check is skipped.
                    if ((int)m.Status.Value != msgtype)
                    {
                        continue;
                    }
                }
                MettingItems.Add(m);
            }
        }
        #endregion

        public override void Cleanup()
        {
            // Removes every Messenger registration this instance holds before base cleanup, so
            // neither handler runs after cleanup.
            Messenger.Default.Unregister(this);
            base.Cleanup();
        }
    }


}
