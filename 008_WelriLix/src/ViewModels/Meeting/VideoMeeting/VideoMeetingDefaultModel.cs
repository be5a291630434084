/*
 * Joins a video meeting through the shared real-time SDK instance and drives the meeting window
 * from the SDK's callbacks. InitDeviceList registers this object as the SDK callback and log sink.
 * Room, user, stream and network events then update the user list (mRoomUsers), the per-stream
 * size list (mMixStreamVideoMeta), the view slots and the mixed-stream layout
 * (UpdateMixTranCodeInfo). Leaving the room is asynchronous. Uninit asks the SDK to exit,
 * onExitRoom clears MIsEnterSuccess, and background tasks poll that flag every 100 ms before they
 * dispose resources on the UI thread and send the "CloseVideoMeeting"/"PresenterCloseView"
 * messages keyed by the meeting id.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ManageLiteAV;
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using WelriLix.Common;
using WelriLix.Common.Common.Meeting;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.PlainObject.Meeting.VideoMeeting;
using WelriLix.Views.Meeting;
using WelriLix.Views.Meeting.VideoMeeting;

namespace WelriLix.ViewModels.Meeting.VideoMeeting
{
    /// <summary>
    /// 视频会议窗口默认布局方式数据上下文
    /// </summary>
    public class VideoMeetingDefaultModel : VideoMeetingNoStartModel, ITRTCCloudCallback, ITRTCLogCallback
    {
        #region 属性

        /// <summary>
        /// 网络不好次数计数器
        /// </summary>
        private int VbadNumber;

        #endregion 属性

        #region 构造函数
        
        /// <summary>
        /// 视频会议页面数据上下文
        /// </summary>
        public VideoMeetingDefaultModel()
        {

        }
        #endregion 构造函数

        #region 命令

        /// <summary>
        /// 结束或申请上台命令
        /// </summary>
        public ICommand EndMeetingVideoICommand { get; private set; }

        /// <summary>
        /// 关闭视频会议窗口
        /// </summary>
        public ICommand CloseVideoMeetingICommand { get; private set; }

        /// <summary>
        /// 切换屏幕
        /// </summary>
        public ICommand ToggleScreenICommand { get; private set; }

        /// <summary>
        /// Bound to the screen-capture button. Like the other commands here, it is only assigned in
        /// RegisterEvent, so it is null until that method has run.
        /// </summary>
        public ICommand SelectScreenCaptureICommand { get; private set; }
        /// <summary>
        /// 添加与会人
        /// </summary>
        public ICommand AddMeetingUserICommand { get; private set; }

        #endregion 命令

        #region 命令方法

        /// <summary>
        /// Has two modes. With isStop false while the room is joined, it only asks the SDK to exit
        /// the room, and device teardown waits for onExitRoom, which calls back with isStop true.
        /// In every other case it stops the camera preview and local audio at once, and it also
        /// stops any running screen capture and closes its window.
        /// </summary>
        protected void Uninit(bool isStop = false)
        {
            // Checking isStop stops onExitRoom, which still has MIsEnterSuccess set when it calls
            // in, from requesting exitRoom a second time.
            if (MIsEnterSuccess && !isStop)
            {              
                TXTRTCHelper.mTRTCCloud?.exitRoom();
            }
            else
            {
                StopPreviewCamera();
                StopLocalAudio();
                if (IsScreenCapture)
                {
                    TXTRTCHelper.mTRTCCloud.stopScreenCapture();
                    IsScreenCapture = false;
                    IsUserOnFullScreen = false;
                    // The capture window can already be gone. Clearing the field afterwards stops
                    // a later call from closing it twice.
                    if (_ScreenCaptureView!=null)
                    {
                        _ScreenCaptureView.Close();
                        _ScreenCaptureView = null;
                    }
                }
            }
        }
        /// <summary>
        /// Releases the meeting's resources in order: the base state first, then the SDK callback
        /// and log sink, the player, the layout list, the room users and the user list. A presenter
        /// also clears the mixed-stream configuration. Any exception is logged as a warning and
        /// swallowed, so the window-closing paths that call this still go on.
        /// </summary>
        public void Disposed()
        {
            try
            {
                base.Disposed();
                // Removing the callback before the collections are cleared keeps SDK events from
                // adding entries back while they are being emptied.
                TXTRTCHelper.mTRTCCloud.removeCallback(this);
                TXTRTCHelper.mTRTCCloud.setLogCallback(null);
                mPlayer.Dispose();
                this.Dispose();
                //释放版面布局的信息
                mMixStreamVideoMeta.Clear();
                //释放与会人
                mRoomUsers.Clear();
                VideoRoomUserList.Clear();//释放旧会议基础信息
                if (IsPresenter)
                {
                    TXTRTCHelper.mTRTCCloud.setMixTranscodingConfig(null);
                }
            }
            catch (Exception ex)
            {
                // The same failure goes to the console and to the application log at Warn level.
                System.Console.WriteLine(string.Format("视频会议是否资源出错，行：{0}！错误信息:{1}", 106, ex));
                LogHelper.SaveLogInfo(this.GetType(), string.Format("视频会议是否资源出错，行：{0}！，错误信息:{1}", 106, ex), LogHelper.LogLevel.Warn);
            }
        }

        /// <summary>
        /// 申请或者结束上台处理命令方法
        /// </summary>
        private void EndMeetingVideoCommand()
        {
            // Full-screen view is left first in all three branches below, so the layout is normal
            // before the room or the hand-raise state changes.
            CloseVideoFullScreen();
            //已经上台后点击结束会议
            if (MIsEnterSuccess && !IsPresenter)
            {
                //结束的时候相当于举手结束发言
                StopSpeak();
                // Tells the view that the user is no longer speaking once the stage has been left.
                SetUserSpeakStatusCallback?.Invoke(false);
            }
            else if (!MIsEnterSuccess && !IsPresenter)
            {
                // The button text doubles as the hand-raise state. "申请上台" raises a hand and
                // becomes "放弃上台", while "放弃上台" or "取消发言" cancels the raise and returns to "申请上台".
                // A presenter who has not joined the room matches no branch, so the click does
                // nothing.
                if (SpeakButtonContent.Equals("放弃上台"))
                {
                    this.CancelHandSpeak();
                    this.SpeakButtonContent = "申请上台";
                }
                else if (SpeakButtonContent.Equals("取消发言"))
                {
                    this.CancelHandSpeak();
                    this.SpeakButtonContent = "申请上台";
                }
                else
                {
                    this.HandSpeak();
                    this.SpeakButtonContent = "放弃上台";
                }
            }
            //主持人上台后点击结束会议
            else if (MIsEnterSuccess && IsPresenter)
            {
                // Ending as presenter: stop the meeting and request the room exit, then wait for
                // onExitRoom to confirm before anything is disposed.
                this.StopMeeting();
                Uninit(false);

                // The wait runs off the UI thread because onExitRoom has to run and clear
                // MIsEnterSuccess while this loop polls every 100 ms.
                Task.Factory.StartNew(() =>
                {
                    do
                    {
                        Thread.Sleep(100);

                    } while (this.MIsEnterSuccess);

                    // Disposal and the status change go back to the UI dispatcher, because they
                    // touch bound collections and properties.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        TXTRTCHelper.mTRTCCloud.setMixTranscodingConfig(null);
                        this.Disposed();
                        this.MeetingStatusEnum = MeetingStatus.Ended;
                        this._meetingInfo.Status = MeetingStatus.Ended;
                        SetMeetingEndDateTime();
                    }));
                });
            }
        }

        /// <summary>
        /// 主屏时关闭视图需要调用
        /// </summary>
        public void ExitEndMetting()
        {
            // Only acts for a presenter who is in the room. It runs the same stop-and-wait
            // sequence as the end button, then also sends the close messages so the view goes
            // away.
            if (MIsEnterSuccess && IsPresenter)
            {
                CloseVideoFullScreen();
                this.StopMeeting();
                Uninit(false);

                Task.Factory.StartNew(() =>
                {
                    do
                    {
                        Thread.Sleep(100);

                    } while (this.MIsEnterSuccess);

                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        TXTRTCHelper.mTRTCCloud.setMixTranscodingConfig(null);
                        this.Disposed();
                        this.MeetingStatusEnum = MeetingStatus.Ended;
                        this._meetingInfo.Status = MeetingStatus.Ended;
                        SetMeetingEndDateTime();
                    }));
                    // Queued after the synchronous Invoke above, so both messages are sent only
                    // after disposal and the Ended status are in place. The "PresenterCloseView"
                    // message goes out before "CloseVideoMeeting".
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Messenger.Default.Send<bool>(true, "PresenterCloseView" + this.MeetingId);
                        Messenger.Default.Send<bool>(true, "CloseVideoMeeting" + this.MeetingId);
                    }));
                });
            }
        }
        #endregion 命令方法

        #region 订阅消息

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // All commands are created here and not in the constructor, so they exist only after
            // the base class has called RegisterEvent.
            EndMeetingVideoICommand = new RelayCommand(EndMeetingVideoCommand);
            CloseVideoMeetingICommand = new RelayCommand(CloseVideoMeetingCommand);
            ToggleScreenICommand = new RelayCommand<ViewHandleItem>(ToggleScreenCommand);
            SelectScreenCaptureICommand = new RelayCommand(SelectScreenCaptureCommand);
            AddMeetingUserICommand = new RelayCommand(AddMeetingUserCommand);
        }

        /// <summary>
        /// 添加于会人
        /// </summary>
        private void AddMeetingUserCommand()
        {
            AddUser();
        }

        /// <summary>
        /// Refreshes the list of capturable screens and windows. With exactly one source it starts
        /// capture directly. With zero or several sources it opens a modal picker bound to this
        /// view-model, so the picker's choice comes back through the same properties.
        /// </summary>
        private void SelectScreenCaptureCommand()
        {
            GetScreenCapture();
            if (TRTCScreenCaptureSourceInfoList.Count == 1)
            {
                StartScreenCaptureCommand();
            }
            else
            {
                SelectScreenCaptureView selectScreenCaptureView = new SelectScreenCaptureView
                {
                    DataContext = this,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                selectScreenCaptureView.ShowDialog();
            }

        }

        #endregion 消息订阅

        #region 通用命令
        /// <summary>
        /// 初始化设备列表
        /// </summary>
        protected void InitDeviceList()
        {
            
            // The SDK is only set up for a meeting that is starting or under way. In any other
            // status, no callbacks are registered and no devices are listed.
            if (MeetingStatusEnum == MeetingStatus.Starting|| MeetingStatusEnum == MeetingStatus.Underway)
            {
                try
                {
                    // Uses the process-wide shared SDK instance and stores it in TXTRTCHelper,
                    // where the rest of the code reads it. Registering this object means every
                    // ITRTCCloudCallback method below receives its events.
                    TXTRTCHelper.mTRTCCloud = ITRTCCloud.getTRTCShareInstance();
                    TXTRTCHelper.mTRTCCloud.setConsoleEnabled(true);
                    TXTRTCHelper.mTRTCCloud.addCallback(this);
                    TXTRTCHelper.mTRTCCloud.setLogCallback(this);
                    TXTRTCHelper.mTRTCCloud.setLogLevel(TRTCLogLevel.TRTCLogLevel_Info);
                }
                catch (Exception ex)
                {
                    // If creating or configuring the instance fails, a dialog is shown and device
                    // setup is skipped altogether.
                    this.ShowDialog("环境出错！", "提示", null);
                    return;
                }
                System.Console.WriteLine("腾讯SDKAPP版本号：" + TXTRTCHelper.mTRTCCloud.getSDKVersion());
                // Devices are listed only after the callback is registered, so device-change
                // events raised during enumeration reach onDeviceChange.
                InitAllEquipment();
                SelectVideoItemChangeAction = SetSelectVideo;
            }
        }

        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        private void CloseVideoMeetingCommand()
        {
            try
            {
                // The close behaviour depends on the meeting status. While the meeting is under
                // way, an attendee is asked to confirm and then leaves, and a presenter gets the
                // exit-options dialog. An ended meeting just closes. Any other status disposes
                // first and then closes.
                if (MeetingStatusEnum == MeetingStatus.Underway)
                {
                    if (!this.IsPresenter)
                    {
                        bool vResult = this.ShowDialogResult("确定关闭此窗口？", "提示", "确定", "取消");
                        if (vResult)
                        {
                            Exit();
                        }
                    }
                    else if (this.IsPresenter)
                    {
                        ExitVideoMeetingView vExitVideoMeetingView = new ExitVideoMeetingView
                        {
                            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                            DataContext = this
                        };
                        // The dialog shares this DataContext, so its buttons can call
                        // ExitCloseView or ExitEndMetting on this same instance.
                        vExitVideoMeetingView.ShowDialog();
                    }
                }
                else if (MeetingStatusEnum == MeetingStatus.Ended)
                {
                    Messenger.Default.Send<bool>(true, "CloseVideoMeeting" + this.MeetingId);
                    return;
                }
                else
                {
                    this.Disposed();
                    Messenger.Default.Send<bool>(true, "CloseVideoMeeting" + this.MeetingId);
                }
            }
            catch (Exception)
            {
                // Even when closing throws, the close message is still sent, so the window does
                // not stay open.
                Messenger.Default.Send<bool>(true, "CloseVideoMeeting" + this.MeetingId);
            }
        }

        /// <summary>
        /// Leaves the room without ending the meeting, and only does so for a presenter. Attendees
        /// are handled by the confirmation path in CloseVideoMeetingCommand.
        /// </summary>
        public void ExitCloseView()
        {
            if (IsPresenter)
            {
                Exit();
            }
        }

        /// <summary>
        /// 退出当前房间
        /// </summary>
        protected void Exit(bool IsOtherPlaceLogin=false)
        {
            // There are two routes out. If the room is joined, the exit is asynchronous: wait for
            // MIsEnterSuccess to drop, dispose on the UI thread, then close. If the room is not
            // joined, the pulled stream is stopped and the window closes at once.
            CloseVideoFullScreen();
            if (MIsEnterSuccess)
            {
                if (!IsPresenter)
                {
                    SetUserSpeakStatusCallback?.Invoke(false);
                }
                else
                {
                    // Only the presenter requests exitRoom here. For an attendee, the loop below
                    // waits until something else clears MIsEnterSuccess.
                    Uninit();
                }
                Task.Factory.StartNew(() => {
                    while (this.MIsEnterSuccess)
                    {
                        Thread.Sleep(100);
                    }
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Disposed();
                    }));
                }).ContinueWith((task) =>
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // IsOtherPlaceLogin is true when the same account has entered the room
                        // from another client. The user is told about it before the window closes.
                        if (IsOtherPlaceLogin)
                        {
                            this.ShowDialog("已从其它端进入房间","提示");
                        }
                        if (!IsPresenter)
                        {
                            Messenger.Default.Send<bool>(true, "CloseVideoMeeting" + this.MeetingId);
                        }
                        else
                        {
                            Messenger.Default.Send<bool>(true, "PresenterCloseView" + this.MeetingId);
                            Messenger.Default.Send<bool>(true, "CloseVideoMeeting" + this.MeetingId);
                        }
                    }));
                });
            }
            else
            {
                StopPullFlow();
                this.Disposed();
                if (IsOtherPlaceLogin)
                {
                    this.ShowDialog("已从其它端进入房间", "提示");
                }
                // Uses _meetingInfo.MeetingId, while the joined path uses the MeetingId property.
                Messenger.Default.Send<bool>(true, "CloseVideoMeeting" + _meetingInfo.MeetingId);
            }
        }
        #endregion

        #region 视频会议SDK回调

        #region 基础回调事件

        public void onCameraDidReady()
        {

        }

        public void onConnectionLost()
        {

        }

        public void onConnectionRecovery()
        {

        }

        public void onConnectOtherRoom(string userId, TXLiteAVError errCode, string errMsg)
        {

        }

        public void onDeviceChange(string deviceId, TRTCDeviceType type, TRTCDeviceState state)
        {
            // Forwards camera, microphone and speaker plug or unplug events to the shared
            // device-list refresh.
            RefreshDeviceChange(deviceId, type, state);          
        }

        public void onDisconnectOtherRoom(TXLiteAVError errCode, string errMsg)
        {

        }

        /// <summary>
        /// The mix layout is recalculated before the result is checked. A positive result marks the
        /// room as joined and the meeting as Underway. Zero or a negative result shows the failure
        /// dialog. The loading overlay is hidden in both cases.
        /// </summary>
        public void onEnterRoom(int result)
        {
            UpdateMixTranCodeInfo();
            if (result > 0)
            {
                MIsEnterSuccess = true;
                if (MeetingStatusEnum != MeetingStatus.Underway)
                {
                    MeetingStatusEnum = MeetingStatus.Underway;
                }
                //主持人、访宾取消观看  自己还是能听到
                //type 混流类型
                //uint32_if_main_mute:1 - 取消观看,  1 - 观看
                //uint32_if_aux_mute: 2 - 取消听到, 2 - 听到
                //注意点：type 取决于伴随者的type此时的type = 1，如果是其他值需要进行相应的修改
                TXTRTCHelper.mTRTCCloud.callExperimentalAPI("{\"api\":\"sendJsonCMD\",\"params\":{\"jsonParam\":{\"cmd\":\"MuteBypassStreamAudioReq\",\"data\":{\"uint32_if_main_mute\":2,\"uint32_if_aux_mute\":1}}}}");
            }
            else
            {
                ShowDialog("进入房间失败!");
            }
            IsShowLoading = false;
        }

        /// <summary>
        /// SDK 不可恢复的错误，一定要监听，并分情况给用户适当的界面提示
        /// </summary>
        /// <param name="errCode"></param>
        /// <param name="errMsg"></param>
        /// <param name="arg"></param>
        public void onError(TXLiteAVError errCode, string errMsg, IntPtr arg)
        {
            // Only the camera-occupied and microphone-occupied errors get a dialog. Both checks
            // are independent, and every other error code is ignored.
            if (errCode == ManageLiteAV.TXLiteAVError.ERR_CAMERA_OCCUPIED)
            {
                //摄像头被占用
                this.ShowDialog("摄像头被占用,请关闭/选择其他摄像头!", "提示", null);
            }
            if (errCode == ManageLiteAV.TXLiteAVError.ERR_MIC_OCCUPIED)
            {
                //摄麦克风被占用
                this.ShowDialog("麦克风被占用,请关闭/选择其他摄麦克风!", "提示", null);
            }
        }

        /// <summary>
        /// Runs only if the room had actually been joined. Uninit(true) tears down local capture
        /// without calling exitRoom again. The collections are cleared before MIsEnterSuccess
        /// becomes false, because that flag is what releases the polling loops in Exit,
        /// ExitEndMetting and EndMeetingVideoCommand.
        /// </summary>
        public void onExitRoom(int reason)
        {
            if (!MIsEnterSuccess)
            {
                return;
            }
            Uninit(true);       
            mMixStreamVideoMeta.Clear();
            mRoomUsers.Clear();
            VideoRoomUserList.Clear();
            MIsEnterSuccess = false;
        }

        public void onFirstAudioFrame(string userId)
        {

        }

        /// <summary>
        /// An empty userId means the first frame of a local stream, and a non-empty one means a
        /// remote stream. Each (userId, streamType) pair is kept once in mMixStreamVideoMeta with
        /// its frame size. The mixed-stream layout is recalculated when a stream is added, or when
        /// an existing remote entry changes size.
        /// </summary>
        public void onFirstVideoFrame(string userId, TRTCVideoStreamType streamType, int width, int height)
        {
            //如果是第一次收到伴流提示混流服务已经启动
            //如果是主播第一次收到回调提示上麦成功
            if (IsScreenShare && string.IsNullOrEmpty(userId) && streamType == TRTCVideoStreamType.TRTCVideoStreamTypeSub)
            {
                // While screen sharing, the local substream's first frame is skipped entirely, so
                // it neither updates the login size nor adds a layout entry.
                return;
            }
            if (!string.IsNullOrEmpty(userId))
            {
                // Remote frames count only for users who already have a view slot. Screen-share
                // substreams look up their slot under the user id plus the "(屏幕分享)" suffix.
                if (streamType == TRTCVideoStreamType.TRTCVideoStreamTypeBig && GetSendUserInfoByUserId(userId) == null)
                {
                    return;
                }

                if (streamType == TRTCVideoStreamType.TRTCVideoStreamTypeSub && GetSendUserInfoByUserId(userId + "(屏幕分享)") == null)
                {
                    return;
                }
            }
            if (string.IsNullOrEmpty(userId))
            {
                // Local frames are stored under the signed-in user's id. Their size is recorded as
                // the login video size, which feeds the layout recalculated here.
                userId = GetSystemUserID();
                this.LoginVideoWidth = width;
                this.LoginVideoHeight = height;
                UpdateMixTranCodeInfo();
            }
            bool temp = false;
            foreach (var item in mMixStreamVideoMeta)
            {
                if (item.userId.Equals(userId) && item.streamType == streamType)
                {
                    item.width = width;
                    item.height = height;
                    temp = true;
                    break;
                }
            }
            if (!temp)
            {
                // The local camera stream is never added to the list, while a local substream is.
                // Local-camera size comes only from LoginVideoWidth and LoginVideoHeight.
                if (streamType==TRTCVideoStreamType.TRTCVideoStreamTypeBig&&userId== GetSystemUserID())
                {

                }
                else
                {
                    UserVideoMeta vUserVideoMeta = new UserVideoMeta();
                    vUserVideoMeta.streamType = streamType;
                    vUserVideoMeta.userId = userId;
                    vUserVideoMeta.width = width;
                    vUserVideoMeta.height = height;
                    mMixStreamVideoMeta.Add(vUserVideoMeta);

                    UpdateMixTranCodeInfo();
                }               
            }
            else
            {
                // Local entries already had the layout refreshed above, so only a remote size
                // change triggers it here.
                if (!userId.Equals(GetSystemUserID()))
                {
                    UpdateMixTranCodeInfo();
                }
            }
        }

        public void onLog(string log, TRTCLogLevel level, string module)
        {

        }

        public void onMicDidReady()
        {

        }

        public void onMissCustomCmdMsg(string userId, int cmdId, int errCode, int missed)
        {

        }

        public void onNetworkQuality(TRTCQualityInfo localQuality, TRTCQualityInfo[] remoteQuality, uint remoteQualityCount)
        {
            // Only the local quality report (empty userId) is used, and remote users' quality is
            // ignored. Scores are 95 for Excellent, 75 for Good, 51 for Poor, 26 for Bad, 1 for
            // Vbad and 0 for Down.
            SyncContextSend(() =>
            {
                if (string.IsNullOrEmpty(localQuality.userId))
                {
                    switch (localQuality.quality)
                    {
                        case TRTCQuality.TRTCQuality_Excellent:
                            // A good-enough reading resets the bad-reading counter, so the warning
                            // needs consecutive bad reports.
                            VbadNumber = 0;
                            this.SetNetworkSignalTip(95);
                            break;
                        case TRTCQuality.TRTCQuality_Good:
                            VbadNumber = 0;
                            this.SetNetworkSignalTip(75);
                            break;
                        case TRTCQuality.TRTCQuality_Poor:
                            VbadNumber = 0;
                            this.SetNetworkSignalTip(51);
                            break;
                        case TRTCQuality.TRTCQuality_Bad:
                        case TRTCQuality.TRTCQuality_Vbad:
                            // The score for Bad or Vbad is stored at once, but the tip is only
                            // shown on the fifth consecutive bad reading. For example, Bad, Vbad,
                            // Bad, Bad, Vbad calls SetNetworkSignalTip(1) on the fifth report,
                            // offers the switch option and resets the counter to 0. A Good reading
                            // in between would restart the count.
                            if (localQuality.quality == TRTCQuality.TRTCQuality_Bad)
                            {
                                NetworkSignalValue = 26;
                            }
                            else
                            {
                                NetworkSignalValue = 1;
                            }
                            VbadNumber++;
                            if (VbadNumber >= 5)
                            {
                                this.SetNetworkSignalTip(NetworkSignalValue);
                                IsDisplaySwitchover = true;
                                VbadNumber = 0;
                            }
                            break;
                        // A Down reading shows the "网络不可用" tip without using the counter. It hides
                        // the switch option and opens the signal popup unless the window is
                        // minimized. Down and Unknown leave VbadNumber unchanged.
                        case TRTCQuality.TRTCQuality_Down:
                            this.NetworkSignalIsNormal = false;
                            NetworkSignalValue = 0;
                            IsDisplaySwitchover = false;
                            this.SetNetworkSignalTipContent("网络不可用");
                            if (!IsMinimized)
                            {
                                IsOpenNetworkSignal = true;
                            }
                            break;
                        case TRTCQuality.TRTCQuality_Unknown:
                        default:
                            break;
                    }
                }
            });
        }

        public void onPlayBGMBegin(TXLiteAVError errCode)
        {

        }

        public void onPlayBGMComplete(TXLiteAVError errCode)
        {

        }

        public void onPlayBGMProgress(uint progressMS, uint durationMS)
        {

        }

        public void onRecvCustomCmdMsg(string userId, int cmdId, uint seq, byte[] msg, uint msgSize)
        {

        }

        public void onRecvSEIMsg(string userId, byte[] message, uint msgSize)
        {

        }

        public void onScreenCaptureCovered()
        {

        }

        public void onScreenCapturePaused(int reason)
        {

        }

        public void onScreenCaptureResumed(int reason)
        {

        }

        public void onScreenCaptureStarted()
        {

        }

        public void onScreenCaptureStoped(int reason)
        {

        }

        public void onSendFirstLocalAudioFrame()
        {

        }

        public void onSendFirstLocalVideoFrame(TRTCVideoStreamType streamType)
        {

        }

        public void onSetMixTranscodingConfig(int errCode, string errMsg)
        {
            // Writes both the error code and the message to the console for every
            // mix-configuration result.
            Console.WriteLine(string.Format("混流回调错误：errCode：{0}，errMsg：{1}", errCode, errMsg));
        }

        public void onSpeedTest(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount)
        {
            // Only the first speed-test result is used. The flag is set and the test is stopped at
            // once, so any later result is ignored.
            if (IsStartSpeedTest)
            {
                Console.WriteLine("已经接收到网络回调********************");
                return;
            }
            this.NetworkSignalIsNormal = false;
            IsStartSpeedTest = true;
            System.Console.WriteLine("********************网络测试");
            TXTRTCHelper.mTRTCCloud.stopSpeedTest();
            // The scores use the same table as onNetworkQuality. Unknown leaves NetworkSignalValue
            // at its previous value, and that value is then passed to SetNetworkSignalTip.
            switch (currentResult.quality)
            {
                case TRTCQuality.TRTCQuality_Excellent:
                    NetworkSignalValue = 95;
                    break;
                case TRTCQuality.TRTCQuality_Good:
                    NetworkSignalValue = 75;
                    break;
                case TRTCQuality.TRTCQuality_Poor:
                    NetworkSignalValue = 51;
                    break;
                case TRTCQuality.TRTCQuality_Bad:
                    NetworkSignalValue = 26;
                    break;
                case TRTCQuality.TRTCQuality_Vbad:
                    NetworkSignalValue = 1;
                    break;
                case TRTCQuality.TRTCQuality_Down:
                    NetworkSignalValue = 0;
                    break;
                case TRTCQuality.TRTCQuality_Unknown:
                default:
                    break;
            }
            IsShowLoading = false;
            // Down gets the "网络异常" text directly instead of a score-based tip.
            if (currentResult.quality == TRTCQuality.TRTCQuality_Down)
            {
                this.NetworkSignalIsNormal = false;
                this.SetNetworkSignalTipContent("网络异常");
            }
            else
            {
                this.SetNetworkSignalTip(NetworkSignalValue);
            }
        }

        /// <summary>
        /// A score below 51 counts as poor. Poor maps to exactly 51, so a Poor reading is still
        /// shown as normal, while Bad (26) and Vbad (1) trigger the warning. The warning text
        /// depends on the role: a presenter's text, the text for a joined attendee, and a third
        /// text before joining. The default of 100 means normal.
        /// </summary>
        private void SetNetworkSignalTip(int value = 100)
        {
            if (value < 51)
            {
                if (IsPresenter)
                {
                    this.SetNetworkSignalTipContent("您当前的网络环境较差，可能会影响观众席的观看效果，建议您更换网络或切换为语音通话");
                }
                else if (MIsEnterSuccess)
                {
                    this.SetNetworkSignalTipContent("您当前的网络环境较差，可能会影响您的通话质量，建议您更换网络或切换为语音通话");
                }
                else
                {
                    this.SetNetworkSignalTipContent("您当前的网络环境较差，建议您重新设置网络!");
                }
                this.NetworkSignalIsNormal = false;
                // The popup is not opened while the window is minimized, but the warning state is
                // still recorded.
                if (!IsMinimized)
                {
                    IsOpenNetworkSignal = true;
                }
            }
            else
            {
                IsDisplaySwitchover = false;
                this.NetworkSignalIsNormal = true;
                this.SetNetworkSignalTipContent("网络和系统正常");
            }
            // The score is stored last, after the tip text and state, whatever branch was taken.
            this.NetworkSignalValue = value;
        }

        public void onStartPublishCDNStream(int errCode, string errMsg)
        {

        }

        public void onStatistics(TRTCStatistics statis)
        {

        }

        public void onStopPublishCDNStream(int errCode, string errMsg)
        {

        }

        public void onSwitchRole(TXLiteAVError errCode, string errMsg)
        {

        }

        public void onTestMicVolume(uint volume)
        {
            // The SDK reports volume as uint, and it is cast to int for the test-volume display.
            SetTestMicVolume((int)volume);
        }

        public void onTestSpeakerVolume(uint volume)
        {

        }

        public void onTryToReconnect()
        {

        }

        public void onUserAudioAvailable(string userId, bool available)
        {           
            // Remote audio is muted while the user has no audio available and unmuted when it
            // returns. The view-model update runs even if the SDK instance is null.
            TXTRTCHelper.mTRTCCloud?.muteRemoteAudio(userId, !available);
            OnUserAudioAvailable(userId, available);
        }

        public void onUserEnter(string userId)
        {
            // Users are added on entry without a duplicate check. A view slot is requested
            // immediately, so video callbacks that arrive later find a handle.
            mRoomUsers.Add(userId);
            GetVideoPosition(userId);
        }

        public void onUserExit(string userId, int reason)
        {
            // An exit from a user who was never recorded is ignored. Otherwise the view slot and
            // camera-stream layout entry are released and the mix is recalculated. The user's
            // substream entry is left to onUserSubStreamAvailable.
            var user = mRoomUsers.FirstOrDefault((M) =>
            {
                return M.Equals(userId);

            });
            System.Console.WriteLine("退出！！");
            if (user!=null)
            {
                mRoomUsers.Remove(user);
                RemoteVideoPosition(userId);
                RemoveVideoMeta(userId, TRTCVideoStreamType.TRTCVideoStreamTypeBig);
                UpdateMixTranCodeInfo();
            }                 
        }

        public void onUserSubStreamAvailable(string userId, bool available)
        {
            if (available)
            {
                // Substreams use their own view slot (second argument true). Nothing happens
                // unless that slot has a real window handle, for starting and for stopping alike.
                var temp = GetVideoPosition(userId, true);
                if (temp?.Handle != null && temp.Handle != IntPtr.Zero)
                {
                    TXTRTCHelper.mTRTCCloud.setRemoteSubStreamViewFillMode(userId, TRTCVideoFillMode.TRTCVideoFillMode_Fit);
                    // Rendering starts in Fit mode, which keeps the whole shared screen visible.
                    TXTRTCHelper.mTRTCCloud.startRemoteSubStreamView(userId, temp.Handle);
                    UserVideoPictureChnage(userId, true, true);
                    UpdateMixTranCodeInfo();
                }
            }
            else
            {
                var temp = GetVideoPosition(userId, true);
                if (temp?.Handle != null && temp.Handle != IntPtr.Zero)
                {
                    RemoteVideoPosition(userId, true);
                    TXTRTCHelper.mTRTCCloud.stopRemoteSubStreamView(userId);
                    RemoveVideoMeta(userId, TRTCVideoStreamType.TRTCVideoStreamTypeSub);
                    UserVideoPictureChnage(userId, false, true);
                    UpdateMixTranCodeInfo();
                }
            }
        }

        public void onUserVoiceVolume(TRTCVolumeInfo[] userVolumes, uint userVolumesCount, uint totalVolume)
        {

        }

        public void onWarning(TXLiteAVWarning warningCode, string warningMsg, IntPtr arg)
        {

        }

        public void onUserVideoAvailable(string userId, bool available)
        {
            // Video events for users not yet in mRoomUsers are dropped, because their view slot
            // only exists after onUserEnter.
            if (!mRoomUsers.Exists((user) =>
            {
                if (user.Equals(userId))
                {
                    return true;
                }
                return false;
            }))
            {
                return;
            }
            if (available)
            {
                // Rendering goes into the user's slot in Fit mode, the slot leaves audio-only
                // mode, and the mix is recalculated.
                var temp = GetVideoPosition(userId);
                if (temp?.Handle!= null && temp.Handle != IntPtr.Zero)
                {
                    TXTRTCHelper.mTRTCCloud.setRemoteViewFillMode(userId, TRTCVideoFillMode.TRTCVideoFillMode_Fit);
                    TXTRTCHelper.mTRTCCloud.startRemoteView(userId, temp.Handle);
                    SetUserPureAudio(userId, false);
                    UpdateMixTranCodeInfo();
                    UserVideoPictureChnage(userId, true);
                }
            }
            else
            {
                // On loss of video the rendering stops, the info placeholder is shown and the slot
                // switches to audio-only. Only users whose slot has a non-zero handle are
                // affected.
                var temp = GetSendUserInfoByUserId(userId);
                if (temp != null && temp.ViewHandle.Handle != IntPtr.Zero)
                {
                    TXTRTCHelper.mTRTCCloud.stopRemoteView(userId);
                    SetVisableInfoView(userId, true);
                    SetUserPureAudio(userId);
                    UserVideoPictureChnage(userId, false);
                    UpdateMixTranCodeInfo();
                }
            }
        }


        #endregion 基础回调事件

        #region 命令

        /// <summary>
        /// Swaps the user shown in the main slot (MCameraLocalVideo) with the clicked slot, but
        /// only when one of the two is the signed-in user. For example, if the main slot holds
        /// local user A and B is clicked, the main slot now holds B and the clicked slot A. B's
        /// remote view restarts on the main handle, and the local preview restarts on the clicked
        /// handle. Swaps between two remote users do nothing.
        /// </summary>
        private void ToggleScreenCommand(ViewHandleItem obj)
        {
            var temp1 = GetSendUserInfoByHandle(this.MCameraLocalVideo);
            var temp2 = GetSendUserInfoByHandle(obj);
            if (temp1 == null || temp2 == null)
            {
                System.Console.WriteLine("切换视图位置异常！");
                return;
            }

            if (temp1.userId.Equals(GetSystemUserID()) || temp2.userId.Equals(GetSystemUserID()))
            {
                String tempUserId = null;
                tempUserId= temp1.userId.ToString();
                temp1.userId = temp2.userId;
                temp2.userId = tempUserId;

                // The local preview is stopped before the rebinding, so the camera is never
                // rendered into the window that now belongs to the remote user.
                TXTRTCHelper.mTRTCCloud.stopLocalPreview();
                if (!temp1.userId.Equals(GetSystemUserID()))
                {
                    TXTRTCHelper.mTRTCCloud.stopRemoteView(temp1.userId);
                    TXTRTCHelper.mTRTCCloud.startRemoteView(temp1.userId, temp1.ViewHandle.Handle);
                }
                else
                {
                    TXTRTCHelper.mTRTCCloud.stopRemoteView(temp2.userId);
                    TXTRTCHelper.mTRTCCloud.startRemoteView(temp2.userId, temp2.ViewHandle.Handle);
                }

                // After the swap, the slot holding the signed-in user is looked up again, so the
                // preview starts on its new handle.
                var temp3 = GetSendUserInfoByUserId(GetSystemUserID());

                TXTRTCHelper.mTRTCCloud.startLocalPreview(temp3.ViewHandle.Handle);
            }
        }
        #endregion

        #region 结束会议时间设定
        protected void SetMeetingStartDateTime()
        {
            // The start time is written as a local "yyyy-MM-dd HH:mm:ss" string and copied to
            // RealStartTime, and then the curtain info is refreshed.
            this._meetingInfo.MeetingStartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            this._meetingInfo.RealStartTime = this._meetingInfo.MeetingStartTime;
            SetCurtainInfo();
        }

        protected void SetMeetingEndDateTime()
        {
            // Marks the meeting Ended, records the end time in the same format, and passes the new
            // status to the curtain control.
            MeetingStatusEnum = MeetingStatus.Ended;
            this._meetingInfo.MeetingEndTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");            
            this.CurtainControlModel.MettingLiveStatusChanged(MeetingStatusEnum);
        }
        #endregion
        #endregion
    }
}
