/*
 * Backs a video meeting that has not started yet, building on the running-meeting view model with
 * a curtain model and a debug preview flag. Initialize creates the curtain after the base setup,
 * and RegisterEvent wires the start command after the base events. SetCurtainInfo copies the
 * current meeting details into a Json_OneMettingInfo and hands it, with the presenter flag, to the
 * curtain. The start command runs the voice and microphone tests, starts the meeting and relabels
 * the speak button.
 */
using GalaSoft.MvvmLight.Command;
using WelriLix.PlainObject.Live;
using WelriLix.PlainObject.Meeting;
using WelriLix.ViewModels.Live;

namespace WelriLix.ViewModels.Meeting.VideoMeeting
{
    /// <summary>
    /// 类功能说明:视频会议未开始ViewModel
    /// </summary>
    public class VideoMeetingNoStartModel : VideoMeetingRunningModel
    {
        #region 字段、属性
        /// <summary>
        /// 字段(调试模式显示数据)
        /// </summary>
        private bool _IsDisplayDebugForeshow;
        /// <summary>
        /// 字段(幕布数据)
        /// </summary>
        private CurtainControlModel _curtainControlModel;
        /// <summary>
        /// 属性(幕布控件数据)
        /// </summary>
        public CurtainControlModel CurtainControlModel
        {
            get
            {
                return _curtainControlModel;
            }
            set
            {
                // MvvmLight's Set stores the value and raises the change notification only when it
                // differs from the current one.
                Set("CurtainControlModel", ref _curtainControlModel, value);
            }
        }
        /// <summary>
        /// 属性(调试模式显示数据)
        /// </summary>
        public bool IsDisplayDebugForeshow
        {
            get { return _IsDisplayDebugForeshow; }
            set
            {
                _IsDisplayDebugForeshow = value;
                // Unlike the curtain setter, this notifies on every assignment, even when the
                // value is unchanged.
                RaisePropertyChanged(() => IsDisplayDebugForeshow);
            }
        }
        #region 命令
        /// <summary>
        /// 开始会议ICommand
        /// </summary>
        public System.Windows.Input.ICommand StartMeetingICommand
        {
            get;
            // Stays null until RegisterEvent assigns it.
            private set;
        }
        #endregion
        #endregion
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public VideoMeetingNoStartModel() { }
        #endregion
        #region 方法
        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Created after the base initialization; SetCurtainInfo dereferences it, so it must
            // not be called before Initialize.
            CurtainControlModel = new CurtainControlModel();
        }
        /// <summary>
        /// 注册订阅消息
        /// </summary>
        protected override void RegisterMessenger()
        {
            //注册父类消费消息
            base.RegisterMessenger();
        }
        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterEvent()
        {
            //绑定父类事件
            base.RegisterEvent();
            //绑定命令委托
            StartMeetingICommand = new RelayCommand(StartMeetingCommand);
        }
        /// <summary>
        /// 设置幕布信息
        /// </summary>
        public void SetCurtainInfo()
        {
            try
            {
                Json_OneMettingInfo json_OneMetting = new Json_OneMettingInfo();
                json_OneMetting.MettingId = _meetingInfo.MeetingId;
                json_OneMetting.Subject = _meetingInfo.Subject;
                json_OneMetting.Status = MeetingStatusEnum;
                json_OneMetting.MettingStartTime = _meetingInfo.MeetingStartTime;
                json_OneMetting.MettingEndTime = _meetingInfo.MeetingEndTime;
                json_OneMetting.Presenter = _meetingInfo.Presenter;
                json_OneMetting.Creator = _meetingInfo.Creator;
                json_OneMetting.RealStartTime = _meetingInfo.RealStartTime;
                // Planned length in minutes as text, e.g. a 10:00 to 11:30 meeting gives "90", and
                // a fractional span such as 90.5 is formatted with the current culture.
                json_OneMetting.MettingExpectedTime = (EndTime - StarTime).TotalMinutes.ToString();
                //初始化幕布信息
                CurtainControlModel.Init(json_OneMetting, IsPresenter);
                // Once the meeting is running, the debug preview is hidden; other statuses leave
                // the flag as it was.
                if (MeetingStatusEnum == MeetingStatus.Running)
                {
                    IsDisplayDebugForeshow = false;
                }
            }
            catch
            {
                throw;
            }
        }
        #region 命令函数
        /// <summary>
        /// 开始会议
        /// </summary>
        protected void StartMeetingCommand()
        {
            // Both tests run before StartMeeting, and the button text changes only after
            // StartMeeting returns.
            TestPalyVoice(true);
            TestMicrophone(true);
            StartMeeting();
            SpeakButtonContent = "结束会议";
        }
        #endregion
        #endregion
    }
}
