/*
 * Root of the group branch, named by the caller. Every instance returns the same fixed id string,
 * and its target is null.
 */
using WelriLix.Common.Extend;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public class NodeItem_GroupRoot : NodeItemBase
    {
        public override object GetTarget()     { return null;}

        public override NodeItemType ItemType
        {
            get { return NodeItemType.GroupRoot;}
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
