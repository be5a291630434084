namespace WelriLix.mvc.Common.HotKey
{
    /// <summary>
    /// 热键类型
    /// </summary>
    public enum HotKeyType
    {
        /// <summary>
        /// 阅读消息
        /// </summary>
        ReadMessage,
        /// <summary>
        /// 打开消息盒子
        /// </summary>
        OpenMessageBox,
        /// <summary>
        /// 截屏
        /// </summary>
        ScreenShot
    }
}
