/*
 * Downloads one URL to a local file on a background task and reports the outcome through two
 * events. StartDownload stores the target, size hint, path and id in fields, then starts
 * Download2, which streams the response body to disk in 50 KB chunks. If a progress handler is
 * subscribed, a second task runs Progress, which samples the shared downloadSize counter once a
 * second. Every exit path, including cancellation through IsCancelDownload and ErrorDownload, goes
 * through OnDownloadCompleted, whose isExit flag makes the first reported status final and also
 * stops the progress loop; an instance therefore serves a single download.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace WelriLix.Common.Http
{
    public class HttpDownloadHelper
    {
        /// <summary>
        /// 下载完成回调
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DownloadCompletedEventArgs"/> instance containing the event data.</param>
        public delegate void DownloadCompletedHandel(object sender, DownloadCompletedEventArgs e);

        /// <summary>
        /// 下载进度回调
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DownloadProgressEventArgs"/> instance containing the event data.</param>
        public delegate void DownloadProgressHandel(object sender, DownloadProgressEventArgs e);

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpDownloadHelper"/> class.
        /// </summary>
        public HttpDownloadHelper()
        {
            // Assigning false through the setter raises no event; only a true value reports
            // completion.
            IsCancelDownload = false;
        }

        /// <summary>
        /// 下载完成事件
        /// </summary>
        public event DownloadCompletedHandel DownloadCompleted;

        /// <summary>
        /// 下载进度
        /// </summary>
        public event DownloadProgressHandel DownloadProgress;

        /// <summary>
        /// 文件名
        /// </summary>
        private string fileName;

        /// <summary>
        /// 文件大小
        /// </summary>
        private long fileSize;

        /// <summary>
        /// 下载目标地址
        /// </summary>
        private string url;

        /// <summary>
        /// 文件Id
        /// </summary>
        private string fileId;

        /// <summary>
        /// 返回头部
        /// </summary>
        private Dictionary<string, string> dictHeader;

        /// <summary>
        /// 是否已取消
        /// </summary>
        private bool isCancelDownload;

        /// <summary>
        /// 是否退出线程
        /// </summary>
        private bool isExit;

        /// <summary>
        /// 已下载的字节数量
        /// </summary>
        private long downloadSize;

        /// <summary>
        /// 下载中断
        /// </summary>
        public bool IsCancelDownload
        {
            // Setting true reports CancelDownload at once on the caller's thread, before the
            // download loop notices the flag; the loop then stops at its next chunk boundary and
            // deletes the partial file. Because OnDownloadCompleted fires only once, cancelling
            // after the download has already finished raises nothing, and the first reported
            // status stands.
            set
            {
                isCancelDownload = value;
                if (value == true)
                {
                    OnDownloadCompleted(DownloadStatus.CancelDownload);
                }
            }
            get { return isCancelDownload; }
        }

        /// <summary>
        /// 下载失败
        /// </summary>
        public void ErrorDownload()
        {
            // Writes the backing field rather than the property, so the setter's CancelDownload
            // report is skipped and Fail is reported instead. The download loop still sees the
            // flag through the getter, stops and deletes the partial file. If a status was already
            // reported, only the flag changes.
            isCancelDownload = true;
            OnDownloadCompleted(DownloadStatus.Fail);
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        /// <param name="fileSize">The size of the file.</param>
        /// <param name="fileName">The local file path.</param>
        /// <param name="url">The url.</param>
        public void StartDownload(long fileSize, string fileName, string url, string fileId = null)
        {
            // fileSize is only a hint used until the response arrives, because Download2 replaces
            // it with Content-Length when the server sends one. isExit and downloadSize are never
            // reset here, so a second call on the same instance adds to the earlier byte count and
            // raises no completion event.
            this.fileName = fileName;
            this.fileSize = fileSize;
            this.url = url;
            this.fileId = fileId;

            // Returns immediately. Results arrive through DownloadCompleted, raised on the
            // download task's thread, or on whichever thread cancels or calls ErrorDownload.
            Task.Factory.StartNew(Download2);
        }

        /// <summary>
        /// Reads the body until the stream ends rather than counting to fileSize, so responses
        /// without Content-Length work too. Success needs at least one byte and, when
        /// Content-Length was sent, exactly that many bytes.
        /// </summary>
        private void Download2()
        {
            // Chunk size is 51,200 bytes (1024 * 50). A read may return fewer, and only the
            // returned count is written.
            long readSize = 1024 * 50;
            // The progress task starts only if a handler is already attached when the download
            // begins; a handler added later never starts one.
            if (DownloadProgress != null)
            {
                Task.Factory.StartNew(Progress);
            }

            FileStream fsWrite = null;
            System.IO.Stream stream = null;
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            try
            {
                // 设置最大连接数
                ServicePointManager.DefaultConnectionLimit = 512;
                // The connection limit set just before this is process-wide and affects every
                // later HTTP connection in the application. Timeout bounds GetResponse and
                // ReadWriteTimeout bounds each read from the response stream; exceeding either
                // throws WebException, which is handled below.
                request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.KeepAlive = false;
                // A null proxy makes the request connect directly, ignoring any system proxy
                // configuration.
                request.Proxy = null;
                //设置连接超时为2分钟
                request.Timeout = 120 * 1000;
                //设置读写超时为5分钟
                request.ReadWriteTimeout = 300 * 1000;
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; Win64; x64; rv:67.0) Gecko/20100101 Firefox/67.0";
                // GetResponse throws WebException for error statuses such as 404 or 500, so those
                // reach the WebException handler. This check only catches other non-200 results
                // such as 204 or 206.
                response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    OnDownloadCompleted(DownloadStatus.Fail);
                    return;
                }
                if (response.ContentType.ToLower().StartsWith("text"))
                {
                    stream = response.GetResponseStream();
                    var sr = new StreamReader(stream, Encoding.UTF8);
                    var responseResult = sr.ReadToEnd();
                    sr.Close();
                    LogHelper.WriteLog(GetType(), "下载文件失败，返回结果：" + responseResult + "链接：" + url);
                    OnDownloadCompleted(DownloadStatus.Fail, responseResult);
                    return;
                }

                // Copies each header name to its value; WebHeaderCollection.Get(i) joins repeated
                // headers into one comma-separated value. The dictionary goes to
                // DownloadCompleted, so it stays null when the download fails before this point.
                if (response.Headers != null)
                {
                    dictHeader = new Dictionary<string, string>();
                    for (var i = 0; i < response.Headers.Keys.Count; i++)
                    {
                        dictHeader[response.Headers.Keys[i]] = response.Headers.Get(i);
                    }
                }

                var contentLength = response.ContentLength;
                // ContentLength is -1 when no Content-Length header was sent, and then the
                // caller's size is kept for progress reporting. Example: the caller passes 0 and
                // the server sends 120000, so fileSize becomes 120000.
                if (contentLength != -1)
                {
                    fileSize = contentLength;
                }

                stream = response.GetResponseStream();
                int actualReadSize = (int)readSize;
                byte[] bytes;
                while (true)
                {
                    // Checked once per chunk, so cancellation takes effect between reads; a read
                    // blocked on the network delays it until data arrives or ReadWriteTimeout
                    // expires. The file is disposed before deletion because it was opened with
                    // FileShare.None. Deletion errors are swallowed, and the completion event was
                    // already raised by the setter or by ErrorDownload.
                    if (IsCancelDownload == true)
                    {
                        try
                        {
                            if (fsWrite != null)
                            {
                                fsWrite.Dispose();
                                File.Delete(fileName);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        return;
                    }
                    // A fresh buffer is allocated for every chunk.
                    bytes = new byte[readSize];
                    // Read returns 0 only at end of stream; any positive count up to 51,200 is
                    // possible.
                    actualReadSize = stream.Read(bytes, 0, (int)readSize);
                    // At end of body the file is closed before the size checks, so it is complete
                    // on disk when DownloadCompleted fires.
                    if (actualReadSize <= 0)
                    {
                        if (fsWrite != null)
                            fsWrite.Dispose();
                        // Example: with Content-Length 120000, reads of 51200, 51200 and 17600
                        // give downloadSize 120000 and Success. If the connection ends cleanly
                        // after 102400 bytes, the mismatch reports Fail and the partial file stays
                        // on disk. Without Content-Length, any nonzero total counts as Success.
                        if (downloadSize <= 0)
                        {
                            LogHelper.WriteLog("文件下载失败，下载字节数为0，url：\r\n" + url);
                            OnDownloadCompleted(DownloadStatus.Fail);
                        }
                        else if (contentLength != -1 && downloadSize != contentLength)
                        {
                            LogHelper.WriteLog(GetType(), "下载失败，downloadSize=" + downloadSize + ",fileSize=" + contentLength + ",url=" + url);
                            OnDownloadCompleted(DownloadStatus.Fail);
                        }
                        else
                        {
                            OnDownloadCompleted(DownloadStatus.Success);//下载完成
                        }
                        return;
                    }

                    // downloadSize is the counter that Progress reads from its own thread; it is
                    // updated before the bytes are written.
                    downloadSize += actualReadSize;
                    //当读取到的实际文件数据流与需要读取的文件数据流不符时，以实际读取到的文件数据为准
                    byte[] downloadBytes = new byte[actualReadSize];
                    // Copies exactly the bytes read into a right-sized array.
                    Array.Copy(bytes, 0, downloadBytes, 0, actualReadSize);

                    //写 文件
                    if (fsWrite == null)//第一次 打开文件
                    {
                        // The file is opened lazily on the first non-empty chunk, so an empty
                        // response never creates or truncates it. FileMode.Create overwrites an
                        // existing file, and FileShare.None keeps other handles off it until
                        // disposal.
                        try
                        {
                            fsWrite = new FileStream(fileName, FileMode.Create, FileAccess.Write,
                                FileShare.None);
                        }
                        catch (Exception ex)
                        {
                            OnDownloadCompleted(DownloadStatus.CreateFail, ex.ToString());
                            LogHelper.WriteLog(GetType(), "创建文件失败：" + ex.ToString());
                            return;
                        }
                    }

                    fsWrite.Write(downloadBytes, 0, actualReadSize);
                    // Flushing after each chunk moves the data from the stream's buffer into the
                    // file as it arrives.
                    fsWrite.Flush();

                    // Sleep(1) yields the thread briefly between chunks.
                    System.Threading.Thread.Sleep(1);
                }
            }
            catch (WebException w)
            {
                // The completion event is raised before logging. When the server answered with an
                // error status, w.Response holds that response and its numeric code is logged;
                // timeouts and connection failures carry no response.
                OnDownloadCompleted(DownloadStatus.Fail, w.ToString());
                var httpRespnse = (HttpWebResponse)w.Response;
                if (httpRespnse != null)
                {
                    LogHelper.WriteLog(GetType(), "下载失败，错误码：" + ((int)httpRespnse.StatusCode) + w.ToString());
                }
                else
                {
                    LogHelper.WriteLog(GetType(), "下载失败：" + w.ToString());
                }
                return;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a disk write error, lands here, and the URL is logged
                // with the byte count and size at that moment.
                LogHelper.SaveLogInfo(GetType(), "#文件下载发生异常214# url=" + url + " ,downloadSize=" + downloadSize + ",fileSize=" + fileSize);
                OnDownloadCompleted(DownloadStatus.Fail, ex.ToString());
                LogHelper.WriteLog(GetType(), "下载失败220：" + ex.ToString());
                return;
            }
            finally
            {
                // Runs on every exit, including the early returns, and releases the file, the
                // stream and the response. Disposing the file again after the end-of-stream or
                // cancel branch has no further effect. Errors during cleanup are swallowed so they
                // cannot replace the reported status.
                try
                {
                    if (fsWrite != null)
                    {
                        fsWrite.Dispose();
                        fsWrite = null;
                    }
                    if (stream != null)
                    {
                        stream.Dispose();
                        stream = null;
                    }
                    if (response != null)
                    {
                        response.Close();
                    }
                    if (request != null)
                    {
                        request = null;
                    }
                }
                catch (Exception _ex) { }
            }

        }

        /// <summary>
        /// 下载
        /// </summary>
        private void Download1()
        {
            // 分块读取: 防止连接自动断开
            long readSize = 1024 * 50;
            // Download1 reads exactly fileSize bytes instead of reading to end of stream: each
            // read asks for at most the remaining count, and the loop ends when that reaches zero.
            // A stream that ends early reports Fail, and a cancel returns without removing what
            // was written.
            byte[] bytes;
            // tempdownloadSize counts the same bytes as downloadSize, but only within this call.
            long tempdownloadSize = 0;

            if (DownloadProgress != null)
            {
                Task.Factory.StartNew(Progress);
            }

            FileStream fsWrite = null;
            System.IO.Stream stream = null;
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            try
            {
                // 设置最大连接数
                ServicePointManager.DefaultConnectionLimit = 512;
                request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.KeepAlive = false;
                request.Proxy = null;
                //设置连接超时为2分钟
                request.Timeout = 120 * 1000;
                //设置读写超时为5分钟
                request.ReadWriteTimeout = 300 * 1000;
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; Win64; x64; rv:67.0) Gecko/20100101 Firefox/67.0";
                response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    OnDownloadCompleted(DownloadStatus.Fail);
                    return;
                }
                // Fail is reported before the body is read and carries no hint; the body goes only
                // to the log.
                if (response.ContentType.ToLower().StartsWith("text"))
                {
                    OnDownloadCompleted(DownloadStatus.Fail);
                    stream = response.GetResponseStream();
                    var sr = new StreamReader(stream, Encoding.UTF8);
                    var responseResult = sr.ReadToEnd();
                    sr.Close();
                    LogHelper.WriteLog(GetType(), "下载文件失败，返回结果：" + responseResult + "链接：" + url);

                    return;
                }

                if (response.Headers != null)
                {
                    dictHeader = new Dictionary<string, string>();
                    for (var i = 0; i < response.Headers.Keys.Count; i++)
                    {
                        dictHeader[response.Headers.Keys[i]] = response.Headers.Get(i);
                    }
                }

                var contentLength = response.ContentLength;
                if (contentLength != -1)
                {
                    fileSize = contentLength;
                }

                // Snapshot of the expected size that bounds every read below: the Content-Length
                // when sent, otherwise the caller's value.
                long fileSize2 = fileSize;

                // Example: fileSize2 20000 shrinks the first read to 20000 bytes. fileSize2 0
                // makes readSize 0, so the loop never runs, nothing is written, and the final
                // check reports Success without creating a file.
                if (fileSize2 < readSize)
                    readSize = fileSize2;

                stream = response.GetResponseStream();
                int actualReadSize = 0;//实际读取到的文件数据流大小

                while (readSize > 0)
                {
                    // Returns through finally, which closes the partial file but leaves it on
                    // disk; the status was already reported by whoever set the flag.
                    if (this.IsCancelDownload == true)
                    {
                        return;
                    }
                    try
                    {
                        bytes = new byte[readSize];
                        actualReadSize = stream.Read(bytes, 0, (int)readSize);
                        // Zero before the expected total means the connection ended early.
                        if (actualReadSize <= 0)
                        {
                            OnDownloadCompleted(DownloadStatus.Fail);
                            return;
                        }
                        //当读取到的实际文件数据流与需要读取的文件数据流不符时，以实际读取到的文件数据为准
                        byte[] downloadBytes = new byte[actualReadSize];
                        Array.Copy(bytes, 0, downloadBytes, 0, actualReadSize);

                        //写 文件
                        if (fsWrite == null)//第一次 打开文件
                        {
                            // The same lazy open as in Download2: FileMode.Create overwrites any
                            // existing file on the first chunk.
                            try
                            {
                                fsWrite = new FileStream(fileName, FileMode.Create, FileAccess.Write,
                                    FileShare.None);
                            }
                            catch (Exception ex)
                            {
                                OnDownloadCompleted(DownloadStatus.CreateFail, ex.ToString());
                                LogHelper.WriteLog(GetType(), "创建文件失败：" + ex.ToString());
                                return;
                            }
                        }

                        fsWrite.Write(downloadBytes, 0, actualReadSize);

                        System.Threading.Thread.Sleep(1);
                    }
                    catch (Exception ex)
                    {
                        // Errors from reading or writing a chunk are reported here under their own
                        // log tag, so they never reach the outer handler.
                        LogHelper.SaveLogInfo(GetType(), "#文件下载发生异常197# url=" + url);
                        OnDownloadCompleted(DownloadStatus.Fail, ex.ToString());
                        LogHelper.WriteLog(GetType(), "下载失败203：" + ex.ToString());
                        return;
                    }

                    downloadSize += actualReadSize;
                    tempdownloadSize += actualReadSize;
                    // Example with fileSize2 120000: after 51200 bytes, 68800 remain and the next
                    // read asks for 51200; after 102400, readSize becomes 17600; after 120000,
                    // readSize is 0 and the loop ends.
                    if (fileSize2 > downloadSize)
                        readSize = fileSize2 - downloadSize > readSize ? readSize : fileSize2 - downloadSize;
                    else
                        readSize = 0;
                }
            }
            catch (WebException w)
            {
                OnDownloadCompleted(DownloadStatus.Fail, w.ToString());
                var httpRespnse = (HttpWebResponse)w.Response;
                if (httpRespnse != null)
                {
                    LogHelper.WriteLog(GetType(), "下载失败，错误码：" + ((int)httpRespnse.StatusCode) + w.ToString());
                }
                else
                {
                    LogHelper.WriteLog(GetType(), "下载失败：" + w.ToString());
                }
                return;
            }
            catch (Exception ex)
            {
                LogHelper.SaveLogInfo(GetType(), "#文件下载发生异常214# url=" + url + " ,downloadSize=" + downloadSize + ",fileSize=" + fileSize);
                OnDownloadCompleted(DownloadStatus.Fail, ex.ToString());
                LogHelper.WriteLog(GetType(), "下载失败220：" + ex.ToString());
                return;
            }
            finally
            {
                try
                {
                    if (fsWrite != null)
                    {
                        fsWrite.Dispose();
                        fsWrite = null;
                    }
                    if (stream != null)
                    {
                        stream.Dispose();
                        stream = null;
                    }
                    if (response != null)
                    {
                        response.Close();
                    }
                    if (request != null)
                    {
                        request = null;
                    }
                }
                catch (Exception _ex) { }
            }


            // Reached only when the loop ran to completion, because every other path has already
            // reported a status and returned.
            if (downloadSize != fileSize)
            {
                OnDownloadCompleted(DownloadStatus.Fail);
                return;
            }
            OnDownloadCompleted(DownloadStatus.Success);//下载完成
        }

        /// <summary>
        /// 附属线程 下载进度
        /// </summary>
        private void Progress()
        {
            // Runs on its own task once a second until isExit is set, building a snapshot from the
            // shared fileSize and downloadSize fields. backDownloadSize holds the count from the
            // previous tick, so speed is the number of bytes gained over about one second.
            long backDownloadSize = 0;//存储上次的已下载量
            long speedSize;//每秒的下载值

            long progressDownloadSize;
            Stopwatch stopwatch = new Stopwatch();
            // Elapsed time is measured from the start of this task, which is just before the
            // request is sent.
            stopwatch.Restart();

            while (true)
            {
                // isExit is set by OnDownloadCompleted. Because it is checked only before each
                // tick, at most one progress event can follow the completion event.
                if (isExit)
                {
                    break;
                }

                try
                {
                    DownloadProgressEventArgs dp = new DownloadProgressEventArgs();

                    dp.FileSize = fileSize;
                    dp.FileSizeStr = HttpHelper.GetByteSizeStr(fileSize);

                    // Read once into a local, so every field of this snapshot uses the same count
                    // while the download thread keeps adding to it.
                    progressDownloadSize = downloadSize;
                    dp.DownloadSize = progressDownloadSize;
                    dp.DownloadSizeStr = HttpHelper.GetByteSizeStr(progressDownloadSize);

                    // Example: 200000 bytes at the previous tick and 300000 now gives a speed of
                    // 100000, formatted as a per-second string.
                    speedSize = progressDownloadSize - backDownloadSize;
                    backDownloadSize = progressDownloadSize;

                    dp.DownloadSpeed = string.Format("{0}/s", HttpHelper.GetByteSizeStr(speedSize));

                    var downloadTimeSpan = stopwatch.Elapsed;
                    // Whole seconds since the progress task started; Convert.ToInt64 rounds rather
                    // than truncates.
                    dp.DownloadTime = Convert.ToInt64(downloadTimeSpan.TotalSeconds);
                    dp.DownloadTimeStr = HttpHelper.GetTimeStr(downloadTimeSpan);

                    long remainSize = fileSize - progressDownloadSize;
                    // Covers a finished download and a zero size: with fileSize 0, remainSize is
                    // never positive, so the percent shows 100 from the start. This branch also
                    // guards the division below, which runs only when fileSize exceeds the
                    // downloaded count and is therefore positive.
                    if (remainSize <= 0)
                    {
                        dp.DownloadPercent = 100;

                        dp.RemainTime = 0;

                        dp.TotalTime = dp.DownloadTime;
                    }
                    else
                    {
                        // Example: 300000 of 1000000 bytes gives 30. Integer arithmetic truncates,
                        // so 999999 of 1000000 shows 99.
                        dp.DownloadPercent =
                            (int)(progressDownloadSize * 100 / fileSize);
                        if (speedSize == 0)
                        {
                            // With no bytes in the last second, the remaining time is set to
                            // 8,640,000 seconds (100 days).
                            long remainTime = 3600 * 24 * 100;
                            dp.RemainTime = remainTime;
                            dp.TotalTime = remainTime + dp.DownloadTime;
                        }
                        else
                        {
                            // Example: 700000 bytes remaining at 100000 bytes per second gives 7
                            // seconds, and TotalTime adds the elapsed seconds.
                            long remainTime = remainSize / speedSize;
                            dp.RemainTime = remainTime;
                            dp.TotalTime = remainTime + dp.DownloadTime;
                        }
                    }

                    dp.RemainTimeStr = HttpHelper.GetTimeStr(TimeSpan.FromSeconds(dp.RemainTime));
                    dp.TotalTimeStr = HttpHelper.GetTimeStr(TimeSpan.FromSeconds(dp.TotalTime));

                    // The handler is read again on each tick, so handlers attached after the start
                    // receive events while this loop runs. Exceptions thrown by handlers are
                    // swallowed by the surrounding catch.
                    if (DownloadProgress != null)
                    {
                        dp.FileId = fileId;
                        DownloadProgress(this, dp);
                    }
                }
                catch (Exception ex) { }


                // One snapshot per second; the speed figure depends on this interval.
                System.Threading.Thread.Sleep(1000);
            }


        }

        /// <summary>
        /// Raises DownloadCompleted at most once per instance: the first caller sets isExit, which
        /// also ends the progress loop, and later calls return silently. It runs on the calling
        /// thread, which is the download task for normal outcomes.
        /// </summary>
        private void OnDownloadCompleted(DownloadStatus status, string hint = null)
        {
            if (isExit == true)
                return;
            isExit = true;
            // isExit is set even when no handler is subscribed, so the progress loop stops
            // regardless.
            if (DownloadCompleted != null)
            {
                var e = new DownloadCompletedEventArgs();
                e.Status = status;
                e.Hint = hint;
                // DictHeader is null if the failure came before the headers were copied. FileSize
                // is the Content-Length when the server sent one, otherwise the caller's value.
                // Hint carries the server text or the exception text when there is one.
                e.DictHeader = dictHeader;
                e.FileName = fileName;
                e.FileSize = fileSize;
                e.FileId = fileId;
                this.DownloadCompleted(this, e);
            }
        }
    }

    /// <summary>
    /// 下载点事件参数
    /// </summary>
    public class DownloadCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 文件的ID
        /// </summary>
        public string FileId { get; set; }

        /// <summary>
        /// 下载完成状态
        /// </summary>
        public DownloadStatus Status { get; set; }

        /// <summary>
        /// 提示
        /// </summary>
        public string Hint { get; set; }

        /// <summary>
        /// 下载后的文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 下载后的返回头部
        /// </summary>
        public Dictionary<string, string> DictHeader { get; set; }


    }

    /// <summary>
    /// 下载进度事件参数
    /// </summary>
    public class DownloadProgressEventArgs : EventArgs
    {
        /// <summary>
        /// 文件的ID
        /// </summary>
        public string FileId { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 字符串表示: 文件大小
        /// </summary>
        public string FileSizeStr { get; set; }

        /// <summary>
        /// 已下载的大小
        /// </summary>
        public long DownloadSize { get; set; }

        /// <summary>
        /// 字符串表示: 已下载的大小
        /// </summary>
        public string DownloadSizeStr { get; set; }

        /// <summary>
        /// 下载进度 (0-100)
        /// </summary>
        public int DownloadPercent { get; set; }

        /// <summary>
        /// 下载速度 (每秒)
        /// </summary>
        public string DownloadSpeed { get; set; }

        /// <summary>
        /// 已下载时间 (秒)
        /// </summary>
        public long DownloadTime { get; set; }

        /// <summary>
        /// 字符串表示: 已下载时间
        /// </summary>
        public string DownloadTimeStr { get; set; }

        /// <summary>
        /// 预计总时间 (秒)
        /// </summary>
        public long TotalTime { get; set; }

        /// <summary>
        /// 字符串表示: 预计总时间
        /// </summary>
        public string TotalTimeStr { get; set; }

        /// <summary>
        /// 剩余时间 (秒)
        /// </summary>
        public long RemainTime { get; set; }

        /// <summary>
        /// 字符串表示: 剩余时间
        /// </summary>
        public string RemainTimeStr { get; set; }
    }
}
