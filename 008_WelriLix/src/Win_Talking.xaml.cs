/*
 * Code-behind for a chat window that hands its XAML-named controls to other code, through explicit
 * IChatWindowCommonElement members or public properties, so outside logic can drive the message
 * boxes, send buttons, file-send lists, history search and loading indicators. It also declares
 * user32 calls that add window messages to the message filter, per window or for the whole
 * process, and shows their raw results. Its only other logic caps the height of a grid's second
 * row whenever that grid resizes.
 */
namespace WelriLix
{
    using WelriLix.Common;
    using WelriLix.core;
    using WelriLix.Ui.Controls.WPF.Controls;
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Controls.Primitives;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using log4net;

    public partial class Win_Talking : Window, IChatWindowCommonElement
    {
        public Win_Talking()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Mirrors the Win32 CHANGEFILTERSTRUCT: two 32-bit fields in order, so cbSize comes to 8
        /// and must be set before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        [Serializable]
        public struct pChangeFilterStruct
        {
            public uint cbSize;
            /// <summary>
            /// Filled in by the call with extended status about the filter change; nothing here
            /// reads it.
            /// </summary>
            public uint ExtStatus;
        }

        /// <summary>
        /// The Win32 function returns BOOL, declared here as IntPtr: zero means failure, and
        /// SetLastError lets Marshal.GetLastWin32Error give the reason.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ChangeWindowMessageFilterEx", SetLastError = true)]
        static extern IntPtr ChangeWindowMessageFilterEx(IntPtr input, uint message, uint dwFlag, ref pChangeFilterStruct pChangeFilterStruct);

        /// <summary>
        /// Process-wide variant: it takes no window handle and applies to every window of the
        /// process.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ChangeWindowMessageFilter", SetLastError = true)]
        static extern IntPtr ChangeWindowMessageFilter(uint message, uint dwFlag);


        /// <summary>
        /// MSGFLT_ADD lets the listed messages through the filter, so a less privileged process can
        /// send them to this one, e.g. files dropped from a non-elevated Explorer.
        /// </summary>
        uint WM_DROPFILES = 0x233,
           WM_COPYDATA = 0x4A,
          MSGFLT_ADD = 1;

        void ShowWindowElse()
        {
            pChangeFilterStruct changeFilterStruct = new pChangeFilterStruct();
            // Marshal.SizeOf gives the unmanaged size, so the value stays right if the struct's
            // fields change.
            changeFilterStruct.cbSize = (uint)Marshal.SizeOf(typeof(pChangeFilterStruct));

            // Handle is zero until the window's native source exists, so this must run after
            // SourceInitialized or Show, otherwise the filter call gets a null handle.
            WindowInteropHelper wih = new WindowInteropHelper(this);

            IntPtr hwnd = wih.Handle;


            IntPtr dragdrop = ChangeWindowMessageFilterEx(hwnd, WM_DROPFILES, MSGFLT_ADD, ref changeFilterStruct);

            IntPtr copydata = ChangeWindowMessageFilterEx(hwnd, WM_COPYDATA, MSGFLT_ADD, ref changeFilterStruct);

            IntPtr unknow = ChangeWindowMessageFilterEx(hwnd, 0x49, MSGFLT_ADD, ref changeFilterStruct);

            // The three results are joined with no separator, so the box shows one run of digits
            // in which a 0 marks a failed call.
            MessageBox.Show(dragdrop.ToString() + copydata.ToString() + unknow.ToString());

        }

        void ShowWindow()
        {
            IntPtr dragdrop2 = ChangeWindowMessageFilter(WM_DROPFILES, MSGFLT_ADD);
            IntPtr copydata2 = ChangeWindowMessageFilter(WM_COPYDATA, MSGFLT_ADD);
            IntPtr unknow2 = ChangeWindowMessageFilter(0x49, MSGFLT_ADD);
            MessageBox.Show(dragdrop2.ToString() + copydata2.ToString() + unknow2.ToString());

        }


        #region 继承父接口

        /// <summary>
        /// Explicit interface members are reachable only through an IChatWindowCommonElement
        /// reference, not through a Win_Talking variable.
        /// </summary>
        MenuItem IChatWindowCommonElement.SpEnterSendMenuItem
        {
            get { return spEnterSendMenuItem; }
        }

        MenuItem IChatWindowCommonElement.SpCtrlEnterSendMenuItem
        {
            get { return spCtrlEnterSendMenuItem; }
        }

        WelriLix.Ui.Controls.WPF.Controls.FontStyleEx IChatWindowCommonElement.FontColumn
        {
            get { return FontColumn; }
        }

        RichTextBox IChatWindowCommonElement.MyMessageBox
        {
            get { return MyMessageBox; }
        }

        RichTextBox IChatWindowCommonElement.ViewMessgeBox
        {
            get { return ViewMessgeBox; }
        }

        Button IChatWindowCommonElement.CloseButton
        {
            get { return CloseButton; }
        }

        Ui.Controls.WPF.Controls.SplitButton IChatWindowCommonElement.SpSendMessage
        {
            get { return spSendMessage; }
        }

        ImageExt IChatWindowCommonElement.Img_Biaoqing
        {
            get { return Img_Biaoqing; }
        }

        Button IChatWindowCommonElement.Img_SendPic
        {
            get { return Img_SendPic; }
        }

        /// <summary>
        /// ScreenShot here and the public ImgScreenShot both return the Img_ScreenShot control,
        /// while the interface's Img_ScreenShot returns the menu item spImg_ScreenShot.
        /// </summary>
        Ui.Controls.WPF.Controls.SplitButton IChatWindowCommonElement.ScreenShot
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

        Button IChatWindowCommonElement.Img_Font
        {
            get { return Img_Font; }
        }

        #endregion


        #region 公用属性

        /// <summary>
        /// 快捷回复控件
        /// </summary>
        public Ui.Controls.WPF.Controls.SplitButton SbQuickReply
        {
            // Backed by the XAML control named sbTest.
            get { return sbTest; }
        }

        /// <summary>
        /// 聊天页面FlowDocument集合
        /// </summary>
        public System.Windows.Documents.FlowDocument ViewMessgeboxFlowDocument
        {
            get
            {
                // Returns the field viewMessgebox_fd, not ViewMessgeBox.Document, so if that box
                // is given a new document this property still returns the old one.
                return viewMessgebox_fd;
            }
        }

        /// <summary>
        /// 文件发送列表容器
        /// </summary>
        public System.Windows.Controls.DockPanel SendFileDockPanel
        {
            get
            {
                return dp_sendFile;
            }
        }

        /// <summary>
        /// 文件发送控件
        /// </summary>
        public System.Windows.Controls.StackPanel SendFileInfoStackPanel
        {
            get
            {
                return stackPanel_sendFileInfo;
            }
        }

        /// <summary>
        /// 文件发送列表
        /// </summary>
        public System.Windows.Controls.ListView FileSendListView
        {
            get
            {
                return FileSendList;
            }
        }

        /// <summary>
        /// 历史消息查询结果TabControl
        /// </summary>
        public System.Windows.Controls.TabControl HistoryTableControl
        {
            get
            {
                return historyTableControl;
            }
        }

        /// <summary>
        /// 查询历史消息StackPanel控件
        /// </summary>
        public System.Windows.Controls.DockPanel MsgTargetInfoStackPanel
        {
            get
            {
                return stackPanel_megInfo;
            }
        }

        /// <summary>
        /// 可改变宽度控件
        /// </summary>
        public System.Windows.Controls.Grid ChangeWidthGrid
        {
            get
            {
                return grid_changeWidth;
            }
        }

        /// <summary>
        /// 消息目标资料按钮
        /// </summary>
        Button IChatWindowCommonElement.BtnMessageInfo
        {
            get
            {
                return btMessageInfo;
            }
        }

        /// <summary>
        /// 历史消息栏的消息记录页
        /// </summary>
        TabItem IChatWindowCommonElement.TbItemHistory
        {
            get
            {
                return tbItem_History;
            }
        }

        /// <summary>
        /// 翻页控件
        /// </summary>
        Navigator IChatWindowCommonElement.NavigatorHistoryMeg
        {
            get
            {
                return navigatorHistoryMeg;
            }
        }

        /// <summary>
        /// 历史滚动条控件
        /// </summary>
        RichTextBox IChatWindowCommonElement.HistoryMessageBox
        {
            get
            {
                return historyMessageBox;
            }
        }

        /// <summary>
        /// 查询结果进度条
        /// </summary>
        public Popup PupSearchProgress
        {
            get
            {
                return pupSearchProgress;
            }
        }

        /// <summary>
        /// 返回页面
        /// </summary>
        public StackPanel PupReturn
        {
            get
            {
                return pupReturn;
            }
        }

        /// <summary>
        /// 查询结果提示信息
        /// </summary>
        public TextBlock TbSearchResult
        {
            get
            {
                return tbSearchResult;
            }
        }

        /// <summary>
        /// 返回报表
        /// </summary>
        public Button BtReturn
        {
            get
            {
                return btReturn;
            }
        }

        /// <summary>
        /// 搜索结果的上下文
        /// </summary>
        public Views.ChatHistory.MessageContextControl MsgContextControl
        {
            get
            {
                return MessageContextControl;
            }
        }

        /// <summary>
        /// 历史查询结果最大高度
        /// </summary>
        public RowDefinition GridRow
        {
            get
            {
                return gridRow;
            }
            // The setter only replaces the field this property returns; the row definition inside
            // the grid's layout stays the same.
            set
            {
                gridRow = value;
            }
        }
        #endregion

        /// <summary>
        /// 截图按钮
        /// </summary>
        public Button ImgScreenShot
        {
            get { return Img_ScreenShot; }
        }

        /// <summary>
        /// 抖动窗体按钮
        /// </summary>
        public Button ImgShakeWindow
        {
            get { return Img_ShakeWindow; }
        }

        /// <summary>
        /// 发送文件按钮
        /// </summary>
        public Button BtnSendFile
        {
            get { return btnSendFile; }
        }

        /// <summary>
        /// 添加讨论组人员按钮
        /// </summary>
        public Button BtnAddDiscussUser
        {
            get { return btnAddDiscussUser; }
        }

        /// <summary>
        /// 窗体大小变化
        /// </summary>
        void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Expects to be attached to a Grid with at least two row definitions.
            Grid grid = sender as System.Windows.Controls.Grid;
            double topHeight = grid.RowDefinitions[0].MinHeight;
            double gridActHeight = grid.ActualHeight;
            // Row 1 may grow to the grid height minus row 0's minimum and a 10-unit gap, floored
            // at 0, e.g. ActualHeight 600 and MinHeight 200 give 390, and a grid under 210 high
            // gives 0.
            grid.RowDefinitions[1].MaxHeight = Math.Max(0, gridActHeight - topHeight - 10);


        }

        /// <summary>
        /// 发送文件控件
        /// </summary>
        public Grid GridLoading
        {
            get
            {
                return LoadingGrid;
            }
        }

        /// <summary>
        /// 发送文件进度文本
        /// </summary>
        public Label LabelLoading
        {
            get
            {
                return LoadingLabel;
            }
        }

    }
}
