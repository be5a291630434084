/*
 * Builds the organisation and user tree shown in the UI, either from the local database or from
 * server JSON, and applies later server updates to it. Org nodes are created first and linked into
 * parent/child chains, and then user nodes are attached under their orgs through the relation
 * rows. The result is handed to OrganizationDataProxy and UserProxy. Refreshes diff the local
 * lists against the server lists, update memory first and the database second. Status and header
 * updates go to every node of a user.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CommonJson;
using WelriLix.Common.Receive;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.ViewModels.MainTree;
using WelriLix.DataAccess.Db;

namespace WelriLix.Common.Login
{
    /// <summary>
    /// 组织树及用户树 加载及数据更新
    /// </summary>
    public static class OrganDataHelper
    {
        /// <summary>
        /// 本地数据库数据
        /// </summary>
        public static void SetHistoryData()
        {
            // The timing wrapper covers the whole load, because it is disposed only when the block
            // exits.
            using (new Common.CalcRunningTime("SetHistoryData"))
            {
                // Each database source is materialized once, so InitTree and the proxies see the
                // same snapshot.
                var users = GetDbUser().ToList();
                var orgs = GetDbOrg().ToList();
                var rels = GetDbRel().ToList();
                var data = InitTree(orgs, rels, users);
                OrganizationDataProxy.SetOrganFromDb2(data);
                UserProxy.LoadUserDb2(data.LstUser);
            }
        }

        /// <summary>
        /// 将组织转成树节点
        /// 根据组织节点顺序，用户到对应节点下
        /// </summary>
        public static UpdateOrganDate InitTree(IEnumerable<Org> orgs, IEnumerable<Rel> rels, IEnumerable<User> users)
        {
            //1.根据已排序的组织列表,构建树
            var orgItems = new List<PropertyNodeItem>();
            // Siblings are appended in this order, so child order under a parent follows
            // descending OrdId and then ascending OrgNo.
            foreach (var item in orgs.OrderByDescending(c => c.OrdId).ThenBy(c => c.OrgNo))
            {
                orgItems.Add(CreateItem(item));
            }
            // CalcOrgTree is a lazy iterator that links parents and children as it runs. ToList
            // forces the full pass, so every org gets linked before users are attached.
            var xxx = CalcOrgTree(orgItems).ToList();
            if (!xxx.Any())
            {
                // An empty result means no org has ParentOrgNo "0". The tree then has no roots,
                // but user nodes are still built.
                LogHelper.WriteLog($"#没有检查到parentOrgNo=0的数据，无法生成树#:\n机构数据：{orgs.JsonSerializeObject()}");
            }

            //2.根据组织排序.用户排序——用户按照关系表映射到树
            var sw = new Stopwatch();
            sw.Start();
            // ToList runs the lazy CalcUserTree, which is where user nodes are created and added
            // to their org's Children.
            var userItems = CalcUserTree(orgItems, users, rels).ToList();
            sw.Stop();
            sw.Restart();
            // NodeItems ends up holding both org and user nodes, while ItemList holds only the
            // roots.
            orgItems.AddRange(userItems);

            return new UpdateOrganDate()
            {
                ItemList = new System.Collections.ObjectModel.ObservableCollection<PropertyNodeItem>(xxx),
                NodeItems = orgItems,
                LstUser = users.ToList(),
                LstOrg = orgs.ToList(),
                LstRel = rels.ToList()
            };
        }

        /// <summary>
        /// A user node starts Hidden until a status update arrives. If the relation's org was not
        /// found, parent is null and the node is returned without being attached anywhere.
        /// </summary>
        public static PropertyNodeItem CreateItem(User user, Rel rel, string parentOrgNo, PropertyNodeItem parent)
        {
            var userNode = new UserPropertyNodeItem
            {
                IsExpanded = false,
                parentId = parentOrgNo,
                parent = parent,
                Status = UserState.Hidden
            };
            userNode.UpdateUser(user);
            userNode.UpdateRel(rel);
            if (parent != null)
                DispatcherHelper.Invoke(() => parent.Children.Add(userNode));
            return userNode;
        }

        /// <summary>
        /// 不在机构树中的用户节点（会议人员、学生）
        /// </summary>
        public static PropertyNodeItem CreateItem(User user)
        {
            var userNode = new UserPropertyNodeItem
            {
                IsExpanded = false,
                Status = UserState.Hidden
            };
            userNode.UpdateUser(user);
            return userNode;
        }

        /// <summary>
        /// This version groups relations by org and does a linear user search for each relation.
        /// Each user with N relation rows yields N nodes, one under each org.
        /// </summary>
        public static IEnumerable<PropertyNodeItem> CalcUserTree1(IEnumerable<PropertyNodeItem> orgItems, IEnumerable<User> users, IEnumerable<Rel> rels)
        {
            foreach (var relsGroup in rels.GroupBy(rel => rel.OrgNo).Select(g => g))
            {
                var item = orgItems.FirstOrDefault(m => m.id == relsGroup.Key); //关系表的机构号

                foreach (var rel in relsGroup.AsEnumerable())
                {
                    var user = users.FirstOrDefault(m => m.UserNo == rel.UserNo);
                    if (user != null && user.RemoveTag == (int)RemoveTagEnum.NotRemove)
                    {
                        yield return CreateItem(user, rel, relsGroup.Key, item);
                    }
                }
            }
        }

        /// <summary>
        /// Groups by user so each user is searched for only once. The found user is removed from
        /// temp, which keeps later searches shorter. For example, user U with rels to orgs 10 and
        /// 20 yields two nodes, and relations whose user is absent yield none.
        /// </summary>
        public static IEnumerable<PropertyNodeItem> CalcUserTree(IEnumerable<PropertyNodeItem> orgItems, IEnumerable<User> users, IEnumerable<Rel> rels)
        {
            var temp = users.ToList();
            foreach (var g in rels.GroupBy(rel => rel.UserNo))
            {
                var userNo = g.Key; //关系表的用户号
                var user = temp.FirstOrDefault(m => m.UserNo == userNo);
                if (user == null) continue;
                // The user is removed before the RemoveTag check, so a removed user is also
                // dropped from later searches.
                temp.Remove(user);
                if (user.RemoveTag != (int)RemoveTagEnum.NotRemove) continue;
                foreach (var rel in g.AsEnumerable())
                {
                    // If OrgNo matches no org node, item is null and the user node stays detached.
                    var item = orgItems.FirstOrDefault(m => m.id == rel.OrgNo);
                    yield return CreateItem(user, rel, rel.OrgNo, item);
                }
            }
            // This runs only when the caller enumerates to the end.
            temp.Clear();
        }

        public static PropertyNodeItem CreateItem(Org org)
        {
            var headControl = new OrgPropertyNodeItem();
            headControl.UpdateOrg(org);
            return headControl;
        }

        public static bool GetIsRootOrg(Org org)
        {
            return org.ParentOrgNo == "0";
        }

        /// <summary>
        /// Iterates a snapshot and, for each item, scans all items for its children, which costs
        /// O(n²). Every node gets linked, but only roots are yielded, in the sorted order.
        /// </summary>
        static IEnumerable<PropertyNodeItem> CalcOrgTree(IEnumerable<PropertyNodeItem> orgItems)
        {
            foreach (var item in orgItems.ToList())
            {
                foreach (var orgItem in orgItems.Where(m => m.parentId == item.id))
                {
                    item.Children.Add(orgItem);
                    orgItem.parent = item;
                }
                if (GetIsRootOrg(item.Org))
                {
                    yield return item;
                }
            }
        }

        static IEnumerable<User> GetDbUser()
        {
            return UserContext.GetUsers();
        }

        static IEnumerable<Org> GetDbOrg()
        {
            return OrganContext.GetOrgs();
        }

        static IEnumerable<Rel> GetDbRel()
        {
            return RelativeContext.GetRels();
        }


        public static void RefreshCount()
        {
        }

        /// <summary>
        /// 登陆后获取到服务器最新数据后更新 数据库消息 and 内存中数据 and 界面显示
        /// </summary>
        public static void LoadOrganData(JsonOrganizaion json)
        {
            // Same steps as SetHistoryData, but the source is the server payload. Nothing is
            // written to the database here.
            var data = InitTree(json.LstOrgan, json.LstRel, json.LstUser);
            OrganizationDataProxy.SetOrganFromDb2(data);
            UserProxy.LoadUserDb2(data.LstUser);
        }

        /// <summary>
        /// 更新组织数据 / 更新用户数据
        /// 批量请求 
        /// 收到推送的成员频道/刷新按钮/接收断网后重新连接更新成功
        /// </summary>
        public static void RefreshOrganData(JsonOrganizaion jsonOrgan)
        {
            // A missing payload leaves local data untouched.
            if (jsonOrgan == null) return;
            // Orgs are refreshed before users, and users before relations.
            var data = OrganizationDataProxy.Instance.GetLocalData();
            RefreshOrganData(data, jsonOrgan.LstOrgan);
            RefreshUserdata(data, jsonOrgan.LstUser);
            RefreshUserTree(data, jsonOrgan.LstRel);
        }

        /// <summary>
        /// Items are matched by the comparer's key. Removed means local items absent from the
        /// server; new means server items absent locally. The update list comes from the server
        /// side, because Intersect yields elements from its first sequence.
        /// </summary>
        static void RefreshOrganData(UpdateOrganDate localData, List<Org> orgs)
        {
            var item1 = localData.LstOrg.ToList();
            var comparer = new IEqualityComparer.OrgListEquality();
            var removeOrg = item1.Except(orgs, comparer).ToList();
            var newOrg = orgs.Except(item1, comparer).ToList();
            var updateOrg = orgs.Intersect(item1, comparer).ToList();
            // Memory is updated before the database. A failed insert is only logged, so memory and
            // database can then differ.
            OrganizationDataProxy.UpdateOrganData(removeOrg, newOrg, updateOrg, orgs);
            try
            {
                // The full server org list is written, not only the changed items.
                OrganContext.InsertOrgs(orgs);
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog(exception.ToString());
            }
        }

        static void RefreshUserdata(UpdateOrganDate localData, List<User> users)
        {
            var item1 = localData.LstUser;
            var comparer = new IEqualityComparer.UserListEquality();
            var removeUser = item1.Except(users, comparer).ToList();
            var newUser = users.Except(item1, comparer).ToList();
            var updateUser = users.Intersect(item1, comparer).ToList();
            // The same three-way diff is used here, but the database receives the removed, new and
            // updated lists separately.
            UserProxy.UpdateUserData(removeUser, newUser, updateUser);
            try
            {
                UserContext.UpdateUsers(removeUser, newUser, updateUser);
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog(exception.ToString());
            }
        }

        static void RefreshUserTree(UpdateOrganDate localdata, List<Rel> rels)
        {
            var items = localdata.LstRel;
            var comparer = new IEqualityComparer.RelListEquality();
            var removeRel = items.Except(rels, comparer).ToList();
            var newRels = rels.Except(items, comparer).ToList();
            var updateRels = rels.Intersect(items, comparer).ToList();
            // A relation is matched on the UserNo and OrgNo pair, so moving a user between orgs
            // counts as one removal plus one addition.
            OrganizationDataProxy.UpdateUserTree(removeRel, newRels, updateRels, rels);
            try
            {
                // As with orgs, the complete server relation list is written.
                RelativeContext.InsertRels(rels);
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog(exception.ToString());
            }
        }

        public static void UpdateUserStatus(State state)
        {
            // When the current user goes Hidden, every user node is hidden and the online count is
            // recomputed over all nodes.
            if (state.UserNo == UserProxy.Instance.CurrentUserNo && state.UserState == UserState.Hidden)
            {
                foreach (var x in OrganizationDataProxy.NodeLst)
                {
                    if (x.isUserNode)
                        x.Status = UserState.Hidden;
                }
                OrganizationDataProxy.Instance.UpdateOnlineUserCount();
                return;
            }
            // A user may have several nodes, one per relation, and each node gets the new state.
            var items = OrganizationDataProxy.Instance.GetNode(state.UserNo);
            foreach (var item in items)
            {
                item.IsPhone = state.IsPhone;
                item.Status = state.UserState;
            }
            OrganizationDataProxy.Instance.UpdateOnlineUserCount(items);
        }

        public static void UpdateUserHeader(string userNo)
        {
            // Every node belonging to the user reloads its header.
            var items = OrganizationDataProxy.Instance.GetNode(userNo);
            foreach (var item in items)
            {
                item.UpdateHeader();
            }
        }

        /// <summary>
        /// Users are equal when UserNo matches. A null argument throws NullReferenceException
        /// because a member is read from it.
        /// </summary>
        public static bool EqualsSelf(this User x, User y)
        {
            return x.UserNo == y.UserNo;
        }

        /// <summary>
        /// Both keys must match, so the same user in two orgs gives two distinct relations.
        /// </summary>
        public static bool EqualsSelf(this Rel x, Rel y)
        {
            return x.UserNo == y.UserNo && x.OrgNo == y.OrgNo;
        }

        /// <summary>
        /// Orgs are compared only by OrgNo, so a renamed org still counts as equal.
        /// </summary>
        public static bool EqualsSelf(this Org x, Org y)
        {
            return x.OrgNo == y.OrgNo;
        }
    }
}
