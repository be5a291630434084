namespace WelriLix.mvc.Common.Header
{
    /**
     * 头像文件下载完毕之后执行的操作
     * **/
    public delegate void HeaderDownloadCompletedHandel();
}
