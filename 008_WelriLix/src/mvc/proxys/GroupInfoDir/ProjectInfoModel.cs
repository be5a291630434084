using WelriLix.Common.Receive;
using WelriLix.proxys;

namespace WelriLix.mvc.proxys.GroupInfoDir
{

    /// <summary>
    /// 项目组model
    /// </summary>
    public class ProjectInfoModel : GroupInfoModelBase
    {
    }

}
