namespace WelriLix.Services.FileService
{
    public partial class FileDownloadService
    {
        // WelriLix.Common.Http's download event args carry no Key, which this service hands on to
        // tell the downloads apart; these add it. Once those classes have a Key, these can go.

        /// <summary>
        /// 下载完成事件参数（带下载标识）
        /// </summary>
        public class DownloadCompletedEventArgs : WelriLix.Common.Http.DownloadCompletedEventArgs
        {
            public string Key { get; set; }
        }

        /// <summary>
        /// 下载进度事件参数（带下载标识）
        /// </summary>
        public class DownloadProgressEventArgs : WelriLix.Common.Http.DownloadProgressEventArgs
        {
            public string Key { get; set; }
        }
    }
}
