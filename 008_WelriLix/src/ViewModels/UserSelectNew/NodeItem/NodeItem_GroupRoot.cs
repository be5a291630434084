/*
 * Top node of the group branch. It wraps no object, and every instance reports the same fixed id,
 * whatever name it is given.
 */
using WelriLix.Common.Extend;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public class NodeItem_GroupRoot : NodeItemBase
    {
        public override object GetTarget()
        {
            // Callers reading the target must handle null for root nodes.
            return null;
        }

        public override NodeItemType ItemType
        {
            get { return NodeItemType.GroupRoot; }
        }

        public override string GetId()
        {
            return "NodeItem_GroupRoot";
        }

        public NodeItem_GroupRoot(string name)
        {
            Name = name;
        }

    }
}
