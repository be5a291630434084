/*
 * Keeps the participant list for one group's live session. InitUsers builds one LiveUserItemModel
 * per group member that has an organization node and marks who has already entered. Later server
 * notices (enter, leave, hand raise, speaking, presenter change, invitation replies) find the row
 * by user number and update its flags and the entry count. Init must run before InitUsers, because
 * the meeting, group and presenter ids it stores are used to build rows and mark the presenter.
 * The invite, cancel and agree commands first check offline status, then set the panel flags and
 * let the row send the message to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.ViewModels.Common;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WelriLix.proxys.vos;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using WelriLix.Common;

namespace WelriLix.ViewModels.Live
{
    /// <summary>
    /// 直播视频的用户列表
    /// </summary>
    public class LiveUserListControlModel : CommonModelBase
    {
        /// <summary>
        /// 所在的直播窗口
        /// </summary>
        public LiveMainWindowViewModel Parent { get; set; }

        /// <summary>
        /// Raised by AgreeSpeak after the agree message has been sent, with the user number of the
        /// member the presenter allowed to speak.
        /// </summary>
        public delegate void AgreeSpeakEvent(string speakerId);
        public event AgreeSpeakEvent AgreeSpeakEventICommand;
       
        #region 字段
        /// <summary>
        /// Compared with each member's user number in InitUsers to mark the presenter row;
        /// SetPresenter replaces it on every presenter change.
        /// </summary>
        private string _presenterId;
        private string _mettingId;
        private string _groupId;
        private ObservableCollection<LiveUserItemModel> _userItems;
        private int _enterCount;
        private int _totalCount;
        private bool _isPresenter;
        /// <summary>
        /// Panel-level flag for an outstanding speak invitation; InviteSpeak sets it, and cancel,
        /// refuse, accept, speak start and presenter change clear it.
        /// </summary>
        private bool _IsInviteSpeaking;
        private bool _isInvatePresenting;
        private bool _isLiveRuning;
        #endregion
        #region 属性
        /// <summary>
        /// True from the moment the presenter agrees, or a member accepts an invitation, until that
        /// member starts speaking, fails or leaves; _readySpeakUserId names that member.
        /// </summary>
        public bool IsReadySpeaking
        {
            get { return _isReadySpeaking; }
            set { Set(() => IsReadySpeaking, ref _isReadySpeaking, value); }
        }

        /// <summary>
        /// 直播是否在运行
        /// </summary>
        public bool IsLiveRuning
        {
            get { return _isLiveRuning; }
            set { Set(() => IsLiveRuning, ref _isLiveRuning, value); }
        }
        /// <summary>
        /// 是否邀请主持状态中
        /// </summary>
        public bool IsInvatePresenting
        {
            get { return _isInvatePresenting; }
            set { Set(() => IsInvatePresenting, ref _isInvatePresenting, value); }
        }

        public ICommand InviteSpeakCommand { get; set; }
        public ICommand CancelInviteSpeakCommand { get; set; }
        public ICommand InvitePresenterCommand { get; set; }
        public ICommand CancelInvitePresenterCommand { get; set; }

        ICommand _speakCloseCommand;
        /// <summary>
        /// 关闭可发言
        /// </summary>
        public ICommand SpeakCloseCommand
        {
            get { return _speakCloseCommand; }
            set { Set(() => SpeakCloseCommand, ref _speakCloseCommand, value); }
        }
        /// <summary>
        /// 同意发言
        /// </summary>
        public ICommand AgreeSpeakCommand { get; set; }
        /// <summary>
        /// 是否邀请发言
        /// </summary>
        public bool IsInviteSpeaking
        {
            get { return _IsInviteSpeaking; }
            set { Set("IsInviteSpeaking", ref _IsInviteSpeaking, value); }
        }
        /// <summary>
        /// 是否是主持人
        /// </summary>
        public bool IsPresenter
        {
            get { return _isPresenter; }
            set { Set("IsPresenter", ref _isPresenter, value); }
        }
        /// <summary>
        /// 所有用户数
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set { Set("TotalCount", ref _totalCount, value); }
        }
        /// <summary>
        /// 进入直播的成员
        /// </summary>
        public int EnterCount
        {
            get { return _enterCount; }
            set { Set("EnterCount", ref _enterCount, value); }
        }
        /// <summary>
        /// 与会成员列表
        /// </summary>
        public ObservableCollection<LiveUserItemModel> UserItems
        {
            get { return _userItems; }
            set { Set("UserItems", ref _userItems, value); }
        }
        private bool _isReadySpeaking;
        /// <summary>
        /// Set together with IsReadySpeaking; UserLeave compares it with the leaving user to drop
        /// the pending state.
        /// </summary>
        private string _readySpeakUserId;
        #endregion
        #region 初始化内容
        protected override void Initialize()
        {
            base.Initialize();
            // Assigned to the backing field, so no change notification is raised; the collection
            // is later filled and cleared in place rather than replaced.
            _userItems = new ObservableCollection<LiveUserItemModel>();
        }
        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // Each command takes the clicked row's LiveUserItemModel as its parameter and routes
            // it to the matching private handler.
            InviteSpeakCommand = new RelayCommand<LiveUserItemModel>(InviteSpeak);
            CancelInviteSpeakCommand = new RelayCommand<LiveUserItemModel>(CancelInviteSpeak);
            InvitePresenterCommand = new RelayCommand<LiveUserItemModel>(InvitePresenter);
            CancelInvitePresenterCommand = new RelayCommand<LiveUserItemModel>(CancelInvitePresenter);
            AgreeSpeakCommand = new RelayCommand<LiveUserItemModel>(AgreeSpeak);                 
        }
        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // Group membership changes arrive through the default messenger under the group-member
            // token; the handler filters them by group id.
            Messenger.Default.Register<WelriLix.proxys.MemberChangedArgs>(this,PlainObject.Enum.MessengerTokenEnum.GroupMemberChanged,GroupMemberChanged);
        }
        private void GroupMemberChanged(WelriLix.proxys.MemberChangedArgs arg)
        {
            if (arg.GroupName != _groupId)
                return;
            // Only additions are handled, so a member who leaves the group keeps their row.
            if (arg.Add == false)//不管离开
                return;
            string userId = arg.UserNo;
            // A user who already has a row is not added twice.
            LiveUserItemModel finds = UserItems.ToList().FirstOrDefault(m => m.UserNo == userId);
            if (finds != null)
                return;
            // When the organization data has no node for the user, no row is added.
            IEnumerable<PropertyNodeItem> newmodels = OrganizationDataProxy.Instance.GetNode(userId);
            if (newmodels == null || !newmodels.Any())
                return;

            finds = new LiveUserItemModel(_mettingId,_groupId, newmodels.First()) { Parent = this };
            // The row is added through SyncContextSend, so the collection change happens on that
            // context; LeaveLive here only sets the offline icon, because a new row has not
            // entered yet.
            SyncContextSend(() =>
            {
                finds.LeaveLive();
                UserItems.Add(finds);
            });
        }
        #endregion
        #region 业务
        /// <summary>
        /// 取消邀请主持
        /// </summary>
        /// <param name="model"></param>
        void CancelInvitePresenter(LiveUserItemModel model)
        {
            // Offline users get a dialog and nothing is sent; the panel flag is cleared before the
            // row sends the cancel message.
            if (CheckUserIsOffline())
                return;
            IsInvatePresenting = false;
            model.CancelInvitePresenter();
        }
        /// <summary>
        /// 邀请成为主持
        /// </summary>
        /// <param name="model"></param>
        void InvitePresenter(LiveUserItemModel model)
        {
            if (CheckUserIsOffline())
                return;
            IsInvatePresenting = true;
            model.InvitePresenter();
        }
        /// <summary>
        /// 取消邀请发言
        /// </summary>
        /// <param name="model"></param>
        void CancelInviteSpeak(LiveUserItemModel model)
        {
            if (CheckUserIsOffline())
                return;
            IsInviteSpeaking = false;
            model.CancelInviteSpeak();
        }
        /// <summary>
        /// 邀请成为发言人
        /// </summary>
        /// <param name="model"></param>
        void InviteSpeak(LiveUserItemModel model)
        {
            if (CheckUserIsOffline())
                return;
            IsInviteSpeaking = true;
            model.InviteSpeak();
        }
        /// <summary>
        /// Must run before InitUsers and before any command, since rows are built with the meeting
        /// and group ids stored here.
        /// </summary>
        public void Init(string mettingId, string groupId, string presenterId)
        {
            _mettingId = mettingId;
            _groupId = groupId;
            SetPresenter(presenterId);
        }
        private void SetPresenter(string presenterId)
        {
            _presenterId = presenterId;
            // IsPresenter is the local user's role: it is true only when the presenter id equals
            // the current user's number.
            IsPresenter = presenterId == UserProxy.Instance.CurrentUserNo;
        }
        public void InitUsers(IEnumerable<PlainObject.Live.LiveMemberInfo> memberInfos)
        {
            // Clearing first lets a repeated call rebuild the list; if the group model is not
            // found, the list stays empty and the counts keep their old values.
            _userItems.Clear();
            WelriLix.mvc.proxys.GroupInfoDir.GroupInfoModelBase model = WelriLix.mvc.proxys.GroupDir.GroupFactory.GetGroupModel(_groupId);
            if (model == null)
                return;
            IEnumerable<PropertyNodeItem> nodes = OrganizationDataProxy.NodeLst;
            int entercount = 0;
            int count = 0;
            foreach (var m in model.Members.ToList())
            {
                // Members without a node in the organization list are skipped and are not counted
                // in TotalCount.
                PropertyNodeItem node = nodes.FirstOrDefault(n => n.id == WelriLix.mvc.proxys.GroupDir.GroupFactory.GetUserNo(m));
                if (node != null)
                {
                    LiveUserItemModel im = new LiveUserItemModel(_mettingId, _groupId, node) { Parent = this };
                    var memberinfo = memberInfos.FirstOrDefault(mi => mi.Id == WelriLix.mvc.proxys.GroupDir.GroupFactory.GetUserNo(m));
                    // A member missing from memberInfos has not entered the live and gets the
                    // offline icon; otherwise EnterLive records the enter time and the client
                    // type.
                    if (memberinfo == null)
                    {
                        im.LeaveLive();
                    }
                    else
                    {
                        im.EnterLive(memberinfo.EnterTime, memberinfo.Client);
                        entercount += 1;
                    }
                    if (WelriLix.mvc.proxys.GroupDir.GroupFactory.GetUserNo(m) == _presenterId)
                        im.IsPresenter = true;
                    count += 1;
                    _userItems.Add(im);
                }
            }
            // Example: 5 group members, 4 of them with nodes, 3 of those in memberInfos, gives
            // TotalCount 4 and EnterCount 3.
            EnterCount = entercount;
            TotalCount = count;
            _userItems.Sort();
        }
        #endregion
        #region 会中服务器消息通知
        /// <summary>
        /// 主持人改变
        /// </summary>
        /// <param name="userNo"></param>
        public void PresenterChange(string userNo)
        {
            // Any presenter change drops every outstanding invitation and raised hand, both on the
            // panel and on each row.
            SetPresenter(userNo);
            IsInviteSpeaking = false;
            IsInvatePresenting = false;
            foreach (var um in _userItems.ToList())
            {
                um.IsSpeakAsk = false;
                um.IsInvitePresenter = false;
                um.IsInviteSpeak = false;
                if (um.UserNo == userNo)
                {
                    um.IsPresenter = true;
                    // Only the new presenter's speaking flag is cleared; other rows keep theirs.
                    if (um.IsSpeaking)
                        um.IsSpeaking = false;
                }
                else
                    um.IsPresenter = false;
            }
            _userItems.Sort();
        }
        /// <summary>
        /// 接受主持人
        /// </summary>
        /// <param name="userNo"></param>
        public void AcceptInvitePresenter(string userNo)
        {
            // Accepting and refusing both only clear the pending presenter invitation here; the
            // presenter flags themselves change in PresenterChange.
            RefuseInvitePresenter(userNo);
        }
        /// <summary>
        /// 其他人拒绝成为主持人
        /// </summary>
        /// <param name="userNo"></param>
        public void RefuseInvitePresenter(string userNo)
        {
            // The panel flag is cleared even when the user has no row.
            IsInvatePresenting = false;
            LiveUserItemModel model = _userItems.ToList().FirstOrDefault(m => m.UserNo == userNo);
            if (model == null)//是否未从服务器获取所有人
                return;
            model.IsInvitePresenter = false;
        }
        /// <summary>
        /// 用户进入视频
        /// </summary>
        /// <param name="userNo"></param>
        /// <param name="enterTime"></param>
        public void UserEnter(string userNo, string enterTime, WelriLix.PlainObject.Enum.LiveClientType client)
        {
            LiveUserItemModel model = _userItems.ToList().FirstOrDefault(m => m.UserNo == userNo);
            if (model == null)//是否未从服务器获取所有人
                return;
            // EnterLive returns false for a user already marked as entered, so a repeated enter
            // notice does not raise EnterCount twice; it still refreshes the icon and client type.
            if (model.EnterLive(enterTime, client))
                EnterCount += 1;
            _userItems.Sort();
        }
        /// <summary>
        /// 用户离开视频
        /// </summary>
        /// <param name="userNo"></param>
        public void UserLeave(string userNo)
        {
            // If the leaving user is the one cleared to speak, the ready state is dropped before
            // the lookup, even when that user has no row.
            if (IsReadySpeaking && _readySpeakUserId == userNo)
            {
                CloseReadySpeaking();
            }
            LiveUserItemModel model = _userItems.ToList().FirstOrDefault(m => m.UserNo == userNo);
            if (model == null)//是否未从服务器获取所有人
                return;
            // Pending invitations to a leaving user are treated as refused, which also clears the
            // matching panel flags.
            if (model.IsInviteSpeak)
                RefuseInviteSpeak(userNo);//自动拒绝邀请发言
            if (model.IsInvitePresenter)
                RefuseInvitePresenter(userNo);//自动拒绝邀请主持
            // LeaveLive returns false for a user not marked as entered, so EnterCount only drops
            // for a user who was counted.
            if (model.LeaveLive())
                EnterCount -= 1;
            _userItems.Sort();
        }
        /// <summary>
        /// 用户举手请求发言
        /// </summary>
        /// <param name="userNo"></param>
        public void HandAsk(string userNo)
        {
            // Hand raises are ignored while the live is not running, and also from users not
            // marked as entered.
            if (IsLiveRuning == false)
                return;
            LiveUserItemModel model = _userItems.ToList().FirstOrDefault(m => m.UserNo == userNo);
            if (model == null)//是否未从服务器获取所有人
                return;
            if (model.IsEnterLive == false)
                return;
            model.IsSpeakAsk = true;
            _userItems.Sort();
        }
        /// <summary>
        /// 取消举手
        /// </summary>
        /// <param name="userNo"></param>
        public void HandAskCancel(string userNo)
        {
            LiveUserItemModel model = _userItems.ToList().FirstOrDefault(m => m.UserNo == userNo);
            if (model == null)//是否未从服务器获取所有人
                return;
            model.IsSpeakAsk = false;
            _userItems.Sort();
        }
        /// <summary>
        /// 接收发言邀请
        /// </summary>
        /// <param name="userNo"></param>
        public void AcceptInviteSpeak(string userNo)
        {
            LiveUserItemModel model = _userItems.ToList().FirstOrDefault(m => m.UserNo == userNo);
            if (model == null)//是否未从服务器获取所有人
                return;
            // Accepting clears the invitation and puts the user in the ready-to-speak state until
            // SpeakStart, SpeakFail or UserLeave closes it.
            model.IsInviteSpeak = false;
            IsInviteSpeaking = false;
            SetReadySpeaking(userNo);
        }
        public void SetReadySpeaking(string readySpeakId)
        {
            IsReadySpeaking = true;
            this._readySpeakUserId = readySpeakId;
        }
        public void CloseReadySpeaking()
        {
            IsReadySpeaking = false;
            this._readySpeakUserId = string.Empty;
        }
        /// <summary>
        /// 发言失败
        /// </summary>
        /// <param name="userNo"></param>
        public void SpeakFail(string userNo)
        {
            // Only the ready state is cleared; userNo is not used.
            CloseReadySpeaking();
        }
        /// <summary>
        /// 取消用户发言请求
        /// </summary>
        public void LocalCancelUserAsk()
        {
            // Each pending speak invitation goes through CancelInviteSpeak, which sends a cancel
            // message and applies the offline check per row, so when offline a dialog appears for
            // each invited user.
            foreach (var userItem in UserItems.ToList())
            {
                if (userItem.IsSpeakAsk)
                    userItem.IsSpeakAsk = false;
                if (userItem.IsInviteSpeak)
                    CancelInviteSpeak(userItem);
            }
            _userItems.Sort();
        }
        /// <summary>
        /// 用户开始发言
        /// </summary>
        /// <param name="userNo"></param>
        public void SpeakStart(string userNo, string oldSpeakerId = null)
        {
            // Each row with this user number is marked as speaking and loses its raised hand and
            // its invitation.
            foreach (var item in _userItems.ToList())
            {
                if (item.UserNo == userNo)
                {
                    item.IsSpeaking = true;
                    item.IsSpeakAsk = false;
                    item.IsInviteSpeak = false;
                }
            }
            IsInviteSpeaking = false;
            CloseReadySpeaking();
            // When a previous speaker is given, that row's speaking flag is cleared, so only the
            // new speaker stays marked.
            if (!string.IsNullOrEmpty(oldSpeakerId))
            {
                SpeakEnd(oldSpeakerId);
            }
            _userItems.Sort();
        }
        /// <summary>
        /// 用户停止发言
        /// </summary>
        /// <param name="userNo"></param>
        public void SpeakEnd(string userNo)
        {
            LiveUserItemModel model = _userItems.ToList().FirstOrDefault(m => m.UserNo == userNo);
            if (model == null)//是否未从服务器获取所有人
                return;
            // Only the flag changes; this method does not re-sort the list.
            model.IsSpeaking = false;
        }
        /// <summary>
        /// 拒绝发言
        /// </summary>
        /// <param name="userNo"></param>
        public void RefuseInviteSpeak(string userNo)
        {
            IsInviteSpeaking = false;
            LiveUserItemModel model = _userItems.ToList().FirstOrDefault(m => m.UserNo == userNo);
            if (model == null)//是否未从服务器获取所有人
                return;
            model.IsInviteSpeak = false;
        }
        #endregion
        #region 内部方法
        bool CheckUserIsOffline()
        {
            // Shows a dialog when offline and returns true, so the calling command stops before it
            // changes state or sends anything.
            bool isoffline = UserStatusProxy.Instance.GetIsOffline();
            if (isoffline)
                this.ShowDialog("您当前为离线状态无法操作");
            return isoffline;
        }
        #endregion
        /// <summary>
        /// 用户发言主持人同意发言
        /// </summary>
        /// <param name="model"></param>
        void AgreeSpeak(LiveUserItemModel model)
        {
            if (CheckUserIsOffline())
                return;
            // The agree message is sent first; then this user becomes the ready speaker and loses
            // the raised hand, and subscribers are notified last.
            XmppServerLive.SendAgreeSpeakMessage(_mettingId, model.UserNo);            
            SetReadySpeaking(model.UserNo);
           
            model.IsSpeakAsk = false;
            WelriLix.Common.LogHelper.SaveLogInfo(this.GetType(), "#266#主持人同意发言#userno=" + model.UserNo);
            if (AgreeSpeakEventICommand != null)
            {
                AgreeSpeakEventICommand(model.UserNo);
            }         
        }
        public string GetSpeakerName(string speakerId)
        {
            // Returns the display name of the row with this user number, or an empty string when
            // no row matches.
            LiveUserItemModel model = _userItems.ToList().FirstOrDefault(m => m.UserNo == speakerId);
            if (model != null)
                return model.UserName;           
            return string.Empty;
           
        }
    }
    /// <summary>
    /// 直播成员
    /// </summary>
    public class LiveUserItemModel : CommonModelBase, IComparable
    {
        /// <summary>
        /// 所在的参会人列表
        /// </summary>
        public LiveUserListControlModel Parent { get; set; }


        public ICommand ShowInfoCommand { get; set; }

        /// <summary>
        /// 用户头像
        /// </summary>
        public System.Windows.Media.Imaging.BitmapFrame Icon
        {
            get { return _icon; }
            set { this.Set("Icon", ref _icon, value); }
        }

        /// <summary>
        /// The user number comes from the organization node id and cannot change after
        /// construction.
        /// </summary>
        public string UserNo
        { get { return _item.id; } }
        /// <summary>
        /// 是否进入直播
        /// </summary>
        public bool IsEnterLive
        {
            get { return _isEnterLive; }
            set { Set("IsEnterLive", ref _isEnterLive, value); }
        }
        /// <summary>
        /// 是否正在发言
        /// </summary>
        public bool IsSpeaking
        {
            get { return _isSpeaking; }
            set { Set("IsSpeaking", ref _isSpeaking, value); }
        }
        /// <summary>
        /// 是否举手请求发言
        /// </summary>
        public bool IsSpeakAsk
        {
            get { return _isSpeakAsk; }
            set { Set("IsSpeakAsk", ref _isSpeakAsk, value); }
        }
        /// <summary>
        /// 是否邀请发言中
        /// </summary>
        public bool IsInviteSpeak
        {
            get { return _isInvatiSpeak; }
            set { Set("IsInviteSpeak", ref _isInvatiSpeak, value); }
        }
        /// <summary>
        /// 是否邀请主持中
        /// </summary>
        public bool IsInvitePresenter
        {
            get { return _isInvitePresenter; }
            set { Set("IsInvitePresenter", ref _isInvitePresenter, value); }
        }
        /// <summary>
        /// 是否为主持人
        /// </summary>
        public bool IsPresenter
        {
            get { return _isPresenter; }
            set { Set("IsPresenter", ref _isPresenter, value); }
        }
        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set { Set("UserName", ref _userName, value); }
        }

        #region 字段
        WelriLix.proxys.vos.PropertyNodeItem _item;
        string _userName;
        bool _isPresenter;
        bool _isSpeakAsk;//是否举手请求发言
        bool _isSpeaking;//是否正在发言
        bool _isEnterLive;//是否进入视频（或记录状态）
        DateTime _enterTime;//第一次进入视频时间
        string _mettingId;
        string _groupId;
        private System.Windows.Media.Imaging.BitmapFrame _icon;
        private bool _isInvatiSpeak;

        /// <summary>
        /// Client type as last reported to EnterLive; InvitePresenter refuses Web clients based on
        /// it.
        /// </summary>
        private WelriLix.PlainObject.Enum.LiveClientType _clientType;
        private bool _isInvitePresenter;
        #endregion
        public LiveUserItemModel(string mettingId, string groupId, WelriLix.proxys.vos.PropertyNodeItem item)
        {
            _mettingId = mettingId;
            _groupId = groupId;
            this._item = item;
            // The display name starts as the node name; the icon stays unset until EnterLive or
            // LeaveLive runs.
            this._userName = item.nodeName;            
        }        
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            ShowInfoCommand = new RelayCommand(ShowInfo);
            
        }

        private void ShowInfo()
        {
            // Sends the _showUserInfo notification with this row's user number through the
            // application facade.
            facd.AppFacde.GetInstance().SendNotification("_showUserInfo", UserNo);
        }
        #region 服务器消息
        /// <summary>
        /// 邀请主持
        /// </summary>
        public void InvitePresenter()
        {
            // Web clients get a dialog, no invitation is sent, and the row's invitation flag stays
            // unset.
            if (this._clientType == PlainObject.Enum.LiveClientType.Web)
            {
                this.ShowDialog("此用户没有使用Messenger客户端进入会议，无法响应您的请求");
                return;
            }
            this.IsInvitePresenter = true;
            XmppServerLive.SendInvitePresenterMessage(_mettingId, UserNo);
        }
        /// <summary>
        /// 取消邀请主持
        /// </summary>
        public void CancelInvitePresenter()
        {
            this.IsInvitePresenter = false;
            XmppServerLive.SendCancelInvitePresenterMessage(_mettingId, UserNo);
        }
        /// <summary>
        /// 取消邀请发言
        /// </summary>
        public void CancelInviteSpeak()
        {
            IsInviteSpeak = false;
            XmppServerLive.SendCancelInviteSpeakMessage(_mettingId, UserNo);
        }
        /// <summary>
        /// 邀请发言
        /// </summary>
        public void InviteSpeak()
        {
            IsInviteSpeak = true;
            XmppServerLive.SendInviteSpeakMessage(_mettingId, UserNo);
        }
        /// <summary>
        /// 进入视频
        /// </summary>
        /// <returns>是否成功</returns>
        public bool EnterLive(string enterTime, WelriLix.PlainObject.Enum.LiveClientType clientType)
        {           
            // The online icon and the client type are set on every call, even for a user already
            // entered; only the first call sets IsEnterLive and records the time.
            Icon = WelriLix.mvc.proxys.UserIconProxy.Instance.GetUserFrame(UserNo, PlainObject.Enum.UserState.Online, PlainObject.Enum.ImageSize.Size40, false);
            this._clientType = clientType;
            if (_isEnterLive)
                return false;
            IsEnterLive = true;
            // If enterTime does not parse, TryParse leaves _enterTime at DateTime.MinValue, which
            // places that user last among entered users.
            DateTime.TryParse(enterTime, out _enterTime);
            return true;
        }
        /// <summary>
        /// 离开视频
        /// </summary>
        /// <returns>是否成功</returns>
        public bool LeaveLive()
        {
            // The offline icon is set even for a user who never entered; leaving also clears the
            // raised hand and the speaking flag.
            Icon = WelriLix.mvc.proxys.UserIconProxy.Instance.GetUserFrame(UserNo, PlainObject.Enum.UserState.Offline, PlainObject.Enum.ImageSize.Size40, false);
            if (_isEnterLive == false)
                return false;
            IsEnterLive = false;
            IsSpeakAsk = false;
            IsSpeaking = false;
            return true;
        }
        #endregion

        /// <summary>
        /// Ranks rows in this order: the current user, the presenter, the speaker, raised hands,
        /// entered users, then the rest. Among entered users the later enter time comes first, for
        /// example 10:05 before 10:00, because the other row's time is compared with this one.
        /// Users outside the live are ordered by ascending orderId, then by name without regard to
        /// case.
        /// </summary>
        public int CompareTo(object obj)
        {
            LiveUserItemModel model = obj as LiveUserItemModel;
            if (_item.id == WelriLix.proxys.UserProxy.Instance.CurrentUserNo)
                return -1;
            if (model._item.id == WelriLix.proxys.UserProxy.Instance.CurrentUserNo)
                return 1;
            if (_isPresenter)
                return -1;
            if (model._isPresenter)
                return 1;
            if (IsSpeaking)
                return -1;
            if (model.IsSpeaking)
                return 1;
            if (IsSpeakAsk != model.IsSpeakAsk)
            {
                if (IsSpeakAsk)
                    return -1;
                return 1;
            }
            // When both rows have raised hands, this row is reported as coming after the other
            // one.
            if (IsSpeakAsk)
            {
                return 1;
            }
            if (_isEnterLive != model.IsEnterLive)
            {
                if (_isEnterLive)
                    return -1;
                return 1;
            }
            if (_isEnterLive == true)//进入视频的用户排序
            {
                return model._enterTime.CompareTo(_enterTime);
            }
            //离开用户的排序规则
            if (_item.orderId != model._item.orderId)
            {
                return _item.orderId < model._item.orderId ? -1 : 1;
            }
            return string.Compare(this.UserName, model.UserName, true);
        }
    }
}
