using WelriLix.PlainObject.Common;


namespace WelriLix.PlainObject.Login
{
    //{errcode=0,errmsg=成功}
    public class JsonPhoneCodeInfo:Json_ResposeResultBase<JsonPhoneCodeResultInfo>
    {
    }
}
