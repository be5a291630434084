/*
 * Upload dialog window; it closes on Cancel or when its DialogUploadViewModel raises RequestClose.
 */
using System;
using System.Windows;
using ExamQueCollect.Controls;
using ExamQueCollect.ViewModel.ViewModels;

namespace ExamQueCollect.View.Views
{
    /// <summary>
    /// DialogUploadView.xaml 的交互逻辑（数据上下文：DialogUploadViewModel，它要求关闭时关闭窗口）
    /// </summary>
    public partial class DialogUploadView : NormalWindow
    {
        public DialogUploadView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var model = e.NewValue as DialogUploadViewModel;
            if (model != null)
            {
                // Hooked whenever the data context changes to a DialogUploadViewModel; data
                // contexts of other types are ignored, and the view model closes the window by
                // raising the event.
                model.RequestClose += (o, args) => Close();
            }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
