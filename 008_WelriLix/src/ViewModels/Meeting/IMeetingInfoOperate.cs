/*
 * Generic callback contract; MeetingInfoModel passes itself as T to its list owner.
 */
namespace WelriLix.ViewModels.Meeting
{
    /// <summary>
    /// 会议列表项的操作（进入会议、查看会议详情），由持有列表的视图模型实现
    /// </summary>
    public interface IMeetingInfoOperate<T>
    {
        void EnterMeeting(T meetingModel);

        void ShowMeetingDetail(T meetingModel);
    }
}
