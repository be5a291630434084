/*
 * Maps JSON payloads received from the server into MVC view models, and builds the JSON request
 * objects used for group operations. Every method is static and keeps no state. ToOrganizaion
 * hands each organization, user and relation entry to a private per-item mapper. ToGroupList
 * converts all members first and then gives each group the members whose GroupName matches it.
 * Numeric removal flags become booleans: any nonzero value means removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.Common.Receive;
using WelriLix.PlainObject.MvcModel;
using agsXMPP;
using WelriLix.Common.Common;
using WelriLix.PlainObject.XMPP.Json.Group;
using WelriLix.PlainObject.Enum;

namespace WelriLix.agsXMPPNet
{
	/// <summary>
	/// 实体转换
	/// </summary>
	class Converter
	{
		public static UserInitDataModel ToUserInitData(JsonUserInitialData data)
		{
			UserInitDataModel usimodel = new UserInitDataModel();
			// Convert.ToInt32 turns a null field into 0 instead of throwing, so a missing limit
			// arrives as zero.
			usimodel.DisgroupMaxUserCount = Convert.ToInt32(data.disgroup_max_user);
			usimodel.GroupMaxUserCount = Convert.ToInt32(data.group_max_user);
			usimodel.MaxDiscussCanCreate = Convert.ToInt32(data.max_disdisgroup_can_create);
			usimodel.MaxGroupCanCreate = Convert.ToInt32(data.max_group_can_create);
			// Only the exact string "1" selects ForceUpdate; any other text, including null or an
			// empty string, falls through to NoUpdate.
			if (data.org_update_type == "1")
			{
				usimodel.OrgUpdateType = OrgUpdateType.ForceUpdate;
			}
			else
			{
				usimodel.OrgUpdateType = OrgUpdateType.NoUpdate;
			}
			usimodel.RightList = data.rightList;
			return usimodel;
		}

		public static OrganizationMvcModel ToOrganizaion(JsonOrganizaion data)
		{
			// Items are added into the lists that the new model exposes, so those lists must
			// already exist after construction.
			OrganizationMvcModel orgModel = new OrganizationMvcModel();
			orgModel.ServerTime = data.ServerTime;
			// Each source list is optional; a null list is skipped and the matching output list
			// keeps whatever the model started with.
			if (data.LstOrgan != null)
			{
				foreach (Org org in data.LstOrgan)
				{
					orgModel.LstOrgan.Add(ToOrgan(org));
				}
			}
			if (data.LstUser != null)
			{
				foreach (User user in data.LstUser)
				{
					orgModel.LstUser.Add(ToUserInfo(user));
				}
			}
			if (data.LstRel != null)
			{
				foreach (Rel rel in data.LstRel)
				{
					orgModel.LstRelative.Add(ToRelative(rel));
				}
			}
			return orgModel;
		}

		private static OrganMvcModel ToOrgan(Org org)
		{
			// RemoveTag becomes a bool by testing for nonzero, so 0 gives false and both 1 and 2
			// give true.
			OrganMvcModel orgModel = new OrganMvcModel()
			{
				Id = org.Id,
				CreateTime = org.CreateTime,
				ModifyTime = org.ModifyTime,
				OrdId = org.OrdId,
				OrgName = org.OrgName,
				OrgNo = org.OrgNo,
				OrgType = org.OrgType,
				ParentOrgNo = org.ParentOrgNo,
				Profile = org.Profile,
				RemoveTag = (org.RemoveTag != 0)
			};
			return orgModel;
		}

		private static UserInfoMvcModel ToUserInfo(User user)
		{
			// Used only for entries in an organization payload; this overload copies Id, Password
			// and Sigature, which the public JSON overload does not set.
			UserInfoMvcModel userInfo = new UserInfoMvcModel()
			{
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
				RemoveTag = user.RemoveTag != 0,
				Sigature = user.Sigature,
				Telephone = user.Telephone,
				UserName = user.UserName,
				UserNo = user.UserNo,
				UserType = user.UserType
			};
			return userInfo;
		}

		public static UserInfoMvcModel ToUserInfo(JsonUserinfoData user)
		{
			// Id, ModifyTime, Password and the signature are not copied here, so they keep the
			// model's default values.
			UserInfoMvcModel userInfo = new UserInfoMvcModel()
			{
				CreateTime = user.createTime,
				DayOfBirth = user.dayOfBirth,
				Email = user.email,
				Gender = user.gender,
				HeadUrl = user.headUrl,
				JoinTime = user.joinTime,
				OrdId = user.ordId,
				Post = user.post,
				RemoveTag = user.removeTag != 0,
				Telephone = user.telephone,
				UserName = user.userName,
				UserNo = user.userNo,
				UserType = user.userType
			};
			return userInfo;
		}

		/// <summary>
		/// 批量的为User类用户信息
		/// </summary>
		/// <param name="lstUser"></param>
		/// <returns></returns>
		public static List<User> ToUserInfo(List<WelriLix.PlainObject.XMPP.Json.User.JsonUserInfo> lstUser)
		{
			// Builds User entities rather than view models, and copies removeTag unchanged without
			// any bool conversion. A null input list makes the foreach throw, and an empty list
			// gives an empty result.
			List<User> lstRes = new List<User>();
			User tempUser;
			foreach (var user in lstUser)
			{
				tempUser = new User()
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
				lstRes.Add(tempUser);
			}
			return lstRes;
		}

		private static RelativeMvcModel ToRelative(Rel rel)
		{
			// Uses the same nonzero-means-removed rule as the organization and user mappers.
			RelativeMvcModel relative = new RelativeMvcModel()
			{
				CreateTime = rel.CreateTime,
				Id = rel.Id,
				ModifyTime = rel.ModifyTime,
				OrdId = rel.OrdId,
				OrgNo = rel.OrgNo,
				RelationType = rel.RelationType,
				RemoveTag = (rel.RemoveTag != 0),
				UserNo = rel.UserNo
			};
			return relative; ;
		}

		public static GroupMvcModel ToGroup(Group group, bool isGroup)
		{
			// RemoveTag is always false, whatever the source holds; isGroup alone decides whether
			// the type is Group or DisGroup.
			GroupMvcModel model = new GroupMvcModel()
			{
				CreateTime = group.CreateTime,
				Desc = group.Desc,
				GroupName = group.GroupName,
				MaxUsers = group.MaxUsers,
				NaturalName = group.NaturalName,
				RemoveTag = false,
				Subject = group.Subject,
				GroupType = isGroup ? GroupDbType.Group : GroupDbType.DisGroup
			};
			return model;
		}

		public static UserMemberMvcModel ToUserMember(Member member)
		{
			UserMemberMvcModel model = new UserMemberMvcModel()
			{
				GroupName = member.GroupName,
				UserJid = member.Jid,
				UserRole = member.UserRole,
			};
			// Parses the member's JID string to fill UserNo and UserServer; for example,
			// "u1@host/res" gives User "u1" and Server "host".
			Jid jid = new Jid(model.UserJid);
			model.UserNo = jid.User;
			model.UserServer = jid.Server;
			model.UserRole = GroupUserRoleConvert.ToEnum(model.Role);
			return model;
		}
		/// <summary>
		/// 转换用户群组信息列表
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static List<GroupMvcModel> ToGroupList(JsonUserGroup data, bool isGroup)
		{
			List<GroupMvcModel> list = new List<GroupMvcModel>();
			// A null LstGroup returns an empty list even when members are present.
			if (data.LstGroup != null)
			{
				// All members are converted once up front and then filtered for each group, so the
				// work grows with groups times members.
				List<UserMemberMvcModel> members = new List<UserMemberMvcModel>();
				if (data.LstMember != null)
				{
					foreach (var member in data.LstMember)
					{
						members.Add(ToUserMember(member));
					}
				}

				foreach (var group in data.LstGroup)
				{
					var groupm = ToGroup(group, isGroup);
					groupm.LstUser = new List<UserMemberMvcModel>();
					// Matching uses exact string equality on GroupName, and members whose group is
					// not in LstGroup are dropped. For example, groups A and B with members in A,
					// A and C give A two users and B none.
					groupm.LstUser.AddRange(from m in members where m.GroupName == groupm.GroupName select m);
					list.Add(groupm);
				}
			}
			return list;
		}

		/// <summary>
		/// 创建群时用的json
		/// </summary>
		/// <param name="lstUser"></param>
		/// <returns></returns>
		public static JsonGroupAddUser ToJsonGroupAddUser(string groupName, List<string> lstUser)
		{
			// The caller's member list is assigned as given and not copied.
			JsonGroupAddUser cgj = new JsonGroupAddUser()
			{
				groupName = groupName,
			};
			cgj.memberList = lstUser;
			return cgj;
		}

		public static JsonExitGroup ToJsonExitGroup(string groupName)
		{
			JsonExitGroup exitg = new JsonExitGroup()
			{
				groupName = groupName
			};
			return exitg;
		}

		public static JsonSetAdmin ToJsonSetAdmin(string groupName, bool isAdmin, string userNo, string userName, string ownerName)
		{
			JsonSetAdmin setadmin = new JsonSetAdmin()
			{
				GroupName = groupName,
				IsAdmin = isAdmin ? "1" : "0",
				UserName = userName,
				UserNo = userNo,
				OwnerName = ownerName
			};
			return setadmin;
		}

		public static JsonOverModerator ToJsonOverModerator(string groupName, string userNo, string userName, string overUserNo, string overUserName)
		{
			JsonOverModerator over = new JsonOverModerator()
			{
				GroupName = groupName,
				UserNo = userNo,
				UserName = userName,
				OverUserNo = overUserNo,
				OverUserName = overUserName
			};
			return over;
		}
	}
}
