/*
 * Root of the administrative class branch, with a null id and no target. Its label is whatever
 * GetDescription yields for its own ItemType.
 */
using WelriLix.Common.Extend;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public class NodeItem_AdminClassRoot : NodeItemBase
    {
        public override object GetTarget()     { return null;}

        public override NodeItemType ItemType
        {
            get { return NodeItemType.AdminClassRoot;}
        }

        public override string GetId()
        {
            return null;
        }

        public NodeItem_AdminClassRoot()
        {
            Name = ItemType.GetDescription();
        }
    }
}
