/*
 * Runs the video-conference screen for one meeting. It decides which panels the presenter, a
 * speaker and other participants see, checks the selected camera and microphone, and starts or
 * stops an external push process that streams them to PlugRTMPURL. Button commands,
 * device-selection commands and Messenger messages mostly lead to FacilityVerify. FacilityVerify
 * either opens the local preview and calls PlugRTMPFlow, or reports a problem through
 * VideoErrorType and IsPCVideoError. PlugRTMPFlow waits on a background task for any earlier push
 * process to finish closing, then starts a new one and reacts to its callbacks: the new process
 * id, or an error text that leads to a retry or to PlugFlowError. A nonzero PlugFlowProcessId is
 * the shared sign that a push is running, and FacilitycVModel must be assigned before almost any
 * member here is used.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using WelriLix.Common;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using WelriLix.Ui.Controls;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.Facilityc;
using WelriLix.Services.FFmpegOutput;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Drareren.Video.Filters;
using System.Diagnostics;
using System.Windows.Forms;
using System.Linq;
using Image = System.Drawing.Image;
using Size = System.Drawing.Size;
using Application = System.Windows.Application;
using System.Management;

namespace WelriLix.ViewModels.Live
{
    public class OnVideoConferenceVModel : CommonModelBase
    {
        #region Id
        /// <summary>
        /// Set by the constructor and replaced by InitData. Besides being sent as the meeting id in
        /// XMPP messages, it is part of every Messenger token this class sends, such as
        /// "OpenPlugWindow"+id, id+"WinVisibilityChange" and id+"ActivateLiveWin".
        /// </summary>
        public string _mettingId { get; private set; }
        /// <summary>
        /// Compared with UserProxy.Instance.CurrentUserNo to tell whether this client is the
        /// presenter. RegisterMessenger prefixes its tokens with the value it holds at
        /// registration, so a later change through PresenterChanger does not move those
        /// subscriptions.
        /// </summary>
        public string _presenterId { get; set; }
        /// <summary>
        /// 占位使用
        /// </summary>
        private object _lockAction = new object();
        #endregion
        #region Event标识
        /// <summary>
        /// 参会者调试我的设备
        /// </summary>
        public delegate void DisplayDebugFacilityc(bool isDispaly, Thickness marin);
        /// <summary>
        /// The bool tells the view to show or hide the device-debugging panel, and the Thickness is
        /// the margin to use: a bottom of 50 when opened from the talk or debug buttons, and all
        /// zero when InitParticipantUI closes it.
        /// </summary>
        public event DisplayDebugFacilityc DebugFacilitycCommand;

        /// <summary>
        /// 推流图片转换
        /// </summary>
        /// <param name="img"></param>
        public delegate void RTMPImageChange(Image img);
        public event RTMPImageChange RTMPVideoChangeCommand;
        #endregion
        #region Field

        #region 推流
        private bool isCancelSharePCWindow;
        private string pullFlowUri;
        private bool isEnabledWordControl;
        private string planText;

        /// <summary>
        /// A one-shot callback that reports whether a push started. OnPlugRTMPFlowResult invokes it
        /// once and then sets it to null, so a caller must assign it again before each push whose
        /// outcome it wants to hear.
        /// </summary>
        public Action<bool> PlugRTMPFlowResult { get; set; }
        #endregion

        #region 播放拉流
        /// <summary>
        /// Both pull flags start as true so that neither player pulls until a presenter or speaker
        /// is known. PresenterChanger clears the first flag, and TalkUserStatusChnaged and
        /// VideoFacilityVerify toggle the second.
        /// </summary>
        private bool video1IsStopPullFlow = true;
        private bool video2IsStopPullFlow = true;
        private bool isDisplaySendTalk = true;
        #endregion

        private FacilitycViewModel facilitycVModel;
        private VideoErrorType videoErrorType = VideoErrorType.VideoNoPlug;
        private bool isDisplayInitUi = true;
        private string goButText = "立即发言";
        /// <summary>
        /// Set just before ClosePlugRTMPFlow kills the push process. It is cleared when that
        /// process reports its exit as a string message, or by PlugFlowError or a failed kill.
        /// While it is true, the background task in PlugRTMPFlow keeps waiting, so a new push never
        /// starts on top of one that is still closing.
        /// </summary>
        private bool IsClosePlugFlow; //关闭推进程
        private bool isDisposeVideoPlay;
        private bool isExistenceSpeaker;
        private string _SharePCWindowButText = "共享我的屏幕";
        private bool isDisplayPresenterPlayer = true;

        private string _groupId;
        //是否开启调试我的音视频
        public bool IsDebugFacilityc = false;
        private bool isDisplayOnVideoTalkUI;
        private bool isDisplayDialogueUi;
        private bool isDisplayMessenger;
        private string speakerName;
        private bool isAwaitTalk;
        private bool isDisplayLoginVideo;
        private bool isDisplayParticipantUserPlayer;
        private bool isPCVideoError;
        private bool isNormalDisplacyVideo;
        private bool loginUserIsEmcee;
        private string loudspeakerID;
        private BitmapImage audioImg;
        private bool isDisplayDesktopTip;
        private bool isPlaySucceed = true;
        private bool isSharePCWindow;
        private int currVolume = 88;
        private bool audienceAPPLYButIsEnabled = true;
        private string debugFacilitycButContent = "调试我的音视频";
        #endregion
        #region Command
        private ICommand pauseConference;
        private ICommand finishConference;
        private ICommand finishTalk;
        #endregion
        #region Mem
        private MemoryStream ms;
        private MemoryStream NewMs;
        #endregion
        #region Attribute
        /// <summary>
        /// Cleared before each fresh push. The retry that trims a long microphone name runs only
        /// while this is false.
        /// </summary>
        private bool IsTryAudioCutString { get; set; }
        /// <summary>
        /// Set once a failing device has been dropped and the push retried. While it is true, a
        /// further error that mentions only video goes to PlugFlowError instead of being retried
        /// again. ReTryCommand, FacilityVerify and OpenVideoFacilityANDPlugFlow reset it.
        /// </summary>
        private bool IsTryPulg { get; set; }
        public FacilitycViewModel FacilitycVModel
        {
            get { return facilitycVModel; }
            set { facilitycVModel = value; RaisePropertyChanged(() => FacilitycVModel); }
        }
        public string SpeakerName { get => speakerName; set { speakerName = value; RaisePropertyChanged(() => SpeakerName); } }
        public bool IsInit { get; set; }
        public bool IsEnterExistenceSpeaker { get => isExistenceSpeaker; set { isExistenceSpeaker = value; RaisePropertyChanged(() => IsEnterExistenceSpeaker); } }
        /// <summary>
        /// 演讲者
        /// </summary>
        public string SpeakerId { get; set; }
        public bool Video1IsStopPullFlow { get => video1IsStopPullFlow; set { video1IsStopPullFlow = value; RaisePropertyChanged(() => Video1IsStopPullFlow); } }
        public bool Video2IsStopPullFlow { get => video2IsStopPullFlow; set { video2IsStopPullFlow = value; RaisePropertyChanged(() => Video2IsStopPullFlow); } }
        public bool IsPCVideoError { get => isPCVideoError; set { this.isPCVideoError = value; RaisePropertyChanged(() => IsPCVideoError); } }
        /// <summary>
        /// Each assignment broadcasts the new value on the "OpenPlugWindow"+meeting-id token, even
        /// when the value is unchanged. Setting this to false is therefore how the class tells the
        /// push window to close.
        /// </summary>
        public bool IsNormalDisplacyVideo
        {
            get => isNormalDisplacyVideo;
            set
            {
                isNormalDisplacyVideo = value;
                if (value)
                {
                    Messenger.Default.Send(true, "OpenPlugWindow" + _mettingId);
                }
                else
                {
                    Messenger.Default.Send(false, "OpenPlugWindow" + _mettingId);
                }
                RaisePropertyChanged(() => IsNormalDisplacyVideo);
            }
        }
        public string PlugWinName { get; set; }
        public bool AudienceAPPLYButIsEnabled { get => audienceAPPLYButIsEnabled; set { audienceAPPLYButIsEnabled = value; RaisePropertyChanged(() => AudienceAPPLYButIsEnabled); } }
        public bool IsDisplayParticipantUserPlayer { get => isDisplayParticipantUserPlayer; set { isDisplayParticipantUserPlayer = value; RaisePropertyChanged(() => IsDisplayParticipantUserPlayer); } }
        public bool IsDisplayMessenger { get => isDisplayMessenger; set { isDisplayMessenger = value; RaisePropertyChanged(() => IsDisplayMessenger); } }
        public string GoButText { get => goButText; set { this.goButText = value; RaisePropertyChanged(() => GoButText); } }
        /// <summary>
        /// Hiding the initial UI also decides the host flag and switches on the talk UI. For
        /// example, setting false while _presenterId equals the current user number gives
        /// LoginUserIsEmcee true and IsDisplayOnVideoTalkUI true. Setting true always gives
        /// LoginUserIsEmcee false and IsDisplayOnVideoTalkUI false.
        /// </summary>
        public bool IsDisplayInitUi
        {
            get => isDisplayInitUi;
            set
            {
                isDisplayInitUi = value;
                if (!isDisplayInitUi && !string.IsNullOrEmpty(_presenterId) && _presenterId.Equals(UserProxy.Instance.CurrentUserNo))
                {
                    LoginUserIsEmcee = true;
                }
                else
                {
                    LoginUserIsEmcee = false;
                }
                IsDisplayOnVideoTalkUI = !isDisplayInitUi;
                RaisePropertyChanged(() => IsDisplayInitUi);
            }
        }
        public bool IsDisplayDialogueUi { get => isDisplayDialogueUi; set { isDisplayDialogueUi = value; RaisePropertyChanged(() => IsDisplayDialogueUi); } }
        public bool LoginUserIsEmcee { get => loginUserIsEmcee; set { this.loginUserIsEmcee = value; RaisePropertyChanged(() => LoginUserIsEmcee); } }
        public BitmapImage AudioImg { get => audioImg; set { audioImg = value; RaisePropertyChanged(() => AudioImg); } }
        public string LoudspeakerID { get => loudspeakerID; set { loudspeakerID = value; RaisePropertyChanged(() => LoudspeakerID); } }
        public int CurrVolume { get => currVolume; set { currVolume = value; RaisePropertyChanged(() => CurrVolume); } }
        public string DebugFacilitycButContent { get => debugFacilitycButContent; set { debugFacilitycButContent = value; RaisePropertyChanged(() => DebugFacilitycButContent); } }
        public bool IsDisplayAwaitTalk { get => isAwaitTalk; set { isAwaitTalk = value; RaisePropertyChanged(() => IsDisplayAwaitTalk); } }
        public bool IsDisplayLoginVideo { get => isDisplayLoginVideo; set { isDisplayLoginVideo = value; RaisePropertyChanged(() => IsDisplayLoginVideo); } }
        public bool IsDisplayOnVideoTalkUI { get => isDisplayOnVideoTalkUI; set { isDisplayOnVideoTalkUI = value; RaisePropertyChanged(() => IsDisplayOnVideoTalkUI); } }
        public string PresenterId { get => _presenterId; }
        public bool IsDisplayPresenterPlayer
        {
            get => isDisplayPresenterPlayer;
            set { isDisplayPresenterPlayer = value; RaisePropertyChanged(() => IsDisplayPresenterPlayer); }
        }
        public string MettingId { get => _mettingId; }
        public bool IsDisplaySendTalk
        {
            get => isDisplaySendTalk;
            set { isDisplaySendTalk = value; RaisePropertyChanged(() => IsDisplaySendTalk); }
        }
        public VideoErrorType VideoErrorType { get => videoErrorType; set { this.videoErrorType = value; RaisePropertyChanged(() => VideoErrorType); } }
        public ICommand StatrVideoConference { get; private set; }
        public ICommand DebugFacilityc { get; set; }
        public ICommand StartVideoTalkCommand { get; private set; }
        public ICommand FinishConference { get => finishConference; set { finishConference = value; RaisePropertyChanged(() => FinishConference); } }
        public ICommand FinishTalk { get => finishTalk; set { finishTalk = value; RaisePropertyChanged(() => FinishTalk); } }
        public ICommand MicrophoneSelected { get; private set; }
        public ICommand VideoSelected { get; private set; }
        public ICommand UserWaiveTalk { get; set; }
        public ICommand PauseConference { get => pauseConference; set { pauseConference = value; RaisePropertyChanged(() => PauseConference); } }
        /// <summary>
        /// 再试一次
        /// </summary>
        public ICommand ReTryLoadVideoImage { get; set; }
        /// <summary>
        /// 共享窗口
        /// </summary>
        public ICommand SharePCWindow { get; private set; }
        public bool IsDisposeVideoPlay { get => isDisposeVideoPlay; set { isDisposeVideoPlay = value; RaisePropertyChanged(() => IsDisposeVideoPlay); } }
        public string PullFlowUri
        {
            get { return pullFlowUri; }
            set { pullFlowUri = value; RaisePropertyChanged(() => PullFlowUri); }
        }
        public string PushStreamId { get; set; }
        public string SharePCWindowButText
        {
            get => _SharePCWindowButText;
            set { _SharePCWindowButText = value; RaisePropertyChanged(() => SharePCWindowButText); }
        }
        public bool IsDisplayDesktopTip { get => isDisplayDesktopTip; set { isDisplayDesktopTip = value; RaisePropertyChanged(() => IsDisplayDesktopTip); } }
        public bool IsSharePCWindow { get => isSharePCWindow; set { this.isSharePCWindow = value; RaisePropertyChanged(() => IsSharePCWindow); } }
        /// <summary>
        /// A single flag that switches between the two views: true shows the presenter's player and
        /// hides the local video, false does the opposite.
        /// </summary>
        public bool IsPlaySucceed
        {
            get => isPlaySucceed;
            set
            {
                isPlaySucceed = value;

                IsDisplayPresenterPlayer = value;
                IsDisplayLoginVideo = !value;
                RaisePropertyChanged(() => IsPlaySucceed);
            }
        }
        public bool IsEnabledWordControl { get => isEnabledWordControl; set { isEnabledWordControl = value; RaisePropertyChanged(() => IsEnabledWordControl); } }
        public string PlanText { get => planText; set { planText = value; RaisePropertyChanged(() => PlanText); } }
        public string PlugRTMPURL { get; set; }
        private string playLoadText = "正在加载";
        /// <summary>
        /// 推流平台加载文本
        /// </summary>
        public string PlayLoadText { get => playLoadText; set { playLoadText = value; RaisePropertyChanged(() => PlayLoadText); } }
        /// <summary>
        /// Nonzero while a push process started by PlugRTMPFlow is known to be running. The push
        /// callback sets it from the reported process id, and ClosePlugRTMPFlow resets it to 0
        /// whether or not the kill succeeded.
        /// </summary>
        public int PlugFlowProcessId { get; private set; }
        #endregion

        #region Method
        public OnVideoConferenceVModel(string mettingId)
        {
            // The meeting id is needed this early because the Messenger tokens use it, but
            // InitData sets it again along with the presenter and group ids.
            _mettingId = mettingId;
        }

        public void InitData(string mettingId, string presenterId, string groupId)
        {
            // InitData marks the model as initialised and copies the current loudspeaker id and
            // volume from the shared device helper. The loudspeaker id is only copied when the
            // helper has one, so an existing LoudspeakerID is never cleared here.
            IsInit = true;
            _mettingId = mettingId;
            _presenterId = presenterId;
            _groupId = groupId;
            // FacilitycVModel is set where the live window builds this model. currVolume and isExistenceSpeaker are
            // written through their fields, so no change notification is raised for them.
            if (!string.IsNullOrEmpty(FacilitycVModel.VoiceHelpr.LoudspeakerDeviceID))
            {
                LoudspeakerID = FacilitycVModel.VoiceHelpr.LoudspeakerDeviceID;
            }
            currVolume = FacilitycVModel.VoiceHelpr.VoiceValue;
            isExistenceSpeaker = true;
        }

        private bool IsClickTlak { get; set; }

        #region Initialize
        protected override void Initialize()
        {
            // The current user number becomes both the window name and the camera name that
            // PlugRTMPFlow writes into each VideoConfig.
            PlugWinName = UserProxy.Instance.CurrentUserNo;
            // Commands and Messenger handlers are registered before the base initialisation runs.
            RegisterEvent();
            RegisterMessenger();
            base.Initialize();
        }
        #endregion

        #region RegisterMessenger
        protected virtual void RegisterMessenger()
        {
            // Both subscriptions use a token prefixed with _presenterId as it is now, so InitData
            // must have run before Initialize for them to match what the sender uses.
            Messenger.Default.Register<bool>(this, _presenterId + "WindowStatusChanger", M =>
            {
                // The desktop tip is shown only when three things are true: a push is running, the
                // selected video source is the desktop-screen entry, and the message carries true.
                // Any other message is ignored.
                if ((PlugFlowProcessId != 0 && FacilitycVModel.CameraHelper.SeletecdVideoFacilityName?.Contains("电脑主屏幕") == true) && M)
                {
                    IsDisplayDesktopTip = true;
                }
            });
            //推流失败处理
            Messenger.Default.Register<bool>(this, _presenterId + "PlugError", (M) =>
            {
                // The bool in this message is only logged. Any message on this token leads to
                // PulgError.
                LogHelper.SaveLogInfo(GetType(), $"CameraHelper_NewFrame，####937##，推流窗体绑定图片报错,异常信息：{M}");
                PulgError();
            });
        }
        private void PulgError()
        {
            // PulgError first kills the push and stops the camera, then sets RTMPServerError so
            // that a later ReTryCommand takes its direct re-push branch. It also closes the push
            // window through IsNormalDisplacyVideo and reports failure to any waiting
            // PlugRTMPFlowResult.
            ClosePlugRTMPFlow(true);
            FacilitycVModel.CameraHelper.Stop();
            VideoErrorType = VideoErrorType.RTMPServerError;
            IsNormalDisplacyVideo = false;
            IsPCVideoError = true;
            this.OnPlugRTMPFlowResult(false, false);
        }

        #endregion

        #region 摄像预览

        public BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            // The bitmap is encoded as PNG into a memory stream that is rewound and handed to a
            // BitmapImage. OnLoad caching reads the whole stream during EndInit, so the stream can
            // be disposed when the using block ends. Freeze makes the image readable from threads
            // other than the one that built it.
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                ms.Position = 0;
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }
        #endregion

        #region EventCommand Method
        protected override void RegisterEvent()
        {
            // Each command is bound to its private handler. RelayCommand<object> handlers receive
            // the raw command parameter and cast or parse it themselves.
            StatrVideoConference = new RelayCommand(StartVideoConferenceCommand);
            DebugFacilityc = new RelayCommand(DebugFacilitycChanged);
            StartVideoTalkCommand = new RelayCommand(StartVideoTalkClickCommand);
            MicrophoneSelected = new RelayCommand<object>(MicrophoneSelectedCommand);
            VideoSelected = new RelayCommand<object>(VideoSelectedCommand);
            UserWaiveTalk = new RelayCommand(UserWaiveTalkCommand);
            ReTryLoadVideoImage = new RelayCommand(ReTryCommand);
            SharePCWindow = new RelayCommand<object>(SharePCWindowCommand);

            base.RegisterEvent();
        }
        /// <summary>
        /// 分享当前窗口屏幕
        /// </summary>
        private void SharePCWindowCommand(object obj)
        {
            // The parameter is parsed as a bool. The UI passes true: a user who is not the current
            // speaker is then refused, and a successful switch also sends the group continue-live
            // message. FacilityVerify passes false, which skips the speaker check and the message.
            // The push window is told to close first, on every path.
            IsNormalDisplacyVideo = false;
            if (bool.Parse(obj.ToString()) && !SpeakerId.Equals(UserProxy.Instance.CurrentUserNo))
            {
                Console.WriteLine("当前不是发言人,无效切换");
                return;
            }
            // When sharing is already on, this call ends it: the camera source is restored, the
            // old push is killed and a fresh one started through PlugFlow.
            if (IsSharePCWindow)
            {
                Messenger.Default.Send(false, "HiddenImg");
                isCancelSharePCWindow = true;
                // The first source whose name lacks the desktop-screen marker becomes the camera.
                // When there is none, FirstOrDefault returns a default pair whose Value is null,
                // which the next check catches.
                var defaultAudioFacility = FacilitycVModel.VideoSource.FirstOrDefault(M => !M.Value.Contains("电脑主屏幕"));
                if (defaultAudioFacility.Value != null && !string.IsNullOrEmpty(defaultAudioFacility.Value))
                {
                    FacilitycVModel.CameraHelper.SeletecdVideoFacilityIndex = defaultAudioFacility.Key;
                    FacilitycVModel.CameraHelper.SeletecdVideoFacilityName = defaultAudioFacility.Value;
                }
                else
                {
                    // An index of -1 marks "no camera", so PlugRTMPFlow leaves video out of the
                    // next push.
                    FacilitycVModel.CameraHelper.SeletecdVideoFacilityIndex = -1;
                    FacilitycVModel.CameraHelper.SeletecdVideoFacilityName = null;
                }

                IsSharePCWindow = false;
                IsDisplayDesktopTip = false;
                SharePCWindowButText = "共享我的屏幕";
                // The old process is killed and the screen-share window state is reset before
                // PlugFlow verifies the devices again and starts a new push.
                ClosePlugRTMPFlow();
                Messenger.Default.Send(false, _mettingId + "WinVisibilityChange");
                PlugFlow();
                if (bool.Parse(obj.ToString()))
                {
                    // Passing true as the second argument only schedules the group continue-live
                    // message. It does not invoke PlugRTMPFlowResult.
                    OnPlugRTMPFlowResult(true, true);
                }
                return;
            }
            Messenger.Default.Send(true, "HiddenImg");
            // Screen sharing needs a video source named with the desktop-screen marker. Without
            // one, the failure is reported and the user is asked to install the screen-recording
            // plugin.
            var res = FacilitycVModel.VideoSource.FirstOrDefault(M => M.Value.Contains("电脑主屏幕"));
            if (res.Value == null || string.IsNullOrEmpty(res.Value))
            {
                OnPlugRTMPFlowResult(false, false);
                ShowDialog("请安装屏幕录制插件", "提示", null);
                return;
            }
            LogHelper.SaveLogInfo(GetType(), "屏幕设备名称：" + res.Value);
            //视频设备
            FacilitycVModel.CameraHelper.SeletecdVideoFacilityIndex = res.Key;
            FacilitycVModel.CameraHelper.SeletecdVideoFacilityName = res.Value;
            // Sharing starts only while the local video is showing, or when the call comes from
            // FacilityVerify (parameter false). In that case the new push is built with
            // IsSharePCWindow already true, so PlugRTMPFlow adds desktop capture.
            if (IsDisplayLoginVideo || !bool.Parse(obj.ToString()))
            {
                IsSharePCWindow = true;
                IsDisplayDesktopTip = true;
                ClosePlugRTMPFlow();
                PlugFlow();
                SharePCWindowButText = "结束屏幕共享";
                if (bool.Parse(obj.ToString()))
                {
                    OnPlugRTMPFlowResult(true, true);
                }
            }
        }
        /// <summary>
        /// 正常情况下：出现未知异常（推流失败）或播放器失败
        /// 手动重新验证
        /// 重试推流
        /// </summary>
        private void ReTryCommand()
        {
            // After a push or player failure, the devices are trusted as they are: the error flags
            // and retry guards are cleared and the push is restarted. Any other error type, such
            // as a missing or stopped camera, goes through FacilityVerify and checks the devices
            // again.
            if (VideoErrorType == VideoErrorType.PlayError || VideoErrorType == VideoErrorType.RTMPServerError)
            {
                IsPCVideoError = false;
                VideoErrorType = VideoErrorType.NoError;
                IsTryAudioCutString = false;
                IsTryPulg = false;
                IsNormalDisplacyVideo = false;
                PlugFlow();
                return;
            }
            VideoErrorType = VideoErrorType.NoError;
            this.FacilityVerify();
        }
        /// <summary>
        /// 取消等待发言
        /// </summary>
        private void UserWaiveTalkCommand()
        {
            // The waiting state is turned off and the raise-hand button is shown again before the
            // cancel message goes out for this meeting and presenter.
            IsDisplayAwaitTalk = false;
            IsDisplaySendTalk = true;
            XmppServerLive.SendHandAskCancelMessage(this._mettingId, this._presenterId);
        }

        /// <summary>
        /// 视频修改
        /// </summary>
        private void VideoSelectedCommand(object obj)
        {
            // The parameter must be a KeyValuePair<int, string> holding a device index and name;
            // any other type makes the cast throw. Picking the camera that is already selected
            // does nothing unless the screen is being shared. In that case, picking the same
            // camera still ends sharing and pushes from the camera again.
            KeyValuePair<int, string> _pairs = (KeyValuePair<int, string>)obj;
            if (_pairs.Value.Equals(FacilitycVModel.CameraHelper.SeletecdVideoFacilityName) && !IsSharePCWindow)
            {
                return;
            }
            // The new selection is stored even for a non-speaker, but only the speaker's push is
            // restarted, and only while the local video is showing. Choosing an off or none entry
            // only clears the selected camera (-1).
            if (!_pairs.Value.Contains("关闭") && !_pairs.Value.Contains("没有"))
            {
                FacilitycVModel.CameraHelper.SeletecdVideoFacilityIndex = _pairs.Key;
                FacilitycVModel.CameraHelper.SeletecdVideoFacilityName = _pairs.Value;
                // For a user who is not the speaker, the selection is kept for later but nothing
                // is restarted.
                if (!SpeakerId.Equals(UserProxy.Instance.CurrentUserNo))
                {
                    Console.WriteLine("当前不是发言人，切换设备无效");
                    return;
                }
                // The restart also ends screen sharing and schedules the group continue-live
                // message. PlugFlow verifies the newly chosen camera before pushing.
                if (IsDisplayLoginVideo)
                {
                    LogHelper.SaveLogInfo(GetType(), "#1101#视频设备切换，重新推流#");
                    ClosePlugRTMPFlow();
                    SharePCWindowButText = "共享我的屏幕";
                    IsSharePCWindow = false;
                    IsDisplayDesktopTip = false;
                    Messenger.Default.Send(false, _mettingId + "WinVisibilityChange");
                    IsNormalDisplacyVideo = false;
                    PlugFlow();
                    OnPlugRTMPFlowResult(true, true);
                }

            }
            else
            {
                // The off or none label is stored as the name, so VideoFacilityVerify sees it and
                // reports VideoStopped or VideoNoPlug.
                FacilitycVModel.CameraHelper.SeletecdVideoFacilityIndex = -1;
                FacilitycVModel.CameraHelper.SeletecdVideoFacilityName = _pairs.Value;
            }
        }
        /// <summary>
        /// 麦克风修改
        /// </summary>
        private void MicrophoneSelectedCommand(object obj)
        {
            // 麦克风修改
            KeyValuePair<Guid, string> _pairs = (KeyValuePair<Guid, string>)obj;
            // The parameter must be a KeyValuePair<Guid, string>, and the Guid is stored as the
            // device id in string form. The call is ignored when the same microphone is chosen
            // again, or when an off entry is chosen while no microphone is set. For example,
            // choosing an off entry while AudioDeviceName is null returns here.
            if (_pairs.Value.Equals(FacilitycVModel.VoiceHelpr.AudioDeviceName) ||
                (FacilitycVModel.VoiceHelpr.AudioDeviceName == null && _pairs.Value.Contains("关闭")))
            {
                return;
            }
            // Choosing an off entry clears both the name and the id. PlugRTMPFlow then leaves
            // audio out of the push.
            if (!_pairs.Value.Contains("关闭"))
            {
                FacilitycVModel.VoiceHelpr.AudioDeviceName = _pairs.Value;
                FacilitycVModel.VoiceHelpr.AudioDeviceID = _pairs.Key.ToString();
            }
            else
            {
                FacilitycVModel.VoiceHelpr.AudioDeviceName = null;
                FacilitycVModel.VoiceHelpr.AudioDeviceID = null;
            }

            // As with the camera, a user who is not the speaker only stores the choice.
            if (!SpeakerId.Equals(UserProxy.Instance.CurrentUserNo))
            {
                Console.WriteLine("当前不是发言人，切换设备无效");
                return;
            }
            // The old push is killed with false, so the camera helper keeps running, because only
            // the audio input changes.
            if (PlugFlowProcessId != 0)
            {
                ClosePlugRTMPFlow(false);
            }
            // If the last push or playback failed, ReTryCommand clears the error first. Otherwise
            // the push restarts directly, without checking the camera again.
            if (VideoErrorType == VideoErrorType.PlayError || VideoErrorType == VideoErrorType.RTMPServerError)
            {
                ReTryCommand();
            }
            else
            {
                PlugRTMPFlow();
            }
            // The group continue-live message is scheduled whichever restart path was taken.
            OnPlugRTMPFlowResult(true, true);
        }

        /// <summary>
        /// 推流服务
        /// </summary>
        public void PlugFlow() =>
            FacilityVerify();

        private void StartVideoTalkClickCommand()
        {
            // Until the user has used device debugging, the first click on the talk button opens
            // the debug panel. The hand-raise request below is still sent on the same click.
            if (!IsDebugFacilityc)
            {
                IsClickTlak = true;
                MegFacilitycClickCommand();
            }
            // A hand raise needs at least one usable camera or microphone;
            // FacilityVerifyByFacilityName accepts either one.
            if (FacilityVerifyByFacilityName())
            {
                SendTalkApply();
            }
            else
            {
                ShowDialog("举手失败，请检查麦克风或摄像头是否正常插入和开启", "提示", null);
            }
        }
        /// <summary>
        /// 是否是第一次进入调试设备
        /// </summary>
        public bool IsAlreadyDebugFacilityc { get; set; }
        /// <summary>
        /// 调试面板是否显示
        /// </summary>
        private bool IsDisplayDebugFacilityc { get; set; }
        /// <summary>
        /// 调试设备
        /// </summary>
        public void MegFacilitycClickCommand()
        {
            // The panel visibility is flipped and the new state is passed to the view. The call
            // also marks debugging as used, so the next talk click does not open the panel again.
            IsDisplayMessenger = false;
            IsDebugFacilityc = true;
            IsDisplayDebugFacilityc = !IsDisplayDebugFacilityc;
            DebugFacilitycCommand(IsDisplayDebugFacilityc, new Thickness(0, 0, 0, 50));
        }
        /// <summary>
        /// 隐藏本地消息窗体
        /// </summary>
        private void MegContinueClickCommand()
        {
            IsDisplayMessenger = false;
        }
        /// <summary>
        /// 参会者调试设备改变
        /// </summary>
        private void DebugFacilitycChanged()
        {

            // Closing the panel records that debugging has happened once. The event is raised with
            // true whatever the new toggle value is, and only when a handler is attached.
            IsDisplayDebugFacilityc = !IsDisplayDebugFacilityc;
            if (!IsDisplayDebugFacilityc)
            {
                IsAlreadyDebugFacilityc = true;
            }
            IsClickTlak = false;
            if (DebugFacilitycCommand != null)
            {
                DebugFacilitycCommand(true, new Thickness(0, 0, 0, 50));
            }
            IsDebugFacilityc = true;
        }

        /// <summary>
        /// 按钮点击发送举手申请
        /// </summary>
        private void SendTalkApply()
        {
            // The hand-raise message is sent first, and then the view switches from the raise
            // button to the waiting state. LoudspeakerID is only assigned when it is null or
            // differs from the helper's device id, so an unchanged id raises no change
            // notification.
            XmppServerLive.SendHandAskMessage(this.MettingId, this.PresenterId);
            IsDisplayAwaitTalk = true;
            IsDisplaySendTalk = false;
            if (!string.IsNullOrEmpty(FacilitycVModel.VoiceHelpr.LoudspeakerDeviceID))
            {
                if (LoudspeakerID == null)
                {
                    LoudspeakerID = FacilitycVModel.VoiceHelpr.LoudspeakerDeviceID;
                }
                else if (LoudspeakerID != null && !LoudspeakerID.Equals(FacilitycVModel.VoiceHelpr.LoudspeakerDeviceID))
                {
                    LoudspeakerID = FacilitycVModel.VoiceHelpr.LoudspeakerDeviceID;
                }
            }
        }
        /// <summary>
        /// 开始发言人发言
        /// </summary>
        private void StartVideoConferenceCommand()
        {
            // This command only sets the displayed volume to 0; it sends nothing and starts no
            // push.
            CurrVolume = 0;
        }

        /// <summary>
        /// 初始化视频会议界面
        /// </summary>
        /// <param name="isPresenterChange">是否是主持人</param>
        public void InitParticipantUI(bool? isPresenterChange = null)
        {

            // With no argument, the initial UI is hidden for the presenter and shown for everyone
            // else. For example, when _presenterId equals the current user number, IsDisplayInitUi
            // becomes false. An explicit true or false is applied as given.
            if (isPresenterChange == null)
            {
                if (_presenterId.Equals(UserProxy.Instance.CurrentUserNo))
                {
                    IsDisplayInitUi = false;
                }
                else
                {
                    IsDisplayInitUi = true;
                }
            }
            else
            {
                IsDisplayInitUi = (bool)isPresenterChange;
            }
            IsDisplayPresenterPlayer = true;
            IsDisplayAwaitTalk = false;
            IsDisplaySendTalk = true;
            IsDisplayParticipantUserPlayer = false;
            // This overrides the value that the IsDisplayInitUi setter just derived, so the talk
            // UI always starts hidden after this reset.
            IsDisplayOnVideoTalkUI = false;
            IsDisplayLoginVideo = false;
            IsNormalDisplacyVideo = false;
            IsPCVideoError = false;
            VideoErrorType = VideoErrorType.NoError;
            // The debug panel is closed with a zero margin only when a handler is attached.
            if (DebugFacilitycCommand != null)
            {
                IsDisplayDebugFacilityc = false;
                DebugFacilitycCommand(IsDisplayDebugFacilityc, new Thickness(0, 0, 0, 0));
            }
        }
        /// <summary>
        /// 发言人状态发生变化
        /// </summary>
        public void TalkUserStatusChnaged(bool IsExistUserTalk)
        {
            //当前用户发言、发言者
            if (IsExistUserTalk)
            {
                // When someone is talking, a client that is not the presenter but has its own push
                // running stops the second player instead of pulling. Every other client,
                // including the presenter, marks a speaker as present, shows the participant
                // player and starts pulling. When nobody is talking, the second player is stopped
                // and hidden for everyone.
                if (PlugFlowProcessId != 0 && !_presenterId.Equals(UserProxy.Instance.CurrentUserNo))
                {
                    Video2IsStopPullFlow = true;
                    IsDisplayParticipantUserPlayer = false;
                }
                else
                {
                    IsEnterExistenceSpeaker = true;
                    IsDisplayParticipantUserPlayer = true;
                    Video2IsStopPullFlow = false;
                }
            }
            else
            {
                Video2IsStopPullFlow = true;
                IsEnterExistenceSpeaker = false;
                IsDisplayParticipantUserPlayer = false;
            }
        }
        int index = 0;
        /// <summary>
        /// 推流结果：调用
        /// </summary>
        /// <param name="isSuccess"></param>
        private void OnPlugRTMPFlowResult(bool isSuccess, bool isSendMessenge = false)
        {
            // The lock makes sure that a result reported from a background task and one reported
            // from the UI thread do not both invoke the callback.
            lock (_lockAction)
            {
                //发送群消息
                if (isSendMessenge)
                {
                    // The continue-live message is sent 4 seconds later on a background task with
                    // the current PushStreamId. This path returns without touching
                    // PlugRTMPFlowResult, so a waiting callback stays in place for a later result.
                    Task.Factory.StartNew(() =>
                    {
                        System.Threading.Thread.Sleep(4000);
                        XmppServerLive.SendContinueLiveMessage(_mettingId, this._groupId, PushStreamId);
                    });
                    return;
                }
                // No registered callback means no one is waiting, and nothing changes, not even
                // IsDisplayPresenterPlayer.
                if (PlugRTMPFlowResult == null)
                {
                    return;
                }
                // On success the presenter's player is hidden, because the local push now takes
                // its place.
                if (isSuccess)
                {
                    IsDisplayPresenterPlayer = false;
                }
                PlugRTMPFlowResult(isSuccess);
                // The callback is cleared after its first use, so a later success or failure
                // report is dropped until a new callback is assigned.
                PlugRTMPFlowResult = null;
            }
        }
        /// <summary>
        /// 调试/本人视频播放器
        /// </summary>
        public void OpenVideoFacilityANDPlugFlow()
        {
            // The local preview is shown and the initial UI is hidden. Through the IsDisplayInitUi
            // setter, hiding the initial UI also turns on IsDisplayOnVideoTalkUI, which the check
            // below reads.
            Console.WriteLine("打开视频设备并且推流");
            IsPCVideoError = false;
            // 显示发言人预览
            IsDisplayLoginVideo = true;
            // 关闭首次登陆界面
            IsDisplayInitUi = false;
            // Only while the screen is being shared is the window frame size queried before the
            // push is built.
            if (IsSharePCWindow)
            {
                FacilitycVModel.CameraHelper.GetWindowsFrameSize();
            }
            if (!isDisplayOnVideoTalkUI)
            {
                return;
            }
            //执行开摄像头打开操作                
            if (!IsNormalDisplacyVideo)
            {
                // A new push starts only when the push window is not already marked open, so
                // repeated calls do not start a second process. The block runs through
                // SyncContextSend.
                SyncContextSend(() =>
                {
                    // While sharing, the push window is not opened, because the desktop itself is
                    // captured.
                    if (!IsSharePCWindow)
                    {
                        IsNormalDisplacyVideo = true;
                    }
                    IsTryPulg = false;
                    IsTryAudioCutString = false;
                    //推流操作
                    PlugRTMPFlow();
                    IsDisplayOnVideoTalkUI = true;
                });
            }
            IsPCVideoError = false;
        }
        /// <summary>
        /// 验证视频设备是否正确
        /// </summary>
        public bool VideoFacilityVerify()
        {
            // A null name, or a name containing the off or none marker, fails the check. A name
            // with the off marker gives VideoStopped; a null name or a none entry gives
            // VideoNoPlug. On failure the second player is stopped and the local area shows the
            // error.
            bool isRes = true;
            //视频设备检查
            if (FacilitycVModel.CameraHelper.SeletecdVideoFacilityName == null ||
                FacilitycVModel.CameraHelper.SeletecdVideoFacilityName.Contains("关闭") ||
                FacilitycVModel.CameraHelper.SeletecdVideoFacilityName.Contains("没有"))
            {

                isRes = false;
                // The push window is only closed if it is open, which avoids a needless close
                // message.
                if (IsNormalDisplacyVideo)
                {
                    IsNormalDisplacyVideo = false;
                }
                if (!string.IsNullOrEmpty(FacilitycVModel.CameraHelper.SeletecdVideoFacilityName)
                    && FacilitycVModel.CameraHelper.SeletecdVideoFacilityName.Contains("关闭"))
                {
                    VideoErrorType = VideoErrorType.VideoStopped;
                }
                else
                {
                    
                    VideoErrorType = VideoErrorType.VideoNoPlug;
                }
                Video2IsStopPullFlow = true;
                IsDisplayParticipantUserPlayer = false;
                IsPCVideoError = true;
                IsDisplayLoginVideo = true;
            }
            // The talk UI is shown whether or not the check passed, because failures are displayed
            // inside it.
            IsDisplayOnVideoTalkUI = true;
            return isRes;
        }
        /// <summary>
        /// 验证设备
        /// </summary>
        public bool FacilityVerifyByFacilityName()
        {
            // Returns true when either a usable camera or a usable microphone is selected. For
            // example, a camera name containing the off marker together with a valid microphone
            // name still gives true.
            bool isRes = false;
            //检查设备是否存在
            if ((FacilitycVModel.CameraHelper.SeletecdVideoFacilityName != null &&
                !string.IsNullOrEmpty(FacilitycVModel.CameraHelper.SeletecdVideoFacilityName) &&
                !FacilitycVModel.CameraHelper.SeletecdVideoFacilityName.Contains("关闭") &&
                !FacilitycVModel.CameraHelper.SeletecdVideoFacilityName.Contains("没有")) ||
                (FacilitycVModel.VoiceHelpr.AudioDeviceName != null
                && !string.IsNullOrEmpty(FacilitycVModel.VoiceHelpr.AudioDeviceName)
                && !FacilitycVModel.VoiceHelpr.AudioDeviceName.Contains("关闭")
                && !FacilitycVModel.VoiceHelpr.AudioDeviceName.Contains("没有")))
            {
                isRes = true;
            }
            return isRes;
        }

        /// <summary>
        /// 摄像验证
        /// </summary>
        /// <param name="isShareScreen">是不是屏幕分享</param>
        public void FacilityVerify(bool isShareScreen = false)
        {
            // This is the main entry before a push. It hides the initial UI, then either switches
            // to screen sharing or checks the camera. With a working camera, the preview opens and
            // the push starts. Without one but with a microphone id, an audio-only push starts.
            // With neither, failure is reported and IsPlaySucceed is set to false.
            IsDisplayInitUi = false;

            if (isShareScreen)
            {
                // The false argument tells SharePCWindowCommand that this is an internal call, so
                // it skips the speaker check and does not send the group message.
                SharePCWindowCommand(false);
            }
            else
            {
                bool isRes = this.VideoFacilityVerify();
                LogHelper.SaveLogInfo(GetType(), $"#1522#设备验证#ok?{isRes}");
                if (isRes)
                {
                    OpenVideoFacilityANDPlugFlow();
                }
                else
                {
                    // A missing camera is not fatal while a microphone id is set. The retry guards
                    // are reset so that the error handling in PlugRTMPFlow starts fresh.
                    if (!string.IsNullOrEmpty(FacilitycVModel.VoiceHelpr.AudioDeviceID))
                    {
                        LogHelper.SaveLogInfo(GetType(), $"#1522-3#推RTMP流#");
                        //推流
                        IsTryAudioCutString = false;
                        IsTryPulg = false;
                        PlugRTMPFlow();
                    }
                    else
                    {
                        // Failure is reported before IsPlaySucceed is cleared, so a waiting caller
                        // hears about it even though nothing was pushed.
                        OnPlugRTMPFlowResult(false, false);
                        Console.WriteLine("没有选中任何设备无法推送流");
                        IsPlaySucceed = false;
                        LogHelper.SaveLogInfo(GetType(), $"#1522-4#没有选中任何设备无法推送流");
                    }
                }
            }
        }
        #endregion

        #region 行为操作库

        public void FinishTalkCommand()
        {
            // The local video is hidden and the push is killed together with the camera. The extra
            // close message matters when IsNormalDisplacyVideo is already false, because the push
            // window is then still told to close.
            IsDisplayLoginVideo = false;
            ClosePlugRTMPFlow();
            Messenger.Default.Send(false, "OpenPlugWindow" + _mettingId);

        }
        #endregion
        /// <summary>
        /// 推流服务
        /// </summary>
        public void PlugRTMPFlow()
        {

            // The push target is checked first. Without a URL, failure is reported at once and no
            // process is started.
            PlanText = "";
            if (PlugRTMPURL == null || string.IsNullOrEmpty(PlugRTMPURL.ToString()))
            {
                Console.WriteLine("异常》》未设置推流地址");
                LogHelper.SaveLogInfo(GetType(), "#1597#异常》》未设置推流地址#");
                OnPlugRTMPFlowResult(false, false);
                return;
            }
            // PlanText tracks the stage shown in the loading UI, and IsEnabledWordControl stays
            // true until the attempt ends.
            PlanText = "正在检查设备";
            IsEnabledWordControl = true;
            // The VideoConfig gets video only when a camera index is selected, audio only when a
            // usable microphone is set, and always the RTMP path. It is built here, on the calling
            // thread, before the background task starts.
            VideoConfig Livefacilityc = new VideoConfig();
            //设备设置：视频
            if (FacilitycVModel.CameraHelper.SeletecdVideoFacilityIndex > -1)
            {
                // A camera index of -1 leaves the window, camera and ratio fields unset, so the
                // push carries no video.
                Livefacilityc.WindowName = PlugWinName;
                Livefacilityc.CameraName = PlugWinName;
                Livefacilityc.CameraRatio = FacilitycVModel.CameraHelper.WinFrameSize;
                // Desktop capture needs both the desktop-screen source and an active share. Then
                // the frame is resized to the window frame size and the share window is shown
                // through a message posted to the dispatcher.
                if (FacilitycVModel.CameraHelper.SeletecdVideoFacilityName.Contains("电脑主屏幕") && IsSharePCWindow)
                {
                    Livefacilityc.WindowsDesktopRatio = new ResizeFilter(FacilitycVModel.CameraHelper.WinFrameSize);
                    Livefacilityc.IsTranscribeDesktop = true;
                    IsDisplayDesktopTip = true;
                    SharePCWindowButText = "结束屏幕共享";
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                  {
                      Messenger.Default.Send(true, _mettingId + "WinVisibilityChange");
                  }));
                }
            }
            //设备设置：音频
            if (!string.IsNullOrEmpty(FacilitycVModel.VoiceHelpr.AudioDeviceID)
                && !FacilitycVModel.VoiceHelpr.AudioDeviceName.Contains("关闭")
                && !FacilitycVModel.VoiceHelpr.AudioDeviceName.Contains("没有"))
            {
                // The system-sound entry is not a capture device name. Without sharing it becomes
                // the virtual-audio-capturer input; while sharing it becomes an empty name.
                if (FacilitycVModel.VoiceHelpr.AudioDeviceName.Equals("系统声音(声卡)") && !IsSharePCWindow)
                {
                    Livefacilityc.MicrophoneName = "virtual-audio-capturer";
                }
                else if (FacilitycVModel.VoiceHelpr.AudioDeviceName.Equals("系统声音(声卡)") && IsSharePCWindow)
                {
                    Livefacilityc.MicrophoneName = "";
                }
                else
                {
                    Livefacilityc.MicrophoneName = FacilitycVModel.VoiceHelpr.AudioDeviceName;
                }
                LogHelper.SaveLogInfo(GetType(), "选中的设备名称：" + Livefacilityc.MicrophoneName);
            }

            // Every path reaches here, even one with no video and no audio, in which case only the
            // RTMP path is set.
            Livefacilityc.RTMPPath = PlugRTMPURL;
            LogHelper.SaveLogInfo(GetType(), "开始推送流...");
            //开始推送                
            Task.Factory.StartNew(() =>
                        {
                            // The two one-second pauses let the loading text move from checking
                            // devices to collecting data before the devices are judged.
                            Thread.Sleep(1000);
                            SyncContextSend(() =>
                              {
                                  PlanText = "采集设备数据";
                              });
                            Thread.Sleep(1000);
                            // The push is abandoned only when all three hold: the camera helper
                            // reports AudioIswWork false, the screen is not being shared, and no
                            // microphone id is set. The error type then depends on whether a
                            // camera was selected: index -1 gives VideoNoPlug, anything else gives
                            // VideoLostAndError.
                            if (!FacilitycVModel.CameraHelper.AudioIswWork && !IsSharePCWindow && string.IsNullOrEmpty(FacilitycVModel.VoiceHelpr.AudioDeviceID))
                            {
                                LogHelper.SaveLogInfo(GetType(), "进入视频采集失败判断");
                                Console.WriteLine("获取设备摄像异常！");
                                SyncContextSend(() =>
                                {
                                    LogHelper.SaveLogInfo(GetType(), "关闭摄像头采集，777");
                                    FacilitycVModel.CameraHelper.CloseDevice(false);
                                    //没有检查出可用的摄像头
                                    if (FacilitycVModel.CameraHelper.SeletecdVideoFacilityIndex <= -1)
                                    {
                                        VideoErrorType = VideoErrorType.VideoNoPlug;
                                    }
                                    else
                                    {
                                        VideoErrorType = VideoErrorType.VideoLostAndError;
                                    }
                                    IsNormalDisplacyVideo = false;
                                    IsPCVideoError = true;
                                    Console.WriteLine("打开视频设备并且推流，未获取到摄像头画面。");
                                    OnPlugRTMPFlowResult(false, false);
                                    IsEnabledWordControl = false;
                                });
                            }
                            else
                            {
                                // The new process is not started while a previous one is still
                                // closing. The loop checks every 500 ms until the exit message
                                // clears IsClosePlugFlow.
                                while (true)
                                {
                                    //推流进程关闭完成就退出
                                    if (!IsClosePlugFlow)
                                    {
                                        break;
                                    }
                                    //等待
                                    Thread.Sleep(500);
                                    LogHelper.SaveLogInfo(GetType(), "等到FFempg进程关闭，在执行新的推流");
                                }
                                try
                                {
                                    LogHelper.SaveLogInfo(GetType(), "####1745##开始启动推流进程");
                                    // Push reports through one callback. An int is the id of the
                                    // started process. A string is an exit or error message from
                                    // it.
                                    new VideoDoretsshowWord().Push(Livefacilityc, new Action<object>(M =>
                                     {
                                         if (M is int)
                                         {
                                             PlugFlowProcessId = (int)M;
                                             // If the talk UI was hidden while the process
                                             // started, the process is killed straight away
                                             // instead of being announced.
                                             if (!isDisplayOnVideoTalkUI)
                                             {

                                                 ClosePlugRTMPFlow();
                                                 SyncContextSend(() =>
                                                 {
                                                     IsEnabledWordControl = false;
                                                 });

                                             }
                                             else
                                             {
                                                 // Success is reported only after the process has run
                                                 // for 3 seconds, so that a quick failure can arrive
                                                 // as a string first. OnPlugRTMPFlowResult ignores
                                                 // the report if PlugFlowError has already consumed
                                                 // the callback.
                                                 Task.Factory.StartNew(() =>
                                                 {
                                                     System.Threading.Thread.Sleep(3000);
                                                     LogHelper.SaveLogInfo(GetType(), "FFmpeg推流，3秒后，没有异常调用消息回调告诉其他用户拉流");
                                                     this.OnPlugRTMPFlowResult(true);
                                                     SyncContextSend(() =>
                                                     {
                                                         IsEnabledWordControl = false;
                                                     });
                                                 });
                                             }
                                         }
                                         else if (M is string)//推流异常，仅处理IP提示问题
                                         {
                                             // A message that arrives after a deliberate close is
                                             // the expected exit. Clearing the flag releases any
                                             // PlugRTMPFlow waiting to start the next process.
                                             if (IsClosePlugFlow)
                                             {
                                                 LogHelper.SaveLogInfo(GetType(), $"FFmpeg业务结束推流：{M}");
                                                 IsClosePlugFlow = false;
                                             }
                                             else
                                             {                                                 
                                                 LogHelper.SaveLogInfo(GetType(), $"FFmpeg已知问题检测，错误信息：{M}");
                                                 //截取过长的麦克风名称
                                                 if (M.ToString().Contains("audio") &&
                                                     !IsTryAudioCutString &&
                                                     !string.IsNullOrEmpty(FacilitycVModel.VoiceHelpr.AudioDeviceName) &&
                                                     FacilitycVModel.VoiceHelpr.AudioDeviceName.Length > 31)
                                                 {
                                                     // This branch runs when the error mentions audio,
                                                     // the trim retry has not run yet, and the microphone
                                                     // name is longer than 31 characters. The name is cut
                                                     // to its first 31 characters and pushed again. For
                                                     // example, a 40-character name is retried with
                                                     // characters 0 to 30.
                                                     Console.WriteLine($"第一次推流失败，Audio错误信息：{M}");
                                                     LogHelper.SaveLogInfo(GetType(), $"第一次推流失败，Audio错误信息：{M}");
                                                     try
                                                     {
                                                         LogHelper.SaveLogInfo(GetType(), $"FFmpeg重试FacilitycVModel.VoiceHelpr.AudioDeviceName={FacilitycVModel.VoiceHelpr.AudioDeviceName}");
                                                         SyncContextSend(() =>
                                                         {
                                                             // The trim changes the stored microphone name
                                                             // itself, so later pushes and later selection
                                                             // comparisons use the shortened name.
                                                             FacilitycVModel.VoiceHelpr.AudioDeviceName = FacilitycVModel.VoiceHelpr.AudioDeviceName.Substring(0, 31);
                                                             Console.WriteLine($"正在尝试截取麦克风名称推流，截取后的麦克风名称：{FacilitycVModel.VoiceHelpr.AudioDeviceName}");
                                                             PlugRTMPFlow();
                                                         });

                                                     }
                                                     catch (Exception ex)
                                                     {
                                                         LogHelper.SaveLogInfo(GetType(), $"FFmpeg重试出现异常：{ex}");
                                                     }
                                                 }
                                                 else
                                                 {
                                                     // Every other error is handled synchronously on the
                                                     // UI dispatcher. The checks below run in order, and
                                                     // the first that matches decides the outcome.
                                                     Application.Current.Dispatcher.Invoke(new Action(() =>
                                                     {
                                                         // While sharing with system sound, any audio or
                                                         // video error is taken to mean the capture plugin is
                                                         // missing.
                                                         if (!string.IsNullOrEmpty(FacilitycVModel.VoiceHelpr.AudioDeviceName)
                                                             && FacilitycVModel.VoiceHelpr.AudioDeviceName.Equals("系统声音(声卡)") && IsSharePCWindow)
                                                         {
                                                             if (M.ToString().Contains("audio") || M.ToString().Contains("video"))
                                                             {
                                                                 PlugFlowError("用户音视频插件未安装");
                                                                 return;
                                                             }
                                                         }
                                                         // While sharing, an error that names either capture
                                                         // filter is also treated as a missing plugin.
                                                         if (IsSharePCWindow)
                                                         {
                                                             if (M.ToString().ToLower().Contains("audio") || M.ToString().Contains("video"))
                                                             {
                                                                 if (M.ToString().ToLower().Contains("screen-capture-recorder") || M.ToString().ToLower().Contains("virtual-audio-capturer"))
                                                                 {
                                                                     PlugFlowError("用户音视频插件未安装");
                                                                     return;
                                                                 }
                                                             }
                                                         }
                                                         // An audio error, or a video error before the first
                                                         // device-dropping retry, drops the failing device
                                                         // and pushes once more. Any other message goes to
                                                         // PlugFlowError. For example, a second video-only
                                                         // error, with IsTryPulg already true, ends in
                                                         // PlugFlowError.
                                                         if (M.ToString().Contains("audio") || (M.ToString().Contains("video") && !IsTryPulg))
                                                         {
                                                             //固定情况：音视频不可用
                                                             LogHelper.SaveLogInfo(GetType(), "进入提示判断######1860");
                                                             // An audio error clears the microphone, so the retry
                                                             // pushes video only.
                                                             if (M.ToString().Contains("audio"))
                                                             {
                                                                 ShowDialog("麦克风设备异常，参会人无法听到您的声音", "提示", null);
                                                                 FacilitycVModel.VoiceHelpr.AudioDeviceID = null;
                                                                 FacilitycVModel.VoiceHelpr.AudioDeviceName = null;
                                                             }
                                                             else if (M.ToString().Contains("video") && !string.IsNullOrEmpty(FacilitycVModel.VoiceHelpr.AudioDeviceName))
                                                             {
                                                                 // A video error while a microphone is set clears the
                                                                 // camera, so the retry pushes audio only.
                                                                 ShowDialog("摄像头设备异常，参会人无法看到您的视频", "提示", null);
                                                                 FacilitycVModel.CameraHelper.SeletecdVideoFacilityIndex = -1;
                                                                 FacilitycVModel.CameraHelper.SeletecdVideoFacilityName = null;
                                                             }
                                                             else if (M.ToString().Contains("video") && string.IsNullOrEmpty(FacilitycVModel.VoiceHelpr.AudioDeviceName))
                                                             {
                                                                 // With no microphone, dropping the camera would
                                                                 // leave nothing to push. The user is told, and no
                                                                 // retry is made.
                                                                 ShowDialog("摄像头设备异常，请检查你的设备", "提示", null);
                                                                 return;
                                                             }
                                                             // The guard is set before the retry starts, so a
                                                             // second video error ends the attempts. The retry
                                                             // runs on another task after 100 ms.
                                                             IsTryPulg = true;
                                                             Task.Factory.StartNew(() =>
                                                             {
                                                                 LogHelper.SaveLogInfo(GetType(), "进入重新推流###1882##");
                                                                 Thread.Sleep(100);
                                                                 PlugRTMPFlow();
                                                             });
                                                         }
                                                         else
                                                         {
                                                             PlugFlowError(M);
                                                         }
                                                     }));
                                                 }
                                             }
                                         }
                                     }));
                                }
                                catch (Exception ex)
                                {
                                    // An exception from starting Push is handled the same way as a
                                    // push error, and the loading controls are then re-enabled.
                                    LogHelper.SaveLogInfo(GetType(), $"推送流异常！异常信息：{ex}");
                                    PlugFlowError(ex.Message);
                                    System.Console.WriteLine($"推送流异常！异常信息：{ex}");
                                    SyncContextSend(() =>
                                    {
                                        IsEnabledWordControl = false;
                                    });
                                }
                            }

                        });

        }
        private void PlugFlowError(object M)
        {
            // Failure is reported first, while the callback can still be invoked, and then the UI
            // is reset. A screen share is hidden, the push and camera are stopped, and PlayError
            // is set so that ReTryCommand re-pushes directly. The closing flag is cleared and the
            // live window is asked to come to the front.
            LogHelper.SaveLogInfo(GetType(), "FFmpeg推流，异常！消息回调告诉主持人，发言异常####1914##");
            OnPlugRTMPFlowResult(false, false);
            SyncContextSend(() =>
             {
                 if (isSharePCWindow)
                 {
                     IsDisplayDesktopTip = false;
                     Messenger.Default.Send(false, _mettingId + "WinVisibilityChange");
                 }
                 ClosePlugRTMPFlow();
                 LogHelper.SaveLogInfo(GetType(), "【推流出现错误，错误信息：】" + M?.ToString());
                 FacilitycVModel.CameraHelper.Stop();
                 VideoErrorType = VideoErrorType.PlayError;
                 IsNormalDisplacyVideo = false;
                 IsPCVideoError = true;
                 // Clearing the flag here keeps any PlugRTMPFlow waiting in its loop from waiting
                 // for an exit message that has already been handled.
                 IsClosePlugFlow = false;

                 Messenger.Default.Send(false, _mettingId + "ActivateLiveWin");
             });
        }

        /// <summary>
        /// 关闭FFmpeg推流进程  FFmpeg -list_devices true -f dshow -i dummy
        /// </summary>
        public void ClosePlugRTMPFlow(bool isCloseFacility = true)
        {
            // Nothing happens when no push process is recorded. When one is, the flag is set
            // before the kill, so that the process's exit message is read as a deliberate close
            // and not as an error.
            if (PlugFlowProcessId != 0)
            {
                try
                {
                    IsClosePlugFlow = true;
                    LogHelper.SaveLogInfo(GetType(), "系统关闭推流###1715行#");
                    Console.WriteLine("系统关闭推流");
                    // GetProcessById throws when no process has that id, and Kill can throw as
                    // well. Either lands in the catch below.
                    System.Diagnostics.Process.GetProcessById(PlugFlowProcessId).Kill();
                }
                catch (Exception ex)
                {
                    // If the kill fails, no exit message will arrive, so the closing flag is
                    // cleared here to release the wait loop in PlugRTMPFlow.
                    PlugFlowProcessId = 0;
                    IsClosePlugFlow = false;
                    LogHelper.SaveLogInfo(GetType(), $"关闭RTMP推流异常！####1750{ex}");
                }
                finally
                {
                    // The id is reset on every path, so a later call does not try to kill the same
                    // process twice.
                    PlugFlowProcessId = 0;
                    // Passing false keeps the camera helper running, which
                    // MicrophoneSelectedCommand relies on when it only swaps the audio input.
                    if (isCloseFacility)
                    {
                        FacilitycVModel.CameraHelper.AudioIswWork = false;
                        FacilitycVModel.CameraHelper.Stop();
                    }
                }
            }
        }
        /// <summary>
        /// 关闭视频1拉流
        /// </summary>
        public void CloseVidoe1PullRTMPFlow()
        {
            // Stopping a pull only sets the bound flag, and the player bound to it reacts.
            Video1IsStopPullFlow = true;
        }
        /// <summary>
        /// 关闭RTMP拉流
        /// </summary>
        public void ClosePullRTMPFlow()
        {
            // The time is measured only for the console log. Both players are stopped in order,
            // first video 1 and then video 2.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            CloseVidoe1PullRTMPFlow();
            CloseVidoe2PullRTMPFlow();
            sw.Stop();
            Console.WriteLine($"释放播放器耗时：{sw.ElapsedMilliseconds}");
        }
        /// <summary>
        /// 关闭视频2拉流
        /// </summary>
        public void CloseVidoe2PullRTMPFlow()
        {
            Video2IsStopPullFlow = true;
        }

        #endregion
        /// <summary>
        /// 主持情变化
        /// </summary>
        /// <param name="PresenterID"></param>
        public void PresenterChanger(string PresenterID)
        {
            // The new presenter id is stored first, because InitParticipantUI and the
            // IsDisplayInitUi setter both compare against it.
            _presenterId = PresenterID;
            //界面切换
            if (PresenterID.Equals(UserProxy.Instance.CurrentUserNo))
            {
                //正在推流:设备测试
                if (PlugFlowProcessId != 0)
                {
                    // A presenter does not keep a push from device testing, so it is killed before
                    // the presenter UI is set up.
                    ClosePlugRTMPFlow();
                }
                // The field is written directly, so no change notification for
                // Video1IsStopPullFlow is raised by this step.
                video1IsStopPullFlow = false;
                InitParticipantUI();
                // This repeats what InitParticipantUI already derived for the presenter, so the
                // initial UI ends up hidden.
                IsDisplayInitUi = false;

            }
            else
            {
                // For any other user, a pending hand raise only has its waiting UI reset. No
                // cancel message is sent.
                if (IsDisplayAwaitTalk)
                {
                    IsDisplayAwaitTalk = false;
                    IsDisplaySendTalk = true;
                }
            }
        }
        /// <summary>
        /// 视频播放器释放
        /// </summary>
        public void DisposePlayer()
        {
            // This only raises the flag; the bound players dispose themselves in response.
            IsDisposeVideoPlay = true;
        }
        /// <summary>
        /// 设备释放
        /// </summary>
        public void DisposeFacilityc()
        {
            // Uses the field directly; the live window sets FacilitycVModel when it builds this model.
            facilitycVModel.VoiceHelpr.Stop();
            // The camera and the volume meter are stopped after the voice helper, all through the
            // same shared device model.
            facilitycVModel.CameraHelper.Stop();
            facilitycVModel.VolumeMeter.Stop();
        }
    }
}
