/*
 * Drives one video meeting window on top of VideoMeetingDefaultModel. After the view loads,
 * LoadedData enters the meeting and fetches its info on a worker, then checks that the current
 * user is the presenter or a member. It then initializes the meeting and device list on the
 * synchronization context and sends a "LoadDataComplete" message. Three callbacks assigned in
 * RegisterEvent react to speak-status changes, meeting start and meeting stop; they share IsSpeak,
 * ImIsLogin, MIsEnterSuccess and MeetingStatusEnum. SetView chooses between publishing the local
 * video with StartVideoMeeting and pulling streams with StartPullFlow.
 */
using GalaSoft.MvvmLight;
using ManageLiteAV;
using CommonServiceLocator;
using System.Threading.Tasks;
using System;
using System.Linq;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.PlainObject.Meeting.VideoMeeting;
using WelriLix.Services;
using System.Windows;
using System.Windows.Input;
using WelriLix.PlainObject;
using GalaSoft.MvvmLight.Command;
using System.Timers;
using WelriLix.Common.Common;
using WelriLix.Common.Common.Meeting;
using WelriLix.Common;


namespace WelriLix.ViewModels.Meeting.VideoMeeting
{
    public class VideoMeetingVModel : VideoMeetingDefaultModel
    {

        #region <======变量申明=========>

        /// <summary>
        /// 显示数据
        /// </summary>
        private string _Title;
        /// <summary>
        /// 初始化IM
        /// </summary>
        private bool ImIsLogin;
        /// <summary>
        /// 发言人
        /// </summary>
        private bool IsSpeak { get; set; }

        /// <summary>
        /// 是否进入时开始会议
        /// </summary>
        private bool _isEnterStartMeeting;
        #endregion

        #region <======属性=========>
        /// <summary>
        /// 参会人1画面
        /// </summary>
        public ViewHandleItem Addressor1View { get; set; } = new ViewHandleItem();
        /// <summary>
        /// 参会人2画面
        /// </summary>
        public ViewHandleItem Addressor2View { get; set; } = new ViewHandleItem();
        /// <summary>
        /// 参会人3画面
        /// </summary>
        public ViewHandleItem Addressor3View { get; set; } = new ViewHandleItem();
        /// <summary>
        /// 会议调试命令
        /// </summary>
        public ICommand ClickFacilitycDebugICommand { get; private set; }
        /// <summary>
        /// 加载数据命令
        /// </summary>
        public ICommand LoadedICommand { get; private set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
                RaisePropertyChanged(() => Title);
            }
        }
        #endregion

        #region <======系统方法=========>
        /// <summary>
        /// 
        /// </summary>
        /// <param name="meetingID"></param>
        public VideoMeetingVModel(string meetingID,bool isEnterStartMeeting)
        {
            //从数据库获取会议信息
            MeetingId = meetingID;
            // The loading overlay stays until LoadedData's continuation clears it;
            // isEnterStartMeeting is read later by LoginCompleted.
            LoadingText = "请稍后...";
            IsShowLoading = true;
            _isEnterStartMeeting = isEnterStartMeeting;
        }


        protected override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();

            //会议调试
            ClickFacilitycDebugICommand = new RelayCommand<object>(ClickFacilitycDebugCommand);
            // SetUserViewStart and StartMeetingMessenger marshal to the UI thread themselves;
            // ReceiveStopMeeting runs on whichever thread invokes it.
            SetUserSpeakStatusCallback = new Action<bool>(SetUserViewStart);
            StartMeetingCallback = new Action<bool?>(StartMeetingMessenger);
            ReceiveStopMeetingCallback = new Action<bool>(ReceiveStopMeeting);
            //加载数据命令
            LoadedICommand = new RelayCommand(LoadedCommand);

        }
        /// <summary>
        /// 接收到关闭会议通知
        /// </summary>
        /// <param name="obj"></param>
        private void ReceiveStopMeeting(bool obj)
        {
            //关闭音质测试及声音测试
            TestPalyVoice(true);
            // The tests, the debug preview and full screen are shut before either branch below.
            TestMicrophone(true);
            ClickFacilitycDebugCommand(false);
            CloseVideoFullScreen();
            // If the user had entered the room, Uninit(false) is called and a worker polls every
            // 100 ms until MIsEnterSuccess turns false; only then is the meeting disposed and
            // marked ended. Otherwise stream pulling is stopped before the same end steps.
            if (MIsEnterSuccess)
            {
                Uninit(false);
                Task.Factory.StartNew(() =>
                {
                    while (MIsEnterSuccess)
                    {
                        //等待关闭，关闭成功后将进入成功信息设置为false
                        System.Threading.Thread.Sleep(100);
                    }
                    //设置云端直播样式
                    if (IsPresenter)
                    {
                        // Only the presenter clears the cloud mix transcoding config, and only
                        // after leaving the room.
                        TXTRTCHelper.mTRTCCloud.setMixTranscodingConfig(null);
                    }
                    Disposed();
                    MeetingStatusEnum = MeetingStatus.End;
                    // Both the bound status and the stored meeting info are set to End, so checks
                    // on either one, such as LoginCompleted reading _meetingInfo.Status, see the
                    // meeting as over.
                    _meetingInfo.Status = MeetingStatus.End;
                    SetMeetingEndDateTime();
                });
            }
            else
            {
            
                StopPullFlow();
                Disposed();
                MeetingStatusEnum = MeetingStatus.End;
                _meetingInfo.Status = MeetingStatus.End;
                SetMeetingEndDateTime();
            }
        }

        public override void OtherPlaceLoginCenter()
        {
            //关闭会议
            SyncContextSend(() => {
                //关闭屏幕共享及粉笔批注等内容
                Exit(true);
                // Send blocks until Exit and the base handling have both run on the
                // synchronization context, in that order.
                base.OtherPlaceLoginCenter();
            });
        }

        private void StartMeetingMessenger(bool? obj)
        {
            // Post queues the work without waiting. A null argument falls back to the IsSpeak
            // value last stored by SetUserViewStart; for example, null with IsSpeak true reaches
            // SetView(true) and, with the status now Running, StartVideoMeeting.
            SyncContextPost(() =>
            {
                MeetingStatusEnum = MeetingStatus.Running;
                VerifyDevice();
                //关闭声音测试，及延迟测试
                TestPalyVoice(true);
                TestMicrophone(true);
                ClickFacilitycDebugCommand(false);
                SetMeetingStartDateTime();
                if (obj == null)
                {
                    obj = IsSpeak;
                }
                SetView(obj.Value);
            });
        }

        private void SetUserViewStart(bool obj)
        {
            // The first call (ImIsLogin false) does one-time setup. It stores the speak flag and
            // starts the audience speed test. It checks devices and sets the view only if the
            // meeting is already Running, then sets curtain info. Later calls only react to a
            // change of speak role.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
            if (!ImIsLogin)
            {
                ImIsLogin = true;
                IsSpeak = obj;
                InitAudienceSpeedTest();
                //开启检测设备
                if (MeetingStatusEnum == MeetingStatus.Running)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            // Invoke from inside BeginInvoke on the same dispatcher runs at once;
                            // a failure in the device check or SetView is logged, so
                            // SetCurtainInfo still runs.
                            VerifyDevice();
                            SetView(obj);
                        }
                        catch (Exception e)
                        {
                            LogHelper.SaveLogInfo(this.GetType(), "##221##检测测试异常：" + e, LogHelper.LogLevel.Error);
                        }
                    }));
                }
                SetCurtainInfo();
            }
            else
            {
                IsSpeak = obj;
                //如果当前还在拉取流，且是发言状态
                if ((MIsEnterSuccess && obj) || (!MIsEnterSuccess && !obj))
                {
                    // Entered and speaking, or not entered and not speaking, already matches the
                    // role, so nothing changes.
                    return;
                }
                else if (MIsEnterSuccess && !obj)
                {
                    //1.关闭摄像头和麦克风人数统计
                    CloseVideoFullScreen();
                    // Speaker becoming a listener: full screen and screen capture end and the room
                    // is left with Uninit(false), then SetView(false) pulls streams.
                    if (IsScreenCapture)
                    {
                        EndScreenCaptureCommand();
                    }
                    Uninit(false);
                }
                else
                {
                    // Listener becoming a speaker: stream pulling stops, then SetView(true)
                    // publishes if the meeting is Running.
                    StopPullFlow();
                }
                SetView(obj);
            }
            }));
        }

        /// <summary>
        /// 注册消息队列事件
        /// </summary>
        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
        }

        private void LoadedCommand()
        {
             LoadedData();
        }
        #endregion


        #region <======方法=========>
        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadedData()
        {
            try
            {
                // The worker can overwrite errMsg. Enter status 2 replaces it with the server's
                // message, and any other non-zero status uses a generic enter-failure text. A
                // failed GetMeetingInfo keeps the default text.
                string errMsg = "获取会议信息失败";
                Task.Factory.StartNew<MeetingInfo>(() =>
                {
                    //先判断下人员正常顺利加入会议，避免查看人员时候获取不到人员信息
                    Json_ResposeResultDefault isEnter = Service.EnterMeeting(MeetingId);
                    if (isEnter.Status != 0)
                    {
                        errMsg = isEnter.Status == 2 ? isEnter.Message : "进入会议失败!";
                        return null;
                    }
                    var result = Service.GetMeetingInfo(MeetingId, 0);
                    if (result.Status != 0)
                    {
                        LogHelper.SaveLogInfo(this.GetType(), "【视频会议】获取会议信息失败！", LogHelper.LogLevel.Error);
                        return null;
                    }
                    return result.Result;
                }).ContinueWith((task) =>
                {
                    LogHelper.SaveLogInfo(this.GetType(), "进入会议数据获取成功！###111", LogHelper.LogLevel.Error);
                    //进入会议无法加载数据，则弹出提示信息，点击提示之后关闭窗口
                    if (task.IsFaulted || task.Result == null)
                    {
                        // IsFaulted is tested before task.Result, which would rethrow on a faulted
                        // task; both failure cases show errMsg and close the window.
                        ShowDialog(errMsg);
                        Close();
                        return;
                    }
                    //设置属性
                    _meetingInfo = task.Result;
                    //判断如果不是该会议参与人员，则不允许加入会议
                    if (!CheckIsUser())
                    {
                        // Membership is checked before any UI initialization, so a non-member
                        // never reaches InitMeeting.
                        ShowDialog("您不是参会人员无法进入");
                        Close();
                        return;
                    }
                    SyncContextSend(() =>
                    {
                        //初始化会议信息
                        InitMeeting();
                        Title = _meetingInfo.Subject;
                        MeetingStatusEnum = _meetingInfo.Status.Value;
                        // Compares the meeting's presenter id with the current user id;
                        // LoginCompleted and ReceiveStopMeeting branch on the result.
                        IsPresenter = _meetingInfo.Presenter.Equals(GetCurUserId());
                        InitDeviceList();
                    });
                    // Runs between the two synchronous UI blocks, so the loading overlay stays
                    // until it returns.
                    UserModel.Loaded(_meetingInfo, this, IsPresenter);
                    SyncContextSend(() =>
                    {
                        IsShowLoading = false;
                        //加载数据控件
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<bool>(true, "LoadDataComplete");
                    });
                    LogHelper.SaveLogInfo(this.GetType(), "进入会议数据获取成功！###222", LogHelper.LogLevel.Error);
                });
            }
            catch (Exception ex)
            {
                // Only failures while starting the task land here; failures inside it surface as
                // IsFaulted in the continuation.
                LogHelper.SaveLogInfo(this.GetType(), "加载视频会议数据遇到异常！异常信息：" + ex, LogHelper.LogLevel.Error);
            }


        }

        /// <summary>
        /// 检查当前登录用户是否为主持人或参会人员
        /// </summary>
        /// <returns></returns>
        private bool CheckIsUser()
        {
            //获取当前登录人userId
            var thirdUserId = GetCurUserId();
            // True when the current user is the presenter or any member's GetId matches; with no
            // members, only the presenter passes.
            return _meetingInfo.Presenter == thirdUserId || _meetingInfo.Members.Any(m => m.GetId() == thirdUserId);
        }



        /// <summary>
        /// 假如本人是发言人，则开启发言
        /// </summary>
        public void SetView(bool isSpeak)
        {
            // The button text is reset on every call. The first branch runs only when the status
            // is Running and isSpeak is true. A Running listener pulls streams, and the network
            // indicator is reset to normal with value 75. In any other status, only the text
            // changes.
            SpeakButtonContent = "申请上台";
            //如果为开始状态，切本人为发言则开启发言，否则开启流拉取
            if (MeetingStatusEnum != MeetingStatus.End && MeetingStatusEnum == MeetingStatus.Running && isSpeak)
            {
                Console.WriteLine("*****************************************用户开发发言");
                StartVideoMeeting();
            }
            else  if (MeetingStatusEnum == MeetingStatus.Running)
            {
                //拉取流
                StartPullFlow();
                IsOpenNetworkSignal = false;
                //默认网络和系统是正常范围
                NetworkSignalIsNormal = true;
                SetNetworkSignalTipContent("网络和系统正常");
                NetworkSignalValue = 75;
            }
        }

        /// <summary>
        /// <remarks>在登录完成后执行的方法</remarks>
        /// </summary>
        public override void LoginCompleted()
        {
            base.LoginCompleted();
            // Auto-start needs all three conditions: presenter, opened with isEnterStartMeeting,
            // and stored status NoStart; the start is posted, not run inline.
            if (IsPresenter&&_isEnterStartMeeting)
            {
                //管理员进入会议且，会议未开始则立马开启会议
                if (_meetingInfo.Status == MeetingStatus.NoStart)
                {
                    SyncContextPost(StartMeetingCommand);
                }
            }
        }

        /// <summary>
        /// 会议调试
        /// </summary>
        /// <param name="obj"></param>
        private void ClickFacilitycDebugCommand(object obj)
        {
            // Accepts a bool or a string that Boolean.Parse understands, such as "True"; the
            // handlers above pass false to hide the debug preview.
            IsDisplayDebugForeshow = Boolean.Parse(obj.ToString());
        }
        /// <summary>
        /// 关闭完成
        /// </summary>
        public override void CloseCompleted()
        {
            base.CloseCompleted();
            // The XMPP connection on UserModel is closed only after the base close has completed.
            UserModel.CloseXmpp();
        }
        #endregion
    }
}
