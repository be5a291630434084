/*
 * Code-behind for a file-sharing window that picks its file list style from the view model once
 * the window loads, and opens an upload popup when asked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using WelriLix.PlainObject;
using WelriLix.utils;
using Microsoft.Win32;
using WelriLix.mvc.Router;
using WelriLix.mvc.ViewModel;
using WelriLix.mvc.EventType;
using WelriLix.FileOpera;
using WelriLix.ThreeTools;
using WelriLix.Services.Port;
using WelriLix.DataAccess;
using WelriLix.Network;
using AlreRa;

namespace WelriLix
{
    /// <summary>
    /// GroupFileShareView.xaml 的交互逻辑
    /// </summary>
    public partial class GroupFileShareView : Window
    {
        public GroupFileShareView()
        {
            this.InitializeComponent();
            // Styling waits for Loaded so that a DataContext set after the constructor is seen;
            // later changes to IsShowUpload do not restyle the list.
            this.Loaded += GroupFileShareView_Loaded;
        }

        private void GroupFileShareView_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as GroupFileShareViewModel;
            // If DataContext is not a GroupFileShareViewModel, the list keeps whatever style the
            // markup gives it.
            if (viewModel != null)
            {
                if (viewModel.IsShowUpload)
                {
                    FileListView.Style = (Style)Application.Current.Resources["GroupShareFileListViewStyle"];
                }
                else
                {
                    FileListView.Style = (Style)Application.Current.Resources["ProjectShareFileListViewStyle"];
                }
            }
        }

        private void ShowUploadButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Only opens the popup; nothing here closes it.
            ShowUploadPopup.IsOpen = true;
        }
    }
}
