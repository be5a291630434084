/*
 * Holds one shared copy of the organization tree: the org, user and relation lists, a flat list of
 * every org and user node, and the observable root collection a WPF view can bind to. Bulk state
 * arrives through SetOrganFromDb. UpdateOrganData and UpdateUserTree then apply add, update and
 * remove deltas in that order, and afterwards replace the stored list with the full one. Changes
 * to observable collections go through DispatcherHelper.Invoke, while the flat list is edited
 * directly. Lookups read a snapshot copy of the flat list, so callers can edit the list while
 * looping over the result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using WelriLix.Common.IEqualityComparer;
using System.Collections.ObjectModel;
using WelriLix.Common.Login;
using WelriLix.Common.Receive;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.facd;
using WelriLix.proxys.vos;

namespace WelriLix.proxys
{
    public class OrganizationDataProxy : ProxyBase
    {
        private static string servertime;
        public string ServerTime
        {
            get { return OrganizationDataProxy.servertime; }
        }
        private static OrganizationDataProxy instance;

        /// <summary>
        /// Created on first access; the private constructor means every caller shares this one
        /// object, including SetOrganFromDb2 when nothing is registered.
        /// </summary>
        public static OrganizationDataProxy Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new OrganizationDataProxy();
                }
                return instance;
            }
        }

        private OrganizationDataProxy() : base(null) { }

        private bool? _isSaveInDB = null;
        private bool isReadDb;
        private List<User> lstUserData = new List<User>();
        private List<Org> lstOrgData = null;
        /// <summary>
        /// 组织数据
        /// </summary>
        public List<Org> Organization
        {
            // A null field yields a new empty list on each call, so callers never see null, but
            // anything they add to that list is not kept.
            get { return lstOrgData ?? new List<Org>(); }
        }
        private List<Rel> lstRelData = null;
        /// <summary>
        /// 组织-用户关系数据
        /// </summary>
        public List<Rel> OrganizationUserRel
        {
            get { return lstRelData ?? new List<Rel>(); }
        }
        private ObservableCollection<PropertyNodeItem> _treeDatas = new ObservableCollection<PropertyNodeItem>();
        /// <summary>
        /// 组织树
        /// </summary>
        public ObservableCollection<PropertyNodeItem> OrganizationTree { get { return _treeDatas; } }

        /// <summary>
        /// Returns the first user node whose id equals userNo in flat-list order, or null; org
        /// nodes with the same id are skipped.
        /// </summary>
        public static PropertyNodeItem GetUserNodeItem(string userNo)
        {
            foreach (PropertyNodeItem item in NodeLst.ToList())
            {
                if (item.isUserNode)
                {
                    if (item.id == userNo)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        private static List<PropertyNodeItem> _nodeLst = new List<PropertyNodeItem>();
        /// <summary>
        /// Each read copies _nodeLst, so code that loops over NodeLst may add to or remove from
        /// _nodeLst inside the loop, as RemoveOrgs does, without breaking it.
        /// </summary>
        public static IEnumerable<PropertyNodeItem> NodeLst { get { return _nodeLst.ToList(); } }

        /// <summary>
        /// 重置组织树数据，更新用户在线状态
        /// </summary>
        public void UpdateUserStatus()
        {
            foreach (var node in NodeLst)
            {
                node.UpdateUserStatus();
            }
        }

        /// <summary>
        /// 更新在线数量
        /// </summary>
        public void UpdateOnlineUserCount()
        {
            if (_treeDatas == null)
            {
                return;
            }
            // Calls Update only on root nodes, looping over a copy of the bound collection.
            foreach (var item in _treeDatas.ToList())
            {
                item.Update();
            }
        }
        /// <summary>
        /// 根据特定范围组织用户 更新在线数量
        /// </summary>
        /// <param name="orguser"></param>
        public void UpdateOnlineUserCount(IEnumerable<PropertyNodeItem> orguser)
        {
            // Walks each given node up to its root and calls Update once per distinct root; for
            // example, three users under the same root give one Update call.
            var rootItems = new List<PropertyNodeItem>();

            foreach (var item in orguser)
            {
                var rootItem = GetRootItem(item);
                if (!rootItems.Contains(rootItem))
                {
                    rootItems.Add(rootItem);
                }
            }

            rootItems.ForEach(item => item.Update());
        }

        private PropertyNodeItem GetRootItem(PropertyNodeItem item)
        {
            var rootItem = item;
            while (rootItem.parent != null)
            {
                rootItem = rootItem.parent;
            }
            return rootItem;
        }

        public IEnumerable<PropertyNodeItem> GetNode(string key)
        {
            // NodeLst is read once here, so the lazy result filters that snapshot and not nodes
            // added later.
            return NodeLst.Where(item => item.id == key);
        }

        /// <summary>
        /// id → node; a user in several departments keeps its first node, as GetUserNodeItem does.
        /// </summary>
        public Dictionary<string, PropertyNodeItem> GetDictinaryTree()
        {
            // Grouping first keeps ToDictionary from throwing on repeated ids; the first node in
            // flat-list order wins.
            return NodeLst.GroupBy(item => item.id).ToDictionary(g => g.Key, g => g.First());
        }

        /// <summary>
        /// 获取 一个结点项下的所有 组织结点
        /// </summary>
        /// <param name="item"> 包含子结点的结点项</param>
        /// <returns></returns>
        public IEnumerable<PropertyNodeItem> GetAllOrganNode(PropertyNodeItem item)
        {
            return GetAllChildNode(item, false).ToList();
        }

        /// <summary>
        /// Breadth-first walk that yields the start node and its descendants, level by level. A
        /// null isUserNode yields every node, true yields only user nodes and false only org nodes.
        /// As an iterator it runs nothing until enumerated, not even the null check, which is why
        /// the public wrappers call ToList.
        /// </summary>
        public IEnumerable<PropertyNodeItem> GetAllChildNode(PropertyNodeItem item, bool? isUserNode)
        {
            if (item == null)
            {
                yield break;
            }
            var queue = new Queue<PropertyNodeItem>();
            queue.Enqueue(item);
            while (queue.Count > 0)
            {
                var element = queue.Dequeue();
                if (isUserNode == null || element.isUserNode == isUserNode.Value)
                {
                    yield return element;
                }

                // Children is copied before queuing so the walk never enumerates the live
                // collection.
                foreach (var child in element.Children.ToList())
                {
                    queue.Enqueue(child);
                }
            }
        }
        public IEnumerable<PropertyNodeItem> GetAllUserNode(string id)
        {
            // Uses the first node with that id; an unknown id gives null and so an empty list.
            var item = GetNode(id).FirstOrDefault();
            return GetAllChildNode(item, true).ToList();
        }
        public List<PropertyNodeItem> GetAllUserNode(PropertyNodeItem item)
        {
            return GetAllChildNode(item, true).ToList();
        }

        public void SetOrganUpdateInfo(UpdateOrganDate organData)
        {
        }

        public UpdateOrganDate LoadOrganUpdateInfo(JsonOrganizaion jsonOrgan)
        {
            throw new Microsoft.DirectX.DirectSound.UnsupportedException();
        }

        public static void SetOrganFromDb2(UpdateOrganDate organData)
        {
            // The lookup key equals the default ProxyBase.Key, the class name, so a proxy
            // registered below is found by this same lookup next time.
            var organPx = AppFacde.GetInstance().GetProxy("OrganizationDataProxy") as OrganizationDataProxy;
            if (organPx == null)
            {
                organPx = OrganizationDataProxy.Instance;
                AppFacde.GetInstance().RegistProxy(organPx.Key, organPx);
            }

            DispatcherHelper.Invoke(() =>
            {
                organPx.SetOrganFromDb(organData);
            });
        }

        /// <summary>
        /// 获取本地的组织机构数据
        /// </summary>
        /// <returns></returns>
        public UpdateOrganDate GetLocalData()
        {
            var updateUserinfo = new UpdateOrganDate();
            // The current field objects are handed over as they are, without building new lists.
            updateUserinfo.NodeItems = _nodeLst;
            updateUserinfo.ItemList = _treeDatas;
            updateUserinfo.LstOrg = lstOrgData;
            updateUserinfo.LstRel = lstRelData;
            updateUserinfo.LstUser = lstUserData;
            return updateUserinfo;
        }

        public void SetOrganFromDb(UpdateOrganDate organData)
        {
            // Null input leaves all state unchanged.
            if (organData == null)
            {
                return;
            }

            DispatcherHelper.Invoke(() =>
             {
                // The bound root collection is cleared and refilled on the dispatcher thread, with
                // each root expanded; the plain lists below are then replaced with the references
                // from organData.
                _treeDatas.Clear();
                if (organData.ItemList != null)
                {
                    foreach (var item in organData.ItemList)
                    {
                        _treeDatas.Add(item);
                        item.IsExpanded = true;
                    }
                }
            });
            lstOrgData = organData.LstOrg;
            lstRelData = organData.LstRel;
            lstUserData = organData.LstUser;
            _nodeLst = organData.NodeItems;
        }

        /// <summary>
        /// 将组织机构数据后台加载
        /// </summary>
        /// <returns></returns>
        public UpdateOrganDate LoadOrganFromDbNew(JsonOrganizaion organ)
        {
            throw new Microsoft.DirectX.DirectSound.UnsupportedException();
        }

        protected override void Init()
        {
        }

        public static void UpdateOrganData(List<Org> removeOrgs, List<Org> addOrgs, List<Org> updateOrgs, List<Org> orgs)
        {
            // Additions come first so that updates and removals can see new nodes; lstOrgData is
            // replaced with the full list only after the tree has been changed.
            Instance.AddOrgs(addOrgs);
            Instance.UpdateOrgs(updateOrgs);
            Instance.RemoveOrgs(removeOrgs);
            Instance.lstOrgData = orgs;
        }


        private void RemoveOrgs(IEnumerable<Org> orgs)
        {
            var orgEquality = new OrgListEquality();

            // Looping over the NodeLst copy lets matching org nodes be removed from _nodeLst
            // inside the loop; user nodes are skipped, and orgs are matched through
            // OrgListEquality.
            foreach (var node in NodeLst)
            {
                if (node.isUserNode)
                {
                    continue;
                }
                if (orgs.Contains(node.Org, orgEquality))
                {
                    _nodeLst.Remove(node);
                    node.RemoveSelf();
                }
            }

            // A removed org that was a root is also dropped from the bound root collection.
            foreach (var rootItem in _treeDatas.ToList())
            {
                if (rootItem.isUserNode)
                {
                    continue;
                }
                if (orgs.Contains(rootItem.Org, orgEquality))
                {
                    DispatcherHelper.Invoke(() => _treeDatas.Remove(rootItem));
                }
            }
        }

        private void AddOrgs(IEnumerable<Org> orgs)
        {
            var items = new List<PropertyNodeItem>();
            // Every new node joins _nodeLst before any node is placed, so orgs in one batch can be
            // each other's parent in any order.
            foreach (var org in orgs)
            {
                var item = OrganDataHelper.CreateItem(org);
                _nodeLst.Add(item);
                items.Add(item);
            }
            var nodeLst = NodeLst;
            foreach (var item in items)
            {
                UpdateOrg(item, nodeLst);
            }
        }
        private void UpdateOrg(PropertyNodeItem item, IEnumerable<PropertyNodeItem> nodeLst)
        {
            // Root orgs go straight into the bound root collection.
            if (OrganDataHelper.GetIsRootOrg(item.Org))
            {
                DispatcherHelper.Invoke(() => _treeDatas.Add(item));
                return;
            }

            // The parent is the org node with a non-empty OrgNo whose id equals parentId; if there
            // is none, the node stays in _nodeLst but is left outside the tree.
            var parentItem = nodeLst.FirstOrDefault(node => !node.isUserNode && !string.IsNullOrEmpty(node.Org.OrgNo) && node.id == item.parentId);
            if (parentItem != null)
            {
                DispatcherHelper.Invoke(() => parentItem.Children.Add(item));
                item.parent = parentItem;
            }
        }

        private void UpdateOrgs(IEnumerable<Org> orgs)
        {
            var nodes = NodeLst.Where(m => !m.isUserNode);
            var addOrgs = new List<Org>();
            var updateOrgs = new List<KeyValuePair<Org, List<PropertyNodeItem>>>();

            foreach (var org in orgs)
            {
                // An org can have several nodes, so all nodes with the same OrgNo are updated
                // together; orgs with no node go to AddOrgs instead.
                var nodesOfOrg = nodes.Where(item => item.Org.OrgNo == org.OrgNo).ToList();
                if (!nodesOfOrg.Any())
                {
                    addOrgs.Add(org);
                }
                else
                {
                    updateOrgs.Add(new KeyValuePair<Org, List<PropertyNodeItem>>(org, nodesOfOrg));
                }
            }
            if (addOrgs.Any())
            {
                AddOrgs(addOrgs);
            }
            UpdateOrgs(updateOrgs);
        }

        private void UpdateOrgs(List<KeyValuePair<Org, List<PropertyNodeItem>>> updateOrgs)
        {
            // One snapshot serves every re-parenting in this call.
            var nodeLst = NodeLst;
            foreach (var item in updateOrgs)
            {
                var org = item.Key;
                item.Value.ForEach(n =>
                 {
                     // Compared before n.UpdateOrg receives the new org. When the parent changes,
                     // the node is detached, dropped from the roots in case it was one, and placed
                     // again by UpdateOrg.
                     var changeParent = n.Org.ParentOrgNo != org.ParentOrgNo;
                     n.UpdateOrg(org);
                     if (changeParent)
                     {
                         n.RemoveSelf();
                         DispatcherHelper.Invoke(() => _treeDatas.Remove(n));
                         UpdateOrg(n, nodeLst);
                     }
                 });
            }
        }

        public void UpdateUser(List<User> users)
        {
            // The stored user list is replaced outright. Each user node takes the first user that
            // EqualsSelf its current user, and nodes with no match keep their data. Users without
            // a node are not added here.
            lstUserData = users;
            foreach (var item in NodeLst.Where(m => m.isUserNode))
            {
                var user = users.FirstOrDefault(m => m.EqualsSelf(item.User));
                if (user != null)
                {
                    item.UpdateUser(user);
                }
            }
        }

        public static void UpdateUserTree(IEnumerable<Rel> removeRels, IEnumerable<Rel> addRels, IEnumerable<Rel> updateRels, IEnumerable<Rel> rels)
        {
            // Relations follow the same order as UpdateOrganData: add, update, remove, then store
            // a materialized copy of rels.
            Instance.AddRels(addRels);
            Instance.UpdateRels(updateRels);
            Instance.RemoveRels(removeRels);
            Instance.lstRelData = rels.ToList();
        }

        private void RemoveRels(IEnumerable<Rel> rels)
        {
            var userNodes = NodeLst.Where(item => item.isUserNode);
            foreach (var rel in rels)
            {
                // A user node is keyed by user and parent org, because a user in several orgs has
                // one node per org; only the first match is removed.
                var node = userNodes.FirstOrDefault(node2 => node2.User.UserNo == rel.UserNo && node2.parentId == rel.OrgNo);
                if (node != null)
                {
                    _nodeLst.Remove(node);
                    node.RemoveSelf();
                }
            }
        }

        private void UpdateRels(IEnumerable<Rel> rels)
        {
            var userNodes = NodeLst.Where(item => item.isUserNode);
            foreach (var rel in rels)
            {
                // Uses the same key as RemoveRels; relations with no matching node are ignored.
                var node = userNodes.FirstOrDefault(node2 => node2.User.UserNo == rel.UserNo && node2.parentId == rel.OrgNo);
                if (node != null)
                {
                    node.UpdateRel(rel);
                }
            }
        }

        private void AddRels(IEnumerable<Rel> rels)
        {
            // CalcUserTree builds user nodes from the current org nodes, a copy of the user list
            // and the new relations; the resulting nodes are appended to the flat list.
            var userLst = lstUserData.ToList();
            var useritems = OrganDataHelper.CalcUserTree(NodeLst.Where(m => !m.isUserNode).ToList(), userLst, rels).ToList();
            _nodeLst.AddRange(useritems);
        }

        public static PropertyNodeItem GetThirdUser(string thirdId)
        {
            // Returns the first user node whose id maps through UserProxy.GetThirdUserNo to
            // thirdId, or null.
            return NodeLst.FirstOrDefault(m => m.isUserNode && UserProxy.GetThirdUserNo(m.GetId()) == thirdId);
        }
    }
}
