/*
 * Reuses the copy pre-fill to edit an existing meeting. It adds the original start and end times,
 * which are parsed in the constructor, along with the preloaded files and an edit title.
 * IsSchedule returns false. The save payload carries the meeting's id, room number, creator and
 * client, and the meeting id is also passed to the conflict check.
 */
using System;
using System.Collections.Generic;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.ViewModels.Meeting.ShowItemControlModel;
using WelriLix.Services;

namespace WelriLix.ViewModels.Meeting.MeetingSchedule
{
    public class MeetingEditViewModel : MeetingCopyScheduleViewModel
    {
        public MeetingEditViewModel(MeetingInfo meetingInfo) : base(meetingInfo)
        {
            // The meeting's times are set once _meetingInfo is known (the base constructor sets the next hour).
            InitMeetingTime();
        }

        protected override void UpdateTimeOutStatus(IEnumerable<ItemModel> users, IEnumerable<ItemModel> rooms)
        {
            // The check uses the current StartTime and GetEndTime() and passes this meeting's id
            // along with the users and rooms.
            MeetingExtension.ConflictCheck(StartTime, GetEndTime(), users, rooms, _meetingInfo.MeetingId);
        }

        protected override string GetScheduleStatusHint(bool isSuccess)
        {
            // Returns the failure text when isSuccess is false and the success text otherwise.
            return !isSuccess ? "编辑会议失败" : "编辑会议成功";
        }

        protected override bool IsSchedule => false;

        public override void Loaded()
        {
            // Title is set before base.Loaded runs the shared pre-fill.
            Title = "编辑会议";
            base.Loaded();
            InitPreInfo();
        }

        private void InitPreInfo()
        {
            MeetingPreFileModel.AddFileInfo(_meetingInfo.BeforeFileFastDfs);
        }

        protected override ScheduleMeetingInfo CreateMeetingInfo()
        {
            // Only the identity fields are taken from the loaded meeting here.
            var scheduleMeetingInfo = new ScheduleMeetingInfo
                                          {
                                              MeetingId = _meetingInfo.MeetingId,
                                              RoomNo = _meetingInfo.RoomNo,
                                              Creator = _meetingInfo.Creator,
                                              Client = _meetingInfo.Client
                                          };
            return scheduleMeetingInfo;
        }

        private void InitMeetingTime()
        {
            // If a time string does not parse (for example a null or empty string), TryParse
            // leaves the variable at DateTime.MinValue, and that value is assigned without any
            // check.
            DateTime.TryParse(_meetingInfo.MeetingStartTime, out var startTime);
            StartTime = startTime;
            DateTime.TryParse(_meetingInfo.MeetingEndTime, out var endTime);
            EndTime = endTime;
        }
    }
}
