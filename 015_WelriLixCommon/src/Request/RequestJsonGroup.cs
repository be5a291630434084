/*
 * Builds request JSON for group operations. Each method fills a small attribute object and
 * serializes it with ObjectToJson.ToJson. Where a member list is needed, two JSON texts are joined
 * into one object: the first loses its closing brace, the list's text loses its opening brace, and
 * a comma joins them.
 */
using WelriLix.PlainObject.Enum;

namespace WelriLix.Common.Request
{
    /// <summary>
    /// 群组
    /// </summary>
    public class RequestJsonGroup
    {
        /// <summary>
        /// 创建群组
        /// </summary>
        public static string JsonCreateGroup(int groupType, int maxUsers, string subject, string groupName, string desc,
            System.Collections.Generic.IList<member> memberList)
        {
            // Copies the group's type, user limit, subject, name and description into the object
            // before serializing.
            AttrRequestJsonGroup group = new AttrRequestJsonGroup();
            group.groupType = groupType;
            group.maxUsers = maxUsers;
            group.subject = subject;
            group.groupName = groupName;
            group.desc = desc;
            string json = ObjectToJson.ToJson(group);
            // Relies on ToJson ending with "}" and ListToJson starting with "{". For example,
            // {"groupName":"g1"} plus {"memberList":[...]} becomes
            // {"groupName":"g1","memberList":[...]}.
            json = json.Remove(json.Length - 1) + ",";
            string memberJson = ObjectToJson.ListToJson(memberList, "memberList").Remove(0, 1);
            json += memberJson;

            return json;
        }

        public static string JsonUpdateGroupSubject(string subject, string groupName)
        {
            AttrRequestJsonUpdateGroupSubject groupSubjsct = new AttrRequestJsonUpdateGroupSubject();
            groupSubjsct.subject = subject;
            groupSubjsct.groupName = groupName;

            // No list is needed here, so the object is serialized as it is.
            return ObjectToJson.ToJson(groupSubjsct);
        }

        public static string JsonAddGroupMemberList(string groupName, System.Collections.Generic.IList<member> memberList)
        {
            GroupName groupname = new GroupName();
            groupname.groupName = groupName;
            string json = ObjectToJson.ToJson(groupname);
            // This uses the same splice as JsonCreateGroup, but the object carries only groupName
            // before memberList.
            json = json.Remove(json.Length - 1) + ",";
            string memberJson = ObjectToJson.ListToJson(memberList, "memberList").Remove(0, 1);
            json += memberJson;

            return json;
        }

        public static string JsonUpdateGroupMemberRole()
        {
            string str = "";

            return str;
        }

        public static string JsonUpdateGroupMemberRole(string groupName, System.Collections.Generic.IList<member> memberList)
        {
            GroupName groupname = new GroupName();
            groupname.groupName = groupName;
            string json = ObjectToJson.ToJson(groupname);
            // This uses the same splice: groupName followed by memberList.
            json = json.Remove(json.Length - 1) + ",";
            string memberJson = ObjectToJson.ListToJson(memberList, "memberList").Remove(0, 1);
            json += memberJson;

            return json;
        }

        public static string JsonCheckOutGroupMember(string groupName,
            System.Collections.Generic.IList<member> memberList)
        {
            GroupName groupname = new GroupName();
            groupname.groupName = groupName;
            string json = ObjectToJson.ToJson(groupname);
            // This uses the same splice: groupName followed by memberList.
            json = json.Remove(json.Length - 1) + ",";
            string memberJson = ObjectToJson.ListToJson(memberList, "memberList").Remove(0, 1);
            json += memberJson;

            return json;
        }

        public static string JsonDeleteGroup(string groupName)
        {
            GroupName groupname = new GroupName();
            groupname.groupName = groupName;

            // The three methods from here on send only the group name, so all three produce
            // identical JSON.
            return ObjectToJson.ToJson(groupname);
        }

        public static string JsonGetGroupInfoAndGroupMemeber(string groupName)
        {
            GroupName groupname = new GroupName();
            groupname.groupName = groupName;

            return ObjectToJson.ToJson(groupname);
        }

        public static string JsonGetDiscussionInfoAndGroupMember(string groupName)
        {
            GroupName groupname = new GroupName();
            groupname.groupName = groupName;

            return ObjectToJson.ToJson(groupname);
        }
    }
}
