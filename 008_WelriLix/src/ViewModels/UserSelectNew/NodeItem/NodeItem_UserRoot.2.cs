/*
 * Root of the user branch, with a fixed id string and no target. Its label is whatever
 * GetDescription yields for its own ItemType.
 */
using WelriLix.Common.Extend;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public class NodeItem_UserRoot : NodeItemBase
    {
        public override object GetTarget()     { return null;}

        public override NodeItemType ItemType
        {
            get { return NodeItemType.UserRoot;}
        }

        public override string GetId()
        {
            return "NodeItem_UserRoot";
        }

        public NodeItem_UserRoot()
        {
            Name = ItemType.GetDescription();
        }
    }
}
