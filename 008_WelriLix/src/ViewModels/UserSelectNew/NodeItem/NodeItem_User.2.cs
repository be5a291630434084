/*
 * User node backed by a property item, which is also its target. The id and display name come from
 * the item's id and nodeName. The item's OnOrOffIcon is cached on first read.
 */
using System.Windows.Media.Imaging;
using WelriLix.proxys.vos;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public class NodeItem_User : NodeItemBase
    {
        private PropertyNodeItem _item;

        private BitmapFrame _icon;

        public override object GetTarget()
        {
            return _item;
        }

        public override NodeItemType ItemType
        {
            get { return NodeItemType.User;}
        }

        public override string GetId()
        {
            return _item.id;
        }

        public NodeItem_User(PropertyNodeItem item)
        {
            _item = item;
            Name  = item.nodeName;
        }

        public override BitmapFrame Icon
        {
            get
            {
                return GetIcon();
            }
        }

        private BitmapFrame GetIcon()
        {
            // A null icon is not cached, so the item is asked again on the next read.
            if (_icon == null)
            {
                _icon = _item.OnOrOffIcon;
            }
            return _icon;
        }
    }
}
