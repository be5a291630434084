/*
 * Adds multi-selection to the user picker. Selected nodes are kept in SelectItems without
 * duplicate ids, and SelectNum is updated to match after every change. ShowTree caches the root
 * nodes it builds; AddItem expands any chosen node into its valid-type descendants using that
 * cache, and select-all mode reshows the cached roots. CheckSelect refuses to confirm an empty
 * selection, and GetSelectValues returns the chosen items as PropertyNodeItem values.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WelriLix.proxys.vos;
using WelriLix.ViewModels.UserSelectNew.NodeItem;

namespace WelriLix.ViewModels.UserSelectNew
{
    /// <summary>
    /// 人员选择器（多选）：节点的添加、移除，组织节点添加其下所有人员
    /// </summary>
    public class UserMultiSelectModel : UserSelectModel, INodeItemOperate
    {
        private bool _canSelectAllUser;

        private bool _isSelectAllUser;

        private int _selectNum;

        /// <summary>
        /// 当前显示的树（的根节点）
        /// </summary>
        protected IList<NodeItemBase> _treeNodeCache = new List<NodeItemBase>();

        /// <summary>
        /// 已选择的节点
        /// </summary>
        public ObservableCollection<NodeItemBase> SelectItems { get; } = new ObservableCollection<NodeItemBase>();

        public bool CanSelectAllUser
        {
            get { return _canSelectAllUser; }
            set { Set(() => CanSelectAllUser, ref _canSelectAllUser, value); }
        }

        public bool IsSelectAllUser
        {
            get { return _isSelectAllUser; }
            set { Set(() => IsSelectAllUser, ref _isSelectAllUser, value); }
        }

        public int SelectNum
        {
            get { return _selectNum; }
            set { Set(() => SelectNum, ref _selectNum, value); }
        }

        public ICommand SelectAllUserCommand { get; set; }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            SelectAllUserCommand = new RelayCommand(SelectAllUser);
        }

        /// <summary>
        /// 默认选中的人员
        /// </summary>
        public void Init(IEnumerable<PropertyNodeItem> users)
        {
            SelectItems.Clear();
            // A null list is treated as empty, and users whose id is already present are skipped,
            // so duplicates in the input appear only once.
            foreach (var user in users ?? Enumerable.Empty<PropertyNodeItem>())
            {
                if (SelectItems.Any(m => m.GetId() == user.GetId())) continue;
                SelectItems.Add(user.CreateNodeItem());
            }
            // SelectNum is reset to the count after every change to SelectItems.
            SelectNum = SelectItems.Count;
        }

        protected override void ShowTree()
        {
            // In select-all mode the cached roots are shown again instead of being rebuilt, and
            // the cache is left unchanged.
            if (IsSelectAllUser)
            {
                TreeNodeItems.Clear();
                foreach (var item in _treeNodeCache)
                {
                    TreeNodeItems.Add(item);
                }
                return;
            }
            base.ShowTree();
            // After a normal build the displayed roots are copied into the cache, which AddItem
            // and select-all mode both rely on.
            _treeNodeCache.Clear();
            foreach (var item in TreeNodeItems)
            {
                _treeNodeCache.Add(item);
            }
        }

        /// <summary>
        /// 全部人员
        /// </summary>
        protected virtual void SelectAllUser()
        {
            // The flag must be set before ShowTree so that it takes the cached-roots branch.
            IsSelectAllUser = true;
            ShowTree();
        }

        public override void SelectItem(NodeItemBase item)
        {
            // In multi-select mode, selecting a node adds it, or its people, to the selection.
            AddItem(item);
        }

        /// <summary>
        /// 添加节点：人员节点本身，其他节点其下所有的人员
        /// </summary>
        public void AddItem(NodeItemBase item)
        {
            if (item == null) return;
            // The cached tree is flattened once and handed to GetChildNodeItems, which collects
            // the nodes of ValidType under item. For example, an organ with three users, one
            // already chosen, adds two and raises SelectNum by two.
            var nodeList = _treeNodeCache.GetNodeList().ToList();
            foreach (var user in item.GetChildNodeItems(ValidType, nodeList).ToList())
            {
                if (SelectItems.Any(m => m.GetId() == user.GetId())) continue;
                SelectItems.Add(user);
            }
            SelectNum = SelectItems.Count;
        }

        public void RemoveItem(NodeItemBase item)
        {
            if (item == null) return;
            // Every selected entry with the same id is removed; the ToList snapshot avoids
            // changing the collection while it is being enumerated.
            foreach (var selectItem in SelectItems.Where(m => m.GetId() == item.GetId()).ToList())
            {
                SelectItems.Remove(selectItem);
            }
            SelectNum = SelectItems.Count;
        }

        protected override bool CheckSelect()
        {
            // An empty selection shows a prompt and blocks confirmation.
            if (!SelectItems.Any())
            {
                ShowDialog("请选择人员。");
                return false;
            }
            return true;
        }

        public IEnumerable<NodeItemBase> GetSelectItems()
        {
            // Returns a copy, so callers cannot change SelectItems through the result.
            return SelectItems.ToList();
        }

        public virtual IEnumerable<PropertyNodeItem> GetSelectValues()
        {
            // Items whose target is not a PropertyNodeItem are dropped from the result.
            return GetSelectItems().Select(item => item.GetTarget() as PropertyNodeItem).Where(item => item != null);
        }
    }
}
