/*
 * Keeps a meeting's participant lists in step with an XMPP chat room and the meeting service.
 * There are two lists: a stage list for the presenter and speakers, and an audience list. Room
 * events (user joined or left, subject changed, messages) and local actions are turned into
 * LiveActionType entries on a concurrent queue. One background loop started by StartSort drains
 * that queue in order and moves items within and between the two ObservableCollections through
 * SyncContextSend. The room subject carries the speaker ids, so inviting, agreeing or forcing a
 * stop rewrites the subject, and each subject update re-sorts both lists. Loaded must run first:
 * it fills the lists, starts the queue loop and logs into the room.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CenterMeetingLibrary;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.DataAccess.XMPP;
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

namespace WelriLix.ViewModels.Meeting.MeetingUser
{
    public class MeetingUserControlModel : CommonModelBase
    {
        #region Var

        /// <summary>
        /// Cancelled by CloseXmpp to end the queue loop. Reconnect also checks it, so a closed
        /// model does not log in again.
        /// </summary>
        private CancellationTokenSource _sortToken;

        /// <summary>
        /// Set only when Loaded receives a non-null meeting. Nearly every other member reads it
        /// without a null check, so they rely on Loaded having run with a meeting.
        /// </summary>
        private MeetingInfo _meetingInfo;

        /// <summary>
        /// Id of the presenter item built in LoadUserItems. Hand-raise messages are sent to it, and
        /// it is the only sender accepted for presenter-only actions.
        /// </summary>
        private string _presenterId;

        #region property

        /// <summary>
        /// Assigned to stage items by SetUserSpeak. Stage members are kept out of the audience
        /// group's counts.
        /// </summary>
        public MeetingUserItemGroupModel SpeakGroupModel { get; set; } = new MeetingUserItemGroupModel(true);

        /// <summary>
        /// Counts only audience items, while TotalCount and OnlineCount cover the stage as well.
        /// </summary>
        public MeetingUserItemGroupModel UserGroupModel { get; set; } = new MeetingUserItemGroupModel(false);

        private int _onlineCount;

        private int _totalCount;

        private bool _isPresenter;

        private VideoMeetingVModel _videoModel;

        /// <summary>
        /// True when the current user is the presenter or is listed in the room subject. It decides
        /// whether an online presenter goes to stage index 0 or 1, leaving index 0 for the current
        /// user.
        /// </summary>
        private bool _isSpeaker;

        private bool _isMeetingRun;

        /// <summary>
        /// The payload type depends on the action: a user id string, a list of item models for
        /// AddUser, an id/voice pair for IsVoice, or the subject string for StopSpeak. StartSort
        /// replaces this queue, so entries added before Loaded are dropped.
        /// </summary>
        private ConcurrentQueue<KeyValuePair<LiveActionType, object>> _sortQueue =
            new ConcurrentQueue<KeyValuePair<LiveActionType, object>>();

        #endregion

        #region IM

        private XmppClient _xmppClient;

        #endregion

        /// <summary>
        /// GetSpeakIds counts the presenter too, so with 3 at most two others can be invited or
        /// agreed onto the stage.
        /// </summary>
        private int _maxSpeakCount = 3;

        private MeetingChatMessage _chatMessage;

        /// <summary>
        /// Becomes true on the first successful login. After that, a PasswordWrong status triggers
        /// a reconnect instead of a login error.
        /// </summary>
        private bool _isLoginCompleted;

        /// <summary>
        /// Invoked at the end of every LoginCenterIm call, reconnects included, with the newly
        /// created client.
        /// </summary>
        public Action<XmppClient> InitCenterXmppCompleted;
        #endregion

        #region PropertyChanged

        private void ShowUserEnterMessage(string userId)
        {
            // Enter hint; it is shown only after the room has reported its initial member list.
            ShowUserStatusMessage(userId, true);
        }

        private void ShowUserLeaveMessage(string userId)
        {
            ShowUserStatusMessage(userId, false);
        }

        /// <summary>
        /// Set when the room's initial member list has been processed. Until then, join and leave
        /// hints are suppressed, so the initial roster does not flood the chat with enter messages.
        /// </summary>
        private bool _addUserCompleted;

        private void ShowUserStatusMessage(string userId, bool isEnter)
        {
            if (!_addUserCompleted)
            {
                return;
            }

            // The hint text is built from the display name. If no chat has been set through
            // SetChatMessage, nothing is shown.
            var nick = UserProxy.Instance.GetUserName(userId);
            var hint = isEnter ? nick + "进入会议!" : nick + "已离开会议！";
            _chatMessage?.ShowHintMessage(hint);
        }

        /// <summary>
        /// Only enqueues. The list changes happen later on the queue loop, in enqueue order, so
        /// handlers running on XMPP event threads never touch the collections directly.
        /// </summary>
        private void Sort(LiveActionType type, object data)
        {
            _sortQueue.Enqueue(new KeyValuePair<LiveActionType, object>(type, data));
        }

        #endregion

        #region Sort

        private void StartSort()
        {
            _sortQueue = new ConcurrentQueue<KeyValuePair<LiveActionType, object>>();
            _sortToken = new CancellationTokenSource();
            // The loop runs on a pool thread. If the token is cancelled before the task starts, it
            // does not run at all.
            Task.Factory.StartNew(SortThread ,_sortToken.Token);
        }

        private void SortThread()
        {
            // Entries still queued when Cancel is called are left unprocessed.
            while (!_sortToken.IsCancellationRequested)
            {
                // Polls with a 1 ms pause between tries. Entries are handled one at a time, so an
                // index read for one move cannot interleave with another move.
                Thread.Sleep(1);
                try
                {
                    KeyValuePair<LiveActionType, object> param;
                    if (!_sortQueue.TryDequeue(out param))
                    {
                        continue;
                    }
                    Sort(param);
                }
                catch (Exception ex)
                {
                    // A failing entry is logged and dropped, and the loop goes on with the next
                    // one.
                    LogHelper.WriteLog("排序功能报错",ex);
                }
            }
        }

        /// <summary>
        /// Positions are read on the queue thread and the moves are applied on the UI context
        /// through SyncContextSend; this works because only this loop reorders the lists.
        /// </summary>
        private void Sort(KeyValuePair<LiveActionType, object> param)
        {
            var type = param.Key;
            switch (type)
            {
                #region HandSpeak

                case LiveActionType.HandSpeak:
                    {
                        int index;
                        // Only the audience list is searched, so a hand raised by a stage member
                        // changes nothing.
                        var item = GetItemModel((string)param.Value, out index);
                        if (item == null)
                        {
                            break;
                        }
                        item.HandSpeak();
                        // A raised hand moves the item to the top of the audience, e.g. Move(5, 0)
                        // for an item at index 5. An item already at 0 is not moved.
                        if (index == 0)
                        {
                            break;
                        }

                        SyncContextSend(() => { UserItems.Move(index, 0); });
                    }
                    break;

                #endregion
                #region CancelHandSpeak

                case LiveActionType.CancelHandSpeak:
                    {
                        int index;
                        var item = GetItemModel((string)param.Value, out index);
                        if (item == null)
                        {
                            break;
                        }
                        item.CancelHandSpeak();
                        // Only the presenter's view reorders on a cancelled hand; the other
                        // clients just clear the flag.
                        if (!IsPresenter)
                        {
                            break;
                        }
                        // The item goes to the first other item that is not an online raised hand.
                        // Example: [A raised, B raised, C idle], all online, with A cancelling: B
                        // does not match at 0, C matches at 1, so Move(0, 1) gives [B, A, C].
                        var moveIndex = GetMoveIndex(UserItems,item, curItem => !curItem.IsHandSpeak || !curItem.IsOnline);
                        SyncContextSend(() =>
                        {
                            UserItems.Move(index, moveIndex);
                        });
                    }
                    break;

                #endregion
                #region AddUser

                case LiveActionType.AddUser:
                    // Items are not checked against the existing lists; the totals rise by the
                    // list length.
                    var users = param.Value as List<MeetingUserItemModel>;
                    foreach (var model in users)
                    {
                        SyncContextSend(() => { UserItems.Add(model); });
                    }
                    TotalCount += users.Count;
                    UserGroupModel.TotalCount += users.Count;
                    break;

                #endregion
                #region RemoveUser

                case LiveActionType.RemoveUser:
                    {
                        var userId = (string)param.Value;
                        // The leave hint is shown before the lookup, so it also appears for ids
                        // found in neither list.
                        ShowUserLeaveMessage(userId);
                        int index;
                        //判断主席台
                        var item = GetSpeakItemModel(userId,out index);
                        if (item != null)
                        {
                            //上台成员
                            if (item.SetUseEnterStatus(false))
                            {
                                item.CancelHandSpeak();
                                // An offline stage member moves to the first offline slot, behind
                                // all members still online.
                                var moveIndex = GetMoveIndex(SpeakUserItems,item, curItem => !curItem.IsOnline);
                                if (moveIndex != index)
                                {
                                    SyncContextSend(() =>
                                    {
                                        SpeakUserItems.Move(index, moveIndex);
                                    });
                                }
                                // Stage members are not counted in UserGroupModel, so only the
                                // overall online count drops.
                                OnlineCount--;
                            }
                            break;
                        }
                        //大会成员
                        item = GetItemModel(userId, out index);
                        if (item == null)
                        {
                            break;
                        }
                        if (!item.SetUseEnterStatus(false))
                        {
                            break;
                        }
                        item.CancelHandSpeak();
                        // Same rule for the audience: the member goes before the first offline
                        // entry, and both counters drop.
                        var moveIndex2 = GetMoveIndex(UserItems,item, curItem => !curItem.IsOnline);
                        SyncContextSend(() =>
                        {
                            UserItems.Move(index, moveIndex2);
                        });
                        OnlineCount--;
                        UserGroupModel.OnlineCount--;
                    }
                    break;

                #endregion
                #region SortOnline

                case LiveActionType.SortOnline:
                    {
                        var userId = (string)param.Value;
                        // Enter hint first, then the stage list is searched, then the audience
                        // list.
                        ShowUserEnterMessage(userId);
                        int index;
                        //判断主席台
                        var item = GetSpeakItemModel(userId, out index);
                        if (item != null)
                        {
                            //上台成员
                            if (item.SetUseEnterStatus(true))
                            {
                                // The presenter, the current user and the other stage members each
                                // have their own target slot; see SortOnlineInSpeakerItems.
                                SortOnlineInSpeakerItems(item, index);
                                OnlineCount += 1;
                            }
                            break;
                        }
                        item = GetItemModel(userId, out index);
                        if (item != null)
                        {
                            if (item.SetUseEnterStatus(true))
                            {
                                SortOnlineInUserItems(item, index);
                                OnlineCount += 1;
                                UserGroupModel.OnlineCount++;
                            }
                            break;
                        }

                        // An unknown user who joins the room is built from the GetThirdUserNo form
                        // of the id. It is queued again as AddUser, so it is added after any
                        // entries already waiting, and it is not counted as online here.
                        item = this.CreateMeetingUserItemModel(UserProxy.GetThirdUserNo(userId), false);
                        if (item == null)
                        {
                            break;
                        }
                        Sort(LiveActionType.AddUser, new List<MeetingUserItemModel>
                        {
                            item
                        });
                    }
                    break;

                #endregion
                #region StopSpeak

                case LiveActionType.StopSpeak:
                    {
                        var userId = (string)param.Value;
                        // The payload is the new room subject. UpdateSpeak re-sorts both lists
                        // against the speaker ids it holds.
                        UpdateSpeak(userId);
                    }
                    break;

                #endregion
                #region IsVoice

                case LiveActionType.IsVoice:
                    {
                        // The voice flag is applied only to stage items; audience ids are ignored.
                        var userStatus = (KeyValuePair<string, bool>)param.Value;
                        MeetingUserItemModel item;
                        int index;
                        item = GetSpeakItemModel(userStatus.Key, out index);
                        if (item == null)
                        {
                            break;
                        }
                        item.IsVoice = userStatus.Value;
                    }
                    break;
                #endregion
                #region AddUserCompleted

                case LiveActionType.AddUserCompleted:
                    UserAddCompleted();
                    break;

                    #endregion
            }
        }

        //插入上线后的主席台人员位置
        private void SortOnlineInSpeakerItems(MeetingUserItemModel item, int curIndex)
        {
            // The current user goes to index 0, and the presenter goes to 1 when the current user
            // is a speaker, otherwise to 0. Anyone else goes before the first offline stage item.
            // In that branch the moving item is not the current user, so the second part of the
            // test always holds.
            int moveIndex = -1;
            //自己
            if (item.GetId() == UserProxy.Instance.CurrentUserNo)
            {
                moveIndex = 0;
            }
            //主席
            else if (item.IsPresenter)
            {
                moveIndex = _isSpeaker ? 1 : 0;
            }
            else
            {
                moveIndex = GetMoveIndex(SpeakUserItems, item,
                    curItem => !curItem.IsOnline && item.GetId() != UserProxy.Instance.CurrentUserNo);
            }
            if (moveIndex != curIndex)
            {
                SyncContextSend(() =>
                {
                    SpeakUserItems.Move(curIndex, moveIndex);
                });
            }
        }

        //获取移动位置
        private int GetMoveIndex(IEnumerable<MeetingUserItemModel> items, MeetingUserItemModel item,Func<MeetingUserItemModel,bool> func )
        {
            // Counts positions while skipping the item itself. It returns the position of the
            // first other item that passes the test, or the count of the others if none does.
            // Example: [X, A, B offline] moving A with an offline test: X gets 0 and fails, B gets
            // 1 and passes, so it returns 1. Skipping the item makes the result valid for Move and
            // for Insert into a list that does not hold the item.
            int moveIndex = -1;
            foreach (var curItem in items)
            {
                if (item.Equals(curItem))
                {
                    continue;
                }
                moveIndex++;
                if (func(curItem))
                {
                    return moveIndex;
                }
            }
            moveIndex++;
            return moveIndex;
        }

        //插入上线后的位置
        private void SortOnlineInUserItems(MeetingUserItemModel item, int curIndex)
        {
            // Audience rule: the current user goes to index 0, and anyone else goes before the
            // first offline audience item.
            int moveIndex = -1;
            if (item.GetId() == UserProxy.Instance.CurrentUserNo)
            {
                moveIndex = 0;
            }
            else
            {
                moveIndex = GetMoveIndex(UserItems, item,
                    curItem => !curItem.IsOnline && item.GetId() != UserProxy.Instance.CurrentUserNo);
            }

            if (moveIndex != curIndex)
            {
                SyncContextSend(() => { UserItems.Move(curIndex, moveIndex); });
            }
        }

        #endregion
        #region Property

        public bool IsMeetingRun
        {
            get { return _isMeetingRun; }
            set { Set(() => IsMeetingRun, ref _isMeetingRun, value); }
        }

        public bool IsPresenter
        {
            get { return _isPresenter; }
            set { Set(() => IsPresenter, ref _isPresenter, value); }
        }

        /// <summary>
        /// Covers the presenter, the stage and the audience. Set in MvvmLight raises
        /// PropertyChanged only when the value changes.
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set { Set(() => TotalCount, ref _totalCount, value); }
        }

        public int OnlineCount
        {
            get { return _onlineCount; }
            set { Set(() => OnlineCount, ref _onlineCount, value); }
        }

        #endregion

        #region Command

        public ICommand AddUserCommand { get; set; }

        #endregion

        #region Register

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // Binds the add-people command to the user picker flow in StartAddUser.
            AddUserCommand = new RelayCommand(StartAddUser);
        }

        #endregion

        public ObservableCollection<MeetingUserItemModel> SpeakUserItems { get; } = new ObservableCollection<MeetingUserItemModel>();

        public ObservableCollection<MeetingUserItemModel> UserItems { get; } = new ObservableCollection<MeetingUserItemModel>();

        public void Loaded(MeetingInfo meetingInfo, VideoMeetingVModel videoModel)
        {
            // The video model is stored even when the meeting is null. In that case the method
            // returns before loading, sorting or logging in.
            _videoModel = videoModel;
            if (meetingInfo == null)
            {
                return;
            }
            _meetingInfo = meetingInfo;
            IsMeetingRun = meetingInfo.Status == MeetingStatus.Run;
            // The lists are filled before the queue loop and the login, so room events arriving
            // afterwards find existing items.
            LoadUserItems();
            StartSort();
            LoginCenterIm();
        }

        public void LoadUserItems()
        {
            int onlineCount = 0;
            int totalCount = 0;
            int groupTotalCount = 0;
            int groupOnlineCount = 0;
            // The presenter is always the first stage item and counts toward the total but not
            // toward the audience group.
            var presenterItem = this.CreateMeetingUserItemModel(_meetingInfo.Presenter, true);
            totalCount++;
            _presenterId = presenterItem.GetId();
            IsPresenter = _presenterId == UserProxy.Instance.CurrentUserNo;
            if (IsPresenter)
            {
                _isSpeaker = true;
            }
            var lstModel = new List<MeetingUserItemModel>();
            MeetingUserItemModel curUserItemModel = null;
            foreach (var meetingMemberInfo in _meetingInfo.Members)
            {
                var curItem = this.CreateMeetingUserItemModel(meetingMemberInfo.GetId(), false);
                // When the current user is not the presenter, the first item matching the current
                // user is held back and inserted at audience index 0.
                if (curUserItemModel == null 
                    && !IsPresenter
                    && curItem.GetId() == UserProxy.Instance.CurrentUserNo)
                {
                    curUserItemModel = curItem;
                }
                else
                {
                    lstModel.Add(curItem);
                }
                
                
                totalCount++;
                groupTotalCount++;
            }

            if (curUserItemModel != null)
            {
                lstModel.Insert(0,curUserItemModel);
            }

            // The presenter and all members are added in a single UI call.
            SyncContextSend(() =>
            {
                SpeakUserItems.Add(presenterItem);
                lstModel.ForEach(UserItems.Add);
            });
            // Online counts start at zero; SortOnline raises them as the room reports users
            // present.
            UserGroupModel.OnlineCount = groupOnlineCount;
            UserGroupModel.TotalCount = groupTotalCount;
            OnlineCount = onlineCount;
            TotalCount = totalCount;
        }

        private MeetingUserItemModel GetItemModel(string userId, out int index)
        {
            return GetItemModel(UserItems, userId, out index);
        }

        private MeetingUserItemModel GetSpeakItemModel(string userId, out int index)
        {
            return GetItemModel(SpeakUserItems, userId, out index);
        }

        private MeetingUserItemModel GetItemModel(IEnumerable<MeetingUserItemModel> items, string userId, out int index)
        {
            // Linear search by id. The index is the item's position in the given list, or -1 when
            // the id is not found.
            index = -1;
            foreach (var item in items)
            {
                index++;
                if (item.GetId() == userId)
                {
                    return item;
                }
            }
            index = -1;
            return null;
        }

        #region StopSpeak

        public void ReceiveStopSpeak(string userId)
        {
            // Removes the id from the current stage ids and publishes the new subject. The lists
            // themselves change only when the room raises OnUpdateSubject and UpdateSpeak runs.
            var ids = GetSpeakIds().ToList();
            ids.Remove(userId);
            var subject = MeetingUserExtensions.GetSubject(ids);
            _xmppClient.UpdateSubject(subject);
        }
        public void ForceStopSpeak(IGetId id)
        {
            // Unwraps the id and takes the same path as the string overload.
            ForceStopSpeak(id.GetId());
        }
        public void ForceStopSpeak(string id)
        {
            // Rewrites the subject without the id, then privately notifies that user. The
            // receiving client accepts the notice only if it comes from the presenter.
            var ids = GetSpeakIds().ToList();
            ids.Remove(id);
            var subject = MeetingUserExtensions.GetSubject(ids);
            _xmppClient.UpdateSubject(subject);
            var strMsg = MeetingUserExtensions.GetForceStopSpeakMessage(_meetingInfo.MeetingId);
            _xmppClient.SendPrivateMessage(strMsg, id);
        }

        public void ReceiveForceStopSpeak()
        {
            // Runs on the removed user's client, which shows a notice bubble.
            _videoModel.BubbleText("您已被主持人移至观众席");
        }


        public void StopSpeak()
        {
            // The current user leaves the stage by publishing a subject without their own id.
            ReceiveStopSpeak(UserProxy.Instance.CurrentUserNo);
        }

        private IEnumerable<string> GetSpeakIds()
        {
            // Snapshots the collection with ToList, so the ids can be enumerated while the queue
            // loop changes the list. The method is lazy and re-reads the list on each enumeration.
            foreach (var item in SpeakUserItems.ToList())
            {
                yield return item.GetId();
            }
        }

        #endregion

        #region InviteSpeak

        public void InviteSpeak(IGetId id)
        {
            InviteSpeak(id.GetId());
        }
        public void InviteSpeak(string id)
        {
            // The presenter counts toward the limit. Example: the presenter plus two speakers
            // gives 3 ≥ 3, so a dialog is shown and nothing is sent.
            if (GetSpeakIds().Count() >= _maxSpeakCount)
            {
                ShowDialog($"主席台已超过{_maxSpeakCount}人，无法再邀请更多观众上台发言了");
                return;
            }
            var ids = GetSpeakIds().ToList();
            ids.Add(id);
            var subject = MeetingUserExtensions.GetSubject(ids);
            // The subject change puts the invited user on the stage for every client; the private
            // message only triggers their bubble.
            _xmppClient.UpdateSubject(subject);
            var strMsg = MeetingUserExtensions.GetInviteSpeakMessage(_meetingInfo.MeetingId);
            _xmppClient.SendPrivateMessage(strMsg, id);
        }

        public void ReceiveInviteSpeak()
        {
            _videoModel.BubbleText("主持人已邀请您上主席台，您可以发言了");
        }

        #endregion

        #region HandSpeak

        public void HandSpeak()
        {
            // Asks the presenter privately, then moves the user's own item to the top of the
            // audience locally.
            var strMsg = MeetingUserExtensions.GetHandSpeakMessage(_meetingInfo.MeetingId);
            _xmppClient.SendPrivateMessage(strMsg, _presenterId);
            Sort(LiveActionType.HandSpeak, UserProxy.Instance.CurrentUserNo);
        }

        //收到别人举手的消息
        private void ReceiveHandSpeak(string userId)
        {
            // Only the presenter reorders the audience for other people's raised hands.
            if (!IsPresenter)
            {
                return;
            }
            Sort(LiveActionType.HandSpeak, userId);
        }

        #endregion

        #region AgreeSpeak

        public void AgreeSpeak(IGetId id)
        {
            AgreeSpeak(id.GetId());
        }
        public void AgreeSpeak(string id)
        {
            // Same stage limit as InviteSpeak, checked before anything is sent.
            if (GetSpeakIds().Count() >= _maxSpeakCount)
            {
                ShowDialog($"主席台已超过{_maxSpeakCount}人，无法再同意更多观众上台发言了");
                return;
            }
            var ids = GetSpeakIds().ToList();
            ids.Add(id);
            var subject = MeetingUserExtensions.GetSubject(ids);
            _xmppClient.UpdateSubject(subject);
            var strMsg = MeetingUserExtensions.GetAgreeSpeakMessage(_meetingInfo.MeetingId);
            _xmppClient.SendPrivateMessage(strMsg, id);
        }

        public void ReceiveAgreeSpeak()
        {
            _videoModel.BubbleText("您已上主席台，可以发言了");
        }

        #endregion

        #region CancelHandSpeak

        public void CancelHandSpeak()
        {
            // Tells the presenter, then clears the user's own flag through the queue.
            var strMsg = MeetingUserExtensions.GetCancelHandSpeakMessage(_meetingInfo.MeetingId);
            _xmppClient.SendPrivateMessage(strMsg, _presenterId);
            Sort(LiveActionType.CancelHandSpeak, UserProxy.Instance.CurrentUserNo);
        }

        //收到别人取消举手的消息
        private void ReceiveCancelHandSpeak(string userId)
        {
            // Messages from others change the presenter's view only.
            if (!IsPresenter)
            {
                return;
            }
            Sort(LiveActionType.CancelHandSpeak, userId);
        }
        #endregion

        #region AddUser
        //开始添加人员
        public void StartAddUser()
        {
            // A false Key means the picker was closed without a selection.
            var selectResult = UserSelectExtension.SelectUsers_Meeting();
            if (!selectResult.Key)
            {
                return;
            }
            var userIds = selectResult.Value.Select(m => m.GetId());
            AddUser(userIds);
        }

        public void AddUser(IEnumerable<string> userIds)
        {
            // The presenter is dropped from a copy; if nothing remains, nothing is sent.
            var usrIdList = userIds.ToList();
            usrIdList.Remove(_presenterId);
            if (!usrIdList.Any())
            {
                return;
            }
            //排除已在会议中的人
            var speakItems = SpeakUserItems.ToList();
            var userItems = UserItems.ToList();
            var curUserIds = speakItems.Concat(userItems).Select(m=>m.GetId()).ToList();
            // Ids already on either list are left out of the room message and the start notice.
            var addUserIds = userIds.Except(curUserIds).ToList();
            foreach (var addUserId in addUserIds)
            {
                curUserIds.Add(addUserId);
            }
            Task.Factory.StartNew(()
                =>
                {
                    var service = SimpleIoc.Default.GetInstance<MeetingService>();
                    // The service receives every current member plus the new ones, converted with
                    // GetThirdUserNo and without the presenter, so the call sends the full member
                    // list.
                    var ids = curUserIds.Select(UserProxy.GetThirdUserNo).ToList();
                    ids.Remove(_meetingInfo.Presenter);
                    return service.UpdateMeetingUsers(_meetingInfo.MeetingId, ids);
                })
                .ContinueWith(task =>
                {

                    // The short-circuit keeps Result from being read on a faulted task. On
                    // failure, neither the room message nor the start notice is sent.
                    if (task.IsFaulted || !task.Result)
                    {
                        LogHelper.WriteLog("添加人员失败",task.Exception);
                        ShowDialog("添加人员失败");
                        return;
                    }
                    // The room message lets the other clients add the people through
                    // ReceiveAddUser.
                    var convertData = MeetingUserExtensions.GetAddUserMessage(_meetingInfo.MeetingId, addUserIds);
                    _xmppClient.SendMessage(convertData);

                    // People added while the meeting is running are also sent the start notice.
                    if (IsMeetingRun)
                    {
                        MeetingUserExtensions.SendStartMeetingMessage(_meetingInfo, addUserIds);
                    }
                });
        }

        //收到别人添加的消息
        public void ReceiveAddUser(IEnumerable<string> userIds)
        {
            // Ids are converted with GetThirdUserNo before the models are built, and the whole
            // batch is queued as one AddUser entry.
            var models = new List<MeetingUserItemModel>();
            foreach (var userId in userIds)
            {
                var model = this.CreateMeetingUserItemModel(UserProxy.GetThirdUserNo(userId), false);
                models.Add(model);
            }
            Sort(LiveActionType.AddUser, models);
        }

        #endregion

        public void StartMeeting(Action<bool> startResult)
        {
            var speakModels = SpeakUserItems.ToList();
            var userModels = UserItems.ToList();
            var actualUser = speakModels.Concat(userModels);
            // Every non-presenter id is notified, while only online ids, in the GetThirdUserNo
            // form, go to the service.
            var userList = actualUser.Where(item => !item.IsPresenter).Select(item => item.GetId()).ToList();
            var onlineUserList = actualUser.Where(item => item.IsOnline).Select(item => UserProxy.GetThirdUserNo(item.GetId())).ToList();
            Task.Factory.StartNew(() => SimpleIoc.Default.GetInstance<MeetingService>().StartMeeting(_meetingInfo.MeetingId, onlineUserList))
                .ContinueWith(task =>
                {
                    if (task.IsFaulted || !task.Result)
                    {
                        LogHelper.WriteLog("开始会议失败", task.Exception);
                        // The continuation runs on a pool thread. The failure callback is invoked
                        // synchronously there, while the success callback runs asynchronously
                        // through BeginInvoke.
                        if (startResult != null)
                        {
                            startResult(false);
                        }
                        return;
                    }
                    MeetingUserExtensions.SendStartMeetingMessage(_meetingInfo, userList);
                    startResult?.BeginInvoke(true,null,null);
                    MeetingExtension.StartCenterMeeting(_meetingInfo.MeetingId);
                    IsMeetingRun = true;
                });
        }

        public void StopMeeting()
        {

            Task.Factory.StartNew(() =>
            {
                // The end message goes to the room before the service call, so the clients are
                // told even if EndMeeting fails.
                var strMsg = MeetingUserExtensions.GetEndMeetingMessage(_meetingInfo.MeetingId);
                _xmppClient.SendMessage(strMsg);
                return
                    SimpleIoc.Default.GetInstance<MeetingService>().EndMeeting(_meetingInfo.MeetingId);
            })
                .ContinueWith(task =>
                {
                    if (task.IsFaulted || !task.Result)
                    {
                        LogHelper.WriteLog("结束会议失败", task.Exception);
                    }
                    // The local meeting is stopped whether or not the service call succeeded.
                    MeetingExtension.StopCenterMeeting(_meetingInfo.MeetingId);
                });
        }

        public void ReceiveEndMeeting()
        {
            // Handed on to the video model.
            _videoModel.ReceiveStopMeeting();
        }

        #region SetUserVoice

        public void SetUserVoice(string userId, bool isVoice)
        {
            // Queued, so the flag is set in order with the other list changes.
            Sort(LiveActionType.IsVoice, new KeyValuePair<string, bool>(userId, isVoice));
        }

        public void ChangeVoideStatus(IGetId id, bool isVoice)
        {
            // The flag is inverted because the call takes a mute value.
            _videoModel.MuteRemoteAudioByUserId(id.GetId(), !isVoice);
        }

        #endregion

        public string RoomNo
        {
            get
            {
                // Both this and MeetingId need Loaded to have stored a meeting.
                return _meetingInfo.RoomNo;
            }
        }

        public string MeetingId
        {
            get
            {
                return _meetingInfo.MeetingId;
            }
        }

        public void SetChatMessage(MeetingChatMessage chatMessage)
        {
            _chatMessage = chatMessage;
        }
        
        #region IM

        public void LoginCenterIm()
        {
            // Each call creates a new client for the room, so a reconnect does not reuse the old
            // one. The handlers are attached before Login so the login result is caught.
            _xmppClient = new XmppClient(RoomNo);
            _xmppClient.OnLoginResult += XmppClientOnOnLoginResult;
            _xmppClient.OnAddUser += XmppClientOnOnAddUser;
            _xmppClient.OnAddUserCompleted += XmppClientOnOnAddUserCompleted;
            _xmppClient.OnMessage += XmppClientOnOnMessage;
            _xmppClient.OnRemoveUser += XmppClientOnOnRemoveUser;
            _xmppClient.OnUpdateSubject += XmppClientOnOnUpdateSubject;

            // The result comes back through XmppClientOnOnLoginResult, which may call Login again
            // or enter the room.
            _xmppClient.Login(MyXmppObject.RegisterUser.UserName, MyXmppObject.RegisterUser.PassWord);

            _xmppClient.OnUnlockCreateRoomPrivious += XmppClientOnOnUnlockCreateRoomPrivious;

            // Subscribers get the new client on every reconnect.
            InitCenterXmppCompleted?.Invoke(_xmppClient);
        }

        private void XmppClientOnOnUnlockCreateRoomPrivious()
        {
            // Publishes a subject built from a null id list.
            var subject = MeetingUserExtensions.GetSubject(null);
            _xmppClient.UpdateSubject(subject);
        }

        private void UpdateSpeak(string subject)
        {
            // The presenter id is removed, so the first pass never demotes the presenter and the
            // second never promotes it twice.
            var speakIds = MeetingUserExtensions.GetSpeakIds(subject).ToList();
            speakIds.Remove(_presenterId);
            var speakItems = SpeakUserItems.ToList();
            var userItems = UserItems.ToList();
            // Pass one iterates a snapshot because it removes items. Stage members not listed in
            // the subject move back to the audience.
            foreach (var item in speakItems)
            {
                if (item.IsPresenter)
                {
                    continue;
                }
                if (speakIds.Contains(item.GetId()))
                {
                    continue;
                }
                int insertIndex = -1;
                if (item.GetId() == UserProxy.Instance.CurrentUserNo)
                {
                    insertIndex = 0;
                }
                else if (item.IsOnline)
                {
                    // An online demoted member goes after the online raised hands. In this branch
                    // the item is not the current user, so only the hand and online test matters.
                    insertIndex = GetMoveIndex(UserItems,item, curItem => 
                        item.GetId() != UserProxy.Instance.CurrentUserNo
                     && (!curItem.IsHandSpeak || !curItem.IsOnline));
                }
                else
                {
                    // An offline demoted member goes before the first offline audience item.
                    insertIndex = GetMoveIndex(UserItems, item,curItem =>
                        !curItem.IsOnline
                     && item.GetId() != UserProxy.Instance.CurrentUserNo);
                }
                SyncContextSend(() =>
                {
                    // The item is inserted into the audience before it leaves the stage, within
                    // one UI call, so it is never missing from both lists.
                    SetUserSpeak(item, false);
                    UserItems.Insert(insertIndex, item);
                    SpeakUserItems.Remove(item);
                });
                // Demoted items rejoin the audience counts.
                if (item.IsOnline)
                {
                    UserGroupModel.OnlineCount++;
                }
                UserGroupModel.TotalCount++;
            }
            foreach (var item in userItems)
            {
                // An empty speaker list skips the promotion pass.
                if (!speakIds.Any())
                {
                    break;
                }
                // Pass two promotes audience items listed in the subject. Example: with subject
                // ids {B} and audience [A, B], B moves to the stage before the first offline stage
                // item.
                if (!speakIds.Contains(item.GetId()))
                {
                    continue;
                }
                int insertIndex = -1;
                if (item.GetId() == UserProxy.Instance.CurrentUserNo)
                {
                    insertIndex = 0;
                }
                else
                {
                    insertIndex = GetMoveIndex(SpeakUserItems,item, curItem =>
                        !curItem.IsOnline
                     && item.GetId() != UserProxy.Instance.CurrentUserNo);
                }
                SyncContextSend(() =>
                {
                    SetUserSpeak(item, true);
                    SpeakUserItems.Insert(insertIndex, item);
                    UserItems.Remove(item);
                });
                // Promoted items leave the audience counts.
                UserGroupModel.TotalCount--;
                if (item.IsOnline)
                {
                    UserGroupModel.OnlineCount--;
                }
            }
            
            // The user's own speaker state is set after both passes.
            SetSelfSpeakStatus(speakIds);
        }

        //更新自己的发言状态
        private void SetSelfSpeakStatus(IEnumerable<string> speakIds)
        {
            // The presenter is always a speaker; anyone else is a speaker only when listed in the
            // subject.
            var isSpeaker = IsPresenter || speakIds.Contains(UserProxy.Instance.CurrentUserNo);
            _isSpeaker = isSpeaker;
            _videoModel.SetUserSpeakStatus(isSpeaker);
        }

        public void SetUserSpeak(MeetingUserItemModel item, bool isSpeak)
        {
            // Promotion clears the raised hand; demotion clears the speaking flag.
            if (isSpeak)
            {
                item.GroupModel = SpeakGroupModel;
                item.IsSpeak = true;
                item.IsHandSpeak = false;
                return;
            }
            item.GroupModel = UserGroupModel;
            item.IsSpeak = false;
            item.IsSpeaking = false;
        }

        private void XmppClientOnOnUpdateSubject(string subject)
        {
            // Every subject change from the room becomes a full speaker resync through the queue.
            Sort(LiveActionType.StopSpeak, subject);
        }

        private void XmppClientOnOnRemoveUser(string userId)
        {
            // Departures are handled on the queue.
            Sort(LiveActionType.RemoveUser, userId);
        }

        private void XmppClientOnOnMessage(string userId, string msg, bool isPrivate)
        {
            // Live control messages go to the action handler, and all other messages go to the
            // chat.
            var data = ChatProcess2.GetMessageData(msg);
            if (ChatProcess2.IsLive(data))
            {
                ReceiveMeetingAction(userId, data);
                return;
            }
            ReceiveMeetingMessage(userId, msg, data);
        }

        private void ReceiveMeetingMessage(string userId, string msg, ClientMessageData data)
        {
            // The current user's own messages echoed back by the room are not shown again.
            if (UserProxy.IsCurUser(userId))
            {
                return;
            }
            _chatMessage?.ReceiveMessage(msg, userId);
        }

        private void ReceiveMeetingAction(string userId, ClientMessageData data)
        {
            // Messages without a video part are ignored.
            if (data?.Video == null)
            {
                return;
            }
            var actionType = data.Video.ActionType;
            switch (actionType)
            {
                case LiveActionType.StopMeeting:
                    // Stop, force-stop, agree and invite are acted on only when sent by the
                    // presenter.
                    if (!IsFromPresenter(userId))
                    {
                        break;
                    }
                    ReceiveEndMeeting();
                    break;
                case LiveActionType.HandSpeak:
                    ReceiveHandSpeak(userId);
                    return;
                case LiveActionType.AddUser:
                    // The added ids come from the message's video part.
                    ReceiveAddUser(data.Video.AddUserIds);
                    break;
                case LiveActionType.CancelHandSpeak:
                    ReceiveCancelHandSpeak(userId);
                    break;
                case LiveActionType.ForceStopSpeak:
                    if (!IsFromPresenter(userId))
                    {
                        break;
                    }
                    ReceiveForceStopSpeak();
                    break;
                case LiveActionType.IsAgreeSpeak:
                    if (!IsFromPresenter(userId))
                    {
                        break;
                    }
                    ReceiveAgreeSpeak();
                    break;
                case LiveActionType.IsInviteSpeak:
                    if (!IsFromPresenter(userId))
                    {
                        break;
                    }
                    ReceiveInviteSpeak();
                    break;
            }
        }

        private bool IsFromPresenter(string userId)
        {
            // A null or empty sender never counts as the presenter.
            return !string.IsNullOrEmpty(userId) && userId == _presenterId;
        }

        private void XmppClientOnOnAddUserCompleted()
        {
            // Queued so it runs after the join entries the room raised before it.
            Sort(LiveActionType.AddUserCompleted, null);
        }

        private void UserAddCompleted()
        {
            // From here on, join and leave hints are shown.
            _addUserCompleted = true;
            Task.Factory.StartNew(() => SimpleIoc.Default.GetInstance<MeetingService>().EnterMeeting(MeetingId))
                .ContinueWith(task =>
                {
                    // The video model is told login is done whatever the EnterMeeting result is; a
                    // failure is only logged.
                    _videoModel.LoginCompleted();
                    if (task.IsFaulted || !task.Result)
                    {
                        LogHelper.WriteLog("进入会议室接口出错", task.Exception);
                    }
                });
        }

        private void XmppClientOnOnAddUser(string userId)
        {
            // Each room join becomes a SortOnline entry, which also covers unknown users.
            Sort(LiveActionType.SortOnline, userId);
        }

        private void XmppClientOnOnLoginResult(UserLoginStatus status)
        {
            // The handler is raised by the client, so the throw in the default case surfaces on
            // the client's event thread.
            switch (status)
            {
                case UserLoginStatus.AccountNotExist:
                    // A missing account is registered and the login repeated; the new result comes
                    // back through this same handler.
                    if (MeetingExtension.RegistCenterUser())
                    {
                        _xmppClient.Login(MyXmppObject.RegisterUser.UserName, MyXmppObject.RegisterUser.PassWord);
                    }
                    else
                    {
                        LogHelper.WriteLog("注册云端账户失败");
                        LoginCenterError();
                    }
                    break;
                case UserLoginStatus.PasswordWrong:
                    LogHelper.WriteLog("连接云端服务器失败");
                    if (_isLoginCompleted)
                    {
                        StartReconnect();
                    }
                    else
                    {
                        LoginCenterError();
                    }
                    break;
                case UserLoginStatus.LoginOtherPlace:
                    LoginOtherPlace();
                    break;
                case UserLoginStatus.ErrorNull:
                    // The success path: it marks login done and enters the room, which raises the
                    // join and completion events.
                    _isLoginCompleted = true;

                    _xmppClient.EnterRoom();
                    break;
                case UserLoginStatus.Disconnecting:
                case UserLoginStatus.ConnectionErrorCmppActive:
                    // Both connection losses reconnect without checking whether a login ever
                    // succeeded.
                    StartReconnect();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("status", status, null);
            }
        }

        private void LoginCenterError()
        {
            _videoModel.LoginCenterError();
        }

        private void LoginOtherPlace()
        {
            // The account is in use elsewhere, so the connection is closed; closing also cancels
            // the queue token, which stops any later reconnect.
            LogHelper.WriteLog("当前账号在其它位置登陆");
            CloseXmpp();
            _videoModel.OtherPlaceLoginCenter();
        }
        
        public void CloseXmpp()
        {
            // Handlers are detached before Close, so closing raises no callbacks into this model.
            // The cancel then stops the queue loop and blocks Reconnect.
            DisponseXmpp();
            _xmppClient?.Close();
            _sortToken?.Cancel();
        }

        private void DisponseXmpp()
        {
            // Safe before the first login, when no client exists yet.
            if (_xmppClient == null)
            {
                return;
            }
            // Detaches the seven handlers that LoginCenterIm attaches.
            _xmppClient.OnLoginResult -= XmppClientOnOnLoginResult;
            _xmppClient.OnAddUser -= XmppClientOnOnAddUser;
            _xmppClient.OnAddUserCompleted -= XmppClientOnOnAddUserCompleted;
            _xmppClient.OnMessage -= XmppClientOnOnMessage;
            _xmppClient.OnRemoveUser -= XmppClientOnOnRemoveUser;
            _xmppClient.OnUpdateSubject -= XmppClientOnOnUpdateSubject;
            _xmppClient.OnUnlockCreateRoomPrivious -= XmppClientOnOnUnlockCreateRoomPrivious;
        }

        private void StartReconnect()
        {
            // The old client's events are detached so it no longer drives this model, and the new
            // login runs on a pool thread.
            DisponseXmpp();
            Task.Factory.StartNew(Reconnect);
        }

        private void Reconnect()
        {
            // One-second pause before retrying. If the model was closed or never loaded, no login
            // is made.
            Thread.Sleep(1000);
            if (_sortToken == null || _sortToken.IsCancellationRequested)
            {
                return;
            }
            LogHelper.WriteLog("视频会议xmpp开始重连...");
            // Builds a fresh client and logs in again, reattaching all handlers.
            LoginCenterIm();
        }

        #endregion
    }
}
