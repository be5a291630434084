/*
 * Lists the meeting rooms that are free on a chosen day and lets a meeting be booked from one of
 * them. LoadRooms runs once at Initialize and again from SelectDateCommand. It queries
 * MeetingService on a worker task for the whole selected day, drops the rooms reported in
 * conflict, and replaces Rooms through SyncContextSend. Schedule, the ISchedule member, hands the
 * picked room a start time on that day. The commands are created in RegisterEvent.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using WelriLix.Common;
using WelriLix.Services;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.Meeting.MeetingRoom;

namespace WelriLix.ViewModels.Meeting
{
    /// <summary>
    /// 空会议室查询：所选日期里未被占用的会议室，可按会议室预定会议
    /// </summary>
    public class FreeMeetingRoomViewModel : CommonModelBase, ISchedule
    {
        public DateTime SelectDate
        {
            get { return _selectDate; }
            set { Set(() => SelectDate, ref _selectDate, value); }
        }
        /// <summary>
        /// Starts at today's midnight, so the first load covers today.
        /// </summary>
        private DateTime _selectDate = DateTime.Today;

        public ObservableCollection<MeetingRoomModel> Rooms { get; } = new ObservableCollection<MeetingRoomModel>();

        public ICommand SelectDateCommand { get; set; }

        public ICommand ScheduleCommand { get; set; }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            SelectDateCommand = new RelayCommand(LoadRooms);
            ScheduleCommand = new RelayCommand<MeetingRoomModel>(Schedule);
        }

        protected override void Initialize()
        {
            base.Initialize();
            LoadRooms();
        }

        private void LoadRooms()
        {
            // The date is read before the task starts, so the worker uses the value current at the
            // time of the request, with the time of day dropped. For example, a value at 15:30
            // becomes midnight of that day.
            DateTime date = SelectDate.Date;
            Task.Factory.StartNew(() =>
            {
                // The window runs from that midnight to the next one.
                var result = SimpleIoc.Default.GetInstance<MeetingService>().GetMeetingRooms(date, date.AddDays(1));
                // A null result or a non-zero Status only shows a hint, and Rooms keeps whatever
                // it showed before.
                if (result == null || result.Status != 0)
                {
                    ShowErrorHint("获取会议室失败");
                    return;
                }
                // A null room list is treated as empty, which clears Rooms; rooms whose
                // GetIsConflict is true are left out.
                var rooms = (result.Result ?? new System.Collections.Generic.List<PlainObject.Meeting.SelectMeetingRoomInfo>())
                    .Where(m => !m.GetIsConflict()).ToList();
                // The bound collection is changed through the synchronization context rather than
                // from the worker thread.
                SyncContextSend(() =>
                {
                    Rooms.Clear();
                    foreach (var room in rooms)
                    {
                        Rooms.Add(new MeetingRoomModel(room));
                    }
                });
            }).ContinueWith(task =>
            {
                // Exceptions thrown inside the task, including from the service, are only logged;
                // no hint is shown for them.
                if (task.IsFaulted)
                {
                    LogHelper.WriteLog("获取会议室异常", task.Exception);
                }
            });
        }

        public void Schedule(MeetingRoomModel model)
        {
            if (model == null)
            {
                return;
            }
            // The start is the selected day at the hour after the current clock hour. For example,
            // at 14:20 it is 15:00 on the selected day; during the 23:00 hour AddHours(24) lands
            // on midnight of the following day.
            model.ScheduleMeeting(SelectDate.Date.AddHours(DateTime.Now.Hour + 1));
        }
    }
}
