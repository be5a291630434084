/*
 * Extends the device model with the running state of one video meeting. Once _meetingInfo is
 * loaded, it supplies the start and end times and the room number used in two modes.
 * StartVideoMeeting enters the TRTC room as an anchor and pushes local audio and video, while
 * StartPullFlow plays the room's FLV mix, and entering the room stops the player first.
 * Participant, chat and speaking actions are delegated to a lazily created
 * MeetingUserControlModel, and incoming meeting events are passed to the view through the callback
 * properties. Each video tile is tracked in VideoRoomUserList by a view user id, which carries a
 * "(屏幕广播)" suffix for screen shares. Screen sharing hides the main video and opens a toolbar
 * window until it ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ManageLiteAV;
using CenterMeetingLibrary;
using WelriLix.Common;
using WelriLix.Common.Common.Meeting;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.PlainObject.Meeting.VideoMeeting;
using WelriLix.proxys;
using WelriLix.Services;
using WelriLix.ViewModels.Meeting.MeetingUser;
using WelriLix.Views.Meeting.VideoMeeting;

namespace WelriLix.ViewModels.Meeting.VideoMeeting
{
    /// <summary>
    /// 屏幕分享时的工具条窗口（模型只关闭它）
    /// </summary>
    public interface IScreenCaptureView
    {
        /// <summary>
        /// Close is the only member the model calls on the toolbar window.
        /// </summary>
        void Close();
    }

    /// <summary>
    /// 视频会议进行中的基础模型：会议信息与状态、与会人员（UserModel）、视频画面、网络信号、
    /// 发言（进 TRTC 房间推流）与观看（拉混流）、屏幕分享
    /// </summary>
    public class VideoMeetingRunningModel : DeviceListsVModel
    {
        #region 会议

        /// <summary>
        /// In this class MeetingId is used only in the log line of OtherPlaceLoginCenter.
        /// </summary>
        public string MeetingId { get; set; }

        /// <summary>
        /// 会议信息（进入会议后加载）
        /// </summary>
        public MeetingInfo _meetingInfo;

        /// <summary>
        /// Resolved from the SimpleIoc container on every access; no instance is cached here.
        /// </summary>
        public MeetingService Service => SimpleIoc.Default.GetInstance<MeetingService>();

        /// <summary>
        /// 与会人员与会议聊天（第一次用到时在界面线程上创建）
        /// </summary>
        public MeetingUserControlModel UserModel
        {
            get
            {
                // The model is built synchronously on the captured context via SyncContextSend,
                // and the inner ?? keeps an instance created by an earlier send from being
                // replaced.
                if (_userModel == null)
                {
                    SyncContextSend(() => _userModel = _userModel ?? new MeetingUserControlModel());
                }
                return _userModel;
            }
        }
        private MeetingUserControlModel _userModel;

        public MeetingStatus MeetingStatusEnum
        {
            get { return _meetingStatusEnum; }
            set { Set(() => MeetingStatusEnum, ref _meetingStatusEnum, value); }
        }
        /// <summary>
        /// Starts as NoStart until the meeting is started.
        /// </summary>
        private MeetingStatus _meetingStatusEnum = MeetingStatus.NoStart;

        public bool IsPresenter
        {
            get { return _isPresenter; }
            set { Set(() => IsPresenter, ref _isPresenter, value); }
        }
        private bool _isPresenter;

        /// <summary>
        /// 已进入 TRTC 房间（onEnterRoom 成功后为 true，onExitRoom 后为 false）
        /// </summary>
        public bool MIsEnterSuccess
        {
            get { return _mIsEnterSuccess; }
            set { Set(() => MIsEnterSuccess, ref _mIsEnterSuccess, value); }
        }
        private bool _mIsEnterSuccess;

        public string SpeakButtonContent
        {
            get { return _speakButtonContent; }
            set { Set(() => SpeakButtonContent, ref _speakButtonContent, value); }
        }
        /// <summary>
        /// The initial label is the apply-to-go-on-stage text.
        /// </summary>
        private string _speakButtonContent = "申请上台";

        public DateTime StarTime { get; set; }

        public DateTime EndTime { get; set; }

        public Action<bool> SetUserSpeakStatusCallback { get; set; }

        /// <summary>
        /// Receives true when this client started the meeting successfully, and null when a start
        /// notice arrives via ReceiveStartMeeting, so the view can tell the two cases apart.
        /// </summary>
        public Action<bool?> StartMeetingCallback { get; set; }

        public Action<bool> ReceiveStopMeetingCallback { get; set; }

        /// <summary>
        /// 气泡提示
        /// </summary>
        public string BubbleHint
        {
            get { return _bubbleHint; }
            set { Set(() => BubbleHint, ref _bubbleHint, value); }
        }
        private string _bubbleHint;

        /// <summary>
        /// 最新的会议聊天消息
        /// </summary>
        public string LastMessage
        {
            get { return _lastMessage; }
            set { Set(() => LastMessage, ref _lastMessage, value); }
        }
        private string _lastMessage;

        /// <summary>
        /// 举手人数
        /// </summary>
        public int HandAskCount
        {
            get { return _handAskCount; }
            set { Set(() => HandAskCount, ref _handAskCount, value); }
        }
        private int _handAskCount;

        #endregion

        #region 画面

        public List<string> mRoomUsers = new List<string>();

        /// <summary>
        /// Per-stream size entries for the mix, keyed by userId plus streamType; RemoveVideoMeta
        /// drops matching entries.
        /// </summary>
        public List<UserVideoMeta> mMixStreamVideoMeta = new List<UserVideoMeta>();

        /// <summary>
        /// One entry per visible tile. GetVideoPosition adds an entry, RemoteVideoPosition removes
        /// it, and the lookups match by view user id or by window handle.
        /// </summary>
        public List<VideoRoomUser> VideoRoomUserList = new List<VideoRoomUser>();

        /// <summary>
        /// 本地摄像头画面
        /// </summary>
        public ViewHandleItem MCameraLocalVideo { get; set; } = new ViewHandleItem();

        /// <summary>
        /// 放大显示的画面
        /// </summary>
        public IntPtr MaxPreview { get; set; }

        public int LoginVideoWidth { get; set; }

        public int LoginVideoHeight { get; set; }

        /// <summary>
        /// 观看（拉混流）的播放器
        /// </summary>
        public TXLivePlayer mPlayer = new TXLivePlayer();

        /// <summary>
        /// Exposes the same player instance as mPlayer.
        /// </summary>
        public TXLivePlayer TXLivePlayer => mPlayer;

        public bool IsShowVideo
        {
            get { return _isShowVideo; }
            set { Set(() => IsShowVideo, ref _isShowVideo, value); }
        }
        /// <summary>
        /// True while the main video is shown; screen capture sets it to false, and
        /// SetNetworkSignalTip uses it to suppress the poor-network popup.
        /// </summary>
        private bool _isShowVideo = true;

        public bool IsMinimized
        {
            get { return _isMinimized; }
            set { Set(() => IsMinimized, ref _isMinimized, value); }
        }
        private bool _isMinimized;

        public bool IsFullScreen
        {
            get { return _isFullScreen; }
            set { Set(() => IsFullScreen, ref _isFullScreen, value); }
        }
        private bool _isFullScreen;

        public bool IsUserOnFullScreen
        {
            get { return _isUserOnFullScreen; }
            set { Set(() => IsUserOnFullScreen, ref _isUserOnFullScreen, value); }
        }
        private bool _isUserOnFullScreen;

        #endregion

        #region 网络信号

        public int NetworkSignalValue
        {
            get { return _networkSignalValue; }
            set { Set(() => NetworkSignalValue, ref _networkSignalValue, value); }
        }
        private int _networkSignalValue;

        public bool NetworkSignalIsNormal
        {
            get { return _networkSignalIsNormal; }
            set { Set(() => NetworkSignalIsNormal, ref _networkSignalIsNormal, value); }
        }
        /// <summary>
        /// Treated as normal until the first SetNetworkSignalTip call.
        /// </summary>
        private bool _networkSignalIsNormal = true;

        public string NetworkSignalTipContent
        {
            get { return _networkSignalTipContent; }
            set { Set(() => NetworkSignalTipContent, ref _networkSignalTipContent, value); }
        }
        private string _networkSignalTipContent;

        public bool IsOpenNetworkSignal
        {
            get { return _isOpenNetworkSignal; }
            set { Set(() => IsOpenNetworkSignal, ref _isOpenNetworkSignal, value); }
        }
        private bool _isOpenNetworkSignal;

        public bool IsDisplaySwitchover
        {
            get { return _isDisplaySwitchover; }
            set { Set(() => IsDisplaySwitchover, ref _isDisplaySwitchover, value); }
        }
        private bool _isDisplaySwitchover;

        public bool IsShowNetworkMsg { get; set; }

        public bool IsStartSpeedTest { get; set; }

        #endregion

        #region 屏幕分享

        public ObservableCollection<ScreenCaptureInfo> TRTCScreenCaptureSourceInfoList { get; } = new ObservableCollection<ScreenCaptureInfo>();

        public ITRTCScreenCaptureSourceList mScreenList;

        public ScreenCaptureInfo SelectScreenCaptureInfo
        {
            get { return _selectScreenCaptureInfo; }
            set { Set(() => SelectScreenCaptureInfo, ref _selectScreenCaptureInfo, value); }
        }
        private ScreenCaptureInfo _selectScreenCaptureInfo;

        /// <summary>
        /// 没有在查找屏幕（可以选择屏幕分享）
        /// </summary>
        public bool IsSeachScreenCapture
        {
            get { return _isSeachScreenCapture; }
            set { Set(() => IsSeachScreenCapture, ref _isSeachScreenCapture, value); }
        }
        /// <summary>
        /// True means no screen search is running, so a screen can be chosen.
        /// </summary>
        private bool _isSeachScreenCapture = true;

        public bool IsScreenCapture
        {
            get { return _isScreenCapture; }
            set { Set(() => IsScreenCapture, ref _isScreenCapture, value); }
        }
        private bool _isScreenCapture;

        /// <summary>
        /// 有人在分享屏幕
        /// </summary>
        public bool IsScreenShare
        {
            get { return _isScreenShare; }
            set { Set(() => IsScreenShare, ref _isScreenShare, value); }
        }
        private bool _isScreenShare;

        /// <summary>
        /// 屏幕分享时的工具条窗口
        /// </summary>
        protected IScreenCaptureView _ScreenCaptureView;

        public ICommand StartScreenCaptureICommand { get; private set; }

        public ICommand EndScreenCaptureICommand { get; private set; }

        #endregion

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            StartScreenCaptureICommand = new RelayCommand(StartScreenCaptureCommand);
            EndScreenCaptureICommand = new RelayCommand(EndScreenCaptureCommand);
        }

        #region 会议

        /// <summary>
        /// 会议信息加载后：会议时间
        /// </summary>
        protected void InitMeeting()
        {
            // _meetingInfo must already be loaded, otherwise this line throws. A time string that
            // cannot be parsed leaves DateTime.MinValue, because TryParse's result is ignored.
            DateTime.TryParse(_meetingInfo.MeetingStartTime, out DateTime start);
            DateTime.TryParse(_meetingInfo.MeetingEndTime, out DateTime end);
            StarTime = start;
            EndTime = end;
        }

        /// <summary>
        /// 视频会议里的用户号（TRTC userId）
        /// </summary>
        protected string GetSystemUserID()
        {
            // This is the TRTC user id used for entering the room and as the key of the local
            // camera tile.
            return UserProxy.Instance.CurrentUserNo;
        }

        /// <summary>
        /// 会议里的用户号（第三方用户号，主持人与参会人按它记）
        /// </summary>
        protected string GetCurUserId()
        {
            // This third-party id is different from GetSystemUserID and is the one that host and
            // participant records use.
            return UserProxy.Instance.ThirdUserNo;
        }

        /// <summary>
        /// 主持人开始会议，成功后切到会议进行中
        /// </summary>
        protected void StartMeeting()
        {
            UserModel.StartMeeting(isSuccess =>
            {
                // A failed start is not passed on; the callback runs only on success, and then
                // always with true.
                if (isSuccess)
                {
                    StartMeetingCallback?.Invoke(true);
                }
            });
        }

        protected void StopMeeting()
        {
            UserModel.StopMeeting();
        }

        protected void StopSpeak()
        {
            UserModel.StopSpeak();
        }

        protected void HandSpeak()
        {
            UserModel.HandSpeak();
        }

        protected void CancelHandSpeak()
        {
            UserModel.CancelHandSpeak();
        }

        protected void AddUser()
        {
            UserModel.StartAddUser();
        }

        /// <summary>
        /// 会议已开始（收到开始会议的消息）
        /// </summary>
        public void ReceiveStartMeeting()
        {
            // null marks a start that came from a server notice rather than from this client.
            StartMeetingCallback?.Invoke(null);
        }

        /// <summary>
        /// 会议已结束（收到结束会议的消息）
        /// </summary>
        public void ReceiveStopMeeting()
        {
            // Always passes true.
            ReceiveStopMeetingCallback?.Invoke(true);
        }

        /// <summary>
        /// 自己能否发言（上主席台）变化
        /// </summary>
        public void SetUserSpeakStatus(bool isSpeak)
        {
            SetUserSpeakStatusCallback?.Invoke(isSpeak);
        }

        /// <summary>
        /// 与会人员都已加载
        /// </summary>
        public virtual void LoginCompleted()
        {
        }

        /// <summary>
        /// 会议账号在别处登录
        /// </summary>
        public virtual void OtherPlaceLoginCenter()
        {
            // The base version only logs the meeting id; derived models can override it to react
            // further.
            LogHelper.WriteLog("会议账号在别处登录：" + MeetingId);
        }

        /// <summary>
        /// 连接会议服务器失败
        /// </summary>
        public void LoginCenterError()
        {
            ShowErrorHint("连接会议服务器失败");
        }

        public void BubbleText(string text)
        {
            BubbleHint = text;
        }

        public void NoticeLastMessage(string message)
        {
            LastMessage = message;
        }

        public void NoticeHandAsk(int count)
        {
            HandAskCount = count;
        }

        #endregion

        #region 发言与观看

        /// <summary>
        /// 上台发言：以主播进 TRTC 房间，推本地音视频
        /// </summary>
        protected void StartVideoMeeting()
        {
            // Stops the mix player first, so a participant who goes on stage does not keep
            // watching the delayed mix while pushing their own stream.
            StopPullFlow();
            // When no AppInfo is returned, sdkAppId falls back to 0 and the signature comes from
            // GetSign for the same user id.
            AppInfo appInfo = CenterMeetingConnection.Helper.GetAppInfo(GetSystemUserID());
            // A RoomNo that is not a valid uint leaves roomId at 0.
            uint.TryParse(_meetingInfo.RoomNo, out uint roomId);
            var param = new TRTCParams
            {
                sdkAppId = appInfo?.SdkAppId ?? 0,
                userId = GetSystemUserID(),
                userSig = appInfo?.UserSign ?? CenterMeetingConnection.Helper.GetSign(GetSystemUserID()),
                roomId = roomId,
                role = TRTCRoleType.TRTCRoleAnchor
            };
            // Unlike the device helpers, these calls are not null-conditional, so the TRTC cloud
            // must exist before going on stage.
            TXTRTCHelper.mTRTCCloud.enterRoom(param, TRTCAppScene.TRTCAppSceneVideoCall);
            TXTRTCHelper.mTRTCCloud.startLocalAudio();
            // The camera is started only if video is switched on. GetVideoPosition registers the
            // local tile, which for the system user id is MCameraLocalVideo, so the preview
            // renders into that tile's handle.
            if (IsVideoOpen)
            {
                GetVideoPosition(GetSystemUserID());
                TXTRTCHelper.mTRTCCloud.startLocalPreview(MCameraLocalVideo.Handle);
            }
        }

        /// <summary>
        /// 观众：播放会议的混流
        /// </summary>
        protected void StartPullFlow()
        {
            // The play URL is the live address followed by the room number and ".flv"; for
            // example, room "1234" gives the address plus "1234.flv".
            string url = CenterMeetingConnection.Helper.Meeting_Live_Address + _meetingInfo.RoomNo + ".flv";
            // The mix renders into MaxPreview, so that handle must be set before playback starts.
            mPlayer.setRenderFrame(MaxPreview);
            mPlayer.startPlay(url, TXEPlayType.PLAY_TYPE_LIVE_FLV);
        }

        protected void StopPullFlow()
        {
            mPlayer.stopPlay();
        }

        /// <summary>
        /// 主持人更新混流（有画面的各路视频）
        /// </summary>
        protected void UpdateMixTranCodeInfo()
        {
            // Only the presenter, and only after the room has been entered, pushes a mix
            // configuration.
            if (!IsPresenter || !MIsEnterSuccess)
            {
                return;
            }
            TXTRTCHelper.mTRTCCloud?.setMixTranscodingConfig(new TRTCTranscodingConfig());
        }

        /// <summary>
        /// 测网速（观众进入时）
        /// </summary>
        protected void InitAudienceSpeedTest()
        {
            IsStartSpeedTest = false;
        }

        protected void SetNetworkSignalTip(int value)
        {
            NetworkSignalValue = value;
            // The threshold is strict: 51 counts as normal and 50 as poor.
            NetworkSignalIsNormal = value > 50;
            // The popup shows only for a poor signal while the main video is visible and not
            // minimized. For example, a value of 30 during screen sharing (IsShowVideo false) sets
            // the tip text but keeps the popup closed.
            IsOpenNetworkSignal = !NetworkSignalIsNormal && IsShowVideo && !IsMinimized;
            SetNetworkSignalTipContent(NetworkSignalIsNormal ? "网络和系统正常" : "当前网络较差，可能影响会议效果");
        }

        protected void SetNetworkSignalTipContent(string content)
        {
            NetworkSignalTipContent = content;
        }

        public void MuteRemoteAudioByUserId(string userId, bool mute)
        {
            // Mutes or unmutes the audio of one remote user only, unlike the speaker switch, which
            // affects all remote users.
            TXTRTCHelper.mTRTCCloud?.muteRemoteAudio(userId, mute);
        }

        /// <summary>
        /// 远端用户的声音可用变化
        /// </summary>
        protected void OnUserAudioAvailable(string userId, bool available)
        {
            UserModel.SetUserVoice(userId, available);
        }

        protected void CloseVideoFullScreen()
        {
            IsFullScreen = false;
            IsUserOnFullScreen = false;
        }

        /// <summary>
        /// 释放本地设备
        /// </summary>
        protected void Dispose()
        {
            // Stops the speaker and microphone tests, then the camera preview and local audio. The
            // TRTC room and the mix player are not touched here.
            TestPalyVoice(true);
            TestMicrophone(true);
            StopPreviewCamera();
            StopLocalAudio();
        }

        #endregion

        #region 画面位置

        private static string GetViewUserId(string userId, bool isSub)
        {
            // Screen-share tiles get a separate key, for example "u1" becomes "u1(屏幕广播)", so a
            // user can have a camera tile and a share tile at once.
            return isSub ? userId + "(屏幕广播)" : userId;
        }

        /// <summary>
        /// 用户的画面（没有时给他一个画面）
        /// </summary>
        protected ViewHandleItem GetVideoPosition(string userId, bool isSub = false)
        {
            // Returns the existing tile when there is one and otherwise creates it, so repeated
            // calls for the same user reuse one handle.
            string viewUserId = GetViewUserId(userId, isSub);
            VideoRoomUser user = GetSendUserInfoByUserId(viewUserId);
            if (user == null)
            {
                user = new VideoRoomUser
                {
                    userId = viewUserId,
                    ViewHandle = viewUserId == GetSystemUserID() ? MCameraLocalVideo : new ViewHandleItem()
                };
                VideoRoomUserList.Add(user);
            }
            return user.ViewHandle;
        }

        /// <summary>
        /// 收回用户的画面
        /// </summary>
        protected void RemoteVideoPosition(string userId, bool isSub = false)
        {
            string viewUserId = GetViewUserId(userId, isSub);
            // Removes every tile with this key; removing a share tile also clears IsScreenShare.
            VideoRoomUserList.RemoveAll(m => m.userId == viewUserId);
            if (isSub)
            {
                IsScreenShare = false;
            }
        }

        protected VideoRoomUser GetSendUserInfoByUserId(string userId)
        {
            return VideoRoomUserList.FirstOrDefault(m => m.userId == userId);
        }

        protected VideoRoomUser GetSendUserInfoByHandle(ViewHandleItem handle)
        {
            // A tile matches when it holds the same ViewHandleItem object or one with the same
            // window handle; a null argument returns null.
            return handle == null ? null : VideoRoomUserList.FirstOrDefault(m => m.ViewHandle == handle || m.ViewHandle.Handle == handle.Handle);
        }

        protected void RemoveVideoMeta(string userId, TRTCVideoStreamType streamType)
        {
            mMixStreamVideoMeta.RemoveAll(m => m.userId == userId && m.streamType == streamType);
        }

        /// <summary>
        /// 用户画面有无视频的变化（通知画面控件）
        /// </summary>
        protected void UserVideoPictureChnage(string userId, bool hasVideo, bool isSub = false)
        {
            // Events for users without a tile are ignored, so GetVideoPosition has to run first.
            VideoRoomUser user = GetSendUserInfoByUserId(GetViewUserId(userId, isSub));
            if (user == null)
            {
                return;
            }
            if (isSub)
            {
                IsScreenShare = hasVideo;
            }
            // Views listening on the "UserPictureChnage" token receive the tile's handle paired
            // with its new has-video state.
            Messenger.Default.Send(new KeyValuePair<ViewHandleItem, bool>(user.ViewHandle, hasVideo), "UserPictureChnage");
        }

        /// <summary>
        /// 用户只有声音（没有视频）
        /// </summary>
        protected void SetUserPureAudio(string userId, bool isPureAudio)
        {
            // Looks up the raw userId without the share suffix, so only a camera tile can be
            // marked audio-only here.
            VideoRoomUser user = GetSendUserInfoByUserId(userId);
            if (user != null)
            {
                user.IsPureAudio = isPureAudio;
            }
        }

        /// <summary>
        /// 显示用户信息（代替视频画面）
        /// </summary>
        protected void SetVisableInfoView(string userId, bool isVisable)
        {
            VideoRoomUser user = GetSendUserInfoByUserId(userId);
            if (user != null)
            {
                user.IsShowInfo = isVisable;
            }
        }

        #endregion

        #region 屏幕分享

        /// <summary>
        /// 分享选中的屏幕
        /// </summary>
        protected void StartScreenCaptureCommand()
        {
            // Returns silently unless a capture source is selected and the TRTC room has been
            // entered.
            if (SelectScreenCaptureInfo?.SourseInfo == null || !MIsEnterSuccess)
            {
                return;
            }
            TXTRTCHelper.mTRTCCloud.selectScreenCaptureTarget(SelectScreenCaptureInfo.SourseInfo, new RECT(), true, true);
            TXTRTCHelper.mTRTCCloud.startScreenCapture(IntPtr.Zero);
            IsScreenCapture = true;
            // Hiding the main video also keeps the poor-network popup closed while sharing.
            IsShowVideo = false;
            // The toolbar shares this model as its DataContext and is kept so that
            // EndScreenCaptureCommand can close it.
            var view = new ScreenCaptureView { DataContext = this };
            view.Show();
            _ScreenCaptureView = view;
        }

        /// <summary>
        /// 结束屏幕分享
        /// </summary>
        protected void EndScreenCaptureCommand()
        {
            // Safe to call when no capture is running: the cloud call is null-conditional and the
            // window is closed only if one is open.
            TXTRTCHelper.mTRTCCloud?.stopScreenCapture();
            IsScreenCapture = false;
            IsShowVideo = true;
            if (_ScreenCaptureView != null)
            {
                _ScreenCaptureView.Close();
                _ScreenCaptureView = null;
            }
        }

        #endregion
    }
}
