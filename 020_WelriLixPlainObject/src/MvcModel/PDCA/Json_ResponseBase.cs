namespace WelriLix.PlainObject.MvcModel.PDCA
{
    using WelriLix.PlainObject.Common;

    /// <summary>
    /// 工作计划接口的返回（Status 1 为成功，Result 为新建记录的id）
    /// </summary>
    public class Json_ResponseBase : Json_ResposeResultDefault
    {
    }
}
