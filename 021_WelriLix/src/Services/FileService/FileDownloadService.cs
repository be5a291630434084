/*
 * Runs one file download through a service built by FileServiceFactory and turns the outcome into
 * DownloadCompleted and DownloadProgress events. StartDownload stores the file details in fields
 * and attaches the progress handler only when a listener already exists. It then awaits the
 * transfer, detaches the handler and reports Success or Fail. Cancel and Error report their own
 * status through the same completion path. That path fires at most once per instance, so whichever
 * report comes first wins.
 */
using System;
using System.Threading.Tasks;
using QuaneVan;
using QuaneVan.Models;
using WelriLix.Common;
using WelriLix.Common.Http;

namespace WelriLix.Services.FileService
{
    public partial class FileDownloadService
    {
        #region Property

        readonly FileServiceFactory _factory;
        private string _fileName;
        private long _fileSize;
        private string _fileId;
        bool isCancelDownload = false;
        private IFileService _fileService;
        private string _key;
        /// <summary>
        /// Set on the first completion report and never cleared, so later reports from this
        /// instance are ignored.
        /// </summary>
        private bool _isExit = false;
        private DownloadProgressEventArgs _progressArgs;
        public delegate void DownloadCompletedHandel(object sender, DownloadCompletedEventArgs e);

        public event DownloadCompletedHandel DownloadCompleted;

        public delegate void DownloadProgressHandel(object sender, DownloadProgressEventArgs e);
        public event DownloadProgressHandel DownloadProgress;
        #endregion


        public FileDownloadService(FileServiceFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Raises CancelDownload at once; any result StartDownload reports afterwards is dropped by
        /// the once-only guard in OnDownloadCompleted.
        /// </summary>
        public void Cancel()
        {
            isCancelDownload = true;
            OnDownloadCompleted(DownloadStatus.CancelDownload);
        }
        public void Error()
        {
            isCancelDownload = true;
            OnDownloadCompleted(DownloadStatus.Fail);
        }

        public async Task<bool> StartDownload(long fileSize, string fileName, string fileId, string key = null, bool isOpenfire = false)
        {
            this._key = key;
            _fileName = fileName;
            _fileSize = fileSize;
            _fileId = fileId;

            // The service is kept in a field so the progress handler can be detached from it after
            // the await.
            this._fileService = _factory.CreateFileService(isOpenfire, false);
            if (DownloadProgress != null)
            {
                InitProgressArgs(fileSize);
                this._fileService.Progress += Progress;
            }

            // The second value of the result is discarded; only the success flag decides the
            // reported status.
            var (isSuccess, _) = await this._fileService.DownloadFile(fileId,fileName);


            this._fileService.Progress -= Progress;

            var downloadStatus = isSuccess ? DownloadStatus.Success : DownloadStatus.Fail;
            OnDownloadCompleted(downloadStatus);
            return isSuccess;
        }

        private void Progress(int progress, long downloadSize)
        {
            if (DownloadProgress == null)
            {
                return;
            }

            // The same args object created by InitProgressArgs is changed and sent again on every
            // update, so handlers that keep a reference to it will see later values.
            var e = _progressArgs;
            e.DownloadSize = downloadSize;
            e.DownloadPercent = progress;
            e.DownloadSizeStr = HttpHelper.GetByteSizeStr(downloadSize);
            DownloadProgress?.Invoke(this, e);
        }

        private void InitProgressArgs(long fileSize)
        {
            _progressArgs = new DownloadProgressEventArgs();
            _progressArgs.FileSize = fileSize;
            _progressArgs.FileSizeStr = HttpHelper.GetByteSizeStr(fileSize);
            _progressArgs.Key = this._key;
        }

        private void OnDownloadCompleted(DownloadStatus status)
        {
            if (_isExit)
            {
                return;
            }

            _isExit = true;
            if (DownloadCompleted != null)
            {
                var e = new DownloadCompletedEventArgs();
                e.Status = status;
                e.FileName = _fileName;
                e.FileSize = _fileSize;
                e.FileId = _fileId;
                e.Key = _key;
                DownloadCompleted(this, e);
            }
        }
    }
}
