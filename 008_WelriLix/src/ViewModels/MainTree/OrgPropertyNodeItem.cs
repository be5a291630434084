/*
 * Represents an organisation in the main tree. UpdateOrg copies the org's number, parent number,
 * name and order id into the base node fields. SetOnlineCount and SetTotalCount gather distinct
 * user ids from all children, recursively. UpdateDisplayName shows those counts as
 * "name[online/total]". The counts are read from the stored lists, so both Set methods have to run
 * before UpdateDisplayName to show current numbers. CompareTo places the org after any user node
 * and otherwise orders by order id, then by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelriLix.Common;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.proxys;
using WelriLix.proxys.vos;
using WelriLix.ViewModels.MainTree;
using WelriLix.ViewModels.UserSelectNew.NodeItem;

namespace WelriLix.ViewModels.MainTree
{
    public class OrgPropertyNodeItem : PropertyNodeItem
    {
        public override void UpdateOrg(WelriLix.Common.Receive.Org org)
        {
            Org = org;
            nodeName = org.OrgName;
            parentId = org.ParentOrgNo;
            id = org.OrgNo;
            orderId = org.OrdId;
        }

        public override bool isUserNode
        {
            get
            {
                return false;
            }
        }

        public override void UpdateDisplayName()
        {
            // The sort is sent through DispatcherHelper so that Children is reordered on the
            // dispatcher thread, not the caller's.
            DispatcherHelper.Invoke(() =>
            {
                this.Children.Sort();
            });

            // For example, a name of "Sales" with 3 ids in _onlineList and 10 in _totalList gives
            // "Sales[3/10]".
            StringBuilder sb = new StringBuilder();
            sb.Append(this.nodeName);
            sb.Append("[");
            sb.Append(this._onlineList.Count);
            sb.Append("/");
            sb.Append(this._totalList.Count);
            sb.Append("]");
            this.DisplayName = sb.ToString();
            // Iterates over a ToList snapshot, so a child that changes Children during its own
            // update does not break the loop.
            foreach (PropertyNodeItem node in this.Children.ToList())
            {
                node.UpdateDisplayName();
            }
        }

        public override string NoticeDisplayName
        {
            get
            {
                // TotalCount comes from the base class, and the setter discards any value assigned
                // to it.
                return string.Format("{0}({1}人)", nodeName, TotalCount);
            }

            set
            {
                
            }
        }

        public override System.Windows.Media.ImageSource NoticeIcon
        {
            get
            {
                return UserIconProxy.Instance.GetOrganImageSource();
            }
            set
            {

            }
        }

        public override IEnumerable<string> SetOnlineCount()
        {
            List<string> tmp = new List<string>();
            foreach (PropertyNodeItem node in this.Children)
            {
                tmp.AddRange(node.SetOnlineCount());
            }

            // Distinct counts a user who appears under several sub-orgs only once. For example,
            // children returning [a,b] and [b,c] give [a,b,c], a count of 3.
            tmp = tmp.Distinct().ToList();
            this._onlineList = tmp;
            return tmp;
        }

        public override IEnumerable<string> SetTotalCount()
        {
            List<string> tmp = new List<string>();
            foreach (PropertyNodeItem node in this.Children)
            {
                tmp.AddRange(node.SetTotalCount());
            }

            tmp = tmp.Distinct().ToList();
            this._totalList = tmp;
            // The base implementation is called only after _totalList has been replaced.
            base.SetTotalCount();

            return tmp;
        }

        public override int CompareTo(object pb)
        {
            var node = pb as PropertyNodeItem;
            // pb is expected to be a PropertyNodeItem. Against a user node, this org always
            // compares as greater.
            if (node.isUserNode)
            {
                return 1;
            }
            // Equal order ids fall back to an ordinal name comparison, so with both at 3, "A"
            // sorts before "B".
            int result = this.orderId.CompareTo(node.orderId);
            if (result == 0)
            {
                result = string.CompareOrdinal(this.nodeName, node.nodeName);
            }
            return result;
        }

        public override NodeItemBase CreateNodeItem()
        {
            return new NodeItem_Organ(this);
        }
    }
}
