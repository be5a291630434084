/*
 * Uploads one local file on a background task as a single streamed multipart/form-data POST made
 * of a "params" part holding the JSON and a file part named after the file. Upload opens the file,
 * builds the head and tail parts, sets ContentLength to their exact total so the body can stream
 * without buffering, and writes the file in chunks, checking IsCancelUpload before each one. If
 * UploadProgress has subscribers, a second task reads the shared fileSize and uploadSize once a
 * second. Every outcome passes through OnUploadCompleted, which sets isExit; that stops the
 * progress loop and lets only the first outcome raise UploadCompleted.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace WelriLix.Common.Http
{
    /// <summary>
    /// 上传文件到文件服务器：multipart/form-data 提交，"params" 字段为上传信息的JSON，
    /// 文件字段以文件名命名（与JSON中fileTypeList的fieldName一致）。服务器的返回在完成事件的Hint中。
    /// </summary>
    public class HttpUploadHelper
    {
        /// <summary>
        /// 上传完成回调
        /// </summary>
        public delegate void UploadCompletedHandel(object sender, UploadCompletedEventArgs e);

        /// <summary>
        /// 上传进度回调
        /// </summary>
        public delegate void UploadProgressHandel(object sender, UploadProgressEventArgs e);

        /// <summary>
        /// 上传完成事件
        /// </summary>
        public event UploadCompletedHandel UploadCompleted;

        /// <summary>
        /// 上传进度
        /// </summary>
        public event UploadProgressHandel UploadProgress;

        private string fileName;

        private string fileId;

        private long fileSize;

        /// <summary>
        /// Counts file bytes written so far, excluding head and tail, so it can reach fileSize; the
        /// upload task writes it and the progress task reads it.
        /// </summary>
        private long uploadSize;

        /// <summary>
        /// Set by the first OnUploadCompleted call; it ends the progress loop and blocks any later
        /// completion.
        /// </summary>
        private bool isExit;

        /// <summary>
        /// Makes a cancellation report CloseCancelUpload instead of CancelUpload.
        /// </summary>
        private bool isOfflineCancel;

        /// <summary>
        /// 取消上传：上传线程在写下一块之前停止，结果经UploadCompleted返回
        /// </summary>
        public bool IsCancelUpload { get; set; }

        /// <summary>
        /// 对方取消离线文件
        /// </summary>
        public void OfflineCancelUpload()
        {
            isOfflineCancel = true;
            IsCancelUpload = true;
        }

        /// <summary>
        /// 开始上传
        /// </summary>
        /// <param name="fileName">本地文件路径</param>
        /// <param name="fileId">文件Id</param>
        /// <param name="json">上传信息的JSON</param>
        /// <param name="url">上传地址</param>
        public void StartUpload(string fileName, string fileId, string json, string url)
        {
            this.fileName = fileName;
            this.fileId = fileId;
            // Returns at once; the result arrives only through UploadCompleted, raised on the
            // worker thread.
            Task.Factory.StartNew(() => Upload(json, url));
        }

        private void Upload(string json, string url)
        {
            // A missing file is reported before anything is opened, and no progress task is
            // started.
            if (!File.Exists(fileName))
            {
                OnUploadCompleted(UploadStatus.FileNotExists);
                return;
            }
            FileStream fsRead;
            try
            {
                // FileShare.Read lets others read, but the open fails if another handle already
                // has write access; that case is reported as Occupy with the exception text.
                fsRead = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(GetType(), "打开文件失败：" + ex);
                OnUploadCompleted(UploadStatus.Occupy, ex.ToString());
                return;
            }
            // Needed before progress starts and before ContentLength is computed.
            fileSize = fsRead.Length;
            if (UploadProgress != null)
            {
                // Progress is polled only if someone is subscribed at this moment.
                Task.Factory.StartNew(Progress);
            }

            string boundary = "----" + Guid.NewGuid().ToString("N");
            // Both name and filename get the bare file name, e.g. C:\docs\a.txt gives "a.txt"; the
            // JSON goes in as raw UTF-8 text.
            byte[] head = Encoding.UTF8.GetBytes(string.Format(
                "--{0}\r\nContent-Disposition: form-data; name=\"params\"\r\n\r\n{1}\r\n" +
                "--{0}\r\nContent-Disposition: form-data; name=\"{2}\"; filename=\"{2}\"\r\nContent-Type: application/octet-stream\r\n\r\n",
                boundary, json, Path.GetFileName(fileName)));
            // The leading CRLF ends the file bytes, and the trailing "--" closes the multipart
            // body.
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            try
            {
                // Disposes the file on every path, including the early return on cancel.
                using (fsRead)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "POST";
                    request.KeepAlive = false;
                    request.Proxy = null;
                    // Timeout covers getting the request stream and the response; ReadWriteTimeout
                    // applies to each stream read or write.
                    request.Timeout = 120 * 1000;
                    request.ReadWriteTimeout = 300 * 1000;
                    request.AllowWriteStreamBuffering = false;
                    request.ContentType = "multipart/form-data; boundary=" + boundary;
                    // With buffering off this must match the bytes written exactly, e.g. a
                    // 300-byte head, a 1,000,000-byte file and a 40-byte tail give 1,000,340.
                    request.ContentLength = head.Length + fileSize + tail.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(head, 0, head.Length);
                        byte[] bytes = new byte[1024 * 50];
                        int readSize;
                        while ((readSize = fsRead.Read(bytes, 0, bytes.Length)) > 0)
                        {
                            // Cancellation is only seen between chunks; aborting drops the
                            // connection, so the server gets an incomplete body.
                            if (IsCancelUpload)
                            {
                                request.Abort();
                                OnUploadCompleted(isOfflineCancel ? UploadStatus.CloseCancelUpload : UploadStatus.CancelUpload);
                                return;
                            }
                            stream.Write(bytes, 0, readSize);
                            uploadSize += readSize;
                        }
                        stream.Write(tail, 0, tail.Length);
                    }
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        OnUploadCompleted(UploadStatus.Success, HttpHelper.ReadStringResponse(response));
                    }
                }
            }
            catch (Exception ex)
            {
                // An abort makes pending writes or reads throw, so after a cancel the exception is
                // reported as a cancel, not logged as a failure.
                if (IsCancelUpload)
                {
                    OnUploadCompleted(isOfflineCancel ? UploadStatus.CloseCancelUpload : UploadStatus.CancelUpload);
                    return;
                }
                LogHelper.WriteLog(GetType(), "上传失败：" + url + "\r\n" + ex);
                OnUploadCompleted(UploadStatus.Fail, ex.ToString());
            }
        }

        private void Progress()
        {
            // Holds the previous tick's count, so the difference approximates bytes per second.
            long backUploadSize = 0;
            while (!isExit)
            {
                try
                {
                    // One snapshot keeps percent, speed and remaining time consistent within a
                    // tick.
                    long progressUploadSize = uploadSize;
                    UploadProgressEventArgs up = new UploadProgressEventArgs();
                    up.FileId = fileId;
                    up.FileSize = fileSize;
                    up.FileSizeStr = HttpHelper.GetByteSizeStr(fileSize);
                    up.UploadSize = progressUploadSize;
                    up.UploadSizeStr = HttpHelper.GetByteSizeStr(progressUploadSize);
                    // A zero-length file shows 100; e.g. 512,000 of 2,048,000 bytes gives 25.
                    up.UploadPercent = fileSize <= 0 ? 100 : (int)(progressUploadSize * 100 / fileSize);
                    up.UploadSpeed = string.Format("{0}/s", HttpHelper.GetByteSizeStr(progressUploadSize - backUploadSize));
                    long speedSize = progressUploadSize - backUploadSize;
                    long remainSize = fileSize - progressUploadSize;
                    // Remaining bytes divided by last second's bytes, e.g. 1,536,000 at 102,400/s
                    // gives 15 s; a stall shows 8,640,000 s (100 days).
                    long remainTime = remainSize <= 0 ? 0 : (speedSize == 0 ? 3600 * 24 * 100 : remainSize / speedSize);
                    up.RemainTimeStr = HttpHelper.GetTimeStr(TimeSpan.FromSeconds(remainTime));
                    backUploadSize = progressUploadSize;
                    if (UploadProgress != null)
                    {
                        UploadProgress(this, up);
                    }
                }
                catch (Exception ex) { }

                // The loop exits on the first tick after isExit is set.
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Only the first call does anything, so an abort that also throws cannot report twice.
        /// </summary>
        private void OnUploadCompleted(UploadStatus status, string hint = null)
        {
            if (isExit)
                return;
            isExit = true;
            if (UploadCompleted != null)
            {
                var e = new UploadCompletedEventArgs();
                e.Status = status;
                e.Hint = hint;
                e.FileId = fileId;
                e.FileName = fileName;
                e.FileSize = fileSize;
                UploadCompleted(this, e);
            }
        }
    }
}
