/*
 * Code-behind for the batch multi-question entry view; it only initializes its XAML content and
 * leaves all behavior to the markup and data context.
 */
using ExamQueCollect.Controls;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Model;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;

namespace ExamQueCollect.View.UserControls
{
    /// <summary>
    /// 批量多题录入界面
    /// </summary>
    public partial class ChildListControl
    {
        public ChildListControl()
        {
            InitializeComponent();
        }

    }
}
