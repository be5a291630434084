/*
 * Code-behind for a group chat window that hands its XAML-named controls to shared chat logic
 * through two interfaces and some extra public properties. Most IChatWindowCommonElement members
 * are implemented explicitly, so they can be reached only through an interface reference, while
 * the group members and the others are public on the window. A context-menu click on a group-share
 * list item is copied into a GroupFileShowInfo and raised through GroupFileMenuMessage with the
 * clicked action, and the file path is copied back afterwards. A grid size handler stops the
 * second row from growing past the space left under the header row.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using WelriLix.DataAccess;
using WelriLix.PlainObject;
using WelriLix.mediators;
using WelriLix.Ui.Controls.WPF.Controls;
using static WelriLix.mvc.ViewModel.GroupFileShareViewModel;

using WelriLix.mvc.core;
namespace WelriLix
{
    /// <summary>
    /// ProjectGroupTalking.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectGroupTalking : Window, IChatWindowGroupCommonElement, core.IChatWindowCommonElement
    {
        public ProjectGroupTalking()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ProjectGroupTalking_Loaded);
        }

        /// <summary>
        /// Runs once the window is loaded; the body is empty, so the subscription made in the
        /// constructor has no effect.
        /// </summary>
        private void ProjectGroupTalking_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region IChatWindowCommonElement接口实现

        /// <summary>
        /// Explicit implementations: these members are visible only when the window is used as
        /// core.IChatWindowCommonElement, and each one returns a named control field.
        /// </summary>
        MenuItem core.IChatWindowCommonElement.SpEnterSendMenuItem
        {
            get { return this.spEnterSendMenuItem; }
        }

        MenuItem core.IChatWindowCommonElement.SpCtrlEnterSendMenuItem
        {
            get { return this.spCtrlEnterSendMenuItem; }
        }

        FontStyleEx core.IChatWindowCommonElement.FontColumn
        {
            get { return this.FontColumn; }
        }

        RichTextBox core.IChatWindowCommonElement.MyMessageBox
        {
            get { return this.MyMessageBox; }
        }

        RichTextBox core.IChatWindowCommonElement.ViewMessgeBox
        {
            get { return this.ViewMessgeBox; }
        }

        Button core.IChatWindowCommonElement.CloseButton
        {
            get { return this.CloseButton; }
        }

        SplitButton core.IChatWindowCommonElement.SpSendMessage
        {
            get { return this.spSendMessage; }
        }

        ImageExt core.IChatWindowCommonElement.Img_Biaoqing
        {
            get { return this.Img_Biaoqing; }
        }

        Button core.IChatWindowCommonElement.Img_SendPic
        {
            get { return this.Img_SendPic; }
        }

        /// <summary>
        /// The interface's ScreenShot returns the Img_ScreenShot field, while the interface's
        /// Img_ScreenShot returns spImg_ScreenShot, so member names and field names do not line up
        /// one to one.
        /// </summary>
        SplitButton core.IChatWindowCommonElement.ScreenShot
        {
            get { return this.Img_ScreenShot; }
        }

        MenuItem core.IChatWindowCommonElement.Img_ScreenShot
        {
            get { return this.spImg_ScreenShot; }
        }

        MenuItem core.IChatWindowCommonElement.Img_HideWin
        {
            get { return this.spImg_HideWin; }
        }
        /// <summary>
        /// Public rather than explicit, and backed by the sbTest field.
        /// </summary>
        public SplitButton SbQuickReply
        {
            get { return this.sbTest; }
        }
        Button core.IChatWindowCommonElement.Img_Font
        {
            get { return this.Img_Font; }
        }

        public FlowDocument ViewMessgeboxFlowDocument
        {
            get { return this.viewMessgebox_fd; }
        }

        public DockPanel SendFileDockPanel
        {
            get { return this.dp_sendFile; }
        }

        public StackPanel SendFileInfoStackPanel
        {
            get { return this.stackPanel_sendFileInfo; }
        }

        public TabControl HistoryTableControl
        {
            get { return this.historyTableControl; }
        }

        public DockPanel MsgTargetInfoStackPanel
        {
            get { return this.stackPanel_megInfo; }
        }

        public Grid ChangeWidthGrid
        {
            get { return this.grid_changeWidth; }
        }
 
        Button core.IChatWindowCommonElement.BtnMessageInfo
        {
            get { return this.btMessageInfo; }
        }

        TabItem core.IChatWindowCommonElement.TbItemHistory
        {
            get { return this.tbItem_History; }
        }

        Navigator core.IChatWindowCommonElement.NavigatorHistoryMeg
        {
            get { return this.navigatorHistoryMeg; }
        }

        RichTextBox core.IChatWindowCommonElement.HistoryMessageBox
        {
            get { return this.historyMessageBox; }
        }
        #endregion

        public Popup PupSearchProgress
        {
            get { return this.pupSearchProgress; }
        }

        public StackPanel PupReturn
        {
            get { return this.pupReturn; }
        }
        public TextBlock TbSearchResult
        {
            get { return this.tbSearchResult; }
        }

        public Button BtReturn
        {
            get { return this.btReturn; }
        }

        /// <summary>
        /// The only property here with a setter; it reassigns the gridRow field and does not put
        /// the new RowDefinition into any Grid.
        /// </summary>
        public RowDefinition GridRow
        {
            get { return this.gridRow; }
            set { this.gridRow = value; }
        }

        public ListView FileSendListView
        {
            get { return this.FileSendList; }
        }

        public Grid GridLoading
        {
            get { return this.LoadingGrid; }
        }

        public Label LabelLoading
        {
            get { return this.LoadingLabel; }
        }

        /// <summary>
        /// Returns the same Img_ScreenShot field as the explicit ScreenShot member, typed here as
        /// Button.
        /// </summary>
        public Button ImgScreenShot
        {
            get { return Img_ScreenShot; }
        }
        public Button ImgShakeWindow
        {
            get { return Img_ShakeWindow; }
        }

        public Button BtnSendFile
        {
            get { return this.btnSendFile; }
        }

        #region IChatWindowGroupCommonElement接口实现

        /// <summary>
        /// 群组文件右键点击事件处理
        /// </summary>
        public event core.GroupFileMenuMessageHandel GroupFileMenuMessage; 

        /// <summary>
        /// Group-interface members are public, so callers can also reach them directly on
        /// ProjectGroupTalking.
        /// </summary>
        public ListView LvGroupUser
        {
            get { return this.listUser; }
        }

        public Label LblGroupCount
        {
            get { return this.tsStatus; }
        }

        public Ui.Controls.WPF.Controls.TextBox.SearchTextBox SearchTextBox
        {
            get { return this.SearchText; }
        }

        public WelriLix.Views.Live.Chat.ChatWinMettingList MettingControl
        {
            get { return this.mettingControl; }
        }

        public Button BtnCreateMetting
        {
            get { return this.btnCreateMetting; }
        }
        public WelriLix.Views.ChatHistory.MessageContextControl MsgContextControl
        {
            get { return this.MessageContextControl; }
        }


        public Button BtnCreatePrjTask
        {
            get { return this.btnCreatePrjTask; }
        }

        /// <summary>
        /// Always returns null, so code using the shared group interface must handle a missing
        /// add-user button for this window.
        /// </summary>
        public Button BtnAddDiscussUser //此方法为了群相关操作类中接口的抽象，兼容
        {
            get { return null; }
        }

        /// <summary>
        /// Click handler for the group-share list's context menu. Tag is the bound list item, and
        /// CommandParameter is the action (open, openDir, download, save). Senders that are
        /// not menu items, or whose Tag is not a FileShareDownloadItemModel, are ignored.
        /// </summary>
        private void MenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }

            FileShareDownloadItemModel fileInfo = mi.Tag as FileShareDownloadItemModel;
            if (fileInfo == null)
            {
                return;
            }

            //通知处理群文件事件
            if (GroupFileMenuMessage != null)
            {
                // Built only when the event has a subscriber; it copies the id, name, path, size
                // and status from the list item, so handlers receive these values rather than the
                // bound model.
                UserGroupTalkingMediator.GroupFileShowInfo info = new UserGroupTalkingMediator.GroupFileShowInfo()
                {
                    FileId = fileInfo.FileId,
                    FileName = fileInfo.FileName,
                    FilePath = fileInfo.FilePath,
                    FileSize = fileInfo.FileSize,
                    Status = fileInfo.Status,
                };
                GroupFileMenuMessage(mi.CommandParameter.ToString(), info);
                // Runs after every subscriber has returned and copies info.FilePath back onto the
                // bound item, so a path held by info after handling stays with the list entry.
                fileInfo.FilePath=info.FilePath;
            }

        }

       
        #endregion

        /// <summary>
        /// Sets the second row's MaxHeight to the grid height minus the first row's MinHeight and a
        /// 10-unit margin. For example, 400 − 60 − 10 = 330, while a grid only 65 high gives −5,
        /// which is clamped to 0. Expects the sender to be a Grid with at least two row
        /// definitions.
        /// </summary>
        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Grid grid=sender as Grid;
            double dHeaderHeight = grid.RowDefinitions[0].MinHeight;
            double dHeight = grid.ActualHeight;
            grid.RowDefinitions[1].MaxHeight = System.Math.Max(0, dHeight - dHeaderHeight-10);

        }
    }
}
