/*
 * Keeps a bindable list of chat groups of one kind, either organisation groups or discussion
 * groups, and fills it from the local SQLite store and from server data. LoadGroupInfo compares a
 * server snapshot with the stored rows and queues inserts, updates and removal marks on a
 * background task. It then builds one GroupListInfo for each server group, and SetGroupListInfo
 * merges those results into the shared collection. The merge ends by filling in each entry's last
 * message and sorting the list. The static lookups find the matching instance through AppFacde by
 * its registered key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.DataAccess.Sqlite;
using WelriLix.facd;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.proxys
{
    using System.Threading.Tasks;

    /// <summary>
    ///     组的Proxy
    /// </summary>
    public class GroupProxy : ProxyBase
    {
        public const string MEMBER_CHANGED = "_memberChanged";
        public const string GROUP_CHANGED = "_groupChanged";
        public const string SUBJECT_CHANGED = "_subjectChanged";
        /// <summary>
        /// Key under which the organisation-group instance is fetched from AppFacde; LoadGroupInfo
        /// treats any key other than DISCUSS_GROUP as this kind.
        /// </summary>
        public const string GROUP = "GroupDataProxy";
        public const string DISCUSS_GROUP = "DiscussGroupDataProxy";
        public const string EXIT_DISCUSS = "_exitDiscuss";

        /// <summary>
        /// WPF pack URIs for resource images; GetGroupListInfo picks one of these as each entry's
        /// icon.
        /// </summary>
        public const string DISCUSS_ICON = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/discuss.png";
        public const string GROUP_ICON = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/group.png";
        public const string THIRD_ICON = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/project.png";
        public const string DISCUSS_CREATE_ICON = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/discussCreate.png";

        /// <summary>
        /// The one collection handed out by GetGroupListData; SetGroupListInfo changes it in place
        /// rather than replacing it, so anyone holding the reference sees the changes.
        /// </summary>
        private ObservableCollection<GroupListInfo> _groupsDataList = new  ObservableCollection<GroupListInfo>();
        public GroupProxy(string key)
            : base(null)
        {
            // _key decides which GroupDbType LoadGroupInfo reads and writes.
            _key = key;
        }

        protected override void Init()
        {
        }

        private static UsermemberModel ConvertToUser(Member member)
        {
            var umm = new UsermemberModel();
            umm.GroupName = member.GroupName;
            umm.UserRole = member.UserRole;
            umm.Jid = member.Jid;
            // UserNo is the user part of the member's Jid, so members can be matched against
            // UserProxy users and against the group's creator.
            umm.UserNo = GetUserNoFromJid(member.Jid);
            return umm;
        }

        /// <summary>
        ///     通过Jid获取UserNo
        /// </summary>
        /// <param name="jidStr">Jid的字符串例如：1001</param>
        /// <returns>工号</returns>
        public static string GetUserNoFromJid(string jidStr)
        {
            // agsXMPP parses the string as a Jid, and User is the part before any '@'; for example
            // "1001@host/res" gives "1001", and a bare "1001" gives itself.
            return (new agsXMPP.Jid(jidStr)).User;
        }

        /// <summary>
        /// Convenience overload for callers that don't need to know which kind of group matched.
        /// </summary>
        public static GroupListInfo GetWhichGroupItem(string groupid)
        {
            bool isGroup = false;
            return GetWhichGroupItem(groupid, ref isGroup);
        }

        public static GroupListInfo GetWhichGroupItem(string groupid, ref bool isGroup)
        {
            isGroup = false;
            // Ids starting with "group_" are looked up in the organisation-group instance; every
            // other id goes to the discussion-group instance. isGroup reports which one was used.
            if (groupid.StartsWith("group_"))
            {
                var groupProxy = AppFacde.GetInstance().GetProxy(GROUP) as GroupProxy;
                isGroup = true;
                return groupProxy.GetGroupListItem(groupid);
            }
            var discussProxy = AppFacde.GetInstance().GetProxy(DISCUSS_GROUP) as GroupProxy;
            return discussProxy.GetGroupListItem(groupid);
        }

        public ObservableCollection<GroupListInfo> GetGroupListData()
        {
            return _groupsDataList;
        }

        /// <summary>
        /// Returns the first entry whose GroupName equals groupid, or null when none matches.
        /// </summary>
        public GroupListInfo GetGroupListItem(string groupid)
        {
            GroupListInfo retInfo = null;
            try
            {
                // Any exception thrown during the search is swallowed and the method returns null,
                // the same as when nothing is found.
                retInfo = _groupsDataList.FirstOrDefault(m => m.GroupName == groupid);
            }
            catch
            {
            }
            return retInfo;
        }

        /// <summary>
        /// Server groups are stored with RemoveTag false, so a group that was marked removed
        /// earlier is active again once LoadGroupInfo updates it.
        /// </summary>
        private static UsergroupModel ConvertUsergroupModel(Group item, GroupDbType groupType)
        {
            return new UsergroupModel
            {
                GroupName = item.GroupName,
                GroupType = groupType,
                RemoveTag = false,
                MaxUsers = item.MaxUsers,
                NaturalName = item.NaturalName,
                Desc = item.Desc,
                CreateTime = item.CreateTime,
                Subject = item.Subject
            };
        }

        /// <summary>
        ///     从本地数据中获取讨论组或组织机构的信息
        /// </summary>
        /// <param name="type">讨论组或组织机构</param>
        /// <returns>组的信息列表</returns>
        internal static List<GroupListInfo> GetAllGroupInfoFrmDb(GroupDbType type)
        {
            // A count of -1 is passed through to the DAL unchanged; the result is every stored row
            // of the given type.
            var groupDal = new UsergroupDal();
            var models = groupDal.GetAllMode(type, -1);
            if (null == models || 0 == models.Count)
                return null;
            // rmodels runs over a ToList copy, so the Remove calls below change models without
            // breaking the enumeration; this drops every "third_" group from the local list.
            var rmodels = from model in models.ToList()
                          where model.GroupName.StartsWith("third_")
                          select model;
            foreach (var rm in rmodels)
            {
                models.Remove(rm);
            }
            // Returns null, not an empty list, both when nothing is stored and when only "third_"
            // groups were stored.
            if (!models.Any()) return null;

            // Entries built from the database get empty member lists, so no creator is found in
            // GetGroupListInfo.
            var lstGroup = (from model in models
                            let memberModels = new List<UsermemberModel>()
                            select GetGroupListInfo(model, memberModels)).ToList();
            groupMessageDAL groupMsgDal = new groupMessageDAL();
            foreach (GroupListInfo item in lstGroup)
            {
                groupMessageModel model = groupMsgDal.GetLastMessageBy(item.GroupName);
                // Groups with no stored message get the epoch placeholder, so they sort after
                // every group that has a later message.
                if (model == null)
                {
                    item.Message = "1970-01-01";
                }
                else
                {
                    item.Message = model.Mtime;
                }
            }
            // Sorts newest last message first: the comparison is reversed (dn against dm).
            // Identical strings compare equal without being parsed.
            lstGroup.Sort((m, n) =>
            {
                if (m.Message == n.Message) return 0;
                DateTime dm = DateTime.Parse("1970-01-01");
                DateTime dn = DateTime.Parse("1970-01-01");
                // TryParse overwrites dm or dn even when it fails, so a Message that can't be
                // parsed sorts as DateTime.MinValue, after everything else.
                DateTime.TryParse(m.Message, out dm);
                DateTime.TryParse(n.Message, out dn);
                return dn.CompareTo(dm);
            });
            return lstGroup;
        }

        /// <summary>
        /// True when the member holding the Create role has the current user's UserNo.
        /// </summary>
        private static bool GetIsCreateUser(IEnumerable<UsermemberModel> models)
        {
            return GetCreateUserNo(models) == UserProxy.Instance.CurrentUserNo;
        }

        /// <summary>
        /// Returns the UserNo of the first member whose role is Create, or string.Empty when no
        /// member has that role.
        /// </summary>
        private static string GetCreateUserNo(IEnumerable<UsermemberModel> models)
        {
            foreach (var model in models)
            {
                if (model.UserRole == GroupUserRole.Create)
                {
                    return model.UserNo;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds one display entry from a stored group row and its members; the display name
        /// starts as NaturalName and the icon depends on the group type.
        /// </summary>
        private static GroupListInfo GetGroupListInfo(UsergroupModel groupModel, List<UsermemberModel> memberModel)
        {
            var info = new GroupListInfo();
            info.RoomData = groupModel;
            info.MemberData = memberModel;
            info.Time = groupModel.CreateTime;
            info.nodeName = groupModel.NaturalName;
            info.RemoveTag = groupModel.RemoveTag;
            // For discussion groups a non-empty Subject replaces NaturalName as the shown name,
            // and the icon is, in order: third-party for "third_" names, creator icon when the
            // current user holds the Create role, otherwise the plain discussion icon.
            if (groupModel.GroupType == GroupDbType.Discuss)
            {
                if (!string.IsNullOrEmpty(groupModel.Subject))
                {
                    info.nodeName = groupModel.Subject;
                }
                if (info.GroupName.StartsWith("third_"))
                {
                    info.Icon = BitmapFrame.Create(new Uri(THIRD_ICON));
                }
                else
                {
                    if (GetIsCreateUser(memberModel))
                    {
                        info.Icon = BitmapFrame.Create(new Uri(DISCUSS_CREATE_ICON));
                    }
                    else
                    {
                        info.Icon = BitmapFrame.Create(new Uri(DISCUSS_ICON));
                    }
                }
            }
            else
            {
                info.Icon = BitmapFrame.Create(new Uri(GROUP_ICON));
            }
            // Called only after the name and icon are set, so the shown content reflects both.
            info.UpdateShowContent();
            return info;
        }

        /// <summary>
        ///     更新讨论组或组织机构列表的数据和状态
        /// </summary>
        /// <param name="lstGroup">组信息列表</param>
        public void SetGroupListInfo(List<GroupListInfo> lstGroup)
        {
            // The first load copies the whole list. Later loads run a three-way merge: remove
            // entries missing from lstGroup, add new ones, and update the rest by GroupName.
            if (_groupsDataList.Count == 0)
            {
                lstGroup.ForEach(_groupsDataList.Add);
            }
            else
            {
                // The removal set is built with ToList first, so removing items from the
                // collection doesn't disturb the query that found them.
                var notExistsList = _groupsDataList.Where(m => !lstGroup.Exists(n => n.GroupName == m.GroupName)).ToList();
                foreach (var item in notExistsList)
                {
                    _groupsDataList.Remove(item);
                }
                foreach (var info in lstGroup)
                {
                    var tmpInfo = _groupsDataList.FirstOrDefault(m => m.GroupName == info.GroupName);
                    if (tmpInfo == null)
                    {
                        _groupsDataList.Add(info);
                    }
                    else
                    {
                        // Existing entries are kept as the same object and only RoomData,
                        // MemberData and nodeName are copied; their Icon, Time and RemoveTag stay
                        // as they were.
                        tmpInfo.RoomData = info.RoomData;
                        tmpInfo.MemberData = info.MemberData;
                        tmpInfo.nodeName = info.nodeName;
                        tmpInfo.UpdateShowContent();
                    }
                }
            }
            // Runs after every merge, so each entry's message, time and the list order are
            // refreshed from the stored last messages.
            InitGroupsLastMessage();
        }

        #region  从服务器得到的数据

        /// <summary>
        ///     载入服务器传来的数据
        /// </summary>
        /// <param name="jsonUserGroup">服务器传来的数据</param>
        /// <returns>返回的数据</returns>
        public List<GroupListInfo> LoadGroupInfo(JsonUserGroup jsonUserGroup, ref List<string> lstUnKownUser)
        {

            // Missing server data is replaced by empty lists. An empty snapshot then marks every
            // stored, not yet removed group of this type as removed and returns an empty list.
            if (jsonUserGroup == null)
                jsonUserGroup = new JsonUserGroup();
            if (jsonUserGroup.LstGroup == null)
                jsonUserGroup.LstGroup = new List<Group>();
            if (jsonUserGroup.LstMember == null)
                jsonUserGroup.LstMember = new List<Member>();
            foreach (Member member in jsonUserGroup.LstMember)
            {
                member.Jid = member.Jid;
            }



            var retInfos = new List<GroupListInfo>();
            // 讨论组/组织机构

            var type = (_key == DISCUSS_GROUP) ? GroupDbType.Discuss : GroupDbType.Group;

            // Current stored rows of this type; they are the baseline for deciding which server
            // groups to insert, update or mark removed.
            var groupDal = new UsergroupDal();
            var sourceData = groupDal.GetAllMode(type, -1);
            if (null == sourceData)
            {
                sourceData = new List<UsergroupModel>();
            }

            var lstInsertData = new List<UsergroupModel>();
            var lstUpdateData = new List<UsergroupModel>();
            //将服务器上的组的信息更新到本地
            var lstCurData = new List<UsergroupModel>();
            foreach (var item in jsonUserGroup.LstGroup)
            {
                var groupModel = ConvertUsergroupModel(item, type);
                // A server group whose GroupName isn't stored yet is inserted; one that is stored
                // is updated. Both kinds also go into lstCurData, which keeps the server's order.
                if (sourceData.FirstOrDefault(m => m.GroupName == item.GroupName) == null)
                {
                    lstInsertData.Add(groupModel);
                }
                else
                {
                    lstUpdateData.Add(groupModel);
                }
                lstCurData.Add(groupModel);
            }

            //删除不应该有的组的信息
            var deleteData = sourceData.Where(m => !lstCurData.Exists(n => n.GroupName == m.GroupName));
            // Stored groups missing from the server are only marked removed, not deleted; rows
            // already marked are skipped.
            List<UsergroupModel> lstDeleteData = (from model in deleteData
                                                  where model.RemoveTag == false
                                                  select model).ToList();
            // The writes run on a task that is never awaited, so this method returns before they
            // finish and a database read right afterwards may still see the old rows. Inside the
            // task the order is update, then mark removed, then insert.
            Task.Factory.StartNew(() =>
            {
                groupDal.UpdateOnly(lstUpdateData);
                groupDal.UpdateRemoveTag(lstDeleteData);
                groupDal.Insert(lstInsertData);
            });
          


            // 将服务器上的人员信息更新到本地
            var lstCurMemberData = new List<UsermemberModel>();

            UserProxy userProxy = UserProxy.Instance;
            // Each member is checked against UserProxy. A user with no record goes into
            // lstUnKownUser, which must not be null, and into the unknown status list. A user who
            // exists but is marked removed is logged and only added to the status list.
            foreach (Member gitem in jsonUserGroup.LstMember)
            {
                UsermemberModel userMember = ConvertToUser(gitem);
                lstCurMemberData.Add(userMember);

                //增加获取未知IM用户
                var isOurUser = userProxy.GetUserBy(userMember.UserNo);
                if (isOurUser == null)
                {
                    // The natural name prints as empty when a member names a group absent from the
                    // server group list.
                    Console.WriteLine(userMember.UserNo + "  " + userMember.GroupName + "  " +
                        lstCurData.Where(m => m.GroupName == userMember.GroupName).Select(m => m.NaturalName).FirstOrDefault());
                    lstUnKownUser.Add(userMember.UserNo);
                    UserStatusProxy.AddUnkownStatusUser(userMember.UserNo);
                }
                else if (isOurUser.RemoveTag != (int)RemoveTagEnum.NotRemove)
                {
                    LogHelper.SaveLogInfo(GetType(), "#512#未在自己的机构中# no=" + userMember.UserNo + " , name=" + userMember.GroupName);
                    UserStatusProxy.AddUnkownStatusUser(userMember.UserNo);
                }
                
            }


            // Builds one entry per server group, in server order, each with the members whose
            // GroupName matches; a member naming a group that isn't in the list is left out.
            foreach (var model in lstCurData)
            {
                GroupListInfo info = GetGroupListInfo(model, lstCurMemberData.FindAll(m => m.GroupName == model.GroupName));
                retInfos.Add(info);
            }
          
            return retInfos;
        }

        #endregion

        /// <summary>
        ///     初始化组数据中的最后一条消息
        /// </summary>
        private void InitGroupsLastMessage()
        {
            // With an empty list the method returns before the sort as well.
            if (_groupsDataList.Count < 1) return;
            try
            {
                var dal = new groupMessageDAL();
                List<string> lstGroup = new List<string>();
                foreach (var item in _groupsDataList)
                {
                    lstGroup.Add(item.GroupName);
                }

                // One batch query for all group names; a null result is treated as no messages, so
                // every entry keeps its current values.
                List<IChatMessageModel> iChatMessageModels = dal.GetLastMessageBy(lstGroup);
                if (iChatMessageModels == null)
                    iChatMessageModels = new List<IChatMessageModel>();
                foreach (var group in _groupsDataList.ToList())
                {
                    // A message belongs to a group when its ToUserNo equals the group name; only
                    // the first match is used, and entries without a match keep their old Message
                    // and Time.
                    var chat =
                         iChatMessageModels.FirstOrDefault(m =>
                             m.ToUserNo == group.GroupName);
                    if (chat != null)
                    {
                        group.MsgFromUser = chat.FromUserNo;
                        group.Message = chat.Message;
                        group.Time = chat.Mtime;
                    }
                }
                
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("获取组的最后一条消息失败", ex);
            }
            // The sort also runs after a failure is logged, so the list order is refreshed even
            // when the message lookup fails.
            _groupsDataList.Sort();
        }
    }

}
