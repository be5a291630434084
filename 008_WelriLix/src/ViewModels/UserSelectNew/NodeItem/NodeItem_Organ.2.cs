/*
 * Organization node backed by a property item, which is also its target. The id and display name
 * come from the item's id and nodeName. The icon is read from the item's OnOrOffIcon on every
 * access and is not cached.
 */
using System.Windows.Media.Imaging;
using WelriLix.proxys.vos;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public class NodeItem_Organ : NodeItemBase
    {
        private PropertyNodeItem _item;

        public override object GetTarget()
        {
            return _item;
        }

        public override NodeItemType ItemType
        {
            get { return NodeItemType.Organ;}
        }

        public override string GetId()
        {
            return _item.id;
        }

        public NodeItem_Organ(PropertyNodeItem item)
        {
            _item = item;
            Name  = item.nodeName;
        }

        public override BitmapFrame Icon
        {
            get { return _item.OnOrOffIcon; }
        }
    }
}
