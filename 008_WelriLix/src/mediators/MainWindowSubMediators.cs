/*
 * Holds five small controllers attached to the main window: a tray icon that shows balloon hints
 * for unread messages and can reopen or exit the app, the online-status combo box, the colleague
 * search box, an idle timer that switches status automatically, and the close-confirmation popup.
 * Three derive from MediatorBase and do their wiring in InitUI, while MainSearchMediator hooks its
 * events in its constructor. They share state only through singletons such as UserStatusProxy,
 * XMPPServerProxy, AppInitProxy and Messenger.Default. Messenger callbacks that touch the UI are
 * marshalled onto the main window's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using Forms = System.Windows.Forms;

namespace WelriLix.mediators
{
    /// <summary>
    /// 托盘图标：双击显示主窗口，菜单可打开主窗口或退出
    /// </summary>
    public class AppNotifyIconMediator : MediatorBase
    {
        public delegate void ReadMessageHandel(IChatMessageModel model);

        /// <summary>
        /// 用户在托盘中选了一条消息
        /// </summary>
        public static event ReadMessageHandel ReadMessage;

        private readonly MainWindow1 _main;
        private Forms.NotifyIcon _notifyIcon;

        /// <summary>
        /// 最后一条提示的未读消息，点击提示时打开
        /// </summary>
        private IChatMessageModel _unreadMessage;

        public AppNotifyIconMediator(MainWindow1 ui)
            : base(MediatorNameTypeEnum.AppNotifyIconMediator.ToString(), ui)
        {
            _main = ui;
        }

        /// <summary>
        /// Builds the tray icon from the entry assembly's own icon, with a two-item menu.
        /// Double-click and the first menu item both restore the main window, and clicking a
        /// balloon opens the pending message.
        /// </summary>
        protected override void InitUI()
        {
            base.InitUI();
            var menu = new Forms.ContextMenu();
            menu.MenuItems.Add("打开主界面", (sender, e) => ShowMain());
            menu.MenuItems.Add("退出", (sender, e) => Exit());
            _notifyIcon = new Forms.NotifyIcon
            {
                Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location),
                Text = "WelriLix",
                ContextMenu = menu,
                Visible = true
            };
            _notifyIcon.DoubleClick += (sender, e) => ShowMain();
            _notifyIcon.BalloonTipClicked += (sender, e) => ReadUnreadMessage();
            // Every received message passes through ShowUnreadMessage, which filters out those
            // that need no hint.
            Messenger.Default.Register<IChatMessageModel>(this, MessengerTokenEnum.ReceiveMessage, ShowUnreadMessage);
        }

        public override List<string> LstNotification()
        {
            var lst = base.LstNotification();
            // Adding _readMessage is what lets RefreshUI receive the read-message hotkey
            // notification.
            lst.Add(NotificationName._readMessage);
            return lst;
        }

        /// <summary>
        /// 阅读消息热键：打开等待阅读的消息
        /// </summary>
        public override void RefreshUI(INotification action)
        {
            base.RefreshUI(action);
            if (action.GetNotificationType() == NotificationName._readMessage)
            {
                ReadUnreadMessage();
            }
        }

        /// <summary>
        /// 打开等待阅读的消息，读过即清除
        /// </summary>
        private void ReadUnreadMessage()
        {
            // The pending message is taken and cleared before the event is raised, so a second
            // read finds nothing. With nothing pending, subscribers receive null.
            var model = _unreadMessage;
            _unreadMessage = null;
            OnReadMessage(model);
        }

        /// <summary>
        /// 没有打开会话窗口时收到的消息和收到的通知：托盘提示，点击打开会话或通知
        /// </summary>
        private void ShowUnreadMessage(IChatMessageModel model)
        {
            // 会话窗口的调停者以目标ID注册；通知的目标ID是发送人，会话窗口不显示通知
            if (!MessageCatcheProxy.GetMessageIsReceive(model) || (!(model is noticeMessageModel) && _facde.GetMediator(model.TargetId) != null))
            {
                return;
            }
            // Only the latest message is kept, so a newer hint replaces the one a click would have
            // opened. The icon check covers a message that arrives after DisposeIcon.
            _main.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_notifyIcon == null)
                {
                    return;
                }
                _unreadMessage = model;
                var user = UserProxy.Instance.GetUserBy(model.FromUserNo);
                // The balloon shows for 3000 ms with the sender's user name, or the raw user
                // number when the user is unknown.
                _notifyIcon.ShowBalloonTip(3000, "新消息", user != null ? user.UserName : model.FromUserNo, Forms.ToolTipIcon.Info);
            }));
        }

        /// <summary>
        /// 打开选中的消息
        /// </summary>
        public static void OnReadMessage(IChatMessageModel model)
        {
            // With no subscribers, the ?. call does nothing.
            ReadMessage?.Invoke(model);
        }

        private void ShowMain()
        {
            // The window is shown, un-minimized and then activated, so a hidden or minimized
            // window comes back to the front.
            _main.Dispatcher.BeginInvoke(new Action(() =>
            {
                _main.Show();
                if (_main.WindowState == WindowState.Minimized)
                {
                    _main.WindowState = WindowState.Normal;
                }
                _main.Activate();
            }));
        }

        private void Exit()
        {
            // Logs out and releases the login mutex before the icon is removed. The icon is
            // disposed before Environment.Exit so it does not stay in the tray.
            XMPPServerProxy.Instance.LoginOut();
            new IsUserLogin().UnLogin(App.SystemMutex);
            DisposeIcon();
            Environment.Exit(Environment.ExitCode);
        }

        protected override void window_Closed(object sender, EventArgs e)
        {
            base.window_Closed(sender, e);
            DisposeIcon();
        }

        private void DisposeIcon()
        {
            // Also removes the messenger registration. The null check lets this run twice, once
            // from Exit and once from window_Closed.
            Messenger.Default.Unregister(this);
            if (_notifyIcon != null)
            {
                _notifyIcon.Visible = false;
                _notifyIcon.Dispose();
                _notifyIcon = null;
            }
        }
    }

    /// <summary>
    /// 主窗口的在线状态下拉框
    /// </summary>
    public class MainUserStateMediator : MediatorBase
    {
        /// <summary>
        /// The order of this array is the order of the combo box items.
        /// </summary>
        private static readonly UserState[] States =
        {
            UserState.Online, UserState.Busy, UserState.Leaveing, UserState.Disturb, UserState.Offline
        };

        private readonly MainWindow1 _main;
        private bool _isSetting;

        public MainUserStateMediator(MainWindow1 ui)
            : base("MainUserStateMediator", ui)
        {
            _main = ui;
        }

        protected override void InitUI()
        {
            base.InitUI();
            foreach (var state in States)
            {
                // Each item's Tag holds its UserState, so selection and display map back to the
                // enum without parsing text.
                _main.btnState.Items.Add(new ComboBoxItem { Content = UserStatus.GetUserStatus(state), Tag = state });
            }
            ShowState(UserStatusProxy.Instance.CurrentUserStatus());
            _main.btnState.SelectionChanged += BtnStateOnSelectionChanged;
            Messenger.Default.Register<State>(this, MessengerTokenEnum.UserStatusChanged, state =>
            {
                // Only status changes for the signed-in user update the combo box.
                if (state != null && state.UserNo == UserProxy.Instance.CurrentUserNo)
                {
                    _main.Dispatcher.BeginInvoke(new Action(() => ShowState(state)));
                }
            });
        }

        private void ShowState(State state)
        {
            var userState = state == null ? UserState.Offline : state.UserState;
            // The flag brackets the programmatic selection so BtnStateOnSelectionChanged does not
            // send the displayed state back to the server. A null state shows as Offline, and a
            // state with no matching item leaves nothing selected.
            _isSetting = true;
            _main.btnState.SelectedItem = _main.btnState.Items.OfType<ComboBoxItem>()
                .FirstOrDefault(item => (UserState)item.Tag == userState);
            _isSetting = false;
        }

        private void BtnStateOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = _main.btnState.SelectedItem as ComboBoxItem;
            if (_isSetting || item == null)
            {
                return;
            }
            // Only a user's own choice reaches this call, since programmatic selections are
            // filtered by _isSetting or have no item.
            XMPPServerProxy.Instance.StatusChanged((UserState)item.Tag);
        }
    }

    /// <summary>
    /// 主窗口搜索：按姓名、用户号或拼音查找同事，双击打开会话
    /// </summary>
    public class MainSearchMediator
    {
        private readonly MainWindow1 _main;

        /// <summary>
        /// Unlike the other classes here, this one is not a mediator; its handlers are wired in the
        /// constructor and never removed.
        /// </summary>
        public MainSearchMediator(MainWindow1 ui)
        {
            _main = ui;
            _main.txtSearchText.TextChanged += TxtSearchTextOnTextChanged;
            _main.tvwSearch.MouseDoubleClick += TvwSearchOnMouseDoubleClick;
        }

        private void TxtSearchTextOnTextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty or whitespace-only query hides the result tree and shows the organization
            // tree again.
            string text = (_main.txtSearchText.Text ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                _main.tvwSearch.ItemsSource = null;
                _main.tvwSearch.Visibility = Visibility.Collapsed;
                _main.organGroup.Visibility = Visibility.Visible;
                return;
            }
            _main.tvwSearch.ItemsSource = Search(text);
            _main.tvwSearch.Visibility = Visibility.Visible;
            _main.organGroup.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 姓名、用户号包含搜索文字，或拼音以其开头的用户节点
        /// </summary>
        public static List<proxys.vos.PropertyNodeItem> Search(string text)
        {
            var result = new List<proxys.vos.PropertyNodeItem>();
            // Scans every known user. Users without an organization node, and nodes already added,
            // are skipped, so each node appears at most once.
            foreach (var user in UserProxy.Instance.GetAll())
            {
                var node = OrganizationDataProxy.GetUserNodeItem(user.UserNo);
                if (node == null || result.Contains(node))
                {
                    continue;
                }
                // Name and user number use a case-sensitive substring test, and pinyin uses a
                // case-insensitive prefix test. For text "zh", pinyin "Zhangsan" matches while
                // "azhang" does not.
                bool match = (user.UserName ?? string.Empty).Contains(text)
                             || (user.UserNo ?? string.Empty).Contains(text)
                             || (node.DisplayNamePinYin ?? new List<string>()).Any(p => p.StartsWith(text, StringComparison.OrdinalIgnoreCase));
                if (match)
                {
                    result.Add(node);
                }
            }
            return result;
        }

        private void TvwSearchOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var node = _main.tvwSearch.SelectedItem as proxys.vos.PropertyNodeItem;
            if (node != null && node.isUserNode)
            {
                // Only user nodes open a chat, identified by node.id.
                facd.AppFacde.GetInstance().SendNotification("OpenChatWindow", node.id);
            }
        }
    }

    /// <summary>
    /// 无操作时自动切换状态：鼠标键盘在设定分钟内无操作时切到设定状态，有操作后恢复在线
    /// </summary>
    public class MainSystemStateMediator : MediatorBase
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        private DispatcherTimer _timer;
        private bool _isAutoChanged;

        public MainSystemStateMediator(MainWindow1 ui)
            : base("MainSystemStateMediator", ui)
        {
        }

        protected override void InitUI()
        {
            base.InitUI();
            // Settings are reread on every 30-second tick, so changes take effect without a
            // restart. Status switches can lag the idle threshold by up to 30 seconds.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(30) };
            _timer.Tick += (sender, e) => CheckNoAction();
            _timer.Start();
        }

        private void CheckNoAction()
        {
            // The feature is off unless the setting parses as true. A missing, unparsable or
            // non-positive minute count also skips the check.
            if (!bool.TryParse(AppInitProxy.Instance.GetParameterValue(SettingParameterName.ISNOACTIONOFMOUSE), out bool enabled) || !enabled)
            {
                return;
            }
            int minutes;
            if (!int.TryParse(AppInitProxy.Instance.GetParameterValue(SettingParameterName.NOACTIONTIME), out minutes) || minutes <= 0)
            {
                return;
            }
            UserState noActionState;
            // Parsing ignores case; an unparsable state falls back to Leaveing.
            if (!Enum.TryParse(AppInitProxy.Instance.GetParameterValue(SettingParameterName.NOACTIONSTATE), true, out noActionState))
            {
                noActionState = UserState.Leaveing;
            }
            var current = UserStatusProxy.Instance.CurrentUserStatus();
            if (current == null)
            {
                return;
            }
            bool idle = GetIdleTime() >= TimeSpan.FromMinutes(minutes);
            // Only an Online user is switched, and _isAutoChanged records that this timer made the
            // switch.
            if (idle && current.UserState == UserState.Online)
            {
                _isAutoChanged = true;
                XMPPServerProxy.Instance.StatusChanged(noActionState);
            }
            else if (!idle && _isAutoChanged)
            {
                _isAutoChanged = false;
                // On activity, the status returns to Online only if it is still the idle state, so
                // a status the user picked in the meantime is kept.
                if (current.UserState == noActionState)
                {
                    XMPPServerProxy.Instance.StatusChanged(UserState.Online);
                }
            }
        }

        private static TimeSpan GetIdleTime()
        {
            // GetLastInputInfo requires cbSize to be set to the struct size, 8 bytes here, before
            // the call.
            var info = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)) };
            if (!GetLastInputInfo(ref info))
            {
                // A failed call counts as no idle time, so it never triggers the idle switch.
                return TimeSpan.Zero;
            }
            // Both values are millisecond tick counts that wrap at 2^32. Unsigned unchecked
            // subtraction keeps the difference correct across a wrap: TickCount 1000 and dwTime
            // 4294966296 give 2000 ms.
            return TimeSpan.FromMilliseconds(unchecked((uint)Environment.TickCount - info.dwTime));
        }

        protected override void window_Closed(object sender, EventArgs e)
        {
            base.window_Closed(sender, e);
            // Stopping the timer keeps it from ticking after the window is gone.
            _timer?.Stop();
        }
    }

    /// <summary>
    /// 关闭主窗口的提示：最小化或退出，可选不再提示；结果放在窗口的 Tag（Min、Close、Cancel）
    /// </summary>
    public class CloseWindowTipMediator : PopUpMangerMediator
    {
        private readonly CloseWindowTip _tip;

        public CloseWindowTipMediator(Window ui)
            : base(POPWindowType.CloseWindowTip.ToString(), ui)
        {
            _tip = ui as CloseWindowTip;
            // Cancel is the default, so any close other than the confirm button reads as Cancel.
            ui.Tag = "Cancel";
        }

        protected override void InitUI()
        {
            base.InitUI();
            _tip.btConfirm.Click += BtConfirmOnClick;
            _tip.btConsole.Click += BtConsoleOnClick;
        }

        private void BtConfirmOnClick(object sender, RoutedEventArgs e)
        {
            bool isMin = _tip.rbMin.IsChecked == true;
            _tip.Tag = isMin ? "Min" : "Close";
            if (_tip.cbNoMessage.IsChecked == true)
            {
                // With cbNoMessage checked, the chosen action is also saved as the
                // CLOSEMAINFORMACTION setting.
                AppInitProxy.Instance.UpdateParameterValue(SettingParameterName.CLOSEMAINFORMACTION,
                    (isMin ? CloseMainAction.Min : CloseMainAction.Close).ToString());
            }
            CloseWindow();
        }

        private void BtConsoleOnClick(object sender, RoutedEventArgs e)
        {
            _tip.Tag = "Cancel";
            CloseWindow();
        }

        /// <summary>
        /// Unhooks both buttons and, if the pop window manager is registered, asks it to dispose
        /// the CloseWindowTip entry before the base cleanup runs.
        /// </summary>
        public override void Dispose()
        {
            _tip.btConfirm.Click -= BtConfirmOnClick;
            _tip.btConsole.Click -= BtConsoleOnClick;
            ((PopWindowMangerProxy)_facde.GetProxy(ProxyName.PopWindowMangerProxy))?.Dispose(POPWindowType.CloseWindowTip.ToString());
            base.Dispose();
        }
    }
}
