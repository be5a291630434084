namespace WelriLix.proxys
{
    public partial class AppInitProxy
    {
        /// <summary>
        /// 当前用户能否创建直播会议（每次打开创建窗口时向服务端查询）
        /// </summary>
        public bool HasCreateMettingRight { get; set; }
    }
}
