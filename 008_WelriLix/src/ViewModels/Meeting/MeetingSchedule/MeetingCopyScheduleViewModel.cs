/*
 * Prefills the meeting-scheduling form from an existing MeetingInfo so a new meeting can be
 * scheduled as a copy. The constructor keeps the source meeting. Loaded copies rooms,
 * participants, subject, topics and optional settings into the inherited properties, then calls
 * the base Loaded. The overridden hooks fill the presenter, sign-in leaders and meeting type from
 * the same source.
 */
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.ViewModels.Meeting.MeetingRoom;
using WelriLix.proxys;
using System.Linq;
using WelriLix.PlainObject.Meeting;
namespace WelriLix.ViewModels.Meeting.MeetingSchedule
{
    public class MeetingCopyScheduleViewModel:MeetingScheduleViewModel
    {
        protected MeetingInfo _meetingInfo;

        public MeetingCopyScheduleViewModel(MeetingInfo meetingInfo)
        {
            _meetingInfo = meetingInfo;
        }
        public override void Loaded()
        {
            InitMeetingRoom();
            InitParticipant();
            Subject = _meetingInfo.Subject;
            Issue = _meetingInfo.Topics;
            // Each nullable setting overwrites the inherited selection only when present; a null
            // leaves the base default in place.
            if(_meetingInfo.NoticeTime.HasValue)
            {
                SelectRemindType = _meetingInfo.NoticeTime.Value;
            }
            if (_meetingInfo.SignInRule.HasValue)
            {
                SelectSignType = _meetingInfo.SignInRule.Value;
            }
            if(_meetingInfo.RecordUploadRight.HasValue)
            {
                SelectRecordUploadRight = _meetingInfo.RecordUploadRight.Value;
            }
            if (_meetingInfo.RecordDownloadRight.HasValue)
            {
                SelectRecordDownloadRight = _meetingInfo.RecordDownloadRight.Value;
            }
            IsCreateWorkTask = _meetingInfo.GetIsCreateTask();
            // Runs last, after every copied value is assigned.
            base.Loaded();
        }

        private void InitParticipant()
        {
            InitParticipant(_meetingInfo.Members.Select(m => m.GetId()));
        }

        private void InitMeetingRoom()
        {
            // A null PlaceList is passed on as null, not as an empty sequence.
            var roomList = _meetingInfo.PlaceList == null ? null :
                _meetingInfo.PlaceList.Select(m =>new MeetingRoomModel(m.ConvertRoomInfo()));

            MeetingRoomItem.SetValues(roomList);
        }
        protected override void InitPresenter()
        {
            var presenter = OrganizationDataProxy.GetThirdUser(_meetingInfo.Presenter);
            PresenterItem.SetValue(presenter);
        }

        protected override void InitSignIn()
        {
            // A null or empty leader list leaves SignInItem unchanged.
            if (_meetingInfo.SignInLeader == null || !_meetingInfo.SignInLeader.Any())
            {
                return;
            }
            var signUsers = _meetingInfo.SignInLeader.Select(m => OrganizationDataProxy.GetThirdUser(m.GetId()));
            SignInItem.SetValues(signUsers);
        }

        protected override void InitCreateVideoRightCompleted()
        {
            base.InitCreateVideoRightCompleted();
            // Applied after the base step completes; a source without a meeting type falls back to
            // Multimedia.
            SelectMeetingFromType = _meetingInfo.MeetingType??MeetingFromType.Multimedia;
        }
    }
}
