/*
 * Backs the personal meetings page with three meeting lists, one per tab. Each list is a
 * MeetingDataModel built with this view model as its owner, a numeric code and an empty-list hint.
 * The loaded and tab-changed commands turn on the loading indicator and ask the list for the
 * chosen tab to load its data, so the first tab is fetched when the page loads. Schedule,
 * EnterMeeting and ShowMeetingDetail pass the call on to the model they receive.
 */
using WelriLix.ViewModels.Common;
using GalaSoft.MvvmLight.Command;
using WelriLix.ViewModels.Meeting.MeetingRoom;
using WelriLix.ViewModels.Meeting.MeetingUser;
using WelriLix.PlainObject.Request.Meeting;
using WelriLix.PlainObject.Response.Meeting;
using WelriLix.Common;
using WelriLix.proxys;
using WelriLix.ViewModels.Meeting.SelfMeeting;
using System.Windows.Input;

namespace WelriLix.ViewModels.Meeting.SelfMeeting
{
    /// <summary>
    /// 我的会议主界面ViewModel
    /// </summary>
    public class SelfMeetingViewModel : CommonModelBase, ISchedule, IMeetingInfoOperate<MeetingInfoModel>
    {
        /// <summary>
        /// 我参加的数据列表
        /// </summary>
        public MeetingDataModel UserModel { get; set; }

        /// <summary>
        /// 我创建的数据列表
        /// </summary>
        public MeetingDataModel CreateModel { get; set; }

        /// <summary>
        /// 签到过的会议数据列表
        /// </summary>
        public MeetingDataModel SignModel { get; set; }

        /// <summary>
        /// 约会议命令
        /// </summary>
        public ICommand ScheduleCommand { get; set; }

        /// <summary>
        /// 页面加载命令
        /// </summary>
        public ICommand LoadedCommand { get; set; }

        /// <summary>
        /// 参会、创建、签到
        /// </summary>
        public ICommand TabChangedCommand { get; set; }

        protected override void Initialize()
        {
            base.Initialize();

            // The numeric code is passed as given. It differs from the tab index for the created
            // and signed lists: tab 1 uses 2 and tab 2 uses 3.
            UserModel = new MeetingDataModel(this, 0, "您近期没有会议哦！");
            CreateModel = new MeetingDataModel(this, 2, "您近期没有会议哦！");
            SignModel = new MeetingDataModel(this, 3, "您近期没有会议哦！");

        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // Scheduling from this command passes no room model.
            ScheduleCommand = new RelayCommand(() => Schedule(null));
            LoadedCommand = new RelayCommand(Loaded);
            TabChangedCommand = new RelayCommand<int>(TabChanged);
        }

        private void TabChanged(int index)
        {
            // The loading flag is set here and never cleared in this class, even for an unknown
            // index where nothing loads.
            IsShowLoading = true;
            // Following the property comments, index 0 is the attended list, 1 the created list
            // and 2 the signed-in list.
            switch (index)
            {
                case 0:
                    UserModel.LoadData();
                    break;
                case 1:
                    CreateModel.LoadData();
                    break;
                case 2:
                    SignModel.LoadData();
                    break;
                default:
                    break;
            }
        }

        private void Loaded()
        {
            // Only the first tab is loaded with the page; the others load when they are selected.
            TabChanged(0);
        }

        public void Schedule(MeetingRoomModel model)
        {
            // Scheduling is handed to the room model with no further argument.
            model.ScheduleMeeting(null);
        }

        public void EnterMeeting(MeetingInfoModel meetingModel)
        {
            // Passes false to EnterMeeting; what the flag means is decided inside
            // MeetingInfoModel.
            meetingModel.EnterMeeting(false);
        }

        public void ShowMeetingDetail(MeetingInfoModel meetingModel)
        {
            meetingModel.ShowMeetingDetail();
        }
    }
}
