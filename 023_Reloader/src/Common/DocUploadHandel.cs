namespace Reloader.Common
{
    /// <summary>
    /// 监控资源上传错误
    /// </summary>
    /// <param name="sender">文件上传类</param>
    public delegate void UploadErrorHandel(object sender);


    /// <summary>
    /// 监控文档上传状态变更
    /// </summary>
    /// <param name="sender"></param>
    public delegate void UploadProgressHandel(object sender, long uploadLength);
}
