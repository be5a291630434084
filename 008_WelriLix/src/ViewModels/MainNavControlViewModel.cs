/*
 * Holds the width of the main window's navigation tab items as a bindable property, raising change
 * notification through Set only when the value actually differs.
 */
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels
{
    /// <summary>
    /// 主窗口导航（会话、机构、群组三个页签）
    /// </summary>
    public class MainNavControlViewModel : CommonModelBase
    {
        private double _tableItemWidth;

        /// <summary>
        /// 页签宽度
        /// </summary>
        public double TableItemWidth
        {
            get { return _tableItemWidth; }
            set { Set(() => TableItemWidth, ref _tableItemWidth, value); }
        }
    }
}
