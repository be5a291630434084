using WelriLix.PlainObject.Common;

namespace WelriLix.PlainObject.Login
{
    /// <summary>
    /// 账号登录验证的返回
    /// </summary>
    public class JsonAccountCheckInfo : Json_ResposeResultBase<JsonAccountCheckResultInfo>
    {
    }
}
