/*
 * Group shared-file window that styles its file list from the view model once loaded and opens an
 * upload popup on a button click.
 */
using System.Windows;
using System.Windows.Controls;
using WelriLix.mvc.ViewModel;

namespace WelriLix
{
    /// <summary>
    /// 群共享文件视图
    /// </summary>
    public partial class GroupFileShareView : Window
    {
        public GroupFileShareView()
        {
            this.InitializeComponent();
            this.Loaded += GroupFileShareView_Loaded;
        }

        /// <summary>
        /// Reads DataContext on Loaded, so a value set after construction counts; any other
        /// DataContext type leaves the list's style unchanged.
        /// </summary>
        void GroupFileShareView_Loaded(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as GroupFileShareViewModel;
            if (model != null)
            {
                // IsShowUpload picks the group style, otherwise the project style; a missing
                // resource key yields a null Style.
                if (model.IsShowUpload)
                {
                    this.FileListView.Style = Application.Current.Resources["GroupShareFileListViewStyle"] as Style;
                }
                else
                {
                    this.FileListView.Style = Application.Current.Resources["ProjectShareFileListViewStyle"] as Style;
                }             
            }
        }
        private void ShowUploadButton_OnClick(object sender, RoutedEventArgs e)
        {
            ShowUploadPopup.IsOpen = true;
        }
    }
}
