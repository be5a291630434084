/*
 * Code-behind for the single question view, which loads its XAML and shows bubble tips sent over
 * the messenger; the batch control handles the same ShowBubbleTip token, and each filters by
 * ViewControlType.
 */
using ExamQueCollect.Common.Log;
using ExamQueCollect.Controls;
using ExamQueCollect.Extension;
using ExamQueCollect.IService;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.ViewModel;
using ExamQueCollect.ViewModel.Common;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace ExamQueCollect.View.UserControls
{
    /// <summary>
    ///     SingleQuestionControl.xaml 的交互逻辑
    /// </summary>
    public partial class SingleQuestionControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SingleQuestionControl( )
        {
            InitializeComponent();

            Messenger.Default.Register<ShowBubbleTipParam>(this, MessageTokenEnum.ShowBubbleTip, ShowErrorMessage);
        }

        /// <summary>
        /// 显示错误提示
        /// </summary>
        /// <param name="obj"></param>
        private void ShowErrorMessage(ShowBubbleTipParam obj)
        {
            // Tips for other views are ignored, and since this view has a single tip, the
            // message's Tag is not checked.
            if (obj.ViewControlType != ViewControlType.QuestionControl)
                return;

            BubbleTip.ShowMessage(obj.Message);
        }


    }
}
