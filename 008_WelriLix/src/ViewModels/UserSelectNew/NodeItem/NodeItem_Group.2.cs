/*
 * Wraps a group model so it can sit in the tree. The model is the target, its NodeName becomes the
 * display name, its GroupName serves as the id, and its Icon is passed straight through. The
 * constructor reads the model immediately, so the model must not be null.
 */
using System.Windows.Media.Imaging;
using WelriLix.mvc.proxys.GroupInfoDir;
using User = WelriLix.Common.Receive.User;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public class NodeItem_Group : NodeItemBase
    {
        private GroupInfoModelBase _groupModel;

        public override object GetTarget()
        {
            return _groupModel;
        }

        public override NodeItemType ItemType
        {
            get { return NodeItemType.Group;}
        }

        public override string GetId()
        {
            return _groupModel.GroupName;
        }

        public NodeItem_Group(GroupInfoModelBase groupModel)
        {
            _groupModel = groupModel;
            Name        = _groupModel.NodeName;
        }

        public override BitmapFrame Icon
        {
            get
            {
                return _groupModel.Icon;
            }
        }
    }
}
