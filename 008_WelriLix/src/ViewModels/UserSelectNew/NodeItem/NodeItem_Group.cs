/*
 * Wraps a group model as a Group node, copying its NodeName and Icon once at construction; the
 * node's id is the model's GroupName.
 */
using WelriLix.Common.Extend;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.proxys.vos;
using WelriLix.PlainObject;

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
            get { return NodeItemType.Group; }
        }

        /// <summary>
        /// The id comes from GroupName while the label comes from NodeName, so two nodes can share
        /// a label yet have different ids.
        /// </summary>
        public override string GetId()
        {
            return _groupModel.GroupName;
        }

        public NodeItem_Group(GroupInfoModelBase groupModel)
        {
            _groupModel = groupModel;
            Name = _groupModel.NodeName;
            Icon = _groupModel.Icon;
        }
    }
}
