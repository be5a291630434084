/*
 * View model for a meeting that has not started yet, built on the running-meeting model. It owns a
 * curtain model for the pre-start screen. SetCurtainInfo copies the current meeting's details into
 * a Json_OneMettingInfo and passes it to that curtain. StartMeetingICommand shows a loading state,
 * tests the playback and recording devices, then starts the meeting. Cleanup releases the base
 * model and then the curtain.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.ServiceLocation;
using WelriLix.Common;
using WelriLix.ViewModels.Live;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using System;
using System.Windows;
using System.Windows.Input;
using WelriLix.PlainObject.Live;

namespace WelriLix.ViewModels.Meeting.VideoMeeting
{
    public class VideoMeetingNoStartModel : VideoMeetingRunningModel
    {
        /// <summary>
        /// 是否显示演示文件
        /// </summary>
        private bool _IsDisplayDebugForeshow;

        /// <summary>
        /// 控制UI界面显示（幕布）
        /// </summary>
        private CurtainControlModel _curtainControlModel;

        public VideoMeetingNoStartModel() {
        }

        /// <summary>
        /// 控制UI界面显示（幕布）
        /// </summary>
        public CurtainControlModel CurtainControlModel
        {
            get { return _curtainControlModel; }
            // MvvmLight's Set raises change notification only when the value actually changes.
            set { Set(() => CurtainControlModel, ref _curtainControlModel, value); }
        }

        /// <summary>
        /// 是否显示演示文件
        /// </summary>
        public bool IsDisplayDebugForeshow {
            get
            {
                return _IsDisplayDebugForeshow;
            }
            set
            {
                _IsDisplayDebugForeshow = value;
                // Unlike the Set-based property above, this setter raises notification on every
                // assignment, even when the value is unchanged.
                RaisePropertyChanged(() => IsDisplayDebugForeshow);
            }
        }

        /// <summary>
        /// 开始会议
        /// </summary>
        public ICommand StartMeetingICommand { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();

            // The curtain is created only here, so SetCurtainInfo depends on Initialize having run
            // first.
            CurtainControlModel = new WelriLix.ViewModels.Live.CurtainControlModel();
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();           
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();


            // The command stays null until RegisterEvent runs, so bindings read before then see no
            // command.
            StartMeetingICommand = new RelayCommand(StartMeetingCommand);      
        }     

        /// <summary>
        /// 满足没有开始会议的情况下设置此UI背景信息
        /// </summary>
        public void SetCurtainInfo()
        {
            try
            {
                Json_OneMettingInfo metting = new Json_OneMettingInfo();
                metting.MettingId = _meetingInfo.MeetingId;
                metting.Subject = _meetingInfo.Subject;               
                metting.Status = MeetingStatusEnum;
               
                metting.MettingStartTime = _meetingInfo.MeetingStartTime;
                metting.MettingEndTime = _meetingInfo.MeetingEndTime;
                metting.Presenter = _meetingInfo.Presenter;
                metting.PresenterName = _meetingInfo.PresenterName;
                metting.Creator = _meetingInfo.Creator;
                metting.CreatorName = _meetingInfo.CreatorName;
                metting.RealStartTime = _meetingInfo.RealStartTime;
                metting.RealEndTime = _meetingInfo.RealEndTime;
                // Planned length in minutes, as text: a meeting from 10:00 to 11:30 gives "90".
                metting.MettingExpectedTime = ((TimeSpan)(EndTime - StarTime)).TotalMinutes.ToString();

                // The presenter flag is passed along so the curtain receives both the meeting
                // details and whether this user presents.
                CurtainControlModel.Init(metting, this.IsPresenter);

                // Once the meeting is running, the preview flag is turned off; other statuses
                // leave it as it was.
                if (MeetingStatusEnum == WelriLix.PlainObject.Meeting.MeetingStatus.Running)
                {
                    IsDisplayDebugForeshow = false;                    
                }                 
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected void StartMeetingCommand()
        {
            // The loading overlay is raised before the device tests and StartMeeting run.
            LoadingText = "请稍候...";
            IsShowLoading = true;

            TestPalyVoice(true);  //检测播放设备
            TestMicrophone(true);  //检测录音设备
            StartMeeting();
            SpeakButtonContent = "结束会议";        
        }      

        public override void Cleanup()
        {                     
            base.Cleanup();
            // The guard covers a curtain that was never created or was set to null.
            if (CurtainControlModel != null)
                CurtainControlModel.Cleanup();
        }
    }
}
