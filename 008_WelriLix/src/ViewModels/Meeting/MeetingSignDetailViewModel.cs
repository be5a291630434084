/*
 * Lists who has signed in to the meeting shown by a MeetingDetailsViewModel, reading that model's
 * MeetingId and Subject. The details model is stored before BaseInitialize runs. Initialize starts
 * LoadSignUsers on a worker task, which queries through GetSignUsers and then replaces SignUsers
 * through SyncContextSend. Faults are only logged.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using WelriLix.Common;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting
{
    /// <summary>
    /// 会议签到详情：已签到的人员及签到时间
    /// </summary>
    public class MeetingSignDetailViewModel : CommonModelBase
    {
        private readonly MeetingDetailsViewModel _meetingModel;

        /// <summary>
        /// Read from the details view model on every get, with no change notification raised here.
        /// </summary>
        public string Subject => _meetingModel.Subject;

        public ObservableCollection<SignInUserInfo> SignUsers { get; } = new ObservableCollection<SignInUserInfo>();

        public MeetingSignDetailViewModel(MeetingDetailsViewModel meetingModel) : base(false)
        {
            _meetingModel = meetingModel;
            BaseInitialize();
        }

        protected override void Initialize()
        {
            base.Initialize();
            Task.Factory.StartNew(LoadSignUsers).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    LogHelper.WriteLog("加载签到人员异常", task.Exception);
                }
            });
        }

        public void LoadSignUsers()
        {
            // ToList runs the query on the worker thread before switching to the UI context.
            var users = _meetingModel.MeetingId.GetSignUsers().ToList();
            SyncContextSend(() =>
            {
                SignUsers.Clear();
                foreach (var user in users)
                {
                    SignUsers.Add(user);
                }
            });
        }
    }
}
