/*
 * Runs file downloads through the shared queue base and tracks each one in a DownloadArg keyed by
 * content id. DownloadFile looks up or builds that argument, marks it StartDownload and enqueues
 * it. The background queue then calls QueueOpreate, which creates a fresh FileDownloadService,
 * marks the argument Downloading and starts the transfer. When the service reports completion, the
 * handler frees a queue slot, maps the outcome to a new status, records successes in the local
 * file table and raises the proxy's own events. lstFileName holds the target paths of downloads
 * that have started and have not yet finished or been cancelled, so GetFileName can avoid reusing
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.Services.FileService;
using WelriLix.Common.Http;
using GalaSoft.MvvmLight.Ioc;
using System.IO;

using WelriLix.PlainObject.Enum;

namespace WelriLix.mvc.proxys.FileProxy
{
    /// <summary>
    /// Reached through Instance; the private constructor means every caller shares one argument
    /// dictionary and one queue.
    /// </summary>
    public class FileDownloadProxy : QueueProxy
    {
        /// <summary>
        /// 实例
        /// </summary>
        private static FileDownloadProxy instance = null;

        public static FileDownloadProxy Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FileDownloadProxy();
                }
                return instance;
            }
        }

        /// <summary>
        /// 锁对象
        /// </summary>
        private object downloadLock = new object();

        /// <summary>
        /// 下载参数字典
        /// </summary>
        private Dictionary<string, DownloadArg> dictDownloadArgs;

        /// <summary>
        /// 下载进度变化事件
        /// </summary>
        public event FileDownloadService.DownloadProgressHandel DownloadProgress;

        /// <summary>
        /// 下载完成事件
        /// </summary>
        public event FileDownloadService.DownloadCompletedHandel DownloadCompleted;

        /// <summary>
        /// 文件删除事件
        /// </summary>
        public event FileDeleteHandel FileDelete;

        /// <summary>
        /// 文件删除委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="fileId"></param>
        public delegate void FileDeleteHandel(object sender, string fileId);

        /// <summary>
        /// 文件下载状态改变事件
        /// </summary>
        public event FileDownloadStatusChangedHandel FileDownloadStatusChanged;

        /// <summary>
        /// 下载状态变化委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        public delegate void FileDownloadStatusChangedHandel(object sender, DownloadArg arg);

        /// <summary>
        /// 文件路径
        /// </summary>
        private List<string> lstFileName = new List<string>();

        private FileDownloadProxy()
        {
            Init();
        }

        private string downloadDir;
        private string defaultDownloadDir;
        public string DefaultDownloadDir
        {
            get
            {
                // Re-read on every access: the stored save-as path is used only if it is non-empty
                // and that directory exists at the moment of the call, otherwise
                // ChatProcess2.FileSaveDir is used.
                defaultDownloadDir = WelriLix.proxys.AppInitProxy.Instance.FileSaveAsPath;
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
                // The first read caches the default directory in downloadDir, and later reads keep
                // that value even if the stored path changes, until the setter replaces it.
                if (string.IsNullOrEmpty(downloadDir))
                {
                    downloadDir = DefaultDownloadDir;
                }
                return downloadDir;
            }
            // Setting also persists the choice to AppInitProxy, so DefaultDownloadDir returns it
            // as long as that directory exists.
            set { downloadDir = value; WelriLix.proxys.AppInitProxy.Instance.FileSaveAsPath = value; }
        }

        /// <summary>
        /// 类初始化
        /// </summary>
        private void Init()
        {
            dictDownloadArgs = new Dictionary<string, DownloadArg>();
        }

        /// <summary>
        /// Returns the cached argument for id, or builds one from the local file table. A record
        /// for fileId with status "101", the value SaveDb writes, marks it DownloadCompleted and
        /// restores target, path and show name; otherwise it is NotDownload. The new argument is
        /// cached, so the table is consulted only on the first call for each id.
        /// </summary>
        public DownloadArg GetFileDownloadStatus(string id, string fileId)
        {
            DownloadArg arg = null;
            lock (downloadLock)
            {
                // On a dictionary, FirstOrDefault yields a default pair whose Value is null when
                // id is absent, and that null is what triggers building a new argument.
                arg = dictDownloadArgs.FirstOrDefault(m => m.Key == id).Value;

                if (arg == null)
                {
                    arg = new DownloadArg();
                    arg.Id = id;
                    arg.FileId = fileId;
                    var lstFileInfoModel = WelriLix.proxys.FileProxy.GetInstance().GetFileInfo(fileId);
                    if (lstFileInfoModel != null && lstFileInfoModel.Any())
                    {
                        var model = lstFileInfoModel.FirstOrDefault(m => m.status == 101.ToString());
                        if (model != null)
                        {
                            arg.FileDownloadStatus = WelriLix.PlainObject.Enum.FileDownloadStatus.DownloadCompleted;
                            arg.TargetId = model.key;
                            arg.FileName = model.sourceUrl;
                            arg.ShowName = model.name;
                        }
                        else
                        {
                            arg.FileDownloadStatus = WelriLix.PlainObject.Enum.FileDownloadStatus.NotDownload;
                        }
                    }
                    else
                    {
                        arg.FileDownloadStatus = WelriLix.PlainObject.Enum.FileDownloadStatus.NotDownload;
                    }
                    // Later calls with the same id return this instance whatever fileId they pass.
                    dictDownloadArgs[id] = arg;
                }
            }

            return arg;
        }

        /// <summary>
        /// 进行文件下载
        /// </summary>
        /// <param name="id">传入）内容索引号</param>
        /// <param name="fileId">传入）文件ID</param>
        /// <param name="showName">传入）文件展示名</param>
        /// <param name="fileName">传入）文件存储路径</param>
        /// <param name="fileSize">传入）文件大小</param>
        /// <param name="targetId">传入）用户ID</param>
        /// <returns>文件下载状态</returns>
        public FileDownloadStatus DownloadFile(string id, string fileId, string showName, string fileName, long fileSize, string targetId)
        {
            // TargetId is overwritten on every call, even when no new download starts.
            DownloadArg arg = GetFileDownloadStatus(id, fileId);
            arg.TargetId = targetId;

            // Only idle or failed downloads start. For StartDownload, Downloading or
            // DownloadCompleted the call just returns the current status, so repeated requests do
            // not queue duplicates.
            if (arg.FileDownloadStatus == FileDownloadStatus.NotDownload || arg.FileDownloadStatus == FileDownloadStatus.DownloadFail)
            {
                arg.ShowName = showName;
                arg.FileName = fileName;
                lock (downloadLock)
                {
                    // CheckIsOpreate only accepts arguments in StartDownload, so the status must
                    // be set before StartOpreate enqueues the argument.
                    arg.FileDownloadStatus = FileDownloadStatus.StartDownload;
                }
                arg.FileSize = fileSize;
                StartOpreate(arg);
                // The path is recorded as in use so that GetFileName picks a different name for a
                // second download to the same path; the completion handler or CancelDownload
                // removes it again.
                lstFileName.Add(arg.FileName);
            }

            return arg.FileDownloadStatus;
        }

        /// <summary>
        /// 文件丢失
        /// </summary>
        /// <param name="id"></param>
        public void FileNotFound(string id)
        {
            // The cached argument is reset and its record is deleted from the file table. Later
            // lookups for this id return this cached NotDownload argument and do not reread the
            // table.
            DownloadArg arg = GetFileDownloadStatus(id, null);
            arg.FileDownloadStatus = FileDownloadStatus.NotDownload;
            WelriLix.proxys.FileProxy.GetInstance().Delete(arg.FileId);
            if (FileDownloadStatusChanged != null)
            {
                FileDownloadStatusChanged(this, arg);
            }
        }

        /// <summary>
        /// 更新文件状态
        /// </summary>
        /// <param name="id"></param>
        /// <param name="status"></param>
        public void UpdateStatus(string id, FileDownloadStatus status)
        {
            // Updates the cached argument in place and notifies listeners; nothing is written to
            // the file table.
            DownloadArg arg = GetFileDownloadStatus(id, null);
            arg.FileDownloadStatus = status;
            if (FileDownloadStatusChanged != null)
            {
                dictDownloadArgs[id].FileDownloadStatus = status;
                FileDownloadStatusChanged(this, arg);
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileId"></param>
        public void DeleteFile(string fileId)
        {
            // Only forwards the id to FileDelete subscribers; the proxy itself removes no file and
            // no record.
            if (FileDelete != null)
            {
                FileDelete(this, fileId);
            }
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        /// <param name="id"></param>
        public void CancelDownload(string id)
        {
            DownloadArg arg = GetFileDownloadStatus(id, null);
            // Only a running download has a service to cancel, and its completion event then sets
            // the final status; one the queue has marked Downloading but not yet given its service
            // runs on. A waiting one is just marked NotDownload, which makes the queue drop it when
            // it is dequeued.
            if (arg.FileDownloadStatus == FileDownloadStatus.Downloading)
            {
                arg.HttpDownload?.Cancel();
            }
            else
            {
                arg.FileDownloadStatus = FileDownloadStatus.NotDownload;
                // Releasing the path lets GetFileName hand it out again.
                lstFileName.Remove(arg.FileName);
                if (FileDownloadStatusChanged != null)
                {
                    FileDownloadStatusChanged(this, arg);
                }
            }
        }

        /// <summary>
        /// 判断对象是否可以进行操作
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override bool CheckIsOpreate(object obj)
        {
            DownloadArg arg = obj as DownloadArg;
            if (arg == null)
            {
                return false;
            }

            if (arg.FileDownloadStatus == FileDownloadStatus.StartDownload)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 文件下载
        /// </summary>
        /// <param name="obj"></param>
        protected override void QueueOpreate(object obj)
        {
            DownloadArg arg = obj as DownloadArg;
            if (arg == null)
            {
                return;
            }
            // Runs on the queue's background task, after the base has already counted this item as
            // in progress.
            DownloadFile(arg);
        }

        /// <summary>
        /// 文件下载
        /// </summary>
        /// <param name="arg">传入）下载参数</param>
        private void DownloadFile(DownloadArg arg)
        {
            // A new service is created for each download, so every transfer has its own events and
            // can be cancelled on its own through arg.HttpDownload.
            FileDownloadService httpDownload = SimpleIoc.Default.GetInstanceWithoutCaching<FileDownloadService>();
            httpDownload.DownloadCompleted += DownloadOnDownloadCompleted;
            httpDownload.DownloadProgress += DownloadOnDownloadProgress;

            lock (downloadLock)
            {
                arg.FileDownloadStatus = FileDownloadStatus.Downloading;
            }

            // Listeners run on the queue's background thread here.
            if (FileDownloadStatusChanged != null)
            {
                FileDownloadStatusChanged(this, arg);
            }

            // Storing the service before starting lets CancelDownload reach it during the
            // transfer.
            arg.HttpDownload = httpDownload;
            httpDownload.StartDownload(arg.FileSize, arg.FileName, arg.FileId, arg.Id, false);
        }

        /// <summary>
        /// 下载进度变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadOnDownloadProgress(object sender, FileDownloadService.DownloadProgressEventArgs e)
        {
            if (DownloadProgress != null)
            {
                DownloadProgress(this, e);
            }
        }

        /// <summary>
        /// 下载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadOnDownloadCompleted(object sender, FileDownloadService.DownloadCompletedEventArgs e)
        {
            // Frees the queue slot taken before QueueOpreate for every outcome, cancel included,
            // so MaxCount limits only unfinished transfers.
            AddCount(-1);
            // Looks the argument up by e.Key; when that key is already cached, the same
            // DownloadArg object is returned and updated.
            DownloadArg arg = GetFileDownloadStatus(e.Key, e.FileId);

            FileDownloadStatus status = FileDownloadStatus.DownloadCompleted;

            // Cancel returns to NotDownload so the download can be started again. FileNotExists and
            // every other outcome become DownloadFail, which DownloadFile also allows to restart. Only
            // Success is written to the database.
            switch (e.Status)
            {
                case DownloadStatus.CancelDownload:
                    status = FileDownloadStatus.NotDownload;
                    break;
                case DownloadStatus.FileNotExists:
                    status = FileDownloadStatus.DownloadFail;
                    break;
                case DownloadStatus.Success:
                    status = FileDownloadStatus.DownloadCompleted;
                    // Stores the show name, path and target taken from the argument, but the size
                    // reported by the service.
                    SaveDb(arg.ShowName, arg.FileId, arg.FileName, e.FileSize, arg.TargetId);
                    break;
                default:
                    status = FileDownloadStatus.DownloadFail;
                    break;
            }

            lock (downloadLock)
            {
                arg.FileDownloadStatus = status;
            }

            if (FileDownloadStatusChanged != null)
            {
                dictDownloadArgs[arg.Id].FileDownloadStatus = arg.FileDownloadStatus;
                FileDownloadStatusChanged(this, arg);
            }

            // The path is released for every outcome, so GetFileName may reuse it after a failure
            // or a cancel as well.
            lstFileName.Remove(arg.FileName);
            if (DownloadCompleted != null)
            {
                // DownloadCompleted is raised after the status change, so its listeners already
                // see the final status.
                DownloadCompleted(this, e);
            }
        }

        /// <summary>
        /// 插入数据库
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileId"></param>
        /// <param name="filePath"></param>
        /// <param name="fileSize"></param>
        /// <param name="targetId"></param>
        public void SaveDb(string fileName, string fileId, string filePath, long fileSize, string targetId)
        {
            // Inserts a row with status "101" and the current local time as mtime.
            // GetFileDownloadStatus treats a row with that status as a completed download of
            // fileId, linked to targetId.
            var model = new WelriLix.PlainObject.Sqlite.fileInfoModel();
            model.fileId = fileId;
            model.fileType = 0.ToString();
            model.key = targetId;
            model.name = fileName;
            model.size = fileSize.ToString();
            model.sourceUrl = filePath;
            model.mtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            model.status = 101.ToString();
            WelriLix.proxys.FileProxy.GetInstance().Insert(model);
        }

        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string GetFileName(string fileName, bool isCheckLocalFile)
        {
            // Returns fileName when it is free, otherwise the first free name of the form
            // dir\name(n).ext, counting n from 1. A path counts as taken if it is in lstFileName
            // or, when isCheckLocalFile is true, exists on disk. Example: with C:\d\a.txt and
            // C:\d\a(1).txt on disk and disk checking on, the result is C:\d\a(2).txt.
            bool isExistFile = false;
            if (isCheckLocalFile)
            {
                isExistFile = File.Exists(fileName);
            }

            if (!isExistFile)
            {
                isExistFile = lstFileName.Contains(fileName);
            }

            if (isExistFile)
            {
                string newFilePath = string.Empty;
                string file1Path = Path.GetDirectoryName(fileName);
                string file1Extension = Path.GetExtension(fileName);
                string file1Name = Path.GetFileNameWithoutExtension(fileName);
                long index = 1;
                while (true)
                {
                    // The directory is joined with a backslash and the index is added to the bare
                    // name, so a(1).txt becomes a(1)(1).txt, not a(2).txt.
                    newFilePath = string.Format(@"{0}\{1}({2}){3}", file1Path, file1Name, index, file1Extension);
                    if ((!isCheckLocalFile || !File.Exists(newFilePath)) && !lstFileName.Contains(newFilePath))
                    {
                        break;
                    }
                    index++;
                }
                return newFilePath;
            }
            else
            {
                return fileName;
            }
        }
    }
}
