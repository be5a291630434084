/*
 * Converts between the server's JSON payload objects and the client's MVC models and entities, and
 * builds the JSON request objects sent back for group operations. Every method is static and
 * independent, so there is no shared state and no call order. Organization and group-list
 * conversion are built from smaller per-item helpers. Flag fields stored as numbers become
 * booleans, where zero means false and any other value means true.
 */
using System.Collections.Generic;
using System.Linq;
using agsXMPP;
using WelriLix.Common.Common;
using WelriLix.Common.Receive;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.XMPP.Json.Group;
using WelriLix.PlainObject.XMPP.Json.User;

namespace WelriLix.agsXMPPNet
{
    class Converter {
        public static UserInitDataModel ToUserInitData(JsonUserInitialData data) {
            UserInitDataModel ret = new UserInitDataModel();
            // Convert.ToInt32 maps a null reference to 0 and throws OverflowException for values
            // outside the Int32 range.
            ret.DisgroupMaxUserCount = System.Convert.ToInt32(data.disgroup_max_user);
            ret.GroupMaxUserCount = System.Convert.ToInt32(data.group_max_user);
            ret.MaxDiscussCanCreate = System.Convert.ToInt32(data.max_disdisgroup_can_create);
            ret.MaxGroupCanCreate = System.Convert.ToInt32(data.max_group_can_create);
            // Only the exact string "1" selects incremental update. Any other value, including
            // null, "0" or "2", falls through to full update.
            if (data.org_update_type == "1")
            {
                ret.OrgUpdateType = PlainObject.Enum.OrgUpdateType.IncreUpdate;
            }
            else {
                ret.OrgUpdateType = PlainObject.Enum.OrgUpdateType.FullUpdate;
            }
            // RightList is assigned as it is, with no per-item conversion.
            ret.RightList = data.rightList;
            return ret;
        }
        public static OrganizationMvcModel ToOrganizaion(JsonOrganizaion data) {
            OrganizationMvcModel ret = new OrganizationMvcModel();
            ret.ServerTime = data.ServerTime;
            // Each of the three source lists is optional. An absent list is skipped and leaves the
            // matching result list as the new model holds it.
            if (data.LstOrgan != null)
            {
                foreach (Org org in data.LstOrgan)
                {
                    ret.LstOrgan.Add(ToOrgan(org));
                }
            }
            if (data.LstUser != null) {
                foreach (User user in data.LstUser) {
                    ret.LstUser.Add(ToUserInfo(user));
                }
            }
            if (data.LstRel != null) {
                foreach (Rel rel in data.LstRel) {
                    ret.LstRelative.Add(ToRelative(rel));
                }
            }
            return ret;
        }
        /// <summary>
        /// RemoveTag becomes true for any nonzero value, so 1 and -1 both mark the organization as
        /// removed.
        /// </summary>
        private static OrganMvcModel ToOrgan(Org org) {
            return new OrganMvcModel {
                Id = org.Id,
                CreateTime = org.CreateTime,
                ModifyTime = org.ModifyTime,
                OrdId = org.OrdId,
                OrgName = org.OrgName,
                OrgNo = org.OrgNo,
                OrgType = org.OrgType,
                ParentOrgNo = org.ParentOrgNo,
                Profile = org.Profile,
                RemoveTag = org.RemoveTag == 0 ? false : true
            };
        }
        /// <summary>
        /// This private overload maps the organization's users and carries Id, ModifyTime, Password
        /// and Sigature, which the public JsonUserinfoData overload does not set.
        /// </summary>
        private static UserInfoMvcModel ToUserInfo(User user) {
            return new UserInfoMvcModel { 
                CreateTime = user.CreateTime,
                DayOfBirth = user.DayOfBirth,
                Email = user.Email,
                Gender = user.Gender,
                HeadUrl = user.HeadUrl,
                Id = user.Id,
                JoinTime = user.JoinTime,
                ModifyTime = user.ModifyTime,
                OrdId = user.OrdId,
                Password = user.Password,
                Post = user.Post,
                RemoveTag = user.RemoveTag == 0 ? false : true,
                Sigature = user.Sigature,
                Telephone = user.Telephone,
                UserName = user.UserName,
                UserNo = user.UserNo,
                UserType = user.UserType
            };
        }
        /// <summary>
        /// Id, ModifyTime, Password and Sigature are not mapped and keep the defaults of
        /// UserInfoMvcModel.
        /// </summary>
        public static UserInfoMvcModel ToUserInfo(JsonUserinfoData user)
        {
            return new UserInfoMvcModel
            {
                CreateTime = user.createTime,
                DayOfBirth = user.dayOfBirth,
                Email = user.email,
                Gender = user.gender,
                HeadUrl = user.headUrl,
                JoinTime = user.joinTime,
                OrdId = user.ordId,
                Post = user.post,
                RemoveTag = user.removeTag == 0 ? false : true,
                Telephone = user.telephone,
                UserName = user.userName,
                UserNo = user.userNo,
                UserType = user.userType
            };
        }
        /// <summary>
        /// Converts JSON users into User objects, the same type ToOrganizaion reads. RemoveTag is
        /// copied as the raw number rather than turned into a boolean, and the JSON field signature
        /// fills Sigature. lstUser must not be null, because foreach on null throws
        /// NullReferenceException.
        /// </summary>
        public static List<User> ToUserInfo(List<JsonUserInfo> lstUser) {
            List<User> ret = new List<User>();
            foreach (JsonUserInfo user in lstUser)
            {
                User newUser = new User
                {
                    CreateTime = user.createTime,
                    DayOfBirth = user.dayOfBirth,
                    Email = user.email,
                    Gender = user.gender,
                    HeadUrl = user.headUrl,
                    JoinTime = user.joinTime,
                    OrdId = user.ordId,
                    Post = user.post,
                    Sigature = user.signature,
                    RemoveTag = user.removeTag,
                    Telephone = user.telephone,
                    UserName = user.userName,
                    UserNo = user.userNo,
                    UserType = user.userType
                };
                ret.Add(newUser);
            }
            return ret;
        }
        /// <summary>
        /// Maps one user-to-organization relation. RemoveTag follows the same zero-is-false rule as
        /// organizations and users.
        /// </summary>
        private static RelativeMvcModel ToRelative(Rel rel) {
            return new RelativeMvcModel
            {
                CreateTime = rel.CreateTime,
                Id = rel.Id,
                ModifyTime = rel.ModifyTime,
                OrdId = rel.OrdId,
                OrgNo = rel.OrgNo,
                RelationType = rel.RelationType,
                RemoveTag = rel.RemoveTag == 0 ? false : true,
                UserNo = rel.UserNo
            };
        }
        /// <summary>
        /// New groups always start with RemoveTag false. isGroup true gives GroupDbType.Group and
        /// false gives Discuss.
        /// </summary>
        public static GroupMvcModel ToGroup(Group group,bool isGroup) {
            return new GroupMvcModel {
                CreateTime = group.CreateTime,
                Desc = group.Desc,
                GroupName = group.GroupName,
                MaxUsers = group.MaxUsers,
                NaturalName = group.NaturalName,
                RemoveTag = false,
                Subject = group.Subject,
                GroupType = isGroup?PlainObject.Enum.GroupDbType.Group:PlainObject.Enum.GroupDbType.Discuss
            };
        }
        /// <summary>
        /// UserNo and UserServer are taken from the member's JID, not sent as separate fields.
        /// </summary>
        public static UserMemberMvcModel ToUserMember(Member member) {
            UserMemberMvcModel ret = new UserMemberMvcModel();
            ret.GroupName = member.GroupName;
            ret.UserJid = member.Jid;
            ret.UserRole = member.UserRole;
            // The agsXMPP Jid splits "user@server/resource". For example "1001@host/pc" gives User
            // "1001" and Server "host".
            Jid jid = new Jid(ret.UserJid);
            ret.UserNo = jid.User;
            ret.UserServer = jid.Server;
            ret.UserRole = GroupUserRoleConvert.ToEnum(ret.Role);
            return ret;
        }
        /// <summary>
        /// If LstGroup is null, the result is an empty list even when members are present. Members
        /// are converted once, before the group loop, so each member is not parsed again for every
        /// group.
        /// </summary>
        public static List<GroupMvcModel> ToGroupList(JsonUserGroup data,bool isGroup) {
            List<GroupMvcModel> ret = new List<GroupMvcModel>();
            if (data.LstGroup != null) {
                List<UserMemberMvcModel> lstUser = new List<UserMemberMvcModel>();
                if (data.LstMember != null) {
                    foreach (Member member in data.LstMember)
                    {
                        lstUser.Add(Converter.ToUserMember(member));
                    }
                }
                foreach (Group group in data.LstGroup) {
                    GroupMvcModel mvcGroup = ToGroup(group,isGroup); 
                    // Each group gets its own fresh list, so no two groups share a list instance.
                    mvcGroup.LstUser=new List<UserMemberMvcModel>();
                    // A member is matched by exact, case-sensitive GroupName equality. A member
                    // whose group is not in LstGroup is dropped, and each group's scan is over all
                    // members.
                    mvcGroup.LstUser.AddRange(lstUser.Where(m => m.GroupName == mvcGroup.GroupName));
                    ret.Add(mvcGroup);
                }
            }
            return ret;
        }
        /// <summary>
        /// lstUser is stored as memberList as it is, without copying.
        /// </summary>
        public static JsonGroupAddUser ToJsonGroupAddUser(string groupName, List<string> lstUser) {
            return new JsonGroupAddUser { 
                groupName =groupName,
                memberList = lstUser
            };
        }
        public static JsonExitGroup ToJsonExitGroup(string groupName) { 
            return new JsonExitGroup{
            groupName = groupName
            };
        }
        /// <summary>
        /// The boolean is encoded as the string "1" for true or "0" for false.
        /// </summary>
        public static JsonSetAdmin ToJsonSetAdmin(string groupName,bool isAdmin,string userNo,string userName,string ownerName) {
            return new JsonSetAdmin { 
                GroupName = groupName,
                IsAdmin = isAdmin?"1":"0",
                UserName = userName,
                UserNo = userNo,
                OwnerName = ownerName
            };
        }
        /// <summary>
        /// The five arguments are copied into the request one to one, without checking or
        /// conversion.
        /// </summary>
        public static JsonOverModerator ToJsonOverModerator(string groupName, string userNo, string userName, string overUserNo,
            string overUserName) {
            return new JsonOverModerator
            {
                GroupName = groupName,
                UserNo = userNo,
                UserName = userName,
                OverUserNo = overUserNo,
                OverUserName = overUserName
            };
        }
    }
}
