/*
 * Discussion-group model that inherits all list, member and notification behaviour from the base
 * model and adds two private helpers. One helper finds the number of the member whose role is
 * Create. The other compares that number with the current user's number to decide whether the
 * current user created the discussion.
 */
using System.Collections.Generic;
using WelriLix.Common.Receive;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;

namespace WelriLix.mvc.proxys.GroupInfoDir
{
    /// <summary>
    /// 讨论组model
    /// </summary>
    public class DiscussInfoModel : GroupInfoModelBase
    {
        #region private method

        /// <summary>
        /// 是否是创建者
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        private bool GetIsCreateUser(IEnumerable<Member> models)
        {
            return GetCreateUserNo(models) == UserProxy.Instance.CurrentUserNo;
        }

        /// <summary>
        /// 获取创建者no
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        private string GetCreateUserNo(IEnumerable<Member> models)
        {
            // Scans members in order and returns the first member with the Create role, so if
            // several members carry that role, the earliest one wins.
            foreach (var model in models)
            {
                if (model.UserRole == GroupUserRole.Create)
                {
                    return model.GetUserNo();
                }
            }
            // An empty string is returned when no member has the Create role, including when the
            // sequence is empty.
            return string.Empty;
        }

        #endregion
    }

}
