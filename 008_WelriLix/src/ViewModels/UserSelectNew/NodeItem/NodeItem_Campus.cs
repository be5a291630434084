/*
 * Campus node with no target and an empty-string id. Its Name is left for the caller to set after
 * construction.
 */
namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public class NodeItem_Campus : NodeItemBase
    {
        public override object GetTarget()     { return null;}

        public override NodeItemType ItemType
        {
            get { return NodeItemType.Campus;}
        }

        public override string GetId()
        {
            return string.Empty;
        }

        public NodeItem_Campus()
        {
        }
    }
}
