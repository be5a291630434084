/*
 * Loads one page of meetings of a given type on a worker thread and exposes them as an observable
 * list with loading, empty and error states for the view. LoadData skips the load if one has
 * already started, clears the list and shows the loading text, then runs GetMeetingInfo in the
 * background. The continuation maps its result to a UI state: 0 means items were loaded, 1 means
 * the list is empty, and -1 means the service reported an error. Items are added inside
 * SyncContextSend, so the bound collection only changes on the synchronization context.
 * RetryCommand clears the guard so a failed tab can load again.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WelriLix.Common;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting.SelfMeeting
{
    public class MeetingDataModel : CommonModelBase
    {
        /// <summary>
        /// Meeting category passed to GetAllMeetingPage; SelfMeetingViewModel creates models with
        /// 0, 2 and 3.
        /// </summary>
        private int _dataType;
        /// <summary>
        /// Set when a load starts and not cleared when it finishes, so repeat LoadData calls, such
        /// as switching back to a tab, do nothing until Retry resets it.
        /// </summary>
        private bool _isLoadData;
        private IMeetingInfoOperate<MeetingInfoModel> _operate;
        private string _emptyHintText;

        public ObservableCollection<MeetingInfoModel> MeetingItems
        {
            get { return _meetingItems; }
            set { Set(() => MeetingItems, ref _meetingItems, value); }
        }

        public ICommand RetryCommand { get; set; }

        private ObservableCollection<MeetingInfoModel> _meetingItems = new ObservableCollection<MeetingInfoModel>();

        public MeetingDataModel(IMeetingInfoOperate<MeetingInfoModel> opearte, int dataType)
        {
            _dataType = dataType;
            _operate = opearte;
        }
        public MeetingDataModel(IMeetingInfoOperate<MeetingInfoModel> opearte, int dataType, string emptyHintText)
        {
            _dataType = dataType;
            _operate = opearte;
            _emptyHintText = emptyHintText;
        }
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            RetryCommand = new RelayCommand(Retry);
        }

        private void Retry()
        {
            _isLoadData = false;
            LoadData();
        }

        public void LoadData()
        {
            if (_isLoadData)
            {
                return;
            }
            // Cleared before the worker starts, so a retry never appends to items from an earlier
            // load.
            _meetingItems.Clear();
            LoadingText = "加载中...";
            _isLoadData = true;
            IsShowLoading = true;
            IsError = false;
            Task.Factory.StartNew<int>(GetMeetingInfo).ContinueWith((task) =>
            {
                // A fault, such as the service call throwing, shows the retry text and sets
                // IsError but leaves IsShowLoading on.
                if (task.IsFaulted)
                {
                    LogHelper.WriteLog("", task.Exception);
                    LoadingText = "加载失败，请点击重试";
                    IsError = true;
                    return;
                }
                // Result 1 also leaves IsShowLoading on and replaces the loading text with the
                // empty hint; only 0 hides it.
                switch (task.Result)
                {
                    case 0:
                        IsShowLoading = false;
                        break;
                    case 1:
                        LoadingText = _emptyHintText;
                        break;
                    case -1:
                        LoadingText = "加载失败，请点击重试";
                        IsError = true;
                        break;
                }
            });
        }

        private int GetMeetingInfo()
        {
            var service = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<WelriLix.Services.MeetingService>();

            // Asks for page 0 with a page size of 100; no later page is requested.
            var result = service.GetAllMeetingPage(_dataType, 0, 100);
            if (result.Status != 0)
            {
                return -1;
            }
            if (result.Result?.Content == null || result.Result.Content.Count < 1)
            {
                return 1;
            }
            SyncContextSend(() =>
            {
                foreach (var item in result.Result.Content)
                {
                    var model = MeetingExtension.CreateMeetingModel(_operate, item);
                    _meetingItems.Add(model);
                }
            });
            return 0;
        }
    }
}
