/*
 * Backs a single-choice user picker. It fills a bindable tree from a default source, swaps in
 * search results whenever the search text changes, and records the node the view reports as
 * selected. Initialize creates the displayed collection, passes this model to
 * NodeItemBase.RegistOperate as its ISelectItemOperate, and shows the default tree, which is built
 * only once and then cached. Confirm will not close the window until an accepted node is held.
 * After the window closes, callers read GetIsConfirm and GetSelectValue. Subclasses can change the
 * title, the tree and search sources, the accepted node types and the selection check.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WelriLix.proxys.vos;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.UserSelectNew.NodeItem;

namespace WelriLix.ViewModels.UserSelectNew
{
    /// <summary>
    /// 人员选择器（单选）：组织与群的选择树，搜索，确定后取选中的人员
    /// </summary>
    public class UserSelectModel : CommonModelBase, ISelectItemOperate
    {
        /// <summary>
        /// Becomes true only in Confirm after CheckSelect passes; Cancel or closing the window
        /// leaves it false, so the caller sees no confirmation.
        /// </summary>
        private bool _isConfirm;

        /// <summary>
        /// Holds the last node SelectItem accepted; a later pick of a disallowed type does not
        /// clear it, so the earlier valid choice stays.
        /// </summary>
        private NodeItemBase _selectItem;

        private string _searchText;

        private bool _isSearching;

        private ObservableCollection<NodeItemBase> _treeNodeItems;

        /// <summary>
        /// 默认的选择树（首次显示时生成）
        /// </summary>
        protected IList<NodeItemBase> _treeNodeList;

        public virtual string Title
        {
            get { return "选择联系人"; }
        }

        /// <summary>
        /// 显示的树
        /// </summary>
        public ObservableCollection<NodeItemBase> TreeNodeItems
        {
            get { return _treeNodeItems; }
            set { Set(() => TreeNodeItems, ref _treeNodeItems, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                Set(() => SearchText, ref _searchText, value);
                // The search runs on every change, after the new text has been stored and its
                // change notification raised.
                Search(value);
            }
        }

        public bool IsSearching
        {
            get { return _isSearching; }
            set { Set(() => IsSearching, ref _isSearching, value); }
        }

        /// <summary>
        /// 可选的节点类型
        /// </summary>
        protected virtual IList<NodeItemType> ValidType
        {
            // A new list is made on each read; by default only User nodes can be chosen.
            get { return new List<NodeItemType>() { NodeItemType.User }; }
        }

        public ICommand ConfirmCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            ConfirmCommand = new RelayCommand(Confirm);
            CancelCommand = new RelayCommand(Close);
        }

        protected override void Initialize()
        {
            base.Initialize();
            TreeNodeItems = new ObservableCollection<NodeItemBase>();
            // Done before ShowTree, so the model is already passed to NodeItemBase when the first
            // nodes are shown.
            NodeItemBase.RegistOperate(this);
            ShowTree();
        }

        /// <summary>
        /// 选择树的数据源
        /// </summary>
        protected virtual IEnumerable<NodeItemBase> GetTree()
        {
            return UserSelectExtension.GetNodeTree();
        }

        protected virtual IEnumerable<NodeItemBase> GetSearchItems(string searchText)
        {
            return UserSelectExtension.GetSearchNodeTree(searchText);
        }

        /// <summary>
        /// 显示默认的选择树
        /// </summary>
        protected virtual void ShowTree()
        {
            // GetTree runs only on the first call; returning from a search redisplays the same
            // cached node objects instead of rebuilding them.
            if (_treeNodeList == null)
            {
                _treeNodeList = GetTree().ToList();
            }
            // The existing collection is cleared and refilled rather than replaced, so the view
            // keeps the same ObservableCollection instance.
            TreeNodeItems.Clear();
            foreach (var item in _treeNodeList)
            {
                TreeNodeItems.Add(item);
            }
        }

        private void Search(string searchText)
        {
            // Empty or whitespace-only text, e.g. "  ", leaves search mode and restores the cached
            // default tree.
            if (string.IsNullOrWhiteSpace(searchText))
            {
                IsSearching = false;
                ShowTree();
                return;
            }
            IsSearching = true;
            // The results are materialised before the displayed list is cleared, so the lookup has
            // finished before the collection changes.
            var items = GetSearchItems(searchText).ToList();
            TreeNodeItems.Clear();
            foreach (var item in items)
            {
                TreeNodeItems.Add(item);
            }
        }

        public virtual void SelectItem(NodeItemBase item)
        {
            // A null item, or one whose ItemType is not in ValidType, is ignored; in the default
            // picker a node of any type other than User leaves the previous choice in place.
            if (item == null || !ValidType.Contains(item.ItemType)) return;
            _selectItem = item;
        }

        /// <summary>
        /// 是否已选好（否则提示）
        /// </summary>
        protected virtual bool CheckSelect()
        {
            if (_selectItem == null)
            {
                // With nothing valid chosen, the user is prompted and the window stays open.
                ShowDialog("请选择人员。");
                return false;
            }
            return true;
        }

        private void Confirm()
        {
            if (!CheckSelect()) return;
            // The flag is set before Close, so it is already true when ShowDialog returns in
            // SelectUser.
            _isConfirm = true;
            Close();
        }

        public bool GetIsConfirm()
        {
            return _isConfirm;
        }

        public PropertyNodeItem GetSelectValue()
        {
            // Null when nothing was selected or when the node's target is not a PropertyNodeItem.
            return _selectItem?.GetTarget() as PropertyNodeItem;
        }
    }
}
