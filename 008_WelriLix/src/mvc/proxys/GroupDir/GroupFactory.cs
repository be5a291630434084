/*
 * Keeps one fixed, ordered list of group proxies and routes each group operation to one of them by
 * group name or group type, falling back to the proxy flagged as default. Group data comes in from
 * the local store (SetHistoryData) or from JSON payloads (SetGroupData, SetOnlineData) and becomes
 * models through AddModel. Shows content, last messages and finally a per-proxy sort are applied
 * in that order. That static list is the only state shared by every method, so proxy order decides
 * which proxy wins when several match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Receive;
using WelriLix.DataAccess.Db;
using WelriLix.DataAccess.Sqlite;
using WelriLix.facd;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.ViewModels.UserSelectNew.NodeItem;

namespace WelriLix.mvc.proxys.GroupDir
{
    public static partial class GroupFactory
    {
        //注意 默认组必须第二个
        private static readonly List<GroupProxyBase> _groupProxyLst = new List<GroupProxyBase>()
                                                                          {
                                                                              new GroupProxyNew(),
                                                                              new DiscussGroupProxy()
                                                                                  {
                                                                                      IsDefaultGrupProxy = true
                                                                                  },
                                                                                  new ProjectGroupProxy() 
                                                                          };

        /// <summary>
        /// Lazily yields the proxies in list order; the order is the one GetProxy uses for prefix
        /// matching.
        /// </summary>
        public static IEnumerable<GroupProxyBase> GetAllProxys()
        {
            foreach (var item in _groupProxyLst)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Each proxy's items are copied into a new list before yielding, so the names yielded for
        /// that proxy reflect its items at the moment it is reached.
        /// </summary>
        public static IEnumerable<string> GetAllGroupNames()
        {
            foreach (var item in _groupProxyLst)
            {
                var models = item.GetGroupItems().ToList();
                foreach (var model in models)
                {
                    yield return model.GroupName;
                }
            }
        }

        /// <summary>
        /// Routed by name prefix, so an unrecognised name returns the default proxy's key rather
        /// than failing.
        /// </summary>
        public static string GetOpenWindowKey(string groupName)
        {
            return GetProxy(groupName).OpenWindowKey;
        }

        /// <summary>
        /// Every proxy gets the same state, in list order.
        /// </summary>
        public static void UpdateUserStatus(State state)
        {
            foreach (var item in _groupProxyLst)
            {
                item.UpdateUserStauts(state);
            }
        }

        /// <summary>
        /// Unlike GetProxy this matches the type exactly; an unknown type still falls back to the
        /// default proxy.
        /// </summary>
        public static ObservableCollection<GroupInfoModelBase> GetGroupItems(string groupType)
        {
            return GetProxyFromType(groupType).GetGroupItems();
        }

        public static void SetHistoryData()
        {
            using (new CalcRunningTime("SetHistoryData"))
            {
                // The thread's time format is set before any model content is built on this
                // thread.
                DateTimeUtil.SetCurrentThreadTimeFormat();

                // Both queries are materialized once, so the per-group member filter below scans
                // an in-memory list instead of querying again.
                var groups = GroupContext.GetGroups().ToList();
                var members = GroupContext.GetGroupMembers().ToList();

                foreach (var group in groups)
                {
                    var gro = group;
                    var gmembers = members.Where(m => m.GroupName == gro.GroupName);
                    AddModel(group, gmembers).UpdateShowContent();
                }
                // With no groups, the last-message query and the sort are both skipped.
                if (!groups.Any())
                {
                    return;
                }
                var groupNames = groups.Select(m => m.GroupName);
                // Names are de-duplicated so each group is asked for its last message only once.
                SetHistoryLstMessage(new groupMessageDAL().GetLastMessageBy(groupNames.Distinct().ToList()));
                SortAll();
            }
        }

        /// <summary>
        /// A null result is tolerated; each message is routed by its TargetId, treated as the group
        /// name, to that group's model.
        /// </summary>
        private static void SetHistoryLstMessage(IEnumerable<IChatMessageModel> models)
        {
            if (models == null)
            {
                return;
            }
            foreach (var item in models)
            {
                GetGroupModel(item.TargetId).SetLastMessage(item);
            }
        }

        private static void SortAll()
        {
            foreach (var item in _groupProxyLst)
            {
                item.Sort();
            }
        }

        /// <summary>
        /// Null payloads and payloads without LstGroup are skipped; all proxies are sorted once
        /// after every group is added, not after each one.
        /// </summary>
        public static void SetGroupData(params JsonUserGroup[] jsonGroups)
        {
            var proxys = new List<GroupInfoModelBase>();
            foreach (var jsonGroup in jsonGroups)
            {
                if (jsonGroup?.LstGroup != null)
                {
                    foreach (var group in jsonGroup.LstGroup)
                    {
                        var gro = group;
                        var members =jsonGroup.LstMember.Where(m => m.GroupName == gro.GroupName).ToList();
                        var proxy = AddModel(group, members);
                        proxy.UpdateShowContent();
                        proxys.Add(proxy);
                    }
                }
            }
            SortAll();
        }

        /// <summary>
        /// An iterator: nothing runs until the caller enumerates it, and the sort and the store
        /// update only happen once enumeration reaches the end. For example, a caller that takes
        /// just the first name adds one group and neither sorts nor persists.
        /// </summary>
        public static IEnumerable<string> SetOnlineData(this JsonUserGroup jsonGroup)
        {
            if (jsonGroup == null)
            {
                yield break;
            }
            var proxys = new List<GroupInfoModelBase>();
            foreach (var group in jsonGroup.LstGroup)
            {
                var members = jsonGroup.LstMember.Where(m => m.GroupName == group.GroupName).ToList();
                var proxy = AddModel(group, members);
                proxy.UpdateShowContent();
                proxys.Add(proxy);
                yield return group.GroupName;
            }
            SortAll();
            // Persisting happens after sorting, from each model's own Group and Members.
            foreach (var proxy in proxys)
            {
                GroupContext.UpdateGroup(proxy.Group, proxy.Members);
            }
        }

        /// <summary>
        /// The proxy is picked from the group's name; the returned model comes from that proxy's
        /// AddData.
        /// </summary>
        public static GroupInfoModelBase AddModel(this Group group, IEnumerable<Member> members)
        {
            return GetProxy(group.GroupName).AddData(group, members);
        }

        public static void UpdateGroup(this Group group, IEnumerable<Member> members)
        {
            GetProxy(group.GroupName).UpdateGroup(group, members);
        }

        /// <summary>
        /// Builds a model with no members, passing null as the member list.
        /// </summary>
        public static GroupInfoModelBase CreateGroupModel(Group group)
        {
            return GetProxy(group.GroupName).GetGroupModel(group, null);
        }
        public static GroupInfoModelBase GetGroupModel(string groupName)
        {
            return GetProxy(groupName).GetGroupModel(groupName);
        }
        public static System.Drawing.Icon GetNotifyIcon(string groupName)
        {
            return GetProxy(groupName).GetNotifyIcon(groupName);
        }

        /// <summary>
        /// The model's TargetId serves as the group name. When no model exists, nothing is set and
        /// nothing is sorted; otherwise only the owning proxy is re-sorted.
        /// </summary>
        public static void SetLastMessage(IChatMessageModel model, int unReadCount, string time)
        {
            var proxy = GetProxy(model.TargetId);
            var groupModel = proxy.GetGroupModel(model.TargetId);
            if (groupModel == null)
            {
                return;
            }
            groupModel.SetLastMessage(model,unReadCount,time);
            proxy.Sort();
        }

        /// <summary>
        /// The proxy's removal result is returned, but the change notification, cache clearing and
        /// link-text message are sent whether or not a model was actually removed.
        /// </summary>
        public static bool RemoveGroup(string groupName)
        {
            var result = GetProxy(groupName).RemoveGroupModel(groupName);
            var argp = new GroupChangedArgs()
                           {
                               IsAdd = false,
                               GroupName = groupName
                           };
            AppFacde.GetInstance().SendNotification("_groupChanged", argp);
            RemoveMessageCache(groupName);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(groupName, WelriLix.PlainObject.Enum.MessengerTokenEnum.RemoveChatLinkText);
            return result;
        }

        /// <summary>
        /// Picks the first proxy, in list order, whose GroupType is a prefix of groupName;
        /// groupName must not be null. If none matches, the flagged default is used, and First
        /// throws if no proxy carries that flag.
        /// </summary>
        private static GroupProxyBase GetProxy(string groupName)
        {
            var proxy = _groupProxyLst.FirstOrDefault(item => groupName.StartsWith(item.GroupType));
            if (proxy == null)
            {
                proxy = _groupProxyLst.First(m => m.IsDefaultGrupProxy);
            }
            return proxy;
        }

        /// <summary>
        /// Same fallback as GetProxy, but with exact equality on GroupType instead of a prefix
        /// test.
        /// </summary>
        private static GroupProxyBase GetProxyFromType(string groupType)
        {
            var proxy = _groupProxyLst.FirstOrDefault(item => item.GroupType == groupType);
            if (proxy == null)
            {
                proxy = _groupProxyLst.First(m => m.IsDefaultGrupProxy);
            }
            return proxy;
        }

        /// <summary>
        /// Returns the user part of an XMPP address, for example "u100" from "u100@host/res".
        /// </summary>
        private static string GetUserNoFromJid(this string jid)
        {
            agsXMPP.Jid bid = new agsXMPP.Jid(jid);
            return bid.User;
        }
        /// <summary>
        /// The user number is derived from the Jid only when empty and then written back into the
        /// member, so later calls reuse the stored value.
        /// </summary>
        public static string GetUserNo(this Member member)
        {
            if (member == null)
            {
                return String.Empty;
            }
            if (String.IsNullOrEmpty(member.UserNo))
            {
                member.UserNo = member.Jid.GetUserNoFromJid();
            }
            return member.UserNo;
        }
        /// <summary>
        /// True only when the current user is in Members with a role other than User; a non-member
        /// gets false.
        /// </summary>
        public static bool GetGroupIsAdmin(this GroupInfoModelBase model)
        {
            var admin = model.Members.FirstOrDefault(m => m.GetUserNo() == UserProxy.Instance.CurrentUserNo);
            return admin != null && admin.UserRole != GroupUserRole.User;
        }
        /// <summary>
        /// The group type picks the proxy, which then searches its models for one matching the
        /// given users.
        /// </summary>
        public static GroupInfoModelBase GetGroupFromUsers(string groupType, IEnumerable<string> userIds)
        {
            var proxy = GetProxyFromType(groupType);
            return proxy.GetGroupFromUsers(userIds);
        }

        /// <summary>
        /// Does nothing when no model exists for the name.
        /// </summary>
        public static void RemoveMember(string groupName, string userId)
        {
            var model = GetGroupModel(groupName);
            if (model == null)
            {
                return;
            }
            model.RemoveUser(userId);
        }

        /// <summary>
        /// Does nothing when no model exists for the name.
        /// </summary>
        public static void UpdateSubject(string groupName, string subject)
        {
            var model = GetGroupModel(groupName);
            if (model == null)
            {
                return;
            }
            model.UpdateSubject(subject);
        }

        /// <summary>
        /// When the group is unknown, a placeholder model holding only the name and null members is
        /// added and the full group info is requested, so the role can still be recorded right
        /// away.
        /// </summary>
        public static void SetUserRole(string groupName, string jid, GroupUserRole role)
        {
            var model = GetGroupModel(groupName);
            if (model == null)
            {
                model = AddModel(new Group() { GroupName = groupName },null);
                CreateGroupFactory.GetGroupInfo(groupName);
            }
            model.SetGroupUserRole(jid, role);
        }

        /// <summary>
        /// When the removed user is the current user, the whole group is removed locally instead of
        /// just one member.
        /// </summary>
        public static void RemoveUser(string groupName, string userNo)
        {
            if (userNo == WelriLix.proxys.UserProxy.Instance.CurrentUserNo)
            {
                RemoveGroup(groupName);
                return;
            }

            var model = GetGroupModel(groupName);
            if (model == null)
            {
                return;
            }
            model.RemoveUser(userNo);
        }

        /// <summary>
        /// Concatenates each proxy's tree nodes in proxy list order.
        /// </summary>
        public static IEnumerable<NodeItemBase> GetGroupNodeTreeItems()
        {
            foreach (var item in GetAllProxys())
            {
                foreach (var node in item.GetNodeTreeItems())
                {
                    yield return node;
                }
            }
        }
        /// <summary>
        /// Same as the overload above, but each proxy filters its nodes by searchText.
        /// </summary>
        public static IEnumerable<NodeItemBase> GetGroupNodeTreeItems(string searchText)
        {
            foreach (var item in GetAllProxys())
            {
                foreach (var node in item.GetSearchNodeTreeItems(searchText))
                {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// 清除群的消息缓存（实现在 GroupFactory.Chat.cs）
        /// </summary>
        static partial void RemoveMessageCache(string groupName);
    }
}
