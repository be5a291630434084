/*
 * Window for choosing the chapter to move questions to. Tree selections go to the view model's
 * NodeSelectedCommand, and the window closes on Cancel or on RequestClose.
 */
using System;
using System.Windows;
using ExamQueCollect.Controls;
using ExamQueCollect.ViewModel.ViewModels;

namespace ExamQueCollect.View.Views
{
    /// <summary>
    /// MoveChapterView.xaml 的交互逻辑（数据上下文：MoveChapterViewModel，它要求关闭时关闭窗口）
    /// </summary>
    public partial class MoveChapterView : NormalWindow
    {
        public MoveChapterView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var model = e.NewValue as MoveChapterViewModel;
            if (model != null)
            {
                // Only MoveChapterViewModel data contexts are hooked.
                model.RequestClose += (o, args) => Close();
            }
        }

        private void ChapterTree_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var model = DataContext as MoveChapterViewModel;
            if (model != null)
            {
                // Each selection change sends the newly selected tree item, which can be null,
                // straight to Execute without checking CanExecute.
                model.NodeSelectedCommand.Execute(e.NewValue);
            }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
