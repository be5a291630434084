/*
 * Models one meeting file in a download list. It extends the shared download item with an icon,
 * ownership and permission flags, and an action label. Only the label raises a change
 * notification. SetStatus writes the inherited Status directly.
 */
namespace WelriLix.mvc.ViewModel
{
    using static GroupFileShareViewModel;
    using System.Linq.Expressions;
    using System.Windows.Media;
    using WelriLix.PlainObject.Enum;

    public class MeetingFileDownload : FileShareDownloadItemModel
    {
        /// <summary>
        /// The label starts as this fixed caption and keeps it until a caller assigns another.
        /// </summary>
        private string _DownLoadContent = "下载";

        public ImageSource imgSource { get; set; }

        public bool IsPreMeetingFileInfo { get; set; }

        public bool IsUploadUser { get; set; }

        public string UploadId { get; set; }

        public bool IsAllowDownload { get; set; }

        public string DownLoadContent
        {
            get
            {
                return this._DownLoadContent;
            }
            set
            {
                this._DownLoadContent = value;
                base.RaisePropertyChanged<string>(() => this.DownLoadContent);
            }
        }

        public bool IsAllowPreview { get; set; }
        public bool IsPreview { get; set; }

        public void SetStatus(FileDownloadStatus status)
        {
            this.Status = status;
        }
    }
}
