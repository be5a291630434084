/*
 * Backs a discussion-group chat window whose main job is to hand its XAML-named controls to shared
 * chat code through interfaces. The IChatWindowCommonElement members are implemented explicitly,
 * so they are reachable only through that interface. History, file-transfer, loading and
 * member-list controls are public properties instead. Apart from construction, the only behavior
 * is a size handler that stops the lower row of a split grid from squeezing the upper row below
 * its minimum height.
 */
using WelriLix.mvc;
using WelriLix.mvc.core;
using WelriLix.mvc.EventType;
using System.Windows;
using System.Windows.Controls;
using WelriLix.TextControl;
using WelriLix.TextControl.TextFont;
using System.Windows.Documents;
using WelriLix.Services;
using WelriLix.PlainObject;
using WelriLix.Network;
using AgsXMPP.protocol.extensions.nickname;
using System.Windows.Media.Animation;
using WelriLix.utils;
using WelriLix.DataAccess;
using Microsoft.Practices.ServiceLocation;
using WelriLix.Theme;
using System.Windows.Resources;

using System.Windows.Interop;
using WelriLix.ThreeTools;
using AgsXMPP.protocol.iq.roster;
using AgsXMPP.Xml.Dom;
using AlreRa;
using WelriLix.Services.Port;
using System.Diagnostics.Contracts;
using WelriLix.mvc.ViewModel;
using WelriLix.Ui.Controls.WPF.Controls;
using System.Windows.Controls.Primitives;
using WelriLix.ThreeTools.AdapterHelper;

namespace WelriLix
{
    /// <summary>
    /// DiscussionGroupTalking.xaml 的交互逻辑
    /// </summary>
    public partial class DiscussionGroupTalking : Window, WelriLix.mvc.core.IChatWindowGroupCommonElement, WelriLix.core.IChatWindowCommonElement
    {
        public event WelriLix.core.GroupFileMenuMessageHandel GroupFileMenuMessage;

        public DiscussionGroupTalking()
        {
            InitializeComponent();
        }

        #region IChatWindowCommonElement 成员

        /// <summary>
        /// This is an explicit implementation, so callers must cast the window to
        /// IChatWindowCommonElement to reach it and the other explicitly qualified members.
        /// </summary>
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

        RichTextBox WelriLix.core.IChatWindowCommonElement.MyMessageBox
        {
            get { return MyMessageBox; }
        }

        RichTextBox WelriLix.core.IChatWindowCommonElement.ViewMessgeBox
        {
            get { return ViewMessgeBox; }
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
            get { return Img_Biaoqing; }
        }

         System.Windows.Controls.Button WelriLix.core.IChatWindowCommonElement.Img_SendPic
        {
            get { return this.Img_SendPic; }
        }

         /// <summary>
         /// ScreenShot returns the split button named Img_ScreenShot, while the interface member
         /// named Img_ScreenShot below returns the menu item spImg_ScreenShot, so the names cross
         /// over.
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
            get { return this.spImg_HideWin; }
        }

        /// <summary>
        /// Quick reply maps onto the control named sbTest.
        /// </summary>
        public WelriLix.Ui.Controls.WPF.Controls.SplitButton SbQuickReply
        {
            get { return this.sbTest; }
        }

         System.Windows.Controls.Button WelriLix.core.IChatWindowCommonElement.Img_Font
        {
            get { return Img_Font; }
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
            get { return this.historyTableControl; }
        }

        /// <summary>
        /// The message target info is a DockPanel, despite the StackPanel in the property name.
        /// </summary>
        public DockPanel MsgTargetInfoStackPanel
        {
            get { return this.stackPanel_megInfo; }
        }

        public Grid ChangeWidthGrid
        {
            get { return this.grid_changeWidth; }
        }

        System.Windows.Controls.Button WelriLix.core.IChatWindowCommonElement.BtnMessageInfo
        {
            get { return btMessageInfo; }
        }

        WelriLix.Ui.Controls.WPF.Controls.Navigator WelriLix.core.IChatWindowCommonElement.NavigatorHistoryMeg
        {
            get { return this.navigatorHistoryMeg; }
        }

        RichTextBox WelriLix.core.IChatWindowCommonElement.HistoryMessageBox
        {
            get { return historyMessageBox; }
        }

        public Popup PupSearchProgress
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
        /// The setter only replaces the reference held in the generated field; it does not add the
        /// row to any grid or remove it from one.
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
            get { return this.LoadingGrid; }
        }

        public Label LabelLoading
        {
            get { return this.LoadingLabel; }
        }
        #endregion

        #region IChatWindowHistoryMegCommonElement 成员

        /// <summary>
        /// This property is public, so it is reachable without casting, unlike the explicitly
        /// implemented members above.
        /// </summary>
        public WelriLix.Views.ChatHistory.MessageContextControl MsgContextControl
        {
            get
            {
                return this.MessageContextControl;

            }
        }

        #endregion




        /// <summary>
        /// Returns the same split button as the explicit ScreenShot member, typed as a Button.
        /// </summary>
        public System.Windows.Controls.Button ImgScreenShot
        {
            get { return this.Img_ScreenShot; }
        }

        /// <summary>
        /// Always returns null, so callers asking this window for a shake button must handle its
        /// absence.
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
        /// Exposes the add-member button, named imgAddDiscussUser in the markup.
        /// </summary>
        public System.Windows.Controls.Button BtnAddDiscussUser
        {
            get { return this.imgAddDiscussUser; }
        }

        /// <summary>
        /// Expects sender to be a Grid with at least two rows; the as-cast gives null for anything
        /// else, and the next line would then throw.
        /// </summary>
        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Grid grid = sender as Grid;
            // Row 0's MinHeight plus a 10-pixel margin is reserved before row 1 gets its cap. For
            // example, a 400-high grid with a MinHeight of 120 sets row 1's MaxHeight to 270.
            double height = grid.RowDefinitions[0].MinHeight;
            double totalHeight = grid.ActualHeight;
            // If the grid is shorter than MinHeight + 10, the cap is held at zero, since WPF
            // rejects a negative MaxHeight.
            grid.RowDefinitions[1].MaxHeight = System.Math.Max(0, totalHeight - height - 10);
            

        }

        #region IDisscussionGroupCommonElement 成员

        /// <summary>
        /// Member list of the discussion group.
        /// </summary>
        public ListView LvGroupUser
        {
            get { return this.listUser; }
        }

        /// <summary>
        /// The group count label is the control named tsStatus.
        /// </summary>
        public Label LblGroupCount
        {
            get { return tsStatus; }
        }

        public Ui.Controls.WPF.Controls.TextBox.SearchTextBox SearchTextBox
        {
            get { return SearchText; }
        }

        /// <summary>
        /// The meeting and project-task buttons are handed out as they are.
        /// </summary>
        public Button BtnCreateMetting
        {
            get { return this.btnCreateMetting; }
        }

        public Button BtnCreatePrjTask
        {
            get { return this.btnCreatePrjTask; }
        }

        #endregion



      
    }
}
