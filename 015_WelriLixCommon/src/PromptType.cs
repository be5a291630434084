namespace WelriLix.Common
{
    /// <summary>
    /// 新消息提示方式
    /// </summary>
    public class PromptType
    {
        /// <summary>
        /// 无提示
        /// </summary>
        public static string None = "none";
        /// <summary>
        /// 有消息时,只在系统托盘处显示总消息数
        /// </summary>
        public static string Only_Show_UnReadMsgCount = "showUnReadCount";
        /// <summary>
        /// 只摇头提示
        /// </summary>
        public static string Only_Shake_Head = "shakeHead";
        /// <summary>
        /// 同时弹出消息框和摇头提示
        /// </summary>
        public static string Both = "shakeAndShow";
    }
}
