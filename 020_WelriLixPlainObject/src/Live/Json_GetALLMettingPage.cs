namespace WelriLix.PlainObject.Live
{
    using WelriLix.PlainObject.Common;

    /// <summary>
    /// 会议分页列表的返回
    /// </summary>
    public class Json_GetALLMettingPage : Json_ResposeResultBase<PageInfo<Json_OneMettingInfo>>
    {
    }
}
