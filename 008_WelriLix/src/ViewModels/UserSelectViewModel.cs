/*
 * A member-picker dialog's state, with five modes: create a group, create a discussion, add to
 * either kind, or choose broadcast recipients. The constructor seeds the chosen user ids and
 * organization ids for the mode. The Loaded command then fills the titles, the size limit, the
 * chosen list, the organization tree and the search view. Add and Delete keep _lstUser, _lstOrgan
 * and the visible _selectUserItems in step, and recompute SelectNum as the distinct user count
 * once organizations are expanded. Confirm checks the selection, then either sends a
 * "_groupMemberChanged_iq" notification, opens a matching discussion or invokes the Action
 * callback. _lstOldUser marks ids that may not be removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WelriLix.facd;
using System.Collections.ObjectModel;
using WelriLix.ViewModels.Common;
using System.ComponentModel;
using System.Windows.Data;
using WelriLix.ViewModels.MainTree;
using WelriLix.mediators;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.Common;
using WelriLix.mvc.proxys.GroupDir;

namespace WelriLix.ViewModels
{
    public class UserSelectViewModel : CommonModelBase
    {
        private string _title;
        private string _groupTitle;
        private UserSelectType _userSelectType;
        private bool _isGroupNameShow;
        private string _groupName;
        private string _searchText;
        private int _selectNum;
        private int _maxMum;
        private bool _isSearching;
        private ObservableCollection<PropertyNodeItem> _userItems;
        private PropertyNodeItem _selectUser;
        /// <summary>
        /// Ids that Delete refuses to remove. In create modes this holds just the current user; in
        /// add modes it holds the members passed in. Confirm uses it to work out which ids are new.
        /// </summary>
        private List<string> _lstOldUser;
        /// <summary>
        /// Ids of individually chosen users. In create modes the constructor has already expanded
        /// any given organizations into this list.
        /// </summary>
        private List<string> _lstUser;
        private string _groupId;
        /// <summary>
        /// Chosen organization ids, kept unexpanded. Only the broadcast mode ever puts ids here,
        /// through the constructor or through Add.
        /// </summary>
        private List<string> _lstOrgan;
        private ObservableCollection<PropertyNodeItem> _searchUserItems;
        private PropertyNodeItem _selectSearchUser;
        private ObservableCollection<PropertyNodeItem> _selectUserItems;
        /// <summary>
        /// The current multi-selection in the chosen list. SelectSelectUsersChanged sets it and
        /// Delete reads it.
        /// </summary>
        private List<PropertyNodeItem> _selectSelectUsers;
        /// <summary>
        /// Length cap for a generated discussion name. For example, a 25-character name becomes its
        /// first 20 characters plus "...", 23 in all.
        /// </summary>
        private int _maxGroupNameLength = 20;
        /// <summary>
        /// Ids shown as an extra "群成员" branch at the end of the organization tree.
        /// </summary>
        private List<string> _lstGroupMembers;

        // 已选定的用户数据
        public ObservableCollection<PropertyNodeItem> SelectUserItems
        {
            get { return _selectUserItems; }
            set { Set("SelectUserItems", ref _selectUserItems, value); }
        }

        // 搜索选择项
        public PropertyNodeItem SelectSearchUser
        {
            get { return _selectSearchUser; }
            set { Set("SelectSearchUser", ref _selectSearchUser, value); }
        }

        // 搜索结果集合
        public ObservableCollection<PropertyNodeItem> SearchUserItems
        {
            get { return _searchUserItems; }
            set { Set("SearchUserItems", ref _searchUserItems, value); }
        }

        // 所有人员数据
        public ObservableCollection<PropertyNodeItem> UserItems
        {
            get { return _userItems; }
            set { Set("UserItems", ref _userItems, value); }
        }
        
        // 是否正在搜索中
        public bool IsSearching
        {
            get { return _isSearching; }
            set { Set("IsSearching", ref _isSearching, value); }
        }

        // 最大个数
        public int MaxMum
        {
             // Set by SetMaxCount during Loaded. Add refuses any change that would push the count
             // past this limit.
             get { return _maxMum; }
             set { Set("MaxMum", ref _maxMum, value); }
        }
        // 已选择个数
        public int SelectNum
        {
            // Number of distinct users covered by the selection once each chosen organization is
            // expanded. This can differ from the number of items in SelectUserItems.
            get { return _selectNum; }
            set { Set("SelectNum", ref _selectNum, value); }
        }

        // 查找文字
        public string SearchText
        {
            get { return _searchText; }
            set { Set("SearchText", ref _searchText, value); }
        }

        // 群名称
        public string GroupName
        {
            get { return _groupName; }
            set { Set("GroupName", ref _groupName, value); }
        }

        // group名称显示与否
        public bool IsGroupNameShow
        {
            get { return _isGroupNameShow; }
            set { Set("IsGroupNameShow", ref _isGroupNameShow, value); }
        }

        // group名称
        public string GroupTitle
        {
            get { return _groupTitle; }
            set { Set("GroupTitle", ref _groupTitle, value); }
        }

        // 标题
        public string Title
        {
            get { return _title; }
            set { Set("Title", ref _title, value); }
        }

        //用户集合
        public List<string> UserIds
        {
            // Returns the live list rather than a copy, so the Action callback sees the final
            // selection.
            get { return _lstUser; }
        }
        //组织集合
        public List<string> OrganIds
        {
            get { return _lstOrgan; }
        }
        
        // 搜索选择命令
        public ICommand SearchSelectChangedCommand { get; set; }
        // 查找文字更改命令
        public ICommand SearchTextChangedCommand { get; set; }
        // 确定创建命令
        public ICommand ConfirmCommand { get; set; }
        // 添加命令
        public ICommand AddCommand { get; set; }
        // 删除命令
        public ICommand DeleteCommand { get; set; }
        // 窗体载入命令
        public ICommand LoadedCommand { get; set; }
        // 选择的人员选择状况更改命令
        public ICommand SelectSelectUsersChangedCommand { get; set; }
        // 广播接收人选择确定后的回调
        public Action<UserSelectViewModel> Action { get; set; }

        /// <summary>
        /// Seeds the id lists for the mode. Example for GroupCreate: lstUser [a], organs [o1] whose
        /// nodes are a and b, current user c. users becomes [a,a,b], then [a,b] after Distinct,
        /// then [a,b,c]. That gives _lstUser [a,b,c] and _lstOldUser [c].
        /// </summary>
        public UserSelectViewModel(UserSelectType userSelectType, List<string> lstUser = null, string groupId = null, List<string> organs = null, List<string> membersList = null)
        {
            _lstUser = new List<string>();
            _lstOldUser = new List<string>();
            _lstGroupMembers = membersList;
            _userSelectType = userSelectType;
            var users = lstUser ?? new List<string>();
            var currentUserNo = UserProxy.Instance.CurrentUserNo;
            switch (_userSelectType)
            {
                case UserSelectType.GroupCreate:// 群创建
                case UserSelectType.DiscussCreate:
                    _lstOrgan = new List<string>();
                    foreach (var organ in organs ?? new List<string>())
                    {
                        // Every node returned for the organization adds its id. Duplicates are
                        // removed on the next step.
                        OrganizationDataProxy.Instance.GetAllUserNode(organ).ToList()
                            .ForEach(item => users.Add(item.id));
                    }
                    users = users.Distinct().ToList();
                    // The current user is always a member of a new group or discussion. Because it
                    // is also recorded in _lstOldUser, Delete cannot drop it.
                    if (!users.Contains(currentUserNo))
                    {
                        users.Add(currentUserNo);
                    }
                    users.ForEach(_lstUser.Add);
                    _lstOldUser.Add(currentUserNo);
                    break;
                case UserSelectType.GroupAdd:// 群成员添加
                case UserSelectType.DiscussAdd:
                    _lstOrgan = new List<string>();
                    // Every existing member is both chosen and old. Only newcomers can therefore
                    // be deleted, and Confirm sends just the difference.
                    users.ForEach(user => 
                        {
                            _lstUser.Add(user);
                            _lstOldUser.Add(user); 
                        }
                    );
                    break;
                case UserSelectType.NoticeAdd:// 广播
                    // Broadcast organizations stay as organization ids rather than being expanded.
                    // With no old users, everything chosen can be removed.
                    _lstOrgan = new List<string>();
                    if (organs != null)
                       organs.ForEach(_lstOrgan.Add);
                    users.ForEach(_lstUser.Add);
                    break;
            }
            // A missing group id becomes an empty string. Only the add modes pass it on.
            _groupId = groupId ?? string.Empty;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The chosen, tree and search collections start empty; Loaded and the search fill
            // them.
            _selectUserItems = new ObservableCollection<PropertyNodeItem>();
            _userItems = new ObservableCollection<PropertyNodeItem>();
            _searchUserItems = new ObservableCollection<PropertyNodeItem>();
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            AddCommand = new RelayCommand(Add);
            DeleteCommand = new RelayCommand(Delete);
            SearchTextChangedCommand = new RelayCommand(SearchTextChanged);
            ConfirmCommand = new RelayCommand(Confirm);
            LoadedCommand = new RelayCommand(Loaded);
            // Takes an object parameter because the view passes its list of selected items.
            SelectSelectUsersChangedCommand = new RelayCommand<object>(SelectSelectUsersChanged);
            SearchSelectChangedCommand = new RelayCommand(SearchSelectChanged);
        }

        public void SetUserSelect(PropertyNodeItem item)
        {
            _selectUser = item;
        }

        private void SelectSelectUsersChanged(object items)
        {
            // The argument is expected to be an IList<object> of PropertyNodeItem. ToList copies
            // it, so later changes to the selection don't alter what Delete works on.
            var lstItems = (items as IList<object>).Cast<PropertyNodeItem>().ToList();
            _selectSelectUsers = lstItems;
        }

        private void Loaded()
        {
            // Order matters. SetMaxCount must run before any Add compares against MaxMum, and
            // SetDefaultUser must run to set the starting SelectNum. InitSearchView attaches
            // grouping to the default view of _searchUserItems.
            IsSearching = false;
            SetFormShowInfo();
            SetMaxCount();
            SetDefaultUser();
            SetUserTree();
            InitSearchView();
        }

        // 确定命令
        private void Confirm()
        {
            // SelectNum counts distinct users, and in create modes that includes the current user.
            // So one other person is enough.
            if ( _selectNum < 2)
            {
                ShowDialog(string.Format("成员数量不能少于2个。"), "提示", null);
                return;
            }
            switch (_userSelectType)
            {
                case UserSelectType.GroupCreate:// 群创建
                    if (string.IsNullOrEmpty(_groupName))
                    {
                        ShowDialog("群名称不能为空。", "群创建", null);
                        return;
                    }
                    // A new group is requested with no group id and the full member list,
                    // including the current user.
                    var arg = new MemberSelectorArgs();
                    arg.groupId = null;
                    arg.member = new List<string>();
                    arg.member.AddRange(_lstUser);
                    arg.isOpenWindowAffterCreateOK = true;
                    arg.naturalName = _groupName;
                    arg.isGroup = true;
                    AppFacde.GetInstance().SendNotification("_groupMemberChanged_iq", arg);
                    Close();
                    break;
                case UserSelectType.DiscussCreate: // 讨论组创建
                    List<string> lstDisMember = new List<string>();
                    lstDisMember.AddRange(_lstUser);
                    // When GetGroupFromUsers returns a group for these members, that group's
                    // window is opened by name and no create request is sent.
                    var grp = WelriLix.mvc.proxys.GroupDir.GroupFactory.GetGroupFromUsers("dis_", lstDisMember);
                    if (grp != null)
                    {
                        AppFacde.GetInstance().SendNotification("_openDiscussWindow", grp.GroupName);
                    }
                    else
                    {
                        var name = _groupName;
                        var args = new MemberSelectorArgs();
                        args.groupId = null;
                        args.member = new List<string>();
                        args.member.AddRange(_lstUser);
                        args.isOpenWindowAffterCreateOK = true;
                        args.isGroup = false;
                        // With no typed name, the node names of the members are joined without a
                        // separator. Example: three 8-character names give 24 characters, cut to
                        // 20 plus "...".
                        if (string.IsNullOrEmpty(name))
                        {
                            foreach (var id in args.member)
                            {
                                var item = GetUser(id);
                                if (item != null)
                                {
                                    name += item.nodeName;
                                }
                            }
                            if (name.Length > _maxGroupNameLength)
                            {
                                name = name.Substring(0, _maxGroupNameLength);
                                name += "...";
                            }
                        }
                        args.naturalName = name;
                        AppFacde.GetInstance().SendNotification("_groupMemberChanged_iq", args);
                    }
                    Close();
                    break;
                case UserSelectType.NoticeAdd:// 广播添加
                    var lst = new List<string>();
                    lst.AddRange(_lstUser);
                    lst.AddRange(_lstOrgan);
                    // Broadcast mode sends no notification. The callback reads UserIds and
                    // OrganIds from this instance.
                    if (Action != null)
                    {
                        Action.Invoke(this);
                    }
                    Close();
                    break;
                case UserSelectType.GroupAdd:// 群成员添加
                case UserSelectType.DiscussAdd:
                    // _lstUser starts equal to _lstOldUser, and Delete never removes old ids, so
                    // only a larger count means someone was added.
                    if (_lstUser.Count <= _lstOldUser.Count)
                    {
                        ShowDialog("没有成员添加。", "提示", null);
                        return;
                    }
                    var args1 = new MemberSelectorArgs();
                    args1.groupId = _groupId;
                    // Example: old [a,b] and current [a,b,d] send the member list [d].
                    args1.member = _lstUser.Except(_lstOldUser).ToList();
                    args1.isOpenWindowAffterCreateOK = true;
                    // The same request serves both kinds; isGroup is false for a discussion.
                    args1.isGroup = _userSelectType == UserSelectType.GroupAdd;
                    AppFacde.GetInstance().SendNotification("_groupMemberChanged_iq", args1);
                    Close();
                    break;
            }
        }

        // 搜索命令
        private void SearchTextChanged()
        {
            var text = _searchText;
            // Blank text leaves search mode, so Add goes back to using the tree selection.
            if (string.IsNullOrWhiteSpace(text))
            {
                IsSearching = false;
                return;
            }
            IsSearching = true;
            // Results are rebuilt on every change of text.
            _searchUserItems.Clear();
            SearchData(text);
        }

        // 搜索用户
        private void SearchData(String text)
        {
            // Each DisplayNamePinYin entry is matched with case-sensitive Contains, so the query
            // is lower-cased first.
            text = text.ToLower();
            var users = OrganizationDataProxy.NodeLst;
            var nameList = new List<string>();
            // Nodes are compared by nodeName. When two nodes share a name, only the first one
            // found is listed.
            foreach (var item in users)
            {
                bool isAdd = IsSearchNew(item, text);
                if (isAdd)
                    isAdd = !nameList.Contains(item.nodeName);
                if (isAdd)
                {
                    nameList.Add(item.nodeName);
                    _searchUserItems.Add(item);
                }
            }
        }

        //是否查找到
        private bool IsSearchNew(PropertyNodeItem item, String text)
        {
            // True if any pinyin entry contains the text. For example, an entry "zhang" matches
            // "ha".
            return item.DisplayNamePinYin.Exists(m => m.Contains(text));
        }
        // 删除命令
        private void Delete()
        {
            // Nothing happens when no chosen items are selected.
            if (_selectSelectUsers == null || !_selectSelectUsers.Any())
            {
                return;
            }
            var items = _selectSelectUsers.ToList();
            bool isOld = false;
            foreach (var item in items)
            {
                if (item.isUserNode)
                {
                    // Old members stay in both the list and the view. The flag gives a single
                    // message after the loop, however many were skipped.
                    if (_lstOldUser.Contains(item.id))
                    {
                        isOld = true;
                        continue;
                    }
                    _lstUser.Remove(item.id);
                }
                else
                {
                    // Items that aren't user nodes are organizations, which only exist in
                    // broadcast mode.
                    _lstOrgan.Remove(item.id);   
                }
                _selectUserItems.Remove(item);
            }
            // The count is recomputed from the ids rather than decremented, because removing an
            // organization can remove several users at once.
            SelectNum = GetCount(_lstOrgan,_lstUser);

            if (isOld)
            {
                ShowDialog("已存在用户不能删除，只能删除新添加用户。", "提示", null);
            }
        }
        // 搜索选择命令
        private void SearchSelectChanged()
        {
            // Choosing a search result adds it at once.
            Add();
        }
        // 添加命令
        public void Add()
        {
            PropertyNodeItem user = null;
            // While searching, the search selection is used; otherwise the tree selection set
            // through SetUserSelect is used.
            if (_isSearching)
            {
                user = _selectSearchUser;
            }
            else
            {
                user = _selectUser;
            }
            if (user == null)
            {
                return;
            }
            bool isExists = false;
            // 是否已经被添加
            if (user.isUserNode)
            {
                // A user counts as present if listed directly or if covered by any chosen
                // organization.
                isExists = IsExistsUser(user.id);
            }
            else
            {
                // An organization counts as present if it, or any organization holding it, is
                // already chosen.
                isExists = IsExistsOrgan(user.id);
            }
            if (isExists)
            { 
                return;
            }
            // 添加数量
            int addNum = 0;
            var lstadd = new List<string>(); // 所有要添加的点
            var lstList = new List<string>();//   列表要添加点
            var lstDel = new List<string>(); // 列表要删除的点
            var lstDelOrg = new List<string>(); // 组织权限要删除的点
            var lstAddOrg = new List<string>();
            if (user.isUserNode)
            {
                // A new single user raises the distinct count by exactly one.
                addNum = SelectNum + 1;
                lstadd.Add(user.id);
            }
            else
            {
                List<string> lsttmp = null;
                // An empty id marks the synthetic "群成员" node built in LoadGroupMemberToItems. Its
                // children are used directly instead of a lookup.
                if (string.IsNullOrEmpty(user.id))
                {
                    lsttmp = user.Children.ToList().Select(m => m.id).Distinct().ToList();
                }
                else
                {
                    lsttmp = OrganizationDataProxy.Instance.GetAllUserNode(user.id).Select(m => m.id).Distinct()
                        .ToList();
                }
                // 广播添加
                if (_userSelectType == UserSelectType.NoticeAdd)
                {
                    // The broadcast mode keeps the broadest selection: the organization is added,
                    // while chosen organizations and chosen users it already covers are dropped.
                    // addNum is then counted on these projected lists. Example: users [x,y] where
                    // y belongs to the new organization of 5 users gives lists [x] and [org], a
                    // count of 6.
                    var organNodes = OrganizationDataProxy.Instance.GetAllOrganNode(user);
                    foreach (var node in organNodes)
                    {
                        if (_lstOrgan.Contains(node.id))
                        {
                            lstDelOrg.Add(node.id);
                        }
                    }
                    lstAddOrg.Add(user.id);
                    foreach (var item in lsttmp)
                    {
                        if (_lstUser.Contains(item))
                        {
                            lstDel.Add(item);
                        }
                    }
                    var lsttmporg = new List<string>();
                    _lstOrgan.Except(lstDelOrg).ToList().ForEach(lsttmporg.Add);
                    lstAddOrg.ForEach(lsttmporg.Add);
                    var lsttmpuser = _lstUser.Except(lstDel).ToList();
                    addNum = GetCount(lsttmporg, lsttmpuser);
                }
                else
                {
                    // Other modes expand the organization into users. Example: SelectNum 3, and an
                    // organization of 4 users, 1 already chosen, gives addNum 6.
                    addNum = SelectNum;
                    foreach (var item in lsttmp)
                    {
                        if (!_lstUser.Contains(item))
                        {
                            lstadd.Add(item);
                            addNum++;
                        }
                    }
                }
            }
            // The check happens before any list changes, so a refused add leaves the selection as
            // it was.
            if (addNum > MaxMum)
            {
                ShowDialog("所选成员已经达到最大人数。", "提示", null);
                return;
            }

            // A snapshot of the view is taken for lookups, because the loops below change
            // _selectUserItems itself.
            var userItems = _selectUserItems.ToList();
            lstDel.ForEach(user1 =>
            {
                _lstUser.Remove(user1);
                var delItem = userItems.FirstOrDefault(m => m.id == user1);
                if (delItem != null)
                {
                    _selectUserItems.Remove(delItem);
                }
            });
            lstadd.ForEach(user1 =>
            {
                _lstUser.Add(user1);
                var addItem = GetUser(user1);
                if (addItem != null)
                {
                    _selectUserItems.Add(addItem);
                }
            });

            lstDelOrg.ForEach(organ =>
            {
                _lstOrgan.Remove(organ);
                var delItem = userItems.FirstOrDefault(m => m.id == organ);
                if (delItem != null)
                {
                    _selectUserItems.Remove(delItem);
                }
            });
            lstAddOrg.ForEach(organ =>
            {
                _lstOrgan.Add(organ);
                var addItem = GetUser(organ);
                if (addItem != null)
                {
                    _selectUserItems.Add(addItem);
                }
            });

            // The count was computed before the changes, so it is assigned once at the end.
            SelectNum = addNum;
        }

        // 通过一组Organ，获取总用户数
        private int GetCount(List<string> orgList, List<string> userList)
        {
            // The user ids are copied, every user node of each organization is appended, and the
            // distinct ids are counted. Example: users [a] and an organization of a and b give
            // [a,a,b], which counts as 2.
            var lst = userList.ToList();
            foreach (var organ in orgList)
            {
                OrganizationDataProxy.Instance.GetAllUserNode(organ).ToList()
                            .ForEach(item => lst.Add(item.id));
            }
            return lst.Distinct().Count();
        }
        // 是否已经存在该用户
        private bool IsExistsUser(string id)
        {
            if (_lstUser.Contains(id))
            {
                return true;
            }
            // Checks every chosen organization's user nodes, stopping at the first match.
            if (_lstOrgan.Any())
            {
                foreach (var organ in _lstOrgan)
                {
                    var flg = OrganizationDataProxy.Instance.GetAllUserNode(organ).Any(user => user.id == id);
                    if (flg) { return true; }
                }
            }
            return false;
        }
        // 是否已经存在该组织
        private bool IsExistsOrgan(string id)
        {
            return GetChildOrgans().Contains(id);
        }

        // 获取组织下的所有组织的id
        private IEnumerable<string> GetChildOrgans()
        {
            // Yields lazily. For each chosen organization, every node GetNode finds for its id is
            // expanded through GetAllOrganNode.
            foreach (var organ in _lstOrgan)
            {
                foreach (var item in OrganizationDataProxy.Instance.GetNode(organ))
                {
                    foreach (var node in OrganizationDataProxy.Instance.GetAllOrganNode(item))
                    {
                        yield return node.id;
                    }
                }
            }
        }

        // 搜索视图
        private void InitSearchView()
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(_searchUserItems);
            // Search results are grouped into organizations and users. Organizations, whose
            // isUserNode is false, sort first, then each group is ordered by name.
            var groupDesc = new PropertyGroupDescription("isUserNode");
            view.GroupDescriptions.Add(groupDesc);
            view.SortDescriptions.Add(new SortDescription("isUserNode", ListSortDirection.Ascending));
            view.SortDescriptions.Add(new SortDescription("nodeName", ListSortDirection.Ascending));
        }

        // 加载组织树
        private void SetUserTree()
        {
            // The tree is rebuilt from the current organization tree. The group members branch is
            // appended last.
            var orgTree = OrganizationDataProxy.Instance.OrganizationTree.ToList();
            _userItems.Clear();
            orgTree.ForEach(_userItems.Add);
            LoadGroupMemberToItems(_lstGroupMembers);
        }

        /// <summary>
        /// 加载群成员
        /// </summary>
        /// <param name="lstGroupMembers"></param>
        private void LoadGroupMemberToItems(List<string> lstGroupMembers)
        {
            // Without members, no branch is added.
            if (lstGroupMembers == null || !lstGroupMembers.Any())
            {
                return;
            }
            // The empty id is what Add checks to take the children directly.
            var item = new OrgPropertyNodeItem() 
            { 
                id = string.Empty,
                nodeName = "群成员",
                IsExpanded = true,
                Children = new ObservableCollection<PropertyNodeItem>()
            };
            foreach (var id in lstGroupMembers)
            {
                var user = GetUser(id);
                if (user != null)
                {
                    item.Children.Add(user);
                }
            }
            item.Children.Sort();
            _userItems.Add(item);
        }

        // 设置默认用户
        private void SetDefaultUser()
        {
            // Organizations are listed before users. Ids with no matching node are skipped, though
            // they still count towards SelectNum.
            _selectUserItems.Clear();
            var ids = _lstOrgan.ToList();
            _lstUser.ForEach(ids.Add);
            foreach (var id in ids)
            {
                var item = GetUser(id);
                if (item != null)
                {
                    _selectUserItems.Add(item);
                }
            }
            SelectNum = GetCount(_lstOrgan, _lstUser);
        }

        private PropertyNodeItem GetUser(string id)
        {
            // Looks up both user and organization ids. It returns the first match, or null when
            // none is found.
            var users = OrganizationDataProxy.Instance.GetNode(id);
            if (users != null && users.Any())
            {
                return users.First();
            }
            return null;
        }

        private void SetFormShowInfo()
        {
            // Only the two create modes show the name field that Confirm reads.
            switch (_userSelectType)
            {
                case UserSelectType.GroupCreate:
                    Title = "创建群";
                    GroupTitle = "群名称";
                    IsGroupNameShow = true;
                    break;
                case UserSelectType.DiscussCreate:
                    Title = "创建讨论组";
                    GroupTitle = "讨论组名称";
                    IsGroupNameShow = true;
                    break;
                case UserSelectType.GroupAdd:
                case UserSelectType.DiscussAdd:
                    Title = "选择联系人";
                    GroupTitle = "选择联系人";
                    IsGroupNameShow = false;
                    break;
                case UserSelectType.NoticeAdd:
                    Title = "选择广播接收人";
                    GroupTitle = "选择广播接收人";
                    IsGroupNameShow = false;
                    break;
            }
        }

        private void SetMaxCount()
        {
            // 100 is used only for a mode not listed below. The listed modes take their limit from
            // the app settings.
            int num = 100;
            switch (_userSelectType)
            {
                case UserSelectType.GroupCreate:
                case UserSelectType.GroupAdd:
                    num = AppInitProxy.Instance.GroupMaxUserCount;
                    break;
                case UserSelectType.DiscussCreate:
                case UserSelectType.DiscussAdd:
                    num = AppInitProxy.Instance.DisgroupMaxUserCount;
                    break;
                case UserSelectType.NoticeAdd:
                    num = AppInitProxy.Instance.NoticeMaxUserCount;
                    break;
            }
            MaxMum = num;
        }

    }
}
