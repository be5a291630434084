using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.MainDiscuss
{
    /// <summary>
    /// 退出讨论组进度提示
    /// </summary>
    public class ExitDiscussHintViewModel : CommonModelBase
    {
        private int _totalCount;
        private int _currentCount;

        /// <summary>
        /// 退出的讨论组总数
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            // Set notifies bindings only when the value differs, so the progress display updates
            // once per change.
            set { Set(() => TotalCount, ref _totalCount, value); }
        }

        /// <summary>
        /// 已退出的讨论组数
        /// </summary>
        public int CurrentCount
        {
            get { return _currentCount; }
            // The bound progress text reads this against TotalCount as groups are left one by one.
            set { Set(() => CurrentCount, ref _currentCount, value); }
        }
    }
}
