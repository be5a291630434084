/*
 * Collects the fields of a new meeting and submits it to MeetingService. The constructor builds
 * the room picker, subscribes room and participant changes to conflict checking, and sets default
 * times. Loaded fills the enum choices and the presenter, then starts LoadTask for sign-in leaders
 * and the video-meeting right. Changes to participants, rooms or times rerun UpdateTimeOutStatus.
 * Schedule validates the subject and time order, builds a ScheduleMeetingInfo through
 * GetScheduleMeetingInfo, sends it on a worker, then shows a hint and closes on success. Virtual
 * hooks let a subclass change the defaults, the request object and the hint texts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using WelriLix.Common;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.Services;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.Meeting.MeetingRoom;
using WelriLix.ViewModels.Meeting.ShowItemControlModel;

namespace WelriLix.ViewModels.Meeting.MeetingSchedule
{
    /// <summary>
    /// 安排会议：主题、时间、会议室、主持人、参会人、签到负责人、提醒与记录权限，
    /// 人员或会议室变化时查冲突，安排时提交到会议服务
    /// </summary>
    public class MeetingScheduleViewModel : CommonModelBase, IGetMeetingScheduleTime, IGetSpareCustomRoom
    {
        #region 属性

        public string Title
        {
            get { return _title; }
            set { Set(() => Title, ref _title, value); }
        }
        private string _title = "安排会议";

        public string Subject
        {
            get { return _subject; }
            set { Set(() => Subject, ref _subject, value); }
        }
        private string _subject;

        /// <summary>
        /// 议题
        /// </summary>
        public string Issue
        {
            get { return _issue; }
            set { Set(() => Issue, ref _issue, value); }
        }
        private string _issue;

        public DateTime StartTime
        {
            get { return _startTime; }
            set { Set(() => StartTime, ref _startTime, value); }
        }
        private DateTime _startTime;

        public DateTime EndTime
        {
            get { return _endTime; }
            set { Set(() => EndTime, ref _endTime, value); }
        }
        private DateTime _endTime;

        /// <summary>
        /// These plain auto-properties are set by binding and read only when GetScheduleMeetingInfo
        /// builds the request; changing them in code does not refresh the view.
        /// </summary>
        public MeetingPreRemindType SelectRemindType { get; set; }

        public MeetingSignType SelectSignType { get; set; }

        public RecordUploadRightType SelectRecordUploadRight { get; set; }

        public RecordDownloadRightType SelectRecordDownloadRight { get; set; }

        public MeetingFromType SelectMeetingFromType
        {
            get { return _selectMeetingFromType; }
            set { Set(() => SelectMeetingFromType, ref _selectMeetingFromType, value); }
        }
        /// <summary>
        /// A new meeting defaults to the offline form.
        /// </summary>
        private MeetingFromType _selectMeetingFromType = MeetingFromType.OfflineMeeting;

        /// <summary>
        /// 是否可以创建视频会议
        /// </summary>
        public bool CanCreateVideo
        {
            get { return _canCreateVideo; }
            set { Set(() => CanCreateVideo, ref _canCreateVideo, value); }
        }
        private bool _canCreateVideo;

        public bool IsCreateWorkTask { get; set; }

        public ObservableCollection<MeetingPreRemindType> RemindTypes { get; } = new ObservableCollection<MeetingPreRemindType>();

        public ObservableCollection<MeetingSignType> SignTypes { get; } = new ObservableCollection<MeetingSignType>();

        public MeetingRoomMultiShowItemModel MeetingRoomItem { get; private set; }

        public CustomRoomShowItemModel CustomRoomItem { get; } = new CustomRoomShowItemModel();

        public UserShowItemModel PresenterItem { get; } = new UserShowItemModel();

        public UserMultiShowItemModel ParticipantItem { get; } = new UserMultiShowItemModel();

        public UserMultiShowItemModel SignInItem { get; } = new UserMultiShowItemModel();

        public MeetingPreFileModel MeetingPreFileModel { get; } = new MeetingPreFileModel();

        public string StatusHint
        {
            get { return _statusHint; }
            set { Set(() => StatusHint, ref _statusHint, value); }
        }
        private string _statusHint;

        public ICommand ScheduleCommand { get; set; }

        public ICommand LoadedCommand { get; set; }

        public ICommand TimeChangedCommand { get; set; }

        #endregion

        public MeetingScheduleViewModel()
        {
            // Both constructor arguments are this view model, which implements
            // IGetMeetingScheduleTime and IGetSpareCustomRoom through GetEndTime and
            // GetSpareCustomRooms.
            MeetingRoomItem = new MeetingRoomMultiShowItemModel(this, this);
            // Only the room and participant pickers are subscribed; presenter and sign-in changes
            // do not trigger a conflict check.
            MeetingRoomItem.ShowItemValueChanged += OnItemValueChanged;
            ParticipantItem.ShowItemValueChanged += OnItemValueChanged;
            // InitTime is virtual and called from the constructor, so an override runs before the
            // derived class's constructor body has run.
            InitTime();
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            ScheduleCommand = new RelayCommand(Schedule);
            LoadedCommand = new RelayCommand(Loaded);
            // A picked start or end time checks the people and rooms against it again
            TimeChangedCommand = new RelayCommand(() => OnItemValueChanged(null));
        }

        public virtual void Loaded()
        {
            MeetingExtension.CtorEnumList(RemindTypes);
            MeetingExtension.CtorEnumList(SignTypes);
            // The presenter is set on the calling thread before the background part starts.
            InitPresenter();
            Task.Factory.StartNew(LoadTask).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    LogHelper.WriteLog("加载会议安排异常", task.Exception);
                }
            });
        }

        /// <summary>
        /// 后台加载（签到负责人、视频会议权限）
        /// </summary>
        protected virtual void LoadTask()
        {
            InitSignIn();
            Json_ResposeResultDefault right = new LiveMettingService().GetMettingRight();
            // Video is allowed only when the result's string form is exactly "1"; a null Result
            // leaves it false.
            CanCreateVideo = right.Result != null && right.Result.ToString() == "1";
            // Runs on the worker thread after CanCreateVideo has been decided.
            InitCreateVideoRightCompleted();
        }

        protected virtual void InitTime()
        {
            DateTime now = DateTime.Now;
            // Defaults to the next full hour with a one-hour length. For example, at 14:20 the
            // meeting runs 15:00 to 16:00; during the 23:00 hour it starts at the next day's
            // midnight.
            StartTime = now.Date.AddHours(now.Hour + 1);
            EndTime = StartTime.AddHours(1);
        }

        protected virtual void InitPresenter()
        {
            PresenterItem.SetValue(MeetingExtension.GetSelfItem());
        }

        protected virtual void InitSignIn()
        {
        }

        protected virtual void InitCreateVideoRightCompleted()
        {
        }

        public void InitParticipant(IEnumerable<PropertyNodeItem> userItems)
        {
            // Null entries are filtered out; a null sequence is passed on to SetValues as null.
            ParticipantItem.SetValues(userItems?.Where(m => m != null));
        }

        public void InitMeetingRoom(MeetingRoomModel model, DateTime? date)
        {
            if (date.HasValue)
            {
                // The length is captured before StartTime changes, so the meeting is moved without
                // being resized. For example, 15:00–16:30 with a date of 09:00 becomes
                // 09:00–10:30.
                TimeSpan length = EndTime - StartTime;
                StartTime = date.Value;
                EndTime = StartTime + length;
            }
            if (model != null)
            {
                // The given room is passed as a one-element sequence; a null model leaves the room
                // selection alone.
                MeetingRoomItem.SetValues(new[] { model });
            }
        }

        public DateTime GetEndTime()
        {
            return EndTime;
        }

        public IEnumerable<MeetingRoomInfoBase> GetSpareCustomRooms()
        {
            // Maps the custom-place picker's spare items to their targets; the room picker reaches
            // this method through IGetSpareCustomRoom.
            return CustomRoomItem.SpareItems.Select(m => CustomRoomItem.GetItemTarget(m));
        }

        private void OnItemValueChanged(IShowItemOperate operate)
        {
            // The argument is ignored, and every participant and room is rechecked each time.
            UpdateTimeOutStatus(ParticipantItem.GetItems(), MeetingRoomItem.GetItems());
        }

        /// <summary>
        /// 查人员与会议室在会议时间内的冲突
        /// </summary>
        protected virtual void UpdateTimeOutStatus(IEnumerable<ItemModel> users, IEnumerable<ItemModel> rooms)
        {
            // Conflicts are checked over the whole span from StartTime to the end time, with null
            // passed as the last argument.
            MeetingExtension.ConflictCheck(StartTime, GetEndTime(), users, rooms, null);
        }

        protected virtual string GetScheduleStatusHint(bool isSuccess)
        {
            return !isSuccess ? "安排会议失败" : "安排会议成功";
        }

        /// <summary>
        /// 是新安排的会议（编辑时为 false）
        /// </summary>
        protected virtual bool IsSchedule => true;

        protected virtual ScheduleMeetingInfo CreateMeetingInfo()
        {
            return new ScheduleMeetingInfo();
        }

        /// <summary>
        /// 填好会议信息
        /// </summary>
        public ScheduleMeetingInfo GetScheduleMeetingInfo()
        {
            ScheduleMeetingInfo info = CreateMeetingInfo();
            info.Subject = Subject;
            info.Topics = Issue;
            // Both times use the same DateTimeUtil.DateFormat2 format.
            info.MeetingStartTime = StartTime.ToString(DateTimeUtil.DateFormat2);
            info.MeetingEndTime = EndTime.ToString(DateTimeUtil.DateFormat2);
            info.MeetingType = SelectMeetingFromType;
            // PlaceList takes the Info of every selected place, whether it is a booked room or a
            // custom place.
            info.PlaceList = MeetingRoomItem.GetValues().Select(m => m.Info).ToList();
            PropertyNodeItem presenter = PresenterItem.GetValue();
            // People are sent as third-party user numbers obtained through
            // UserProxy.GetThirdUserNo; with no presenter picked, Presenter is null.
            info.Presenter = presenter == null ? null : UserProxy.GetThirdUserNo(presenter.GetId());
            info.Members = ParticipantItem.GetValues().Select(m => UserProxy.GetThirdUserNo(m.GetId())).ToList();
            info.SignInLeader = SignInItem.GetValues().Select(m => UserProxy.GetThirdUserNo(m.GetId())).ToList();
            // ToList takes a copy of the files attached at this moment.
            info.BeforeFileFastDfs = MeetingPreFileModel.Files.ToList();
            info.NoticeTime = SelectRemindType;
            info.SignInRule = SelectSignType;
            info.RecordUploadRight = SelectRecordUploadRight;
            info.RecordDownloadRight = SelectRecordDownloadRight;
            info.IsCreatTask = IsCreateWorkTask;
            return info;
        }

        private void Schedule()
        {
            // The subject is checked first. Equal times are rejected too, so 15:00 to 15:00 fails
            // the second check.
            if (string.IsNullOrWhiteSpace(Subject))
            {
                StatusHint = "请输入会议主题";
                return;
            }
            if (StartTime >= EndTime)
            {
                StatusHint = "会议结束时间必须晚于开始时间";
                return;
            }
            // The request is built on the calling thread before the task starts, so the worker
            // never reads the bound properties.
            ScheduleMeetingInfo info = GetScheduleMeetingInfo();
            Task.Factory.StartNew(() => SimpleIoc.Default.GetInstance<MeetingService>().ScheduleMeeting(info))
                .ContinueWith(task =>
                {
                    // The && order reads task.Result only when the task did not fault; success
                    // also needs a non-null response with Status 0.
                    bool isSuccess = !task.IsFaulted && task.Result != null && task.Result.Status == 0;
                    if (task.IsFaulted)
                    {
                        LogHelper.WriteLog("安排会议异常", task.Exception);
                    }
                    // The hint is set from the continuation, while only closing is sent through
                    // the synchronization context; a failure leaves the form open for another try.
                    StatusHint = GetScheduleStatusHint(isSuccess);
                    if (isSuccess)
                    {
                        SyncContextSend(() => CloseAction?.Invoke());
                    }
                });
        }
    }

    /// <summary>
    /// 会前文件
    /// </summary>
    public class MeetingPreFileModel
    {
        public ObservableCollection<MeetingFileInfo> Files { get; } = new ObservableCollection<MeetingFileInfo>();

        /// <summary>
        /// A null sequence is ignored; files are appended without any check for duplicates.
        /// </summary>
        public void AddFileInfo(IEnumerable<MeetingFileInfo> files)
        {
            if (files == null)
            {
                return;
            }
            foreach (var file in files)
            {
                Files.Add(file);
            }
        }
    }
}
