/*
 * Main window of the client. It shows the organization tree and group list, whose context menus
 * either raise OrgMenuItemClick or forward to the MainWindowMediator. It also shows or hides a
 * bubble control on "ShowBubble" and "HideBubble" messages. It can dock to a screen edge and
 * auto-hide there, driven by a global mouse hook that OnLoaded installs. The hook handler,
 * DisplayMainWin, SetIsHide and CheckIsHide share _isHide, the saved _oldLeft/_oldTop position and
 * the _isNoticefyShow/_isCanSet pair. That pair stops a window just revealed by a message from
 * hiding again at once.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.facd;
using WelriLix.mediators;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.MvcModel.Bubble;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.ViewModels;

namespace WelriLix
{

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow1 : Window
    {
        /// <summary>
        /// Action codes stored in each tree context-menu item's DataContext and passed to
        /// OrgMenuItemClick by treeMenu_Click.
        /// </summary>
        public const int SEND_MESSAGE = 1;
        public const int SHOW_USER_INFOMATION = 2;
        public const int CREATE_DISCUSS = 3;
        public const int SEND_NOTICE = 4;

        /// <summary>
        /// Receives the action code and the selected tree node when a tree context-menu item is
        /// clicked; nothing happens if no handler is attached.
        /// </summary>
        public MainWindowMediator.OrgTreeMenuItemClick OrgMenuItemClick;

        private MouseHook _hook;
        private bool _isCanSet;
        /// <summary>
        /// Set when the window is revealed by DisplayMainWin rather than by the mouse, so the next
        /// hook events do not dock it again straight away.
        /// </summary>
        private bool _isNoticefyShow;
        private bool _isHide;
        /// <summary>
        /// Position to restore when a docked window is shown again; the docking code in
        /// CheckIsHide, UpdateLeft and UpdateTop writes it.
        /// </summary>
        private double _oldTop;
        private double _oldLeft;
        /// <summary>
        /// Scale factors from GetDpi, used to turn VirtualScreen pixels into WPF units; they are
        /// set only when the hook is created.
        /// </summary>
        private double _dpiX;
        private double _dpiY;
        /// <summary>
        /// Tolerance, in WPF units, for how close the cursor or window must be to a screen edge to
        /// count as touching it.
        /// </summary>
        private double _border = 10d;

        public void UpdateIsAutoHideWindo()
        {
            // Turning auto-hide off reveals a window that may still be docked off-screen.
            if (!AppInitProxy.Instance.IsAutoHideWindow)
            {
                DisplayMainWin(true);
            }
        }

        public MainWindow1()
        {
            InitializeComponent();
            this.Loaded += OnLoaded;
            this.Closed += MainWindow1_Closed;
            this.DataContextChanged += this.MainWindow1_DataContextChanged;
            // Registered in the constructor, so activation requests work before Loaded;
            // DisplayMainWin ignores the bool payload.
            Messenger.Default.Register<bool>(this, "ActivateWimMain", DisplayMainWin);
        }

        private void MainWindow1_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.DataContext as MainNavControlViewModel;
            if (viewModel != null)
            {
                // Tab width is a third of the window width, rounded down to an even number: a
                // width of 301 gives 100.333, minus 0.333, so 100.
                double width = this.ActualWidth / 3d;
                viewModel.TableItemWidth = width - width % 2d;
            }
        }

        private void MainWindow1_Closed(object sender, EventArgs e)
        {
            // Releases the TRTC cloud instance, if one exists, and shuts down the application.
            ReleaseVideoMeeting();
        }

        private void DisplayMainWin(bool obj)
        {
            // Arms the two-step guard checked in HookOnOnMouseActivity, so mouse events right
            // after this reveal do not re-dock the window.
            if (_isHide)
            {
                _isNoticefyShow = true;
                _isCanSet = false;
            }
            System.Drawing.Rectangle rect = GetVirtualScreen();
            SetIsHide(false, rect);
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            try
            {
                Messenger.Default.Register<BubbleMsg>(this, "ShowBubble", ShowBubble);
                Messenger.Default.Register<string>(this, "HideBubble", HideBubble);
                CreateMouseHoot();
                // If registration or hook creation throws, the exception is only written to the
                // console and DataContext is not set.
                this.DataContext = new MainNavControlViewModel();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private void HideBubble(string obj)
        {
            Crt_bubble.Visibility = Visibility.Collapsed;
        }

        private void ShowBubble(BubbleMsg mesObj)
        {
            if (mesObj != null)
            {
                Crt_bubble.Type = mesObj.Type;
                Crt_bubble.Text = mesObj.Text;
                Crt_bubble.Visibility = Visibility.Visible;
                Crt_bubble.IsBusy = false;
                // A negative ActiveTime keeps the bubble up until a "HideBubble" message;
                // otherwise a pool thread sleeps and then collapses it on the UI thread.
                if (mesObj.ActiveTime >= 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(mesObj.ActiveTime);
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            Crt_bubble.Visibility = Visibility.Collapsed;
                        }));
                    });
                }
            }
        }

        private void WMbtMax_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState != WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
                return;
            }
            WindowState = WindowState.Normal;
        }

        private void treeviewitem_previewmouserightbuttondown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to its TreeViewItem, so a right-click on the
            // item's text or icon still finds the item.
            var treeViewItem = visualupwardsearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
            if (treeViewItem != null)
            {
                // The menu is built once per item and kept on it, chosen by the node type at first
                // right-click.
                if (treeViewItem.ContextMenu == null)
                {
                    treeViewItem.ContextMenu = GetItemRightContextMenu(treeViewItem.DataContext as PropertyNodeItem);
                }
                // Focusing the item selects it, so tvOrganList.SelectedItem is the right-clicked
                // node when treeMenu_Click reads it.
                treeViewItem.Focus();
                e.Handled = true;
            }
        }

        private static DependencyObject visualupwardsearch<T>(DependencyObject source)
        {
            // Matches the exact type only, so a subclass of T is skipped; returns null if the root
            // is reached without a match.
            while (source != null && source.GetType() != typeof(T))
            {
                source = VisualTreeHelper.GetParent(source);
            }
            return source;
        }

        private ContextMenu GetItemRightContextMenu(PropertyNodeItem node)
        {
            Style menuItemStyle = this.FindResource("MenuItemStyle") as Style;
            ContextMenu contextMenu = new ContextMenu();
            // User nodes get "send message", omitted when the node is the logged-in user, plus
            // "view info". Other nodes get "create discussion" and "send notice".
            if (node.isUserNode)
            {
                if (node.id != WelriLix.DataAccess.XMPP.MyXmppObject.RegisterUser.UserName.Trim())
                {
                    MenuItem sendMessageItem = new MenuItem();
                    sendMessageItem.Header = "发送即时消息";
                    sendMessageItem.Style = menuItemStyle;
                    sendMessageItem.Click += treeMenu_Click;
                    contextMenu.Items.Add(sendMessageItem);
                    sendMessageItem.DataContext = SEND_MESSAGE;
                }
                MenuItem userInfoItem = new MenuItem();
                userInfoItem.Header = "查看联系人资料";
                userInfoItem.Style = menuItemStyle;
                userInfoItem.Click += treeMenu_Click;
                userInfoItem.DataContext = SHOW_USER_INFOMATION;
                contextMenu.Items.Add(userInfoItem);
            }
            else
            {
                MenuItem createDiscussItem = new MenuItem();
                createDiscussItem.Header = "创建讨论组";
                createDiscussItem.Click += treeMenu_Click;
                createDiscussItem.Style = menuItemStyle;
                contextMenu.Items.Add(createDiscussItem);
                createDiscussItem.DataContext = CREATE_DISCUSS;
                MenuItem sendNoticeItem = new MenuItem();
                sendNoticeItem.Header = "发送广播通知";
                sendNoticeItem.Style = menuItemStyle;
                sendNoticeItem.Click += treeMenu_Click;
                sendNoticeItem.DataContext = SEND_NOTICE;
                contextMenu.Items.Add(sendNoticeItem);
            }
            return contextMenu;
        }

        private void treeMenu_Click(object sender, RoutedEventArgs e)
        {
            // Unboxes the action code set by GetItemRightContextMenu; the cast requires the
            // DataContext to hold an int.
            int type = (int)(sender as MenuItem).DataContext;
            if (OrgMenuItemClick != null)
            {
                OrgMenuItemClick(type, tvOrganList.SelectedItem);
            }
            e.Handled = true;
        }

        private void sendmsg_group_menu_Click(object sender, RoutedEventArgs e)
        {
            (AppFacde.GetInstance().GetMediator("MainWindow") as MainWindowMediator).sendmsg_group_menu_Click(sender, e);
        }

        private void sendProiectMsg_menu_Click(object sender, RoutedEventArgs e)
        {
            (AppFacde.GetInstance().GetMediator("MainWindow") as MainWindowMediator).SendProiectMeg_Click(sender, e);
        }

        private void showHistoryDiscussGroup_menu_Click(object sender, RoutedEventArgs e)
        {
            ShowGroupHistory(sender, e);
        }

        private void sendboardcastDiscussGroup_menu_Click(object sender, RoutedEventArgs e)
        {
            (AppFacde.GetInstance().GetMediator("MainWindow") as MainWindowMediator).btnSendNotice_Click(sender, null);
        }

        private void AlterDisplayName_group_OnClick(object sender, RoutedEventArgs e)
        {
            ModifyGroupDisplayName(sender, e);
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void CreateMouseHoot()
        {
            // In a process whose name contains "vshost" no hook is installed and _dpiX/_dpiY stay
            // zero.
            if (Process.GetCurrentProcess().ProcessName.Contains("vshost"))
            {
                return;
            }
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                _dpiX = GetDpi(graphics.DpiX);
                _dpiY = GetDpi(graphics.DpiY);
            }
            _hook = new MouseHook(_dpiX, _dpiY);
            _hook.OnMouseActivity += HookOnOnMouseActivity;
            _hook.Start();
        }

        private double GetDpi(float dpi)
        {
            // Only 96, 120, 144 and 192 dpi are recognised; any other value, e.g. 168, is treated
            // as a factor of 1.
            if (dpi == 96f)
            {
                return 1d;
            }
            if (dpi == 120f)
            {
                return 1.25;
            }
            if (dpi == 144f)
            {
                return 1.5;
            }
            if (dpi == 192f)
            {
                return 2d;
            }
            return 1d;
        }

        private System.Drawing.Rectangle GetVirtualScreen()
        {
            System.Drawing.Rectangle screen = System.Windows.Forms.SystemInformation.VirtualScreen;
            // Converts pixel bounds to WPF units: a 1920×1080 virtual screen at factor 1.5 becomes
            // 1280×720.
            return new System.Drawing.Rectangle((int)(screen.Left / _dpiX), (int)(screen.Top / _dpiX), (int)(screen.Width / _dpiX), (int)(screen.Height / _dpiY));
        }

        private void SetIsHide(bool isHide, System.Drawing.Rectangle rect)
        {
            // Hiding only records the flag, because CheckIsHide has already moved the window
            // off-screen; showing restores the saved position.
            if (!isHide)
            {
                if (_isHide == isHide)
                {
                    return;
                }
                // The saved position is clamped into the virtual screen, so a window saved partly
                // off the screen comes back fully visible.
                double left = _oldLeft;
                if (left < rect.Left)
                {
                    left = rect.Left;
                }
                else if (left + this.ActualWidth > rect.Right)
                {
                    left = rect.Right - this.ActualWidth;
                }
                double top = _oldTop;
                if (top + this.ActualHeight > rect.Bottom)
                {
                    top = rect.Bottom - this.ActualHeight;
                }
                if (top < rect.Top)
                {
                    top = rect.Top;
                }
                Left = left;
                Top = top;
                // Toggling Topmost brings the window to the front without leaving it always on
                // top.
                Topmost = true;
                Topmost = false;
            }
            _isHide = isHide;
        }

        private void HookOnOnMouseActivity(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The hook calls in on its own thread, so all window access is marshalled to the UI
            // thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (!AppInitProxy.Instance.IsAutoHideWindow)
                {
                    if (_isHide)
                    {
                        DisplayMainWin(true);
                    }
                    return;
                }
                System.Drawing.Rectangle rect = GetVirtualScreen();
                if (_isHide)
                {
                    if (CheckMouseIsWindowBorder(e, rect))
                    {
                        SetIsHide(false, rect);
                    }
                }
                else
                {
                    // After a message-driven reveal, the first Delta 0 event only arms _isCanSet.
                    // A later Delta 1 or 2 event clears the guard and runs the edge check.
                    if (e.Delta == 0 && _isNoticefyShow && !_isCanSet)
                    {
                        _isCanSet = true;
                        return;
                    }
                    if ((e.Delta == 1 || e.Delta == 2) && _isNoticefyShow && _isCanSet)
                    {
                        _isNoticefyShow = false;
                        CheckIsHide(e, rect);
                        return;
                    }
                    // Without a pending reveal, only Delta 0 events can dock the window.
                    if (e.Delta == 0)
                    {
                        CheckIsHide(e, rect);
                    }
                }
            }));
        }

        private bool CheckMouseIsWindowBorder(System.Windows.Forms.MouseEventArgs e, System.Drawing.Rectangle rect)
        {
            // Cursor within _border of the top edge and horizontally over the window: with
            // rect.Top 0, e.Y 8 gives -2 <= 0, so it reveals.
            if (e.Y - _border <= rect.Top && e.X >= Left && e.X <= Left + this.ActualWidth)
            {
                return true;
            }
            if (e.X - _border <= rect.Left && e.Y >= Top && e.Y <= Top + this.ActualHeight)
            {
                return true;
            }
            // The right-edge case needs the window to be away from the left edge, as it is when
            // docked right with Left at rect.Right.
            if (Left > rect.Left + _border && e.X + _border >= rect.Right && e.Y >= Top && e.Y <= Top + this.ActualHeight)
            {
                return true;
            }
            return false;
        }

        private void CheckIsHide(System.Windows.Forms.MouseEventArgs e, System.Drawing.Rectangle rect)
        {
            // The cursor is clamped into the virtual screen before the hit test against the
            // window.
            int x = e.X;
            int y = e.Y;
            if (x < rect.Left)
            {
                x = rect.Left;
            }
            if (x > rect.Right)
            {
                x = rect.Right;
            }
            if (y < rect.Top)
            {
                y = rect.Top;
            }
            if (y > rect.Bottom)
            {
                y = rect.Bottom;
            }
            // While the cursor is over the window, it never docks, and any pending-reveal guard is
            // cleared.
            if (x >= Left && x <= Left + this.ActualWidth && y >= Top && y <= Top + this.ActualHeight)
            {
                _isNoticefyShow = false;
                return;
            }
            if (!_isNoticefyShow)
            {
                // Edges are tried in order top, left, right; e.g. Top 5 with rect.Top 0 gives -5 <
                // 0, so the window docks above the screen.
                if (Top - _border < rect.Top)
                {
                    SetIsHide(true, rect);
                    _oldTop = rect.Top;
                    UpdateLeft(rect);
                    return;
                }
                if (Left - _border < rect.Left)
                {
                    SetIsHide(true, rect);
                    _oldLeft = rect.Left;
                    // Moves the window fully past the left edge; _oldLeft keeps it flush with the
                    // edge when it is revealed.
                    Left = rect.Left - this.ActualWidth;
                    UpdateTop(rect);
                    return;
                }
                if (Left + this.ActualWidth + _border > rect.Right)
                {
                    SetIsHide(true, rect);
                    _oldLeft = rect.Right - this.ActualWidth;
                    Left = rect.Right;
                    UpdateTop(rect);
                }
            }
        }

        /// <summary>
        /// Clamps the window horizontally into the screen, saves that as the restore position, and
        /// moves the window just above the top edge.
        /// </summary>
        private void UpdateLeft(System.Drawing.Rectangle rect)
        {
            double left = Left;
            if (left < rect.Left)
            {
                left = rect.Left;
            }
            else if (left + this.ActualWidth > rect.Right)
            {
                left = rect.Right - this.ActualWidth;
            }
            Top = rect.Top - this.ActualHeight;
            _oldLeft = left;
            Left = left;
        }

        /// <summary>
        /// Clamps the window vertically into the screen and saves that as the restore position for
        /// a side-docked window.
        /// </summary>
        private void UpdateTop(System.Drawing.Rectangle rect)
        {
            double top = Top;
            if (top + this.ActualHeight > rect.Bottom)
            {
                top = rect.Bottom - this.ActualHeight;
            }
            if (top < rect.Top)
            {
                top = rect.Top;
            }
            _oldTop = top;
            Top = _oldTop;
        }

        private void ListViewContextMenu_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var groupinfo = listUserGroup.SelectedItem as GroupInfoModelBase;

            // With nothing selected, the rename item keeps its previous visibility.
            if (groupinfo == null)
                return;

            // Only group admins see the display-name rename item.
            AlterDisplayName_group_menu.Visibility = GroupFactory.GetGroupIsAdmin(groupinfo) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

        }

        #region 各功能区的分部方法（实现在 MainWindow.Chat/Groups/Live.cs）
        partial void ShowGroupHistory(object sender, RoutedEventArgs e);
        partial void ModifyGroupDisplayName(object sender, RoutedEventArgs e);
        partial void ReleaseVideoMeeting();
        #endregion
    }
}
