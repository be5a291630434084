/*
 * Holds the organization tree as a process-wide singleton: a flat list of every department and
 * user node, an observable collection of root nodes for the UI, and the raw org, user and relation
 * lists. A whole snapshot can be swapped in with SetOrganFromDb and read back with GetLocalData.
 * It can also be patched in place: UpdateOrganData handles departments and UpdateUserTree handles
 * user-to-department relations, each adding, then updating, then removing. Changes to the root
 * collection and to node children go through DispatcherHelper.Invoke, and lookups walk the flat
 * list or the tree breadth-first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using WelriLix.facd;
using System.Windows;
using System.Windows.Controls;
using WelriLix.Common.Receive;
using WelriLix.DataAccess;
using WelriLix.proxys.vos;
using agsXMPP;
using WelriLix.Common.PlainObj;
using WelriLix.Common;
using WelriLix.Properties;
using WelriLix.Common.Login;
using WelriLix.Common.Xmpp.ReceEntity;
using WelriLix.Common.IEqualityComparer;
using WelriLix.Common.Log;
using WelriLix.Json;
using WelriLix.Common.Im;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.ViewModels;


namespace WelriLix.proxys
{
    public class OrganizationDataProxy : ProxyBase
    {
        public string ServerTime
        {
            get { return servertime; }
        }
        private static string servertime;

        /// <summary>
        /// Created on the first read of Instance.
        /// </summary>
        private static OrganizationDataProxy instance;
        /// <summary>
        /// Passes null data to ProxyBase, whose constructor then calls the empty Init below.
        /// </summary>
        private OrganizationDataProxy()
            : base(null)
        {
              
        }
        /// <summary>
        ///组织架构主数据，数据体中所有的树 节点数据
        /// </summary>
        private static List<PropertyNodeItem> _nodeLst = new List<PropertyNodeItem>();
        private bool? _isSaveInDB;
        //存储部门数据
        private List<Org> lstOrgData;
        //组织架构后台获取数据集合
        private List<User> lstUserData = new List<User>();
        //存储所有关系数据
        private List<Rel> lstRelData;
        private bool isReadDb;
        /// <summary>
        /// Holds root nodes only, and is readonly so a bound view keeps the same collection;
        /// SetOrganFromDb clears and refills it rather than replacing it.
        /// </summary>
        private readonly ObservableCollection<PropertyNodeItem> _treeDatas = new ObservableCollection<PropertyNodeItem>();

        public static OrganizationDataProxy Instance
        {
            get { return instance ?? (instance = new OrganizationDataProxy()); }
        }

        public List<Org> Organization
        {
            get
            {
                // When nothing is loaded this returns a new empty list each time, so items added
                // to it are not kept.
                return this.lstOrgData ?? new List<Org>();
            }
        }

        public List<Rel> OrganizationUserRel
        {
            get
            {
                return  this.lstRelData ?? new List<Rel>();
            }
        }
        /// <summary>
        /// Linear scan over a snapshot that matches only user nodes by id and returns the first
        /// hit, or null.
        /// </summary>
        public static PropertyNodeItem GetUserNodeItem(string userNo)
        {
            foreach (var item in NodeLst.ToList())
            {
                if (item.isUserNode && item.id == userNo)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// 获得组织架构树形结构数据
        /// </summary>
        public ObservableCollection<PropertyNodeItem> OrganizationTree
        {
            get
            {
                return this._treeDatas;
            }
        }

        /// <summary>
        /// 按非线程安全的方式返回PropertyNodeItem的List用于遍历
        /// </summary>
        public static IEnumerable<PropertyNodeItem> NodeLst
        {
            get
            {
                // Returns a copy, so callers can loop over it while _nodeLst is changed
                // (RemoveOrgs removes entries during its loop); changes made to the copy do not
                // reach _nodeLst.
                return _nodeLst.ToList();
            }
        }


        /// <summary>
        /// Calls UpdateUserStatus on every node in the snapshot, department nodes included.
        /// </summary>
        public void UpdateUserStatus()
        {
            foreach (var item in NodeLst)
            {
                item.UpdateUserStatus();
            }
        }


        /// <summary>
        /// 更新机构与用户信息
        /// </summary>
        public void UpdateOnlineUserCount()
        {
            if (this._treeDatas == null) return;
            // Only roots are visited here, over a copy of the collection; how far Update reaches
            // into the descendants is up to PropertyNodeItem.
            foreach (PropertyNodeItem item in this._treeDatas.ToList())
            {
                item.Update();
            }
        }

        /// <summary>
        /// Walks each given node up to its root and calls Update once per distinct root; for
        /// example, three users under the same top department produce one Update call.
        /// </summary>
        public void UpdateOnlineUserCount( IEnumerable<PropertyNodeItem> orguser)
        {
            List<PropertyNodeItem> movedUser = new List<PropertyNodeItem>();
            foreach (PropertyNodeItem item in orguser)
            {
                PropertyNodeItem rootItem = GetRootItem(item);
                if (!movedUser.Contains(rootItem))
                {
                    movedUser.Add(rootItem);
                }
            }
            movedUser.ForEach(item => item.Update());
        }

        /// <summary>
        /// Follows parent links to the top; a node with no parent is returned as is.
        /// </summary>
        private PropertyNodeItem GetRootItem(PropertyNodeItem item)
        {
            PropertyNodeItem result = item;
            while (result.parent != null)
            {
                result = result.parent;
            }
            return result;
        }

        /// <summary>
        /// 根据node(ID)获取属性对象，方便访问属性节点
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public IEnumerable<PropertyNodeItem> GetNode(string key)
        {
            // Deferred query over a snapshot; several nodes can share an id, such as the same user
            // placed under two departments.
            return from item in NodeLst
                   where item.id == key
                   select item;
        }

        /// <summary>
        /// Yields only department nodes, including item itself, in breadth-first order.
        /// </summary>
        public IEnumerable<PropertyNodeItem> GetAllOrganNode(PropertyNodeItem item)
        {
            return GetAllChildNode(item, false).ToList();
        }

        /// <summary>
        /// 获取节点下所有子节点（isUserNode表示筛选条件）
        /// </summary>
        /// <param name="item">查找的节点</param>
        /// <param name="isUserNode">true表示查找子节点是人员节点的，false表示查找子节点是部门节点的，null表示查找所有子节点</param>
        /// <returns></returns>
        public IEnumerable<PropertyNodeItem> GetAllChildNode(PropertyNodeItem item, bool? isUserNode)
        {
            // A null start node yields an empty sequence.
            if (item == null)
            {
                yield break;
            }
            // Breadth-first walk. The filter decides only what is yielded, so the walk still
            // passes through non-matching nodes; users under sub-departments are found, and the
            // start node itself is yielded when it matches.
            Queue<PropertyNodeItem> items = new Queue<PropertyNodeItem>();
            items.Enqueue(item);

            while (items.Count > 0)
            {
                var node = items.Dequeue();
                if (isUserNode == null || node.isUserNode == isUserNode.Value)
                {
                    yield return node;
                }
                // Children are copied before they are queued.
                var childs = node.Children.ToList();
                foreach (var child in childs)
                {
                    items.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// 查找一个部门下所有的人员
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IEnumerable<PropertyNodeItem> GetAllUserNode(string id)
        {
            // Uses the first node with that id; an unknown id gives null and therefore an empty
            // list.
            var item = GetNode(id).FirstOrDefault();
            return GetAllChildNode(item,true).ToList();
        }

        /// <summary>
        /// 调用这个函数将部门下的所有User对象取出
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public List<PropertyNodeItem> GetAllUserNode(PropertyNodeItem item)
        {
            return GetAllChildNode(item, true).ToList();
        }

        #region 组织架构版本控制

        /// <summary>
        /// 记载服务器的差异性数据
        /// </summary>
        /// <param name="organData"></param>
        public void SetOrganUpdateInfo(UpdateOrganDate organData)
        {
        }

        /// <summary>
        /// 解析差异化结果
        /// </summary>
        /// <param name="jsonOrgan"></param>
        /// <returns></returns>
        public UpdateOrganDate LoadOrganUpdateInfo(WelriLix.Common.Receive.JsonOrganizaion jsonOrgan)
        {
            throw new Microsoft.DirectX.DirectSound.UnsupportedException();
        }

        /// <summary>
        /// 增量更新组织架构，使用已有的数据
        /// </summary>
        public static void SetOrganFromDb2(UpdateOrganDate organData)
        {
            // The lookup name matches ProxyBase.Key, which defaults to the type name; if nothing
            // is registered, the singleton is registered under that key.
            OrganizationDataProxy organPx = AppFacde.GetInstance().GetProxy( "OrganizationDataProxy") as OrganizationDataProxy;
            if (organPx == null)
            {
                organPx = OrganizationDataProxy.Instance;
                AppFacde.GetInstance().RegistProxy(organPx.Key, organPx);
            }
            // The whole load runs through the dispatcher, inside which SetOrganFromDb makes its
            // own Invoke call.
            DispatcherHelper.Invoke(() => organPx.SetOrganFromDb(organData));
        }


        /// <summary>
        /// Returns the live collections rather than copies, so a caller that changes them changes
        /// this proxy's state.
        /// </summary>
        public UpdateOrganDate GetLocalData()
        {
          return new UpdateOrganDate
                {
                    NodeItems = _nodeLst,
                    ItemList = _treeDatas,
                    LstOrg = lstOrgData,
                    LstRel = lstRelData,
                    LstUser = lstUserData
                };
        }

        /// <summary>
        /// 设置组织架构对象属性
        /// </summary>
        /// <param name="organData"></param>
        public void SetOrganFromDb(UpdateOrganDate organData)
        {
            // A null snapshot leaves the current state untouched.
            if (organData == null)
                return;

            DispatcherHelper.Invoke(() =>
            {

                // Each incoming root is added and expanded.
                _treeDatas.Clear();
                if (organData.ItemList != null)
                {
                    foreach (PropertyNodeItem item in organData.ItemList)
                    {
                        this._treeDatas.Add(item);
                        item.IsExpanded = true;
                    }
                }
            });
            // These lists are replaced by reference after the dispatcher call, so the proxy shares
            // them with organData.
            lstOrgData = organData.LstOrg;
            this.lstRelData = organData.LstRel;
            lstUserData = organData.LstUser;
            _nodeLst = organData.NodeItems;
        }

        public UpdateOrganDate LoadOrganFromDbNew(WelriLix.Common.Receive.JsonOrganizaion organ)
        {
            throw new Microsoft.DirectX.DirectSound.UnsupportedException();
        }

        #endregion 组织架构版本控制



        protected override void Init()
        {
        }


        /// <summary>
        /// Runs add, then update, then remove, and finally keeps the full org list; update can also
        /// add orgs it does not find.
        /// </summary>
        public static void UpdateOrganData(List<Org> removeOrgs, List<Org> addOrgs, List<Org> updateOrgs,List<Org> orgs)
        {
            Instance.AddOrgs(addOrgs);
            Instance.UpdateOrgs(updateOrgs);
            Instance.RemoveOrgs(removeOrgs);
            Instance.lstOrgData = orgs;
        }

        /// <summary>
        /// Department nodes whose Org matches under OrgListEquality are dropped from the flat list
        /// and detached through RemoveSelf; matching roots are then removed from _treeDatas.
        /// </summary>
        private void RemoveOrgs(IEnumerable<Org> orgs)
        {
            var orgEqComparer = new OrgListEquality();
            // NodeLst is a copy, which allows _nodeLst.Remove inside this loop.
            foreach (var item in NodeLst)
            {
                if (!item.isUserNode)
                {
                    if (!orgs.Contains(item.Org, orgEqComparer))
                    {
                        continue;
                    }

                    _nodeLst.Remove(item);
                    item.RemoveSelf();
                }
            }
            foreach (var rootItem in _treeDatas.ToList())
            {
                if (rootItem.isUserNode)
                {
                    continue;
                }

                if (orgs.Contains(rootItem.Org, orgEqComparer))
                {
                    DispatcherHelper.Invoke(() => _treeDatas.Remove(rootItem));
                }
            }
        }

        /// <summary>
        /// All nodes are created and stored first and linked afterwards, so a parent in the same
        /// batch is found whatever its position; for example, a child listed before its parent
        /// still finds it in the later snapshot.
        /// </summary>
        private void AddOrgs(IEnumerable<Org> orgs)
        {
                List<PropertyNodeItem> addItems = new List<PropertyNodeItem>();
                foreach (Org org in orgs)
                {
                        PropertyNodeItem item = OrganDataHelper.CreateItem(org);
                        _nodeLst.Add(item);
                   
                  
                    addItems.Add(item);
                }
                // This snapshot is taken after the additions above so the new nodes are included.
                var nodeLst = NodeLst;
                foreach (PropertyNodeItem item in addItems)
                {
                  
                       UpdateOrg(item, nodeLst);
                   
                }
        }

        /// <summary>
        /// 修改部门
        /// </summary>
        /// <param name="item"></param>
        /// <param name="nodeLst"></param>
        private void UpdateOrg(PropertyNodeItem item, IEnumerable<PropertyNodeItem> nodeLst)
        {
            // A root org goes into the observable roots; any other org is attached to the first
            // department node that has a non-empty OrgNo and an id equal to item.parentId. If none
            // exists, the node stays in _nodeLst unattached.
            if (OrganDataHelper.GetIsRootOrg(item.Org))
            {
                DispatcherHelper.Invoke(() => _treeDatas.Add(item));
            }
            else
            {
                PropertyNodeItem parentItem = nodeLst.FirstOrDefault(node => !node.isUserNode && !string.IsNullOrEmpty(node.Org.OrgNo) && node.id == item.parentId);
                if (parentItem != null)
                {
                    DispatcherHelper.Invoke(() => parentItem.Children.Add(item));
                    item.parent = parentItem;
                }
            }
        }

        /// <summary>
        /// Sorts incoming orgs by OrgNo against existing department nodes: unknown ones go to
        /// AddOrgs, and known ones go with all their matching nodes to the overload below.
        /// </summary>
        private void UpdateOrgs(IEnumerable<Org> orgs)
        {
            var deptNodes = NodeLst.Where(m => !m.isUserNode);
            List<Org> newOrg = new List<Org>();
            List<KeyValuePair<Org, List<PropertyNodeItem>>> upateOrgs = new List<KeyValuePair<Org, List<PropertyNodeItem>>>();
            foreach (var org in orgs)
            {
              
                var orgNodes = deptNodes.Where(item => item.Org.OrgNo == org.OrgNo).ToList();
                if (!orgNodes.Any())
                {
                    newOrg.Add(org);
                }
                else
                {
                    upateOrgs.Add(new KeyValuePair<Org, List<PropertyNodeItem>>(org, orgNodes));
                }
            }
            if (newOrg.Any())
            {
                AddOrgs(newOrg);
            }
            UpdateOrgs(upateOrgs);
        }

        /// <summary>
        /// The nodeLst snapshot is taken once and reused for every re-link in this call.
        /// </summary>
        private void UpdateOrgs(List<KeyValuePair<Org, List<PropertyNodeItem>>> updateOrgs)
        {
            var nodeLst = NodeLst;
            foreach (var updateOrg in updateOrgs)
            {
                {
                    var org = updateOrg.Key;
                    updateOrg.Value.ForEach(
                    item =>
                    {
                        // 部门树中更新后的节点不是当前节点的孩子
                        bool isChangeParent = item.Org.ParentOrgNo != org.ParentOrgNo;
                        // isChangeParent is computed before this call, so it compares the node's
                        // previous parent with the incoming one.
                        item.UpdateOrg(org);
                        if (isChangeParent)
                        {
                            // A moved node is detached, dropped from the roots (no effect if it
                            // was not a root), and then linked again under its new place.
                            item.RemoveSelf();
                            DispatcherHelper.Invoke(() => _treeDatas.Remove(item));
                            UpdateOrg(item, nodeLst);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Replaces the user list, then refreshes each user node that has a match under
        /// OrganDataHelper.EqualsSelf; nodes without a match are left unchanged, and new users get
        /// no node here.
        /// </summary>
        public void UpdateUser(List<User> users)
        {   

           lstUserData = users;
          
            foreach (var item in NodeLst.Where(m=>m.isUserNode).ToList())
            {
               
                {
                    var user = users.FirstOrDefault(m => OrganDataHelper.EqualsSelf(m, item.User));
                    if (user != null)
                    {
                        item.UpdateUser(user);
                    }
                }
            }
        }

        #region 用户处理父节点

        /// <summary>
        /// Runs add, then update, then remove, and finally stores the full relation list.
        /// </summary>
        public static void UpdateUserTree(IEnumerable<Rel> removeRels, IEnumerable<Rel> addRels,  IEnumerable<Rel> updateRels, IEnumerable<Rel> rels)
        {
            Instance.AddRels(addRels);
            Instance.UpdateRels(updateRels);
            Instance.RemoveRels(removeRels);
            
           Instance.lstRelData = rels.ToList();


        }

        /// <summary>
        /// Matches on both UserNo and parentId == OrgNo, so a user in several departments loses
        /// only the node under the named department; only the first match is removed.
        /// </summary>
        private void RemoveRels(IEnumerable<Rel> rels)
        {

            var userNodes = NodeLst.Where(item => item.isUserNode);
            foreach (var rel in rels)
            {
                var existingItem = userNodes.FirstOrDefault(node =>node.User.UserNo == rel.UserNo && node.parentId == rel.OrgNo);
                if (existingItem != null)
                {
                    _nodeLst.Remove(existingItem);
                    existingItem.RemoveSelf();
                }
            }

        }

        private void UpdateRels(IEnumerable<Rel> rels)
        {
            var userNodes = NodeLst.Where(item => item.isUserNode);
            foreach (var rel in rels)
            {
                // Uses the same user-and-department match as RemoveRels and updates only the first
                // matching node.
                var existingItem = userNodes.FirstOrDefault(node => node.User.UserNo == rel.UserNo && node.parentId == rel.OrgNo);
                if (existingItem != null)
                {
                    existingItem.UpdateRel(rel);
                }
            }
        }

        private void AddRels(IEnumerable<Rel> rels)
        {

                // Users come from lstUserData, so the user set from the last UpdateUser call is
                // the one used to build nodes.
                List<User> users = lstUserData.ToList();
                // CalcUserTree builds user nodes from the current department nodes, the users and
                // the relations; this method itself only appends them to the flat list.
                List<PropertyNodeItem> addItems = OrganDataHelper.CalcUserTree(NodeLst.Where(m => !m.isUserNode).ToList(), users, rels).ToList();

                _nodeLst.AddRange(addItems);
        }

        public static PropertyNodeItem GetThirdUser(string thirdId)
        {
            // Returns the first user node whose id maps through UserProxy.GetThirdUserNo to
            // thirdId, or null.
            return NodeLst.FirstOrDefault(m => m.isUserNode && UserProxy.GetThirdUserNo(m.GetId()) == thirdId);
        }
        #endregion
    }
}
