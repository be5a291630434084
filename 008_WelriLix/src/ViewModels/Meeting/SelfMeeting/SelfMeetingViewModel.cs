/*
 * Hosts the three tabs of the user's own meeting list, each a MeetingDataModel with its own data
 * type, and forwards scheduling, entering and detail requests to MeetingExtension. Tabs load
 * lazily: LoadedCommand loads the first tab, and TabChangedCommand loads the tab at the given
 * index. Each MeetingDataModel ignores repeat loads until its retry. The view model passes itself
 * as the IMeetingInfoOperate for every list, and MeetingDataModel hands it to
 * MeetingExtension.CreateMeetingModel for each item.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using System.Windows.Input;
using WelriLix.Common;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.Services;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.Meeting.MeetingRoom;

namespace WelriLix.ViewModels.Meeting.SelfMeeting
{
    /// <summary>
    /// 我的会议视图模型
    /// </summary>
    public class SelfMeetingViewModel : CommonModelBase, ISchedule, IMeetingInfoOperate<MeetingInfoModel>
    {
        public MeetingDataModel UserModel
        {
            get;
            set;
        }
        public MeetingDataModel CreateModel
        {
            get;
            set;
        }
        public MeetingDataModel SignModel
        {
            get;
            set;
        }

        public ICommand ScheduleCommand { get; set; }
        public ICommand LoadedCommand { get; set; }

        public ICommand TabChangedCommand { get; set; }


        protected override void Initialize()
        {
            base.Initialize();
            // Data types 0, 2 and 3 map to tab indexes 0, 1 and 2 in TabChanged; all three share
            // the same empty hint.
            UserModel = new MeetingDataModel(this, 0, "您近期没有会议哦！");
            CreateModel = new MeetingDataModel(this, 2, "您近期没有会议哦！");
            SignModel = new MeetingDataModel(this, 3, "您近期没有会议哦！");
        }
        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            ScheduleCommand = new RelayCommand(() =>
            {
                // The command schedules with no room model.
                Schedule(null);
            });
            LoadedCommand = new RelayCommand(Loaded);
            TabChangedCommand = new RelayCommand<int>(TabChanged);
        }

        private void TabChanged(int index)
        {
            // Sets this view model's own loading flag, not the tab model's; an index outside 0 to
            // 2 loads nothing.
            IsShowLoading = true;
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
            TabChanged(0);
        }

        public void Schedule(MeetingRoomModel model)
        {
            MeetingExtension.ScheduleMeeting(model);
        }

        public void EnterMeeting(MeetingInfoModel meetingModel)
        {
            MeetingExtension.EnterMeeting(meetingModel, false);
        }

        public void ShowMeetingDetail(MeetingInfoModel meetingModel)
        {
            MeetingExtension.ShowMeetingDetail(meetingModel);
        }
    }
}
