/*
 * Runs the message manager popup, which lists contacts, groups and discussion groups and shows the
 * chosen item's history one page at a time in a RichTextBox, with a Navigator for paging. A
 * selection or a refresh goes through ShowLastPage to the newest page, a navigator page change
 * reloads only that page, and a clear deletes the records after the user confirms. Notices and
 * content search work the same way, but search pages over a result list held in memory. A call to
 * ShowMessageRecord made before InitUI is stored in _pendingArgs and replayed when InitUI ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.messagemanager;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.Ui.Controls.WPF.Controls;

namespace WelriLix.mediators
{
    /// <summary>
    /// 消息管理器：联系人、群（含项目群）、讨论组的聊天记录和收到的通知（按页查看、刷新、清空），按内容搜索联系人的聊天记录
    /// </summary>
    public class MessageManageMediator : PopUpMangerMediator
    {
        /// <summary>
        /// 每页的条数
        /// </summary>
        private const int PageSize = 20;

        /// <summary>
        /// 搜索的时间范围（天），0为全部
        /// </summary>
        private static readonly int[] SearchDays = { 0, 7, 30, 90 };

        /// <summary>
        /// The window whose named controls InitUI wires up.
        /// </summary>
        private readonly MessageManage _ui;
        /// <summary>
        /// A random key made once per instance and passed to HistoryMessageHelper.AppendMessage for
        /// every page this window renders.
        /// </summary>
        private readonly string _fileReceiveKey = Guid.NewGuid().ToString("N");
        /// <summary>
        /// One-to-one chat records, keyed by the contact's UserNo.
        /// </summary>
        private readonly MessageRecordProxy _chatRecord = new MessageRecordProxy(MessageRecordProxy.WhisperMessageRecord);
        /// <summary>
        /// One proxy serves both the group list and the discussion list, keyed by GroupName.
        /// </summary>
        private readonly MessageRecordProxy _groupRecord = new MessageRecordProxy(MessageRecordProxy.GroupMessageRecord);
        /// <summary>
        /// Fetched from the facade in InitUI and null until then, so the notice methods work only
        /// after initialisation.
        /// </summary>
        private NoticeMessageProxy _noticeRecord;

        private bool _isInit;
        /// <summary>
        /// Holds only the latest ShowMessageRecord call made before InitUI; an earlier pending call
        /// is overwritten.
        /// </summary>
        private ShowMessageRecordArgs _pendingArgs;
        /// <summary>
        /// Kept so that paging through search results never queries again; each Search replaces it.
        /// </summary>
        private List<IChatMessageModel> _searchResult = new List<IChatMessageModel>();

        public MessageManageMediator(MessageManage ui)
            : base(POPWindowType.MessageManage.ToString(), ui)
        {
            _ui = ui;
        }

        /// <summary>
        /// The order matters: item sources and handlers are set up first, and only then is _isInit
        /// set and any pending request replayed.
        /// </summary>
        protected override void InitUI()
        {
            base.InitUI();
            // The DisplayMemberPath values are property names: User.UserName for contacts and
            // GroupInfoModelBase.NodeName for groups.
            _ui.lvwUser.DisplayMemberPath = "UserName";
            _ui.lvwGroup.DisplayMemberPath = "NodeName";
            _ui.lvwDiscussGroup.DisplayMemberPath = "NodeName";
            // This source must stay a List<User>, because ShowMessageRecord casts ItemsSource back
            // to one and inserts into it.
            _ui.lvwUser.ItemsSource = GetChatUsers();
            // 群和项目群同在群页
            _ui.lvwGroup.ItemsSource = new CompositeCollection
            {
                new CollectionContainer { Collection = GroupFactory.GetGroupItems("group_") },
                new CollectionContainer { Collection = GroupFactory.GetGroupItems("third_") }
            };
            // Discussion groups are the items GroupFactory returns for the "dis_" prefix; the
            // group tab combines "group_" and "third_".
            _ui.lvwDiscussGroup.ItemsSource = GroupFactory.GetGroupItems("dis_");

            // Each handler reads the current selection when the event fires, so a selection that
            // becomes null clears the pane and resets the navigator through ShowLastPage.
            _ui.lvwUser.SelectionChanged += (sender, e) => ShowLastPage(_chatRecord, SelectedUserNo, _ui.rtxtPersion, _ui.nvgPersion, _ui.lblPersion, SelectedUserName);
            _ui.lvwGroup.SelectionChanged += (sender, e) => ShowLastPage(_groupRecord, SelectedGroupName(_ui.lvwGroup), _ui.rtxtGroup, _ui.nvgGroup, _ui.lblGroup, SelectedNodeName(_ui.lvwGroup));
            _ui.lvwDiscussGroup.SelectionChanged += (sender, e) => ShowLastPage(_groupRecord, SelectedGroupName(_ui.lvwDiscussGroup), _ui.rtxtDiscuss, _ui.nvgDiscuss, _ui.lblDiscuss, SelectedNodeName(_ui.lvwDiscussGroup));

            // A page change reloads just that page and leaves the navigator's count alone.
            _ui.nvgPersion.PageChanged += (sender, e) => ShowPage(_chatRecord, SelectedUserNo, _ui.rtxtPersion, e.CurrentPageIndex);
            _ui.nvgGroup.PageChanged += (sender, e) => ShowPage(_groupRecord, SelectedGroupName(_ui.lvwGroup), _ui.rtxtGroup, e.CurrentPageIndex);
            _ui.nvgDiscuss.PageChanged += (sender, e) => ShowPage(_groupRecord, SelectedGroupName(_ui.lvwDiscussGroup), _ui.rtxtDiscuss, e.CurrentPageIndex);

            // Refresh repeats the selection path, so it re-counts the records and jumps back to
            // the last page.
            _ui.btnRefreshPersionMessage.Click += (sender, e) => ShowLastPage(_chatRecord, SelectedUserNo, _ui.rtxtPersion, _ui.nvgPersion, _ui.lblPersion, SelectedUserName);
            _ui.btnRefreshGroupMessage.Click += (sender, e) => ShowLastPage(_groupRecord, SelectedGroupName(_ui.lvwGroup), _ui.rtxtGroup, _ui.nvgGroup, _ui.lblGroup, SelectedNodeName(_ui.lvwGroup));
            _ui.btnRefreshDiscussMessage.Click += (sender, e) => ShowLastPage(_groupRecord, SelectedGroupName(_ui.lvwDiscussGroup), _ui.rtxtDiscuss, _ui.nvgDiscuss, _ui.lblDiscuss, SelectedNodeName(_ui.lvwDiscussGroup));
            // The group and discussion clears both delete through _groupRecord, keyed by the
            // selected GroupName.
            _ui.btnClearPersionMessage.Click += (sender, e) => ClearMessage(_chatRecord, SelectedUserNo, _ui.rtxtPersion, _ui.nvgPersion);
            _ui.btnClearGroupMessage.Click += (sender, e) => ClearMessage(_groupRecord, SelectedGroupName(_ui.lvwGroup), _ui.rtxtGroup, _ui.nvgGroup);
            _ui.btnClearDiscussMessage.Click += (sender, e) => ClearMessage(_groupRecord, SelectedGroupName(_ui.lvwDiscussGroup), _ui.rtxtDiscuss, _ui.nvgDiscuss);

            // 系统消息页：收到的通知，打开时显示最后一页
            _noticeRecord = _facde.GetProxy(typeof(NoticeMessageProxy).Name) as NoticeMessageProxy;
            // The notice pane has no target, so its page handlers take only the page index.
            _ui.nvgSystem.PageChanged += (sender, e) => ShowNoticePage(e.CurrentPageIndex);
            _ui.btnRefreshSystemMessage.Click += (sender, e) => ShowNoticeLastPage();
            _ui.btnClearSystemMessage.Click += (sender, e) => ClearNotice();
            // Notices need no selection, so their last page is loaded as soon as the window opens.
            ShowNoticeLastPage();

            // The order of these entries must match SearchDays, because Search uses SelectedIndex
            // to look up the day count.
            _ui.cboSearchTime.ItemsSource = new[] { "全部", "最近一周", "最近一个月", "最近三个月" };
            _ui.cboSearchTime.SelectedIndex = 0;
            _ui.btnSearch.Click += (sender, e) => Search();
            // The popup is closed before the search runs.
            _ui.btnSearchData.Click += (sender, e) =>
            {
                _ui.popOption.IsOpen = false;
                Search();
            };
            _ui.nvgSearch.PageChanged += (sender, e) => ShowSearchPage(e.CurrentPageIndex);
            // This only returns to the history view and keeps the search results.
            _ui.btnRestPersionMessage.Click += (sender, e) => SetSearchVisible(false);

            // Any ShowMessageRecord call from here on runs at once, since the lists and handlers
            // now exist.
            _isInit = true;
            if (_pendingArgs != null)
            {
                ShowMessageRecord(_pendingArgs);
                _pendingArgs = null;
            }
        }

        /// <summary>
        /// 窗口关闭时从弹出窗口管理中释放，下次打开时重新创建
        /// </summary>
        public override void Dispose()
        {
            PopWindowMangerProxy.Instance.Dispose(Key);
            // base.Dispose removes the close and minimise button handlers.
            base.Dispose();
        }

        /// <summary>
        /// 显示指定联系人或群的聊天记录
        /// </summary>
        public void ShowMessageRecord(ShowMessageRecordArgs args)
        {
            // Before InitUI the lists are empty and have no handlers, so the request is parked and
            // InitUI replays it.
            if (!_isInit)
            {
                _pendingArgs = args;
                return;
            }
            // Selecting the item raises SelectionChanged, and that handler loads the history, so
            // this branch only chooses the tab and the item.
            if (args.Target is User)
            {
                var user = args.Target as User;
                var users = _ui.lvwUser.ItemsSource as List<User>;
                var item = users.FirstOrDefault(u => u.UserNo == user.UserNo);
                if (item == null)
                {
                    // A contact with no history yet is put at the top; List<User> raises no change
                    // notifications, so Items.Refresh is needed for it to appear.
                    users.Insert(0, user);
                    _ui.lvwUser.Items.Refresh();
                    item = user;
                }
                _ui.tabControl1.SelectedItem = _ui.tbiPersion;
                _ui.lvwUser.SelectedItem = item;
            }
            else if (args.Target is GroupInfoModelBase)
            {
                // Discussion chats go to the discussion list on tabItem3, and every other ChatType
                // goes to the group list on tabItem2.
                bool isDiscuss = args.ChatType == ChatType.Discussion;
                ListView list = isDiscuss ? _ui.lvwDiscussGroup : _ui.lvwGroup;
                _ui.tabControl1.SelectedItem = isDiscuss ? _ui.tabItem3 : _ui.tabItem2;
                // Groups are matched by GroupName; if none matches, the selection becomes null and
                // the pane is cleared.
                list.SelectedItem = list.Items.Cast<GroupInfoModelBase>()
                    .FirstOrDefault(g => g.GroupName == (args.Target as GroupInfoModelBase).GroupName);
            }
        }

        /// <summary>
        /// 有单聊记录的联系人
        /// </summary>
        private List<User> GetChatUsers()
        {
            // Each record is mapped to the party who is not the current user, and blank numbers or
            // the user's own number are then dropped. For example, with current user A, the
            // records A→B, C→A and B→A yield B, C, B, which Distinct makes B, C; numbers UserProxy
            // cannot resolve are left out.
            string currentUserNo = UserProxy.Instance.CurrentUserNo;
            var records = _chatRecord.GetChatUsers() ?? new List<IChatMessageModel>();
            return records.Select(m => m.FromUserNo == currentUserNo ? m.ToUserNo : m.FromUserNo)
                .Where(no => !string.IsNullOrEmpty(no) && no != currentUserNo)
                .Distinct()
                .Select(no => UserProxy.Instance.GetUserBy(no))
                .Where(u => u != null)
                .ToList();
        }

        /// <summary>
        /// Null when nothing is selected; the record methods read null as having no target.
        /// </summary>
        private string SelectedUserNo
        {
            get
            {
                var user = _ui.lvwUser.SelectedItem as User;
                return user == null ? null : user.UserNo;
            }
        }

        private string SelectedUserName
        {
            get
            {
                var user = _ui.lvwUser.SelectedItem as User;
                return user == null ? null : user.UserName;
            }
        }

        /// <summary>
        /// GroupName is the key for the records, while NodeName below is the title shown in the
        /// label.
        /// </summary>
        private static string SelectedGroupName(ListView list)
        {
            var group = list.SelectedItem as GroupInfoModelBase;
            return group == null ? null : group.GroupName;
        }

        private static string SelectedNodeName(ListView list)
        {
            var group = list.SelectedItem as GroupInfoModelBase;
            return group == null ? null : group.NodeName;
        }

        /// <summary>
        /// 显示最后一页
        /// </summary>
        private void ShowLastPage(MessageRecordProxy record, string targetId, RichTextBox box, Navigator navigator, Label title, string name)
        {
            // The search view is hidden so the history pane is the one shown.
            SetSearchVisible(false);
            title.Content = name;
            box.Document.Blocks.Clear();
            if (string.IsNullOrEmpty(targetId))
            {
                // With no target the pane stays empty and the navigator is emptied.
                navigator.TotalCount = 0;
                return;
            }
            // PageSize and TotalCount are both set before PageCount is read, so the jump lands on
            // the last page for 20 records per page.
            navigator.PageSize = PageSize;
            navigator.TotalCount = record.GetCount(targetId);
            navigator.PageIndex = navigator.PageCount;
            // If the navigator reports no pages, the index is below 1 and ShowPage leaves the pane
            // empty.
            ShowPage(record, targetId, box, navigator.PageIndex);
        }

        private void ShowPage(MessageRecordProxy record, string targetId, RichTextBox box, int pageIndex)
        {
            // The pane is cleared before the checks, so an invalid request never leaves an old
            // page on screen.
            box.Document.Blocks.Clear();
            if (string.IsNullOrEmpty(targetId) || pageIndex < 1)
            {
                return;
            }
            // The target goes into UserNo for groups too; which table is read depends on the
            // proxy.
            var models = record.GetList(new userHistoryModel { UserNo = targetId, PageIndex = pageIndex, PageSize = PageSize });
            new HistoryMessageHelper().AppendMessage(models, box, _fileReceiveKey);
            box.ScrollToEnd();
        }

        /// <summary>
        /// 清空聊天记录
        /// </summary>
        private void ClearMessage(MessageRecordProxy record, string targetId, RichTextBox box, Navigator navigator)
        {
            // With nothing selected there is nothing to delete, so no dialog is shown.
            if (string.IsNullOrEmpty(targetId))
            {
                return;
            }
            // Any answer other than OK, including a closed dialog, cancels the clear.
            if (ShowDialogResult("确定要清空聊天记录吗？") != MessageBoxResult.OK)
            {
                return;
            }
            // After the delete the pane and the navigator are reset here, because no reload
            // follows.
            record.Delete(targetId);
            box.Document.Blocks.Clear();
            navigator.TotalCount = 0;
        }

        #region 系统消息

        /// <summary>
        /// 显示收到的通知的最后一页（双击一条通知打开通知窗口）
        /// </summary>
        private void ShowNoticeLastPage()
        {
            // Works like ShowLastPage, but the count covers every notice and there is no target.
            _ui.lblSystem.Content = "通知公告";
            _ui.nvgSystem.PageSize = PageSize;
            // GetMaxCount supplies the total that the navigator pages over.
            _ui.nvgSystem.TotalCount = _noticeRecord.GetMaxCount();
            _ui.nvgSystem.PageIndex = _ui.nvgSystem.PageCount;
            ShowNoticePage(_ui.nvgSystem.PageIndex);
        }

        private void ShowNoticePage(int pageIndex)
        {
            _ui.rtxtSystem.Document.Blocks.Clear();
            if (pageIndex < 1)
            {
                return;
            }
            // No UserNo is set, so the query is limited only by page.
            var models = _noticeRecord.GetModel(new userHistoryModel { PageIndex = pageIndex, PageSize = PageSize });
            new HistoryMessageHelper().AppendMessage(models, _ui.rtxtSystem, _fileReceiveKey);
            _ui.rtxtSystem.ScrollToEnd();
        }

        /// <summary>
        /// 清空收到的通知
        /// </summary>
        private void ClearNotice()
        {
            // Clears every stored notice, but only after the user confirms with OK.
            if (ShowDialogResult("确定要清空系统消息吗？") != MessageBoxResult.OK)
            {
                return;
            }
            _noticeRecord.Delete();
            _ui.rtxtSystem.Document.Blocks.Clear();
            _ui.nvgSystem.TotalCount = 0;
        }

        #endregion

        #region 搜索

        /// <summary>
        /// 在联系人的聊天记录中搜索（选中联系人时只搜该联系人）
        /// </summary>
        private void Search()
        {
            // Whitespace-only input counts as empty and gets a prompt instead of a search.
            string text = _ui.txtSearchText.Text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                ShowDialog("请输入查找内容。");
                return;
            }
            // UserNo comes from the contact selection and is null when there is none.
            var model = new userHistoryModel { UserNo = SelectedUserNo };
            // Math.Max turns SelectedIndex -1 into 0, which means all time. For example, index 2
            // gives 30 days, so StartDate is midnight today minus 30 days, formatted with
            // DateTimeUtil.DateFormatAll.
            int days = SearchDays[Math.Max(0, _ui.cboSearchTime.SelectedIndex)];
            if (days > 0)
            {
                model.StartDate = DateTime.Now.Date.AddDays(-days).ToString(DateTimeUtil.DateFormatAll);
            }
            // Searches only _chatRecord, the one-to-one chat records, and the result replaces the
            // previous one.
            _searchResult = new HistoryMessageHelper().Search(_chatRecord, model, text);

            // The search panel sits on the contact tab, so that tab is selected before the panel
            // is shown.
            _ui.tabControl1.SelectedItem = _ui.tbiPersion;
            SetSearchVisible(true);
            _ui.selectPersion.Content = string.Format("“{0}”的搜索结果：{1}条", text, _searchResult.Count);
            _ui.nvgSearch.PageSize = PageSize;
            _ui.nvgSearch.TotalCount = _searchResult.Count;
            // Like the history panes, the results open on their last page.
            _ui.nvgSearch.PageIndex = _ui.nvgSearch.PageCount;
            ShowSearchPage(_ui.nvgSearch.PageIndex);
        }

        private void ShowSearchPage(int pageIndex)
        {
            _ui.rtxtSearch.Document.Blocks.Clear();
            if (pageIndex < 1)
            {
                return;
            }
            // Pages are sliced in memory from 1: for example, page 3 skips 40 items and takes
            // items 41 to 60, or fewer on a short last page.
            var page = _searchResult.Skip((pageIndex - 1) * PageSize).Take(PageSize).ToList();
            // AppendMessage returns a decoder for each message it rendered, and each one gets a
            // callback that shows that message's context in MsgContextControl.
            foreach (var decoder in new HistoryMessageHelper().AppendMessage(page, _ui.rtxtSearch, _fileReceiveKey))
            {
                // Copied into a local so each callback captures its own message.
                var model = decoder.Model;
                decoder.ShowSyncContextText(() => _ui.MsgContextControl.GetControlModel().ShowContextModel(model));
            }
            _ui.rtxtSearch.ScrollToEnd();
        }

        private void SetSearchVisible(bool isSearch)
        {
            // The search grid and the contact history grid are shown one at a time, never
            // together.
            _ui.grdSearch.Visibility = isSearch ? Visibility.Visible : Visibility.Collapsed;
            _ui.grdShowPersion.Visibility = isSearch ? Visibility.Collapsed : Visibility.Visible;
            // 上下文盖在结果上：新的搜索显示它的结果
            _ui.MsgContextControl.Visibility = Visibility.Collapsed;
        }

        #endregion
    }
}
