using Reloader.Model;

namespace Reloader.Service
{
    /// <summary>
    /// UploadError事件的委托定义
    /// </summary>
    /// <param name="sender">事件发起者</param>
    /// <param name="args">UploadError事件参数</param>
    public delegate void UploadErrorHandel(object sender, UploadErrorArgs args);
}
