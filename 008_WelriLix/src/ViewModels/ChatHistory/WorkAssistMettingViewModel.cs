using GalaSoft.MvvmLight;
using WelriLix.Common.Extend;
using WelriLix.PlainObject.Live;
using WelriLix.PlainObject.Meeting;

namespace WelriLix.ViewModels.ChatHistory
{
    /// <summary>
    /// 工作视频（直播会议）列表的一项
    /// </summary>
    public class WorkAssistMettingViewModel : ViewModelBase
    {
        private string _subject;
        private string _presenterName;
        private string _expectedStartTime;
        private string _mettingExpectedTime;
        private MeetingStatus? _status;
        private string _statusName;
        private bool _isRunning;

        public WorkAssistMettingViewModel(Json_OneMettingInfo metting)
        {
            Metting = metting;
            Subject = metting.Subject;
            ExpectedStartTime = metting.MettingStartTime;
            MettingExpectedTime = metting.MettingExpectedTime;
            Status = metting.Status;
            Init();
        }

        /// <summary>
        /// 会议信息
        /// </summary>
        public Json_OneMettingInfo Metting { get; private set; }

        public string Subject
        {
            get { return _subject; }
            set { Set(() => Subject, ref _subject, value); }
        }

        /// <summary>
        /// 主讲人
        /// </summary>
        public string PresenterName
        {
            get { return _presenterName; }
            set { Set(() => PresenterName, ref _presenterName, value); }
        }

        /// <summary>
        /// 预计开始时间
        /// </summary>
        public string ExpectedStartTime
        {
            get { return _expectedStartTime; }
            set { Set(() => ExpectedStartTime, ref _expectedStartTime, value); }
        }

        /// <summary>
        /// 预计时长
        /// </summary>
        public string MettingExpectedTime
        {
            get { return _mettingExpectedTime; }
            set { Set(() => MettingExpectedTime, ref _mettingExpectedTime, value); }
        }

        public MeetingStatus? Status
        {
            get { return _status; }
            set { Set(() => Status, ref _status, value); }
        }

        /// <summary>
        /// 状态名称
        /// </summary>
        public string StatusName
        {
            get { return _statusName; }
            set { Set(() => StatusName, ref _statusName, value); }
        }

        /// <summary>
        /// 正在直播
        /// </summary>
        public bool IsRunning
        {
            get { return _isRunning; }
            set { Set(() => IsRunning, ref _isRunning, value); }
        }

        /// <summary>
        /// 按当前状态刷新显示
        /// </summary>
        public void Init()
        {
            if (Status.HasValue)
            {
                Metting.Status = Status.Value;
            }
            StatusName = Status.HasValue ? Status.Value.GetDescription() : string.Empty;
            IsRunning = Status == MeetingStatus.Running;
        }
    }
}
