/*
 * Connects the group file share popup to GroupFileShareViewModel, which holds the file logic,
 * while this class forwards window events to it and supplies message dialogs. The popup key is the
 * target id plus "_FileShare", and the same key is used for the base registration and for
 * PopWindowMangerProxy disposal. Admin rights are read from GroupFactory once, in the constructor,
 * and passed to the view model. Closing the window goes through the view model's Close, which can
 * stop the close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelriLix.mvc.ViewModel;
using WelriLix.proxys;
using WelriLix.mediators;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.Ui.Controls;
using WelriLix.mvc.proxys.GroupInfoDir;

namespace WelriLix.mvc.mediators.chat.Group
{
    /// <summary>
    /// 群文件共享
    /// </summary>
    public class WinGroupFileShareViewMediator : PopUpMangerMediator
    {
        private GroupInfoModelBase groupInfo;
        private string targetId;
        private GroupFileShareView window;
        private GroupFileShareViewModel viewModel;
        public WinGroupFileShareViewMediator(string targetId, GroupFileShareView ui, bool isUserGroup = true)
            : base(GetKey(targetId), ui)
        {
            this.targetId = targetId;
            this.window = ui;
            // Admin status is fixed at construction. A later change to the group's admins is not
            // passed to this view model.
            var isAdmin = GetIsAdmin();

            this.viewModel = new GroupFileShareViewModel(targetId, isAdmin, isUserGroup);
            this.window.DataContext = viewModel;
            this.viewModel.ShowDialogCompleted += ShowDialogCompleted;
        }


        /// <summary>
        /// When isReturn is set, the view model gets true only if the user confirms with OK. A
        /// plain notice always returns true.
        /// </summary>
        private bool ShowDialogCompleted(string message, bool isReturn)
        {
            if (isReturn)
            {
                return ShowDialogResult(message, "提示") == MessageBoxResult.OK;
            }
            this.ShowDialog(message, "提示");
            return true;
        }

        public static string GetKey(string targetId)
        {
            return string.Format("{0}_FileShare", targetId);
        }

        private bool GetIsAdmin()
        {
            groupInfo = GroupFactory.GetGroupModel(targetId);
            return GroupFactory.GetGroupIsAdmin(groupInfo);
        }

        public override void Dispose()
        {
            this.viewModel.Dispose();
            this.window.TxtSearchTextBox.SearchTextChanged -= TxtSearchTextBoxOnSearchTextChanged;
            PopWindowMangerProxy.Instance.Dispose(GetKey(targetId));
            base.Dispose();
        }

        protected override void InitUI()
        {
            base.InitUI();
            GroupInfoModelBase group = GroupFactory.GetGroupModel(targetId);
            if (group != null)
            {
                // The group name is shown only when GroupFactory finds the group. Otherwise the
                // label keeps its default content.
                window.lbnaturalName.Content = group.NodeName;
            }
            this.window.TxtSearchTextBox.SearchTextChanged += TxtSearchTextBoxOnSearchTextChanged;
            this.window.FileListView.MouseDoubleClick += FileListViewOnMouseDoubleClick;
            this.window.BubbleBorder.MouseDown += BubbleBorderOnMouseDown;
            viewModel.Init();
        }
        private void BubbleBorderOnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            viewModel.CloseBubble();
        }
        /// <summary>
        /// 文件或文件夹的选中情况，双击后进行做出处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileListViewOnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to the enclosing ListViewItem. Double-clicks
            // outside every item are ignored.
            ListViewItem listViewItem = VisualUpwardSearch<ListViewItem>(e.OriginalSource as DependencyObject) as ListViewItem;
            if (listViewItem == null)
            {
                return;
            }
            object item = listViewItem.Content;
            viewModel.DoubleListItem(item);
        }
        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);
            return source;
        }
        private void TxtSearchTextBoxOnSearchTextChanged(object sender, RoutedEventArgs e)
        {
            viewModel.SearchTextChanged(this.window.TxtSearchTextBox.Text);
        }

        protected override void WMbtClose_Click(object sender, EventArgs e)
        {
            // The base close runs only when the view model's Close returns true, so the view model
            // can keep the window open.
            if (viewModel.Close())
            {
                base.WMbtClose_Click(sender, e);
            }
        }
    }
}
