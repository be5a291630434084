/*
 * Drives a video meeting window's session on a shared real-time audio/video SDK instance. It
 * receives the SDK's room, user, stream, device, network and log callbacks and turns them into
 * updates of view slots, mix-stream metadata and network indicators, mostly on the WPF dispatcher.
 * The room-entry flag MIsEnterSuccess ties the pieces together: onEnterRoom sets it, onExitRoom
 * clears it after local teardown, and the end and exit paths poll it on a worker task before
 * running Disposed on the UI thread. Window closing goes through Closing, CloseVideoMeetingCommand
 * and Exit, and Closing returns true only after ExitRoom has set its flag. InitDeviceList stores
 * the shared SDK instance in TXTRTCHelper and registers this object for callbacks, and Disposed
 * detaches it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ManageLiteAV;
using WelriLix.Common;
using WelriLix.Common.Common.Meeting;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.PlainObject.Meeting.VideoMeeting;
using WelriLix.Services;
using WelriLix.Ui.Controls;
using WelriLix.Views.Meeting.VideoMeeting;
using System.Management;
using System.Threading;
using System.Threading.Tasks;

namespace WelriLix.ViewModels.Meeting.VideoMeeting
{
    /// <summary>
    /// Registered with the SDK by InitDeviceList as both the event callback and the log callback.
    /// </summary>
    public class VideoMeetingDefaultModel : VideoMeetingNoStartModel, ITRTCCloudCallback, ITRTCLogCallback
    {
        /// <summary>
        /// Counts consecutive Bad or Vbad local network reports in onNetworkQuality. Excellent,
        /// Good and Poor reports reset it to 0, and so does every fifth bad report in a row.
        /// </summary>
        private int VbadNumber;

        public VideoMeetingDefaultModel()
        {
        }

        #region Commands
        /// <summary>
        /// The four commands stay null until RegisterEvent assigns them.
        /// </summary>
        public ICommand EndMeetingVideoICommand { get; private set; }
        public ICommand ToggleScreenICommand { get; private set; }
        public ICommand SelectScreenCaptureICommand { get; private set; }

        public ICommand AddMeetingUserICommand { get; private set; }
        #endregion

        /// <summary>
        /// When the room was entered and isStop is false, this only asks the SDK to leave; the
        /// local teardown in the else branch runs later, when onExitRoom calls back with isStop
        /// true. Otherwise camera preview, local audio and custom capture stop at once, and an
        /// active screen share is stopped, its flags are cleared and its view window is closed.
        /// </summary>
        protected void Uninit(bool isStop = false)
        {
            if (MIsEnterSuccess && !isStop)
            {
                TXTRTCHelper.mTRTCCloud?.exitRoom();
            }
            else
            {
                StopPreviewCamera();
                StopLocalAudio();
                StopCustomCaptureVideo();
                if (IsScreenCapture)
                {
                    TXTRTCHelper.mTRTCCloud.stopScreenCapture();
                    IsScreenCapture = false;
                    IsUserOnFullScreen = false;
                    if (_ScreenCaptureView != null)
                    {
                        _ScreenCaptureView.Close();
                        _ScreenCaptureView = null;
                    }
                }
            }
        }

        /// <summary>
        /// Detaches this object from the SDK, shuts down mPlayer, then empties the mix metadata,
        /// the room user list and the view user list; a presenter also clears the mix transcoding
        /// config. Any exception is written to the console and the log and not rethrown, so the
        /// steps after the throwing call are skipped.
        /// </summary>
        public void Disposed()
        {
            try
            {
                TXTRTCHelper.mTRTCCloud.removeCallback(this);
                TXTRTCHelper.mTRTCCloud.setLogCallback(null);
                mPlayer.setListener(null, IntPtr.Zero);
                mPlayer.stopPlay();
                mPlayer.setRenderFrame(IntPtr.Zero);
                mPlayer.Dispose();

                Dispose();
                mMixStreamVideoMeta.Clear();
                mRoomUsers.Clear();
                VideoRoomUserList.Clear();
                if (IsPresenter)
                {
                    TXTRTCHelper.mTRTCCloud.setMixTranscodingConfig(null);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("视频会议是否资源出错，行：106！错误信息:{0}", ex);
                LogHelper.SaveLogInfo(this.GetType(), string.Format("视频会议是否资源出错，行：106！，错误信息:{0}", ex), LogHelper.LogLevel.Error);
            }
        }

        /// <summary>
        /// Behaviour depends on role and room state. An entered attendee stops speaking, an
        /// attendee not yet in the room cycles a hand-raise request through SpeakButtonContent, and
        /// an entered presenter ends the whole meeting. For a presenter who has not entered the
        /// room, only the full-screen view is closed.
        /// </summary>
        private void EndMeetingVideoCommand()
        {
            CloseVideoFullScreen();
            if (MIsEnterSuccess && !IsPresenter)
            {
                StopSpeak();
                SetUserSpeakStatusCallback?.Invoke(false);
            }
            else if (!MIsEnterSuccess && !IsPresenter)
            {
                // Both the withdraw caption and the cancel-speech caption cancel the raised hand
                // and return the caption to 申请上台; any other caption raises the hand. Example: with
                // caption 申请上台, HandSpeak runs and the caption becomes 放弃上台; a second press runs
                // CancelHandSpeak and restores 申请上台.
                if (SpeakButtonContent.Equals("放弃上台"))
                {
                    CancelHandSpeak();
                    SpeakButtonContent = "申请上台";
                }
                else if (SpeakButtonContent.Equals("取消发言"))
                {
                    CancelHandSpeak();
                    SpeakButtonContent = "申请上台";
                }
                else
                {
                    HandSpeak();
                    SpeakButtonContent = "放弃上台";
                }
            }
            else if (MIsEnterSuccess && IsPresenter)
            {
                // StopMeeting runs first. Uninit(false) then only calls exitRoom, because the room
                // is entered; the rest of the teardown follows in onExitRoom.
                StopMeeting();
                Uninit(false);
                // Polls every 100 ms on a worker thread until onExitRoom clears MIsEnterSuccess,
                // then marshals the final cleanup to the UI dispatcher.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    do
                    {
                        Thread.Sleep(100);
                    }
                    while (MIsEnterSuccess);

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        TXTRTCHelper.mTRTCCloud.setMixTranscodingConfig(null);
                        Disposed();
                        // Both the view model status and the meeting info record are marked ended
                        // before SetMeetingEndDateTime stamps the end time.
                        MeetingStatusEnum = MeetingStatus.End;
                        _meetingInfo.Status = MeetingStatus.End;
                        SetMeetingEndDateTime();
                    }));
                });
            }
        }

        /// <summary>
        /// Presenter-only variant of ending the meeting that also closes the window. It does the
        /// same stop, exit and poll as EndMeetingVideoCommand, then a queued step broadcasts
        /// PresenterCloseView for this MeetingId and calls ExitRoom. It does nothing for attendees
        /// or before the room is entered.
        /// </summary>
        public void ExitEndMetting()
        {
            if (MIsEnterSuccess && IsPresenter)
            {
                CloseVideoFullScreen();
                StopMeeting();
                Uninit(false);
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    do
                    {
                        Thread.Sleep(100);
                    }
                    while (MIsEnterSuccess);

                    // Invoke blocks the worker until the cleanup finishes, so the BeginInvoke
                    // below is queued only after the meeting is marked ended.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        TXTRTCHelper.mTRTCCloud.setMixTranscodingConfig(null);
                        Disposed();
                        MeetingStatusEnum = MeetingStatus.End;
                        _meetingInfo.Status = MeetingStatus.End;
                        SetMeetingEndDateTime();
                    }));
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The message token is the fixed prefix plus MeetingId, so only recipients
                        // registered under this meeting's token receive it.
                        Messenger.Default.Send(true, "PresenterCloseView" + MeetingId);
                        ExitRoom();
                    }));

                });
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
        }

        /// <summary>
        /// Creates the commands after the base registration. ToggleScreenICommand receives the
        /// clicked view slot as its parameter.
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            EndMeetingVideoICommand = new RelayCommand(EndMeetingVideoCommand);
            ToggleScreenICommand = new RelayCommand<ViewHandleItem>(ToggleScreenCommand);
            SelectScreenCaptureICommand = new RelayCommand(SelectScreenCaptureCommand);
            AddMeetingUserICommand = new RelayCommand(AddMeetingUserCommand);
        }

        /// <summary>
        /// Returns the inverse of IsSeachScreenCapture, which SelectScreenCaptureCommand sets to
        /// false while a search runs and back to true when the search ends in failure or the dialog
        /// closes.
        /// </summary>
        private bool IsAllowSelect()
        {
            Console.WriteLine(IsSeachScreenCapture);
            return !IsSeachScreenCapture;
        }

        private void AddMeetingUserCommand()
        {
            AddUser();
        }


        /// <summary>
        /// Starts a screen share. IsSeachScreenCapture is set to false, the SDK query runs on a
        /// worker task, and the continuation builds the source list on the UI dispatcher. Exactly
        /// one screen starts sharing at once; zero or several screens open the selection dialog
        /// with this object as its data context.
        /// </summary>
        private void SelectScreenCaptureCommand()
        {
            IsSeachScreenCapture = false;

            Console.WriteLine("*******************************************************开始分享");
            // Cleared on the calling thread before the worker starts, so entries from an earlier
            // search never mix with the new ones.
            TRTCScreenCaptureSourceInfoList.Clear();

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    SIZE thumbSize = null;
                    SIZE iconSize = null;
                    LogHelper.WriteLog("开始调用SDK获取屏幕窗口列表");
                    // The result goes into the shared field mScreenList, which the continuation
                    // reads. A failure is only logged, and the continuation still runs.
                    mScreenList = TXTRTCHelper.mTRTCCloud.getScreenCaptureSources(ref thumbSize, ref iconSize);

                    LogHelper.WriteLog("结束调用SDK获取屏幕窗口列表");
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("获取当前电脑屏幕数量异常！异常信息：", ex);
                }
            }).ContinueWith(ayc =>
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A null list means nothing was obtained; the search flag is reset before
                    // returning.
                    if (mScreenList == null)
                    {
                        ShowDialog("获取屏幕列表失败!", "提示", null);
                        IsSeachScreenCapture = true;
                        return;
                    }
                    LogHelper.WriteLog("读取每一个屏幕信息");
                    // Only sources of type Screen are kept, yet index and the 1-based name come
                    // from the raw SDK position. Example: sources [window, screen, screen] give
                    // two entries, index 1 named 屏幕2 and index 2 named 屏幕3.
                    for (UInt32 i = 0; i < mScreenList.getCount(); ++i)
                    {
                        ScreenCaptureInfo info = new ScreenCaptureInfo();
                        info.index = (int)i;
                        TRTCScreenCaptureSourceInfo source = mScreenList.getSourceInfo(i);
                        info.Name = string.Format("屏幕{0}", i + 1);
                        info.SourseInfo = source;
                        if (source.type == TRTCScreenCaptureSourceType.Screen)
                        {
                            TRTCScreenCaptureSourceInfoList.Add(info);
                        }
                    }
                    // The SDK list is released once it has been read; the kept entries hold the
                    // source info objects taken from it.
                    mScreenList.release();

                    if (TRTCScreenCaptureSourceInfoList.Count > 0)
                    {
                        // The first screen is preselected, so the single-screen path has a source
                        // to share and the dialog opens with an item chosen.
                        SelectScreenCaptureInfo = TRTCScreenCaptureSourceInfoList.First();
                    }

                    if (TRTCScreenCaptureSourceInfoList.Count == 1)
                    {
                        StartScreenCaptureCommand();
                    }
                    else
                    {
                        SelectScreenCaptureView selectScreenCaptureView = new SelectScreenCaptureView();
                        selectScreenCaptureView.DataContext = this;
                        selectScreenCaptureView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        selectScreenCaptureView.Topmost = true;
                        // ShowDialog blocks until the dialog closes; only then is the search flag
                        // set back to true.
                        selectScreenCaptureView.ShowDialog();
                        IsSeachScreenCapture = true;
                    }
                }));
            });
        }


        /// <summary>
        /// Sets up the shared SDK instance only while the meeting is not started or running. If that
        /// setup throws, this returns after a dialog and no devices are initialised.
        /// </summary>
        protected void InitDeviceList()
        {
            if (MeetingStatusEnum == MeetingStatus.NoStart || MeetingStatusEnum == MeetingStatus.Running)
            {
                try
                {
                    // The instance goes into the static TXTRTCHelper field that every other SDK
                    // call in this class uses. This object is registered for both event and log
                    // callbacks, with logging at verbose level.
                    TXTRTCHelper.mTRTCCloud = ITRTCCloud.getTRTCShareInstance();
                    TXTRTCHelper.mTRTCCloud.setConsoleEnabled(true);
                    TXTRTCHelper.mTRTCCloud.addCallback(this);
                    TXTRTCHelper.mTRTCCloud.setLogCallback(this);
                    TXTRTCHelper.mTRTCCloud.setLogLevel(TRTCLogLevel.Verbose);
                }
                catch (Exception ex)
                {
                    ShowDialog("环境出错！", "提示", null);
                    return;
                }

                Console.WriteLine("腾讯SDKAPP版本号：" + TXTRTCHelper.mTRTCCloud.getSDKVersion());
                InitAllEquipment();

                SelectVideoItemChangeAction = SetSelectVideo;
            }
        }

        /// <summary>
        /// Returns true only once ExitRoom has set isOnExitRoom. Otherwise it returns false and,
        /// after a 100 ms pause on a worker task, posts CloseVideoMeetingCommand through
        /// SyncContextPost. The exit paths of that command end in ExitRoom, which sets the flag
        /// before calling Close().
        /// </summary>
        public override bool Closing()
        {
            if (isOnExitRoom)
            {
                return true;
            }
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(100);
                SyncContextPost(CloseVideoMeetingCommand);
            });
            return false;
        }

        /// <summary>
        /// Set only by ExitRoom and never cleared here; it is what lets Closing return true.
        /// </summary>
        bool isOnExitRoom = false;
        public void ExitRoom()
        {
            isOnExitRoom = true;
            Close();
        }
        /// <summary>
        /// Chooses how a close request proceeds from MeetingStatusEnum. While the meeting is
        /// running, an attendee must confirm and then goes through Exit, and a presenter's close is
        /// handed off as a CloseVideoMeetingHint message for this meeting. An ended meeting exits
        /// directly, and any other status disposes first. An exception at any step falls through to
        /// ExitRoom.
        /// </summary>
        public void CloseVideoMeetingCommand()
        {
            try
            {
                if (MeetingStatusEnum == MeetingStatus.Running)
                {
                    if (!IsPresenter)
                    {
                        if (ShowDialogResult("确定关闭此窗口？", "提示", "确定", "取消"))
                        {
                            Exit();
                        }
                    }
                    else if (IsPresenter)
                    {
                        Messenger.Default.Send(true, "CloseVideoMeetingHint" + MeetingId);
                    }
                }
                else if (MeetingStatusEnum == MeetingStatus.End)
                {
                    ExitRoom();
                }
                else
                {
                    Disposed();
                    ExitRoom();
                }
            }
            catch (Exception e)
            {
                ExitRoom();
            }
        }

        /// <summary>
        /// Entry to Exit for presenters only; calls from attendees have no effect.
        /// </summary>
        public void ExitCloseView()
        {
            if (IsPresenter)
            {
                Exit();
            }
        }
        /// <summary>
        /// Leaves the meeting for either role. If the room was entered, it waits on a worker for
        /// MIsEnterSuccess to drop and disposes on the UI thread. A queued continuation then shows
        /// the other-terminal notice when IsOtherPlaceLogin is set and calls ExitRoom, with a
        /// presenter first broadcasting PresenterCloseView. Without room entry, everything runs
        /// synchronously after StopPullFlow.
        /// </summary>
        protected void Exit(bool IsOtherPlaceLogin = false)
        {
            CloseVideoFullScreen();
            if (_ScreenCaptureView != null)
            {
                _ScreenCaptureView.Close();
                _ScreenCaptureView = null;
            }
            if (MIsEnterSuccess)
            {
                // An attendee only reports through the callback that it stopped speaking; a
                // presenter asks the SDK to leave through Uninit(false).
                if (!IsPresenter)//离开房间
                {
                    SetUserSpeakStatusCallback?.Invoke(false);
                }
                else
                {
                    Uninit(false);
                }
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    // The wait is capped. maxTime grows by 100 before each 100 ms sleep and the
                    // loop breaks once it exceeds 5000, so at most 51 sleeps, about 5.1 s, pass if
                    // onExitRoom never clears the flag.
                    int maxTime = 0;
                    while (MIsEnterSuccess)
                    {
                        maxTime += 100;
                        Thread.Sleep(100);
                        if (maxTime > 5000)
                            break;
                    }

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Disposed();
                    }));
                }).ContinueWith((Task async) =>
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (IsOtherPlaceLogin)
                            ShowDialog("您已使用其他终端进入会议，即将离开当前会议。", "提示", null);
                        if (!IsPresenter)
                        {
                            ExitRoom();
                        }
                        else
                        {
                            Messenger.Default.Send(true, "PresenterCloseView" + MeetingId);
                            ExitRoom();
                        }
                    }));

                });
            }
            else
            {
                StopPullFlow();
                Disposed();
                if (IsOtherPlaceLogin)
                    ShowDialog("您已使用其他终端进入会议，即将离开当前会议。", "提示", null);
                // In this branch the PresenterCloseView message is sent whatever the role.
                Messenger.Default.Send(true, "PresenterCloseView" + MeetingId);
                ExitRoom();
            }
        }
        #region 回调

        /// <summary>
        /// 摄像头准备就绪
        /// </summary>
        public void onCameraDidReady()
        {
        }

        /// <summary>
        /// 会话被关闭
        /// </summary>
        public void onConnectionLost()
        {
        }

        /// <summary>
        /// 会话恢复
        /// </summary>
        public void onConnectionRecovery()
        {

        }

        /// <summary>
        /// 与其他房间建立连接的结果回调（连麦回调）
        /// </summary>
        public void onConnectOtherRoom(string userId, TXLiteAVError errCode, string errMsg)
        {

        }

        /// <summary>
        /// 音视频设备状态通知
        /// </summary>
        /// <param name="deviceId">设备 ID。</param>
        /// <param name="type">设备类型。</param>
        /// <param name="state">设备状态。</param>
        public void onDeviceChange(string deviceId, TRTCDeviceType type, TRTCDeviceState state)
        {
            // Device notifications are passed unchanged to RefreshDeviceChange.
            RefreshDeviceChange(deviceId, type, state);
        }

        /// <summary>
        /// 断开与其他房间连接的结果回调（连麦回调）
        /// </summary>
        public void onDisconnectOtherRoom(TXLiteAVError errCode, string errMsg)
        {

        }

        /// <summary>
        /// 进入房间
        /// </summary>
        /// <param name="result"> result > 0 时代表进房成功，否则为进房失败的错误码。</param>
        public void onEnterRoom(int result)
        {
            // The mix info is refreshed first on every call, whether entry succeeded or failed.
            UpdateMixTranCodeInfo();
            if (result > 0)
            {
                // Uninit, Exit and the end commands test this flag, and their worker loops wait
                // for onExitRoom to clear it.
                MIsEnterSuccess = true;
                if (IsPresenter || MIsEnterSuccess)
                {
                    // Because MIsEnterSuccess was just set, this runs on every success: presenters
                    // get the end-meeting caption and attendees the end-speech caption.
                    SpeakButtonContent = IsPresenter ? "结束会议" : "结束发言";
                }
                if (MeetingStatusEnum != MeetingStatus.Running)
                {
                    MeetingStatusEnum = MeetingStatus.Running;
                }
                // An experimental JSON command is sent to the SDK after every successful entry.
                TXTRTCHelper.mTRTCCloud.callExperimentalAPI("{\"api\":\"sendJsonCMD\",\"params\":{\"jsonParam\":{\"cmd\":\"MuteBypassStreamAudioReq\",\"data\":{\"uint32_if_main_mute\":2,\"uint32_if_aux_mute\":1}}}}");

            }
            else
            {
                ShowDialog("进入房间失败!", "提示", null);
                LogHelper.Info(string.Format("进房错误码：{0}", result));
            }
            // The loading indicator is hidden on both outcomes.
            IsShowLoading = false;
        }

        /// <summary>
        /// 错误回调
        /// </summary>
        /// <param name="errCode">错误码。</param>
        /// <param name="errMsg">错误信息。</param>
        /// <param name="arg">预留字段。</param>
        public void onError(TXLiteAVError errCode, string errMsg, IntPtr arg)
        {
            // Only the camera-unavailable and audio-recording errors get a dialog, and the camera
            // case also switches local video off through VideoStatusChangeCommand(false). Every
            // error message, handled or not, goes to the console.
            if (errCode == TXLiteAVError.CaptureCameraDeviceUnavaliable)
            {
                ShowDialog("摄像头被占用,请关闭/选择其他摄像头!", "提示", null);
                VideoStatusChangeCommand(false);
            }
            if (errCode == TXLiteAVError.ErrAudioRecoding)
            {
                ShowDialog("麦克风被占用,请关闭/选择其他摄麦克风!", "提示", null);
            }
            Console.WriteLine(errMsg);
        }

        /// <summary>
        /// 退出房间时的回调
        /// </summary>
        /// <param name="reason"> 退房事件对应的原因：
        ///   0：主动调用 exitRoom() 退出房间。
        ///   1：被服务器踢出当前房间。
        ///   2：当前房间整个被解散。
        /// </param>
        public void onExitRoom(int reason)
        {
            // Ignored unless the room was entered, so a repeated exit notification does nothing.
            if (!MIsEnterSuccess)
            {
                return;
            }
            // Uninit(true) forces the local teardown branch, because the SDK has already left the
            // room.
            Uninit(true);
            mMixStreamVideoMeta.Clear();
            mRoomUsers.Clear();
            VideoRoomUserList.Clear();
            // Cleared last. The polling loops in EndMeetingVideoCommand, ExitEndMetting and Exit
            // continue on this flag, so by the time they proceed the lists are already empty.
            MIsEnterSuccess = false;
        }


        /// <summary>
        ///  首帧音频回调
        /// </summary>
        public void onFirstAudioFrame(string userId)
        {

        }

        /// <summary>
        /// 首帧视频回调
        /// </summary>
        /// <param name="userId">用户标识。</param>
        /// <param name="streamType">视频流类型，详情请参考 <see cref="TRTCVideoStreamType"/>。</param>
        /// <param name="width">画面宽度。</param>
        /// <param name="height">画面高度。</param>
        public void onFirstVideoFrame(string userId, TRTCVideoStreamType streamType, int width, int height)
        {
            // All work runs on the UI dispatcher, and an empty userId stands for the local user.
            // Frames are ignored for the local sub stream while sharing the screen, for a remote
            // Big stream with no view entry, and for a remote Sub stream with no entry under the
            // userId plus the (屏幕广播) suffix.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsScreenShare && string.IsNullOrEmpty(userId) && streamType == TRTCVideoStreamType.Sub)
                    return;
                if (!string.IsNullOrEmpty(userId))
                {
                    if (streamType == TRTCVideoStreamType.Big && GetSendUserInfoByUserId(userId) == null)
                    {
                        return;
                    }
                    else if(streamType == TRTCVideoStreamType.Sub && GetSendUserInfoByUserId(userId+"(屏幕广播)") == null)
                    {
                        return;
                    }
                }

                if (string.IsNullOrEmpty(userId))
                {

                    // For the local user the id is replaced by the system user id, the frame size
                    // is stored in LoginVideoWidth and LoginVideoHeight, and the mix info is
                    // refreshed.
                    userId = GetSystemUserID();
                    LoginVideoWidth = width;
                    LoginVideoHeight = height;
                    UpdateMixTranCodeInfo();
                }

                // Updates the size of an existing meta entry with the same user and stream type.
                // Example: a remote Big stream first seen at 640×360 adds an entry, and a later
                // 1280×720 first frame only rewrites its width and height.
                bool isExsit = false;
                foreach (UserVideoMeta meta in mMixStreamVideoMeta)
                {
                    if (meta.userId.Equals(userId) && meta.streamType == streamType)
                    {
                        meta.width = width;
                        meta.height = height;
                        isExsit = true;
                        break;
                    }
                }
                if (!isExsit)
                {
                    // The local Big stream is never added to mMixStreamVideoMeta. Any other new
                    // stream is added, and the mix info is refreshed.
                    if (!(streamType == TRTCVideoStreamType.Big && userId == GetSystemUserID()))
                    {
                        UserVideoMeta meta = new UserVideoMeta();
                        meta.streamType = streamType;
                        meta.userId = userId;
                        meta.width = width;
                        meta.height = height;
                        mMixStreamVideoMeta.Add(meta);
                        UpdateMixTranCodeInfo();
                    }
                }
                else if (!userId.Equals(GetSystemUserID()))
                {
                    UpdateMixTranCodeInfo();
                }
            }));
        }

        /// <summary>
        /// SDK输出log的回调
        /// </summary>
        /// <param name="log">log 内容</param>
        /// <param name="level">log 级别参考 <see cref="TRTCLogLevel"/>。</param>
        /// <param name="module">本条 log 所属的 Module 名称。</param>
        public void onLog(string log, TRTCLogLevel level, string module)
        {

        }

        /// <summary>
        /// 麦克风准备就绪
        /// </summary>
        public void onMicDidReady()
        {
        }

        /// <summary>
        /// 收到自定义消息丢失的回调
        /// </summary>
        /// <param name="userId">用户标识。</param>
        /// <param name="cmdId">自定义命令id。</param>
        /// <param name="errCode">错误码。</param>
        /// <param name="missed">丢失的消息数量.</param>
        public void onMissCustomCmdMsg(string userId, int cmdId, int errCode, int missed)
        {

        }

        /// <summary>
        /// 主播网络质量
        /// </summary>
        /// <param name="localQuality">上行网络质量。</param>
        /// <param name="remoteQuality">下行网络质量Array。</param>
        /// <param name="remoteQualityCount">下行网络质量数组，只有进房间的用户才会被统计到。</param>
        public void onNetworkQuality(TRTCQualityInfo localQuality, TRTCQualityInfo[] remoteQuality, uint remoteQualityCount)
        {
            // Runs synchronously through SyncContextSend and acts only on the local uplink entry,
            // identified by an empty userId; remote qualities are not read.
            SyncContextSend(new Action(() =>
            {
                if (string.IsNullOrEmpty(localQuality.userId))
                {
                    switch (localQuality.quality)
                    {
                        case TRTCQuality.Unknown:
                            break;
                        // Good levels reset the bad counter and show the tip at once with the
                        // fixed strengths 95, 75 and 51. Unknown leaves both the counter and the
                        // tip as they are.
                        case TRTCQuality.Excellent:
                            VbadNumber = 0;
                            SetNetworkSignalTip(95);
                            break;
                        case TRTCQuality.Good:
                            VbadNumber = 0;
                            SetNetworkSignalTip(75);
                            break;
                        case TRTCQuality.Poor:
                            VbadNumber = 0;
                            SetNetworkSignalTip(51);
                            break;
                        case TRTCQuality.Bad:
                        case TRTCQuality.Vbad:
                            // NetworkSignalValue changes on every bad report, but the tip and the
                            // switchover prompt appear only on the fifth bad report in a row.
                            // Example: Bad, Bad, Vbad, Bad, Vbad set the value to 26, 26, 1, 26,
                            // 1; the fifth report shows the tip for 1, sets IsDisplaySwitchover
                            // and resets the counter.
                            if (localQuality.quality == TRTCQuality.Bad)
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
                                SetNetworkSignalTip(NetworkSignalValue);
                                IsDisplaySwitchover = true;
                                VbadNumber = 0;
                            }
                            break;
                        // Down marks the network abnormal with strength 0 and hides the switchover
                        // prompt without touching the counter. The popup opens only when the
                        // window is not minimised and video shows; with video hidden a dialog is
                        // shown instead, and IsShowNetworkMsg stays true for the whole ShowDialog
                        // call.
                        case TRTCQuality.Down:
                            NetworkSignalIsNormal = false;
                            NetworkSignalValue = 0;
                            IsDisplaySwitchover = false;
                            SetNetworkSignalTipContent("无法连接网络，请检查您的网络设置!");
                            if (!IsMinimized&&IsShowVideo)
                                IsOpenNetworkSignal = true;
                            if (!IsShowVideo && !IsShowNetworkMsg)
                            {
                                IsShowNetworkMsg = true;
                                ShowDialog(NetworkSignalTipContent, "提示", null);
                                IsShowNetworkMsg = false;
                            }
                            break;
                    }
                }
            }));
        }

        /// <summary>
        /// 开始播放背景音乐回调
        /// </summary>
        /// <param name="errCode">背景音乐的播放状态 <see cref="TXLiteAVError"/>。</param>
        public void onPlayBGMBegin(TXLiteAVError errCode)
        {

        }

        /// <summary>
        /// 背景音乐播放结束
        /// </summary>
        /// <param name="errCode">背景音乐的播放状态 <see cref="TXLiteAVError"/>。</param>
        public void onPlayBGMComplete(TXLiteAVError errCode)
        {

        }

        /// <summary>
        /// 背景音乐播放进度
        /// </summary>
        /// <param name="progressMS">当前进度</param>
        /// <param name="durationMS">总时长</param>
        public void onPlayBGMProgress(uint progressMS, uint durationMS)
        {

        }

        /// <summary>
        /// 收到自定义消息回调
        /// </summary>
        /// <param name="userId">用户标识。</param>
        /// <param name="cmdId">自定义命令 ID。</param>
        /// <param name="seq">消息序号。</param>
        /// <param name="msg">消息数据。</param>
        /// <param name="msgSize">消息数据大小。</param>
        public void onRecvCustomCmdMsg(string userId, int cmdId, uint seq, byte[] msg, uint msgSize)
        {

        }

        /// <summary>
        /// 收到 SEI 消息的回调
        /// </summary>
        /// <param name="userId">发送者的用户标识。</param>
        /// <param name="message">数据起始的地址。</param>
        /// <param name="msgSize">数据的长度。</param>
        public void onRecvSEIMsg(string userId, byte[] message, uint msgSize)
        {

        }

        public void onScreenCaptureCovered()
        {

        }

        /// <summary>
        /// 屏幕分享暂停
        /// </summary>
        /// <param name="reason">0：用户主动暂停，1：屏幕窗口不可见暂停。</param>
        public void onScreenCapturePaused(int reason)
        {

        }

        /// <summary>
        /// 屏幕分享恢复
        /// </summary>
        /// <param name="reason">0：用户主动恢复，1：屏幕窗口恢复可见。</param>
        public void onScreenCaptureResumed(int reason)
        {

        }
        /// <summary>
        /// 屏幕分享开始
        /// </summary>
        public void onScreenCaptureStarted()
        {

        }

        /// <summary>
        /// 屏幕分享停止
        /// </summary>
        /// <param name="reason">0：用户主动停止，1：屏幕窗口关闭导致停止。</param>
        public void onScreenCaptureStoped(int reason)
        {

        }

        /// <summary>
        /// 首帧本地音频数据已经被送出
        /// </summary>
        public void onSendFirstLocalAudioFrame()
        {

        }

        /// <summary>
        /// 首帧本地视频数据已经被送出
        /// </summary>
        /// <param name="streamType">视频流类型。</param>
        public void onSendFirstLocalVideoFrame(TRTCVideoStreamType streamType)
        {

        }

        /// <summary>
        /// 设置转码的结果通知
        /// </summary>
        /// <param name="errCode">设置是否成功，0 成功，负数失败。</param>
        /// <param name="errMsg">获取失败的原因。</param>
        public void onSetMixTranscodingConfig(int errCode, string errMsg)
        {
            // Logged for every result, including errCode 0 on success.
            LogHelper.WriteLog(string.Format("混流回调错误：errCode：{0}，errMsg：{1}", errCode, errMsg));
        }

        /// <summary>
        /// 网络测速结果
        /// </summary>
        /// <param name="currentResult">本次测试的测试结果。</param>
        /// <param name="finishedCount">已经完成测速的服务器个数。</param>
        /// <param name="totalCount">参与测速的服务器总个数。</param>
        public void onSpeedTest(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount)
        {
            // Only the first result is used: IsStartSpeedTest is set and the test stopped, so
            // later callbacks return early. The quality maps to the same strengths as
            // onNetworkQuality (95, 75, 51, 26, 1, 0), and Unknown keeps the previous value.
            try
            {
                if (IsStartSpeedTest)
                {
                    Console.WriteLine("已经接收到网络回调********************");
                    return;
                }
                NetworkSignalIsNormal = false;
                IsStartSpeedTest = true;
                Console.WriteLine("********************网络测试");
                TXTRTCHelper.mTRTCCloud.stopSpeedTest();
                switch (currentResult.quality)
                {
                    case TRTCQuality.Excellent:
                        NetworkSignalValue = 95;
                        break;
                    case TRTCQuality.Good:
                        NetworkSignalValue = 75;
                        break;
                    case TRTCQuality.Poor:
                        NetworkSignalValue = 51;
                        break;
                    case TRTCQuality.Bad:
                        NetworkSignalValue = 26;
                        break;
                    case TRTCQuality.Vbad:
                        NetworkSignalValue = 1;
                        break;
                    case TRTCQuality.Down:
                        NetworkSignalValue = 0;
                        break;
                    case TRTCQuality.Unknown:
                        break;
                }
                IsShowLoading = false;
                // Down shows the no-network text; any other quality shows the tip for the mapped
                // value.
                if (currentResult.quality == TRTCQuality.Down)
                {
                    NetworkSignalIsNormal = false;
                    SetNetworkSignalTipContent("无法连接网络，请检查您的网络设置!");
                }
                else
                {
                    SetNetworkSignalTip(NetworkSignalValue);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// 开始发布云端混流的结果回调
        /// </summary>
        /// <param name="errCode">错误码。</param>
        /// <param name="errMsg">错误信息。</param>
        public void onStartPublishCDNStream(int errCode, string errMsg)
        {

        }

        public void onStatistics(TRTCStatistics statis)
        {

        }

        /// <summary>
        /// 停止发布云端混流的结果回调
        /// </summary>
        /// <param name="errCode">错误码。</param>
        /// <param name="errMsg">错误信息。</param>
        public void onStopPublishCDNStream(int errCode, string errMsg)
        {

        }

        public void onSwitchRole(TXLiteAVError errCode, string errMsg)
        {

        }

        /// <summary>
        /// 麦克风测试的音量回调
        /// </summary>
        /// <param name="volume">音量值。</param>
        public void onTestMicVolume(uint volume)
        {
            // The mic test volume is cast to int and passed to SetTestMicVolume.
            SetTestMicVolume((int)volume);
        }

        public void onTestSpeakerVolume(uint volume)
        {

        }

        /// <summary>
        /// SDK 尝试重新连接到服务器
        /// </summary>
        public void onTryToReconnect()
        {

        }

        /// <summary>
        ///  某远程用户的声音状态发生改变
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="available"></param>
        public void onUserAudioAvailable(string userId, bool available)
        {
            // Unavailable remote audio is muted and available audio unmuted before the state is
            // forwarded. The null-conditional skips the mute while no SDK instance has been
            // stored.
            TXTRTCHelper.mTRTCCloud?.muteRemoteAudio(userId, !available);
            OnUserAudioAvailable(userId, available);
        }

        /// <summary>
        /// 远程用户进入房间
        /// </summary>
        /// <param name="userId">用户标识。</param>
        public void onUserEnter(string userId)
        {
            // The id is recorded before GetVideoPosition is called, because onUserVideoAvailable
            // drops users missing from mRoomUsers. The return value of GetVideoPosition is not
            // used here.
            mRoomUsers.Add(userId);
            GetVideoPosition(userId);
        }

        /// <summary>
        /// 远程用户退出房间
        /// </summary>
        /// <param name="userId">用户标识。</param>
        /// <param name="reason">退出原因, 0表示用户主动退出房间，1表示用户超时退出，2表示被踢出房间。</param>
        public void onUserExit(string userId, int reason)
        {
            // Only users recorded by onUserEnter are cleaned up: one matching entry is removed,
            // RemoteVideoPosition is called, the Big stream meta is dropped and the mix info
            // refreshed. Unknown ids only produce the console line.
            string user = mRoomUsers.FirstOrDefault(M => M.Equals(userId));
            Console.WriteLine("退出！！");
            if (user != null)
            {
                mRoomUsers.Remove(user);
                RemoteVideoPosition(userId);
                RemoveVideoMeta(userId, TRTCVideoStreamType.Big);
                UpdateMixTranCodeInfo();
            }
        }


        /// <summary>
        /// 某个远程用户的辅流状态发生改变
        /// </summary>
        /// <param name="userId">用户标识。</param>
        /// <param name="available">（1：辅流可用，0：辅流不可用）。</param>
        public void onUserSubStreamAvailable(string userId, bool available)
        {
            // Handled on the UI dispatcher. Both branches look up the slot with
            // GetVideoPosition(userId, true) and act only when it yields a non-zero window handle.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (available)
                {
                    ViewHandleItem handle = GetVideoPosition(userId, true);
                    if (handle != null && handle?.Handle != null && handle?.Handle != IntPtr.Zero)
                    {
                        // When the sub stream appears, it is rendered fit into that handle, the
                        // picture is flagged, the mix is refreshed and the slot is broadcast as
                        // UserPreviewChange.
                        TXTRTCHelper.mTRTCCloud.setRemoteSubStreamViewFillMode(userId, TRTCVideoFillMode.Fit);
                        TXTRTCHelper.mTRTCCloud.startRemoteSubStreamView(userId, handle.Handle);
                        UserVideoPictureChnage(userId, true, true);
                        UpdateMixTranCodeInfo();
                        Messenger.Default.Send(handle, "UserPreviewChange");
                    }
                }
                else
                {
                    ViewHandleItem handle = GetVideoPosition(userId, true);
                    if (handle != null && handle?.Handle != null && handle?.Handle != IntPtr.Zero)
                    {
                        // When the stream goes away, the slot is removed before the SDK view is
                        // stopped; then the Sub meta is dropped and the mix refreshed.
                        RemoteVideoPosition(userId, true);
                        TXTRTCHelper.mTRTCCloud.stopRemoteSubStreamView(userId);
                        RemoveVideoMeta(userId, TRTCVideoStreamType.Sub);
                        UserVideoPictureChnage(userId, false, true);
                        UpdateMixTranCodeInfo();
                    }
                }
            }));
        }

        public void onUserVoiceVolume(TRTCVolumeInfo[] userVolumes, uint userVolumesCount, uint totalVolume)
        {
            // The SDK calls this off the UI thread; the update runs on the UI dispatcher.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A zero count returns early. An empty userId is the local user and is mapped to
                // the system user id, and every view entry with a matching id gets the volume.
                if (userVolumesCount <= 0) return;

                foreach (var info in userVolumes)
                {
                    if (string.IsNullOrEmpty(info.userId))
                    {
                        info.userId = GetSystemUserID();
                    }
                    foreach (var item in VideoRoomUserList.FindAll(M => M.userId.Equals(info.userId)))
                    {
                        item.ViewHandle.VoiceVolume = (int)info.volume;
                    }
                }
            }));
        }

        public void onWarning(TXLiteAVWarning warningCode, string warningMsg, IntPtr arg)
        {

        }

        /// <summary>
        /// 远程用户视频可用状态发生变化的回调
        /// </summary>
        /// <param name="userId">用户标识。</param>
        /// <param name="available">画面是否开启。</param>
        public void onUserVideoAvailable(string userId, bool available)
        {
            // Callbacks for users not yet recorded by onUserEnter are dropped before any UI work.
            if (!mRoomUsers.Exists(user =>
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
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {

                if (available)
                {
                    // Video on renders the remote view fit into the user's slot, clears pure-audio
                    // mode, refreshes the mix and flags the picture. Nothing happens if the slot
                    // has no window handle.
                    ViewHandleItem handle = GetVideoPosition(userId);

                    if (handle != null && handle?.Handle != null && handle?.Handle != IntPtr.Zero)
                    {
                        TXTRTCHelper.mTRTCCloud.setRemoteViewFillMode(userId, TRTCVideoFillMode.Fit);
                        TXTRTCHelper.mTRTCCloud.startRemoteView(userId, handle.Handle);
                        SetUserPureAudio(userId, false);
                        UpdateMixTranCodeInfo();
                        UserVideoPictureChnage(userId, true);
                    }
                }
                else
                {

                    // Video off needs an existing entry with a non-zero window handle; the view is
                    // stopped, the info view shown and the user switched to pure-audio.
                    VideoRoomUser receiver = GetSendUserInfoByUserId(userId);
                    if (receiver != null && receiver.ViewHandle.Handle != IntPtr.Zero)
                    {
                        TXTRTCHelper.mTRTCCloud.stopRemoteView(userId);
                        SetVisableInfoView(userId, true);
                        SetUserPureAudio(userId, true);
                        UserVideoPictureChnage(userId, false);
                        UpdateMixTranCodeInfo();
                    }
                }
            }));
        }

        #endregion

        /// <summary>
        /// Swaps the users shown in the local camera slot (MCameraLocalVideo) and the clicked slot,
        /// but only when one of them holds the system user; otherwise nothing changes. Example: the
        /// local slot holds me and slot B holds u1. After the swap the local slot holds u1, so u1's
        /// remote view restarts on that slot's handle, and the local preview restarts on B's
        /// handle.
        /// </summary>
        private void ToggleScreenCommand(ViewHandleItem obj)
        {
            VideoRoomUser myLocalInfo = GetSendUserInfoByHandle(MCameraLocalVideo);
            VideoRoomUser targetInfo = GetSendUserInfoByHandle(obj);
            if (myLocalInfo == null || targetInfo == null)
            {
                Console.WriteLine("切换视图位置异常！"); return;
            }
            if (myLocalInfo.userId.Equals(GetSystemUserID()) || targetInfo.userId.Equals(GetSystemUserID()))
            {
                string userId = null;
                userId = myLocalInfo.userId.ToString();
                myLocalInfo.userId = targetInfo.userId;
                targetInfo.userId = userId;
                // The local preview stops before the remote view moves and is restarted last, on
                // whichever entry now carries the system user id.
                TXTRTCHelper.mTRTCCloud.stopLocalPreview();
                if (!myLocalInfo.userId.Equals(GetSystemUserID()))
                {
                    TXTRTCHelper.mTRTCCloud.stopRemoteView(myLocalInfo.userId);
                    TXTRTCHelper.mTRTCCloud.startRemoteView(myLocalInfo.userId, myLocalInfo.ViewHandle.Handle);
                }
                else
                {
                    TXTRTCHelper.mTRTCCloud.stopRemoteView(targetInfo.userId);
                    TXTRTCHelper.mTRTCCloud.startRemoteView(targetInfo.userId, targetInfo.ViewHandle.Handle);
                }
                VideoRoomUser myselfViewHandle = GetSendUserInfoByUserId(GetSystemUserID());
                TXTRTCHelper.mTRTCCloud.startLocalPreview(myselfViewHandle.ViewHandle.Handle);
            }
        }
        /// <summary>
        /// Stamps local time as the start; the real start and real end fields both begin equal to
        /// it before SetCurtainInfo is called.
        /// </summary>
        protected void SetMeetingStartDateTime()
        {
            _meetingInfo.MeetingStartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            _meetingInfo.RealStartTime = _meetingInfo.MeetingStartTime;
            _meetingInfo.RealEndTime = _meetingInfo.MeetingStartTime;
            SetCurtainInfo();
        }

        /// <summary>
        /// Marks the meeting ended, stamps the local end time in the same yyyy-MM-dd HH:mm:ss
        /// format, and passes the new status to CurtainControlModel.
        /// </summary>
        protected void SetMeetingEndDateTime()
        {
            MeetingStatusEnum = MeetingStatus.End;
            _meetingInfo.MeetingEndTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            CurtainControlModel.MettingLiveStatusChanged(MeetingStatusEnum);
        }

        /// <summary>
        /// These SDK notifications are accepted without action; room membership is tracked through
        /// onUserEnter and onUserExit.
        /// </summary>
        public void onRemoteUserEnterRoom(string userId)
        {
        }

        public void onRemoteUserLeaveRoom(string userId, int reason)
        {
        }

        public void onAudioEffectFinished(int effectId, int code)
        {
        }

        /// <summary>
        /// Publishing start and stop only write a console line; errCode and errMsg are not
        /// inspected.
        /// </summary>
        public void onStartPublishing(int errCode, string errMsg)
        {
            Console.WriteLine("开始向腾讯推流");
        }

        public void onStopPublishing(int errCode, string errMsg)
        {
            Console.WriteLine("停止推流");
        }
    }

}
