/*
 * Wraps a candidate plan task for binding; only the selection flag raises change notification,
 * through ViewModelBase.Set, while ItemData is a plain property.
 */
using GalaSoft.MvvmLight;
using WelriLix.PlainObject.MvcModel.PDCA.Models;

namespace WelriLix.ViewModels.PDCA
{
    /// <summary>
    /// 添加到计划的待选任务（未完成的项目任务）
    /// </summary>
    public class UnfinishedProjectPlan : ViewModelBase
    {
        private bool _isSelect;

        /// <summary>
        /// 任务
        /// </summary>
        public PDCAPlanItemEntity ItemData { get; set; }

        /// <summary>
        /// 是否选择
        /// </summary>
        public bool IsSelect
        {
            get { return _isSelect; }
            set { Set(() => IsSelect, ref _isSelect, value); }
        }
    }
}
