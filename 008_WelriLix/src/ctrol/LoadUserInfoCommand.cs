/*
 * Handles a request for one user's profile. A null or empty user number is ignored. Otherwise the
 * server is asked for that single user, and every returned user is saved through UserProxy and
 * announced separately.
 */
using System.Collections.Generic;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;

namespace WelriLix.ctrol
{
    /// <summary>
    /// "loadUserInfo"：向服务器读取用户资料，保存后发出 "_refreshUserInfo"
    /// </summary>
    public class LoadUserInfoCommand : CommandBase
    {
        public override void Execute(INotification action)
        {
            string userNo = action.GetBody() as string;
            if (string.IsNullOrEmpty(userNo))
            {
                return;
            }
            var facade = facde;
            // The user number is sent as a one-element array, and the reply arrives later in this
            // callback.
            XMPPServerProxy.Instance.GetUserInfo(arg =>
            {
                if (arg.Status != IqReceiveStatus.Success)
                {
                    LogHelper.WriteLog("获取用户信息失败:" + arg.Status);
                    return;
                }
                var users = arg.UserState as List<User>;
                if (users == null)
                {
                    return;
                }
                foreach (User user in users)
                {
                    // Each user produces its own notification, whose body is the value
                    // SaveUserInfo returns.
                    facade.SendNotification(LocalCmdType.REFRESH_USERINFO, UserProxy.Instance.SaveUserInfo(user));
                }
            }, new[] { userNo });
        }
    }
}
