/*
 * Top node of the user branch. It wraps nothing and has a fixed id.
 */
using WelriLix.Common.Extend;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public class NodeItem_UserRoot : NodeItemBase
    {
        public override object GetTarget()
        {
            return null;
        }

        public override NodeItemType ItemType
        {
            get { return NodeItemType.UserRoot; }
        }

        public override string GetId()
        {
            return "NodeItem_UserRoot";
        }

        public NodeItem_UserRoot()
        {
            // The label is the description text of NodeItemType.UserRoot.
            Name = ItemType.GetDescription();
        }

    }
}
