/*
 * Keeps two participant lists in step with an XMPP meeting room and the meeting service: the stage
 * (SpeakUserItems, with the presenter first) and the audience (UserItems). Room events and local
 * actions are not applied directly. They are enqueued as LiveActionType items, and a background
 * loop started by Loaded applies them one at a time under _lockUserOperate, the same lock that
 * guards the server member reload. Who sits on the stage travels in the room subject: local
 * actions publish a new subject, and UpdateSpeak rebuilds both lists when a subject is received.
 * Loaded must run first, since it sets the meeting state, fills the lists, starts the loop and
 * connects. CloseXmpp detaches the handlers, closes the client and stops both the loop and further
 * reconnect attempts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using WelriLix.DataAccess.XMPP;
using WelriLix.Common;
using WelriLix.Common.Common.Meeting;
using WelriLix.Common.Extend;
using WelriLix.Common.Receive;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.Services;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using WelriLix.ViewModels.UserSelectNew;
using CenterMeetingLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;

namespace WelriLix.ViewModels.Meeting.MeetingUser
{
    /// <summary>
    /// Many members dereference _meetingInfo and _videoModel without a check, so they rely on
    /// Loaded having set them first.
    /// </summary>
    public class MeetingUserControlModel : CommonModelBase
    {
        #region 异动相关

        /// <summary>
        /// 人员异动提示
        /// </summary>
        public string PersonInOutHint
        {
            get { return _personInOutHint; }
            set { Set(() => PersonInOutHint, ref _personInOutHint, value); }
        }

        /// <summary>
        /// True while no in/out hint animation is playing. It is read and written under _lockInOut,
        /// and the animation's completion callback sets it back to true.
        /// </summary>
        private bool _isPersionInOutAnimationCompleted = true;

        private object _lockInOut = new object();

        private string _personInOutHint;

        /// <summary>
        /// Pending hint text. ShowPersonInOutMessage takes it and sets it to empty, so the same
        /// text is not shown twice.
        /// </summary>
        private string _lastInOutMessage;

        //人员异动
        private void ShowUserEnterMessage(string userId)
        {
            ShowUserStatusMessage(userId, true);
        }

        private void ShowUserLeaveMessage(string userId)
        {
            ShowUserStatusMessage(userId, false);
        }

        private void ShowUserStatusMessage(string userId, bool isEnter)
        {
        }

        /// <summary>
        /// 弹出人员异动提示
        /// </summary>
        private void ShowPersonInOutMessage()
        {
            string lastMessage = _lastInOutMessage;
            if (string.IsNullOrEmpty(lastMessage))
            {
                return;
            }
            // Only one animation runs at a time. If one is still playing, the method returns
            // without clearing _lastInOutMessage, so the text stays pending.
            lock (_lockInOut)
            {
                if (!_isPersionInOutAnimationCompleted)
                {
                    return;
                }
                PersonInOutHint = lastMessage;
                _isPersionInOutAnimationCompleted = false;
                _lastInOutMessage = string.Empty;
                // The continuation marks the animation finished and calls this method again, so
                // text that arrived during the previous animation is shown next. If no handler is
                // assigned, the flag stays false and every later call returns early.
                ShowPersonInOutAnimation?.Invoke(() =>
                {
                    _isPersionInOutAnimationCompleted = true;
                    ShowPersonInOutMessage();
                });
            }
        }

        /// <summary>
        /// Assigned by the view. It plays the hint animation and must invoke the given callback
        /// when finished; otherwise no further hints appear.
        /// </summary>
        public Action<Action> ShowPersonInOutAnimation;

        #endregion
        #region 排序

        //添加排序队列
        private ConcurrentQueue<KeyValuePair<LiveActionType, object>> _sortQueue = new ConcurrentQueue<KeyValuePair<LiveActionType, object>>();

        /// <summary>
        /// 添加排序队列
        /// </summary>
        /// <param name="type"></param>
        /// <param name="data"></param>
        private void Sort(LiveActionType type, object data)
        {
            // Producers on any thread only enqueue here. All list changes for these actions happen
            // later on the sort loop, in arrival order.
            _sortQueue.Enqueue(new KeyValuePair<LiveActionType, object>(type, data));
        }

        /// <summary>
        /// 开始排序线程
        /// </summary>
        private void StartSort()
        {
            // A fresh queue is created on each start, so any action enqueued before Loaded reaches
            // this point is dropped.
            _sortQueue = new ConcurrentQueue<KeyValuePair<LiveActionType, object>>();
            _sortToken = new System.Threading.CancellationTokenSource();
            // The loop runs until _sortToken is cancelled by CloseXmpp. Reconnect checks the same
            // token and stops reconnecting after a close.
            System.Threading.Tasks.Task.Factory.StartNew(SortThread, _sortToken.Token);
        }

        private System.Threading.CancellationTokenSource _sortToken;

        /// <summary>
        /// 排序线程
        /// </summary>
        private void SortThread()
        {
            // Polls with a 1 ms sleep per pass instead of blocking. Each dequeued action is
            // applied under _lockUserOperate, which UserExpand also holds while reloading members,
            // so the two never change the lists at the same time. An exception is logged and the
            // loop moves on to the next item.
            while (!_sortToken.IsCancellationRequested)
            {
                System.Threading.Thread.Sleep(1);
                try
                {
                    if (!_sortQueue.TryDequeue(out KeyValuePair<LiveActionType, object> item))
                    {
                        continue;
                    }
                    lock (_lockUserOperate)
                    {
                        Sort(item);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("排序功能报错", ex);
                }
            }
        }

        /// <summary>
        /// The payload type depends on the key: a user id string for hand, enter and leave actions;
        /// a List of item models for AddUser; a subject string, possibly null, for SubjectChanged;
        /// and a KeyValuePair of user id and voice flag for SetVoice.
        /// </summary>
        private void Sort(KeyValuePair<LiveActionType, object> param)
        {
            switch (param.Key)
            {
                //举手
                case LiveActionType.HandAsk:
                    int handSpeakIndex;
                    // Hands are looked up only in the audience list. An id that is on the stage
                    // finds nothing, and the action is ignored.
                    MeetingUserItemModel handSpeakItem = GetItemModel((string)param.Value, out handSpeakIndex);
                    if (handSpeakItem == null)
                    {
                        return;
                    }
                    SetUserHandSpeak(handSpeakItem, true);

                    //在普通观众列表中，排序到第一位
                    if (handSpeakIndex == 0)
                    {
                        return;
                    }

                    // A raised hand moves to the top of the audience. For example, an item at
                    // index 5 moves to 0 and items 0 to 4 shift down by one.
                    SyncContextSend(() => UserItems.Move(handSpeakIndex, 0));
                    return;
                //取消举手
                case LiveActionType.HandAskCancel:
                    int cancelHandSpeakIndex;
                    MeetingUserItemModel cancelHandSpeakItem = GetItemModel((string)param.Value, out cancelHandSpeakIndex);
                    if (cancelHandSpeakItem == null)
                    {
                        return;
                    }
                    SetUserHandSpeak(cancelHandSpeakItem, false);
                    // Only the presenter's list is reordered on cancel. Other clients just clear
                    // the flag and leave the item where it is.
                    if (!IsPresenter)
                    {
                        return;
                    }
                    //巡视期，顺序
                    int cancelHandMoveIndex = GetMoveIndex(UserItems, cancelHandSpeakItem,
                        curItem => !curItem.IsHandSpeak || !curItem.IsOnline);

                    // The item moves in front of the first entry that is not an online
                    // hand-raiser, which places it right after the hands still raised. Example:
                    // audience [H1, H2, X, A], where X has just lowered and H1 and H2 are still
                    // raised, gives 2, so X stays at index 2 behind them.
                    SyncContextSend(() => UserItems.Move(cancelHandSpeakIndex, cancelHandMoveIndex));
                    return;
                //添加人员
                case LiveActionType.AddUser:
                    // New items are appended to the end of the audience. Both total counters then
                    // grow by the number of items added.
                    List<MeetingUserItemModel> addItems = param.Value as List<MeetingUserItemModel>;
                    SyncContextSend(() =>
                    {
                        foreach (var item in addItems)
                        {
                            UserItems.Add(item);
                        }
                    });
                    TotalCount += addItems.Count;
                    UserGroupModel.TotalCount += addItems.Count;
                    return;
                //退出
                case LiveActionType.UserLeave:
                    string loginOutUserId = (string)param.Value;
                    UserLeave(loginOutUserId);
                    return;
                //进入
                case LiveActionType.UserEnter:
                    string enterUserId = (string)param.Value;
                    UserEnter(enterUserId);
                    return;
                //更新人员
                case LiveActionType.SubjectChanged:
                    string subject = (string)param.Value;
                    UpdateSpeak(subject);
                    return;
                //更新语音状态
                case LiveActionType.SetVoice:
                    KeyValuePair<string, bool> voiceDataInfo = (KeyValuePair<string, bool>)param.Value;
                    // Voice state is tracked only for stage members. An id that is not on the
                    // stage is ignored.
                    MeetingUserItemModel voiceItem = GetSpeakItemModel(voiceDataInfo.Key, out int _);
                    if (voiceItem == null)
                    {
                        return;
                    }
                    voiceItem.IsVoice = voiceDataInfo.Value;
                    return;
                //添加结束
                case LiveActionType.UserLoadCompleted:
                    // This action is queued after the room's initial enter events, so it runs only
                    // once all of them have been applied.
                    UserAddCompleted();
                    return;
            }
        }

        /// <summary>
        /// Checks the stage first, then the audience. SetUseEnterStatus(false) returning false
        /// means no change, so counters drop only on a real online-to-offline transition.
        /// </summary>
        private void UserLeave(string userId)
        {
            ShowUserLeaveMessage(userId);
            //是否为主席台
            MeetingUserItemModel item = GetSpeakItemModel(userId, out int index);
            if (item != null)
            {
                //设置会议未参加
                if (item.SetUseEnterStatus(false))
                {
                    SetUserHandSpeak(item, false);

                    //计算主席台默认排序
                    int moveIndex = GetMoveIndex(SpeakUserItems, item, curItem => !curItem.IsOnline);
                    // On the stage, the leaver moves in front of the first offline member.
                    // Example: [P, L, A, B(offline)] with L leaving gives 2, so L moves from 1 to
                    // 2. In [P, A, L, B(offline)] the result is also 2, so L stays put.
                    if (moveIndex != index)
                    {
                        SyncContextSend(() => SpeakUserItems.Move(index, moveIndex));
                    }
                    // A stage member lowers only OnlineCount. The audience group's own counter is
                    // left unchanged.
                    OnlineCount--;
                }
                return;

            }
            //是否为普通观众
            item = GetItemModel(userId, out index);
            //设置会议未参加
            if (item != null && item.SetUseEnterStatus(false))
            {
                SetUserHandSpeak(item, false);

                //计算普通观众默认排序
                int moveIndex = GetMoveIndex(UserItems, item, curItem => !curItem.IsOnline);

                // Unlike the stage branch, the move is issued even when the position is unchanged.
                SyncContextSend(() => UserItems.Move(index, moveIndex));

                OnlineCount--;
                UserGroupModel.OnlineCount--;
            }
        }

        /// <summary>
        /// A known stage or audience member is marked online and re-sorted. Counters rise only when
        /// SetUseEnterStatus reports a real change.
        /// </summary>
        private void UserEnter(string userId)
        {
            ShowUserEnterMessage(userId);
            //是否为主席台
            MeetingUserItemModel item = GetSpeakItemModel(userId, out int index);
            if (item != null)
            {
                if (!item.SetUseEnterStatus(true))
                {
                    return;
                }
                SortOnlineInSpeakerItems(item, index);
                OnlineCount++;
                return;
            }
            //是否为普通观众
            item = GetItemModel(userId, out index);
            if (item != null)
            {
                if (!item.SetUseEnterStatus(true))
                {
                    return;
                }
                SortOnlineInUserItems(item, index);
                OnlineCount++;
                UserGroupModel.OnlineCount++;
                return;
            }
            //新会议用户
            if (!_isPresenter)
            {
                // A presenter ignores ids found in neither list. Other clients create an audience
                // item, using profile data when UserProxy knows the user, and requeue the same
                // enter action. The next pass then finds the item and marks it online through the
                // audience branch.
                User userInfo = UserProxy.Instance.GetUserBy(userId);
                if (userInfo != null)
                {
                    item = MeetingUserExtensions.CreateMeetingUserItemModel(this, userInfo.GetId(), userInfo.GetName(),
                        userInfo.Gender, userInfo.HeadUrl, false);
                }
                else
                {
                    item = MeetingUserExtensions.CreateMeetingUserItemModel(this, userId, null,
                        null, null, false);
                }

                SyncContextSend(() => UserItems.Add(item));
                Sort(LiveActionType.UserEnter, userId);
            }
        }

        //计算（添加）在线状态后的人员排序：主席台
        private void SortOnlineInSpeakerItems(MeetingUserItemModel item, int curIndex)
        {
            // Target positions: the local user always goes to 0. The presenter goes to 1 when the
            // local user is on stage (_isSpeaker) and therefore holds 0, and to 0 otherwise.
            // Anyone else goes in front of the first offline member. In that last branch the item
            // is never the local user, so the id clause in the predicate holds for every
            // candidate.
            int moveIndex = -1;
            //当前用户
            if (item.GetId() == UserProxy.Instance.CurrentUserNo)
            {
                moveIndex = 0;
            }
            //主持人
            else if (item.IsPresenter)
            {
                moveIndex = _isSpeaker ? 1 : 0;
            }
            //主席台其他人员
            else
            {
                //只需要比离线人员，主持人和当前人员有主席台排序自己会排到前面
                //但非主持人需要注意对比当前用户，因为主持人存在与主席台且可能排序在前面
                moveIndex = GetMoveIndex(SpeakUserItems, item, 
                    curItem => !curItem.IsOnline && item.GetId() != UserProxy.Instance.CurrentUserNo);
            }
            if (moveIndex == curIndex)
            {
                return;
            }
            SyncContextSend(() => SpeakUserItems.Move(curIndex, moveIndex));
        }

        /// <summary>
        /// Returns the position item should take once it is removed from items, which is the index
        /// ObservableCollection.Move expects. It counts every other element and stops at the first
        /// one for which func is true. Example: [A, B, X, C(offline), D] for X with an offline test
        /// gives 2 (A=0, B=1, X skipped, C=2). If func is never true, the result is the count of
        /// the other elements, which is the end position.
        /// </summary>
        private int GetMoveIndex(IEnumerable<MeetingUserItemModel> items, MeetingUserItemModel item,
            Func<MeetingUserItemModel, bool> func)
        {
            int moveIndex = -1;
            foreach (MeetingUserItemModel curItem in items)
            {
                //断字段
                if (item.Equals(curItem))
                {
                    continue;
                }
                moveIndex++;
                //判断当前结点是否为插入节点前的节点
                if (func(curItem))
                {
                    return moveIndex;
                }
            }
            moveIndex++;
            return moveIndex;
        }

        //计算（添加）在线状态后的人员排序：普通观众
        private void SortOnlineInUserItems(MeetingUserItemModel item, int curIndex)
        {
            // Audience version of the online sort: the local user goes first, and anyone else goes
            // in front of the first offline audience member.
            int moveIndex = -1;
            //当前用户
            if (item.GetId() == UserProxy.Instance.CurrentUserNo)
            {
                moveIndex = 0;
            }
            //其他用户
            else
            {
                //只需要比离线人员，主持人和当前人员有主席台排序自己会排到前面
                //但非主持人需要注意对比当前用户，因为主持人存在与主席台且可能排序在前面
                moveIndex = GetMoveIndex(UserItems, item,
                    curItem => !curItem.IsOnline && item.GetId() != UserProxy.Instance.CurrentUserNo);
            }
            if (moveIndex == curIndex)
            {
                return;
            }
            SyncContextSend(() => UserItems.Move(curIndex, moveIndex));
        }
        #endregion

        #region 属性

        /// <summary>
        /// SetUserSpeak switches an item between these two group models. The audience group keeps
        /// its own online and total counters, separate from OnlineCount and TotalCount.
        /// </summary>
        public MeetingUserItemGroupModel SpeakGroupModel { get; set; } = new MeetingUserItemGroupModel(true);

        public MeetingUserItemGroupModel UserGroupModel { get; set; } = new MeetingUserItemGroupModel(false);

        /// <summary>
        /// Guards list changes made by the sort loop and by UserExpand's member reload.
        /// </summary>
        private object _lockUserOperate = new object();

        /// <summary>
        /// Stage list. LoadPresenterItem adds the presenter here first.
        /// </summary>
        public ObservableCollection<MeetingUserItemModel> SpeakUserItems { get; } = new ObservableCollection<MeetingUserItemModel>();

        public ObservableCollection<MeetingUserItemModel> UserItems { get; } = new ObservableCollection<MeetingUserItemModel>();

        private MeetingInfo _meetingInfo;

        /// <summary>
        /// The presenter's local user number, converted from the meeting's third-party number.
        /// Private requests are addressed to it, and it is excluded from member loads, stage
        /// updates and added users.
        /// </summary>
        private string _presenterId;

        private int _onlineCount;

        /// <summary>
        /// Online count across the stage and the audience. Loaded resets it to 0, and enter and
        /// leave handling then change it one step at a time.
        /// </summary>
        public int OnlineCount
        {
            get => _onlineCount;
            set { Set(() => OnlineCount, ref _onlineCount, value); }
        }

        private int _totalCount;

        public int TotalCount
        {
            get => _totalCount;
            set { Set(() => TotalCount, ref _totalCount, value); }
        }

        private bool _isPresenter;

        public bool IsPresenter
        {
            get { return _isPresenter; }
            set { Set(() => IsPresenter, ref _isPresenter, value); }
        }

        private VideoMeetingVModel _videoModel;

        /// <summary>
        /// True when the local user may speak. SetPresenter sets it from the presenter flag, and
        /// SetSelfSpeakStatus sets it from the received stage list.
        /// </summary>
        private bool _isSpeaker;

        private bool _isMeetingRun;

        public bool IsMeetingRun
        {
            get { return _isMeetingRun; }
            set { Set(() => IsMeetingRun, ref _isMeetingRun, value); }
        }

        private bool _isExpandUser;

        public bool IsExpandUser
        {
            get => _isExpandUser;
            set => Set(() => IsExpandUser, ref _isExpandUser, value);
        }

        private bool _isLoadingUser;

        public bool IsLoadingUser
        {
            get => _isLoadingUser;
            set => Set(() => IsLoadingUser, ref _isLoadingUser, value);
        }

        private bool _isLoadedServerUser;

        /// <summary>
        /// Setting this also updates search on the audience group, so search becomes available only
        /// once the full member list is loaded.
        /// </summary>
        public bool IsLoadedServerUser
        {
            get => _isLoadedServerUser;
            set
            {
                Set(() => IsLoadedServerUser, ref _isLoadedServerUser, value);
                SetCanSearch(value);
            }
        }

        public ICommand AddUserCommand { get; set; }

        public ICommand UserExpandCommand { get; set; }

        /// <summary>
        /// Creates the commands and gives the audience group the live UserItems collection.
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            //人员新增命令
            AddUserCommand = new RelayCommand(StartAddUser);
            UserGroupModel.SetUserItems(UserItems);
            UserExpandCommand = new RelayCommand(UserExpand);
        }

        /// <summary>
        /// 视频会议着陆成功
        /// </summary>
        /// <param name="meetingInfo"></param>
        /// <param name="videoModel"></param>
        /// <param name="isPresenter"></param>
        public void Loaded(MeetingInfo meetingInfo, VideoMeetingVModel videoModel, bool isPresenter)
        {
            // _videoModel is stored even when meetingInfo is null. In that case nothing else is
            // initialised and the sort loop is not started.
            _videoModel = videoModel;
            if (meetingInfo == null)
            {
                return;
            }
            _meetingInfo = meetingInfo;

            // The load-time status is kept in _loadedMeetingStatus so that LoginSuccess can
            // compare it with the running state after the XMPP login.
            IsMeetingRun = meetingInfo.Status == MeetingStatus.Running;
            _loadedMeetingStatus = meetingInfo.Status;

            // The presenter item must exist before LoadUserItems runs, because LoadUserItems
            // removes it from its stage copy by _presenterId. Only the presenter loads members
            // immediately; other users load them through UserExpand.
            SetPresenter(isPresenter);
            LoadPresenterItem();
            if (IsPresenter)
            {
                LoadUserItems(_meetingInfo.Members);
            }

            StartSort();
            // The audience total excludes the presenter. For example, MemberCount 10 gives
            // TotalCount 10 and an audience total of 9. Online counts start at 0 and grow as the
            // room reports users entering.
            TotalCount = _meetingInfo.MemberCount.GetValueOrDefault();
            UserGroupModel.OnlineCount = 0;
            UserGroupModel.TotalCount = TotalCount - 1;
            OnlineCount = 0;
            // Connecting last means room events are enqueued only after the sort loop exists.
            LoginCenterIm();
        }

        /// <summary>
        /// Besides toggling search, this registers a callback that expands the user list whenever a
        /// non-empty search string is entered.
        /// </summary>
        private void SetCanSearch(bool canSearch)
        {
            if (UserGroupModel == null)
            {
                return;
            }
            UserGroupModel.CanSearch = canSearch;
            UserGroupModel.UseStartSearch(str =>
            {
                if (string.IsNullOrEmpty(str))
                {
                    return;
                }
                IsExpandUser = true;
            });
        }

        /// <summary>
        /// 设置开始离开属性
        /// </summary>
        /// <param name="isPresenter"></param>
        private void SetPresenter(bool isPresenter)
        {
            // The presenter starts expanded and counted as loaded, because Loaded fills its list
            // from meetingInfo.Members. Others start collapsed and load through UserExpand.
            IsPresenter = isPresenter;
            _isSpeaker = isPresenter;
            IsExpandUser = isPresenter;
            IsLoadedServerUser = isPresenter;
        }

        //主持人固定在前置
        private void LoadPresenterItem()
        {
            // The presenter item is built from the meeting record, not from the member list.
            MeetingUserItemModel presenterItem = MeetingUserExtensions.CreateMeetingUserItemModel(this,
                UserProxy.GetUserNoFromThirdNo(_meetingInfo.Presenter), _meetingInfo.PresenterName,
                _meetingInfo.PresenterGender, null, true);
            _presenterId = presenterItem.GetId();
            SyncContextSend(() => SpeakUserItems.Add(presenterItem));
        }

        /// <summary>
        /// 加载人员
        /// </summary>
        /// <param name="members">人员信息</param>
        private void LoadUserItems(IEnumerable<MeetingMemberInfo> members)
        {
            // Reconciles members with both lists. Working copies let each existing item match at
            // most once: a matched item gets its name and gender refreshed and is removed from its
            // copy. Only members matched nowhere become new audience items, and items left
            // unmatched stay in the collections unchanged.
            int index = -1;

            MeetingUserItemModel findItem = null;

            //旧主席台列表复制出来一份
            List<MeetingUserItemModel> oldSpeakItems = SpeakUserItems.ToList();
            // The presenter is taken out of the stage copy so that members are never matched
            // against it.
            index = oldSpeakItems.FindIndex(it => it.GetId() == _presenterId, out findItem);
            if (index >= 0)
            {
                oldSpeakItems.RemoveAt(index);
            }


            //旧普通观众列表复制出来一份
            List<MeetingUserItemModel> oldUserItems = UserItems.ToList();

            List<MeetingUserItemModel> addUserItems= new List<MeetingUserItemModel>(members.Count());

            MeetingUserItemModel currentItem = null;

            //循环列表计算
            //包含新增、旧人员到主席台
            //包含新增、旧人员到普通观众
            foreach (MeetingMemberInfo info in members)
            {
                // Members carry third-party numbers while items use local user numbers, so each id
                // is converted before matching.
                string userId = UserProxy.GetUserNoFromThirdNo(info.GetId());
                //旧主席台计算
                if (oldSpeakItems.Any())
                {
                    index =
                        oldSpeakItems.FindIndex(it => it.GetId() == userId, out findItem);
                    if (index >= 0)
                    {
                        findItem.UpdateUser(info.UserName, info.Gender);
                        oldSpeakItems.RemoveAt(index);
                        continue;
                    }
                }

                //普通观众新增人员有可能是主席台的人
                if (oldUserItems.Any())
                {
                    index =
                        oldUserItems.FindIndex(it => it.GetId() == userId, out findItem);
                    if (index >= 0)
                    {
                        findItem.UpdateUser(info.UserName, info.Gender);
                        oldUserItems.RemoveAt(index);
                        continue;
                    }
                }

                //剩余的是新人员，创建添加至新人员列表
                MeetingUserItemModel item = MeetingUserExtensions.CreateMeetingUserItemModel(this, userId,
                    info.GetName(), info.Gender, null, false);
                // On a non-presenter client, the local user's new item is placed first among the
                // new items. The presenter's own entry is already on the stage.
                if (currentItem == null && !IsPresenter&& item.GetId() == UserProxy.Instance.CurrentUserNo)
                {
                    currentItem = item;
                    addUserItems.Insert(0, item);
                }
                else
                {
                    addUserItems.Add(item);
                }
            }

            if (addUserItems.Any())
            {
                SyncContextSend(() =>
                {
                    // All new items are added in one SyncContextSend call. Counters are not
                    // touched here, because the totals come from MemberCount.
                    addUserItems.ForEach(UserItems.Add);
                });
            }
        }

        #endregion

        #region 人员

        /// <summary>
        /// 获取主持人是否在线
        /// </summary>
        /// <returns></returns>
        public bool GetPresenterIsOnline()
        {
            // Returns false when the presenter item is missing from the stage as well as when it
            // is offline.
            return GetSpeakItemModel(_presenterId, out _)?.IsOnline ?? false;
        }

        /// <summary>
        /// 加载服务器成功的标识和最后的会议状态，服务器没有记录用于显示点击展开正在加载中
        /// </summary>
        private MeetingStatus? _loadedMeetingStatus;

        /// <summary>
        /// 获取服务器记录，走后台
        /// </summary>
        private void UserExpand()
        {
            //已加载后就不再加载
            if (IsLoadedServerUser)
            {
                return;
            }
            //加载中不再加载
            if (IsLoadingUser)
            {
                return;
            }
            // Loads members in the background, never twice at the same time and never again after
            // a success. The load counts as failed when fewer than MemberCount − 1 members come
            // back. Example: MemberCount 10 with 8 returned fails, since 8 < 9. The list then
            // collapses, so a later expand tries again.
            IsLoadingUser = true;
            Task.Factory
                .StartNew(() =>
                {
                    List<MeetingMemberInfo> members =
                        MeetingExtension.GetMeetingMembers(_meetingInfo.MeetingId).ToList();
                    int count = members.Count;
                    if (count < (_meetingInfo.MemberCount - 1).GetValueOrDefault())
                    {
                        LogHelper.Info(string.Format("获取视频会议人员失败！,总视频会议参会人数：{0},获接口获取参会人员人数：{1}",
                            _meetingInfo.MemberCount - 1, members.Count));
                        return false;
                    }
                    _meetingInfo.Members = members;
                    // Holds the sort loop's lock so the reload does not interleave with queued
                    // list changes.
                    lock (_lockUserOperate)
                    {
                        LoadUserItems(members);
                    }
                    return true;
                })
                .ContinueWith(task =>
                {
                    // Because && short-circuits, Result is read only when the task did not fault.
                    IsLoadedServerUser = !task.IsFaulted && task.Result;
                    if (!IsLoadedServerUser)
                    {
                        IsExpandUser = false;
                    }
                    IsLoadingUser = false;
                });
        }


        /// <summary>
        /// 从所有人中获取指定用户操作model
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private MeetingUserItemModel GetItemModel(string userId, out int index)
        {
            return GetItemModel(UserItems, userId, out index);
        }

        private MeetingUserItemModel GetSpeakItemModel(string userId, out int index)
        {
            return GetItemModel(SpeakUserItems, userId, out index);
        }

        /// <summary>
        /// Linear search by id. index is the position of the first match, or -1 with a null result
        /// when there is none.
        /// </summary>
        private MeetingUserItemModel GetItemModel(IEnumerable<MeetingUserItemModel> items, string userId, out int index)
        {
            index = -1;
            foreach (MeetingUserItemModel item in items)
            {
                index++;
                if (item.GetId() != userId)
                {
                    continue;
                }

                return item;
            }
            index = -1;
            return null;
        }

        #endregion

        #region 上下台

        /// <summary>
        /// 收到停止发言信令广播
        /// </summary>
        /// <param name="id"></param>
        public void ReceiveStopSpeak(string id)
        {
            // Publishes a subject without the given id. The stage itself changes only when the
            // resulting subject update reaches UpdateSpeak.
            List<MeetingUserItemModel> speaks = GetSpeaks().ToList();
            speaks.RemoveAll(item => item.GetId() == id);
            string subject = MeetingUserExtensions.GetSubject(speaks);
            XmppExtensions.UpdateSubject(_xmppClient, subject); ;
        }
        
        /// <summary>
        /// 强制停止发言
        /// </summary>
        /// <param name="id"></param>
        public void ForceStopSpeak(IGetId id)
        {
            ForceStopSpeak(id.GetId());
        }

        /// <summary>
        /// 强制停止发言
        /// </summary>
        /// <param name="id"></param>
        public void ForceStopSpeak(string id)
        {
            // Does the same subject update as ReceiveStopSpeak, then sends that user a private
            // force-stop message.
            List<MeetingUserItemModel> speaks = GetSpeaks().ToList();
            speaks.RemoveAll(item => item.GetId() == id);
            string subject = MeetingUserExtensions.GetSubject(speaks);
            XmppExtensions.UpdateSubject(_xmppClient, subject);

            //发送信令
            string message = MeetingUserExtensions.GetForceStopSpeakMessage(_meetingInfo.MeetingId);
            XmppExtensions.SendPrivateMessage(_xmppClient, message, id);
        }

        /// <summary>
        /// 收到强制停止发言通知
        /// </summary>
        public void ReceiveForceStopSpeak()
        {
            _videoModel.BubbleText("您已被主持人移至观众席");
        }

        /// <summary>
        /// 我主动停止发言
        /// </summary>
        public void StopSpeak()
        {
            ReceiveStopSpeak(UserProxy.Instance.CurrentUserNo);
        }

        /// <summary>
        /// Iterates over a snapshot, so callers can enumerate while the stage collection changes.
        /// </summary>
        private IEnumerable<MeetingUserItemModel> GetSpeaks()
        {
            foreach (var item in SpeakUserItems.ToList())
            {
                yield return item;
            }
        }

        /// <summary>
        /// 邀请上台
        /// </summary>
        /// <param name="item"></param>
        public void InviteSpeak(MeetingUserItemModel item)
        {
            // Inviting requires a running meeting. Before the start a dialog explains why; any
            // other non-running state returns silently.
            if (!IsMeetingRun)
            {
                if (_meetingInfo.Status == MeetingStatus.NoStart)
                {
                    ShowDialog("会议未开始，无法邀请上台");
                }
                return;
            }
            InviteSpeakStart(item);
        }

        public void InviteSpeakStart(MeetingUserItemModel item)
        {

            List<MeetingUserItemModel> speaks = GetSpeaks().ToList();
            // The presenter is in SpeakUserItems, so the limit counts the presenter too. With a
            // limit of 3, the presenter plus two speakers already blocks a third.
            if (speaks.Count >= _maxSpeakCount)
            {
                ShowDialog($"主席台已超过{_maxSpeakCount}人，无法再邀请更多观众上台发言了");
                return;
            }
            // The invited user is added to the published subject at once, without waiting for any
            // reply.
            speaks.Add(item);
            string subject = MeetingUserExtensions.GetSubject(speaks);
            XmppExtensions.UpdateSubject(_xmppClient, subject);

            //发送信令
            string message = MeetingUserExtensions.GetInviteSpeakMessage(_meetingInfo.MeetingId);
            XmppExtensions.SendPrivateMessage(_xmppClient, message, item.GetId());
        }

        /// <summary>
        /// 收到邀请上台通知
        /// </summary>
        public void ReceiveInviteSpeak()
        {
            _videoModel.BubbleText("主持人已邀请您上主席台，您可以发言了");
        }

        /// <summary>
        /// 申请上台
        /// </summary>
        public void HandSpeak()
        {
            // The request goes only to the presenter. The local list is updated through the queue
            // in the same way as a received request.
            string message = MeetingUserExtensions.GetHandSpeakMessage(_meetingInfo.MeetingId);
            XmppExtensions.SendPrivateMessage(_xmppClient, message, _presenterId);
            Sort(LiveActionType.HandAsk, UserProxy.Instance.CurrentUserNo);
        }

        /// <summary>
        /// 收到选起申请通知
        /// </summary>
        /// <param name="userId"></param>
        private void ReceiveHandSpeak(string userId)
        {
            // Only the presenter acts on raise requests from others.
            if (!IsPresenter)
            {
                return;
            }
            Sort(LiveActionType.HandAsk, userId);
        }

        /// <summary>
        /// 同意上台
        /// </summary>
        /// <param name="item"></param>
        public void AgreeSpeak(MeetingUserItemModel item)
        {
            // Same stage limit and subject update as InviteSpeakStart; only the private message
            // differs.
            List<MeetingUserItemModel> speaks = GetSpeaks().ToList();
            if (speaks.Count >= _maxSpeakCount)
            {
                ShowDialog($"主席台已超过{_maxSpeakCount}人，无法再同意更多观众上台发言了");
                return;
            }
            speaks.Add(item);
            string subject = MeetingUserExtensions.GetSubject(speaks);
            XmppExtensions.UpdateSubject(_xmppClient, subject);

            //发送信令
            string message = MeetingUserExtensions.GetAgreeSpeakMessage(_meetingInfo.MeetingId);
            XmppExtensions.SendPrivateMessage(_xmppClient, message, item.GetId());
        }

        //自己被同意发言
        public void ReceiveAgreeSpeak()
        {
            _videoModel.BubbleText("您已上主席台，可以发言了");
        }

        /// <summary>
        /// 取消申请
        /// </summary>
        public void CancelHandSpeak()
        {
            // Mirrors HandSpeak: it notifies the presenter and lowers the local hand through the
            // queue.
            string message = MeetingUserExtensions.GetCancelHandSpeakMessage(_meetingInfo.MeetingId);
            XmppExtensions.SendPrivateMessage(_xmppClient, message, _presenterId);
            Sort(LiveActionType.HandAskCancel, UserProxy.Instance.CurrentUserNo);
        }
        
        private void ReceiveCancelHandSpeak(string userId)
        {
            if (!IsPresenter)
            {
                return;
            }
            Sort(LiveActionType.HandAskCancel, userId);
        }

        #endregion

        #region 添加人员

        /// <summary>
        /// Maximum stage size, presenter included.
        /// </summary>
        private int _maxSpeakCount = 3;

        public void StartAddUser()
        {
            // Key is false when the selection was not confirmed, and nothing is added.
            KeyValuePair<bool, IEnumerable<PropertyNodeItem>> addUsersResult = UserSelectExtension.SelectUsers_Meeting(null);
            if (!addUsersResult.Key)
            {
                return;
            }

            List<User> users = addUsersResult.Value.Select(m => m.User).ToList();
            AddUser(users);
        }

        /// <summary>
        /// 添加人员
        /// </summary>
        /// <param name="users"></param>
        public void AddUser(IEnumerable<User> users)
        {
            // addUserIds only decides whether anyone besides the presenter was chosen. The ids
            // actually added come from Except over both lists, which also drops the presenter,
            // since the presenter's item is on the stage.
            string[] userIds = users.Select(m => m.GetId()).ToArray();
            //添加人员不能包含主持人
            List<string> addUserIds = userIds.ToList();
            addUserIds.Remove(_presenterId);
            if (!addUserIds.Any())
            {
                return;
            }

            List<MeetingUserItemModel> speakItems = SpeakUserItems.ToList();
            List<MeetingUserItemModel> userItems = UserItems.ToList();

            // Once the new ids are appended, curUserIds is the full member list, and the service
            // receives all of it rather than just the additions.
            List<string> curUserIds = speakItems.Concat(userItems).Select(m => m.GetId()).ToList();

            List<string> addUserIdsed = userIds.Except(curUserIds).ToList();

            foreach (string userId in addUserIdsed)
            {
                curUserIds.Add(userId);
            }

            //调用后台服务
            Task.Factory.StartNew(() =>
            {
                MeetingService service = SimpleIoc.Default.GetInstance<MeetingService>();
                List<string> service_thridIds = curUserIds.Select(UserProxy.GetThirdUserNo).ToList();
                //移除主持人
                service_thridIds.Remove(_meetingInfo.Presenter);
                return service.UpdateMeetingUsers(_meetingInfo.MeetingId, service_thridIds);
            }).ContinueWith(task =>
            {
                // On failure no message is sent, and the local lists stay unchanged.
                if (task.IsFaulted || !task.Result)
                {
                    LogHelper.WriteLog("添加人员失败", task.Exception);
                    ShowDialog("添加人员失败");
                    return;
                }
                //发送信令
                List<User> bubbleUsers = new List<User>();
                // Builds the broadcast list in selection order, with one User per newly added id.
                // Users who were already members are skipped, and a repeated id is used only once.
                List<string> checkUsers = addUserIdsed.ToList();
                foreach (var user in users)
                {
                    if (!checkUsers.Any())
                    {
                        break;
                    }
                    var index = checkUsers.IndexOf(user.GetId());
                    if (index >= 0)
                    {
                        bubbleUsers.Add(user);
                        checkUsers.RemoveAt(index);
                    }
                }
                string message = MeetingUserExtensions.GetAddUserMessage(_meetingInfo.MeetingId, bubbleUsers);
                XmppExtensions.SendMessage(_xmppClient, message);
                
                //添加信令成功后调用开始会议服务
                if (IsMeetingRun)
                {
                    // When the meeting is running, the new ids also receive the start-meeting
                    // message that StartMeeting sends to members.
                    MeetingUserExtensions.SendStartMeetingMessage(_meetingInfo, addUserIdsed);
                }
            });
        }

        /// <summary>
        /// 接收添加人员通知
        /// </summary>
        /// <param name="userIds"></param>
        public void ReceiveAddUser(IEnumerable<string> userIds)
        {
            // Ids that UserProxy cannot resolve are skipped. If none resolve, nothing is queued.
            if (userIds == null)
            {
                return;
            }
            List<MeetingUserItemModel> models = new List<MeetingUserItemModel>();
            foreach (string userId in userIds)
            {
                User user = UserProxy.Instance.GetUserBy(userId);
                if (user == null)
                {
                    continue;
                }
                MeetingUserItemModel item = MeetingUserExtensions.CreateMeetingUserItemModel(this, user.GetId(), user.GetName(),
                    user.Gender, user.HeadUrl, false);
                models.Add(item);

            }
            if (!models.Any())
            {
                return;
            }
            Sort(LiveActionType.AddUser, models);
        }

        /// <summary>
        /// Used when the add message carries full user entries, so items are built without looking
        /// users up.
        /// </summary>
        public void ReceiveAddUser(IEnumerable<MeetingAddUserInfo> users)
        {
            List<MeetingUserItemModel> models = new List<MeetingUserItemModel>();
            foreach (MeetingAddUserInfo info in users)
            {
                MeetingUserItemModel item = MeetingUserExtensions.CreateMeetingUserItemModel(this, info.GetId(), info.GetName(), info.Gender, info.HeadUrl, false);
                models.Add(item);
            }
            Sort(LiveActionType.AddUser, models);
        }

        #endregion

        #region 开始/结束会议

        /// <summary>
        /// 开始会议
        /// </summary>
        public void StartMeeting(Action<bool> startResult)
        {
            // Both lists come from one snapshot. userList holds the local ids of everyone except
            // the presenter and receives the start message. onlineUserList holds the third-party
            // numbers of online users, including the presenter when online, and goes to the
            // service.
            List<MeetingUserItemModel> speakItems = SpeakUserItems.ToList();
            List<MeetingUserItemModel> userItems = UserItems.ToList();

            var items = speakItems.Concat(userItems);
            List<string> userList = items.Where(item => !item.IsPresenter)
                .Select(item => item.GetId())
                .ToList();

            List<string> onlineUserList = items.Where(item => item.IsOnline)
                .Select(item => UserProxy.GetThirdUserNo(item.GetId()))
                .ToList();


            Task.Factory.StartNew(() => SimpleIoc.Default
                    .GetInstance<MeetingService>()
                    .StartMeeting(_meetingInfo.MeetingId,
                        onlineUserList))
                .ContinueWith(task =>
                {
                    // On failure the callback gets false directly. On success, the start message
                    // is sent first, the callback runs through BeginInvoke, and only then is the
                    // centre meeting started and IsMeetingRun set.
                    if (task.IsFaulted || !task.Result)
                    {
                        LogHelper.WriteLog("开始会议失败", task.Exception);
                        startResult?.Invoke(false);
                        return;
                    }
                    MeetingUserExtensions.SendStartMeetingMessage(_meetingInfo, userList);
                    startResult?.BeginInvoke(true, null, null);
                    MeetingExtension.StartCenterMeeting(_meetingInfo.MeetingId);
                    IsMeetingRun = true;
                });
        }

        /// <summary>
        /// 结束会议
        /// </summary>
        public void StopMeeting()
        {
            // The end message is broadcast before the service call. StopCenterMeeting runs whether
            // or not the service call succeeds.
            string message = MeetingUserExtensions.GetEndMeetingMessage(_meetingInfo.MeetingId);
            XmppExtensions.SendMessage(_xmppClient, message);
            LogHelper.WriteLog("发送结束会议messenger消息：" + message);
            Task.Factory.StartNew(() => SimpleIoc.Default
                    .GetInstance<MeetingService>()
                    .EndMeeting(_meetingInfo.MeetingId))
                .ContinueWith(task =>
                {
                    if (task.IsFaulted || !task.Result)
                    {
                        LogHelper.WriteLog("结束会议失败", task.Exception);
                    }
                    MeetingExtension.StopCenterMeeting(_meetingInfo.MeetingId);
                });
        }

        public void ReceiveEndMeeting()
        {
            LogHelper.WriteLog("接收到结束视频会议message消息");
            _videoModel.ReceiveStopMeeting();

        }

        #endregion

        #region 语音

        /// <summary>
        /// 设置人员声音开关
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="isVoice"></param>
        public void SetUserVoice(string userId, bool isVoice)
        {
            // Queued rather than applied, so voice changes stay ordered with stage moves.
            Sort(LiveActionType.SetVoice, new KeyValuePair<string, bool>(userId, isVoice));
        }

        //主动设置声音状态消息
        public void ChangeVoideStatus(IGetId id, bool isVoice)
        {
            // The remote audio is muted when isVoice is false.
            _videoModel.MuteRemoteAudioByUserId(id.GetId(), !isVoice);
        }

        #endregion

        #region 账号

        /// <summary>
        /// 从ios移交会议服务器才算进入会议，以此为准，需掉对登录接口（用于签到）
        /// 登录时为未开始状态，xmpp连接成功后为进行中状态，才调用登录
        /// </summary>
        private bool _isRunEnterMeetingInterface;

        /// <summary>
        /// Runs after every successful login but calls EnterMeeting at most once. It does so only
        /// when the meeting was not started at load time and is running now.
        /// </summary>
        private void LoginSuccess()
        {
            if (_isRunEnterMeetingInterface)
            {
                return;
            }
            if (_loadedMeetingStatus != MeetingStatus.NoStart || !IsMeetingRun)
            {
                return;
            }
            _isRunEnterMeetingInterface = true;
            Task.Factory.StartNew(() =>
            {
                LogHelper.Info(
                    "调用进入会议接口，用于用户签到：进入会议时会议状态是未开始，xmpp连接成功后，当前状态为进行中，那么就调用一次进入会议接口");
                SimpleIoc.Default.GetInstance<MeetingService>().EnterMeeting(_meetingInfo.MeetingId);
            });
        }

        #endregion

        #region 云端IM

        public string RoomNo
        {
            get { return _meetingInfo.RoomNo; }
        }

        public string MeetingId => _meetingInfo.MeetingId;

        private CenterMeetingLibrary.XmppClient _xmppClient;

        private MeetingChatMessage _chatMessage;

        /// <summary>
        /// Invoked with each newly created client, including those created on reconnect.
        /// </summary>
        public Action<CenterMeetingLibrary.XmppClient> InitCenterXmppCompleted;

        /// <summary>
        /// 设置聊天消息
        /// </summary>
        /// <param name="chatMessage"></param>
        public void SetChatMessage(MeetingChatMessage chatMessage)
        {
            _chatMessage = chatMessage;
            // The chat model reports each displayed message back through ShowChatMessage.
            _chatMessage.ShowChatMessageAction = ShowChatMessage;
        }

        /// <summary>
        /// Set on the first successful login. After that, a server connection error triggers a
        /// reconnect instead of the error screen.
        /// </summary>
        private bool _isLoginCompleted;

        /// <summary>
        /// Set once the room's initial user list has been applied.
        /// </summary>
        private bool _addUserCompleted;

        /// <summary>
        /// 云端连接（初始化，连接成功）
        /// </summary>
        public void LoginCenterIm()
        {
            // A new client is created on every call; this is how Reconnect gets a fresh connection
            // after DisponseXmpp has detached the old one's handlers. The unlock handler is
            // attached after Login is called.
            _xmppClient = CenterMeetingConnection.CreateXmppClient(RoomNo);
            _xmppClient.OnLoginResult += XmppClientOnOnLoginResult;
            _xmppClient.OnAddUser += XmppClientOnOnAddUser;
            _xmppClient.OnAddUserCompleted += XmppClientOnOnAddUserCompleted;
            _xmppClient.OnMessage += XmppClientOnOnMessage;
            _xmppClient.OnRemoveUser += XmppClientOnOnRemoveUser;
            _xmppClient.OnUpdateSubject += XmppClientOnOnUpdateSubject;
            _xmppClient.Login(MyXmppObject.RegisterUser.UserName,
                MyXmppObject.RegisterUser.PassWord);
            _xmppClient.OnUnlockCreateRoomPrivious += XmppClientOnOnUnlockCreateRoomPrivious;
            InitCenterXmppCompleted?.Invoke(_xmppClient);
        }

        /// <summary>
        /// 新建房间是通知出来
        /// </summary>
        private void XmppClientOnOnUnlockCreateRoomPrivious()
        {
            // When the room is newly created, a subject built from no speakers is published.
            string subject = MeetingUserExtensions.GetSubject(null);
            XmppExtensions.UpdateSubject(_xmppClient, subject);
        }

        /// <summary>
        /// 主持人发送主席台名单
        /// </summary>
        /// <param name="subject"></param>
        private void UpdateSpeak(string subject)
        {
            // The presenter is dropped from the parsed speakers before the local speak flag is
            // updated. Three passes follow: unlisted stage members move to the audience, listed
            // audience members move to the stage, and listed ids found in neither list become new
            // stage items.
            List<MeetingAddUserInfo> speaks = MeetingUserExtensions.GetSpeakIds(subject).ToList();
            speaks.RemoveAll(item => item.GetId() == _presenterId);
            SetSelfSpeakStatus(speaks.Select(m => m.GetId()));

            //判断每个人是否为主席台人员，进行调换显示区域
            List<MeetingUserItemModel> curSpeakItems = SpeakUserItems.ToList();
            List<MeetingUserItemModel> curUserItems = UserItems.ToList();


            MeetingAddUserInfo keyItem = null;

            //判断是否有现主席台人员多余，需要移除到观众区域显示的
            int index = -1;
            foreach (MeetingUserItemModel item in curSpeakItems)
            {
                if (item.IsPresenter)
                {
                    continue;
                }
                // A listed member who is already on stage is removed from speaks, so later passes
                // handle only the remaining ids.
                index = speaks.FindIndex(m => m.GetId() == item.GetId());
                //人员已存在，不需要处理
                if (index >= 0)
                {
                    //移除知道的人员
                    speaks.RemoveAt(index);
                    continue;
                }

                //计算新的普通人员观众显示位置
                int insertIndex = -1;
                // Demotion positions: the local user goes first; an online user goes right after
                // the online raised hands; an offline user goes in front of the first offline
                // member. Example: audience [H(raised), A, B(offline)] gives 1 for an online item
                // and 2 for an offline one.
                if (item.GetId() == UserProxy.Instance.CurrentUserNo)
                {
                    insertIndex = 0;
                }
                else if (item.IsOnline)
                {
                    insertIndex = GetMoveIndex(UserItems, item,
                        curItem =>
                            item.GetId() != UserProxy.Instance.CurrentUserNo && (!curItem.IsHandSpeak || !curItem.IsOnline));
                }
                else
                {
                    insertIndex = GetMoveIndex(UserItems, item,
                        curItem => !curItem.IsOnline && item.GetId() != UserProxy.Instance.CurrentUserNo);
                }

                // The item is not in UserItems yet, so Insert uses insertIndex directly. The group
                // model and speaking flags are reset in the same call.
                SyncContextSend(() =>
                {
                    SetUserSpeak(item, false);
                    UserItems.Insert(insertIndex, item);
                    SpeakUserItems.Remove(item);
                });

                // The audience counters follow the moved item.
                if (item.IsOnline)
                {
                    UserGroupModel.OnlineCount++;
                }
                UserGroupModel.TotalCount++;
            }

            //判断是否有普通观众需要提升到主席台显示
            //判断是否有现观众人员多余，需要移除到主席台显示的
            foreach (MeetingUserItemModel item in curUserItems)
            {
                // Stops once every listed id has been placed.
                if (!speaks.Any())
                {
                    break;
                }
                index = speaks.FindIndex(m => m.GetId() == item.GetId(), out keyItem);
                //人员已存在，不需要处理
                if (index < 0)
                {
                    continue;
                }

                speaks.RemoveAt(index);

                // A promoted user goes first if it is the local user, and otherwise in front of
                // the first offline stage member. Its name and gender are refreshed from the
                // subject entry.
                int insertIndex = -1;
                if (item.GetId() == UserProxy.Instance.CurrentUserNo)
                {
                    insertIndex = 0;
                }
                else
                {
                    insertIndex = GetMoveIndex(SpeakUserItems, item,
                        curItem => !curItem.IsOnline && item.GetId() != UserProxy.Instance.CurrentUserNo);
                }
                item.UpdateUser(keyItem.UserName, keyItem.Gender);

                SyncContextSend(() =>
                {
                    SetUserSpeak(item, true);
                    SpeakUserItems.Insert(insertIndex, item);
                    UserItems.Remove(item);
                });

                UserGroupModel.TotalCount--;
                if (item.IsOnline)
                {
                    UserGroupModel.OnlineCount--;
                }
            }

            //添加剩余的speaks到presenter
            if (speaks.Any())
            {
                // Listed ids that neither list holds become stage items built from the data in the
                // subject.
                SyncContextSend(() =>
                {
                    foreach (var info in speaks)
                    {
                        MeetingUserItemModel item = MeetingUserExtensions.CreateMeetingUserItemModel(this,
                            info.UserId,
                            info.UserName, info.Gender, info.HeadUrl, false);
                        SetUserSpeak(item, true);
                        SpeakUserItems.Add(item);
                        UserGroupModel.TotalCount--;
                    }
                });

            }
        }

        /// <summary>
        /// 设置自己是否可以发言
        /// </summary>
        private void SetSelfSpeakStatus(IEnumerable<string> speakIds)
        {
            // The presenter is always a speaker, whatever the subject says.
            bool isSpeak = _isPresenter || speakIds.Contains(UserProxy.Instance.CurrentUserNo);
            _isSpeaker = isSpeak;
            _videoModel.SetUserSpeakStatus(isSpeak);
        }

        /// <summary>
        /// 设置在会议中分组群组
        /// </summary>
        /// <param name="item"></param>
        /// <param name="isSpeak"></param>
        public void SetUserSpeak(MeetingUserItemModel item, bool isSpeak)
        {
            // Moving to the stage also lowers the hand; moving to the audience clears IsSpeaking.
            if (isSpeak)
            {
                item.GroupModel = SpeakGroupModel;
                item.IsSpeak = true;
                SetUserHandSpeak(item, false);
                return;
            }
            item.GroupModel = UserGroupModel;
            item.IsSpeak = false;
            item.IsSpeaking = false;
        }

        /// <summary>
        /// 设置手举状态
        /// </summary>
        /// <param name="item"></param>
        /// <param name="isHandSpeak"></param>
        private void SetUserHandSpeak(MeetingUserItemModel item, bool isHandSpeak)
        {
            // Every hand change pushes a fresh raised-hand count through NoticeAskHand.
            if (isHandSpeak)
            {
                item.HandSpeak();
            }
            else
            {
                item.CancelHandSpeak();
            }

            NoticeAskHand();
        }

        private void XmppClientOnOnUpdateSubject(string subject)
        {
            // Marks that a subject arrived, which ends the timeout check started after the initial
            // user list.
            _isReceiveSubject = true;
            Sort(LiveActionType.SubjectChanged, subject);
        }

        private void XmppClientOnOnRemoveUser(string userId)
        {
            Sort(LiveActionType.UserLeave, userId);
        }

        private void XmppClientOnOnMessage(string userId, string msg, bool isPrivate)
        {
            // Live actions are handled as meeting signals; anything else is treated as chat.
            ClientMessageData data = ChatProcess2.GetMessageData(msg);
            if (ChatProcess2.IsLive(data))
            {
                ReceiveMeetingAction(userId, data);
                return;
            }
            ReceiveMeetingMessage(userId, msg, data);
        }

        private void ReceiveMeetingMessage(string userId, string msg, ClientMessageData data)
        {
            // The local user's own chat echo is ignored.
            if (UserProxy.IsCurUser(userId))
            {
                return;
            }
            _chatMessage?.ReceiveMessage(msg, userId);
        }

        private void ReceiveMeetingAction(string userId, ClientMessageData data)
        {
            if (data?.Video == null)
            {
                return;
            }
            switch (data.Video.ActionType)
            {
                case LiveActionType.HandAsk:
                    ReceiveHandSpeak(userId);
                    return;
                case LiveActionType.AddUser:
                    //云端发送服务器id，普通发送meeting成员id
                    if (data.Video.AddUsers?.Any() ?? false)
                    {
                        ReceiveAddUser(data.Video.AddUsers);
                        return;
                    }
                    // Falls back to plain ids when no full user entries are attached.
                    ReceiveAddUser(data.Video.AddUserIds);
                    return;
                case LiveActionType.HandAskCancel:
                    ReceiveCancelHandSpeak(userId);
                    return;
                case LiveActionType.ForceCloseSpeak:
                    ReceiveForceStopSpeak();
                    return;
                case LiveActionType.AgreeSpeak:
                    ReceiveAgreeSpeak();
                    return;
                case LiveActionType.InviteSpeak:
                    ReceiveInviteSpeak();
                    return;
                //处理结束会议
                case LiveActionType.Stop:
                    ReceiveEndMeeting();
                    return;
            }
        }

        private void XmppClientOnOnAddUserCompleted()
        {
            // Completion is queued behind the initial enter events, and then the wait for a
            // subject starts.
            Sort(LiveActionType.UserLoadCompleted, null);

            CheckSubjectReceiveTimeout();
        }

        private void UserAddCompleted()
        {
            _addUserCompleted = true;
            // Runs on the sort loop, so the video model learns of completion only after the
            // initial list is applied.
            _videoModel.LoginCompleted();
        }



        private void XmppClientOnOnAddUser(string userId)
        {
            Sort(LiveActionType.UserEnter, userId);
        }

        private void XmppClientOnOnLoginResult(UserLoginStatus status)
        {
            switch (status)
            {
                //未注册，重新注册
                case UserLoginStatus.AuthError:

                    // An authentication error leads to registering the account and logging in
                    // again with the same credentials. Only a failed registration is reported as
                    // an error.
                    if (MeetingExtension.RegistCenterUser())
                    {
                        _xmppClient.Login(MyXmppObject.RegisterUser.UserName,
                            MyXmppObject.RegisterUser.PassWord);
                        return;
                    }
                    LogHelper.WriteLog("注册云端账户失败");
                    LoginCenterError();
                    break;
                //断线
                case UserLoginStatus.ConnectServerError:
                    LogHelper.WriteLog("连接云端服务器失败");
                    // A connection error after a successful login triggers a reconnect; before any
                    // success it is reported as an error.
                    if (_isLoginCompleted)
                    {
                        StartReconnect();
                        return;
                    }
                    LoginCenterError();
                    break;
                //别处登录
                case UserLoginStatus.LoginOtherPlace:
                    LoginOtherPlace();
                    break;
                //登录成功
                case UserLoginStatus.LoginSuccess:
                    _isLoginCompleted = true;
                    //没到进入房间在收到的话认为是非法的，而且受到removeAll标志
                    InitReceiveSubjectKey();
                    _xmppClient.EnterRoom();
                    LoginSuccess();
                    break;
                //身份验证错误，预期的意外报错
                case UserLoginStatus.ServerClose:
                case UserLoginStatus.Close:
                    StartReconnect();
                    break;
                default:
                    // Any other status throws.
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }

        /// <summary>
        /// ui处理
        /// </summary>
        private void LoginCenterError()
        {
            _videoModel.LoginCenterError();
        }

        private void LoginOtherPlace()
        {
            LogHelper.WriteLog("当前账号在其它位置登陆");

            // A login from another place closes the connection and stops the sort loop without
            // reconnecting.
            CloseXmpp();
            _videoModel.OtherPlaceLoginCenter();
        }

        /// <summary>
        /// 关闭xmpp
        /// </summary>
        public void CloseXmpp()
        {
            // Handlers are detached first so that closing raises nothing here. The client is then
            // closed, and the sort loop is cancelled, which also stops any pending Reconnect.
            DisponseXmpp();
            _xmppClient?.Close();
            _sortToken?.Cancel();
        }

        //断开连接，释放消息，防止报错
        private void DisponseXmpp()
        {
            if (_xmppClient == null)
            {
                return;
            }
            // Every handler attached in LoginCenterIm is detached, so an old client cannot feed
            // events into this model.
            _xmppClient.OnLoginResult -= XmppClientOnOnLoginResult;
            _xmppClient.OnAddUser -= XmppClientOnOnAddUser;
            _xmppClient.OnAddUserCompleted -= XmppClientOnOnAddUserCompleted;
            _xmppClient.OnMessage -= XmppClientOnOnMessage;
            _xmppClient.OnRemoveUser -= XmppClientOnOnRemoveUser;
            _xmppClient.OnUpdateSubject -= XmppClientOnOnUpdateSubject;
            _xmppClient.OnUnlockCreateRoomPrivious -= XmppClientOnOnUnlockCreateRoomPrivious;
            // The new subject key ends any running subject timeout check.
            InitReceiveSubjectKey();
        }

        #region 重连

        private void StartReconnect()
        {
            // Only the handlers are detached here; the new connection is made on a background
            // task.
            DisponseXmpp();
            Task.Factory.StartNew(() =>
            {
                Reconnect();
            });
        }

        /// <summary>
        /// 重启线程
        /// </summary>
        private void Reconnect()
        {
            // Waits one second, then gives up if the model was closed or the sort loop never
            // started. Otherwise LoginCenterIm creates a new client, and a failed attempt comes
            // back as another login result that can start the next round.
            Thread.Sleep(1000);
            if (_sortToken == null || _sortToken.IsCancellationRequested)
            {
                return;
            }
            LogHelper.WriteLog("视频会议xmpp开始重连...");
            LoginCenterIm();
        }

        #endregion

        #endregion

        #region 最新聊天及举手通知

        /// <summary>
        /// Marked volatile because the chat callback and the start call write these fields from
        /// different threads.
        /// </summary>
        private volatile bool _isNoticeLastMessageAndHandCount;

        private volatile string _lastMessage;

        /// <summary>
        /// 12秒后开始通知消息和举手人数
        /// </summary>
        /// <param name="isNotice"></param>
        public void StartNoticeLastMessageAndHandCount(bool isNotice)
        {
            // Turning notices on clears the last message and pushes both the empty message and the
            // current hand count at once. Turning them off only stops further pushes.
            _isNoticeLastMessageAndHandCount = isNotice;
            if (!isNotice)
            {
                return;
            }
            _lastMessage = string.Empty;
            NoticeLastMessage();
            NoticeAskHand();
        }

        //向团队版发送最新消息通知
        private void NoticeLastMessage()
        {
            // The stored message is decoded before it is passed to the video model.
            string message = ChatProcess2.Decode(_lastMessage, false);
            _videoModel.NoticeLastMessage(message);
        }

        //向团队版发送举手数量通知
        private void NoticeAskHand()
        {
            // Only the presenter reports raised hands.
            if (!IsPresenter)
            {
                return;
            }
            int count = GetAskHandCount();
            _videoModel.NoticeHandAsk(count);
        }

        private int GetAskHandCount()
        {
            // Counts online audience members with a raised hand over a snapshot; stage members are
            // not counted.
            return UserItems.ToList().Count(model => model.IsOnline && model.IsHandSpeak);
        }

        /// <summary>
        /// 显示聊天消息
        /// </summary>
        /// <param name="message"></param>
        private void ShowChatMessage(string message)
        {
            // The latest message is stored even while notices are off, but turning notices on
            // clears it.
            _lastMessage = message;
            if (_isNoticeLastMessageAndHandCount)
            {
                NoticeLastMessage();
            }
        }

        #endregion

        #region 检查添加人员异常

        //检查信令subject没有钦定时，发出remove all通知
        private string _receiveSubjectKey;

        /// <summary>
        /// Set when any subject arrives, and cleared with each new key.
        /// </summary>
        private bool _isReceiveSubject;

        private void InitReceiveSubjectKey()
        {
            // A new key marks a new session, so a timeout check started under an older key stops.
            _receiveSubjectKey = Guid.NewGuid().ToString();
            _isReceiveSubject = false;
        }

        private void CheckSubjectReceiveTimeout()
        {
            if (_isReceiveSubject)
            {
                return;
            }
            // Waits up to 200 × 10 ms, at least about two seconds, for a subject. It stops early
            // if a subject arrives or the key changes. Otherwise it queues SubjectChanged with a
            // null subject, which UpdateSpeak processes like any received subject.
            Task.Factory.StartNew(() =>
            {
                string currentKey = _receiveSubjectKey;
                for (int i = 0; i < 200; i++)
                {
                    if (currentKey != _receiveSubjectKey)
                    {
                        return;
                    }
                    if (_isReceiveSubject)
                    {
                        return;
                    }
                    Thread.Sleep(10);
                }
                Sort(LiveActionType.SubjectChanged, null);
            });
        }

        #endregion
    }
}
