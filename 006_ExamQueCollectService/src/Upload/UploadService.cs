/*
 * Uploads one local file through a file service and reports progress and exactly one final outcome
 * to subscribers. StartUpload checks that the file exists, creates the file service, and forwards
 * its progress callback through UploadProgress. It ends in OnUploadCompleted with Success and the
 * returned file id, with Error, or with Cancel. CancelUpload can run while the upload is being
 * awaited: it sets the flag, asks the service to stop and reports Cancel at once.
 * OnUploadCompleted uses a lock and the isCompleted flag, so whichever path reaches it first
 * decides the reported status.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Model.Upload;
using ExamQueCollect.ServiceClient;
using QuaneVan;

namespace ExamQueCollect.Service.Upload
{
    /// <summary>
    /// 单个文件上传（通过文件服务），每个文件一个实例；UploadCompleted只触发一次
    /// </summary>
    public class UploadService
    {
        private IFileService fileService;
        /// <summary>
        /// Set by CancelUpload and checked after the awaited upload returns, so a finished transfer
        /// is not reported as a success once cancel was requested.
        /// </summary>
        private bool isCancelUpload;
        /// <summary>
        /// Guarded by the lock in OnUploadCompleted. Once it is true, later completion calls return
        /// without raising the event.
        /// </summary>
        private bool isCompleted;
        private object argment;
        private long fileSize;

        public delegate void UploadCompletedHandel(object sender, UploadCompletedEventArgs e);
        public delegate void UploadProgressHandel(object sender, UploadProgressEventArgs e);

        public event UploadCompletedHandel UploadCompleted;
        public event UploadProgressHandel UploadProgress;

        /// <summary>
        /// 上传文件的标识（本地文件Id）
        /// </summary>
        public string Key { get; private set; }

        public async Task StartUpload(string fileName, object arg, string key)
        {
            Key = key;
            argment = arg;
            try
            {
                var fileInfo = new FileInfo(fileName);
                if (!fileInfo.Exists)
                {
                    OnUploadCompleted(UploadStatus.Error);
                    return;
                }
                fileSize = fileInfo.Length;
                // Progress is attached before FileUpload starts, so progress reports from the very
                // start of the transfer reach UploadProgress.
                fileService = FileServiceFactory.CreateFileService(false, false);
                fileService.Progress = Progress;
                var (fileId, success) = await fileService.FileUpload(fileName);
                if (isCancelUpload)
                {
                    OnUploadCompleted(UploadStatus.Cancel);
                    return;
                }
                if (success)
                {
                    OnUploadCompleted(UploadStatus.Success, fileId);
                }
                else
                {
                    OnUploadCompleted(UploadStatus.Error);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("上传文件失败：" + fileName, ex);
                OnUploadCompleted(UploadStatus.Error);
            }
        }

        /// <summary>
        /// fileService is copied to a local first, so the null check and SetCancel use the same
        /// reference. If cancel comes before StartUpload has created the service, only the flag and
        /// the Cancel event take effect.
        /// </summary>
        public void CancelUpload()
        {
            isCancelUpload = true;
            var service = fileService;
            if (service != null)
            {
                service.SetCancel();
            }
            // Reported immediately. The completion call that StartUpload makes later is then
            // discarded by isCompleted.
            OnUploadCompleted(UploadStatus.Cancel);
        }

        /// <summary>
        /// The percent comes straight from the file service. The total size is the length read in
        /// StartUpload, and Key and argment are echoed back to the subscriber.
        /// </summary>
        private void Progress(int progress, long uploadSize)
        {
            if (UploadProgress == null)
            {
                return;
            }
            UploadProgress(this, new UploadProgressEventArgs
            {
                FileId = Key,
                FileSize = fileSize,
                UploadSize = uploadSize,
                UploadPercent = progress,
                Argment = argment
            });
        }

        private void OnUploadCompleted(UploadStatus status, string fileId = null)
        {
            lock (this)
            {
                if (isCompleted)
                {
                    return;
                }
                isCompleted = true;
            }
            // The flag is already set at this point, so even without a handler the outcome is used
            // up and later calls stay silent.
            if (UploadCompleted == null)
            {
                return;
            }
            UploadCompleted(this, new UploadCompletedEventArgs
            {
                Status = status,
                FileId = fileId,
                FileSize = fileSize,
                Argment = argment
            });
        }
    }
}
