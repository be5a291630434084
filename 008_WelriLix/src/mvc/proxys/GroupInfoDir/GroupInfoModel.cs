/*
 * Ordinary-group model whose node name is always the group's natural name, even when a subject is
 * set.
 */
using WelriLix.Common.Receive;

namespace WelriLix.mvc.proxys.GroupInfoDir
{

    /// <summary>
    /// 普通群model
    /// </summary>
    public class GroupInfoModel : GroupInfoModelBase
    {
        #region protected method

        protected override void SetNodeName()
        {
            NodeName = Group.NaturalName;
        }

        #endregion
    }

}
