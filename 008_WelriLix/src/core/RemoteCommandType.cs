/*
 * Holds string keys that name remote commands; the only one names the request that loads a given
 * user's information.
 */
using WelriLix.PlainObject;
using WelriLix.PlainObject.MvcModel;

namespace WelriLix.core
{
    public class RemoteCommandType
    {
        /// <summary>
        /// 获取指定用户信息
        /// </summary>
        public const string LoadUserInfo_Get = "loadUserInfo";
    }
}
