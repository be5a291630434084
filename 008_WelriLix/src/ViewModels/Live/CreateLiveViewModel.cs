/*
 * Backs the dialog that creates a new live meeting for a group or edits an existing one. Loading
 * the view runs Init, which either starts a fresh meeting (new id, group and default presenter, or
 * a participant picker when no group is known) or fills the fields from the stored meeting.
 * Participant choices come back through the messenger, matched by a per-request key, and presenter
 * choices come back through the search control's completion event. Both update the shared group
 * id, presenter id and member count. Confirm checks these fields, sends a create or update
 * request, and on success broadcasts a live message, opens the matching window and closes the
 * dialog.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common.Receive;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Live;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.MessageParam;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.Services;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Live
{
    /// <summary>
    ///     创建会议
    /// </summary>
    public class CreateLiveViewModel : CommonModelBase
    {
        /// <summary>
        /// Set only by the edit constructor and read only by GetEditLiveInfo, so it is null
        /// whenever a meeting is being created.
        /// </summary>
        private Json_OneMettingInfo _mettingInfo;
        private string _title;
        private string _subject;
        private LiveStartTimeType _startTimeType;
        private DateTime _startTime;
        /// <summary>
        /// Expected duration kept as the text the user typed. Initialize sets it to "30", and
        /// Confirm parses it and rejects anything that does not give a number above 0.
        /// </summary>
        private string _time;
        private string _presenter;
        private string _presenterName;
        /// <summary>
        /// Current target group. In the create path it may start null or empty, and a completed
        /// participant selection can replace it.
        /// </summary>
        private string _groupId;
        private string _groupName;
        /// <summary>
        /// Chooses between the create and edit paths everywhere: the window title, the Init branch,
        /// the extra request fields, the action type and what happens after a successful save.
        /// </summary>
        private bool _isCreateLive;
        private bool _isSelectStartTime;
        /// <summary>
        /// A new GUID when creating, or the stored meeting's id when editing; sent as mettingId in
        /// both cases.
        /// </summary>
        private string _mettingId;
        /// <summary>
        /// Key of the participant picker this instance opened. Every completion on the shared
        /// messenger token reaches all registered instances, so replies with another key are
        /// ignored.
        /// </summary>
        private string _key;
        private ObservableCollection<PropertyNodeItem> _presenterItems;
        private PropertyNodeItem _selectPresenter;
        private bool _isOpenSelectPresenter;
        private SearchPresenterControlModel _searchPresenterControlModel;
        /// <summary>
        /// Count returned by the search control when it loads a group's members. It stays 0 until
        /// SetGroupName succeeds and is sent as usersCount only when creating.
        /// </summary>
        private int _groupCount;

        /// <summary>
        ///     新创建会议
        /// </summary>
        /// <param name="groupId"></param>
        public CreateLiveViewModel(string groupId)
        {
            // Create mode; groupId may be null, in which case the participant picker opens on
            // load.
            _isCreateLive = true;
            _groupId = groupId;
        }
        /// <summary>
        ///     修改现有会议
        /// </summary>
        /// <param name="mettingInfo"></param>
        public CreateLiveViewModel(Json_OneMettingInfo mettingInfo)
        {
            // Edit mode; the group, presenter and times are read from mettingInfo when the view
            // loads, not here.
            _isCreateLive = false;
            _mettingInfo = mettingInfo;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Assigned through the property so IsSelectStartTime is also reset to false.
            StartTimeType = LiveStartTimeType.Now;
            _time = "30";
            _presenterItems = new ObservableCollection<PropertyNodeItem>();
            _searchPresenterControlModel = new SearchPresenterControlModel();
            // Connects a presenter picked in the search control to SetPresenterInfo and the
            // closing of the popup.
            _searchPresenterControlModel.SearchPresenterCompleted += SearchPresenterControlModelOnSearchPresenterCompleted;
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            OpenDateSelectCommand = new RelayCommand(OpenDateSelect);
            LoadedCommand = new RelayCommand(Loaded);
            SelectParticipantCommand = new RelayCommand(OpenParticipantSelectView);
            SelectPresenterCommand = new RelayCommand(SelectPresentered);
            ConfirmCommand = new RelayCommand(Confirm);
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // Receives every participant-select completion; ParticipantSelectViewCompleted filters
            // them by _key.
            Messenger.Default.Register<ParticipantSelectViewModel>(this, MessengerTokenEnum.ParticipantSelectViewCompleted, ParticipantSelectViewCompleted);
        }
        /// <summary>
        /// 选择主持人搜索控件
        /// </summary>
        public SearchPresenterControlModel SearchPresenterControlModel
        {
            get { return _searchPresenterControlModel; }
            set { Set(() => SearchPresenterControlModel, ref _searchPresenterControlModel, value); }
        }

        /// <summary>
        /// 是否打开选择主持人控件
        /// </summary>
        public bool IsOpenSelectPresenter
        {
            get { return _isOpenSelectPresenter; }
            set { Set(() => IsOpenSelectPresenter, ref _isOpenSelectPresenter, value); }
        }

        public string PresenterName
        {
            get { return _presenterName; }
            set { Set(() => PresenterName, ref _presenterName, value); }
        }

        public PropertyNodeItem SelectPresenter
        {
            get { return _selectPresenter; }
            set { Set(() => SelectPresenter, ref _selectPresenter, value); }
        }

        public ObservableCollection<PropertyNodeItem> PresenterItems
        {
            get { return _presenterItems; }
            set { Set(() => PresenterItems, ref _presenterItems, value); }
        }

        public bool IsSelectStartTime
        {
            get { return _isSelectStartTime; }
            set { Set(() => IsSelectStartTime, ref _isSelectStartTime, value); }
        }
        /// <summary>
        ///     是否创建会议
        /// </summary>
        public bool IsCreateLive
        {
            get { return _isCreateLive; }
            set { Set(() => IsCreateLive, ref _isCreateLive, value); }
        }
        /// <summary>
        ///     群名称
        /// </summary>
        public string GroupName
        {
            get { return _groupName; }
            set { Set(() => GroupName, ref _groupName, value); }
        }
        /// <summary>
        ///     目标id
        /// </summary>
        public string GroupId
        {
            get { return _groupId; }
            set { Set(() => GroupId, ref _groupId, value); }
        }
        /// <summary>
        ///     主持人
        /// </summary>
        public string Presenter
        {
            get { return _presenter; }
            set { Set(() => Presenter, ref _presenter, value); }
        }
        /// <summary>
        /// 预计时长
        /// </summary>
        public string Time
        {
            get { return _time; }
            set { Set(() => Time, ref _time, value); }
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime
        {
            get { return _startTime; }
            set { Set(() => StartTime, ref _startTime, value); }
        }

        /// <summary>
        /// 开始时间类型
        /// </summary>
        public LiveStartTimeType StartTimeType
        {
            get { return _startTimeType; }
            set
            {
                Set(() => StartTimeType, ref _startTimeType, value);
                // The date picker shows only for Custom. Choosing any preset start type hides it
                // again, even after OpenDateSelect has shown it.
                IsSelectStartTime = (value == LiveStartTimeType.Custom);
            }
        }

        /// <summary>
        ///     主题
        /// </summary>
        public string Subject
        {
            get { return _subject; }
            set { Set(() => Subject, ref _subject, value); }
        }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { Set(() => Title, ref _title, value); }
        }

        public ICommand SelectParticipantCommand { get; set; }
        public ICommand ConfirmCommand { get; set; }
        public ICommand OpenDateSelectCommand { get; set; }
        public ICommand LoadedCommand { get; set; }
        public ICommand SelectPresenterCommand { get; set; }

        private void Loaded()
        {
            Init();
        }

        private void Init()
        {
            // The title is set before the branch so it is right whichever loading path runs.
            Title = _isCreateLive ? "创建直播会议" : "修改直播会议";
            if (_isCreateLive)
            {
                GetCreateLiveInfo();
                return;
            }
            GetEditLiveInfo();
        }
        /// <summary>
        /// 打开参会人选择界面
        /// </summary>
        private void OpenParticipantSelectView()
        {
            var model = new ParticipantSelectViewModel();
            // The key is stored before sending so the reply, which may arrive during Send, can
            // already be matched.
            _key = model.Key;
            Messenger.Default.Send(model, MessengerTokenEnum.OpenParticipantSelectView);
        }
        /// <summary>
        /// 参会人选择完成
        /// </summary>
        private void ParticipantSelectViewCompleted(ParticipantSelectViewModel model)
        {

            if (model.Key != _key)
                return;
            // No group chosen. In create mode with no group yet there is nothing to create for, so
            // the dialog closes. Otherwise the current group stays.
            if (string.IsNullOrEmpty(model.GroupId))
            {
                if (_isCreateLive && string.IsNullOrEmpty(_groupId))
                {
                    Close();
                }
                return;
            }
            // Picking the same group again keeps the presenter already chosen.
            if (model.GroupId == _groupId)
                return;
            _groupId = model.GroupId;
            // Also reloads the presenter list and _groupCount for the new group.
            SetGroupName();
            // The presenter list is now the new group's, so the presenter goes back to the
            // current user, whose name SetPresenterInfo shows.
            _presenter = null;
            SetPresenterInfo();
        }
        /// <summary>
        /// 根据群ID，设置群名称
        /// </summary>
        /// <returns></returns>
        private  bool  SetGroupName()
        {
            // Returns false when the id is empty or the group cannot be found. GroupName, the
            // presenter list and _groupCount then stay as they were.
            if (string.IsNullOrEmpty(_groupId)) return false;
            var groupInfo = GroupFactory.GetGroupModel(_groupId);
            if (groupInfo == null) return false;
            GroupName = groupInfo.NodeName;
            SetPresenterItems(groupInfo);
            return true;
        }
        /// <summary>
        /// 设置主持人默认值
        /// </summary>
        private void SetPresenterInfo()
        {
            // A presenter id that is already set is kept; only an empty one falls back to the
            // current user's number.
            if (string.IsNullOrEmpty(_presenter))
            {
                _presenter = UserProxy.Instance.CurrentUser.UserNo;
            }
            SetPresenterInfo(UserProxy.Instance.CurrentUser.UserName);
        }
        /// <summary>
        /// 设置主持人信息
        /// </summary>
        /// <param name="item"></param>
        private void SetPresenterInfo(PropertyNodeItem item)
        {
            // A null item leaves the presenter unchanged.
            if (item == null) return ;
            _presenter = item.id;
            SetPresenterInfo(item.nodeName);
        }
        /// <summary>
        /// 设置主持人信息
        /// </summary>
        /// <param name="user"></param>
        private void SetPresenterInfo(User user)
        {
            // When the lookup in GetEditLiveInfo finds no user, _presenter stays null, so Confirm
            // later stops with the empty-presenter message.
            if (user == null) return ;
            _presenter = user.UserNo;
            SetPresenterInfo(user.UserName);
        }
        /// <summary>
        /// 设置主持人名称
        /// </summary>
        /// <param name="presenterName"></param>
        private void SetPresenterInfo(string presenterName)
        {
            PresenterName = presenterName;
        }

        /// <summary>
        /// 设置主持人列表
        /// </summary>
        /// <param name="info"></param>
        private void SetPresenterItems(mvc.proxys.GroupInfoDir.GroupInfoModelBase info)
        {
            // Loads the group's members into the search control and keeps the count it returns for
            // usersCount.
            _groupCount = _searchPresenterControlModel.SetItems(info);
        }
        /// <summary>
        /// 打开主持人选择
        /// </summary>
        private void SelectPresentered()
        {
            // Clearing the old filter first makes the popup open on the full member list.
            _searchPresenterControlModel.ClearSearchText();
            IsOpenSelectPresenter = true;
        }
        /// <summary>
        /// 过滤完成事件
        /// </summary>
        /// <param name="o"></param>
        private void SearchPresenterControlModelOnSearchPresenterCompleted(object o)
        {
            // The event payload is untyped, and anything that is not a PropertyNodeItem is ignored
            // without closing the popup.
            var pItem = o as PropertyNodeItem;
            if (pItem == null)
                return;
            SetPresenterInfo(pItem);
            IsOpenSelectPresenter = false;
        }
        /// <summary>
        ///  打开创建界面
        /// </summary>
        private void GetCreateLiveInfo()
        {
            // Format "D" gives 32 hex digits in hyphenated groups. The id exists before any
            // request so create and later navigation share it.
            _mettingId = Guid.NewGuid().ToString("D");
            StartTime = DateTime.Now;
            // A known group gets the current user as default presenter. Without one, the
            // participant picker opens first, and its reply supplies the group and presenter.
            if (SetGroupName())
            {
                SetPresenterInfo();
            }
            else
            {
                OpenParticipantSelectView();
            }
        }

        /// <summary>
        ///  打开修改界面
        /// </summary>
        private void GetEditLiveInfo()
        {
            _mettingId = _mettingInfo.MettingId;
            Subject = _mettingInfo.Subject;
            // Editing always shows the custom picker so the stored start time can be seen and
            // changed.
            StartTimeType = LiveStartTimeType.Custom;
            // Parsed with the current culture's rules; the string must be in a form DateTime.Parse
            // accepts.
            StartTime = DateTime.Parse(_mettingInfo.MettingStartTime);
            Time = _mettingInfo.MettingExpectedTime;
            _groupId = _mettingInfo.GroupId;
            SetGroupName();
            SetPresenterInfo(UserProxy.Instance.GetUserBy(_mettingInfo.Presenter));
        }
        /// <summary>
        /// 打开日期选择控件
        /// </summary>
        private void OpenDateSelect()
        {
            // Shows the picker without changing StartTimeType.
            IsSelectStartTime = true;
        }
        /// <summary>
        /// 确定
        /// </summary>
        private void Confirm()
        {
            // Checks run in order and stop at the first failure, showing its message in a dialog.
            // A subject of only spaces counts as empty.
            if (string.IsNullOrWhiteSpace(_subject))
            {
                ShowDialog("主题不能为空", "提示");
                return;
            }
            if (string.IsNullOrEmpty(_presenter))
            {
                ShowDialog("主持人不能为空", "提示");
                return;
            }
            if (string.IsNullOrEmpty(_groupId))
            {
                ShowDialog("参会人不能为空", "提示");
                return;
            }
            int expectTime;
            // A failed parse leaves expectTime at 0. So "abc" or "" gives 0 and is rejected, while
            // "45" gives 45.
            int.TryParse(_time, out expectTime);
            if (expectTime <= 0)
            {
                ShowDialog("预计时长应大于0", "提示");
                return;
            }
            // Computed once so the request and the broadcast message carry the same start time.
            string startTime = GetStartTime();
            // Message payload for the group. It carries the duration as the raw text, while the
            // request below carries the parsed integer.
            var vo = new VideoVo()
            {
                Subject = _subject,
                ActionType = _isCreateLive ? LiveActionType.Create : LiveActionType.Edit,
                MettingId = _mettingId,
                Presenter = _presenter,
                GroupId = _groupId,
                MettingStartTimeType = _startTimeType,
                MeetingStartTime = startTime,
                MettingExpectedTime = _time,
                Status = MeetingStatus.NoStart
            };

            #region 设置请求参数

            // These fields go to both the create and the update requests.
            var param = new Hashtable();
            param["subject"] = _subject;
            param["mettingStartTime"] = startTime;
            param["mettingExpectedTime"] = expectTime;
            // The presenter's internal user number is converted to the external number the service
            // expects.
            param["presenter"] = UserProxy.GetThirdUserNo(_presenter);
            param["mettingId"] = _mettingId;
            #endregion

            var service = new LiveMettingService();
            Json_ResposeResultDefault result;
            if (_isCreateLive)
            {
                // Create-only fields. The update request sends just the common ones above, so an
                // edit never changes group or members.
                param["mettingStartTimeType"] = (int)_startTimeType;
                param["creator"] = UserProxy.GetThirdUserNo(UserProxy.Instance.CurrentUserNo);
                param["groupType"] = GetGroupType(_groupId);
                param["usersCount"] = _groupCount;
                param["groupId"] = _groupId;
                param["client"] = 1;
                param["memberList"] = GetGroupMeberList();

                result = service.CreateMetting(param);
            }
            else
            {
                result = service.UpdateMetting(param);
            }
            // Any non-zero status shows the server's message and leaves the dialog open for
            // another try.
            if (result.Status != 0)
            {
                ShowDialog(result.Message, "提示");
                return;
            }
            // The Confirm overload always returns true, so this branch runs after every successful
            // service call.
            if (Confirm(_groupId, vo))
            {
                // Edits only notify listeners. A new meeting starting now opens the live window,
                // and a scheduled one opens the group chat.
                if (!_isCreateLive)
                {
                    Messenger.Default.Send(vo, MessengerTokenEnum.EditLiveInfoComplete);

                }
                else if (_startTimeType == LiveStartTimeType.Now)
                {
                    OpenLiveWindow();
                }
                else
                {
                    OpenGroupWindow();
                }
                
                Close();
            }
        }
        private String GetGroupMeberList()
        {
            // Builds the member list as external user numbers joined by commas, for example
            // "u1,u2". It returns an empty string if the group is not found.
            var groupInfo = GroupFactory.GetGroupModel(_groupId);
            if (groupInfo == null)
                return string.Empty;
            return string.Join(",",
                groupInfo.Members.Select(m => UserProxy.GetThirdUserNo(GroupFactory.GetUserNo(m))));
        }
        /// <summary>
        /// 打开直播窗口
        /// </summary>
        private void OpenLiveWindow()
        {
            // The messenger send is wrapped in SyncContextPost, which the base class provides, and
            // captures _mettingId and _groupId at the time it runs.
            SyncContextPost(() =>
            {
                Messenger.Default.Send(new LiveMessageParam() { MettingId = _mettingId, GroupId = _groupId },
                MessengerTokenEnum.OpenLiveMainView);
            });
        }
        /// <summary>
        /// 打开群窗口
        /// </summary>
        private void OpenGroupWindow()
        {
            // Runs on a background task and waits 200 ms before asking ChatProcess2 to open the
            // group window.
            Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(200);
                ChatProcess2.OpenWindow(true, GroupId);
            });

        }

        /// <summary>
        /// 发送直播消息
        /// </summary>
        /// <returns></returns>
        private bool Confirm(string groupId,VideoVo video)
        {
            // The group message text differs between a new meeting and a changed one. No result is
            // checked here, so the caller always sees success.
            XmppServerLive.SendLiveMsg(groupId, video, _isCreateLive ? "新的直播会议" : "会议信息变更");
            return true;
        }

        /// <summary>
        /// Maps the group id prefix to a numeric type. For example "group_abc" gives 2, and an id
        /// with none of the three prefixes gives 4. Confirm has already rejected empty ids before
        /// this runs.
        /// </summary>
        private int GetGroupType(string _groupId)
        {
            if (_groupId.StartsWith("dis_"))
                return 1;
            if (_groupId.StartsWith("group_"))
                return 2;
            if (_groupId.StartsWith("third_"))
                return 3;
            return 4;
        }

        /// <summary>
        /// 获取开始时间
        /// </summary>
        /// <returns></returns>
        private string GetStartTime()
        {
            var now = DateTime.Now;
            // The seconds are written as a literal 00, so times are cut to the whole minute in
            // 24-hour form. For example, 14:07:45 with Minute30 gives "… 14:37:00".
            string timeFormat = "yyyy-MM-dd HH:mm:00";
            switch (StartTimeType)
            {
                case LiveStartTimeType.Custom:
                    var time = StartTime;
                    // A custom time already in the past is moved up to now, so the request never
                    // asks for a start time in the past.
                    if (time < now)
                        time = now;
                    return time.ToString(timeFormat);
                case LiveStartTimeType.Now:
                    return now.ToString(timeFormat);
                case LiveStartTimeType.Minute30:
                    return now.AddMinutes(30).ToString(timeFormat);
                case LiveStartTimeType.Minute60:
                    return now.AddMinutes(60).ToString(timeFormat);
                case LiveStartTimeType.Minute5:
                    return now.AddMinutes(5).ToString(timeFormat);
                case LiveStartTimeType.Minute10:
                    return now.AddMinutes(10).ToString(timeFormat);
            }
            // Reached only for a start type not listed above; the empty string is then sent as the
            // start time.
            return string.Empty;
        }
    }
}
