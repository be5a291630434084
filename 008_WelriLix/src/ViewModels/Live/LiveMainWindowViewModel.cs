/*
 * Drives one live meeting window: it loads the meeting record, works out whether the logged-in
 * user is creator, presenter or current speaker, and switches the view between the pre-start
 * curtain and the video conference panel. Live actions arrive through the MvvmLight messenger
 * under the LiveMessage token, are filtered to this meeting and its group, shown in the chat
 * model, and then dispatched on the UI context to one Receive handler per action type.
 * Meeting-level actions (start, continue, pause, stop, cancel, host change) first call
 * LiveMettingService and broadcast through XmppServerLive only when the returned Status is 0. RTMP
 * pushing and pulling go through the shared OnVideoConferenceVModel. _nowStreamId tracks the
 * active stream, and isAllowPlugFlow holds back a second push until a push fails, is stopped or a
 * pull begins. Most handlers read _mettingInfo, which stays null until Loaded has fetched it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CommonServiceLocator;
using ManageLiteAV;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WelriLix.Common;
using WelriLix.Common.Extend;
using WelriLix.Common.Login;
using WelriLix.Common.Receive;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Live;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.Services;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.Facilityc;
using WelriLix.ViewModels.Live.Chat;

namespace WelriLix.ViewModels.Live
{
    /// <summary>
    /// 直播主窗体
    /// </summary>
    public class LiveMainWindowViewModel : CommonModelBase
    {
        /// <summary>
        /// 当前流Id
        /// </summary>
        private string _nowStreamId;

        /// <summary>
        /// BUG调试窗体是否打开， 调试需要
        /// </summary>
        private bool deBugWindowsIsOpen = false;

        /// <summary>
        /// 是否已开始
        /// </summary>
        private bool IsOnLive { get; set; } = false;

        /// <summary>
        /// 加载事件
        /// </summary>
        public ICommand LoadedCommand { get; set; }

        /// <summary>
        /// 点击打开底部工具栏
        /// </summary>
        public ICommand OpenConference { get; private set; }

        /// <summary>
        /// 点击开始
        /// </summary>
        public ICommand StartConference { get; private set; } 
        /// <summary>
        /// 点击Debug设施设备
        /// </summary>
        
        public ICommand ClickFacilitycDebug { get; private set; }

        /// <summary>
        /// 请勿关闭页面，按确定按钮后开始直播
        /// </summary>
        public ICommand MegContinueClick { get; private set; }

        /// <summary>
        /// 取消直播
        /// </summary>
        public ICommand MegCancelClick { get; private set; }

        /// <summary>
        /// 开始发言命令
        /// </summary>
        public ICommand ContinueConference { get; private set; }

        /// <summary>
        /// 取消直播
        /// </summary>
        public ICommand CancelLiveCommand { get; set; }

        /// <summary>
        /// 编辑直播
        /// </summary>
        public ICommand EditLiveCommand { get; set; }

        /// <summary>
        /// 结束直播命令
        /// </summary>
        public ICommand FinishLiveCommand { get; set; }

        /// <summary>
        /// BUG调试窗体是否打开， 调试需要
        /// </summary>
        public bool DeBugWindowsIsOpen { get => deBugWindowsIsOpen; set => deBugWindowsIsOpen = value; }

        /// <summary>
        /// Backing field for IsTipStartText. StartConferenceCommand sets it to false when neither a
        /// camera nor an audio device is selected, and back to true otherwise.
        /// </summary>
        private bool isTipStartText = true;

        /// <summary>
        /// 开始直播提示是否为常规提示
        /// </summary>
        public bool IsTipStartText
        {
            get { return isTipStartText; }
            set
            {
                isTipStartText = value;
                this.RaisePropertyChanged(() => IsTipStartText);
            }
        }

        /// <summary>
        /// Default tip text. StartConferenceCommand writes this same text back whenever a device is
        /// selected, so the two copies must stay identical.
        /// </summary>
        private string startDisplayTipText = "为提升直播会议的质量与稳定性，建议您暂时关闭正在运行的其他程序!";

        /// <summary>
        /// 开始直播提示文本
        /// </summary>
        public string StartDisplayTipText
        {
            get { return startDisplayTipText; }
            set
            {
                startDisplayTipText = value;
                this.RaisePropertyChanged(() => StartDisplayTipText);
            }
        }

        /// <summary>
        /// Besides being the button caption, this value acts as a mode flag. MegContinueCommand
        /// compares it with the screen-share caption that StartConferenceCommand sets, and pushes a
        /// shared screen instead of the camera when they match.
        /// </summary>
        private string startLiveMeetingButContent = "确定开始";

        /// <summary>
        /// 开始直播按钮文本
        /// </summary>
        public string StartLiveMeetingButContent
        {
            get { return startLiveMeetingButContent; }
            set
            {
                startLiveMeetingButContent = value;
                this.RaisePropertyChanged(() => StartLiveMeetingButContent);
            }
        }

        /// <summary>
        /// VideoConferenceVModel_DebugFacilitycCommand keeps this as the inverse of the requested
        /// panel state, so the small curtain image shows only while the device panel is closed.
        /// </summary>
        private bool debugForeshowMinImgDisplacy = true;

        /// <summary>
        /// 是否显示调试设施小图
        /// </summary>
        public bool DebugForeshowMinImgDisplacy
        {
            get { return debugForeshowMinImgDisplacy; }
            set
            {
                debugForeshowMinImgDisplacy = value;
                this.RaisePropertyChanged(() => DebugForeshowMinImgDisplacy);
            }
        }

        /// <summary>
        /// Gate for PushStream. It becomes false once a push is set up, and becomes true again in
        /// StopPushStream, in PullStream, and in push callbacks that report failure. While it is
        /// false and no pull is running, a further PushStream request returns without doing
        /// anything.
        /// </summary>
        private bool isAllowPlugFlow = true;

        /// <summary>
        /// 会议ID
        /// </summary>
        public string _mettingId;

        /// <summary>
        /// 发言人ID
        /// </summary>
        private string _speakerId;

        /// <summary>
        /// 群ID
        /// </summary>
        private string _groupId;

        /// <summary>
        /// 主持人ID
        /// </summary>
        private string _presenterId;

        /// <summary>
        /// 是否已创建(true=自己直播)
        /// </summary>
        private bool _isCreate;

        /// <summary>
        /// 是否是主持人
        /// </summary>
        private bool _isPresenter;

        /// <summary>
        /// Each result from this service is read right after the call. Callers here treat Status 0
        /// as success and show Message otherwise.
        /// </summary>
        private LiveMettingService _service = new LiveMettingService();

        /// <summary>
        /// 直播开始时间
        /// </summary>
        private string LiveStartTime = string.Empty;

        /// <summary>
        /// 是否显示窗帘
        /// </summary>
        private bool isDisplayForeshowCurtain = true;

        /// <summary>
        /// 展示DEBUG设施条
        /// </summary>
        private bool isDisplayDebugForeshow = true;

        /// <summary>
        /// 展示展开调试设施，点击图片展示
        /// </summary>
        private bool isDisplayOpenFacilitycBut = false;


        /// <summary>
        /// 当前正在直播时， 底部内容展示， 当处于正在直播结束时， 隐藏
        /// </summary>
        private bool isDisplayBottomTipText = true;

        /// <summary>
        /// 发言超时检测
        /// </summary>
        private SpeakTimeOutCheck _speakTimeOutCheck;

        /// <summary>
        /// 倒计时是否已结束
        /// </summary>
        private bool _isCountdownCompleted;

        /// <summary>
        /// 邀请主持人是否有效
        /// </summary>
        private bool _isInvitePresenterStatus;

        /// <summary>
        /// 邀请主持人弹窗是否打开
        /// </summary>
        private bool _isOpenInvitePresenterDlg;

        /// <summary>
        /// 发出主持人邀请的用户ID
        /// </summary>
        private string _invitePresenterId;

        /// <summary>
        /// 邀请发言是否有效
        /// </summary>
        private bool _isInviteSpeakStatus;

        /// <summary>
        /// 邀请发言弹窗是否打开
        /// </summary>
        private bool _isOpenInviteSpeakDlg;

        /// <summary>
        /// 当前正在直播时， 底部内容展示， 当处于正在直播结束时， 隐藏
        /// </summary>
        public bool IsDisplayBottomTipText
        {
            get { return isDisplayBottomTipText; }
            set
            {
                isDisplayBottomTipText = value;
                this.RaisePropertyChanged(() => IsDisplayBottomTipText);
            }
        }

        /// <summary>
        /// 展示DEBUG设施条margin
        /// </summary>
        private Thickness debugFacilitycMarin = new Thickness(0);

        /// <summary>
        /// 展示DEBUG设施条margin
        /// </summary>
        public Thickness DebugFacilitycMarin
        {
            get { return debugFacilitycMarin; }
            set
            {
                debugFacilitycMarin = value;
                this.RaisePropertyChanged(() => DebugFacilitycMarin);
            }
        }

        /// <summary>
        /// 展示DEBUG设施条
        /// </summary>
        public bool IsDisplayDebugForeshow
        {
            get { return isDisplayDebugForeshow; }
            set
            {
                isDisplayDebugForeshow = value;
                this.RaisePropertyChanged(() => IsDisplayDebugForeshow);
            }
        }

        /// <summary>
        /// 展示展开调试设施按钮
        /// </summary>
        public bool IsDisplayOpenFacilitycBut
        {
            get { return isDisplayOpenFacilitycBut; }
            set
            {
                isDisplayOpenFacilitycBut = value;
                this.RaisePropertyChanged(() => IsDisplayOpenFacilitycBut);
            }
        }

        /// <summary>
        /// /展示消息提示框
        /// </summary>
        private bool isDisplayMegTip;

        /// <summary>
        /// /展示消息提示框
        /// </summary>
        public bool IsDisplayMegTip
        {
            get { return isDisplayMegTip; }
            set
            {
                isDisplayMegTip = value;
                this.RaisePropertyChanged(() => IsDisplayMegTip);
            }
        }

        /// <summary>
        /// 是否是发起者
        /// </summary>
        public bool IsCreate
        {
            // MvvmLight's Set raises PropertyChanged only when the value actually changes.
            set { base.Set(() => IsCreate, ref _isCreate, value); }
            get => _isCreate;
        }

        /// <summary>
        /// 是否是主持人 
        /// </summary>
        public bool IsPresenter
        {
            set
            {
                base.Set(nameof(IsPresenter), ref _isPresenter, value);
            }
            get
            {
                return _isPresenter;
            }
        }

        /// <summary>
        /// 当前登录用户是否是发言人
        /// </summary>
        public bool IsSpeaker
        {
            get
            {
                // Computed on each read by comparing _speakerId with the logged-in user number. No
                // change notification is raised, so its value follows _speakerId from the moment
                // that field is reassigned, for example partway through ReceiveSpeakStart.
                return _speakerId == UserProxy.Instance.CurrentUserNo;
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            // Loaded and ReceiveEditLive fill this from the meeting Subject.
            set
            {
                base.Set(nameof(Title), ref _title, value);
            }
            get
            {
                return _title;
            }
        }

        private LiveUserListControlModel _userListControlModel;

        /// <summary>
        /// Right-hand user list. Its Parent is this window model, and its speak-close command and
        /// agree-speak event are wired in Initialize.
        /// </summary>
        public LiveUserListControlModel UserListControlModel
        {
            set
            {
                base.Set(nameof(UserListControlModel), ref _userListControlModel, value);
            }
            get
            {
                return _userListControlModel;
            }
        }

        private ChatLiveMessageControlModel _messageControlModel;

        /// <summary>
        /// Chat panel keyed by the meeting id. ReceiveLiveMessage passes every accepted message to
        /// its ShowMessage.
        /// </summary>
        public ChatLiveMessageControlModel MessageControlModel
        {
            set
            {
                base.Set(nameof(MessageControlModel), ref _messageControlModel, value);
            }
            get
            {
                return _messageControlModel;
            }
        }

        private CurtainControlModel _curtainControlModel;

        /// <summary>
        /// Pre-start and post-end curtain. It is re-initialised with the meeting record and the
        /// presenter flag whenever either one changes.
        /// </summary>
        public CurtainControlModel CurtainControlModel
        {
            set
            {
                base.Set(nameof(CurtainControlModel), ref _curtainControlModel, value);
            }
            get
            {
                return _curtainControlModel;
            }
        }

        private MettingPrestartCountDownViewModel _countdownViewModel;

        /// <summary>
        /// Countdown shown after the presenter confirms the start. Its TimeOverCommand releases the
        /// wait loop in MegContinueCommand.
        /// </summary>
        public MettingPrestartCountDownViewModel CountdownViewModel
        {
            set
            {
                base.Set(nameof(CountdownViewModel), ref _countdownViewModel, value);
            }
            get
            {
                return _countdownViewModel;
            }
        }


        /// <summary>
        /// 是否显示窗帘
        /// </summary>
        public bool IsDisplayForeshowCurtain
        {
            // Curtain and video panel are toggled as a pair. ShowLiveStatus shows the curtain
            // again for any status other than Running.
            set
            {
                isDisplayForeshowCurtain = value;
                RaisePropertyChanged(() => IsDisplayForeshowCurtain);
            }
            get
            {
                return isDisplayForeshowCurtain;
            }
        }

        private bool isDisplayOnVideoConference = false;

        /// <summary>
        /// 直播视频直播方面 视音频显示内容模块
        /// </summary>
        public bool IsDisplayOnVideoConference
        {
            set
            {
                isDisplayOnVideoConference = value;
                RaisePropertyChanged(() => IsDisplayOnVideoConference);
            }
            get
            {
                return isDisplayOnVideoConference;
            }
        }
        OnVideoConferenceVModel onVideoConferenceVModel;
        /// <summary>
        /// 发言人更新视频
        /// </summary>
        public OnVideoConferenceVModel VideoConferenceVModel
        {
            // Shared video model for pushing, pulling and device handling. Almost every stream
            // operation in this class goes through it.
            set
            {
                onVideoConferenceVModel = value;
                RaisePropertyChanged(() => VideoConferenceVModel);
            }
            get
            {
                return onVideoConferenceVModel;
            }
        }

        /// <summary>
        /// 会议主题标题
        /// </summary>
        private string _title;

        /// <summary>
        /// 会议信息
        /// </summary>
        private Json_OneMettingInfo _mettingInfo;

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="mettingId"></param>
        public LiveMainWindowViewModel(string mettingId) : base(false)
        {
            // _mettingId is assigned first because Initialize reads it for the chat MessageKey and
            // for the video model constructor.
            _mettingId = mettingId;
            BaseInitialize();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            // Child models are assigned to their backing fields directly, so no change
            // notification is raised for them here.
            base.Initialize();

            //加载右边用户列表
            _userListControlModel = new LiveUserListControlModel()
            {
                Parent = this
            };
            // The user list's close-speaking command goes to SpeakClose. That method checks for
            // offline state and then runs ReceiveReadySpeakEnd, so the presenter takes the floor
            // back.
            _userListControlModel.SpeakCloseCommand = new RelayCommand<LiveUserItemModel>(SpeakClose);
            // When the presenter agrees to a raised hand, the handler shows a waiting text and
            // starts the speaking timeout for that user.
            _userListControlModel.AgreeSpeakEventICommand += _userListControlModel_AgreeSpeakEventICommand;

            //加载消息列表
            _messageControlModel = new ChatLiveMessageControlModel { MessageKey = _mettingId };

            _curtainControlModel = new CurtainControlModel();

            _countdownViewModel = new MettingPrestartCountDownViewModel();
            // The handler only sets _isCountdownCompleted, the flag that the background loop
            // started in MegContinueCommand polls every 20 ms.
            _countdownViewModel.TimeOverCommand += _countdownViewModel_TimeOverCommand;

            // The device model is bound to the shared ITRTCCloud instance. Its CameraHelper and
            // VoiceHelpr selections are what StartConferenceCommand and ReceiveAgreeSpeak inspect
            // to choose between camera and screen sharing.
            onVideoConferenceVModel = new OnVideoConferenceVModel(_mettingId) { FacilitycVModel = new FacilitycViewModel(ITRTCCloud.getTRTCShareInstance()) };
            _speakTimeOutCheck = new SpeakTimeOutCheck();
            // SpeakTimeOut fires with the id given to StartCheck. ReceiveSpeakStart and the
            // two-argument ReceiveSpeakFail call CancelCheck to stop it.
            _speakTimeOutCheck.SpeakTimeOut += _speakTimeOutCheck_SpeakTimeOut;
        }

        /// <summary>
        /// 发言用户超时未发言
        /// </summary>
        /// <param name="speakerId"></param>
        private void _speakTimeOutCheck_SpeakTimeOut(string speakerId)
        {
            //1825 对方应发言但超时后模拟其发出发言失败信息，观众无需发送发言失败，主持人 增加提示：通知对方发言失败建议移步至观众端发言。
            base.SyncContextPost(() =>
            {
                // Treats the timeout like a received SpeakFail without a dialog. The
                // single-argument ReceiveSpeakFail resets the user in the list and disables the
                // word control, so the following lines enable it again to show the failure text.
                ReceiveSpeakFail(speakerId);

                VideoConferenceVModel.PlanText = "对方发言失败";
                VideoConferenceVModel.IsEnabledWordControl = true;
            });
            // Blocks the thread that raised SpeakTimeOut for two seconds so the failure text stays
            // visible. SyncContextSend then waits until the UI context has disabled it again.
            Thread.Sleep(2000);
            base.SyncContextSend(() =>
            {
                VideoConferenceVModel.IsEnabledWordControl = false;
            });
        }

        /// <summary>
        /// 点击发言用户同意发言
        /// </summary>
        /// <param name="userNo"></param>
        private void _userListControlModel_AgreeSpeakEventICommand(string userNo)
        {
            // Looks the user up only to put the name into the waiting text.
            // ReceiveAcceptInviteSpeak follows the same steps for invited speakers.
            var user = UserProxy.Instance.GetUserBy(userNo);
            onVideoConferenceVModel.PlanText = $"等待{user.UserName}发言";
            onVideoConferenceVModel.IsEnabledWordControl = true;
            _speakTimeOutCheck.StartCheck(userNo);
        }

        /// <summary>
        /// 注册监听
        /// </summary>
        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // Every live chat message arrives here regardless of meeting. ReceiveLiveMessage drops
            // the ones for other groups or meetings.
            Messenger.Default.Register<IChatMessageModel>(this, MessengerTokenEnum.LiveMessage, ReceiveLiveMessage);
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            StartConference = new RelayCommand(StartConferenceCommand);
            OpenConference = new RelayCommand(OpenConferenceCommand);
            
            ClickFacilitycDebug = new RelayCommand(ClickFacilitycDebugCommand);
            MegContinueClick = new RelayCommand(MegContinueCommand);
            MegCancelClick = new RelayCommand(MegCancelCommand);
            LoadedCommand = new RelayCommand(Loaded);
            ContinueConference = new RelayCommand(ContinueConferenceCommand);
            CancelLiveCommand = new RelayCommand(CancelLive);
            EditLiveCommand = new RelayCommand(EditLive);
            // The parameterless SendStopLive overload asks for confirmation before ending the
            // meeting.
            FinishLiveCommand = new RelayCommand(SendStopLive);
        }

        /// <summary>
        /// 编辑会议
        /// </summary>
        private void EditLive()
        {
            // Sends the current meeting record to the edit view. That record is null until Loaded
            // has completed successfully.
            Messenger.Default.Send(_mettingInfo, MessengerTokenEnum.OpenEditLiveView);
        }

        /// <summary>
        /// 取消直播
        /// </summary>
        private void CancelLive()
        {
            // SendCancelLive runs only when ShowDialogResult returns false.
            if (!ShowDialogResult("确定要取消会议", "提示", "取消", "确定取消"))
            {
                SendCancelLive();
            }
        }

        /// <summary>
        /// 确定取消
        /// </summary>
        private void MegCancelCommand()
        {
            // Only hides the tip. No server call or stream change happens on cancel.
            IsDisplayMegTip = false;
        }

        /// <summary>
        /// 请勿关闭页面，按确定按钮后开始直播
        /// </summary>
        private void MegContinueCommand()
        {
            // When the video panel is not yet initialised it is set up first. A presenter gets
            // IsDisplayInitUi false, and any other user gets true.
            if (VideoConferenceVModel.IsInit == false)
            {
                if (IsPresenter)
                {
                    LogHelper.SaveLogInfo(GetType(), "#1991-1#推流-主持人####456####");
                    StartConferenceLive();
                }
                else
                {
                    LogHelper.SaveLogInfo(GetType(), "#1991-2#推流-发言人#461#####");
                    StartConferenceLive(true);
                }
            }

            // The server start must succeed before any UI changes. On failure SendStartLive has
            // already shown the message, and the curtain and tip stay as they are. On success
            // SendStartLive replaces _mettingInfo with the server copy, whose Streams list the
            // push below uses.
            var ret = SendStartLive();
            if (!ret)
            {
                LogHelper.SaveLogInfo(GetType(), "发送开始消息失败！");
                return;
            }
            // Cleared before the countdown starts, so a completion left over from an earlier run
            // cannot skip the wait below.
            _isCountdownCompleted = false;
            IsDisplayForeshowCurtain = false;
            IsDisplayMegTip = false;
            _countdownViewModel.Start();
            // The push starts in parallel with the countdown. Its callback moves to a worker task
            // that polls every 20 ms until TimeOverCommand has fired, so SpeakStart and the XMPP
            // start broadcast go out only after the countdown ends, even if the push finished
            // first. Both carry the stream id chosen by StartPushStream. The push shares the
            // screen when the button caption equals the screen-share text.
            StartPushStream((isSuccess, streamId) =>
            {
                Task.Factory.StartNew(() =>
                {
                    while (!_isCountdownCompleted)
                    {
                        Thread.Sleep(20);
                    }
                    _userListControlModel.IsLiveRuning = true;
                    _nowStreamId = streamId;

                    _service.SpeakStart(_mettingId, _groupId, UserProxy.Instance.ThirdUserNo, streamId);
                    _curtainControlModel.Init(_mettingInfo, IsPresenter);
                    XmppServerLive.SendStartLiveMessage(_mettingId, _presenterId, _groupId, _mettingInfo.MettingStartTime, _mettingInfo.Subject,streamId, _mettingInfo.Streams);

                    // A failed push reopens the gate so another push can be attempted. The start
                    // broadcast above has already been sent either way.
                    if (!isSuccess)
                    {
                        isAllowPlugFlow = true;
                    }

                });
            }, startLiveMeetingButContent.Equals("共享我的屏幕"));
        }

        /// <summary>
        /// 开始前倒计时结束
        /// </summary>
        /// <param name="isOver"></param>
        private void _countdownViewModel_TimeOverCommand(bool isOver)
        {
            // The isOver argument is not read. Any call marks the countdown as finished.
            _isCountdownCompleted = true;
        }

        /// <summary>
        /// 窗口加载
        /// </summary>
        private void Loaded()
        {
            // Shows the spinner and loads on a worker thread after a 200 ms pause. LoadMettingInfo
            // turns the spinner off once loading succeeds.
            IsShowLoading = true;
            LoadingText = "加载中";
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(200);
                try
                {
                    Stopwatch watch = new Stopwatch();
                    watch.Start();
                    //获取会议信息
                    var mettingInfoResult = _service.GetOneMetting(_mettingId);

                    // Failure here means a non-zero Status or a missing Result or Content. The
                    // message dialog is shown synchronously on the UI context, and only then is
                    // Close queued, so the user sees the reason before the window goes.
                    if (mettingInfoResult.Status != 0 || mettingInfoResult.Result == null || mettingInfoResult.Result.Content == null)
                    {
                        SyncContextSend(() =>
                        {
                            ShowDialog(mettingInfoResult.Message);
                        });
                        SyncContextPost(() =>
                        {
                            Close();
                        });
                        watch.Stop();
                        LogHelper.WriteLog("窗体加载事件获取会议信息出错！耗时：" + watch.ElapsedMilliseconds);
                        return;
                    }
                    // Runs on the worker thread. The group id, title and role flags are derived
                    // here by comparing ids with the logged-in user, and LoadMettingInfo, which
                    // needs all of them, is posted to the UI context afterwards.
                    _mettingInfo = mettingInfoResult.Result.Content;
                    _groupId = _mettingInfo.GroupId;
                    MessageControlModel.SetGroupId(_groupId,_mettingId);
                    Title = _mettingInfo.Subject;
                    IsCreate = _mettingInfo.Creator == UserProxy.Instance.CurrentUserNo;
                    SetPresenterId(_mettingInfo.Presenter);
                    SyncContextPost(LoadMettingInfo);
                    watch.Stop();
                    LogHelper.WriteLog("进入直播窗体加载耗时：" + watch.ElapsedMilliseconds);
                }
                catch (Exception e)
                {
                    // Any exception during loading is only written to the log.
                    LogHelper.WriteLog(e.ToString());
                }
            }).ContinueWith(task =>
            {

            });
        }

        /// <summary>
        /// 加载会议信息
        /// </summary>
        private void LoadMettingInfo()
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();

            // The curtain receives the presenter flag that SetPresenterId derived in Loaded.
            _curtainControlModel.Init(_mettingInfo, _isPresenter);
            // Starts from the server's current stream. Later pulls use it, and GetOtherPushStream
            // picks the alternate stream relative to it.
            _nowStreamId = _mettingInfo.NowStreamId;

            InitUserListModel();
            // Only a Running meeting opens the video panel. For any other status the curtain
            // stays. A viewer pulls the current stream first; PullStream itself calls
            // StartConferenceLive when the panel reports IsInit false. ContinueUIDisplay then
            // either sets the panel up or calls InitParticipantUI.
            if (_mettingInfo.Status == MeetingStatus.Running)
            {
                //进行中：非发言人先拉当前流，再显示会议界面
                if (!IsSpeaker)
                {
                    PullStream(_nowStreamId);
                }
                ContinueUIDisplay();
            }
            //关闭转转
            IsShowLoading = false;
            watch.Stop();
            Console.WriteLine("加载会议信息耗时：" + watch.ElapsedMilliseconds);
            LogHelper.SaveLogInfo(GetType(), "#551-4#加载会议信息##Status="+ _mettingInfo.Status+"，耗时：" + watch.ElapsedMilliseconds, LogHelper.LogLevel.NORMAL);
        }

        /// <summary>
        /// 设置主持人
        /// </summary>
        private void SetPresenterId(string presenterId)
        {
            // Keeps the presenter id in step on both this model and the video model. The video
            // model's IsAlreadyDebugFacilityc follows the new presenter flag.
            _presenterId = presenterId;
            onVideoConferenceVModel._presenterId = _presenterId;
            IsPresenter = presenterId == UserProxy.Instance.CurrentUserNo;
            onVideoConferenceVModel.IsAlreadyDebugFacilityc = IsPresenter;
        }


        /// <summary>
        /// 打开关闭展示窗帘调试设施
        /// </summary>
        private void ClickFacilitycDebugCommand()
        {
            // Before the meeting is live, the device panel and the open-panel button toggle as
            // opposites. Once live, only the panel toggles.
            if(!IsOnLive)
            {
                IsDisplayDebugForeshow = !IsDisplayDebugForeshow;
                IsDisplayOpenFacilitycBut = !IsDisplayDebugForeshow;
            }
            else
            {
                IsDisplayDebugForeshow = !IsDisplayDebugForeshow;
            }

        }

        /// <summary>
        /// 打开直播室
        /// </summary>
        private void OpenConferenceCommand()
        {
            // Opens the video panel with IsDisplayInitUi set to true.
            StartConferenceLive(true);
        }

        /// <summary>
        /// 开启直播
        /// </summary>
        /// <param name="ConferenceIsStart">是否是开始会议，</param>
        private void StartConferenceLive(bool ConferenceIsStart = false)
        {

            // Switches from curtain to video panel and wires the video model's callbacks.
            // FinishTalk sends a ready-speak-end, FinishConference ends the meeting after
            // confirmation, and PauseConference pauses it. DebugFacilitycCommand is attached with
            // += on every call.
            IsDisplayDebugForeshow = false;
            VideoConferenceVModel.InitData(_mettingId, _presenterId, _groupId);
            VideoConferenceVModel.DebugFacilitycCommand += VideoConferenceVModel_DebugFacilitycCommand;
            IsDisplayForeshowCurtain = false;
            IsDisplayOpenFacilitycBut = false;
            IsDisplayBottomTipText = false;
            IsDisplayOnVideoConference = true;
            IsOnLive = true;
            onVideoConferenceVModel.FinishTalk = new RelayCommand(SendReadySpeakEnd);
            VideoConferenceVModel.IsDisplayInitUi = ConferenceIsStart;
            VideoConferenceVModel.FinishConference = new RelayCommand(SendStopLive);
            VideoConferenceVModel.PauseConference = new RelayCommand(SendPauseLive);

            // The current speaker sees the local capture view, and everyone else sees the
            // presenter player.
            if (!IsSpeaker)
            {
                VideoConferenceVModel.IsDisplayPresenterPlayer = true;
                VideoConferenceVModel.IsDisplayLoginVideo = false;
            }
            else
            {
                VideoConferenceVModel.IsDisplayPresenterPlayer = false;
                VideoConferenceVModel.IsDisplayLoginVideo = true;
            }
        }

        /// <summary>
        /// 继续直播
        /// </summary>
        private void ContinueConferenceCommand()
        {
            // The server must accept the continue before anything else happens. A non-speaker
            // resumes pulling the known stream and broadcasts continue with that id. The speaker
            // pushes on the alternate stream and broadcasts the new id from the push callback,
            // whether or not the push succeeded.
            var retPreEntity = _service.MettingContinue(_mettingId, _groupId);
            if (retPreEntity.Status != 0)
            {
                ShowDialog(retPreEntity.Message);
                return;
            }
            if (!IsSpeaker)
            {
                PullStream(_nowStreamId);
                SendContinueLive(_nowStreamId);
                return;
            }
            StartPushStream((isSuccess, streamId) =>
            {
                _nowStreamId = streamId;
                _service.SpeakStart(_mettingId, _groupId, UserProxy.Instance.ThirdUserNo, streamId);
                SendContinueLive(streamId);
                if (!isSuccess)
                {
                    isAllowPlugFlow = true;
                }
            });
        }
        /// <summary>
        /// Shows the running-meeting layout. If the video panel is not initialised it is built with
        /// the plain UI; otherwise only the participant UI is reset.
        /// </summary>
        private void ContinueUIDisplay()
        {
            IsDisplayForeshowCurtain = false;
            IsDisplayOpenFacilitycBut = false;
            IsDisplayBottomTipText = false;
            IsDisplayOnVideoConference = true;
            IsOnLive = true;
            if (VideoConferenceVModel.IsInit == false)
            {
                StartConferenceLive();

            }
            else
            {
                VideoConferenceVModel.InitParticipantUI();
            }
        }

        /// <summary>
        /// 点击开始直播按钮
        /// </summary>
        private void StartConferenceCommand()
        {
            // Shows the start tip only; the actual start happens in MegContinueCommand. Both
            // devices must be missing to switch to screen sharing. For example, camera index -1
            // with an empty audio id gives the screen-share tip, while camera index 0 with an
            // empty audio id keeps the normal tip.
            if (VideoConferenceVModel.FacilitycVModel.CameraHelper.SeletecdVideoFacilityIndex <= -1 && string.IsNullOrEmpty(VideoConferenceVModel.FacilitycVModel.VoiceHelpr.AudioDeviceID))
            {
                StartDisplayTipText = "您还没有选择设备,若开始会议,参会人将无法看到您的视频或听到声音";
                StartLiveMeetingButContent = "共享我的屏幕";
                IsTipStartText = false;
                 
            }
            else
            {
                StartDisplayTipText = "为提升直播会议的质量与稳定性，建议您暂时关闭正在运行的其他程序!";
                StartLiveMeetingButContent = "确定开始";
                IsTipStartText = true;
            }
            IsDisplayMegTip = true;
        }

        /// <summary>
        /// 设施调试打开关闭后展示内容
        /// </summary>
        /// <param name="isDispaly">是否打开</param>
        private void VideoConferenceVModel_DebugFacilitycCommand(bool isDispaly, Thickness marin)
        {

            //当开启或者关闭展示窗帘图片展示设施设备弹窗时       
            if (!VideoConferenceVModel.FacilitycVModel.Isinit & isDispaly)
            {
                //用于关闭销毁方法 使用
                VideoConferenceVModel.FacilitycVModel.InitLoadCommand();
            }

            //设施控制弹窗窗体展示
            if (VideoConferenceVModel.FacilitycVModel.Isinit && isDispaly != isDisplayDebugForeshow)
            {
                // The panel flag is synced only after the device model is initialised, and only
                // when it differs from the requested state.
                IsDisplayDebugForeshow = isDispaly;
            }

            //窗帘小图， 与isDispaly相反
            DebugForeshowMinImgDisplacy = !isDispaly;

            // Every call hides the bottom tip and the open-panel button. PushStream also calls
            // this with false to close the device panel before pushing.
            IsDisplayBottomTipText = false;
            IsDisplayOpenFacilitycBut = false;

            if(IsDisplayOpenFacilitycBut)
            {
                DebugFacilitycMarin = new Thickness(0);
            }
            else
            {
                DebugFacilitycMarin = marin;
            }

            // Broadcast under the meeting id plus a fixed suffix, so other listeners of this
            // meeting can follow the device panel state.
            Messenger.Default.Send<bool>(isDispaly, _mettingId + "DisplayFacilitycDebug");
        }


        /// <summary>
        /// 收到消息
        /// </summary>
        /// <param name="model"></param>
        private void ReceiveLiveMessage(IChatMessageModel model)
        {
            // Group messages for another group are dropped. Messages of other kinds pass on to the
            // checks below.
            if (model is groupMessageModel && model.TargetId != _groupId)
            {
                return;
            }
            // Messages whose content cannot be parsed are dropped silently.
            var data = ChatProcess2.GetMessageData(model.Message);
            if (data == null)
            {
                return;
            }
            bool needHandMessage = false;
            // A live control message must carry Video for this meeting and is both shown and
            // handled. Anything else is only shown, and only when it is a group message not tagged
            // with another meeting. For example, a private message without Video is dropped, and a
            // group chat text without Video is shown but not handled.
            if (ChatProcess2.IsLive(data))
            {
                if (data.Video == null || data.Video.MettingId != _mettingId)
                {
                    return;
                }
                needHandMessage = true;
            }
            else
            {
                if (!(model is groupMessageModel))
                {
                    return;
                }

                if (data.Video != null && data.Video.MettingId != _mettingId)
                {
                    return;
                }
            }
            MessageControlModel.ShowMessage(model, data);
            if (needHandMessage)
            {
                HandleLiveMessage(model, data);
            }
        }

        /// <summary>
        /// 处理消息
        /// </summary>
        private void HandleLiveMessage(IChatMessageModel model, ClientMessageData data)
        {
            // Handlers are posted to the UI context because they change bound properties and open
            // modal dialogs.
            SyncContextPost(() =>
            {
                HandMessageCommand(model, data);
            });
        }

        /// <summary>
        /// 处理消息命令
        /// </summary>
        private void HandMessageCommand(IChatMessageModel model, ClientMessageData data)
        {
            // SaveLive, ForceCloseSpeak and ChangeMic are accepted with no action. Values with no
            // case pass through the switch unchanged.
            LiveActionType actionType = data.Video.ActionType;
            switch (actionType)
            {
                case LiveActionType.HandAsk:
                    ReceiveHandAsk(model.FromUserNo, data);
                    break;
                case LiveActionType.HandAskCancel:
                    ReceiveHandAskCancel(model.FromUserNo, data);
                    break;
                case LiveActionType.SpeakStart:
                    ReceiveSpeakStart(data);
                    break;
                case LiveActionType.SpeakClose:
                    RecevieSpeakClose(data);
                    break;
                case LiveActionType.UserEnter:
                    ReceiveUserEnter(model.FromUserNo, data);
                    break;
                case LiveActionType.UserLeave:
                    ReceiveUserLeave(model.FromUserNo, data);
                    break;
                case LiveActionType.InviteSpeak:
                    ReceiveInviteSpeak(model.FromUserNo, data);
                    break;
                case LiveActionType.AcceptInviteSpeak:
                    ReceiveAcceptInviteSpeak(model.FromUserNo, data);
                    break;
                case LiveActionType.RefuseInviteSpeak:
                    ReceiveRefuseInviteSpeak(model.FromUserNo, data);
                    break;
                case LiveActionType.InviteSpeakCancel:
                    ReceiveInviteSpeakCancel(data);
                    break;
                case LiveActionType.Start:
                    ReceiveStartLive(data);
                    break;
                case LiveActionType.Edit:
                    ReceiveEditLive(data);
                    break;
                case LiveActionType.Stop:
                    ReceiveStopLive(data);
                    break;
                case LiveActionType.Pause:
                    ReceivePauseLive(data);
                    break;
                case LiveActionType.Cancel:
                    ReceiveCancelLive(data);
                    break;
                case LiveActionType.Continue:
                    ReceiveContinueLive(data);
                    break;
                case LiveActionType.InvitePresenter:
                    ReceiveInvitePresenter(model.FromUserNo, data);
                    break;
                case LiveActionType.AcceptInvitePresenter:
                    ReceiveAcceptInvitePresenter(model.FromUserNo, data);
                    break;
                case LiveActionType.RefuseInvitePresenter:
                    ReceiveRefuseInvitePresenter(model.FromUserNo, data);
                    break;
                case LiveActionType.InvitePresenterCancel:
                    ReceiveCancelInvitePresenter(model.FromUserNo, data);
                    break;
                case LiveActionType.PresenterChange:
                    ReceivePresenterChanged(data.Video.Presenter);
                    break;
                case LiveActionType.ReadySpeakEnd:
                    ReceiveReadySpeakEnd();
                    break;
                case LiveActionType.AgreeSpeak:
                    ReceiveAgreeSpeak();
                    break;
                case LiveActionType.SpeakFail:
                    ReceiveSpeakFail(model.FromUserNo, data);
                    break;
                case LiveActionType.UpdateStreams:
                    ReceiveUpdateStreams(data);
                    break;
                case LiveActionType.SaveLive:
                    break;
                case LiveActionType.ForceCloseSpeak:
                    break;
                case LiveActionType.ChangeMic:
                    break;
            }
        }

        /// <summary>
        /// 收到邀请主持人消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="data"></param>
        private void ReceiveInvitePresenter(string userId, ClientMessageData data)
        {
            // The inviter and the validity flag are stored before the open-dialog check. A
            // repeated invite while the dialog is open therefore refreshes both without opening a
            // second dialog.
            _invitePresenterId = userId;
            _isInvitePresenterStatus = true;

            //id1900 当弹窗打开时 再次收到 不再弹窗处理
            if (_isOpenInvitePresenterDlg)
            {
                return;
            }
            _isOpenInvitePresenterDlg = true;
            // The answer is read after the dialog returns. Meanwhile a cancel or another invite
            // handled on the UI context may have changed the flags, so they are checked again
            // below.
            var ret = ShowDialogResult(data.Content, "提示", "接受", "放弃");
            _isOpenInvitePresenterDlg = false;
            // The reply is sent only if the inviter is still the current presenter. If the
            // presenter changed while the dialog was open, the answer is dropped without notice.
            if(_presenterId != _invitePresenterId)
            {
                return;
            }

            // Accepting a cancelled invite only shows a notice. Declining a cancelled invite sends
            // nothing.
            if (ret)
            {
                if (!_isInvitePresenterStatus)
                {
                    ShowDialog("主持人已经取消了邀请");
                    return;
                }
                SendAcceptInvitePresenter(userId);
            }
            else
            {
                if (!_isInvitePresenterStatus)
                {
                    return;
                }
                SendRefuseInvitePresenter();
            }
        }

        /// <summary>
        /// 收到接受邀请去主持人消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="data"></param>
        public void ReceiveAcceptInvitePresenter(string userId, ClientMessageData data)
        {
            // Only the current presenter acts. The list is updated, then SendPresenterChange
            // updates the server and broadcasts the new host.
            if (!IsPresenter)
            {
                return;
            }
            _userListControlModel.AcceptInvitePresenter(userId);
            SendPresenterChange(userId);
        }

        /// <summary>
        /// 收到拒绝去主持人消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="data"></param>
        public void ReceiveRefuseInvitePresenter(string userId, ClientMessageData data)
        {
            // Only the current presenter acts. The refusal text comes from the message content.
            if (!IsPresenter)
            {
                return;
            }
            _userListControlModel.RefuseInvitePresenter(userId);
            ShowDialog(data.Content);
        }

        /// <summary>
        /// 收到取消邀请主持人消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="data"></param>
        public void ReceiveCancelInvitePresenter(string userId, ClientMessageData data)
        {
            // Only clears the flag. A dialog that is already open stays open, and
            // ReceiveInvitePresenter checks this flag once it is answered.
            _isInvitePresenterStatus = false;
        }

        /// <summary>
        /// 收到主持人改变消息
        /// </summary>
        /// <param name="presenterId"></param>
        public void ReceivePresenterChanged(string presenterId)
        {
            // SetPresenterId runs first so that _isPresenter is already current when the curtain
            // and user list are updated.
            SetPresenterId(presenterId);
            _curtainControlModel.SetPresenter(_isPresenter);
            _userListControlModel.PresenterChange(presenterId);
            if (VideoConferenceVModel.IsInit)
            {
                VideoConferenceVModel.PresenterChanger(presenterId);
            }
            CurtainControlModel.Metting.PresenterName = UserProxy.Instance.GetUserName(presenterId);
        }

        /// <summary>
        /// 继续会议
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveContinueLive(ClientMessageData data)
        {
            if (!IsSpeaker)
            {
                if (!String.IsNullOrEmpty(_nowStreamId))
                {
                    _nowStreamId = data.Video.NowStreamId;
                }

                // Speakers ignore continue because they push their own stream. Others show a
                // switching text and pull _nowStreamId.
                VideoConferenceVModel.PlayLoadText = $"当前发言人视频模式切换,请稍候......";
                PullStream(_nowStreamId);
            }
        }

        /// <summary>
        /// 取消会议
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveCancelLive(ClientMessageData data)
        {
            // The status is stored locally and the curtain is shown. Non-presenters also get a
            // dialog.
            _mettingInfo.Status = MeetingStatus.Cancel;
            ShowLiveStatus(MeetingStatus.Cancel);
            if (!IsPresenter)
            {
                ShowDialog("主持人已取消会议");
            }
        }

        /// <summary>
        /// 暂停会议
        /// </summary>
        /// <param name="data"></param>
        private void ReceivePauseLive(ClientMessageData data)
        {
            // Only pure viewers stop pulling and show the message content as the loading text. The
            // presenter and the speaker are left unchanged here.
            if (!IsPresenter && !IsSpeaker)
            {
                StopPullStream();
                VideoConferenceVModel.PlayLoadText = data.Content;
            }
        }

        /// <summary>
        /// 收到结束直播消息
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveStopLive(ClientMessageData data)
        {
            // Non-presenters run ShowStopLive here. The presenter, when ending, already runs
            // ShowStopLive from SendStopLive.
            IsOnLive = false;
            _mettingInfo.Status = MeetingStatus.End;
            if (!IsPresenter)
            {
                ShowStopLive();
            }
        }

        /// <summary>
        /// 显示直播状态
        /// </summary>
        /// <param name="statusType"></param>
        private void ShowLiveStatus(MeetingStatus statusType)
        {
            // The curtain is always told the new status. Any status other than Running also hides
            // the video panel and shows the curtain.
            _curtainControlModel.MettingLiveStatusChanged(statusType);
            if (statusType != MeetingStatus.Running)
            {
                IsDisplayOnVideoConference = false;
                IsDisplayForeshowCurtain = true;
            }
        }

        /// <summary>
        /// 收到开始直播命令
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveStartLive(ClientMessageData data)
        {

            // Every user records the speaker from the message and marks them in the list. The
            // presenter returns early because SendStartLive already replaced its meeting record
            // with the server copy.
            _speakerId = data.Video.Speaker;
            VideoConferenceVModel.SpeakerId = _speakerId;
            VideoConferenceVModel.PlayLoadText = "视频加载中......";
            VideoConferenceVModel.SpeakerName = _userListControlModel.GetSpeakerName(_speakerId);


            _userListControlModel.SpeakStart(_speakerId);

            if (IsPresenter)
            {
                return;
            }

            // Viewers re-fetch the meeting. If that fails, the local copy is patched from the
            // message's start time and Streams and set to Running, so the pull below still finds
            // the stream.
            var getOneMetting = _service.GetOneMetting(_mettingId);
            if (getOneMetting.Status == 0 && getOneMetting.Result != null && getOneMetting.Result.Content != null)
            {
                _mettingInfo = getOneMetting.Result.Content;
                _curtainControlModel.Init(_mettingInfo, IsPresenter);
            }
            else
            {
                _mettingInfo.MettingStartTime = data.Video.MeetingStartTime;
                _mettingInfo.Streams = data.Video.Streams;
                _mettingInfo.Status = MeetingStatus.Running;
                ShowLiveStatus(MeetingStatus.Running);
            }
            _nowStreamId = data.Video.NowStreamId;
            PullStream(_nowStreamId);
        }

        /// <summary>
        /// 编辑会议
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveEditLive(ClientMessageData data)
        {
            // Replaces the meeting record and title from the server. A changed presenter goes
            // through the full ReceivePresenterChanged path first, so the curtain below is
            // initialised with the new presenter flag.
            var retMeeting = _service.GetOneMetting(_mettingId);
            if (retMeeting.Status != 0 || retMeeting.Result == null || retMeeting.Result.Content == null)
            {
                SyncContextSend(() =>
                {
                    ShowDialog(retMeeting.Message);
                });
                return;
            }
            _mettingInfo = retMeeting.Result.Content;
            Title = _mettingInfo.Subject;
            if (_mettingInfo.Presenter != _presenterId)
            {
                ReceivePresenterChanged(_mettingInfo.Presenter);
            }
            _curtainControlModel.Init(_mettingInfo, _isPresenter);
        }

        /// <summary>
        /// 接受他人发出的邀请发言回执消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="data"></param>
        private void ReceiveAcceptInviteSpeak(string userId, ClientMessageData data)
        {
            // Same steps as agreeing to a raised hand: mark the user, show a waiting text and
            // start the speaking timeout.
            _userListControlModel.AcceptInviteSpeak(userId);
            onVideoConferenceVModel.PlanText = "对方开始发言...";
            onVideoConferenceVModel.IsEnabledWordControl = true;
            _speakTimeOutCheck.StartCheck(userId);
        }
        /// <summary>
        /// 收到拒绝发言消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="data"></param>
        private void ReceiveRefuseInviteSpeak(string userId, ClientMessageData data)
        {
            // Only the user list changes; no dialog is shown.
            _userListControlModel.RefuseInviteSpeak(userId);
        }

        /// <summary>
        /// 收到邀请 发言消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="data"></param>
        private void ReceiveInviteSpeak(string userId, ClientMessageData data)
        {
            // Mirrors the presenter-invite handling, without checking who sent it. Accepting goes
            // through SendAcceptInviteSpeak, which replies and then starts pushing immediately.
            _isInviteSpeakStatus = true;
            
            //id1900 当弹窗打开时 再次收到 不再弹窗处理
            if (_isOpenInviteSpeakDlg)
            {
                return;
            }
            _isOpenInviteSpeakDlg = true;
            var ret = ShowDialogResult("主持人邀请您发言", "提示", "开始发言", "取消");
            _isOpenInviteSpeakDlg = false;
            if (ret)
            {
                if (!_isInviteSpeakStatus)
                {
                    ShowDialog("主持人已经取消了邀请发言");
                    return;
                }
                SendAcceptInviteSpeak();
            }
            else
            {
                if(!_isInviteSpeakStatus)
                {
                    return;
                }
                SendRefuseInviteSpeak();
            }
        }

        /// <summary>
        /// 收到取消邀请发言消息
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveInviteSpeakCancel(ClientMessageData data)
        {
            // Only clears the flag that ReceiveInviteSpeak checks once its dialog is answered.
            _isInviteSpeakStatus = false;
        }

        /// <summary>
        /// 收到用户退出消息
        /// </summary>
        private void ReceiveUserLeave(string userId, ClientMessageData data)
        {
            // Delegates to the user list.
            _userListControlModel.UserLeave(userId);
        }

        /// <summary>
        /// 收到用户加入消息
        /// </summary>
        private void ReceiveUserEnter(string userId, ClientMessageData data)
        {
            // The list records the enter time and client type carried in the message.
            _userListControlModel.UserEnter(userId, data.Video.EnterTime, data.Video.Client);
        }

        /// <summary>
        /// 收到发言失败消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="data"></param>
        private void ReceiveSpeakFail(string userId, ClientMessageData data)
        {
            // Stops the timeout first, so the timeout handler does not report a second failure for
            // the same speaker.
            _speakTimeOutCheck.CancelCheck();
            ReceiveSpeakFail(userId);

            // The dialog shows the failure text sent by the speaker.
            ShowDialog(data.Content);
        }

        /// <summary>
        /// Shared with the timeout handler: resets the user in the list and disables the word
        /// control.
        /// </summary>
        private void ReceiveSpeakFail(string userId)
        {
            _userListControlModel.SpeakFail(userId);
            VideoConferenceVModel.IsEnabledWordControl = false;
        }

        /// <summary>
        /// 收到发言结束消息
        /// </summary>
        private void RecevieSpeakClose(ClientMessageData data)
        {
        }

        /// <summary>
        /// 收到主持人已准备结束发言消息
        /// </summary>
        private void ReceiveReadySpeakEnd()
        {
            // The presenter takes the floor back. It marks itself ready in the list and pushes on
            // the alternate stream. The callback announces the new stream through SendStartSpeak
            // even when the push failed, and reopens the gate on failure.
            _userListControlModel.SetReadySpeaking(UserProxy.Instance.CurrentUserNo);

            StartPushStream((isSuccess,streamId) =>
            {
                SendStartSpeak(streamId);
                _userListControlModel.CloseReadySpeaking();
                if (!isSuccess)
                {
                    isAllowPlugFlow = true;
                }
                
                LogHelper.SaveLogInfo(GetType(), "#1314#接收观众端发送结束发言申请,主持人开始发言#isSuccess=" + isSuccess + ",streamId=" + streamId);
            });
            // The waiting text is cleared right away, without waiting for the push callback.
            onVideoConferenceVModel.PlanText = "";

            onVideoConferenceVModel.IsEnabledWordControl = false;
        }

        /// <summary>
        /// 收到流更新消息
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveUpdateStreams(ClientMessageData data)
        {
            // An empty Streams value is ignored, so the existing list is kept.
            if (!String.IsNullOrEmpty(data.Video.Streams))
            {
                _mettingInfo.Streams = data.Video.Streams;
            }
        }

        /// <summary>
        ///  收到主持人同意发言并选择发言设备消息
        /// </summary>
        private void ReceiveAgreeSpeak()
        {

            //2374页-第4次迭代-2.1.6.3优化 发言人选择开始发言后 自动关闭 展示DEBUG设施条
            if (VideoConferenceVModel.FacilitycVModel.Isinit && this.IsDisplayDebugForeshow)
            {
                // Closes the device panel before pushing if it is open.
                IsDisplayDebugForeshow = false;
            }

            //id1870 1865 推流前 判断发言人摄像头和麦克风设备是否有效， 均无效时以共享屏幕方式推流
            if (VideoConferenceVModel.FacilitycVModel.CameraHelper.SeletecdVideoFacilityIndex <= -1
                && string.IsNullOrEmpty(VideoConferenceVModel.FacilitycVModel.VoiceHelpr.AudioDeviceID))
            {

                // With neither a camera index above -1 nor an audio device id, the push shares the
                // screen instead.
                StartPushStream(UserPushStreamCompleted, true);
                
            }
            else
            {
                StartPushStream(UserPushStreamCompleted);
            }
        }

        /// <summary>
        /// Completion callback for a speaker's push. On success the stream is announced. On failure
        /// the presenter gets a SpeakFail message, this user returns to pulling the current stream,
        /// the speaker-end UI is restored and the gate is reopened.
        /// </summary>
        private void UserPushStreamCompleted(bool isSuccess, string streamId)
        {
            LogHelper.SaveLogInfo(GetType(), "#1335#用户推流完成#" + isSuccess + ", streamId=" + streamId);
            if (isSuccess)
            {
                SendStartSpeak(streamId);
            }
            else
            {
                XmppServerLive.SendSpeakFailMessage(_mettingId, _presenterId);
                //该方法几乎不可能发生，只有自己的摄像头，和麦克都被占用时，摄像头开启
                PullStream(_nowStreamId);
                ShowDialog("你的网络或设备存在异常，发言失败。");
                ShowSpeakEnd();
                isAllowPlugFlow = true;
            }
        }

        private void SendStartSpeak(string streamId)
        {
            // _nowStreamId is updated first, so the next GetOtherPushStream call alternates away
            // from this stream.
            _nowStreamId = streamId;
            var currentUserId = UserProxy.Instance.CurrentUserNo;

            // The server call uses the third-party user number, and the XMPP broadcast uses the
            // internal one.
            _service.SpeakStart(_mettingId, _groupId, UserProxy.GetThirdUserNo(currentUserId), streamId);
            XmppServerLive.SendSpeakStartMessage(_groupId, _mettingId, currentUserId, streamId);
        }

        /// <summary>
        /// 收到举手请求消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="data"></param>
        private void ReceiveHandAsk(string userId, ClientMessageData data)
        {
            // Only the presenter tracks raised hands.
            if (!IsPresenter)
            {
                return;
            }
            _userListControlModel.HandAsk(userId);
        }

        /// <summary>
        /// 收到取消举手请求消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="data"></param>
        private void ReceiveHandAskCancel(string userId, ClientMessageData data)
        {
            if (!IsPresenter)
            {
                return;
            }
            _userListControlModel.HandAskCancel(userId);
        }


        /// <summary>
        /// 开启推流
        /// </summary>
        /// <param name="pushStreamCompletedAction"></param>
        private void StartPushStream(Action<bool, string> pushStreamCompletedAction, bool isShareScreen = false)
        {
            // The push always targets the stream that is not current. Example: with stream ids s1
            // and s2 and _nowStreamId s1, the push uses s2, and the callback receives s2 as its
            // stream id.
            var stream = GetOtherPushStream(_nowStreamId);
            stream.IsShareScreen = isShareScreen;

            PushStream(stream, (issuccess) => pushStreamCompletedAction.Invoke(issuccess, stream.StreamId));
            LogHelper.SaveLogInfo(GetType(), "#开始发言#streamid=" + _nowStreamId);
        }

        /// <summary>
        /// 收到会议开始发言
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveSpeakStart(ClientMessageData data)
        {
            // Stops any pending timeout and invitation. The old stream and the speaker from before
            // this message (held in tempNewSpeakerId) are captured before _speakerId is
            // overwritten.
            _speakTimeOutCheck.CancelCheck();
            IsDisplayDebugForeshow = false;
            _isInviteSpeakStatus = false;
            var needDYCutOff = false;
            var tempOldStreamId = _nowStreamId;
            var tempNewSpeakerId = _speakerId;
            // A user who was the speaker stops pushing, and a non-presenter speaker also gets the
            // speaker-end UI back. If the presenter sees that the previous speaker is offline,
            // that speaker's old stream is force-closed after the switch.
            if (IsSpeaker)
            {
                if (!IsPresenter)
                {
                    ShowSpeakEnd();
                }
                StopPushStream();
            }
            else if(IsPresenter && UserStatusProxy.Instance.GetIsOffline(_speakerId))
            {
                //当现在发言人为离线 并且自己为主播时， 需要关闭原有推流
                needDYCutOff = true;
            }
            _speakerId = data.Video.Speaker;
            VideoConferenceVModel.SpeakerName = _userListControlModel.GetSpeakerName(_speakerId);
            VideoConferenceVModel.PlayLoadText = $"切换发言人为{VideoConferenceVModel.SpeakerName},请稍候......";
            VideoConferenceVModel.SpeakerId = _speakerId;
            _userListControlModel.SpeakStart(_speakerId, tempNewSpeakerId);
            // IsSpeaker now reflects the new speaker, so only users other than the new speaker
            // pull the announced stream.
            if (!IsSpeaker)
            {
                _nowStreamId = data.Video.NowStreamId;
                PullStream(_nowStreamId);
            }
            if (needDYCutOff)
            {
                ForceCloseSpeak(tempOldStreamId);
            }
            onVideoConferenceVModel.PlanText = "";
            onVideoConferenceVModel.IsEnabledWordControl = false;
        }

        /// <summary>
        /// 发送接受进入主持人消息
        /// </summary>
        /// <param name="userId"></param>
        public void SendAcceptInvitePresenter(string userId)
        {
            // The userId argument is not used. The reply is addressed to _presenterId.
            XmppServerLive.SendAcceptInvitePresenterMessage(_mettingId, _presenterId);
        }

        /// <summary>
        /// 发送发言拒绝进入消息
        /// </summary>
        public void SendRefuseInvitePresenter()
        {
            XmppServerLive.SendRefuseInvitePresenterMessage(_mettingId, _presenterId);
        }

        /// <summary>
        /// 发送人员改变消息
        /// </summary>
        public void SendPresenterChange(string userId)
        {
            // The server is updated with the new host's third-party number. If the video panel is
            // initialised, this user's push is closed and the participant UI is shown before the
            // change is broadcast.
            var retPreEntity = _service.UpdateMettingHost(_mettingId, _groupId, UserProxy.GetThirdUserNo(userId));
            if (retPreEntity.Status != 0)
            {
                ShowDialog(retPreEntity.Message);
                return;
            }

            if (VideoConferenceVModel.IsInit)
            {
                VideoConferenceVModel.ClosePlugRTMPFlow(true);
                VideoConferenceVModel.InitParticipantUI(true);
            }

            XmppServerLive.SendPresenterChangeMessage(_mettingId, _groupId, userId);
        }


        /// <summary>
        /// 发起开始直播
        /// </summary>
        /// <returns></returns>
        private bool SendStartLive()
        {
            // On success the local meeting record is replaced with the server copy.
            // MegContinueCommand relies on that copy's Streams and start time.
            var retPreEntity = _service.MettingStart(_mettingId, _groupId);
            if (retPreEntity.Status != 0 || retPreEntity.Result == null)
            {
                ShowDialog(retPreEntity.Message);
                return false;
            }
            _mettingInfo = retPreEntity.Result.Content;
            return true;
        }
        /// <summary>
        /// 发起结束会议
        /// </summary>
        private void SendStopLive() => SendStopLive(true);

        /// <summary>
        /// 发起结束直播
        /// </summary>
        /// <param name="isShowDialog"></param>
        private void SendStopLive(bool isShowDialog)
        {
            // Closing passes false, which skips the confirmation. For example, Closing leads to
            // SendStopLive(false), which goes straight to MettingEnd.
            var tempResult = true;
            if (isShowDialog)
            {
                tempResult = ShowDialogResult("确定要结束会议吗？", "提示", "确定", "取消");
            }
            if (isShowDialog && !tempResult)
            {
                return;
            }

            var retPreEntity = _service.MettingEnd(_mettingId, _groupId);
            if (retPreEntity.Status != 0)
            {
                ShowDialog(retPreEntity.Message);
                return;
            }

            Console.WriteLine("##主持人发送结束会议### 需要提示？" + isShowDialog + ",xmpp???" + XMPPServerProxy.Instance.IsConnected());
            // The end time sent is the local current time in DateTimeUtil.DateFormat2.
            XmppServerLive.SendStopLiveMessage(_mettingId, _presenterId, _groupId, _mettingInfo.Subject, DateTime.Now.ToString(DateTimeUtil.DateFormat2));
            ShowStopLive();
        }

        /// <summary>
        /// 展示会议结束
        /// </summary>
        private void ShowStopLive()
        {
            // The speaker stops pushing and everyone else stops pulling. Then the curtain is shown
            // and the list's live flag, speaker mark and raised hands are reset.
            if (IsSpeaker)
            {
                StopPushStream();
            }
            else
            {
                StopPullStream();
            }

            //id1870 结束时的 先结束会议 后关闭设施调试 关闭 视听设备 造成画面转圈停留少许时间后才结束
            VideoConferenceVModel.IsNormalDisplacyVideo = false;
            ShowLiveStatus(MeetingStatus.End);
            _userListControlModel.IsLiveRuning = false;
            _userListControlModel.SpeakEnd(_speakerId);
            _userListControlModel.LocalCancelUserAsk();
        }

        /// <summary>
        /// 发送暂停直播
        /// </summary>
        private void SendPauseLive()
        {
            // Server first. On success the pause is broadcast and this user's own push or pull is
            // stopped.
            var retPreEntity = _service.MettingPause(_mettingId, _groupId);
            if (retPreEntity.Status != 0)
            {
                ShowDialog(retPreEntity.Message);
                return;
            }
            XmppServerLive.SendPauseLiveMessage(_mettingId, _presenterId, _groupId);
            if (IsSpeaker)
            {
                StopPushStream();
            }
            else
            {
                StopPullStream();
            }
            VideoConferenceVModel.IsNormalDisplacyVideo = false;
        }

        /// <summary>
        /// 发送取消直播
        /// </summary>
        private void SendCancelLive()
        {
            // Only the server call and the broadcast happen here. No local UI changes.
            var retPreEntity = _service.MettingCancel(_mettingId, _groupId);
            if (retPreEntity.Status != 0)
            {
                ShowDialog(retPreEntity.Message);
                return;
            }
            XmppServerLive.SendCancelLiveMessage(_mettingId, _groupId, _mettingInfo.Subject);
        }

        /// <summary>
        /// 发送继续直播
        /// </summary>
        /// <param name="nowStreamId"></param>
        private void SendContinueLive(string nowStreamId)
        {
            XmppServerLive.SendContinueLiveMessage(_mettingId, _groupId, nowStreamId);
        }

        /// <summary>
        /// 停止上传流
        /// </summary>
        private void StopUploadStream(bool isDeferClose = true)
        {
            Task.Factory.StartNew(() =>
            {
                SyncContextPost(() =>
                {
                    Stopwatch watch = new Stopwatch();
                    watch.Start();
                    if (VideoConferenceVModel.IsInit)
                    {
                        VideoConferenceVModel.FinishTalkCommand();
                    }

                    LogHelper.SaveLogInfo(GetType(),"关闭摄像头采集，5555");
                    VideoConferenceVModel.FacilitycVModel.CameraHelper.CloseDevice(true);
                    VideoConferenceVModel.FacilitycVModel.VoiceHelpr.Stop();
                    VideoConferenceVModel.FacilitycVModel.VolumeMeter.Stop();

                    watch.Stop();
                    Console.WriteLine("停止推流，释放设备耗时："+ watch.ElapsedMilliseconds);
                });

            });
        }

        /// <summary>
        /// 发送接受发言邀请消息
        /// </summary>
        private void SendAcceptInviteSpeak()
        {
            // The reply is sent first, then pushing starts through ReceiveAgreeSpeak.
            XmppServerLive.SendAcceptInviteSpeakMessage(_mettingId, _presenterId);
            ReceiveAgreeSpeak();
        }

        /// <summary>
        /// 发送拒绝发言消息
        /// </summary>
        private void SendRefuseInviteSpeak()
        {
            XmppServerLive.SendRefuseInviteSpeakMessage(_mettingId, _presenterId);
        }

        /// <summary>
        /// 关闭发言
        /// </summary>
        /// <param name="model"></param>
        private void SpeakClose(LiveUserItemModel model)
        {
            // The list item argument is not used. An offline user gets a notice and nothing else
            // happens.
            if(CheckUserIsOffline())
            {
                return;
            }
            ReceiveReadySpeakEnd();
        }

        /// <summary>
        /// 发送准备结束发言
        /// </summary>
        private void SendReadySpeakEnd()
        {
            // An offline user cannot send the request, so only local pulling stops. Otherwise the
            // presenter is asked to end the speech. Both paths show the speaker-end UI.
            if (UserStatusProxy.Instance.GetIsOffline())
            {
                StopPullStream();
            }
            else
            {
                XmppServerLive.SendReadySpendEndMessage(_mettingId, _presenterId);
            }

            ShowSpeakEnd();
        }

        /// <summary>
        /// 显示发言结束UI
        /// </summary>
        private void ShowSpeakEnd()
        {

            // Restores the waiting layout for a speaker who has stopped speaking.
            VideoConferenceVModel.IsDisplayOnVideoTalkUI = false;
            VideoConferenceVModel.IsDisplayInitUi = true;
            VideoConferenceVModel.IsDisplaySendTalk = true;
            VideoConferenceVModel.IsDisplayAwaitTalk = false;
            VideoConferenceVModel.PlanText = "等待主持人发言";
            VideoConferenceVModel.IsEnabledWordControl = true;
        }

        /// <summary>
        /// 强制结束发言
        /// </summary>
        private void ForceCloseSpeak(string streamId)
        {
            // The server returns the updated Streams value as its Result. A non-zero status or an
            // empty value leaves everything unchanged. Otherwise the value is stored and
            // broadcast, so others update through ReceiveUpdateStreams.
            var tempResult = _service.ForceCloseSpeaker(_mettingId, streamId);
            if (tempResult.Status != 0)
            {
                return;
            }
            var tempNewMettingInfoStr = tempResult.Result.ToString();
            if (String.IsNullOrEmpty(tempNewMettingInfoStr))
            {
                return;
            }
            _mettingInfo.Streams = tempNewMettingInfoStr;
            XmppServerLive.SendUpdateStreamsMessage(_mettingId, _groupId, tempNewMettingInfoStr);
        }

        /// <summary>
        /// 初始化用户列表
        /// </summary>
        private void InitUserListModel()
        {
            // The list is initialised first. Members are loaded only when the group model exists,
            // and a null MemberList becomes an empty list.
            _userListControlModel.Init(_mettingId, _groupId, _presenterId);
            var group = GroupFactory.GetGroupModel(_groupId);
            if (group == null)
            {
                return;
            }
            _userListControlModel.InitUsers(_mettingInfo.MemberList ?? new List<LiveMemberInfo>());
        }

        /// <summary>
        /// 发送离开直播室
        /// </summary>
        private void SendLeaveLive()
        {
            // Runs on a worker thread, and the result is not used beyond the status check.
            if (string.IsNullOrEmpty(_groupId))
            {
                return;
            }
            Task.Factory.StartNew(() =>
            {
                var retPreEntity = _service.PersonInOrOutMetting(_mettingId, _groupId, UserProxy.Instance.ThirdUserNo, false);
                if (retPreEntity.Status != 0 || retPreEntity.Result==null)
                {
                    return;
                }
            });
        }

        /// <summary>
        /// 窗口正在被关闭时发生
        /// </summary>
        /// <returns></returns>
        public override bool Closing()
        {
            // Returns whether the window may close. During a Running meeting: the presenter's exit
            // ends the meeting without a second confirmation, the speaker's exit sends a
            // ready-speak-end, and anyone else only confirms. MainForcedExit skips every dialog
            // through short-circuit evaluation. Otherwise the devices are released and closing is
            // allowed.
            if (_mettingInfo?.Status==MeetingStatus.Running)
            {
                if (_isPresenter)
                {
                    var tempResult = CommonDataHelper.MainForcedExit || ShowDialogResult("退出后将自动结束会议", "提示", "确定退出", "取消");
                    if (tempResult)
                    {
                        Messenger.Default.Send(false, _mettingId + "WinVisibilityChange");
                        SendStopLive(false);
                    }
                    return tempResult;
                }
                if (IsSpeaker)
                {
                    var tempResult = CommonDataHelper.MainForcedExit || ShowDialogResult("退出后将自动结束发言", "提示", "确定退出", "取消");
                    if (tempResult)
                    {
                        SendReadySpeakEnd();
                        Messenger.Default.Send(false, _mettingId + "WinVisibilityChange");
                    }
                    return tempResult;
                }
                return CommonDataHelper.MainForcedExit || ShowDialogResult("会议正在进行中，确定要退出吗？", "提示", "确定退出", "取消");
            }
            VideoConferenceVModel.DisposeFacilityc();
            return true;
        }

        /// <summary>
        /// 窗口关闭完成后发生
        /// </summary>
        public override void CloseCompleted()
        {
            // Runs after the window has closed. It leaves the meeting, stops pushing, and disposes
            // the player and devices on a worker thread.
            LogHelper.SaveLogInfo(GetType(), "退出直播间#####1909##-1");

            VideoConferenceVModel.IsNormalDisplacyVideo = false;
            //退出直播室
            SendLeaveLive();

            StopPushStream();

            Task.Factory.StartNew(() =>
            {
                if (VideoConferenceVModel == null)
                {
                    return;
                }

                if (VideoConferenceVModel.IsInit)
                {
                    Stopwatch watch = new Stopwatch();
                    watch.Start();
                    VideoConferenceVModel.DisposePlayer();
                    watch.Stop();
                    Console.WriteLine("释放播放设备总耗时：" + watch.ElapsedMilliseconds);
                }
                VideoConferenceVModel.DisposeFacilityc();
            });

            base.CloseCompleted();
        }

        /// <summary>
        /// 获取当前推流信息
        /// </summary>
        /// <returns></returns>
        public Json_LiveStream GetCurPushStream(string streamId)
        {
            // Looks the stream up in the current meeting record.
            return _mettingInfo.GetStream(streamId);
        }

        /// <summary>
        /// 获取另外一个推流信息
        /// </summary>
        /// <returns></returns>
        public Json_LiveStream GetOtherPushStream(string currentStreamId)
        {
            // Returns the first stream id that differs from the current one. Example: with ids s1
            // and s2 and current s2, s1 is returned. With a single id or an empty list, the
            // current id is looked up.
            var newStreamId = currentStreamId;
            foreach (var streamId in _mettingInfo.GetStreamIds())
            {
                if (newStreamId != streamId)
                {
                    newStreamId = streamId;
                    break;
                }
            }
            return GetCurPushStream(newStreamId);
        }

        /// <summary>
        /// 推流
        /// </summary>
        /// <param name="pushStreamResultAction"></param>
        private void PushStream(Json_LiveStream stream, Action<bool> pushStreamResultAction)
        {
            // When a pull is running and the gate is closed, only the video UI is reset and the
            // push continues. When the gate is closed and no pull is running, the request is
            // dropped.
            Console.WriteLine("*******************************推流：" + stream.RtmpPushAddr);
            LogHelper.SaveLogInfo(GetType(), "#1991#推流#address=" + stream.RtmpPushAddr);
            if (!VideoConferenceVModel.Video1IsStopPullFlow && !isAllowPlugFlow)
            {
                LogHelper.SaveLogInfo(GetType(), "#1991-3#当前在拉流，终止#");
                VideoConferenceVModel.IsDisplayLoginVideo = true;
                VideoConferenceVModel.IsPCVideoError = false;
                VideoConferenceVModel.IsDisplayOnVideoTalkUI = false;
            }
            else if (!isAllowPlugFlow)
            {
                //多次点击指定用户发言时， 通过isAllowPlugFlow标志规避并发推流
                LogHelper.SaveLogInfo(GetType(), "接收到多次重复推流要求，这里不做处理####1991-5##");
                return;
            }

            // Any running pull is closed before the push target and completion callback are handed
            // to the video model.
            VideoConferenceVModel.CloseVidoe1PullRTMPFlow();
            VideoConferenceVModel.IsDisplayDesktopTip = false;
            //重制PC端展示同意发言关闭的异常
            VideoConferenceVModel.IsPCVideoError = false;
            VideoConferenceVModel.PushStreamId = stream.StreamId;
            VideoConferenceVModel.PlugRTMPURL = stream.RtmpPushAddr;
            VideoConferenceVModel.PlugRTMPFlowResult = pushStreamResultAction;

            //关闭设施控制窗体
            VideoConferenceVModel_DebugFacilitycCommand(false, new Thickness(0));
            LogHelper.SaveLogInfo(GetType(), "#1991-4#继续推流#id=" + stream.StreamId + ",address=" + stream.RtmpPushAddr + ",action=" + pushStreamResultAction);
           
            // Device verification runs one second later on the UI dispatcher and is told whether
            // to share the screen. The gate closes below right away, before that verification
            // runs.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(1000);
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    VideoConferenceVModel.FacilityVerify(stream.IsShareScreen);
                }));
            });

            isAllowPlugFlow = false;
        }

        /// <summary>
        /// 停止推流
        /// </summary>
        private void StopPushStream()
        {
            // The gate is reopened even when the video panel is not initialised.
            if (VideoConferenceVModel == null)
            {
                return;
            }
            
            if (VideoConferenceVModel.IsInit)
            {
                VideoConferenceVModel.ClosePlugRTMPFlow(true);
                Messenger.Default.Send<bool>(false, _mettingId + "WinVisibilityChange");
            }

            isAllowPlugFlow = true;

        }

        /// <summary>
        /// 拉流
        /// </summary>
        /// <param name="streamId"></param>
        private void PullStream(string streamId)
        {
            // If the panel is not initialised it is built first, with the plain UI for the
            // presenter and the initial UI for others. Otherwise the display is paused before the
            // new pull address is set. Pulling reopens the push gate.
            var stream = _mettingInfo.GetStream(streamId);
            string pullStreamUrl = stream.RtmpPullAddr;
            Console.WriteLine("*******************************拉流："+ pullStreamUrl);
            if (!VideoConferenceVModel.IsInit)
            {
                if (IsPresenter)
                {
                    StartConferenceLive();
                }
                else
                {
                    StartConferenceLive(true);
                }
                VideoConferenceVModel.PullFlowUri = pullStreamUrl;
            }
            else
            {
                //拉流前先暂缓进度
                VideoConferenceVModel.IsNormalDisplacyVideo = false;
                VideoConferenceVModel.PullFlowUri = pullStreamUrl;
            }

            VideoConferenceVModel.SharePCWindowButText = "共享我的屏幕";
            VideoConferenceVModel.Video1IsStopPullFlow = false;
            isAllowPlugFlow = true;
        }

        /// <summary>
        /// 停止拉流
        /// </summary>
        private void StopPullStream()
        {
            // Does nothing when the video panel is not initialised.
            if (VideoConferenceVModel.IsInit)
            {
                VideoConferenceVModel.ClosePullRTMPFlow();
            }

        }


        /// <summary>
        /// 检测是否离线，离线提示
        /// </summary>
        /// <returns></returns>
        private bool CheckUserIsOffline()
        {
            // Shows a notice when offline. The caller uses the result to abort.
            var isOffline = UserStatusProxy.Instance.GetIsOffline();
            if (isOffline)
            {
                ShowDialog("您当前为离线状态无法操作");
            }
            return isOffline;
        }

        /// <summary>
        /// Cleans up the child models that exist, then the base class.
        /// </summary>
        public override void Cleanup()
        {
            if (_messageControlModel != null)
            {
                _messageControlModel.Cleanup();
            }
            if (_userListControlModel != null)
            {
                _userListControlModel.Cleanup();
            }
            if (onVideoConferenceVModel != null)
            {
                onVideoConferenceVModel.Cleanup();
            }
            base.Cleanup();
        }
    }
}
