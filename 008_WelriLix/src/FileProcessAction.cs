namespace WelriLix
{
    /// <summary>
    /// 文件记录上的操作
    /// </summary>
    public enum FileProcessAction
    {
        接收文件,
        针对重名的自动接收,
        取消接收文件,
        打开文件,
        打开文件夹,
        重新下载,
        更新文件记录,
    }
}
