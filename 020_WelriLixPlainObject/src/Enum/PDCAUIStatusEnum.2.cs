/*
 * UI view states, with the error view as the zero default.
 */
namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 产值UI状态类型
    /// </summary>
    public enum PDCAUIStatusEnum
    {
        ErrorView = 0,
        AddPlanView = 1,
        OnPlanView = 2
    }
}
