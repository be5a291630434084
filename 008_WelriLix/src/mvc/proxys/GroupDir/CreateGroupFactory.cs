/*
 * Asks the XMPP server proxy for a group's info by name and handles the reply in a private
 * callback. On success it parses the JSON response and hands the first group and its member list
 * to GroupFactory.UpdateGroup; on failure or timeout it only logs. It also offers a string
 * extension that builds a Member for a group name.
 */
using System.Linq;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.PlainObject.Enum;

namespace WelriLix.mvc.proxys.GroupDir
{
    /// <summary>
    /// 群组工厂
    /// </summary>
    public static class CreateGroupFactory
    {
        /// <summary>
        /// 获取群组信息
        /// </summary>
        public static void GetGroupInfo(string groupName)
        {
            // The private overload below is passed as the callback, so the server's reply comes
            // back through GetGroupInfo(XmppIqReturnEventArgs).
            global::WelriLix.proxys.XMPPServerProxy.Instance.GetGroupInfo(groupName, GetGroupInfo);
        }

        /// <summary>
        /// 获取群组信息回执
        /// </summary>
        private static void GetGroupInfo(XmppIqReturnEventArgs arg)
        {
            switch (arg.Status)
            {
                case IqReceiveStatus.Success:
                    // The "as" cast gives null when UserState is not a Group, and RefreshGroup
                    // then returns without doing anything.
                    RefreshGroup(arg.UserState as agsXMPP.protocol.iq.group.Group);
                    break;
                case IqReceiveStatus.Fail:
                case IqReceiveStatus.TimeOut:
                    // Any status other than Success, Fail or TimeOut matches no case and is
                    // ignored without logging.
                    LogHelper.WriteLog("获取群组信息超时或失败");
                    break;
            }
        }

        /// <summary>
        /// 刷新群信息
        /// </summary>
        private static void RefreshGroup(agsXMPP.protocol.iq.group.Group group)
        {
            if (group == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(group.Resp))
            {
                return;
            }
            var userGroup = JsonToObject.GetUserUserGroup(group.Resp);
            if (userGroup == null)
            {
                return;
            }
            // Only the first group in the parsed response is used, and the whole member list is
            // applied to it.
            var dbGroup = userGroup.LstGroup.FirstOrDefault();
            if (dbGroup == null)
            {
                return;
            }
            GroupFactory.UpdateGroup(dbGroup, userGroup.LstMember);
        }

        /// <summary>
        /// 成员扩展方法
        /// </summary>
        public static Member CreateMember(this string groupName, string jid, GroupUserRole role)
        {
            // Used as an extension on the group name, for example groupName.CreateMember(jid,
            // GroupUserRole.Create).
            return new Member
            {
                GroupName = groupName,
                Jid = jid,
                UserRole = role
            };
        }
    }
}
