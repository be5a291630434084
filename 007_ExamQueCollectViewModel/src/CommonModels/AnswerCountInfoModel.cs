/*
 * Wraps an option count for display: Count notifies bindings when it changes, and Name is built
 * from Count by the GetName extension each time it is read.
 */
using GalaSoft.MvvmLight;
using ExamQueCollect.ViewModel.CommonModels.Extension;

namespace ExamQueCollect.ViewModel.CommonModels
{
    /// <summary>
    /// 选项的个数，视图展示扩展类
    /// </summary>
    public class AnswerCountInfoModel : ViewModelBase
    {
        private int count;
        /// <summary>
        /// 个数
        /// </summary>
        public int Count
        {
            get
            {
                return count;
            }
            set
            {
                // Only Count is announced here; Name has no change notification of its own and is
                // just recomputed on read.
                Set(() => Count, ref count, value);
            }
        }
        /// <summary>
        /// 显示的名字
        /// </summary>
        public string Name
        {
            get
            {
                return this.GetName();
            }
        }
    }
}
