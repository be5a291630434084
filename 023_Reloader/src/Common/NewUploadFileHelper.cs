/*
 * Runs one file upload through its own file service. The constructor creates the service and
 * subscribes to its progress and log events. UploadFile sends the configured path as a label-file
 * upload and returns the service's result pair. Cancel forwards to the service, and Dispose
 * detaches the progress handler.
 */
using Reloader.Model;

using System.Threading.Tasks;

using QuaneVan;
using QuaneVan.Models;

namespace Reloader.Common
{
    using System;

    public class NewUploadFileHelper : IDisposable
    {
        private readonly FileMetaConfigInfo _info;

        private IFileService _fileService;

        public event UploadProgressHandel UploadProgress;

        public NewUploadFileHelper(FileMetaConfigInfo info)
        {
            _info = info;
            var fileService = FileServiceFactory.CreateFileService();
            _fileService = fileService;
            fileService.Progress += Progress;
            fileService.Logger += Logger;
        }

        /// <summary>
        /// Log messages from the service are received and discarded.
        /// </summary>
        private void Logger(string obj)
        {
        }

        /// <summary>
        /// 取消
        /// </summary>
        public void Cancel()
        {
            _fileService.SetCancel();
        }

        public async Task<(string, bool)> UploadFile()
        {
            return await _fileService.FileUpload(_info.FilePath, QuaneVan.Models.UploadFileType.LabelFile);
        }

        private void Progress(int progress, long uploadSize)
        {
            // The service's percentage is dropped. Listeners get only the sender and the
            // cumulative uploaded size.
            if (UploadProgress != null)
            {
                UploadProgress(this, uploadSize);
            }
        }

        public void Dispose()
        {
            _fileService.Progress -= Progress;
        }
    }
}
