/*
 * Shows one ContentAndNavigationViewModel. The constructor binds the window and its content view
 * to it. Closing the window sets IsStop on the selected image, if there is one, before cleaning up
 * the view model.
 */
using System;
using System.Windows;
using SelveVex.Modules.Views.ContentAndNavigation.ViewModel;

namespace SelveVex
{
    /// <summary>
    /// 图片查看窗口：图片区域和操作按钮
    /// </summary>
    public partial class ImageViewWindow : Window
    {
        private readonly ContentAndNavigationViewModel _viewModel;

        public ImageViewWindow(ContentAndNavigationViewModel viewModel)
        {
            // This must run first, because it sets up the window's named elements, including the
            // contentView that the last line uses.
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            contentView.Initialize(viewModel);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (_viewModel.SelectedImage != null)
            {
                _viewModel.SelectedImage.IsStop = true;
            }
            //取消消息注册
            _viewModel.Cleanup();
        }
    }
}
