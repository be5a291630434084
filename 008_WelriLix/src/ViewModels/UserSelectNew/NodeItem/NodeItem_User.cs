/*
 * Wraps a PropertyNodeItem as a User node. It copies nodeName and OnOrOffIcon in the constructor,
 * so it does not follow later changes to the item.
 */
using WelriLix.proxys.vos;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public class NodeItem_User : NodeItemBase
    {
        private PropertyNodeItem _item;

        public override object GetTarget()
        {
            return _item;
        }

        public override NodeItemType ItemType
        {
            get { return NodeItemType.User; }
        }

        public override string GetId()
        {
            return _item.id;
        }

        /// <summary>
        /// A null item throws here, because its fields are read at once.
        /// </summary>
        public NodeItem_User(PropertyNodeItem item)
        {
            _item = item;
            Name = item.nodeName;
            Icon = item.OnOrOffIcon;
        }

    }
}
