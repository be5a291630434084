/*
 * Uploads one local file through a service from FileServiceFactory. It reports the outcome with
 * UploadCompleted and progress, including a speed figure, with UploadProgress. StartUpload first
 * checks that the file exists, then uploads it. It maps the result, a cancel request or an IO
 * error to an UploadStatus. Setting IsCancelUpload to true reports cancellation immediately.
 * Completion goes through OnUploadCompleted, which fires at most once per instance, so the first
 * status reported wins.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using QuaneVan;
using QuaneVan.Models;
using WelriLix.Common;
using WelriLix.Common.Http;

namespace WelriLix.Services.FileService
{
    public class FileUploadService
    {
        #region Property

        readonly FileServiceFactory _factory;
        private bool _isCancelUpload = false;
        private bool _isExit;
        private string _fileName;
        private string _key;
        private UploadProgressEventArgs _progressArgs;
        private Stopwatch _sw;
        /// <summary>
        /// Elapsed milliseconds and uploaded bytes at the previous progress update, used to compute
        /// the speed over the last interval. Both start at zero.
        /// </summary>
        private double _lastTime;
        private long _lastUploadSize;

        public delegate void UploadCompletedHandel(object sender, UploadCompletedEventArgs e);
        public event UploadCompletedHandel UploadCompleted;

        public delegate void UploadProgressHandel(object sender, UploadProgressEventArgs e);
        public event UploadProgressHandel UploadProgress;

        public bool IsCancelUpload
        {
            get => _isCancelUpload;
            // The completion event is raised before the flag is stored, so handlers still see
            // IsCancelUpload as false.
            set
            {
                if (value)
                {
                    OnUploadCompleted(UploadStatus.CancelUpload);
                }
                _isCancelUpload = value;
            }
        }
        #endregion


        public FileUploadService(FileServiceFactory factory)
        {
            _factory = factory;
        }

        public async Task StartUpload(string fileName,
            string key = null,
            bool isSaveTag = false,
            bool isOpenfire = false)
        {
            _fileName = fileName;
            _key = key;
            FileInfo fileInfo = null;
            // A malformed path makes FileInfo throw. That is logged and reported as IoException,
            // and no file service is created.
            try
            {
                fileInfo = new FileInfo(fileName);
                if (!fileInfo.Exists)
                {
                    OnUploadCompleted(UploadStatus.FileNotExists);
                    return;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                OnUploadCompleted(UploadStatus.IoException);
                return;
            }

            var fileService = _factory.CreateFileService(isOpenfire, isSaveTag);
            if (UploadProgress != null)
            {
                InitProgressArgs(fileInfo.Length);
                fileService.Progress += Progress;
            }
            // Every file is sent with type TXT, whatever its extension.
            var (fileId, success) = await fileService.FileUpload(_fileName, UploadFileType.TXT);

            fileService.Progress -= Progress;
            // If cancel was requested during the upload, its result is discarded. The setter has
            // already reported the cancellation, so this call is suppressed by the once-only
            // guard.
            if (_isCancelUpload)
            {
                OnUploadCompleted(UploadStatus.CancelUpload);

                return;
            }
            if (success)
            {
                // Only success passes the file id and length; failure and cancel leave them null
                // and zero.
                OnUploadCompleted(UploadStatus.Success, fileId, fileInfo.Length);
            }
            else
            {
                OnUploadCompleted(UploadStatus.Fail);
            }
        }

        private void Progress(int progress, long uploadSize)
        {
            if (UploadProgress == null)
            {
                return;
            }
            var e = _progressArgs;

            // Speed is the bytes sent since the last update divided by the seconds since it. With
            // 1000 ms before and 1500 ms now, and 100000 bytes then 600000 bytes, time is 0.5 and
            // speed is 1000000 bytes per second.
            var s = _sw.Elapsed.TotalMilliseconds;

            var time = (s - _lastTime) / 1000;
            var speed = (uploadSize - _lastUploadSize) / time;

            e.UploadSize = uploadSize;
            e.UploadSizeStr = HttpHelper.GetByteSizeStr(uploadSize);
            e.UploadSpeed = $"{HttpHelper.GetByteSizeStr((long)speed)}/s";

            _lastUploadSize = uploadSize;
            _lastTime = s;

            UploadProgress?.Invoke(this, e);
        }
        private void InitProgressArgs(long fileSize)
        {
            _progressArgs = new UploadProgressEventArgs();
            _progressArgs.FileSize = fileSize;
            _progressArgs.FileSizeStr = HttpHelper.GetByteSizeStr(fileSize);
            _progressArgs.Key = _key;
            _sw = new Stopwatch();
            _sw.Start();
        }
        private void OnUploadCompleted(UploadStatus status, string fileId = null, long fileSize = 0)
        {
            if (_isExit)
            {
                return;
            }
            _isExit = true;
            if (UploadCompleted != null)
            {
                var e = new UploadCompletedEventArgs();
                e.Status = status;
                e.FileSize = fileSize;
                e.FileId = fileId;
                e.FileName = _fileName;
                e.Key = _key;
                UploadCompleted(this, e);
            }
        }
    }
}
