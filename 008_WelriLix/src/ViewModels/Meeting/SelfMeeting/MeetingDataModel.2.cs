/*
 * Loads meetings of one type from MeetingService in the background and fills MeetingItems, setting
 * the loading text, spinner and error flags from the outcome. LoadData starts the work,
 * GetMeetingInfo runs on a worker task and returns a result code, and the continuation turns that
 * code into UI state. The _isLoadData flag lets LoadData run only once until Retry clears it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using WelriLix.Common;
using WelriLix.JsonProxy;
using WelriLix.Options;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.Resources;
using WelriLix.Services;
using WelriLix.Ui.Controls.Theme.Controls;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting.SelfMeeting
{
    public class MeetingDataModel : CommonModelBase
    {
        private ObservableCollection<MeetingInfoModel> _meetingItems = new ObservableCollection<MeetingInfoModel>();
        public ObservableCollection<MeetingInfoModel> MeetingItems
        {
            get { return _meetingItems; }
            set { Set(() => MeetingItems, ref _meetingItems, value); }
        }

        private int _dataType;
        /// <summary>
        /// Set when a load starts and never cleared by a success or a failure; only Retry clears
        /// it, so every later LoadData call returns at once.
        /// </summary>
        private bool _isLoadData;
        private IMeetingInfoOperate<MeetingInfoModel> _operate;
        private string _emptyHintText;
        public ICommand RetryCommand { get; set; }

        /// <summary>
        /// Without the hint text argument, _emptyHintText stays null, so an empty result sets
        /// LoadingText to null.
        /// </summary>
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
                return;
            // The old items are cleared before the request, so a reload never mixes old and new
            // results.
            _meetingItems.Clear();
            LoadingText = "加载中...";
            _isLoadData = true;
            IsShowLoading = true;
            IsError = false;
            Task.Factory.StartNew(GetMeetingInfo).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    LogHelper.WriteLog("", task.Exception);
                    LoadingText = "加载失败，请点击重试";
                    IsError = true;
                    return;
                }
                // The codes come from GetMeetingInfo. 0 means items were added and the spinner is
                // hidden. 1 means nothing came back, so the spinner stays with the empty hint. -1
                // means the service reported a non-zero status.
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


        /// <summary>
        /// Calls GetAllMeetingPage with _dataType, 0 and 100. Returns -1 on a non-zero status and 1
        /// when Content is null or empty. Otherwise it returns 0 after creating one
        /// MeetingInfoModel per entry. A thrown exception faults the task instead and is handled in
        /// LoadData's continuation.
        /// </summary>
        private int GetMeetingInfo()
        {
            var svc = SimpleIoc.Default.GetInstance<MeetingService>();
            var result = svc.GetAllMeetingPage(_dataType, 0, 100);
            if (result.Status != 0)
                return -1;
            if (result.Result?.Content == null || result.Result.Content.Count < 1)
                return 1;
            // Items are added inside SyncContextSend rather than directly on the worker thread
            // that runs this method.
            SyncContextSend(() =>
            {
                foreach (var model in result.Result.Content)
                {
                    var item = MeetingExtension.CreateMeetingModel(_operate, model);
                    _meetingItems.Add(item);
                }
            });
            return 0;
        }
    }
}
