namespace WelriLix
{
    /// <summary>
    /// 统计一个窗口正在接收的文件数：每个接收中的文件记录（Key 相同）把 Count 加一
    /// </summary>
    public class GetFileReceiveCountParam
    {
        /// <summary>
        /// 窗口接收文件的标识
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 正在接收的文件数
        /// </summary>
        public int Count { get; set; }
    }
}
