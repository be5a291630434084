namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// OA is 0, so an unset value reads as OA.
    /// </summary>
    public enum SourceTerminalType
    {
        /// <summary>
        /// OA
        /// </summary>
        OA = 0,
        /// <summary>
        /// 移动教导
        /// </summary>
        Drareren = 1,
        SMEsis = 2,
        /// <summary>
        /// 网页
        /// </summary>
        web = 3,
        /// <summary>
        /// 桌面应用（应用中心中本机安装的工具）
        /// </summary>
        desktop = 4
    }
}
