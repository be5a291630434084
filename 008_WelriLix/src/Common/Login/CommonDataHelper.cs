namespace WelriLix.Common.Login
{
    /// <summary>
    /// 登录后各处共用的数据
    /// </summary>
    public static class CommonDataHelper
    {
        /// <summary>
        /// 平台地址
        /// </summary>
        public static string ThirdUrl { get; set; }

        /// <summary>
        /// 主窗口已关闭、程序正在退出：其他窗口关闭时不再询问
        /// </summary>
        public static bool MainForcedExit { get; set; }

        /// <summary>
        /// 登录的用户号
        /// </summary>
        public static string UserNo { get; set; }

        /// <summary>
        /// 登录时输入的账号
        /// </summary>
        public static string LoginUserName { get; set; }

        /// <summary>
        /// 用户类型（角色）
        /// </summary>
        public static int UserType { get; set; }

        /// <summary>
        /// 登录返回的 SmeUserId（工作计划接口用）
        /// </summary>
        public static string SmeUserNo { get; set; }
    }
}
