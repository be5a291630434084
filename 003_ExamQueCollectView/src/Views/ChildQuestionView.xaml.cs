/*
 * Window for editing child questions. It closes on Cancel or when its ChildQuestionViewModel
 * raises RequestClose. It shows messenger bubble tips meant for the child list in its own
 * BubbleTip.
 */
using System;
using System.Windows;
using ExamQueCollect.Controls;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;

namespace ExamQueCollect.View.Views
{
    /// <summary>
    /// ChildQuestionView.xaml 的交互逻辑（数据上下文：ChildQuestionViewModel，它要求关闭时关闭窗口）
    /// </summary>
    public partial class ChildQuestionView : NormalWindow
    {
        public ChildQuestionView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            Messenger.Default.Register<ShowBubbleTipParam>(this, MessageTokenEnum.ShowBubbleTip, ShowErrorMessage);
            // Unregistering on Closed removes all messenger registrations for this window, so a
            // closed window gets no more tips.
            Closed += (sender, e) => Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// 子题编辑的提示（ChildList）显示在本窗口
        /// </summary>
        private void ShowErrorMessage(ShowBubbleTipParam obj)
        {
            if (obj.ViewControlType != ViewControlType.ChildList)
                return;
            BubbleTip.ShowMessage(obj.Message);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var model = e.NewValue as ChildQuestionViewModel;
            if (model != null)
            {
                // A handler is added each time a new ChildQuestionViewModel instance becomes the
                // data context.
                model.RequestClose += (o, args) => Close();
            }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
