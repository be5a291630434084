/*
 * Provides a group chat window that hands its XAML-declared controls to shared chat code through
 * IChatWindowCommonElement and IChatWindowGroupCommonElement, so that code works with the controls
 * without knowing the generated field names. Most members only return one of these generated
 * fields. Two handlers carry logic. A file-share menu click copies the clicked download item into
 * a GroupFileShowInfo, raises GroupFileMenuMessage and copies the file path back to the item. A
 * grid size change caps the height of the grid's second row.
 */
using agsXMPP;
using WelriLix.common;
using WelriLix.core;
using WelriLix.Model;
using WelriLix.PlainObject;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using agsXMPP.protocol.client;
using WelriLix.util;
using WelriLix.util.Business;
using WelriLix.Ui.Controls.WPF.Controls.ImageInfo;
using agsXMPP.protocol.extensions.filetransfer;
using WelriLix.Ui.Controls.WPF.ImageInfo;
using WelriLix.Ui.Controls.WPF.Controls;
using System.Windows.Threading;
using WelriLix.mediators;
using WelriLix.Model.FileDownload;
using WelriLix.mvc.ViewModel;
using WelriLix.mvc.core;
using WelriLix.Enum;
using WelriLix.mvc.Events;
using WelriLix.Views.ChatHistory;
using WelriLix.Views.Controls;



namespace WelriLix
{
    /// <summary>
    /// Interaction logic for ProjectGroupTalking.xaml
    /// </summary>
    public partial class ProjectGroupTalking : Window, IChatWindowGroupCommonElement, IChatWindowCommonElement
    {
        #region Constructor
        /// <summary>
        /// InitializeComponent builds the XAML tree and assigns the named fields that the
        /// properties below return, so no property gives a usable control before it has run.
        /// </summary>
        public ProjectGroupTalking()
        {
            InitializeComponent();

            this.Loaded += ProjectGroupTalking_Loaded;

        }

        /// <summary>
        /// Subscribed in the constructor, but it does nothing when the window loads.
        /// </summary>
        private void ProjectGroupTalking_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {

        }
        #endregion



        /// <summary>
        /// Exposes the element named MessageContextControl under a different property name, because
        /// the generated field already uses that name.
        /// </summary>
        public WelriLix.Views.ChatHistory.MessageContextControl MsgContextControl
        {
            get
            {
                return this.MessageContextControl;
            }
        }

        #region IChatWindowCommonElement 成员

        /// <summary>
        /// These explicit interface implementations can be reached only through an
        /// IChatWindowCommonElement reference, not through a ProjectGroupTalking variable.
        /// </summary>
        MenuItem IChatWindowCommonElement.SpEnterSendMenuItem
        {
            get { return spEnterSendMenuItem; }
        }

        MenuItem IChatWindowCommonElement.SpCtrlEnterSendMenuItem
        {
            get { return spCtrlEnterSendMenuItem; }
        }


        FontStyleEx IChatWindowCommonElement.FontColumn
        {
            get { return FontColumn; }
        }

        RichTextBox IChatWindowCommonElement.MyMessageBox
        {
            get { return this.MyMessageBox; }
        }

        RichTextBox IChatWindowCommonElement.ViewMessgeBox
        {
            get { return this.ViewMessgeBox; }
        }

        Button IChatWindowCommonElement.CloseButton
        {
            get { return this.CloseButton; }
        }

        SplitButton IChatWindowCommonElement.SpSendMessage
        {
            get { return this.spSendMessage; }
        }

        ImageExt IChatWindowCommonElement.Img_Biaoqing
        {
            get { return Img_Biaoqing; }
        }

        Button IChatWindowCommonElement.Img_SendPic
        {
            get { return this.Img_SendPic; }
        }

        /// <summary>
        /// The names cross over here: the interface's ScreenShot returns the Img_ScreenShot split
        /// button, while its Img_ScreenShot property below returns the spImg_ScreenShot menu item,
        /// so choose by type rather than by name.
        /// </summary>
        SplitButton IChatWindowCommonElement.ScreenShot
        {
            get { return Img_ScreenShot; }
        }

        MenuItem IChatWindowCommonElement.Img_ScreenShot
        {
            get { return spImg_ScreenShot; }
        }

        MenuItem IChatWindowCommonElement.Img_HideWin
        {
            get { return spImg_HideWin; }
        }

        /// <summary>
        /// Unlike its neighbours this member is public, so it can be called directly on the window;
        /// it returns the element named sbTest.
        /// </summary>
        public SplitButton SbQuickReply
        {
            get { return this.sbTest; }
        }

        Button IChatWindowCommonElement.Img_Font
        {
            get { return Img_Font; }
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

        /// <summary>
        /// 改变宽度样式的GRID
        /// </summary>
        public Grid ChangeWidthGrid
        {
            get { return this.grid_changeWidth; }
        }

        Button IChatWindowCommonElement.BtnMessageInfo
        {
            get { return this.btMessageInfo; }
        }

        Navigator IChatWindowCommonElement.NavigatorHistoryMeg
        {
            get { return this.navigatorHistoryMeg; }
        }

        RichTextBox IChatWindowCommonElement.HistoryMessageBox
        {
            get
            {
                return this.historyMessageBox;
            }
        }
        #endregion

        #region IChatWindowGroupCommonElement 成员
        /// <summary>
        /// 搜索进度条弹出控件
        /// </summary>
        public Popup PupSearchProgress
        {
            get { return this.pupSearchProgress; }
        }

        /// <summary>
        /// 搜索cat返回按钮
        /// </summary>
        public StackPanel PupReturn
        {
            get { return this.pupReturn; }
        }

        /// <summary>
        /// 搜索历史文字结果显示文本框
        /// </summary>
        public TextBlock TbSearchResult
        {
            get { return this.tbSearchResult; }
        }

        /// <summary>
        /// 搜索cat返回按钮
        /// </summary>
        public Button BtReturn
        {
            get { return this.btReturn; }
        }

        /// <summary>
        /// 历史记录搜索栏定义
        /// </summary>
        public RowDefinition GridRow
        {
            get { return this.gridRow; }
            // Replacing this field changes only the reference this property returns; it does not
            // add or remove a row in any Grid's RowDefinitions.
            set { this.gridRow = value; }
        }
        /// <summary>
        /// 操作面板中的发送文件列表。
        /// </summary>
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
        /// This is the same Img_ScreenShot element that the interface's ScreenShot property returns
        /// as a SplitButton, typed here as a Button.
        /// </summary>
        public Button ImgScreenShot
        {
            get
            {
                return Img_ScreenShot;
            }
        }

        public Button ImgShakeWindow
        {
            get
            {
                return Img_ShakeWindow;
            }
        }

        public Button BtnSendFile
        {
            get
            {
                return this.btnSendFile;
            }
        }

        public Button BtnAddDiscussUser
        {
            get
            {
                // Shared code that reads this button receives null, so every use of it needs a
                // null check.
                return null;
            }
        }

        /// <summary>
        /// Handles a file-share context menu click. The item's Tag carries the
        /// FileShareDownloadItemModel, and the string form of its CommandParameter tells
        /// GroupFileMenuMessage subscribers which action was chosen.
        /// </summary>
        private void MenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;

            // Returns without effect when the sender is not a MenuItem or its Tag is not a
            // download item, so other menus can share this handler.
            if (menuItem == null)
            {
                return;
            }

            GroupFileShareViewModel.FileShareDownloadItemModel DownloadItem = menuItem.Tag as WelriLix.mvc.ViewModel.GroupFileShareViewModel.FileShareDownloadItemModel;

            if (DownloadItem == null)
            {
                return;
            }

            // With no subscriber nothing happens, and the path copy-back below is skipped as well.
            if (GroupFileMenuMessage != null)
            {
                // Handlers receive this separate object, not the view-model item, and only
                // FilePath is read back afterwards, so changes they make to other fields never
                // reach the item.
                UserGroupTalkingMediator.GroupFileShowInfo fileinfo = new UserGroupTalkingMediator.GroupFileShowInfo
                {
                    FileId = DownloadItem.FileId,
                    FileName = DownloadItem.FileName,
                    FilePath = DownloadItem.FilePath,
                    FileSize = DownloadItem.FileSize,
                    Status = DownloadItem.Status
                };

                // CommandParameter must not be null here, because ToString is called on it
                // directly.
                GroupFileMenuMessage(menuItem.CommandParameter.ToString(), fileinfo);

                // Runs after all handlers have returned, so a path that a handler set or changed
                // is stored on the bound download item.
                DownloadItem.FilePath = fileinfo.FilePath;
            }
        }

        #endregion

        /// <summary>
        /// Raised only from MenuItem_OnClick; handlers run synchronously on the UI thread before
        /// the path copy-back.
        /// </summary>
        public event GroupFileMenuMessageHandel GroupFileMenuMessage;

        /// <summary>
        /// The sender must be a Grid with at least two row definitions, otherwise the cast or the
        /// index access throws.
        /// </summary>
        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Grid grid = sender as Grid;

            // Row 1 may grow at most to the grid height minus row 0's MinHeight minus 10; for
            // example, a height of 400 and a MinHeight of 120 give a cap of 270.
            var firstHeight = grid.RowDefinitions[0].MinHeight;
            var height = grid.ActualHeight;
            // If the grid is shorter than MinHeight + 10 the cap is held at zero, since WPF rejects
            // a negative MaxHeight with an exception.
            grid.RowDefinitions[1].MaxHeight = System.Math.Max(0, height - firstHeight - 10);
        }

        public ListView LvGroupUser
        {
            get
            {
                return this.listUser;
            }
        }

        public Label LblGroupCount
        {
            get
            {
                return this.tsStatus;
            }
        }

        public WelriLix.Ui.Controls.WPF.Controls.TextBox.SearchTextBox SearchTextBox
        {
            get
            {
                return this.SearchText;
            }
        }

        public Button BtnCreateMetting
        {
            get
            {
                return btnCreateMetting;
            }
        }

        public Button BtnCreatePrjTask
        {
            get
            {
                return btnCreatePrjTask;
            }
        }
    }
}
