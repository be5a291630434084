/*
 * Shows one meeting, fixed by MeetingId, with its subject, time, participants and sign-in QR
 * entry. MeetingId is assigned before BaseInitialize, so anything started during initialization
 * can already use it. Load runs LoadInfo on a worker task. LoadInfo fetches the meeting, falls
 * back to a separate member query when the response has no member list, and pushes everything into
 * the bound properties through SyncContextSend. The commands pass enter, edit, copy and
 * sign-detail requests to extension methods, and MeetingSignDetailViewModel reads MeetingId and
 * Subject from this instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using WelriLix.Common;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.Services;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting
{
    /// <summary>
    /// 会议详情：会议信息、参会人、签到二维码，进入、编辑、复制会议及签到详情
    /// </summary>
    public class MeetingDetailsViewModel : CommonModelBase, IGetId
    {
        public string MeetingId { get; }

        public MeetingInfo Info
        {
            get { return _info; }
            set { Set(() => Info, ref _info, value); }
        }
        private MeetingInfo _info;

        public string Subject
        {
            get { return _subject; }
            set { Set(() => Subject, ref _subject, value); }
        }
        private string _subject;

        public string TimeText
        {
            get { return _timeText; }
            set { Set(() => TimeText, ref _timeText, value); }
        }
        private string _timeText;

        public ObservableCollection<MeetingMemberInfo> Members { get; } = new ObservableCollection<MeetingMemberInfo>();

        public ObservableCollection<SigninQRInfo> SigninQRInfos { get; } = new ObservableCollection<SigninQRInfo>();

        public ICommand LoadedCommand { get; set; }

        public ICommand EnterCommand { get; set; }

        public ICommand EditCommand { get; set; }

        public ICommand CopyCommand { get; set; }

        public ICommand SignDetailCommand { get; set; }

        public MeetingDetailsViewModel(string meetingId) : base(false)
        {
            MeetingId = meetingId;
            BaseInitialize();
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            LoadedCommand = new RelayCommand(Load);
            // Enter uses only MeetingId, so it works before the details arrive; Edit and Copy do
            // nothing while Info is still null.
            EnterCommand = new RelayCommand(() => MeetingExtension.EnterMeeting(MeetingId));
            EditCommand = new RelayCommand(() => Info?.EditMeeting());
            CopyCommand = new RelayCommand(() => Info?.CopyMeeting());
            SignDetailCommand = new RelayCommand(() => this.ShowSignDetailView());
        }

        protected override void Initialize()
        {
            base.Initialize();
            Load();
        }

        /// <summary>
        /// 加载会议信息和参会人
        /// </summary>
        public void Load()
        {
            // LoadInfo's boolean result is not looked at here: LoadInfo sets ErrorHint itself on a
            // bad response, and an exception sets it in this continuation after being logged.
            Task.Factory.StartNew(LoadInfo).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    LogHelper.WriteLog("加载会议详情异常", task.Exception);
                    ErrorHint = "加载会议详情失败";
                }
            });
        }

        /// <summary>
        /// 取会议信息（在调用线程上）
        /// </summary>
        public bool LoadInfo()
        {
            var result = SimpleIoc.Default.GetInstance<MeetingService>().GetMeetingInfo(MeetingId, 0);
            // A null result, a non-zero Status or a null Result all give the same hint and return
            // false, leaving the previously shown details untouched.
            if (result == null || result.Status != 0 || result.Result == null)
            {
                ErrorHint = "加载会议详情失败";
                return false;
            }
            MeetingInfo info = result.Result;
            // Uses the response's own Members whenever it is not null, even if it is empty; only a
            // null list triggers the GetMeetingMembers query, whose ToList runs on the worker
            // thread before the switch to the UI context.
            var members = info.Members ?? MeetingId.GetMeetingMembers().ToList();
            SyncContextSend(() =>
            {
                Info = info;
                Subject = info.Subject;
                // Joins the raw start and end strings, for example "09:00" and "10:00" become
                // "09:00 - 10:00".
                TimeText = info.MeetingStartTime + " - " + info.MeetingEndTime;
                Members.Clear();
                foreach (var member in members)
                {
                    Members.Add(member);
                }
                SigninQRInfos.Clear();
                // There is always exactly one QR entry after a successful load, and its content is
                // the meeting id itself.
                SigninQRInfos.Add(new SigninQRInfo { MeetingId = MeetingId, Subject = info.Subject, QRContent = MeetingId });
            });
            return true;
        }

        public string GetId()
        {
            return MeetingId;
        }
    }
}
