namespace WelriLix.Common
{
    /// <summary>
    /// SMEsis项目页面编号（打开项目任务时随numberAES传给页面）
    /// </summary>
    public enum ProjectPage
    {
        /// <summary>
        /// 我的项目任务
        /// </summary>
        MY_PROJECT_TASK = 1,
        /// <summary>
        /// 项目任务编辑
        /// </summary>
        MY_PROJECT_TASK_EDITOR = 2,
        /// <summary>
        /// 项目信息
        /// </summary>
        MY_PROJECT_INFO = 3,
    }
}
