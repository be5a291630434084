using WelriLix.core;

namespace WelriLix
{
    public partial class Win_Talking
    {
        #region 事件

        /// <summary>
        /// 群文件菜单项委托事件处理
        /// </summary>
        public event GroupFileMenuMessageHandel GroupFileMenuMessage;

        #endregion
    }
}
