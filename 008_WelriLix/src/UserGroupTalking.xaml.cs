/*
 * Group chat window whose code-behind mainly hands its XAML-named controls to other code through
 * properties, many of them explicit implementations of IChatWindowCommonElement that are visible
 * only through that interface. The only logic here does two things: it raises GroupFileMenuMessage
 * with the chosen action and file when a group file's context menu item is clicked, and it caps
 * the input row's height when the layout grid resizes. No state is kept beyond the generated
 * control fields, which stay null until the constructor's InitializeComponent call has run, so the
 * properties should not be read before construction finishes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Threading;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.DataAccess;
using WelriLix.mediators;
using WelriLix.PlainObject;
using WelriLix.Services;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.Ui.Controls.WPF.Controls.TextBox;
using DataRowView = System.Data.DataRowView;

namespace WelriLix
{
    #region UserGroupTalking
    /// <summary>
    /// 聊天界面
    /// </summary>
    public partial class UserGroupTalking : Window, WelriLix.mvc.core.IChatWindowGroupCommonElement, IChatWindowCommonElement
    {
        #region 构造函数  ===========================
        public UserGroupTalking()
        {
            // Loads the XAML and assigns every named control field that the properties below
            // return.
            InitializeComponent();
        }
        #endregion

        #region IChatWindowGroupCommonElement 成员

        /// <summary>
        /// Public properties like this one are visible on the window type itself, unlike the
        /// explicitly implemented members that follow.
        /// </summary>
        public WelriLix.Views.ChatHistory.MessageContextControl MsgContextControl
        {
            get { return this.MessageContextControl; }
        }
        /// <summary>
        /// Explicit interface members like this one are reachable only through a reference typed as
        /// IChatWindowCommonElement, not through a UserGroupTalking variable.
        /// </summary>
        System.Windows.Controls.MenuItem WelriLix.core.IChatWindowCommonElement.SpEnterSendMenuItem
        {
            get { return spEnterSendMenuItem; }
        }

        System.Windows.Controls.MenuItem WelriLix.core.IChatWindowCommonElement.SpCtrlEnterSendMenuItem
        {
            get { return spCtrlEnterSendMenuItem; }
        }

        WelriLix.Ui.Controls.WPF.Controls.FontStyleEx WelriLix.core.IChatWindowCommonElement.FontColumn
        {
            get { return FontColumn; }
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
            get { return CloseButton; }
        }

        WelriLix.Ui.Controls.WPF.Controls.SplitButton WelriLix.core.IChatWindowCommonElement.SpSendMessage
        {
            get { return spSendMessage; }
        }

        ImageExt WelriLix.core.IChatWindowCommonElement.Img_Biaoqing
        {
            get { return this.Img_Biaoqing; }
        }

        System.Windows.Controls.Button WelriLix.core.IChatWindowCommonElement.Img_SendPic
        {
            get { return this.Img_SendPic; }
        }

        public System.Windows.Controls.Button BtnSendFile
        {
            get { return this.btnSendFile; }
        }

        /// <summary>
        /// ScreenShot and ImgScreenShot both return the Img_ScreenShot control, while the interface
        /// member named Img_ScreenShot returns the menu item spImg_ScreenShot instead.
        /// </summary>
        WelriLix.Ui.Controls.WPF.Controls.SplitButton WelriLix.core.IChatWindowCommonElement.ScreenShot
        {
            get { return Img_ScreenShot; }
        }

        System.Windows.Controls.MenuItem WelriLix.core.IChatWindowCommonElement.Img_ScreenShot
        {
            get { return spImg_ScreenShot; }
        }

        System.Windows.Controls.MenuItem WelriLix.core.IChatWindowCommonElement.Img_HideWin
        {
            get { return spImg_HideWin; }
        }

        public SplitButton SbQuickReply
        {
            // The quick reply split button is the control named sbTest.
            get { return sbTest; }
        }

        System.Windows.Controls.Button WelriLix.core.IChatWindowCommonElement.Img_Font
        {
            get { return this.Img_Font; }
        }

        public FlowDocument ViewMessgeboxFlowDocument
        {
            get { return viewMessgebox_fd; }
        }

        public DockPanel SendFileDockPanel
        {
            get { return dp_sendFile; }
        }

        public StackPanel SendFileInfoStackPanel
        {
            get { return stackPanel_sendFileInfo; }
        }

        public TabControl HistoryTableControl
        {
            get { return historyTableControl; }
        }

        public DockPanel MsgTargetInfoStackPanel
        {
            get { return stackPanel_megInfo; }
        }

        public Grid ChangeWidthGrid
        {
            get { return grid_changeWidth; }
        }

        System.Windows.Controls.Button WelriLix.core.IChatWindowCommonElement.BtnMessageInfo
        {
            get { return btMessageInfo; }
        }

        System.Windows.Controls.TabItem WelriLix.core.IChatWindowCommonElement.TbItemHistory
        {
            get { return tbItem_History; }
        }

        WelriLix.Ui.Controls.WPF.Controls.Navigator WelriLix.core.IChatWindowCommonElement.NavigatorHistoryMeg
        {
            get { return this.navigatorHistoryMeg; }
        }

        System.Windows.Controls.RichTextBox WelriLix.core.IChatWindowCommonElement.HistoryMessageBox
        {
            get { return historyMessageBox; }
        }

        public System.Windows.Controls.Primitives.Popup PupSearchProgress
        {
            get { return pupSearchProgress; }
        }

        public StackPanel PupReturn
        {
            get { return pupReturn; }
        }

        public TextBlock TbSearchResult
        {
            get { return tbSearchResult; }
        }

        public Button BtReturn
        {
            get { return btReturn; }
        }

        /// <summary>
        /// The setter only replaces the field reference; it does not add, remove or alter the row
        /// definition inside the window's layout.
        /// </summary>
        public RowDefinition GridRow
        {
            get { return gridRow; }
            set { gridRow = value; }
        }

        public ListView FileSendListView
        {
            get { return FileSendList; }
        }

        public Grid GridLoading
        {
            get { return LoadingGrid; }
        }

        public Label LabelLoading
        {
            get { return LoadingLabel; }
        }

        public System.Windows.Controls.Button ImgScreenShot
        {
            get { return Img_ScreenShot; }
        }

        public System.Windows.Controls.Button ImgShakeWindow
        {
            get { return Img_ShakeWindow; }
        }

        /// <summary>
        /// Always returns null, so any caller that reaches this member must handle the absent
        /// button.
        /// </summary>
        public System.Windows.Controls.Button BtnAddDiscussUser
        {
            get { return null; }
        }

        public WelriLix.Views.Live.Chat.ChatWinMettingList MettingControl
        {
            get { return this.mettingControl; }
        }

        #endregion
        /// <summary>
        /// 群文件被点击，操作的回调事件
        /// </summary>
        public event GroupFileMenuMessageHandel GroupFileMenuMessage;

        //群文件被点击，操作的回调
        private void MenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // Handles all four context menu items of a shared group file; the action comes from
            // CommandParameter ("open", "save", "forward" or "delete") and the file from Tag.
            var md = sender as MenuItem;
            if (md == null) { return; }
            // Items whose Tag carries no GroupFileShowInfo are ignored without any message, so
            // each menu item must be bound to the file entry it acts on.
            var gInfo = md.Tag as UserGroupTalkingMediator.GroupFileShowInfo;
            if (gInfo == null) { return; }
            // With no subscriber the click has no effect, because nothing else in this window
            // carries out the file action.
            if (GroupFileMenuMessage != null)
            {
                // CommandParameter must be set on every menu item, because ToString is called on
                // it without a null check; the resulting string and the file entry go to
                // subscribers unchanged.
                GroupFileMenuMessage(md.CommandParameter.ToString(), gInfo);
            }

        }

        // 网格高度改变时，限制第二行的最大高度
        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The handler must be attached to a Grid with at least two row definitions; with any
            // other sender grd is null and the next line throws.
            var grd = sender as Grid;
            double minh = grd.RowDefinitions[0].MinHeight;
            // ActualHeight is the grid's rendered height after layout, which is the value
            // SizeChanged reports.
            double aSize = grd.ActualHeight;
            // Keeps the first row at its MinHeight plus a 10 pixel gap when the input row is
            // dragged larger. Example: height 400 with MinHeight 120 gives a MaxHeight of 270. A
            // grid shorter than MinHeight + 10 gives 0, since WPF rejects a negative value.
            grd.RowDefinitions[1].MaxHeight = System.Math.Max(0, aSize - minh - 10);
        }

        #region 群成员列表

        public ListView LvGroupUser
        {
            get { return listUser; }
        }

        #endregion

        #region 群成员数量显示

        /// <summary>
        /// The label that shows the group member count is the control named tsStatus.
        /// </summary>
        public Label LblGroupCount
        {
            get { return tsStatus; }
        }

        #endregion

        #region 群成员搜索

        /// <summary>
        /// The member search box is the control named SearchText.
        /// </summary>
        public SearchTextBox SearchTextBox
        {
            get { return SearchText; }
        }

        #endregion

        #region 创建会议数据

        public Button BtnCreateMetting
        {
            get { return btnCreateMetting; }
        }
        #endregion

        #region 创建任务数据

        public Button BtnCreatePrjTask
        {
            get { return btnCreatePrjTask; }
        }
        #endregion
    }
    #endregion

}
