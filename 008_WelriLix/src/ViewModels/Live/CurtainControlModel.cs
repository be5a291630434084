using GalaSoft.MvvmLight;
using WelriLix.Common.Extend;
using WelriLix.PlainObject.Live;
using WelriLix.PlainObject.Meeting;
using WelriLix.proxys;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Live
{
    /// <summary>
    /// 会议幕布：会议开始前（及结束后）显示的会议信息
    /// </summary>
    public class CurtainControlModel : CommonModelBase
    {
        private CurtainMettingInfo _metting;
        private bool _isPresenter;

        /// <summary>
        /// 幕布上显示的会议
        /// </summary>
        public CurtainMettingInfo Metting
        {
            get { return _metting; }
            set { Set(() => Metting, ref _metting, value); }
        }

        /// <summary>
        /// 当前用户是否主持人（主持人看到开始会议的按钮）
        /// </summary>
        public bool IsPresenter
        {
            get { return _isPresenter; }
            set { Set(() => IsPresenter, ref _isPresenter, value); }
        }

        public void Init(Json_OneMettingInfo mettingInfo, bool isPresenter)
        {
            IsPresenter = isPresenter;
            if (mettingInfo == null)
            {
                return;
            }
            Metting = new CurtainMettingInfo
            {
                MettingId = mettingInfo.MettingId,
                Subject = mettingInfo.Subject,
                MettingStartTime = mettingInfo.MettingStartTime,
                MettingEndTime = mettingInfo.MettingEndTime,
                MettingExpectedTime = mettingInfo.MettingExpectedTime,
                PresenterName = UserProxy.Instance.GetUserName(mettingInfo.Presenter),
                Status = mettingInfo.Status
            };
        }

        public void SetPresenter(bool isPresenter)
        {
            IsPresenter = isPresenter;
        }

        /// <summary>
        /// 会议状态变化（开始、结束）
        /// </summary>
        public void MettingLiveStatusChanged(MeetingStatus status)
        {
            if (Metting != null)
            {
                Metting.Status = status;
            }
        }
    }

    /// <summary>
    /// 幕布上显示的会议信息
    /// </summary>
    public class CurtainMettingInfo : ObservableObject
    {
        private string _presenterName;
        private MeetingStatus _status;

        public string MettingId { get; set; }

        public string Subject { get; set; }

        public string MettingStartTime { get; set; }

        public string MettingEndTime { get; set; }

        public string MettingExpectedTime { get; set; }

        public string PresenterName
        {
            get { return _presenterName; }
            set { Set(() => PresenterName, ref _presenterName, value); }
        }

        public MeetingStatus Status
        {
            get { return _status; }
            set { Set(() => Status, ref _status, value); RaisePropertyChanged(() => StatusText); }
        }

        /// <summary>
        /// 会议状态文字（幕布上显示）
        /// </summary>
        public string StatusText => Status.GetDescription();
    }
}
