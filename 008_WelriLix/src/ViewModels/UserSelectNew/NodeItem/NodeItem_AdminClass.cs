/*
 * Node for an administrative class, identified by the id passed to the constructor and labelled
 * with the given name. It exposes no underlying target.
 */
using WelriLix.Common.Extend;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public class NodeItem_AdminClass : NodeItemBase
    {
        private string _id;

        public override object GetTarget()     { return null;}

        public override NodeItemType ItemType
        {
            get { return NodeItemType.AdminClass;}
        }

        public override string GetId()
        {
            return _id;
        }

        public NodeItem_AdminClass(string id, string name)
        {
            _id  = id;
            Name = name;
        }
    }
}
