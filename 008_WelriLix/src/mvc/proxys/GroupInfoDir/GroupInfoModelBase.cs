/*
 * Bindable list-entry model for a group, shared by the discussion, ordinary and project group
 * subclasses. Callers fill it through InitModel or UpdateModel, which store the group and a member
 * list and then derive NodeName through the overridable SetNodeName. Member changes, role changes
 * and subject changes are applied to the in-memory Members and Group first. They are then
 * announced through both the MvvmLight Messenger and the AppFacde notification channel, and
 * written to the local GroupContext store. UpdateShowContent recounts members and online members
 * from UserStatusProxy, and CompareTo orders models by their last-message time string. Members
 * must have been set through UpdateModel before any member method runs, because those methods
 * dereference the list directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.DataAccess.Db;
using WelriLix.facd;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.proxys.vos;

namespace WelriLix.mvc.proxys.GroupInfoDir
{
    /// <summary>
    /// 群组信息model基类
    /// </summary>
    public abstract class GroupInfoModelBase : ViewModelBase, IComparable
    {
        #region mebmer

        /// <summary>
        /// Backing field for NodeName, which SetNodeName fills from the group's subject or natural
        /// name.
        /// </summary>
        private string _nodeName;
        private BitmapFrame _icon;

        #endregion

        #region public property

        /// <summary>
        /// 最后一条消息
        /// </summary>
        public ShowLastMessageVO LastMessage
        {
            get { return _lastMessage; }
            set
            {
                // Set updates the field and raises a change notification for the property only
                // when the value actually differs, so bound views refresh; the same pattern is
                // used by every bindable property below.
                Set(() => LastMessage, ref _lastMessage, value);
            }
        }
        private ShowLastMessageVO _lastMessage;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                Set(() => IsSelected, ref _isSelected, value);
            }
        }
        private bool _isSelected;

        /// <summary>
        /// 在线人数
        /// </summary>
        public int OnlineCount
        {
            get { return _onlineCount; }
            set
            {
                Set(() => OnlineCount, ref _onlineCount, value);
            }
        }
        private int _onlineCount;

        /// <summary>
        /// 群成员数
        /// </summary>
        public int Count
        {
            get { return _count; }
            set
            {
                Set(() => Count, ref _count, value);
            }
        }
        private int _count;

        /// <summary>
        /// 显示内容
        /// </summary>
        public string ShowContent
        {
            get { return _showContent; }
            set
            {
                Set(() => ShowContent, ref _showContent, value);
            }
        }
        private string _showContent;

        /// <summary>
        /// 有消息
        /// </summary>
        public bool HasMessage
        {
            get
            {
                return _hasMessage;
            }
            set
            {
                Set(() => HasMessage, ref _hasMessage, value);
            }
        }
        private bool _hasMessage;

        /// <summary>
        /// 头像
        /// </summary>
        public BitmapFrame Icon
        {
            get { return _icon; }
            set
            {
                Set(() => Icon, ref _icon, value);
            }
        }

        /// <summary>
        /// 节点名称
        /// </summary>
        public string NodeName
        {
            get
            {
                return _nodeName;
            }
            set
            {
                Set(() => NodeName, ref _nodeName, value);
            }
        }

        /// <summary>
        /// 群组名称
        /// </summary>
        public string GroupName
        {
            get
            {
                // Returns an empty string rather than throwing before a group has been assigned;
                // GroupName is also used as the key for notifications and database updates below.
                if (Group == null)
                {
                    return string.Empty;
                }
                return Group.GroupName;
            }
        }

        /// <summary>
        /// 群组
        /// </summary>
        public Group Group { get; set; }

        /// <summary>
        /// 成员列表
        /// </summary>
        public List<Member> Members { get; set; }

        /// <summary>
        /// 通知图标
        /// </summary>
        private Icon _notifyIcon;

        #endregion

        /// <summary>
        /// LastMessage is created here so InitModel, UpdateModel and SetLastMessage can write its
        /// fields without a null check.
        /// </summary>
        public GroupInfoModelBase()
        {
            _lastMessage = new ShowLastMessageVO();
        }

        #region public method

        /// <summary>
        /// 初始化model
        /// </summary>
        /// <param name="group"></param>
        /// <param name="members"></param>
        public GroupInfoModelBase InitModel(Group group, IEnumerable<Member> members)
        {
            // UpdateModel may keep an existing time, but the next line then unconditionally resets
            // the time to the group's creation time, so a freshly initialised model always starts
            // from CreateTime.
            UpdateModel(group, members);
            LastMessage.Time = group.CreateTime;
            return this;
        }

        /// <summary>
        /// 使用新的数据更新model
        /// </summary>
        /// <param name="group"></param>
        /// <param name="members"></param>
        public GroupInfoModelBase UpdateModel(Group group, IEnumerable<Member> members)
        {
            // A null member sequence becomes an empty list; otherwise ToList builds a new list, so
            // the Add and Remove calls made later act on this list and not on the caller's
            // sequence.
            Members = members == null ? new List<Member>() : members.ToList();
            return UpdateModel(group);
        }

        /// <summary>
        /// 使用新的数据更新model
        /// </summary>
        /// <param name="group"></param>
        public GroupInfoModelBase UpdateModel(Group group)
        {
            // The group must be non-null, because SetNodeName and the CreateTime read below both
            // dereference it.
            Group = group;
            SetNodeName();
            // The creation time is only a fallback: if a message time is already present, it is
            // kept, so refreshing the group data does not move the entry in a time-sorted list.
            if (string.IsNullOrEmpty(LastMessage.Time))
            {
                LastMessage.Time = group.CreateTime;
            }
            return this;
        }

        /// <summary>
        /// 设置最后一条聊天消息
        /// </summary>
        /// <param name="model"></param>
        public void SetLastMessage(IChatMessageModel model)
        {
            // Passes an unread count of 0, so HasMessage becomes false, and uses the message's own
            // Mtime as the displayed time.
            SetLastMessage(model, 0, model.Mtime);
        }

        /// <summary>
        /// 设置最后一条消息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="unReadCount"></param>
        /// <param name="time"></param>
        public void SetLastMessage(IChatMessageModel model, int unReadCount, string time)
        {
            LastMessage.UnReadedMessageCount = unReadCount;
            // HasMessage follows the unread count. For example, a count of 3 gives true and a
            // count of 0 gives false.
            HasMessage = unReadCount > 0;
            LastMessage.MsgFromUser = model.FromUserNo;
            LastMessage.Message = model.Message;
            LastMessage.Time = time;
        }

        /// <summary>
        /// 设置头像
        /// </summary>
        /// <param name="icon"></param>
        public void SetIcon(BitmapFrame icon)
        {
            Icon = icon;
        }

        #endregion

        #region protected method

        /// <summary>
        /// 设置节点名称
        /// </summary>
        protected virtual void SetNodeName()
        {
            // Prefers a non-empty subject over the natural name. For example, subject "Design"
            // with natural name "grp1" gives "Design", and an empty subject gives "grp1".
            if (!String.IsNullOrEmpty(Group.Subject))
            {
                NodeName = Group.Subject;
                return;
            }
            NodeName = Group.NaturalName;
        }

        #endregion

        #region public method

        /// <summary>
        /// 更新用户状态
        /// </summary>
        /// <param name="state"></param>
        public void UpdateUserStatus(State state)
        {
            // A status change for a user who is not in Members is ignored, which avoids a full
            // recount for unrelated users.
            if (!Members.Exists(member => member.GetUserNo() == state.UserNo))
            {
                return;
            }

            UpdateShowContent();
        }

        /// <summary>
        /// 更新显示内容
        /// </summary>
        public void UpdateShowContent()
        {
            // Count is the full member total, and OnlineCount counts members that UserStatusProxy
            // does not report as offline. For example, 5 members with 2 offline give Count 5 and
            // OnlineCount 3.
            Count = Members.Count;
            var userNum = 0;
            // The loop runs over a copy of Members; this method is also called from a background
            // task in RemoveUser.
            foreach (var member in Members.ToList())
            {
                if (!UserStatusProxy.Instance.GetIsOffline(member.GetUserNo()))
                {
                    userNum++;
                }
            }
            OnlineCount = userNum;
        }

        /// <summary>
        /// 获取用户id集合
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetUserIds()
        {
            // Returns a deferred query, so the numbers reflect Members at the moment the result is
            // enumerated, not when this method was called.
            return Members.Select(member => member.GetUserNo());
        }

        /// <summary>
        /// 移除用户
        /// </summary>
        /// <param name="userId"></param>
        public void RemoveUser(string userId)
        {
            // Matches on the user number; if no member matches, nothing is removed and no
            // notification is sent.
            var removeUser = Members.FirstOrDefault(m => m.GetUserNo() == userId);
            if (removeUser == null)
            {
                return;
            }
            Members.Remove(removeUser);
            // Add = false marks the change as a removal for both notification receivers; the
            // removed member's Jid identifies it.
            var args = new MemberChangedArgs()
            {
                Add = false,
                GroupName = GroupName,
                UserJid = removeUser.Jid,
            };
            // Notifications go out after the in-memory removal, so receivers that read Members
            // already see the reduced list.
            Messenger.Default.Send(args, MessengerTokenEnum.GroupMemberChanged);
            AppFacde.GetInstance().SendNotification("_memberChanged", args);
            // The recount and the database delete run on a background task, so the counts and the
            // stored member list are updated after this method has already returned.
            Task.Factory.StartNew(() =>
            {
                UpdateShowContent();
                //更新本地数据库
                GroupContext.RemoveGroupMemeber(GroupName, removeUser);
            });
        }

        /// <summary>
        /// 更新主题
        /// </summary>
        /// <param name="subject"></param>
        public void UpdateSubject(string subject)
        {
            // Subject and NaturalName are both set, so SetNodeName shows the new subject in the
            // base version and in the GroupInfoModel override, which reads only NaturalName.
            Group.Subject = subject;
            Group.NaturalName = subject;
            SetNodeName();
            //发送群主题改变通知
            Messenger.Default.Send(GroupName, MessengerTokenEnum.ChangeSubject);
            // Both channels carry only the group name; receivers must read the new subject from
            // the model or the store.
            AppFacde.GetInstance().SendNotification("_subjectChanged", GroupName);
            Task.Factory.StartNew(() =>
            {
                //更新本地数据库
                GroupContext.UpdateSubject(GroupName, subject);
            });
        }

        /// <summary>
        /// 设置群组用户角色
        /// </summary>
        /// <param name="members"></param>
        public void SetGroupUserRole(IEnumerable<Member> members)
        {
            // Each member is upserted and announced one at a time, followed by a single recount
            // and a single database write for the whole batch.
            foreach (var member in members)
            {
                SetGroupUserRoleOnly(member.Jid, member.UserRole);
            }
            UpdateShowContent();

            // A database failure is logged and swallowed; the in-memory roles and the
            // notifications already sent are not rolled back.
            try
            {
                GroupContext.UpdateUserRole(members);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 设置群组用户角色
        /// </summary>
        /// <param name="jid"></param>
        /// <param name="role"></param>
        public void SetGroupUserRole(string jid, GroupUserRole role)
        {
            // Any exception from the in-memory upsert propagates to the caller; only the recount
            // and the database write are guarded, and their failures go to the console.
            var member = SetGroupUserRoleOnly(jid, role);
            try
            {
                UpdateShowContent();
                GroupContext.UpdateUserRole(member);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        #endregion

        #region private method

        /// <summary>
        /// 设置用户角色
        /// </summary>
        /// <param name="jid"></param>
        /// <param name="role"></param>
        private Member SetGroupUserRoleOnly(string jid, GroupUserRole role)
        {
            // Members are matched by Jid. An unknown Jid is added as a new member built by
            // CreateGroupFactory, and a known Jid has only its role replaced.
            var member = Members.FirstOrDefault(m => m.Jid == jid);
            if (member == null)
            {
                member = CreateGroupFactory.CreateMember(GroupName, jid, role);
                Members.Add(member);
            }
            else
            {
                member.UserRole = role;
            }

            // Add = true is sent both for a new member and for a role change on an existing
            // member, together with the role.
            var args = new MemberChangedArgs()
            {
                Add = true,
                GroupName = GroupName,
                UserJid = jid,
                UserRole = role,
            };
            Messenger.Default.Send(args, MessengerTokenEnum.GroupMemberChanged);
            AppFacde.GetInstance().SendNotification("_memberChanged", args);
            return member;
        }

        /// <summary>
        /// Passes the other model's time first and this model's time second to
        /// DateTimeUtil.DateTimeCompare. An argument that is not a GroupInfoModelBase is treated as
        /// having a null time.
        /// </summary>
        public int CompareTo(object obj)
        {
            var model = obj as GroupInfoModelBase;
            var modelLastTime = GetLastMessageTime(model);
            var goalLastTime = GetLastMessageTime(this);
            return DateTimeUtil.DateTimeCompare(modelLastTime, goalLastTime);
        }

        /// <summary>
        /// 获取最后一条消息的时间
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string GetLastMessageTime(GroupInfoModelBase model)
        {
            // A null model or a null LastMessage yields a null time, and
            // DateTimeUtil.DateTimeCompare receives that null.
            if (model == null)
            {
                return null;
            }
            if (model.LastMessage == null)
            {
                return null;
            }
            return model.LastMessage.Time;
        }

        #endregion
    }
}
