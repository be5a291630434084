/*
 * Pre-fills the schedule form from an existing MeetingInfo so that its settings can be reused for
 * a new meeting. Loaded copies the subject, topics, rooms and each optional setting before handing
 * over to the base flow, and the overrides below supply the presenter, sign-in leaders and meeting
 * type when the base class asks for them. LoadTask also fetches the meeting's members and passes
 * the built participant items through SyncContextSend. The _meetingInfo given to the constructor
 * is read throughout, and its Members list is replaced.
 */
using System.Collections.Generic;
using System.Linq;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.ViewModels.Meeting.MeetingRoom;
using WelriLix.ViewModels.Meeting.ShowItemControlModel;

namespace WelriLix.ViewModels.Meeting.MeetingSchedule
{
    public class MeetingCopyScheduleViewModel : MeetingScheduleViewModel
    {
        protected MeetingInfo _meetingInfo;

        public MeetingCopyScheduleViewModel(MeetingInfo meetingInfo)
        {
            _meetingInfo = meetingInfo;
        }

        public override void Loaded()
        {
            InitMeetingRoom();
            Subject = _meetingInfo.Subject;
            Issue = _meetingInfo.Topics;
            // Each nullable setting is copied only when it has a value; otherwise the view model
            // keeps whatever value it already holds.
            if (_meetingInfo.NoticeTime.HasValue)
            {
                SelectRemindType = _meetingInfo.NoticeTime.Value;
            }

            if (_meetingInfo.SignInRule.HasValue)
            {
                SelectSignType = _meetingInfo.SignInRule.Value;
            }

            if (_meetingInfo.RecordUploadRight.HasValue)
            {
                SelectRecordUploadRight = _meetingInfo.RecordUploadRight.Value;
            }

            if (_meetingInfo.RecordDownloadRight.HasValue)
            {
                SelectRecordDownloadRight = _meetingInfo.RecordDownloadRight.Value;
            }

            IsCreateWorkTask = _meetingInfo.GetIsCreateTask();

            base.Loaded();
        }

        protected override void LoadTask()
        {
            base.LoadTask();
            InitParticipant();
        }

        private void InitParticipant()
        {
            // Writes the fetched members back onto _meetingInfo, so the caller's MeetingInfo
            // object is changed as well.
            _meetingInfo.Members = _meetingInfo.MeetingId.GetMeetingMembers().ToList();
            var userItems = new List<PropertyNodeItem>();
            foreach (var m in _meetingInfo.Members)
            {
                userItems.Add(m.CreateNodeItem());
            }

            // Only the call that fills the participant control goes through SyncContextSend; the
            // node items are built before it.
            SyncContextSend(() =>
            {
                InitParticipant(userItems);
            });
        }

        private void InitMeetingRoom()
        {
            // If PlaceList is null, list is null and that null is what SetValues receives.
            var list = _meetingInfo.PlaceList?.Select(m => new MeetingRoomModel(m.ConvertRoomInfo()));
            MeetingRoomItem.SetValues(list);
        }

        protected override void InitPresenter()
        {
            var presenter = OrganizationDataProxy.GetThirdUser(_meetingInfo.Presenter);
            PresenterItem.SetValue(presenter);
        }

        protected override void InitSignIn()
        {
            // A null or empty leader list returns early and leaves SignInItem unchanged.
            if (_meetingInfo.SignInLeader == null || !_meetingInfo.SignInLeader.Any()) return;

            var signItems = _meetingInfo.SignInLeader.Select(m => m.CreateNodeItem());
            SignInItem.SetValues(signItems);
        }

        protected override void InitCreateVideoRightCompleted()
        {
            base.InitCreateVideoRightCompleted();
            // A meeting with no type falls back to the video meeting.
            SelectMeetingFromType = _meetingInfo.MeetingType ?? MeetingFromType.VideoMeeging;
        }
    }
}
