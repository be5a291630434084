/*
 * Sets up the base proxy for project groups. It supplies the ProjectGrop search type, the Project
 * node type, the "ProjectGroupTalking" key, the "third_" type prefix and ProjectInfoModel
 * instances for the base class's shared list logic.
 */
using WelriLix.mediators;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.ViewModels.UserSelectNew.NodeItem;

namespace WelriLix.mvc.proxys.GroupDir
{
    public class ProjectGroupProxy : GroupProxyBase
    {

        public override MainSearchType MainSearchType
        {
            get { return MainSearchType.ProjectGrop; }
        }

        public override string OpenWindowKey
        {
            get { return "ProjectGroupTalking"; }
        }

        public override GroupNodeType GroupNodeType
        {
            get { return GroupNodeType.Project; }
        }

        protected override GroupInfoModelBase CreateModel()
        {
            return new ProjectInfoModel();
        }

        public override string GroupType
        {
            get { return "third_"; }
        }

        protected override string GetIconUriStr(string targetId)
        {
            // Each project group gets this same icon, whatever targetId holds, which fits the
            // single cached icon in the base class.
            return @"pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/project.png";
        }
    }
}
