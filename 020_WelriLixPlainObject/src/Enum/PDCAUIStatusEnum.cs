namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 切换界面方式
    /// </summary>
    public enum PDCAUIStatusEnum
    {
        /// <summary>
        /// 空添加;
        /// </summary>
        ErrorView,
        /// <summary>
        /// 添加计划界面;
        /// </summary>
        AddPlanView,
        /// <summary>
        /// 正在执行界面;
        /// </summary>
        OnPlanView
    }
}
