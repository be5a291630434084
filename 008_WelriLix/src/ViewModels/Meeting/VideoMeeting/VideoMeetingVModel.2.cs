/*
 * View model for one video meeting window, built on VideoMeetingDefaultModel. LoadedData enters
 * the meeting and loads its details on a worker task, then sets up video parameters and devices
 * and hands the data to UserModel. LoginCompleted later hides the loading view and may start the
 * meeting. The callbacks set in RegisterEvent react to the meeting starting, to changes in whether
 * this user is on the speaking stage, and to the meeting stopping. SetView is the shared step:
 * while the meeting is Starting, it either publishes this user's video or pulls the others'
 * streams, depending on the stage state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ManageLiteAV;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using Patch;
using PlainObject.PropertyNodeData;
using SensorsAnalytics;
using UpdateService;
using WelriLix.AddCommClass;
using WelriLix.Common;
using WelriLix.Common.Chat;
using WelriLix.Common.Common;
using WelriLix.Common.Common.Meeting;
using WelriLix.Common.Config;
using WelriLix.DataAccess;
using WelriLix.Extension.C.ClassExtension;
using WelriLix.Extension.C.ObjExtension;
using WelriLix.Extension.Common.Extension;
using WelriLix.Extension.ViewModel;
using WelriLix.Helper.Support;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Chat;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingItem;
using WelriLix.PlainObject.PropertyNodeData;
using WelriLix.PlainObject.User;
using WelriLix.Protocol;
using WelriLix.Services;
using WelriLix.Ui.Controls.Theme.Controls;
using WelriLix.ViewModel;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.Meeting.AbstractMeeting;
using WelriLix.ViewModels.Meeting.MeetingCommon;
using WelriLix.ViewModels.Meeting.Meetings;
using WelriLix.ViewModels.Meetings;

namespace WelriLix.ViewModels.Meeting.VideoMeeting
{
    public class VideoMeetingVModel : VideoMeetingDefaultModel
    {
        /// <summary>
        /// 是否登陆AV
        /// </summary>
        private bool ImIsLogin;

        /// <summary>
        /// 是否是由会议室进入该会议
        /// true:由会议室进入
        /// false:由左侧列表进入
        /// </summary>
        private bool _isEnterStartMeeting;

        /// <summary>
        /// 切换彩蛋命令
        /// </summary>
        public ICommand ClickFacilitycDebugICommand { get; private set; }

        /// <summary>
        /// 加载数据命令
        /// </summary>
        public ICommand LoadedICommand { get; private set; }


        private string _Title;
        /// <summary>
        /// 视频会议题目
        /// </summary>
        public string Title {
            get { return _Title; }

            set {
                _Title = value;
                this.RaisePropertyChanged(() => Title);
            }
        }
        /// <summary>
        /// 初始化一个视频会议viewmodel
        /// </summary>
        /// <param name="meetingID">视频会议ID</param>
        /// <param name="isEnterStartMeeting">
        /// true:是否由会议室进入该会议
        /// false:不是由会议室进入该会议
        /// </param>
        public VideoMeetingVModel(string meetingID,bool isEnterStartMeeting)
        {
            MeetingId = meetingID;
            LoadingText = "请稍候...";
            // The loading view shown here stays until LoginCompleted or ShowLoadError hides it.
            IsShowLoading = true;
            // LoginCompleted uses this to decide whether a presenter's not-yet-started meeting is
            // started automatically.
            _isEnterStartMeeting = isEnterStartMeeting;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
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
            ClickFacilitycDebugICommand = new RelayCommand<object>(ClickFacilitycDebugCommand);
            // The base model's callbacks are pointed at this class's handlers for speak-state
            // changes, meeting start and meeting stop.
            SetUserSpeakStatusCallback = SetUserViewStart;
            StartMeetingCallback = StartMeetingMessenger;
            ReceiveStopMeetingCallback = ReceiveStopMeeting;
            LoadedICommand = new RelayCommand(LoadedCommand);
        }

        private void ReceiveStopMeeting(bool obj)
        {
            // Stopping first resets the audio device test state, hides the debug view and leaves
            // full screen, and only then tears down the streams.
            TestPalyVoice(true);
            TestMicrophone(true);
            ClickFacilitycDebugCommand(false);
            CloseVideoFullScreen();//关闭全屏

            // MIsEnterSuccess is true while this user is publishing. Uninit(false) begins leaving,
            // and the worker below waits for the flag to drop before cleaning up.
            if (MIsEnterSuccess)
            {
                Uninit(false);
                //等待结束推流判断都执行完毕
                Task.Factory.StartNew(() =>
                {
                    
                    // Checks every 100 ms; the cleanup below runs only after MIsEnterSuccess has
                    // turned false.
                    while (MIsEnterSuccess)
                    {
                        System.Threading.Thread.Sleep(100);
                    }

                    // Only the presenter clears the stream mix configuration, by passing null to
                    // setMixTranscodingConfig.
                    if (IsPresenter)
                    {
                        //结束混流
                        TXTRTCHelper.mTRTCCloud.setMixTranscodingConfig(null);


                    }
                    //关闭网络信号
                    Disposed();
                    // Both the view's status and the stored meeting info are set to End, so later
                    // SetView calls start nothing.
                    MeetingStatusEnum = MeetingStatus.End;
                    _meetingInfo.Status = MeetingStatus.End;
                    //记录会议结束时间
                    SetMeetingEndDateTime();
                });
            }
            else
            {
                // A user who never published only needs to stop pulling streams before the same
                // cleanup.
                StopPullFlow();
                //关闭网络信号
                Disposed();
                MeetingStatusEnum = MeetingStatus.End;
                _meetingInfo.Status = MeetingStatus.End;
                //记录会议结束时间
                SetMeetingEndDateTime();
            }
        }

        /// <summary>
        /// 在非该会议内登陆
        /// </summary>
        public override void OtherPlaceLoginCenter()
        {
            SyncContextSend(() =>
            {
                // The meeting is exited before the base handling runs, and both steps run inside
                // SyncContextSend.
                Exit(true);
                base.OtherPlaceLoginCenter();
            });
        }

        /// <summary>
        /// 开始会议
        /// </summary>
        private void StartMeetingMessenger(bool? isStart)
        {
            // Only an explicit false counts as failure; true and null both start the meeting
            // locally.
            if (isStart == false)
            {
                ShowDialog("开始会议失败", "提示");
                return;
            }

            // The start steps are posted to the sync context without waiting. SetView runs last,
            // so it sees the Starting status set at the top of this block.
            SyncContextPost(() =>
            {
                MeetingStatusEnum = MeetingStatus.Starting;
                VerifyDevice();

                //  设置语音输出设备
                TestPalyVoice(true);
                //  设置语音输入设备
                TestMicrophone(true);
                // 关闭彩蛋
                ClickFacilitycDebugCommand(false);

                SetMeetingStartDateTime();
                //  设置人员视图
                SetView(IsSpeak);
            });
        }

        /// <summary>
        /// 设置用户在讲台中显示状态（摄像头关闭，正常状态）
        /// </summary>
        /// <param name="isSpeak"></param>
        private void SetUserViewStart(bool isSpeak)
        {
            // The work is queued to the WPF dispatcher, so the nested Dispatcher.Invoke below is
            // already on the dispatcher thread and runs at once.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                IsSpeak = isSpeak;
                // ImIsLogin marks the first call. That call only sets up the view, if the meeting
                // is already Starting, and the curtain info. Stage changes are handled from the
                // second call on.
                if (!ImIsLogin)
                {
                    ImIsLogin = true;
                    if (MeetingStatusEnum == MeetingStatus.Starting)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                VerifyDevice();
                                SetView(isSpeak);
                            }
                            catch (Exception e)
                            {
                                // Device or view errors on this first call are logged and
                                // swallowed, so SetCurtainInfo still runs.
                                LogHelper.SaveLogInfo(GetType(), "##221##检测测试异常：" + e, LogHelper.LogLevel.Info);
                            }
                        }));

                    }

                    SetCurtainInfo();
                    return;
                }
                // && binds tighter than ||, so this returns when the publishing state already
                // matches isSpeak: either publishing and still speaking, or not publishing and not
                // speaking.
                if (MIsEnterSuccess && isSpeak || !MIsEnterSuccess && !isSpeak)
                    return;

                // Publishing but removed from the stage: leave full screen, end any screen
                // capture, and stop publishing with Uninit(false); SetView(false) then starts
                // pulling streams.
                if (MIsEnterSuccess && !isSpeak)
                {
                    Console.WriteLine("被移除发言席" + "##结束推流##");


                    CloseVideoFullScreen();//关闭全屏

                    if (IsScreenCapture)
                    {
                        EndScreenCaptureCommand();
                    }


                    Uninit(false);
                }
                else
                {
                    // Not publishing but added to the stage: stop pulling streams so that
                    // SetView(true) can start publishing.
                    StopPullFlow();
                }
                SetView(isSpeak);
            }));
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
        }

        /// <summary>
        /// 加载数据命令
        /// </summary>
        private void LoadedCommand()
        {
            LoadedData();
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadedData()
        {
            // The try only covers starting the task; exceptions thrown inside the task reach the
            // ContinueWith below instead.
            try
            {
                //异步调用
              Task.Factory.StartNew(() =>
                {
                    //先判断下人员正常顺利加入会议，避免查看人员时候获取不到人员信息
                    Json_ResposeResultDefault isEnter = _meetingService.EnterMeeting(MeetingId);

                    // Entering must succeed first so that member details can be read later. Status
                    // 2 shows the server's message, and any other non-zero status shows a generic
                    // one.
                    if (isEnter.Status != 0)
                    {
                        string errMsg = isEnter.Status == 2 ? isEnter.Message : "进入会议失败!";
                        ShowLoadError(errMsg);
                        return;
                    }


                    //获取会议信息
                    Json_GetMeetingInfo result = _meetingService.GetMeetingDetail(MeetingId);

                    if (result.Status != 0)
                    {
                        LogHelper.Info("【视频会议】获取会议信息失败！");
                        ShowLoadError("获取会议信息失败");
                        return;
                    }
                    _meetingInfo = result.Result;
                    //判断是否主持人
                    IsPresenter = _meetingInfo.Presenter.Equals(GetCurUserId());

                    // IsPresenter compares the meeting's Presenter with the current user's id, and
                    // only the presenter loads the full member list.
                    if (IsPresenter)
                    {
                        //会议室参会人员
                        var roomList = MeetingExtension.GetMeetingMembers(MeetingId).ToList();
                        var rCount = roomList.Count;
                        var sCount = _meetingInfo.MemberCount - 1;
                        // The presenter needs at least MemberCount minus one members from the list
                        // call. For example, MemberCount 6 requires at least 5, so 4 returned
                        // members stop the load.
                        if (rCount < sCount)
                        {
                            LogHelper.Info(string.Format("获取视频会议人员失败！,总视频会议参会人数：{0},获接口获取参会人员人数：{1}", _meetingInfo.MemberCount - 1, roomList.Count));
                            ShowLoadError("获取会议信息失败");
                            return;
                        }
                        _meetingInfo.Members = roomList;
                    }

                    //初始化视频会议配置参数
                    InitVideoParam();

                    LogHelper.Info("进入会议数据获取成功！###111");

                    // The UI setup runs synchronously inside SyncContextSend. Status.Value throws
                    // InvalidOperationException if the fetched status has no value.
                    SyncContextSend(() =>
                    {
                        InitMeeting();
                        Title = _meetingInfo.Subject;
                        MeetingStatusEnum = _meetingInfo.Status.Value;
                        LogHelper.WriteLog("开始初始化设备列表");
                        InitDeviceList();
                    });

                    // UserModel.Loaded runs on the worker thread after the UI setup has finished.
                    UserModel.Loaded(_meetingInfo, this, IsPresenter);


                    LogHelper.Info("进入会议数据获取成功！###222");
                }).ContinueWith((task) =>
                {
                    // Only faulted tasks are handled here; the early returns above have already
                    // shown their own error.
                    if (!task.IsFaulted)
                        return;
                    LogHelper.Info($"进入会议失败:{task.Exception}");
                    ShowLoadError();
                });
            }
            catch (Exception ex)
            {
                LogHelper.Info("加载视频会议数据遇到异常！异常信息：" + ex);
            }
        }

        private void ShowLoadError(string errMsg = "获取会议信息失败")
        {
            // Every load failure hides the loading view, shows the message, and then calls Close.
            IsShowLoading = false;

            ShowDialog(errMsg, "提示");
            Close();
        }

        /// <summary>
        /// 设置用户当前图像
        /// AVsdk回调中关闭会议时已经被执行
        /// </summary>
        /// <param name="isSpeak">是否已经加入讲台</param>
        public  void SetView(bool isSpeak)
        {
            // The speak button caption is reset on every call, whatever the status.
            SpeakButtonContent = "申请上台";
            // Nothing is started unless the meeting is Starting; any other status only resets the
            // caption.
            if (MeetingStatusEnum != MeetingStatus.End)
            {
                //如果会议已经开始，
                if (MeetingStatusEnum == MeetingStatus.Starting && isSpeak)
                {
                    Console.WriteLine("*****************************************用户开发发言");
                    // On stage: start publishing this user's video.
                    StartVideoMeeting();

                }
                else
                if (MeetingStatusEnum == MeetingStatus.Starting)
                {
                    //拉流
                    StartPullFlow(true);
                    // While only pulling streams, the network signal indicator is switched off and
                    // reported as normal.
                    IsOpenNetworkSignal = false;
                    NetworkSignalIsNormal = true;
                }
            }
        }

        /// <summary>
        /// 登陆AV完成
        /// </summary>
        public override void LoginCompleted()
        {
            base.LoginCompleted();
            //获取会议，等待获取成功之后再关闭加载等待按钮
            IsShowLoading = false;
            // The LoadDataComplete message is sent with true. A presenter who came in from the
            // meeting room then starts the meeting if its stored status is still NotStart.
            SyncContextPost(() =>
            {
                Messenger.Default.Send(true, "LoadDataComplete");
                if (IsPresenter && _isEnterStartMeeting)
                {
                    if (_meetingInfo.Status == MeetingStatus.NotStart)
                    {
                        StartMeetingCommand();
                    }
                }
            });
        }

        /// <summary>
        /// 切换彩蛋点击事件
        /// </summary>
        /// <param name="obj">是否显示控制台</param>
        private void ClickFacilitycDebugCommand(object obj)
        {
            // The parameter must print as True or False in any letter case, as the internal calls
            // that pass false do; any other text makes bool.Parse throw.
            IsDisplayDebugForeshow = bool.Parse(obj.ToString());
        }

        /// <summary>
        /// 关闭完成
        /// </summary>
        public override void CloseCompleted()
        {
            base.CloseCompleted();
            // UserModel.CloseXmpp runs after the base close handling has finished.
            UserModel.CloseXmpp();
        }
    }
}
