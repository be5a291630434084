/*
 * Sets up the base proxy for ordinary groups. It supplies the Group search and node types, the
 * "OpenGroupWindow" key, the "group_" type prefix and GroupInfoModel instances, so the base
 * class's shared list logic serves this kind.
 */
using WelriLix.mediators;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.ViewModels.UserSelectNew.NodeItem;

namespace WelriLix.mvc.proxys.GroupDir
{
    public class GroupProxyNew :GroupProxyBase
    {
        public override MainSearchType MainSearchType
        {
            get { return MainSearchType.Group; }
        }

        public override string OpenWindowKey
        {
            get { return "OpenGroupWindow"; }
        }

        public override GroupNodeType GroupNodeType
        {
            get { return GroupNodeType.Group; }
        }

        protected override GroupInfoModelBase CreateModel()
        {
            return new GroupInfoModel();
        }

        public override string GroupType
        {
            get { return "group_"; }
        }

        protected override string GetIconUriStr(string targetId)
        {
            // targetId is ignored, so every group shares this icon, which also matches the base
            // class caching one icon.
            return @"pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/group.png";
        }
    }
}
