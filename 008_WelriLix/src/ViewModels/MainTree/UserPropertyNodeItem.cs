/*
 * A user leaf of the organization tree. UpdateUser supplies identity and name, UpdateRel its place
 * and order under a department, and UpdateUserStatus the presence read from UserStatusProxy.
 * Assigning Status rebuilds the online list and refreshes the header, and the icon is looked up
 * from id and Status on every read. The online and total lists hold at most this user's own id,
 * which is how the node contributes to its parents' counts. CompareTo orders sibling nodes, and
 * CreateNodeItem wraps the node in a NodeItem_User.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WelriLix.Common.Receive;
using WelriLix.mvc.proxys;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.ViewModels.UserSelectNew.NodeItem;

namespace WelriLix.ViewModels.MainTree
{
    /// <summary>
    /// 机构树中的用户节点
    /// </summary>
    public class UserPropertyNodeItem : PropertyNodeItem
    {
        /// <summary>
        /// Starts as Offline, so a user whose status has not been read yet is counted as not
        /// online.
        /// </summary>
        private UserState _status = UserState.Offline;

        public override bool isUserNode
        {
            get { return true; }
        }

        public override UserState Status
        {
            get { return _status; }
            set
            {
                _status = value;
                // The kept online list follows the presence, so GetOnlineCount counts the new one.
                SetOnlineCount();
                UpdateHeader();
            }
        }

        public override void UpdateUser(User user)
        {
            User = user;
            nodeName = user.UserName;
            id = user.UserNo;
            DisplayName = user.UserName;
        }

        public override void UpdateRel(Rel rel)
        {
            parentId = rel.OrgNo;
            orderId = rel.OrdId;
        }

        /// <summary>
        /// 从状态代理读取当前状态
        /// </summary>
        public override void UpdateUserStatus()
        {
            // A null answer from the proxy is treated as Offline and not on a phone, and the
            // assignment goes through Status so the counts and header follow.
            var state = UserStatusProxy.Instance.GetUserStatus(id);
            Status = state == null ? UserState.Offline : state.UserState;
            IsPhone = state != null && state.IsPhone;
        }

        public override BitmapFrame Icon
        {
            // Derived from id and the current Status on each get; assignments are ignored.
            get { return UserIconProxy.Instance.GetUserFrame(id, Status); }
            set { }
        }

        public override string NoticeDisplayName
        {
            get { return nodeName; }
            set { }
        }

        public override ImageSource NoticeIcon
        {
            get { return Icon; }
            set { }
        }

        public override IEnumerable<string> SetOnlineCount()
        {
            // Offline and Hidden both count as not online; any other state yields a one-item list
            // holding this user's id.
            _onlineList = Status == UserState.Offline || Status == UserState.Hidden ? new List<string>() : new List<string> { id };
            return _onlineList;
        }

        public override IEnumerable<string> SetTotalCount()
        {
            // The total is just this user; base.SetTotalCount runs after the list is assigned, and
            // the method returns whatever _totalList holds afterwards.
            _totalList = new List<string> { id };
            base.SetTotalCount();
            return _totalList;
        }

        public override int CompareTo(object pb)
        {
            var node = pb as PropertyNodeItem;
            // Users sort before departments; among users the online ones come first, then the
            // order id, then the name.
            if (!node.isUserNode)
            {
                return -1;
            }
            // Being online is tested by whether the rebuilt list has any item; calling
            // SetOnlineCount here also refreshes _onlineList on both nodes. For example, if this
            // user is online and the other is Offline, the result is -1 and this user sorts first.
            bool online = SetOnlineCount().GetEnumerator().MoveNext();
            bool otherOnline = node.SetOnlineCount().GetEnumerator().MoveNext();
            if (online != otherOnline)
            {
                return online ? -1 : 1;
            }
            // Ties on presence fall back to the smaller orderId first, for example 3 against 5
            // gives a negative result; equal order ids then compare names ordinally.
            int result = orderId.CompareTo(node.orderId);
            return result != 0 ? result : string.CompareOrdinal(nodeName, node.nodeName);
        }

        public override NodeItemBase CreateNodeItem()
        {
            return new NodeItem_User(this);
        }
    }
}
