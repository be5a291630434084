/*
 * Handles the result of a member selection. With no groupId, it asks the server to create a group
 * or discussion group holding the chosen members and reads the new group's name from the reply.
 * Otherwise it adds the members to the existing group. In both cases, on success LoadGroup fetches
 * the group info, stores it through GroupFactory, announces _memberChanged and may open the
 * window. Every server call completes through a callback, so Execute returns before any result
 * arrives.
 */
using System.Collections.Generic;
using IqGroup = agsXMPP.protocol.iq.group.Group;
using Newtonsoft.Json.Linq;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Enum;
using WelriLix.Common.Receive;
using WelriLix.PlainObject.XMPP.Json.Group;
using WelriLix.proxys;
using WelriLix.proxys.vos;

namespace WelriLix.ctrol
{
    /// <summary>
    /// "_groupMemberChanged_iq"：选择成员后创建群/讨论组（groupId 为空）或向群/讨论组添加成员，
    /// 成功后读取群信息加入群列表，需要时打开群窗口
    /// </summary>
    public class GroupMemberChangedCommand : CommandBase
    {
        public override void Execute(INotification action)
        {
            var args = action.GetBody() as MemberSelectorArgs;
            if (args == null)
            {
                return;
            }
            // The facade is copied into a local so that the callbacks, which run later, use the
            // facade that was set when Execute ran.
            var facade = facde;
            if (string.IsNullOrEmpty(args.groupId))
            {
                // GroupName is left empty and the natural name serves as both NaturalName and
                // Subject. A null member list becomes an empty list.
                var group = new JsonCreateGroup
                {
                    GroupName = string.Empty,
                    NaturalName = args.naturalName,
                    Subject = args.naturalName,
                    Desc = string.Empty,
                    GroupType = (int)(args.isGroup ? GroupDbType.Group : GroupDbType.Discuss),
                    MemberList = args.member ?? new List<string>()
                };
                // isGroup chooses Group or Discuss both in the JSON body and in the call itself.
                XMPPServerProxy.Instance.CreateGroup(group, args.isGroup ? GroupDbType.Group : GroupDbType.Discuss, arg =>
                {
                    // The reply carries {"groupName":...} of the new group.
                    var reply = arg.UserState as IqGroup;
                    // Any of three conditions counts as failure: a non-success status, a reply
                    // that is not an IqGroup, or an empty Resp. Each of them only shows a prompt,
                    // and no group info is loaded.
                    if (arg.Status != IqReceiveStatus.Success || reply == null || string.IsNullOrEmpty(reply.Resp))
                    {
                        facade.SendNotification(LocalCmdType.PromptMsg, args.isGroup ? "创建群失败" : "创建讨论组失败");
                        return;
                    }
                    string groupName = (string)JObject.Parse(reply.Resp)["groupName"];
                    LoadGroup(facade, groupName, args);
                });
            }
            else
            {
                XMPPServerProxy.Instance.AddGroupMember(args.groupId, args.member, arg =>
                {
                    if (arg.Status != IqReceiveStatus.Success)
                    {
                        facade.SendNotification(LocalCmdType.PromptMsg, "添加成员失败");
                        return;
                    }
                    // The existing group is reloaded under its own id, so open windows pick up the
                    // new members.
                    LoadGroup(facade, args.groupId, args);
                });
            }
        }

        /// <summary>
        /// 读取群信息加入群列表，需要时打开群窗口
        /// </summary>
        private static void LoadGroup(IFacde facade, string groupName, MemberSelectorArgs args)
        {
            // Failures here are only logged: no prompt is shown, no _memberChanged is sent and no
            // window is opened.
            XMPPServerProxy.Instance.GetGroupInfo(groupName, arg =>
            {
                var reply = arg.UserState as IqGroup;
                var jsonGroup = reply == null || string.IsNullOrEmpty(reply.Resp) ? null : JsonToObject.GetUserUserGroup(reply.Resp);
                if (arg.Status != IqReceiveStatus.Success || jsonGroup == null)
                {
                    LogHelper.WriteLog("获取群信息失败:" + groupName);
                    return;
                }
                // The group data is stored before the notification, so handlers of _memberChanged
                // read the updated members.
                GroupFactory.SetGroupData(jsonGroup);
                // 打开的群窗口按新的成员重读
                facade.SendNotification(NotificationName._memberChanged, new MemberChangedArgs { GroupName = groupName });
                if (args.isOpenWindowAffterCreateOK)
                {
                    // isGroup picks OPEN_GROUP_WIN or OPEN_DISCUSS_WIN, with the group name as the
                    // body.
                    facade.SendNotification(args.isGroup ? LocalCmdType.OPEN_GROUP_WIN : LocalCmdType.OPEN_DISCUSS_WIN, groupName);
                }
            });
        }
    }
}
