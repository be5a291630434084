/*
 * Upload builds requests from the whole plan. UploadErrorFiles builds them from the server's error
 * list and drops any request still in _sending. Send lists a batch in _sending and posts its
 * requests one at a time on a background task, removing each one afterwards. A failure sets the
 * shared _isStop, which also ends every other running batch at its next request, and raises
 * UploadError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Reloader.Model;

namespace Reloader.Common
{
    /// <summary>
    /// Sends the requests of an upload plan to the server one after another on a worker thread;
    /// the first failure stops the sending and raises UploadError.
    /// </summary>
    public class UploadFileHelper
    {
        /// <summary>
        /// Volatile so that a flag set by Stop or by a failing task is seen by sending loops on
        /// other threads.
        /// </summary>
        private volatile bool _isStop;

        /// <summary>
        /// 正在发送的请求
        /// </summary>
        private readonly List<FileUploadParam> _sending = new List<FileUploadParam>();

        public event UploadErrorHandel UploadError;

        public void Upload(string clientId, IEnumerable<FileMetaConfigInfo> fileMetaConfigInfos)
        {
            // Cleared before a new plan starts, because an earlier failure or Stop leaves it set.
            _isStop = false;
            Send(fileMetaConfigInfos.CreateUploadParams(clientId).ToList());
        }

        /// <summary>
        /// 重新上传服务端报告失败的文件，正在发送的不再重复
        /// </summary>
        public void UploadErrorFiles(string clientId, IEnumerable<FileMetaConfigInfo> fileMetaConfigInfos, IEnumerable<ErrorFileInfo> errorFiles)
        {
            List<FileUploadParam> uploadParams;
            lock (_sending)
            {
                // The lock keeps a finishing task from removing entries while this filter reads
                // the list; IsExistsParam decides which requests count as the same.
                uploadParams = errorFiles.CreateUploadParams(clientId, fileMetaConfigInfos)
                    .Where(param => !_sending.IsExistsParam(param)).ToList();
            }
            if (uploadParams.Any())
            {
                Send(uploadParams);
            }
        }

        private void Send(List<FileUploadParam> uploadParams)
        {
            lock (_sending)
            {
                // Listed before the task starts, so a retry that arrives at once already sees
                // these requests as in flight.
                _sending.AddRange(uploadParams);
            }
            Task.Factory.StartNew(() =>
            {
                foreach (var param in uploadParams)
                {
                    if (_isStop)
                    {
                        break;
                    }
                    try
                    {
                        ServiceV8Helper.UploadFile(param, param.GetFileParamData());
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error("上传文件失败", ex);
                        _isStop = true;
                        // UploadError is raised on the worker thread, so a handler that touches
                        // controls must marshal back to the UI thread.
                        OnUploadError();
                    }
                    finally
                    {
                        // Removed after each attempt, whether it succeeded or failed, so the
                        // request can be retried once the server reports it again.
                        lock (_sending)
                        {
                            _sending.Remove(param);
                        }
                    }
                }
                // After a break, the requests never sent are still listed; this pass clears them
                // so later retries are not filtered out.
                lock (_sending)
                {
                    foreach (var param in uploadParams)
                    {
                        _sending.Remove(param);
                    }
                }
            });
        }

        private void OnUploadError()
        {
            if (UploadError != null)
            {
                UploadError(this);
            }
        }

        public void Stop()
        {
            _isStop = true;
        }
    }
}
