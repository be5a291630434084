namespace WelriLix.Common.Login
{
    /// <summary>
    /// 历史记录缓存数据
    /// </summary>
    public class HistoryListDataHelper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HistoryListDataHelper" /> class.
        /// </summary>
        public HistoryListDataHelper()
        {
        }
    }
}
