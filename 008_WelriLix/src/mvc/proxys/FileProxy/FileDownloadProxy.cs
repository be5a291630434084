/*
 * Queues file downloads and tracks each file's download state by file ID. The public DownloadFile
 * marks a file Waiting and hands it to the QueueProxy worker, which calls back into QueueOpreate.
 * The private DownloadFile then starts an HttpDownloadHelper, and DownloadOnDownloadCompleted
 * frees the queue slot, records successful downloads in the file database and raises the status
 * events. dictDownloadArgs caches one DownloadArg per file ID that all callers share, and
 * lstFileName holds the target paths of queued or running downloads so GetFileName does not hand
 * out the same path twice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using WelriLix.Common.Http;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;

namespace WelriLix.mvc.proxys.FileProxy
{
    /// <summary>
    /// The constructor is private and callers go through Instance, so every caller shares the same
    /// status cache and queue.
    /// </summary>
    public class FileDownloadProxy : QueueProxy
    {
        private static FileDownloadProxy instance;
        public static FileDownloadProxy Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FileDownloadProxy();
                }

                return FileDownloadProxy.instance;
            }
        }

        public event HttpDownloadHelper.DownloadProgressHandel DownloadProgress;
        public event HttpDownloadHelper.DownloadCompletedHandel DownloadCompleted;
        public delegate void FileDeleteHandel(object sender, string fileId);
        public event FileDeleteHandel FileDelete;
        public delegate void FileDownloadStatusChangedHandel(object sender, DownloadArg arg);
        public event FileDownloadStatusChangedHandel FileDownloadStatusChanged;
        /// <summary>
        /// Guards the cache lookup in GetFileDownloadStatus and the status writes to Waiting,
        /// Downloading and the final result.
        /// </summary>
        private object downloadLock = new object();
        /// <summary>
        /// Target paths of downloads queued and not yet completed or cancelled; GetFileName treats
        /// them as taken.
        /// </summary>
        private List<string> lstFileName = new List<string>();
        private Dictionary<string, DownloadArg> dictDownloadArgs;
        private FileDownloadProxy()
        {
            Init();
        }

        private void Init()
        {
            dictDownloadArgs = new Dictionary<string, DownloadArg>();
        }

        private string downloadDir;
        private string defaultDownloadDir;
        public string DefaultDownloadDir
        {
            get
            {
                // Re-read on every access: the configured save-as path is used when it names an
                // existing directory, otherwise the chat file directory.
                defaultDownloadDir = AppInitProxy.Instance.FileSaveAsPath;
                if (string.IsNullOrEmpty(defaultDownloadDir) || !Directory.Exists(defaultDownloadDir))
                {
                    defaultDownloadDir = ChatProcess2.FileSaveDir;
                }
                return defaultDownloadDir;
            }
        }


        public string SaveAsDir
        {
            get
            {
                // The first read fixes downloadDir to the default; the setter also writes
                // AppInitProxy.FileSaveAsPath, which DefaultDownloadDir reads.
                if (string.IsNullOrEmpty(downloadDir))
                {
                    downloadDir = DefaultDownloadDir;
                }
                return downloadDir;
            }
            set { downloadDir = value; AppInitProxy.Instance.FileSaveAsPath = value; }
        }

        /// <summary>
        /// Returns the shared DownloadArg for a file ID, creating and caching it on the first
        /// request. A missing key gives a default KeyValuePair whose Value is null, which triggers
        /// the database lookup. Because the object is cached, later status changes on it are seen
        /// by every caller.
        /// </summary>
        public DownloadArg GetFileDownloadStatus(string fileId)
        {
            DownloadArg arg = null;
            lock (downloadLock)
            {
                arg = dictDownloadArgs.Where(m => m.Key == fileId).FirstOrDefault().Value;
                if (arg == null)
                {
                    arg = new DownloadArg();
                    arg.FileId = fileId;

                    var lstFileInfo = WelriLix.proxys.FileProxy.GetInstance().GetFileInfo(fileId);
                    //最近条数数据库查看 ，如果找到文件信息则认为下载过。
                    if (lstFileInfo != null && lstFileInfo.Any())
                    {
                        // A row with DownloadSucceed status marks the file Completed and restores
                        // its target, local path and display name; other rows, or none, give
                        // NoDownload.
                        var fileInfo = lstFileInfo.Where(m => m.status == ((int)fileInfoStatusType.DownloadSucceed).ToString()).FirstOrDefault();
                        if (fileInfo != null)
                        {
                            arg.FileDownloadStatus = FileDownloadStatus.Completed;
                            arg.TargetId = fileInfo.key;
                            arg.FileName = fileInfo.sourceUrl;
                            arg.ShowName = fileInfo.name;
                        }
                        else
                        {
                            arg.FileDownloadStatus = FileDownloadStatus.NoDownload;
                        }
                    }
                    else
                    {
                        arg.FileDownloadStatus = FileDownloadStatus.NoDownload;
                    }

                    dictDownloadArgs[fileId] = arg;
                }
            }
            return arg;

        }
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="fileId">文件ID</param>
        /// <param name="showName">显示文件名</param>
        /// <param name="fileName">下载路径</param>
        /// <param name="fileSize">文件大小</param>
        /// <param name="targetId">目标ID</param>
        public FileDownloadStatus DownloadFile(string fileId, string showName, string fileName, long fileSize, string targetId, bool isProjectFile = false, string meetingDownloadUrl = null)
        {

            // Only NoDownload or Error files are queued; for any other status the current status
            // is returned and nothing is queued, though TargetId is still overwritten. For
            // example, a second call for a file already Waiting returns Waiting without a second
            // queue entry.
            var downloadStatus = GetFileDownloadStatus(fileId);
            downloadStatus.TargetId = targetId;
            if (downloadStatus.FileDownloadStatus == FileDownloadStatus.NoDownload || downloadStatus.FileDownloadStatus == FileDownloadStatus.Error)
            {
                downloadStatus.ShowName = showName;
                downloadStatus.FileName = fileName;
                lock (downloadLock)
                {
                    // Waiting must be set before StartOpreate, because the worker's CheckIsOpreate
                    // drops any item that is not Waiting.
                    downloadStatus.FileDownloadStatus = FileDownloadStatus.Waiting;
                }
                downloadStatus.FileSize = fileSize;
                downloadStatus.isProjectFile = isProjectFile;
                downloadStatus.DownloadUrl = meetingDownloadUrl;
                StartOpreate(downloadStatus);
                // Recorded so GetFileName treats the path as taken until the download completes or
                // is cancelled.
                lstFileName.Add(downloadStatus.FileName);
            }
            return downloadStatus.FileDownloadStatus;
        }
        /// <summary>
        /// 文件未找到
        /// </summary>
        /// <param name="fileId"></param>
        public void FileNotFound(string fileId)
        {
            // Resets the file to NoDownload and deletes its database record, so a later
            // DownloadFile call queues it again.
            DownloadArg arg = GetFileDownloadStatus(fileId);
            arg.FileDownloadStatus = FileDownloadStatus.NoDownload;
            WelriLix.proxys.FileProxy.GetInstance().Delete(fileId);
            if (null != FileDownloadStatusChanged)
            {
                FileDownloadStatusChanged(this, arg);
            }
        }
        public void UpdateStatus(string fileId, FileDownloadStatus status)
        {
            // The returned arg is the cached entry, so the new status is also what later lookups
            // see.
            DownloadArg arg = GetFileDownloadStatus(fileId);
            arg.FileDownloadStatus = status;
            if (null != FileDownloadStatusChanged)
            {
                dictDownloadArgs[fileId].FileDownloadStatus = status;
                FileDownloadStatusChanged(this, arg);
            }
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileId"></param>
        public void DeleteFile(string fileId)
        {
            // Only raises FileDelete; this method itself leaves the cache and the database
            // unchanged.
            if (null != FileDelete)
            {
                FileDelete(this, fileId);

            }
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        /// <param name="fileId"></param>
        public void CancelDownload(string fileId)
        {
            DownloadArg arg = GetFileDownloadStatus(fileId);
            // A running download is only flagged on its helper. Its status is left for the
            // completion handler to update. One the queue has marked Downloading but not yet given
            // its helper runs on.
            if (arg.FileDownloadStatus == FileDownloadStatus.Downloading)
            {
                if (arg.HttpDownload != null)
                    arg.HttpDownload.IsCancelDownload = true;
            }
            else
            {
                // A Waiting item reset here stays in the queue, but CheckIsOpreate then rejects
                // it, so it is dequeued and dropped without starting.
                arg.FileDownloadStatus = FileDownloadStatus.NoDownload;

                lstFileName.Remove(arg.FileName);

                if (null != FileDownloadStatusChanged)
                {
                    FileDownloadStatusChanged(this, arg);

                }
            }
        }

        protected override bool CheckIsOpreate(object obj)
        {

            // Only Waiting items start, so items cancelled or already handled while queued are
            // skipped.
            DownloadArg arg = obj as DownloadArg;
            if (arg == null)
                return false;
            if (arg.FileDownloadStatus == FileDownloadStatus.Waiting)
            {
                return true;
            }
            return false;
        }

        protected override void QueueOpreate(object obj)
        {
            DownloadArg arg = obj as DownloadArg;
            if (arg == null)
                return;
            DownloadFile(arg);
        }

        private void DownloadFile(DownloadArg arg)
        {
            // Handlers are attached before StartDownload so no event is missed. The URL comes from
            // DownloadUrl when one was supplied, otherwise from the project-file or chat-file
            // address for the file ID.
            HttpDownloadHelper httpDownload = new HttpDownloadHelper();

            httpDownload.DownloadCompleted += DownloadOnDownloadCompleted;
            httpDownload.DownloadProgress += DownloadOnDownloadProgress;

            string url = string.Empty;
            if (string.IsNullOrEmpty(arg.DownloadUrl))
            {
                if (!arg.isProjectFile)
                {
                    url = ChatProcess2.GetImageDownloadUrlArg(arg.FileId);
                }
                else
                {
                    url = ChatProcess2.GetProjectFileLoadURL(arg.FileId);
                }
            }
            else
            { url = arg.DownloadUrl; }

            lock (downloadLock)
            {
                arg.FileDownloadStatus = FileDownloadStatus.Downloading;
            }
            if (null != FileDownloadStatusChanged)
            {
                FileDownloadStatusChanged(this, arg);
            }
            arg.HttpDownload = httpDownload;
            httpDownload.StartDownload(arg.FileSize, arg.FileName, url, arg.FileId);

        }

        private void DownloadOnDownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            if (null != DownloadProgress)
                DownloadProgress(this, e);
        }

        private void DownloadOnDownloadCompleted(object sender, DownloadCompletedEventArgs e)
        {
            // Returns the slot the worker took before QueueOpreate; without it the queue stops
            // starting downloads once MaxCount have finished.
            AddCount(-1);

            var fileId = e.FileId;
            DownloadArg arg = GetFileDownloadStatus(fileId);

            FileDownloadStatus type = FileDownloadStatus.Completed;
            // Completed records the file in the database with the size the helper reports; Cancel
            // returns it to NoDownload; any other outcome becomes Error. DownloadFile accepts both
            // NoDownload and Error for a new attempt.
            switch (e.Status)
            {
                case DownloadStatus.Completed:
                    type = FileDownloadStatus.Completed;
                    SaveDb(arg.ShowName, arg.FileId, arg.FileName, e.FileSize, arg.TargetId);
                    break;
                case DownloadStatus.Cancel:
                    type = FileDownloadStatus.NoDownload;
                    break;
                default:
                    type = FileDownloadStatus.Error;
                    break;
            }

            lock (downloadLock)
            {
                arg.FileDownloadStatus = type;
            }
            if (null != FileDownloadStatusChanged)
            {
                dictDownloadArgs[arg.FileId].FileDownloadStatus = arg.FileDownloadStatus;
                FileDownloadStatusChanged(this, arg);
            }

            // Done for every outcome, so the path is free again for GetFileName.
            lstFileName.Remove(arg.FileName);

            if (null != DownloadCompleted)
            {
                DownloadCompleted(this, e);
            }

        }

        /// <summary>
        /// Writes a row with DownloadSucceed status and the current local time, the row
        /// GetFileDownloadStatus looks for when a file ID is not yet cached; the display name goes
        /// in name, the local path in sourceUrl and the target in key.
        /// </summary>
        public void SaveDb(string fileName, string fileId, string filePath, long fileSize, string targetId)
        {
            fileInfoModel model = new fileInfoModel();
            model.fileId = fileId;
            model.fileType = ((int)fileInfoType.File).ToString();
            model.key = targetId;
            model.name = fileName;
            model.size = fileSize.ToString();
            model.sourceUrl = filePath;
            model.mtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            model.status = ((int)fileInfoStatusType.DownloadSucceed).ToString();
            WelriLix.proxys.FileProxy.GetInstance().Insert(model);
        }

        /// <summary>
        /// Returns fileName when it is free, else the first free name with (n) inserted before the
        /// extension. A name counts as taken when lstFileName holds it or, with isCheckLocalFile,
        /// it exists on disk. Example: if C:\dl\a.txt and C:\dl\a(1).txt both exist, the result is
        /// C:\dl\a(2).txt.
        /// </summary>
        public string GetFileName(string fileName, bool isCheckLocalFile)
        {
            bool isExists = false;
            if (isCheckLocalFile)
            {
                isExists = File.Exists(fileName);
            }
            if (!isExists)
            {
                isExists = lstFileName.Contains(fileName);
            }
            if (isExists)
            {
                string fileTemp = string.Empty;
                String floderName = Path.GetDirectoryName(fileName);
                string baseExt = Path.GetExtension(fileName);
                string baseName = Path.GetFileNameWithoutExtension(fileName);
                long indexNumber = 1;
                while (true)
                {
                    fileTemp = string.Format(@"{0}\{1}({2}){3}", floderName, baseName, indexNumber, baseExt);
                    if ((isCheckLocalFile && File.Exists(fileTemp)) || lstFileName.Contains(fileTemp))
                    {
                        indexNumber++;
                    }
                    else
                    {
                        break;
                    }
                }
                return fileTemp;
            }
            else
            {
                return fileName;
            }
        }
    }

    /// <summary>
    /// Per-file download state shared by the cache, the queue and the completion handler;
    /// HttpDownload is assigned only when the download starts.
    /// </summary>
    public class DownloadArg
    {
        public string ShowName { get; set; }
        public string FileName { get; set; }
        public string FileId { get; set; }
        public long FileSize { get; set; }
        public string TargetId { get; set; }

        public FileDownloadStatus FileDownloadStatus { get; set; }
        public HttpDownloadHelper HttpDownload { get; set; }
        /// <summary>
        /// 判断是否为项目文件
        /// </summary>
        public bool isProjectFile { get; set; }
        /// <summary>
        /// 下载地址
        /// </summary>
        public string DownloadUrl { get; set; }
    }
}
