/*
 * Returns the logged-in user's LoginInfo wrapped in a response result that carries a status.
 */
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Login;

namespace WelriLix.Services.IService
{
    public interface IUserService
    {
        /// <summary>
        /// 获取登陆用户的 用户信息
        /// </summary>
        /// <returns></returns>
        Json_ResposeResultBase<LoginInfo> GetLoginUserInfo();
    }
}
