/*
 * Phone-code response whose result payload is a JsonPhoneCodeResultInfo, built on the shared
 * response base.
 */
using WelriLix.PlainObject.Common;

namespace WelriLix.PlainObject.Login
{
    public class JsonPhoneCodeInfo : Json_ResposeResultBase<JsonPhoneCodeResultInfo>
    {
    }
}
