namespace WelriLix.PlainObject.MvcModel.PDCA
{
    using System.Collections.Generic;
    using WelriLix.PlainObject.Common;

    /// <summary>
    /// 工作计划日期列表的返回
    /// </summary>
    public class Json_FindListDateForPC : Json_ResposeResultBase<List<TaskDateVo>>
    {
    }
}
