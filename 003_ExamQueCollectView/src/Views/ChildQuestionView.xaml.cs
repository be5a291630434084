using System;
using System.Windows;
using ExamQueCollect.Controls;
using ExamQueCollect.ViewModel.ViewModels;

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
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var model = e.NewValue as ChildQuestionViewModel;
            if (model != null)
            {
                model.RequestClose += (o, args) => Close();
            }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
