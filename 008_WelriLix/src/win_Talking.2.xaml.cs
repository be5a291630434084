/*
 * Hosts the chat window and hands its XAML-named controls to shared chat code through
 * core.IChatWindowCommonElement and public read-only properties, so other classes can wire up
 * sending, history, file and screenshot features without reaching into the markup. Two helpers
 * call the Win32 message-filter functions so WM_DROPFILES, WM_COPYDATA and message 0x49 can reach
 * the window from lower-integrity processes, and they show the raw results in a message box. A
 * size-change handler stops the lower grid row from growing into the upper row's minimum height.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using WelriLix.Common;
using WelriLix.DataAccess;
using WelriLix.PlainObject;
using WelriLix.Properties;
using WelriLix.Services;
using Size = System.Drawing.Size;
using WelriLix.Ui.Controls.WPF.Controls;
using System.Windows.Media;
using WelriLix.Views.ChatHistory;

namespace WelriLix
{
    /// <summary>
    /// 聊天窗口
    /// </summary>
    public partial class Win_Talking : Window, core.IChatWindowCommonElement
    {

        /// <summary>
        /// Layout of the argument for ChangeWindowMessageFilterEx. The API checks cbSize, so the
        /// caller fills it in before every call, and ExtStatus receives extended status back
        /// through the ref parameter.
        /// </summary>
        public struct pChangeFilterStruct
        {
            public uint cbSize;
            public uint ExtStatus;
        }

        /// <summary>
        /// Per-window variant that widens the message filter only for the given handle. The Win32
        /// result is a BOOL, read here as an IntPtr, where nonzero means success.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr ChangeWindowMessageFilterEx(IntPtr input, uint message, uint dwFlag, ref pChangeFilterStruct pChangeFilterStruct);

        /// <summary>
        /// Process-wide variant that takes no window handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr ChangeWindowMessageFilter(uint message, uint dwFlag);

        private uint WM_DROPFILES = 0x233;
        private uint WM_COPYDATA = 0x4A;
        private uint MSGFLT_ADD = 1;

        public Win_Talking()
        {
            InitializeComponent();
        }

        private void ShowWindowElse()
        {

            // Marshal.SizeOf measures the two uint fields, giving 8.
            pChangeFilterStruct pCFS = new pChangeFilterStruct();
            pCFS.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(pChangeFilterStruct));
            // WindowInteropHelper.Handle is IntPtr.Zero until the window's HWND exists, so this
            // only acts on a real window after the window has been created.
            System.Windows.Interop.WindowInteropHelper winHelper = new System.Windows.Interop.WindowInteropHelper(this);
            IntPtr hwnd = winHelper.Handle;
            IntPtr a1 = ChangeWindowMessageFilterEx(hwnd, WM_DROPFILES, MSGFLT_ADD, ref pCFS);
            IntPtr a2 = ChangeWindowMessageFilterEx(hwnd, WM_COPYDATA, MSGFLT_ADD, ref pCFS);
            IntPtr a3 = ChangeWindowMessageFilterEx(hwnd, 0x49, MSGFLT_ADD, ref pCFS);
            // The three results are joined with no separator, so all three calls succeeding shows
            // "111".
            MessageBox.Show(a1.ToString() + a2.ToString() + a3.ToString());
        }

        private void ShowWindow()
        {
            // Same messages as ShowWindowElse, but the filter change applies to the whole process
            // rather than to one window.
            IntPtr a1 = ChangeWindowMessageFilter(WM_DROPFILES, MSGFLT_ADD);
            IntPtr a2 = ChangeWindowMessageFilter(WM_COPYDATA, MSGFLT_ADD);
            IntPtr a3 = ChangeWindowMessageFilter(0x49, MSGFLT_ADD);
            MessageBox.Show(a1.ToString() + a2.ToString() + a3.ToString());
        }


        public event core.GroupFileMenuMessageHandel GroupFileMenuMessage;

        MenuItem core.IChatWindowCommonElement.SpEnterSendMenuItem { get { return this.spEnterSendMenuItem; } }

        MenuItem core.IChatWindowCommonElement.SpCtrlEnterSendMenuItem { get { return this.spCtrlEnterSendMenuItem; } }

        FontStyleEx core.IChatWindowCommonElement.FontColumn { get { return this.FontColumn; } }

        RichTextBox core.IChatWindowCommonElement.MyMessageBox { get { return MyMessageBox; } }

        RichTextBox core.IChatWindowCommonElement.ViewMessgeBox { get { return ViewMessgeBox; } }

        Button core.IChatWindowCommonElement.CloseButton { get { return CloseButton; } }

        SplitButton core.IChatWindowCommonElement.SpSendMessage { get { return spSendMessage; } }

        ImageExt core.IChatWindowCommonElement.Img_Biaoqing { get { return Img_Biaoqing; } }

        Button core.IChatWindowCommonElement.Img_SendPic { get { return Img_SendPic; } }

        /// <summary>
        /// The interface names cross over relative to the fields: ScreenShot returns the
        /// Img_ScreenShot split button, while Img_ScreenShot returns the spImg_ScreenShot menu
        /// item.
        /// </summary>
        SplitButton core.IChatWindowCommonElement.ScreenShot { get { return Img_ScreenShot; } }

        MenuItem core.IChatWindowCommonElement.Img_ScreenShot { get { return spImg_ScreenShot; } }

        MenuItem core.IChatWindowCommonElement.Img_HideWin { get { return spImg_HideWin; } }

        /// <summary>
        /// The quick-reply control is the one named sbTest.
        /// </summary>
        public SplitButton SbQuickReply { get { return this.sbTest; } }

        Button core.IChatWindowCommonElement.Img_Font { get { return Img_Font; } }

        public FlowDocument ViewMessgeboxFlowDocument { get { return viewMessgebox_fd; } }

        public DockPanel SendFileDockPanel { get { return dp_sendFile; } }

        public StackPanel SendFileInfoStackPanel { get { return stackPanel_sendFileInfo; } }

        public TabControl HistoryTableControl { get { return historyTableControl; } }

        public DockPanel MsgTargetInfoStackPanel { get { return stackPanel_megInfo; } }

        public Grid ChangeWidthGrid { get { return grid_changeWidth; } }

        Button core.IChatWindowCommonElement.BtnMessageInfo { get { return this.btMessageInfo; } }

        Navigator core.IChatWindowCommonElement.NavigatorHistoryMeg { get { return navigatorHistoryMeg; } }

        RichTextBox core.IChatWindowCommonElement.HistoryMessageBox { get { return historyMessageBox; } }

        public System.Windows.Controls.Primitives.Popup PupSearchProgress { get { return pupSearchProgress; } }

        public StackPanel PupReturn { get { return pupReturn; } }

        public TextBlock TbSearchResult { get { return tbSearchResult; } }

        public Button BtReturn { get { return btReturn; } }




        /// <summary>
        /// The setter only replaces the field reference. It does not insert the new RowDefinition
        /// into any grid.
        /// </summary>
        public RowDefinition GridRow
        {
            get { return gridRow; }
            set { gridRow = value; }
        }

        public Button ImgScreenShot { get { return Img_ScreenShot; } }

        public Button ImgShakeWindow { get { return Img_ShakeWindow; } }

        public Button BtnSendFile { get { return btnSendFile; } }

        public Button BtnAddDiscussUser { get { return btnAddDiscussUser; } }




        /// <summary>
        /// Expects sender to be a Grid with at least two rows. It caps row 1 so that row 0 keeps
        /// its minimum height plus 10 units of slack. For example, a height of 500 with a row 0
        /// minimum of 200 gives a cap of 290, and a height of 150 is clamped to 0.
        /// </summary>
        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var grid = sender as Grid;

            var min = grid.RowDefinitions[0].MinHeight;

            var a = grid.ActualHeight;
            grid.RowDefinitions[1].MaxHeight = Math.Max(0, a - min - 10);
        }

        public ListView FileSendListView { get { return FileSendList; } }

        public Grid GridLoading { get { return LoadingGrid; } }

        public Label LabelLoading { get { return LoadingLabel; } }

        public MessageContextControl MsgContextControl { get { return MessageContextControl; } }
    }
}
