/*
 * Wraps one MeetingInfo as a meeting list row. Its display properties read straight through to
 * Info, and the enter and detail commands call back the owning IMeetingInfoOperate with this row.
 * GetId returns the meeting id for lookups by IGetId.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting
{
    /// <summary>
    /// 会议列表中的一项：进入会议、查看详情转到列表的持有者
    /// </summary>
    public class MeetingInfoModel : CommonModelBase, IGetId
    {
        private readonly IMeetingInfoOperate<MeetingInfoModel> _operate;

        public MeetingInfo Info { get; }

        /// <summary>
        /// These are computed from Info on every read and raise no change notification of their
        /// own; info must not be null, since each of them dereferences it.
        /// </summary>
        public string Subject => Info.Subject;

        public string MeetingStartTime => Info.MeetingStartTime;

        public string MeetingEndTime => Info.MeetingEndTime;

        public string PresenterName => Info.PresenterName;

        public MeetingStatus? Status => Info.Status;

        public MeetingFromType? MeetingType => Info.MeetingType;

        public ICommand EnterCommand { get; set; }

        public ICommand DetailCommand { get; set; }

        public MeetingInfoModel(IMeetingInfoOperate<MeetingInfoModel> operate, MeetingInfo info)
        {
            _operate = operate;
            Info = info;
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // With a null owner, both commands silently do nothing.
            EnterCommand = new RelayCommand(() => _operate?.EnterMeeting(this));
            DetailCommand = new RelayCommand(() => _operate?.ShowMeetingDetail(this));
        }

        public string GetId()
        {
            return Info.MeetingId;
        }
    }
}
