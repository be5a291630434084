/*
 * Runs a WPF picker window that lets the user choose people and organization nodes from an
 * organization tree. It serves five modes, fixed at construction by UserSelectType: creating a
 * group or discussion, adding members to one, or choosing broadcast recipients. Selections live in
 * three id lists: lstUser holds fixed members that btDelete_Click refuses to remove, lstAddUser
 * holds newly chosen users, and lstOrgan holds whole organization nodes. _userDataCollection
 * mirrors these lists as nodes for the right-hand grid. InitUI wires the handlers,
 * RegistSubMediator binds the tree and loads the starting members, and btAdd_Click checks for
 * duplicates and the cap in _total before AddSelectUsers changes the lists. btConfirm_Click
 * validates the counts and sends "_groupMemberChanged_iq" (or "_openDiscussWindow") with a payload
 * shaped by the mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WelriLix.core;
using WelriLix.proxys;
using WelriLix.proxys.vos;

namespace WelriLix.mediators
{
    /// <summary>
    /// 建群、添加群/讨论组成员、添加讨论组成员
    /// </summary>
    public class GroupUserSelectorMediator : PopUpMangerMediator
    {
        /// <summary>
        /// 混写名称
        /// </summary>
        public const string NAME = "GroupUserSelectorMediator";

        /// <summary>
        /// 搜索状态
        /// </summary>
        public enum SearchStatus
        {
            /// <summary>
            /// timerCall sets StartSearch when the query text changes, and the worker moves it to
            /// Searching and then EndSearch. If StartSearch appears again during a scan, the worker
            /// abandons that scan and starts over with the newer text.
            /// </summary>
            StartSearch,
            Searching,
            EndSearch
        }

        /// <summary>
        /// 界面实例
        /// </summary>
        private AddDiscussUser _UI;

        /// <summary>
        /// 用户总数
        /// </summary>
        private int _total = 100;

        /// <summary>
        /// True while the flat search list is shown instead of the tree; btAdd_Click reads it to
        /// decide which control holds the item to add.
        /// </summary>
        private bool isSearch;

        /// <summary>
        /// Applied as the MaxLength of the group-name box, and also used in btConfirm_Click to cut
        /// a discussion name built from member names.
        /// </summary>
        private int maxGroupNameLength = 20;

        /// <summary>
        /// 选择用户集合
        /// </summary>
        private ObservableCollection<PropertyNodeItem> _userDataCollection = new ObservableCollection<PropertyNodeItem>();
        /// <summary>
        /// 搜索用户列表集合
        /// </summary>
        private ObservableCollection<PropertyNodeItem> lstUserSearchItems = new ObservableCollection<PropertyNodeItem>();

        /// <summary>
        /// Fixed at construction; it chooses the window text, the member cap, whether the login
        /// user is preset, and the shape of the confirm notification.
        /// </summary>
        private UserSelectType userSelectType;
        /// <summary>
        /// Ids of members that count as already present; btDelete_Click keeps them. In NoticeAdd
        /// mode this list starts empty.
        /// </summary>
        private List<string> lstUser;
        /// <summary>
        /// Ids of users added in this window. In NoticeAdd mode it starts as the caller's list. In
        /// the other modes SetUserList also fills it with the users found under the organizations
        /// in lstOrgan.
        /// </summary>
        private List<string> lstAddUser;
        /// <summary>
        /// Ids of organization nodes selected as a whole. Only NoticeAdd keeps them; SetUserList
        /// expands them into users and empties the list in every other mode.
        /// </summary>
        private List<string> lstOrgan;
        /// <summary>
        /// Empty string when the caller gave none; only GroupAdd and DiscussAdd send it in the
        /// confirm payload.
        /// </summary>
        private string groupId;
        /// <summary>
        /// Set in initOrgTree; every method that reads the tree or dictionary relies on that call
        /// having happened first.
        /// </summary>
        private OrganizationDataProxy organPx;
        /// <summary>
        /// Latest text recorded by SearchData. timerCall copies it into searchText, which the
        /// worker thread reads, so the worker never reads this field directly.
        /// </summary>
        private string searchCurText = string.Empty;

        private string searchText = string.Empty;

        /// <summary>
        /// Created once by InitSearch; DoWork loops forever, polling searchStatus and streaming
        /// matches back through ReportProgress.
        /// </summary>
        private BackgroundWorker backSearch;
        /// <summary>
        /// Fires every 200 ms on a thread-pool thread and turns a changed query into a StartSearch
        /// request.
        /// </summary>
        private Timer timerSearch;
        /// <summary>
        /// Default view over lstUserSearchItems, grouped and sorted in InitSearchView.
        /// </summary>
        private ICollectionView vwSearch;
        /// <summary>
        /// Shared between the timer thread, the worker thread and the UI without locking; each
        /// reader takes the value it sees at that moment.
        /// </summary>
        private SearchStatus searchStatus = SearchStatus.EndSearch;

        /// <summary>
        /// Shortcut for NoticeAdd mode that passes a custom key. The given users go in the lstUser
        /// slot, and the main constructor then moves them into lstAddUser.
        /// </summary>
        public GroupUserSelectorMediator(string key, AddDiscussUser ui, List<string> lstUser = null, List<string> lstOrgan = null) : this(ui, UserSelectType.NoticeAdd, lstUser, null, lstOrgan, key)
        {

        }

        public GroupUserSelectorMediator(AddDiscussUser ui, UserSelectType userSelectType, List<string> lstUser = null, string groupId = null, List<string> lstOrgan = null, string key = NAME) : base(key, ui)
        {
            this.lstOrgan = new List<string>();
            this.userSelectType = userSelectType;
            // In NoticeAdd mode the caller's users count as newly added: they can be deleted and
            // are all sent on confirm. lstAddUser then refers to the caller's list object, so
            // later edits change that list too.
            if (userSelectType == UserSelectType.NoticeAdd)
            {
                this.lstUser = new List<string>();
                if (lstUser == null)
                {
                    lstAddUser = new List<string>();
                }
                else
                {
                    lstAddUser = lstUser;
                }

                if (lstOrgan == null)
                {
                    this.lstOrgan = new List<string>();
                }
                else
                {
                    this.lstOrgan = lstOrgan;
                }
            }
            else
            {
                // The other modes treat the caller's users as existing members that cannot be
                // deleted, and new additions start from an empty list.
                if (lstUser == null)
                {
                    this.lstUser = new List<string>();
                }
                else
                {
                    this.lstUser = lstUser;
                }
                lstAddUser = new List<string>();
                if (lstOrgan == null)
                {
                    this.lstOrgan = new List<string>();
                }
                else
                {
                    this.lstOrgan = lstOrgan;
                }
            }

            // A null groupId becomes an empty string, so the GroupAdd/DiscussAdd payload carries
            // "" rather than null.
            if (groupId == null)
            {
                this.groupId = string.Empty;
            }
            else
            {
                this.groupId = groupId;
            }
        }
        /// <summary>
        /// 获取Form
        /// </summary>
        /// <returns></returns>
        public AddDiscussUser getUI()
        {
            // Holds null before InitUI or initOrgTree assigns it, and again after Dispose.
            return _UI;
        }

        /// <summary>
        /// Native GDI call used by ChangeBitmapToImageSource to release the bitmap handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        public static System.Windows.Media.ImageSource ChangeBitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            // GetHbitmap creates a new GDI handle that the caller must release; it is deleted
            // straight after the WPF ImageSource is built from it.
            IntPtr hBitmap = bitmap.GetHbitmap();

            //System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap 能够 HBitmap 转换成 System.Windows.Media.ImageSource
            System.Windows.Media.ImageSource wpfBitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            // A false return becomes a Win32Exception built from the last Win32 error, which
            // SetLastError on the import keeps available.
            if (!DeleteObject(hBitmap)) throw new System.ComponentModel.Win32Exception();

            return wpfBitmap;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public override void Dispose()
        {
            // Search helpers go first, then the handlers added in InitUI are unhooked, the grid is
            // detached, and the window entry under Key is released through PopWindowMangerProxy
            // before the base cleanup.
            DisposeSearch();
            _userDataCollection.Clear();
            _UI.btConsole.Click -= new RoutedEventHandler(WMbtClose_Click);
            _UI.btConfirm.Click -= new RoutedEventHandler(btConfirm_Click);
            _UI.btAdd.Click -= new RoutedEventHandler(btAdd_Click);
            _UI.btDelete.Click -= new RoutedEventHandler(btDelete_Click);
            _UI.tvOrganList.MouseDoubleClick -= new MouseButtonEventHandler(tvOrganList_MouseDoubleClick);
            _UI.tvOrganList.SelectedItemChanged -= new RoutedPropertyChangedEventHandler<object>(tvOrganList_SelectedChanged);
            _UI.SearchTextBox.SearchTextChanged -= new RoutedEventHandler(SearchTextBoxOnSearchTextChanged);
            _UI.tvOrganList.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(tvOrganList_PreviewMouseLeftButtonDown);
            // Detaching ItemsSource removes the grid's link to _userDataCollection, which was
            // cleared just above.
            _UI.dgUserList.ItemsSource = null;

            PopWindowMangerProxy mgr = this.facde.GetProxy("PopWindowMangerProxy") as PopWindowMangerProxy;
            mgr.Dispose(Key);
            base.Dispose();
            // Cleared last because every line above still dereferences _UI.
            _UI = null;
        }

        protected override void InitUI()
        {
            base.InitUI();
            // The view created by the base class is cast once here; initOrgTree repeats the same
            // cast so it also works if it runs first.
            this._UI = this._viewUI as AddDiscussUser;
            _UI.btConsole.Click += new RoutedEventHandler(WMbtClose_Click);
            _UI.btConfirm.Click += new RoutedEventHandler(btConfirm_Click);
            _UI.btAdd.Click += new RoutedEventHandler(btAdd_Click);
            _UI.btDelete.Click += new RoutedEventHandler(btDelete_Click);
            _UI.tvOrganList.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(tvOrganList_SelectedChanged);
            _UI.dgUserList.SelectionChanged += new SelectionChangedEventHandler(dgUserList_SelectionChanged);
            _UI.tvOrganList.PreviewMouseLeftButtonDown += tvOrganList_PreviewMouseLeftButtonDown;
            
            //搜索树
            _UI.SearchTextBox.SearchTextChanged += new RoutedEventHandler(SearchTextBoxOnSearchTextChanged);
            
            // Adding or removing grid entries refreshes the grid's view through
            // _userDataCollection_CollectionChanged.
            this._userDataCollection.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_userDataCollection_CollectionChanged);

            this._UI.LstSearchItemBox.PreviewMouseLeftButtonDown += LstSearchItemBox_PreviewMouseLeftButtonDown;
            // The limit in maxGroupNameLength applies only to typed names; names built by
            // btConfirm_Click are trimmed separately.
            getUI().txtboxGroupName.MaxLength = maxGroupNameLength;
            // Besides the labels, this sets _total through SetMaxCount, so the cap is known before
            // the first count is shown.
            SetFormShowInfo();
            // Starts with the tree visible and the search list collapsed.
            SetShowSearchPanel(false);
        }

        public override List<string> LstNotification()
        {
            // Adds "_orgDataUpdateOk" to the base list so that RefreshUI receives it.
            List<string> list = base.LstNotification();
            list.Add("_orgDataUpdateOk");
            return list;
        }

        public override void RefreshUI(INotification action)
        {
            string name = action.GetNotificationType();
            switch (name)
            {
                // After organization data changes, the tree is rebound and the search cleared.
                // UpdateUser then drops ids that no longer exist, and only after that does
                // SetDefaultUser rebuild the grid, so the grid shows only surviving ids.
                case "_orgDataUpdateOk":
                    initOrgTree();
                    _UI.SearchTextBox.Text = string.Empty;
                    UpdateUser();
                    SetDefaultUser();
                    break;
                default:
                    base.RefreshUI(action);
                    break;

            }
        }
        

        private void UpdateSelectUser()
        {

        }

        private void LstSearchItemBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Climbs from the clicked element to its ListViewItem; clicks on empty space find none
            // and do nothing.
            System.Windows.Controls.ListViewItem item = VisualUpwardSearch<System.Windows.Controls.ListViewItem>(e.OriginalSource as System.Windows.DependencyObject) as System.Windows.Controls.ListViewItem;
            if (item == null) return;
            // Selecting the item by hand during the preview phase makes SelectedItem match the
            // click before btAdd_Click reads it.
            item.IsSelected = true;

            var data = (sender as System.Windows.Controls.ListView).SelectedItem as PropertyNodeItem;
            // Only user nodes are added on a single click in the search list; organization results
            // need the Add button.
            if (data != null && data.isUserNode)
            {
                btAdd_Click(sender, null);
            }
        }

        private void _userDataCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove actions refresh the view; other collection actions leave it
            // unchanged.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add
                || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                // The grid's ItemsSource is _userDataCollection, so this fetches that collection's
                // default view.
                var vw = System.Windows.Data.CollectionViewSource.GetDefaultView(getUI().dgUserList.ItemsSource);
                if (vw != null)
                {
                    vw.Refresh();
                }
            }
        }

        private void tvOrganList_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //通过双击来解决
            if (e.ClickCount > 1)
            {
                // The second click of a double click is swallowed, so the add or expand toggle
                // from the first click is not repeated.
                e.Handled = true;
                return;
            }

            //之前的问题是isSelect没有变更
            TreeViewItem treeViewItem = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;

            if (treeViewItem == null) return;
            // Marking the item selected here makes SelectedItem below refer to the clicked node,
            // not the previous selection.
            treeViewItem.IsSelected = true;

            //进行双击以后一次只能选中一个联系人
            var data = (sender as System.Windows.Controls.TreeView).SelectedItem as PropertyNodeItem;
            if (data != null)
            {
                // User nodes are added as soon as they are clicked. Clicking an organization node
                // only toggles its expansion, so adding a whole organization needs the Add button,
                // which reads tvOrganList.SelectedItem because isSearch is false.
                if (data.isUserNode)
                {
                    btAdd_Click(sender, null);
                }
                else
                {
                    treeViewItem.IsExpanded = !treeViewItem.IsExpanded;
                }
            }
        }

        /// <summary>
        /// 要从XAML文件中的任何DepandencyObject派生类型中检索父级，除非它是根元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        private static System.Windows.DependencyObject VisualUpwardSearch<T>(System.Windows.DependencyObject source)
        {
            // Matches only the exact type T, not derived types, and returns null if the walk
            // passes the root without a match.
            while (source != null && source.GetType() != typeof(T))
            {
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);
            }
            return source;
        }

        private void SetFormShowInfo()
        {
            // Modes not listed here leave the labels as they are. GroupAdd and DiscussAdd hide the
            // name panel, and NoticeAdd also resizes the window to 550 by 410.
            switch (userSelectType)
            {
                case UserSelectType.GroupCreate:
                    this.getUI().Title = "创建群";
                    this.getUI().lbnaturalName.Content = "创建群";

                    this.getUI().lblGroupName.Content = "群名称";
                    this.getUI().dkpanelGroupName.Visibility = System.Windows.Visibility.Visible;
                    break;
                case UserSelectType.DiscussCreate:
                    this.getUI().Title = "创建讨论组";
                    this.getUI().lbnaturalName.Content = "创建讨论组";
                    this.getUI().lblGroupName.Content = "讨论组名称";
                    this.getUI().dkpanelGroupName.Visibility = System.Windows.Visibility.Visible;
                    break;
                case UserSelectType.GroupAdd:
                case UserSelectType.DiscussAdd:
                    this.getUI().Title = "选择联系人";
                    this.getUI().lbnaturalName.Content = "选择联系人";
                    this.getUI().dkpanelGroupName.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case UserSelectType.NoticeAdd:
                    this.getUI().Title = "选择广播接收人";
                    this.getUI().lbnaturalName.Content = "选择广播接收人";
                    this.getUI().dkpanelGroupName.Visibility = System.Windows.Visibility.Hidden;

                    this.getUI().Width = 550;
                    this.getUI().Height = 410;
                    break;
            }

            // Runs in every mode, so the cap and the "selected/cap" text are set as soon as the
            // window text is.
            SetMaxCount();
        }

        private void SearchTextBoxOnSearchTextChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            // Assumes the event comes from a TextBox; the text is trimmed, so a query of only
            // spaces counts as empty.
            string searchText = (sender as System.Windows.Controls.TextBox).Text.Trim();
            if (string.IsNullOrEmpty(searchText))
            {
                // An empty query goes back to the tree view and drops the old results.
                SetShowSearchPanel(false);
                this.lstUserSearchItems.Clear();
                return;
            }
            else
            {
                // The results are cleared before the new scan, so each query fills the list from
                // scratch on the UI thread.
                this.lstUserSearchItems.Clear();
                SetShowSearchPanel(true);
                this.SearchDataNew(searchText);
            }
        }

        private void SearchDataNew(string text)
        {
            // The query is lowercased but Contains in IsSearchNew is case-sensitive, so it matches
            // only lowercase DisplayNamePinYin entries. For example, "Li" becomes "li" and matches
            // an entry such as "zhangli".
            text = text.ToLower();
            var dcTree = organPx.GetDictinaryTree();
            var propetyNodes = dcTree.Values;
            List<string> lstCurID = new List<string>();

            foreach (var n in propetyNodes)
            {
                bool isTrue = IsSearchNew(n, text);
                if (isTrue)
                {
                    // Results are kept unique by nodeName: of two nodes with the same display
                    // name, only the first one met in the dictionary is listed.
                    isTrue = !lstCurID.Contains(n.nodeName);
                }
                if (isTrue)
                {
                    lstCurID.Add(n.nodeName);
                    this.lstUserSearchItems.Add(n);
                }
            }
        }

        private bool IsSearchNew(PropertyNodeItem item, string text)
        {
            // True when any DisplayNamePinYin entry contains the text as a plain substring.
            return item.DisplayNamePinYin.Exists(m => m.Contains(text));
        }

        private void TxtSearchTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Same panel switching as SearchTextBoxOnSearchTextChanged, but the query goes through
            // SearchData and the background worker instead of a direct scan.
            string searchText = (sender as System.Windows.Controls.TextBox).Text.Trim();
            if (string.IsNullOrEmpty(searchText))
            {
                SetShowSearchPanel(false);
            }
            else
            {
                SetShowSearchPanel(true);

            }
            this.SearchData(searchText);
        }
        /// <summary>
        /// 是否显示搜索展示
        /// </summary>
        /// <param name="isShow"></param>
        private void SetShowSearchPanel(bool isShow)
        {
            // btAdd_Click reads this flag to decide whether the search list or the tree holds the
            // selection.
            this.isSearch = isShow;
            if (isShow)
            {
                this._UI.tvOrganList.Visibility = System.Windows.Visibility.Collapsed;
                this._UI.LstSearchItemBox.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this._UI.tvOrganList.Visibility = System.Windows.Visibility.Visible;
                this._UI.LstSearchItemBox.Visibility = System.Windows.Visibility.Collapsed;
            }

        }
        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="searchText"></param>
        private void SearchData(string searchText)
        {
            // Repeated identical text is ignored. A new text is only stored; the timer picks it up
            // on its next tick.
            if (this.searchCurText != searchText)
            {
                this.searchCurText = searchText;
                InitSearch();
            }
        }

        private void InitSearch()
        {
            // The worker and timer are created only once; later queries just update searchCurText.
            // The timer fires at once and then every 200 ms.
            if (this.backSearch == null)
            {
                backSearch = new BackgroundWorker();
                backSearch.ProgressChanged += new ProgressChangedEventHandler(backSearch_ProgressChanged);
                backSearch.DoWork += new DoWorkEventHandler(backSearch_DoWork);
                backSearch.WorkerReportsProgress = true;
                backSearch.RunWorkerAsync();
                timerSearch = new Timer(timerCall, null, 0, 200);
            }
        }

        private void timerCall(object obj)
        {
            // Several text changes between two ticks lead to a single search with the latest text.
            if (searchText != searchCurText)
            {
                searchText = searchCurText;
                searchStatus = SearchStatus.StartSearch;
            }
        }

        //搜索时候的BgWorker
        private void backSearch_DoWork(object sender, DoWorkEventArgs e)
        {
            // Nodes currently reported as matches. When the query changes, those that no longer
            // match are withdrawn first, and the scan then checks only nodes not already shown.
            var lstCurUser = new List<PropertyNodeItem>();
            while (true)
            {
                var status = searchStatus;
                if (status == SearchStatus.StartSearch)
                {
                    // Marking the request as taken lets a newer StartSearch from the timer be told
                    // apart from this one.
                    searchStatus = SearchStatus.Searching;
                    System.Threading.Thread.Sleep(10);
                    if (lstCurUser.Count > 0)
                    {
                        // Example: with "zh" showing A and B, a change to "zha" that B no longer
                        // matches sends B back with progress 0 and keeps A without rechecking it.
                        var lstDel = lstCurUser.FindAll(item => (!IsSearch(searchText, item)));
                        if (lstDel != null && lstDel.Count > 0)
                        {
                            foreach (var n in lstDel)
                            {
                                backSearch.ReportProgress(0, n);
                                lstCurUser.Remove(n);
                            }
                        }
                    }
                    var dcTree = organPx.GetDictinaryTree();
                    var propetyNodes = dcTree.Values;

                                         // The query is deferred, so the Exists test runs against
                                         // lstCurUser as it grows during the foreach below.
                                         var lstSearch =
                                                     from lstNode in propetyNodes
                                                     where !lstCurUser.Exists(m => m.id == lstNode.id)
                                                     select lstNode;

                    foreach (var n in lstSearch)
                    {
                        // A newer request arriving mid-scan ends this pass. The status stays
                        // StartSearch, so the next loop turn restarts with the new text, and the
                        // report carries no node, so the handler removes nothing.
                        if (searchStatus == SearchStatus.StartSearch)
                        {
                            backSearch.ReportProgress(0);
                            System.Threading.Thread.Sleep(5);
                            break;
                        }
                       
                        bool isTrue = IsSearch(searchText, n);
                        if (isTrue)
                        {
                            lstCurUser.Add(n);
                            // Progress 1 adds the node to lstUserSearchItems through
                            // backSearch_ProgressChanged, and the short sleep paces the additions.
                            backSearch.ReportProgress(1, n);
                            System.Threading.Thread.Sleep(15);
                        }
                    }
                    // EndSearch is written only if no newer request arrived, so a request made
                    // during the scan is not lost.
                    if (searchStatus != SearchStatus.StartSearch)
                    {
                        searchStatus = SearchStatus.EndSearch;
                    }
                }
                if (searchStatus != SearchStatus.StartSearch)
                {
                    // While idle the loop polls every 100 ms; during a pending request it goes
                    // round again at once.
                    System.Threading.Thread.Sleep(100);//如果当前查询已完成。就可以sleep了
                }

            }
        }

        private bool IsSearch(string searchText, PropertyNodeItem item)
        {
            // Blank text matches nothing, so a cleared query only withdraws earlier results.
            if (string.IsNullOrWhiteSpace(searchText)) return false;
            bool isOk = item.nodeName.Contains(searchText.Trim());
            if (!isOk && item.isUserNode)
            {
                // User nodes also match by id, so "100" finds a user whose id contains "100" even
                // if the name does not. Both tests are case-sensitive.
                isOk = (item.id.Contains(searchText.Trim()));
            }
            return isOk;
        }
        private void backSearch_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // 0 removes the node from the search list and 1 adds it; any other value is ignored.
            switch (e.ProgressPercentage)
            {
                case 0:
                    this.lstUserSearchItems.Remove((e.UserState as PropertyNodeItem));
                    break;
                case 1:
                    this.lstUserSearchItems.Add((e.UserState as PropertyNodeItem));
                    break;
            }

        }

        private void DisposeSearch()
        {
            // Unhooks and disposes the worker and the timer when they exist; both are null if no
            // background search was ever started.
            if (backSearch != null)
            {
                backSearch.ProgressChanged -= backSearch_ProgressChanged;
                backSearch.DoWork -= backSearch_DoWork;
                backSearch.Dispose();
            }
            if (timerSearch != null)
            {
                timerSearch.Dispose();
            }
        }

        private void InitSearchView()
        {
            try
            {
                // A new collection replaces the field, so this must run before any search writes
                // to it.
                lstUserSearchItems = new ObservableCollection<PropertyNodeItem>();
                vwSearch = CollectionViewSource.GetDefaultView(lstUserSearchItems);
                // Groups by isUserNode, and the ascending sort puts false first, so organization
                // results come before users, each sorted by nodeName.
                vwSearch.GroupDescriptions.Add(new PropertyGroupDescription("isUserNode"));
                vwSearch.SortDescriptions.Add(new SortDescription("isUserNode", ListSortDirection.Ascending));
                vwSearch.SortDescriptions.Add(new SortDescription("nodeName", ListSortDirection.Ascending));

                // Binding the collection makes the list use the default view set up above, so the
                // grouping and sorting take effect. Any exception in this setup is swallowed.
                this._UI.LstSearchItemBox.ItemsSource = lstUserSearchItems;

            }
            catch (Exception)
            {
            }
        }

        protected override void RegistSubMediator()
        {
            base.RegistSubMediator();
            // The tree comes first because SetDefaultUser and SetUserList read organPx, which
            // initOrgTree assigns.
            initOrgTree();
            InitSearchView();
            SetDefaultUser();
        }

        /// <summary>
        /// 设置默认用户
        /// </summary>
        private void SetDefaultUser()
        {
            var xmppServer = this._facde.GetProxy("XMPPServerProxy") as XMPPServerProxy;
            switch (userSelectType)
            {
                case UserSelectType.GroupCreate:
                case UserSelectType.DiscussCreate:
                    // In create modes the login user becomes a fixed member, added only once even
                    // when this runs again after a data update.
                    if (!lstUser.Contains(xmppServer.GetLoginUser().UserName))
                    {
                        lstUser.Add(xmppServer.GetLoginUser().UserName);
                    }
                    break;
                case UserSelectType.NoticeAdd:
                    break;
                case UserSelectType.GroupAdd:
                    break;
                case UserSelectType.DiscussAdd:
                    break;
                default:
                    break;
            }

            // The grid is rebuilt from the id lists rather than edited, so repeated calls do not
            // pile up entries.
            this._userDataCollection.Clear();
            SetUserList();
            this._UI.dgUserList.ItemsSource = _userDataCollection;
            refreshUserCount();
        }

        private void SetUserList()
        {
            // Ids with no node in the tree are skipped by AddUser.
            foreach (string item in lstUser)
            {
                AddUser(item);
            }
            if (userSelectType == UserSelectType.NoticeAdd)
            {
                foreach (string item in lstOrgan)
                {
                    AddOrgan(item);
                }
            }
            else
            {
                // Outside NoticeAdd, whole organizations are not kept: their users join lstAddUser
                // without repeats and lstOrgan is emptied. Example: lstUser [a], lstAddUser [b],
                // an organization holding a and c gives [b, a, c], and the step below trims it to
                // [b, c].
                var lstTmp = new List<string>();
                foreach (string item in lstOrgan)
                {
                    var lstUserNode = organPx.GetAllUserNode(item).ToList();
                    if (lstUserNode != null)
                    {
                        lstUserNode.ForEach(m => lstTmp.Add(m.id));
                    }
                }
                lstAddUser.AddRange(lstTmp.Distinct());
                lstAddUser = lstAddUser.Distinct().ToList();
                lstOrgan.Clear();
            }

            // Users already in lstUser are not also counted as added, so they stay undeletable and
            // are not sent twice.
            lstAddUser.RemoveAll(m => lstUser.Exists(n => n == m));

            foreach (var item in lstAddUser)
            {
                AddUser(item);
            }
        }

        private void AddOrgan(string item)
        {
            var dic = organPx.GetDictinaryTree();
            // Ids missing from the dictionary are skipped, as happens to organizations removed
            // from the tree.
            if (dic != null && dic.ContainsKey(item))
            {
                _userDataCollection.Add(dic[item]);
            }
        }

        private void AddOrgan(PropertyNodeItem item)
        {
            // Skips null and nodes already in the grid.
            if (item != null && !this._userDataCollection.Contains(item))
            {
                this._userDataCollection.Add(item);
            }
        }

        private void AddUser(string item)
        {
            // Takes the first node GetNode returns for the id; unknown ids add nothing. Unlike the
            // node overload, this one does not check for duplicates.
            var lst = organPx.GetNode(item).ToList();
            if (lst != null && lst.Count > 0)
            {
                this._userDataCollection.Add(lst[0]);
            }
        }

        private void AddUser(PropertyNodeItem item)
        {
            if (item != null && !this._userDataCollection.Contains(item))
            {
                this._userDataCollection.Add(item);
            }
        }

        private bool IsExistsUser(string userNo)
        {
            // A user counts as present if fixed, newly added, or found under any selected
            // organization.
            if (lstUser.Contains(userNo)) return true;
            if (lstAddUser.Contains(userNo)) return true;
            var dic = organPx.GetDictinaryTree();
            foreach (var item in lstOrgan)
            {
                if (dic.ContainsKey(item))
                {
                    var lstTmp = organPx.GetAllUserNode(dic[item]);
                    if (lstTmp != null && lstTmp.Exists(m => m.id == userNo))
                        return true;
                }
            }
            return false;
        }

        private bool IsExistsOrgan(string id)
        {
            // Outside NoticeAdd, lstOrgan is empty after SetUserList, so this returns false there.
            if (lstOrgan == null || lstOrgan.Count == 0) return false;
            var dic = organPx.GetDictinaryTree();
            foreach (var item in lstOrgan)
            {
                if (dic.ContainsKey(item))
                {
                    // True when id is among the organization nodes GetAllOrganNode returns for any
                    // selected organization.
                    var lstTmp = organPx.GetAllOrganNode(dic[item]).ToList();
                    if (lstTmp.Exists(m => m.id == id))
                        return true;
                }
            }
            return false;
        }

        private void SetMaxCount()
        {
            // Modes not listed keep the starting cap of 100.
            var proxy = AppInitProxy.Instance;
            switch (userSelectType)
            {
                case UserSelectType.GroupCreate:
                case UserSelectType.GroupAdd:
                    _total = proxy.GroupMaxUserCount;
                    break;
                case UserSelectType.DiscussCreate:
                case UserSelectType.DiscussAdd:
                    _total = proxy.DisgroupMaxUserCount;
                    break;
                case UserSelectType.NoticeAdd:
                    _total = proxy.NoticeMaxUserCount;
                    break;
                default:
                    break;
            }
            refreshUserCount();
        }

        /// <summary>
        /// 初始化显示组织机构
        /// </summary>
        private void initOrgTree()
        {
            // _UI is set here too, so binding works even if this runs before InitUI.
            this._UI = this._viewUI as AddDiscussUser;

            organPx = this._facde.GetProxy("OrganizationDataProxy") as OrganizationDataProxy;

            _UI.tvOrganList.ItemsSource = organPx.OrganizationTree;
            
        }

        private void SetAddIsEnable(int addCount = 0)
        {
        }

        private void refreshUserCount()
        {
            var num = GetCurCount();
            SetAddIsEnable();
            // Shows the current count over the cap, for example "3/100".
            _UI.tbSelectedNum.Text = string.Format("{0}/{1}", num, this._total);

        }

        private void tvOrganList_MouseDoubleClick(object sender, System.EventArgs ars)
        {


        }

        private void tvOrganList_SelectedChanged(object sender, System.EventArgs args)
        {


        }

        private void dgUserList_SelectionChanged(object sender, System.EventArgs args)
        {

        }

        /// <summary>
        /// 取得当前选中用户数
        /// </summary>
        /// <returns></returns>
        private int GetCurCount()
        {
            // Counts fixed and added ids, then the users under selected organizations who are not
            // already counted. Example: lstUser [a], lstAddUser [b] and an organization with a, c
            // and d give 2 + 2 = 4.
            int count = lstUser.Count + lstAddUser.Count;
            if (lstOrgan != null && lstOrgan.Count > 0)
            {
                var dic = organPx.GetDictinaryTree();
                foreach (var item in lstOrgan)
                {
                    if (dic.ContainsKey(item))
                    {
                        var lstTmp = organPx.GetAllUserNode(dic[item]);
                        if (lstTmp != null)
                            lstTmp.ForEach(m => { if (!lstUser.Contains(m.id) && !lstAddUser.Contains(m.id)) count++; });
                    }
                }
            }
            return count;
        }

        private void UpdateUser()
        {
            // Drops ids whose user lookup returns null or has RemoveTag 1.
            lstUser.RemoveAll(m => !IsExistUserNode(m));
            lstAddUser.RemoveAll(m => !IsExistUserNode(m));
            if (lstOrgan != null && lstOrgan.Count > 0)
            {
                // Drops organization ids that the rebuilt dictionary no longer contains.
                lstOrgan.RemoveAll(m => !IsExistsOrganNode(m));
            }
        }

        private bool IsExistUserNode(string id)
        {
            var user = this._facde.GetProxy("UserProxy") as UserProxy;
            var userTmp = user.GetUserBy(id);
            if (userTmp == null || userTmp.RemoveTag == 1) return false;

            return true;
        }

        private bool IsExistsOrganNode(string key)
        {
            var dic = organPx.GetDictinaryTree();
            return dic.ContainsKey(key);
        }

        private bool CheckSelectUserIsMax(PropertyNodeItem selectItem)
        {
            // Counts only the members this selection would add; members already present do not
            // count.
            int iCount = 0;//计算要增加的用户数量
            if (selectItem.isUserNode)
            {
                if (!IsExistsUser(selectItem.id))
                {
                    iCount++;
                }
            }
            else
            {
                // An organization inside one already selected adds nobody, so iCount stays 0.
                if (!IsExistsOrgan(selectItem.id))
                {
                    var lstUser = organPx.GetAllUserNode(selectItem);
                    if (lstUser != null)
                    {
                        foreach (var item in lstUser)
                        {
                            if (!IsExistsUser(item.id)) iCount++;
                        }
                    }

                }
            }
            // A selection that adds nobody is never blocked. Otherwise, with a cap of 10 and 8
            // counted, an organization bringing 3 new users gives 11 > 10 and is refused.
            if (iCount == 0) return false;
            return ((iCount + GetCurCount()) > this._total);
        }

        public void AddSelectUsers(PropertyNodeItem selectNodeItem)
        {
            if (selectNodeItem.isUserNode)
            {
                // btAdd_Click has already checked for duplicates, so the id is appended without a
                // check here.
                lstAddUser.Add(selectNodeItem.id);
                AddUser(selectNodeItem);

            }
            else
            {
                // In NoticeAdd mode an organization is kept as a single entry. Any selected
                // sub-organizations and individually chosen users under it are removed first,
                // because the new entry covers them.
                if (userSelectType == UserSelectType.NoticeAdd)
                {
                    //存在子节点删除 
                    var lstOrganID = new List<string>();
                    var lstUserID = new List<string>();
                    var lstNode = organPx.GetAllOrganNode(selectNodeItem);
                    foreach (var item in lstNode)
                    {
                        if (lstOrgan.Contains(item.id)) lstOrganID.Add(item.id);
                    }
                    var lstDelUser = organPx.GetAllUserNode(selectNodeItem);
                    foreach (var item in lstDelUser)
                    {
                        if (lstUser.Contains(item.id) || lstAddUser.Contains(item.id)) lstUserID.Add(item.id);
                    }

                    lstOrganID.ForEach(m =>
                    {
                        lstOrgan.RemoveAll(n => n == m);
                        var item = this._userDataCollection.FirstOrDefault(n => n.id == m);
                        if (item != null) this._userDataCollection.Remove(item);
                    });
                    lstUserID.ForEach(m =>
                    {
                        lstUser.RemoveAll(n => n == m);
                        lstAddUser.RemoveAll(n => n == m);
                        var item = this._userDataCollection.FirstOrDefault(n => n.id == m);
                        if (item != null) this._userDataCollection.Remove(item);
                    });
                    // The organization is added only after the removals above, so the grid holds
                    // one entry for the whole branch.
                    lstOrgan.Add(selectNodeItem.id);
                    AddOrgan(selectNodeItem);
                }
                else
                {

                    // In the other modes the organization is expanded into its users, and those
                    // already present are skipped.
                    var currNodes = organPx.GetAllUserNode(selectNodeItem);
                    if (currNodes != null)
                    {
                        foreach (var selectNode in currNodes)
                        {
                            if (!IsExistsUser(selectNode.id))
                            {
                                lstAddUser.Add(selectNode.id);
                                AddUser(selectNode);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 点击添加按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            // Any earlier error text is hidden at the start of each attempt.
            _UI.tbErrorMeg.Visibility = System.Windows.Visibility.Hidden;

            PropertyNodeItem selectNodeItem = null;
            // Takes the selection from whichever panel is visible.
            if (isSearch)
            {
                selectNodeItem = _UI.LstSearchItemBox.SelectedItem as PropertyNodeItem;
            }
            else
            {
                selectNodeItem = _UI.tvOrganList.SelectedItem as PropertyNodeItem;
            }

            if (selectNodeItem == null)
            {
                return;
            }



            bool isExist = false;

            if (selectNodeItem.isUserNode)
            {
                isExist = IsExistsUser(selectNodeItem.id);
            }
            else
            {
                isExist = IsExistsOrgan(selectNodeItem.id);
            }
            // Items already present return silently, without a message.
            if (isExist) return;
            // Only checks the cap after the duplicate test, so re-adding an existing item shows no
            // limit warning.
            if (CheckSelectUserIsMax(selectNodeItem))
            {
                ShowDialog("所选成员已经达到最大人数。", "提示");
                return;
            }

            AddSelectUsers(selectNodeItem);

            // Updates the "selected/cap" text after the lists change.
            refreshUserCount();
        }

        /// <summary>
        /// 点击撤销删除按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _UI.tbErrorMeg.Visibility = System.Windows.Visibility.Hidden;
            // Uses all rows selected in the grid, so several can be removed at once.
            var selectUsers = _UI.dgUserList.SelectedItems;
            if (selectUsers != null && selectUsers.Count > 0)
            {
                var lstExists = new List<PropertyNodeItem>();
                var lstDel = new List<PropertyNodeItem>(); ;
                var lstDelOrgan = new List<PropertyNodeItem>(); ;

                foreach (var item in selectUsers)
                {
                    var user = item as PropertyNodeItem;
                    if (user.isUserNode)
                    {
                        // Fixed members are collected only for the warning; they stay in the grid
                        // and the lists.
                        if (lstUser.Contains(user.id))
                        {
                            lstExists.Add(user);
                        }
                        else
                        {
                            lstDel.Add(user);
                        }
                    }
                    else
                    {
                        lstDelOrgan.Add(user);
                    }
                }
                // Removed from the grid and from its list together, so the count and the payload
                // stay in step.
                lstDel.ForEach(user => { _userDataCollection.Remove(user); lstAddUser.Remove(user.id); });
                lstDelOrgan.ForEach(organ => { _userDataCollection.Remove(organ); lstOrgan.Remove(organ.id); });
                refreshUserCount();
                // The warning comes after the other removals, so a mixed selection still removes
                // the new entries.
                if (lstExists.Count > 0) ShowDialog("已存在用户不能删除，只能删除新添加用户。", "提示");
            }
            else
            {
                ShowDialog("请选择您需要删除的成员。", "提示");
            }
        }

        /// <summary>
        /// 点击确认按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btConfirm_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _UI.tbErrorMeg.Visibility = System.Windows.Visibility.Hidden;

            //无论是那种情况，至少2个联系人。
            var cc = GetCurCount();
            // Every mode needs at least two counted members, and the count includes users under
            // selected organizations.
            if (cc < 2)
            {
                ShowDialog(string.Format("成员数量不能少于2个。"), "提示");
                return;
            }
            else if (cc > _total)
            {
                ShowDialog(string.Format("您当前选中成员数量超过限制，最大人数为{0}。", _total), "提示");
                return;
            }

            switch (userSelectType)
            {
                case UserSelectType.NoticeAdd:
                    // The broadcast payload is a flat list: added user ids followed by
                    // organization ids, since lstUser is empty in this mode.
                    var lstID = new List<string>();
                    lstID.AddRange(lstAddUser);
                    lstID.AddRange(lstOrgan);
                    this._facde.SendNotification("_groupMemberChanged_iq", lstID);
                    WMbtClose_Click(null, null);
                    break;
                case UserSelectType.GroupCreate:
                    string groupName = getUI().txtboxGroupName.Text.Trim();
                    if (string.IsNullOrEmpty(groupName))
                    {
                        ShowDialog("群名称不能为空。", "群创建");
                        return;
                    }
                    // Here the grid holds only users, so its row count equals the member count.
                    int groupItemCount = _UI.dgUserList.Items.Count;
                    if (this._total < groupItemCount)
                    {
                        _UI.tbErrorMeg.Text = "已选联系人已达到最大人数!";
                        _UI.tbErrorMeg.Visibility = System.Windows.Visibility.Visible;
                        return;
                    }

                    // The new group gets the fixed and added members in one list, and its window
                    // opens after creation.
                    MemberSelectorArgs aregs = new MemberSelectorArgs();
                    aregs.groupId = null;
                    aregs.member = new List<string>();
                    aregs.member.AddRange(lstUser);
                    aregs.member.AddRange(lstAddUser);
                    aregs.isOpenWindowAffterCreateOK = true;
                    aregs.naturalName = groupName;
                    aregs.isGroup = true;

                    this._facde.SendNotification("_groupMemberChanged_iq", aregs);
                    WMbtClose_Click(null, null);
                    break;
                case UserSelectType.DiscussCreate:
                    var lstDisUser = new List<string>();
                    lstDisUser.AddRange(lstUser);
                    lstDisUser.AddRange(lstAddUser);
                    // When GroupFactory finds an existing discussion for this member list, that
                    // discussion is opened and no new one is created.
                    var item = WelriLix.mvc.proxys.GroupDir.GroupFactory.GetGroupFromUsers("dis_", lstDisUser)?.GroupName;
                    if (item != null)
                    {
                        this._facde.SendNotification("_openDiscussWindow", item);
                        WMbtClose_Click(null, null);
                        return;
                    }

                    int disItemCount = _UI.dgUserList.Items.Count;
                    if (this._total < disItemCount)
                    {
                        _UI.tbErrorMeg.Text = "已选联系人已达到最大人数!";
                        _UI.tbErrorMeg.Visibility = System.Windows.Visibility.Visible;
                        return;
                    }

                    // An empty name becomes the members' node names joined together. For example,
                    // 26 characters are cut to the first 20 and "..." is added, giving 23.
                    string disName = getUI().txtboxGroupName.Text.Trim();
                    var dArgs = new MemberSelectorArgs();
                    dArgs.groupId = null;
                    dArgs.member = new List<string>();
                    dArgs.member.AddRange(lstUser);
                    dArgs.member.AddRange(lstAddUser);

                    dArgs.isOpenWindowAffterCreateOK = true;
                    dArgs.isGroup = false;

                    if (string.IsNullOrEmpty(disName))
                    {
                        foreach (var id in dArgs.member)
                        {
                            var lst = organPx.GetNode(id).ToList();
                            if (lst != null && lst.Count > 0)
                            {
                                disName += lst[0].nodeName;
                            }
                        }
                        if (disName.Length > maxGroupNameLength)
                        {
                            disName = disName.Substring(0, maxGroupNameLength);
                            disName += "...";
                        }
                    }
                    dArgs.naturalName = disName;

                    this._facde.SendNotification("_groupMemberChanged_iq", dArgs);
                    WMbtClose_Click(null, null);
                    break;
                case UserSelectType.GroupAdd:
                case UserSelectType.DiscussAdd:
                    // Add modes need at least one new user, since fixed members are already in the
                    // group.
                    if (lstAddUser == null || lstAddUser.Count == 0)
                    {
                        ShowDialog("没有成员添加。", "提示");
                        return;
                    }

                    int itemCount = _UI.dgUserList.Items.Count;
                    if (this._total < itemCount)
                    {
                        _UI.tbErrorMeg.Text = "已选联系人已达到最大人数!";
                        _UI.tbErrorMeg.Visibility = System.Windows.Visibility.Visible;
                        return;
                    }

                    MemberSelectorArgs gargs = new MemberSelectorArgs();
                    gargs.groupId = groupId;
                    // The payload holds lstAddUser itself, so it refers to the same list object.
                    gargs.member = this.lstAddUser;

                    gargs.isOpenWindowAffterCreateOK = true;
                    // The flag tells whether the target is a group (GroupAdd) or a discussion
                    // (DiscussAdd).
                    gargs.isGroup = userSelectType == UserSelectType.GroupAdd ? true : false;

                    this._facde.SendNotification("_groupMemberChanged_iq", gargs);
                    WMbtClose_Click(null, null);
                    break;
                default:
                    break;
            }
        }
    }
}
