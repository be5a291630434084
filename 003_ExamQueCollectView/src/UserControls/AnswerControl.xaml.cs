/*
 * Hosts five answer child controls declared in the XAML. DisponseControl passes the same call on
 * to each of them, so callers need only this one method. The add-blank button forwards to the
 * fill-in-the-blank control, which decides where the separator goes.
 */
using System.Windows;
using System.Windows.Controls;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.View.UserControls.QuestionInput;
using ExamQueCollect.ViewModel.CommonModels;
using GalaSoft.MvvmLight.Messaging;

namespace ExamQueCollect.View.UserControls
{
    public partial class AnswerControl : UserControl
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public AnswerControl()
        {
            InitializeComponent();
        }
        #endregion

        #region 公有方法

        /// <summary>
        /// 取消当前的控件
        /// </summary>
        public void DisponseControl()
        {
            // Each child gets the call in a fixed sequence. Nothing returns a value, so the
            // children do not depend on one another here.
            FillBlankControl.DisponseControl();
            MultiAnswerControl.DisponseControl();
            ShortAnswerControl.DisponseControl();
            SingleAnswerControl.DisponseControl();
            TrueOrFalseAnswerControl.DisponseControl();
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 添加填空的按钮
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // This handler does no work of its own. Where the separator lands and what it looks
            // like are decided inside FillBlankControl.InsertSeparator.
            FillBlankControl.InsertSeparator();
        }

        #endregion
    }
}
