/*
 * Backs a meeting list view: StartGetMeetingInfo clears the list, shows a loading state and
 * fetches meetings on a background task, then either hides the loading state or shows an error
 * that RetryCommand can restart. The fetched items are added to MeetingItems through
 * SyncContextSend and each is built with this model passed in. Every popup action sets IsShowPop
 * to false before handing off to MeetingExtension. The _isGetInfo flag is the state shared between
 * the start, the task continuation and retries.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using WelriLix.Common;
using WelriLix.ViewModels.Common;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Common;
using WelriLix.Services;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;

namespace WelriLix.ViewModels.Meeting
{
    public class MainMeetingModel : CommonModelBase, IMeetingInfoOperate<MeetingInfoModel>
    {
        #region field

        MeetingService _meetingService;

        public bool IsShowPop
        {
            get { return _isShowPop; }
            set { Set(() => IsShowPop, ref _isShowPop, value); }
        }

        public int Count
        {
            get { return _count; }
            set { Set(() => Count, ref _count, value); }
        }

        public ObservableCollection<MeetingInfoModel> MeetingItems
        {
            get { return _meetingItems; }
            set { Set(() => MeetingItems, ref _meetingItems, value); }
        }
        ObservableCollection<MeetingInfoModel> _meetingItems = new ObservableCollection<MeetingInfoModel>();

        int _count;
        bool _isShowPop;
        /// <summary>
        /// True from the start of a load until its continuation runs; while set, further
        /// StartGetMeetingInfo and Retry calls return without doing anything.
        /// </summary>
        bool _isGetInfo;

        /// <summary>
        /// Read from MeetingExtension on every get, with no change notification of its own.
        /// </summary>
        public bool CanScheduleMeeting
        {
            get { return MeetingExtension.GetCanScheduleMeeting(); }
        }

        #endregion

        #region command

        public ICommand ScheduleMeetingCommand { get; set; }

        public ICommand ShowSelfMeetingCommand { get; set; }

        public ICommand ShowFreeMeetingRoomCommand { get; set; }

        public ICommand RetryCommand { get; set; }

        #endregion

        #region ctor

        public MainMeetingModel(MeetingService meetingService)
        {
            _meetingService = meetingService;
        }

        #endregion

        #region protected override method

        /// <summary>
        /// Commands are assigned here, not in the constructor, so they stay null until
        /// RegisterEvent has run.
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();

            ScheduleMeetingCommand = new RelayCommand(ScheduleMeeting);
            ShowSelfMeetingCommand = new RelayCommand(OpenSelfMeeting);
            ShowFreeMeetingRoomCommand = new RelayCommand(ShowFreeMeetingRoom);
            RetryCommand = new RelayCommand(Retry);
        }

        #endregion

        /// <summary>
        /// While a load is still in flight, this retry does nothing because of the _isGetInfo
        /// guard.
        /// </summary>
        void Retry()
        {
            StartGetMeetingInfo();
        }

        void ShowFreeMeetingRoom()
        {
            IsShowPop = false;
            MeetingExtension.OpenFreeMeetingRoom();
        }

        void OpenSelfMeeting()
        {
            IsShowPop = false;
            MeetingExtension.OpenSelfMeeting();
        }

        void ScheduleMeeting()
        {
            IsShowPop = false;
            MeetingExtension.ScheduleMeeting();
        }

        public void StartGetMeetingInfo()
        {
            if (_isGetInfo) { return; }

            // The list is cleared on the calling thread, before the background task starts.
            _meetingItems.Clear();

            _isGetInfo = true;
            IsShowLoading = true;
            IsError = false;
            LoadingText = "加载中...";

            Task.Factory.StartNew<bool>(GetMeetingInfo)
                .ContinueWith(task =>
                {
                    _isGetInfo = false;

                    // IsFaulted is checked first so that Result is never read on a faulted task. A
                    // false result logs a null exception.
                    if (task.IsFaulted || !task.Result)
                    {
                        LogHelper.WriteLog("", task.Exception);
                        IsError = true;
                        LoadingText = "加载失败，请点击重试";
                    }
                    else
                    {
                        IsShowLoading = false;
                    }
                });
        }

        /// <summary>
        /// Status 0 counts as success. A null Result or Content still returns true, which leaves an
        /// empty list with the loading state hidden.
        /// </summary>
        bool GetMeetingInfo()
        {
            // This resets Count on the background thread before the request is made.
            Count = 0;

            Json_GetAllMeetingPage meetingResult = _meetingService.GetAllMeetingPage(1, 0, 100);
            if (meetingResult.Status != 0)
            {
                return false;
            }

            if (meetingResult.Result?.Content == null)
            {
                return true;
            }

            SyncContextSend(() =>
            {
                // Count takes TotalElements, which can differ from the number of items added from
                // Content.
                Count = meetingResult.Result.TotalElements;
                foreach (MeetingInfo meetingInfo in meetingResult.Result.Content)
                {
                    // Passing this lets each item reach the EnterMeeting and ShowMeetingDetail
                    // methods below.
                    MeetingInfoModel meetingModel = MeetingExtension.CreateMeetingModel(this, meetingInfo);

                    _meetingItems.Add(meetingModel);
                }
            });

            return true;
        }

        /// <summary>
        /// Implements IMeetingInfoOperate. Like the commands, it closes the popup before
        /// delegating.
        /// </summary>
        public void EnterMeeting(MeetingInfoModel meetingModel)
        {
            IsShowPop = false;
            MeetingExtension.EnterMeeting(meetingModel, false);
        }

        public void ShowMeetingDetail(MeetingInfoModel meetingModel)
        {
            IsShowPop = false;
            MeetingExtension.ShowMeetingDetail(meetingModel);
        }
    }
}
