/*
 * Code-behind for the discussion-group chat window, which holds no chat logic itself and hands its
 * XAML-named controls to other code through properties. Members of
 * WelriLix.core.IChatWindowCommonElement are implemented explicitly, so they are reachable only
 * through that interface, while the rest are public. Several properties rename or retype the
 * underlying element, for example SbQuickReply returning sbTest. The one behaviour here is a
 * size-changed handler that caps the height of a grid's second row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using agsXMPP.protocol.client;
using WelriLix.DataAccess;
using WelriLix.PlainObject;
using WelriLix.Services;
using WelriLix.mvc.core;
using WelriLix.mvc.Model;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.Common;

namespace WelriLix
{
    /// <summary>
    /// Interaction logic for DiscussionGroupTalking.xaml
    /// </summary>
    public partial class DiscussionGroupTalking : Window, IChatWindowGroupCommonElement, WelriLix.core.IChatWindowCommonElement
    {
        /// <summary>
        /// InitializeComponent assigns the named element fields, so every property below returns
        /// null until it has run.
        /// </summary>
        public DiscussionGroupTalking()
        {
            InitializeComponent();
        }

        System.Windows.Controls.MenuItem WelriLix.core.IChatWindowCommonElement.SpEnterSendMenuItem
        {
            get { return this.spEnterSendMenuItem; }
        }

        System.Windows.Controls.MenuItem WelriLix.core.IChatWindowCommonElement.SpCtrlEnterSendMenuItem
        {
            get { return this.spCtrlEnterSendMenuItem; }
        }

        WelriLix.Ui.Controls.WPF.Controls.FontStyleEx WelriLix.core.IChatWindowCommonElement.FontColumn
        {
            get { return this.FontColumn; }
        }

        System.Windows.Controls.RichTextBox WelriLix.core.IChatWindowCommonElement.MyMessageBox
        {
            get { return this.MyMessageBox; }
        }

        System.Windows.Controls.RichTextBox WelriLix.core.IChatWindowCommonElement.ViewMessgeBox
        {
            get { return this.ViewMessgeBox; }
        }
        System.Windows.Controls.Button WelriLix.core.IChatWindowCommonElement.CloseButton
        {
            get { return this.CloseButton; }
        }
        WelriLix.Ui.Controls.WPF.Controls.SplitButton WelriLix.core.IChatWindowCommonElement.SpSendMessage
        {
            get { return this.spSendMessage; }
        }

        ImageExt WelriLix.core.IChatWindowCommonElement.Img_Biaoqing
        {
            get { return this.Img_Biaoqing; }
        }
        System.Windows.Controls.Button WelriLix.core.IChatWindowCommonElement.Img_SendPic
        {
            get { return this.Img_SendPic; }
        }
        /// <summary>
        /// The same Img_ScreenShot element is also exposed as a Button by ImgScreenShot, while the
        /// interface's Img_ScreenShot member returns the separate menu item spImg_ScreenShot.
        /// </summary>
        WelriLix.Ui.Controls.WPF.Controls.SplitButton WelriLix.core.IChatWindowCommonElement.ScreenShot
        {
            get { return this.Img_ScreenShot; }
        }
        System.Windows.Controls.MenuItem WelriLix.core.IChatWindowCommonElement.Img_ScreenShot
        {
            get { return this.spImg_ScreenShot; }
        }
        System.Windows.Controls.MenuItem WelriLix.core.IChatWindowCommonElement.Img_HideWin
        {
            get { return this.spImg_HideWin; }
        }
        /// <summary>
        /// Backed by the element named sbTest, not by one whose name matches the property.
        /// </summary>
        public WelriLix.Ui.Controls.WPF.Controls.SplitButton SbQuickReply
        {
            get { return this.sbTest; }
        }
        System.Windows.Controls.Button WelriLix.core.IChatWindowCommonElement.Img_Font
        {
            get { return this.Img_Font; }
        }

        public System.Windows.Documents.FlowDocument ViewMessgeboxFlowDocument
        {
            get { return this.viewMessgebox_fd; }
        }

        public System.Windows.Controls.DockPanel SendFileDockPanel
        {
            get { return this.dp_sendFile; }
        }

        public System.Windows.Controls.StackPanel SendFileInfoStackPanel
        {
            get { return this.stackPanel_sendFileInfo; }
        }
        public System.Windows.Controls.TabControl HistoryTableControl
        {
            get { return this.historyTableControl; }
        }

        public System.Windows.Controls.DockPanel MsgTargetInfoStackPanel
        {
            get { return this.stackPanel_megInfo; }
        }
        
        public System.Windows.Controls.Grid ChangeWidthGrid
        {
            get { return this.grid_changeWidth; }
        }
        System.Windows.Controls.Button WelriLix.core.IChatWindowCommonElement.BtnMessageInfo
        {
            get
            {
                return this.btMessageInfo;
            }
        }

        System.Windows.Controls.TabItem WelriLix.core.IChatWindowCommonElement.TbItemHistory
        {
            get { return this.tbItem_History; }
        }
        WelriLix.Ui.Controls.WPF.Controls.Navigator WelriLix.core.IChatWindowCommonElement.NavigatorHistoryMeg
        {
            get { return navigatorHistoryMeg; }
        }
        System.Windows.Controls.RichTextBox WelriLix.core.IChatWindowCommonElement.HistoryMessageBox
        {
            get { return historyMessageBox; }
        }
        public System.Windows.Controls.Primitives.Popup PupSearchProgress
        {
            get { return this.pupSearchProgress; }
        }

        public System.Windows.Controls.StackPanel PupReturn
        {
            get { return this.pupReturn; }
        }
        public System.Windows.Controls.TextBlock TbSearchResult
        {
            get { return this.tbSearchResult; }
        }

        public System.Windows.Controls.Button BtReturn
        {
            get { return this.btReturn; }
        }
        /// <summary>
        /// Unlike the other properties this one has a setter; assigning only replaces the generated
        /// field reference and does not insert or move a row in any Grid.
        /// </summary>
        public System.Windows.Controls.RowDefinition GridRow
        {
            get { return this.gridRow; }
            set { this.gridRow = value; }
        }
        public System.Windows.Controls.ListView FileSendListView
        {
            get { return this.FileSendList; }
        }
        public System.Windows.Controls.Grid GridLoading
        {
            get { return LoadingGrid; }
        }
        public System.Windows.Controls.Label LabelLoading
        {
            get { return this.LoadingLabel; }
        }
        public System.Windows.Controls.Button ImgScreenShot
        {
            get { return this.Img_ScreenShot; }
        }
        /// <summary>
        /// Always returns null, so callers of this property must handle having no shake-window
        /// button in this window.
        /// </summary>
        public System.Windows.Controls.Button ImgShakeWindow
        {
            get { return null; }
        }

        public System.Windows.Controls.Button BtnSendFile
        {
            get { return this.btnSendFile; }
        }

        /// <summary>
        /// Returns the element named imgAddDiscussUser, typed as a Button.
        /// </summary>
        public System.Windows.Controls.Button BtnAddDiscussUser
        {
            get { return this.imgAddDiscussUser; }
        }

        /// <summary>
        /// Runs when a Grid changes size and keeps room for row 0: row 1 may grow only to the grid
        /// height minus row 0's minimum height minus a 10-pixel gap. The sender must be a Grid with
        /// at least two row definitions.
        /// </summary>
        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var grid = sender as Grid;
            // A sender that is not a Grid leaves grid null, and this line then throws.
            var minHeight = grid.RowDefinitions[0].MinHeight;
            var actualHeight = grid.ActualHeight;
            // Worked example: ActualHeight 400 and row 0 MinHeight 150 give a row 1 MaxHeight of
            // 240; with ActualHeight 120 the difference is -40, which Math.Max clamps to 0.
            grid.RowDefinitions[1].MaxHeight = System.Math.Max(0, actualHeight - minHeight - 10);
        }

        public event WelriLix.core.GroupFileMenuMessageHandel GroupFileMenuMessage;//消息菜单项点击的事件加载

        public System.Windows.Controls.ListView LvGroupUser
       {
           get { return this.listUser; }
       }
       /// <summary>
       /// Exposes the element named tsStatus under the name LblGroupCount.
       /// </summary>
       public System.Windows.Controls.Label LblGroupCount
       {
           get { return this.tsStatus; }
       }

       public WelriLix.Ui.Controls.WPF.Controls.TextBox.SearchTextBox SearchTextBox
        {
            get { return this.SearchText; }
        }

       public WelriLix.Views.Live.Chat.ChatWinMettingList MettingControl
        {
            get { return this.mettingControl; }
        }
        
        public System.Windows.Controls.Button BtnCreateMetting
       {
            get { return this.btnCreateMetting; }
        }
        /// <summary>
        /// Wraps the element named MessageContextControl, whose type shares that name.
        /// </summary>
        public WelriLix.Views.ChatHistory.MessageContextControl MsgContextControl
        {
            get { return this.MessageContextControl; }
        }


        public System.Windows.Controls.Button BtnCreatePrjTask
        {
            get { return this.btnCreatePrjTask; }
        }
    }
}
