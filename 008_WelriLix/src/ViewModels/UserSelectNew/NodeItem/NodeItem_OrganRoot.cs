/*
 * Top node of the organ branch. It wraps nothing and has a fixed id.
 */
using WelriLix.Common.Extend;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public class NodeItem_OrganRoot : NodeItemBase
    {
        public override object GetTarget()
        {
            return null;
        }

        public override NodeItemType ItemType
        {
            get { return NodeItemType.OrganRoot; }
        }

        public override string GetId()
        {
            return "NodeItem_OrganRoot";
        }

        public NodeItem_OrganRoot()
        {
            // The label is the description text of NodeItemType.OrganRoot.
            Name = ItemType.GetDescription();
        }

    }
}
