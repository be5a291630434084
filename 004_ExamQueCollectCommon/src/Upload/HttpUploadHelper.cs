/*
 * Uploads one local file to an HTTP endpoint as a streamed multipart/form-data POST and reports
 * progress and a single result through events. StartUpload checks the file and starts two
 * background tasks. Upload writes the body in chunks and records the bytes sent in uploadSize,
 * while Progress samples that field once a second to compute speed, percentage and remaining time.
 * Cancelling sets isCancelUpload, which the write loop checks before each chunk. Every outcome
 * passes through OnUploadCompleted. Its isExit flag lets only the first result raise
 * UploadCompleted and also stops the progress loop, so each instance serves one upload.
 */
using ExamQueCollect.Common.Common;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Model.Upload;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ExamQueCollect.Common.Upload
{
   


    public class HttpUploadHelper
    {
        /// <summary>
        /// Set by the first OnUploadCompleted call and never cleared; it suppresses any later
        /// completion event and tells the Progress loop to stop.
        /// </summary>
        private bool isExit=false;
        public delegate void UploadCompletedHandel(object sender, UploadCompletedEventArgs e);
        public delegate void UploadProgressHandel(object sender, UploadProgressEventArgs e);

        /// <summary>
        /// 上传成功时触发
        /// </summary>
        public event UploadCompletedHandel UploadCompleted;
        /// <summary>
        /// 上传进度改变时触发
        /// </summary>
        public event UploadProgressHandel UploadProgress;

        /// <summary>
        /// Bytes of file content written to the request so far; the Upload task writes it and the
        /// Progress task reads it.
        /// </summary>
        private long uploadSize = 0;
        private string fileName;
        private string fileId;
        private string url;
        private bool isCancelUpload;
        /// <summary>
        /// Caller-supplied object handed back unchanged in every progress and completion event.
        /// </summary>
        private object argment;
        private long fileLength;
        private string _companyCode;


        public HttpUploadHelper()
        {
            this.isCancelUpload = false;
        }


        public string FileId
        {
            get { return fileId; }
        }

         
        /// <summary>
        /// 取消上传，将结束进度线程并触发上传完成回调
        /// </summary>
        public void CancelUpload()
        {
            // The event is raised before the flag is set, so the Cancel status reported here is
            // the one delivered; the Cancel the write loop reports afterwards is dropped by
            // isExit.
            OnUploadCompleted(UploadStatus.Cancel);
            isCancelUpload = true;
        }

        /// <summary>
        /// 如果问题导致不能上传的取消
        /// </summary>
        public void CloseCancelUpload()
        {
            //创建一个取消的回调
            OnUploadCompleted(UploadStatus.CloseCancel);
            // The CloseCancel status wins in the same way, through isExit.
            isCancelUpload = true;
        }


        /// <summary>
        /// Stores the upload parameters in fields and returns at once, so the outcome arrives only
        /// through the events. A missing file reports FileNotFound, and an exception while
        /// inspecting the path reports UploadUrlError; neither case starts a task.
        /// </summary>
        public void StartUpload(string url, string fileId, string fileName,string companyCode, object param)
        {
            this.fileId = fileId;
            this.fileName = fileName;
            this.url = url;
            this._companyCode = companyCode;
            this.argment = param;
            FileInfo info = null;
            try
            {
                info = new FileInfo(fileName);
                if (!info.Exists)
                {
                    OnUploadCompleted(UploadStatus.FileNotFound);
                    return;
                }
            }
            catch (Exception ex)
            {
                OnUploadCompleted(UploadStatus.UploadUrlError, ex.ToString());
                return;
            }
            this.fileLength = info.Length;
            // The progress task starts only if UploadProgress already has a subscriber at this
            // point, so handlers must be attached before StartUpload is called.
            Task.Factory.StartNew(this.Upload);
            
            if (UploadProgress != null)
            {
                Task.Factory.StartNew(this.Progress, fileLength);
            }
        }

        
        private void Upload()
        {
            HttpWebRequest request = null;
            FileStream fileStream = null;
            try
            {
                try
                {
                    // FileShare.None keeps other processes from opening the file while it is being
                    // sent; if the file cannot be opened, OpenFileError is reported.
                    fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(fileName, ex);
                    OnUploadCompleted(UploadStatus.OpenFileError);
                    return;
                }

                // The boundary is the current tick count in hexadecimal, so uploads started at
                // different instants get different boundaries.
                string boundary = DateTime.Now.Ticks.ToString("x");
                string fileNameTemp = Path.GetFileName(fileName);

                // The body is written in this order: this opening boundary, the part headers in
                // sb1, the raw file bytes, then the closing boundary in footTemplate.
                string fileTemplate = "\r\n--" + boundary + "\r\n";
                StringBuilder sb1 = new StringBuilder();
                sb1.Append("Content-Disposition: form-data;name=\"file\";");
                sb1.AppendFormat("filename=\"{0}\"", fileNameTemp);
                // companyCode is written as an extra parameter inside the same Content-Disposition
                // header, not as a separate form field.
                sb1.AppendFormat(";companyCode=\"{0}\"", _companyCode);
                sb1.Append("\r\n");
                sb1.Append("Content-Type: application/octet-stream");
                sb1.Append("\r\n");
                sb1.Append("\r\n");
                string footTemplate = "\r\n--" + boundary + "--\r\n";
                byte[] firstHeadBytes = Encoding.UTF8.GetBytes(fileTemplate);
                byte[] footContentBytes = Encoding.UTF8.GetBytes(footTemplate);
                byte[] secondHeadBytes = Encoding.UTF8.GetBytes(sb1.ToString());

                // ContentLength must equal the exact number of bytes written, because write
                // buffering is turned off below. For example, a 16-character boundary makes the
                // opening part 22 bytes and the footer 24 bytes, so 120 bytes of headers and a
                // 1,000-byte file give 1,166.
                long streamLength = firstHeadBytes.Length + secondHeadBytes.Length + fileLength + footContentBytes.Length;


                GC.Collect();
                GC.SuppressFinalize(this);
                GC.Collect();

                request = WebRequest.Create(url) as HttpWebRequest;
                #region 参数配置
                request.Method = "POST";
                // With buffering off, the body goes straight to the connection as it is written,
                // so uploadSize counts bytes handed to the connection rather than to a memory
                // buffer.
                request.AllowWriteStreamBuffering = false;
                request.ContentType = "multipart/form-data;charset=utf-8; boundary=" + boundary;
                request.Headers.Add("Accept-Language", "zh-CN");
                request.ContentLength = streamLength;
                request.Proxy = null;
                request.Timeout = 1000 * 60 * 5; // 5分钟
                //最大链接数
                ServicePointManager.DefaultConnectionLimit=512;
                request.UseDefaultCredentials = false;
                request.KeepAlive = false;
                #endregion
                bool isSuccessed = false;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(firstHeadBytes, 0, firstHeadBytes.Length);
                    requestStream.Write(secondHeadBytes, 0, secondHeadBytes.Length);
                    bool isCanceled = false;
                    using (fileStream)
                    using (var fileReader = new BinaryReader(fileStream))
                    {
                        // The file is read and written in 50 KB (51,200-byte) chunks.
                        int buffer = 1024 * 50;
                        byte[] bytes = new byte[buffer];
                        long read = 0;
                        int readLength = 0;
                        while ((readLength = fileReader.Read(bytes, 0, buffer)) > 0)
                        {
                            // The cancel flag is checked after a chunk is read but before it is
                            // written, so a cancelled upload discards the chunk that is already in
                            // the buffer.
                            if (isCancelUpload)
                            {
                                isCanceled = true;
                                break;
                            }
                            requestStream.Write(bytes, 0, readLength);
                            read += readLength;
                            // Published after each chunk so the Progress task can sample it.
                            uploadSize = read;
                            Thread.Sleep(1);
                        }
                    }
                    // On cancel, the closing boundary is not written and no response is requested,
                    // because isSuccessed stays false.
                    if (isCanceled)
                    {
                        OnUploadCompleted(UploadStatus.Cancel);
                    }
                    else
                    {
                        //写入描述信息
                        requestStream.Write(footContentBytes, 0, footContentBytes.Length);
                        isSuccessed = true;
                    }
                }
                //获取相应

                 if (isSuccessed)
                 {
                     // The reply is read only after the whole body, including the closing
                     // boundary, has been written; its text becomes the Hint of the Success event.
                     using (var response = request.GetResponse())
                     {
                         string result = ReadStringResponse(response);
                         LogHelper.Info("文件上传结果：" + result);
                         OnUploadCompleted(UploadStatus.Success, result, fileLength);
                     }

                 }
            }
            catch (Exception ex)
            {
             
                LogHelper.ErrorFormat("上传文件中出现问题。\r\n文件名：{0}\r\n错误：{1}", fileName, ex);
                // The file stream may still be open if the failure happened before or inside the
                // using block that owns it, so it is disposed here.
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }
                OnUploadCompleted(UploadStatus.Exception, ex.ToString());
            }
        }


        /// <summary>
        /// Picks the decoder from the Content-Encoding header: a value containing gzip is
        /// decompressed with GZipStream, one containing deflate with DeflateStream, and anything
        /// else is read as UTF-8 text. The response is closed before the text is returned.
        /// </summary>
        private static string ReadStringResponse(WebResponse response)
        {
            string result = "";
            HttpWebResponse httpRes = (HttpWebResponse)response;
            var conEncoding = httpRes.ContentEncoding.ToLower();
            if (conEncoding.Contains("gzip"))
            {
                using (var decompressedStream = new GZipStream(httpRes.GetResponseStream(), CompressionMode.Decompress))
                using (var sr = new StreamReader(decompressedStream))
                {
                    result = sr.ReadToEnd();
                }
            }
            else if (conEncoding.Contains("deflate"))
            {
                using (var decompressedStream = new DeflateStream(response.GetResponseStream(), CompressionMode.Decompress))
                using (var sr = new StreamReader(decompressedStream, Encoding.UTF8))
                {
                    result = sr.ReadToEnd();
                }
            }
            else
            {
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                result = sr.ReadToEnd();
                sr.Close();
            }
            response.Close();
            return result;
        }

        /// <summary>
        /// 上传进度线程
        /// </summary>
        /// <param name="obj">文件总大小</param>
        private void Progress(object obj)
        {
            // obj is the file length that StartUpload passes as the task state.
            var fileSize = Convert.ToInt64(obj);
            var args = new UploadProgressEventArgs();
            args.FileSize = fileSize;
            args.FileSizeStr = CommonHelper.GetFileSizeStr(fileSize);
            // prevSize holds uploadSize from the previous tick, so currSize minus prevSize is the
            // number of bytes sent in roughly the last second.
            long prevSize = 0;
            long spped = 0;
            long currSize = 0;
            var sw = new Stopwatch();
            sw.Restart();
            while (true)
            {
                if (isExit)
                {
                    return;
                }
                // The shared counter is read once per tick so that every figure in this event uses
                // the same value.
                currSize = uploadSize;
                args.UploadSize = currSize;
                args.UploadSizeStr = CommonHelper.GetFileSizeStr(currSize);
                args.Argment = argment;
                spped = currSize - prevSize;
                prevSize = currSize;
                args.UploadSpeed = string.Format("{0}/s", CommonHelper.GetFileSizeStr(spped));
                var uploadtime = sw.Elapsed;
                args.UploadTime = Convert.ToInt64(uploadtime.TotalSeconds);
                args.UploadTimeStr = CommonHelper.GetTimeStr(uploadtime);
                var rimain = fileSize - currSize;
                // A zero-length file also takes this branch, so the percentage below never divides
                // by zero.
                if (rimain <= 0)
                {
                    args.RemainTime = 0;
                    args.TotalTime = args.UploadTime;
                    args.UploadPercent = 100;
                }
                else
                {
                    long caltime;
                    if (spped == 0)
                    {
                        // When no bytes were sent in the last second, the remaining time is shown
                        // as 100 days, which is 8,640,000 seconds.
                        caltime = 100L * 24 * 60 * 60;
                        args.RemainTime = caltime;
                        args.TotalTime = caltime + args.UploadTime;
                    }
                    else
                    {
                        // Example: fileSize 1,000,000, currSize 400,000 and prevSize 300,000 give
                        // a speed of 100,000 bytes per tick and 600,000 bytes left. That is a
                        // remaining time of 6 seconds and 40 percent done.
                        caltime = rimain / spped;
                        args.RemainTime = caltime;
                        args.TotalTime = caltime + args.UploadTime;
                    }
                    args.UploadPercent = (int)(currSize * 100 / fileSize);
                }
                args.RemainTimeStr = CommonHelper.GetTimeStr(TimeSpan.FromSeconds(args.RemainTime));
                args.TotalTimeStr = CommonHelper.GetTimeStr(TimeSpan.FromSeconds(args.TotalTime));
                if (UploadProgress != null)
                {
                    args.FileId = fileId;
                    UploadProgress(this, args);
                }
                // The loop ends after it reports completion once, or earlier at the top of the
                // loop once any completion has set isExit.
                if (rimain <= 0)
                {
                    return;
                }
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Raises UploadCompleted at most once per instance. FileSize in the event comes from the
        /// fileLength field recorded by StartUpload, which stays 0 if the file check failed.
        /// </summary>
        private void OnUploadCompleted(UploadStatus status, string hint = null, long fileSize=0)
        {
            if (isExit) return;
            isExit = true;
            if (UploadCompleted != null)
            {
                var args = new UploadCompletedEventArgs();
                args.Status = status;
                args.Hint = hint;
                args.FileSize = fileLength;
                args.FileId = fileId;
                args.FileName = fileName;
                args.Argment = argment;
                UploadCompleted(this, args);
            }
        }
    }
}
