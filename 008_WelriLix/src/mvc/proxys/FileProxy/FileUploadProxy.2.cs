using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WelriLix.PlainObject;
using WelriLix.Services.FileService;
using WelriLix.Common.Http;
using WelriLix.PlainObject.Enum;
using GalaSoft.MvvmLight.Ioc;

namespace WelriLix.mvc.proxys.FileProxy
{
    /// <summary>
    /// Upload side of the queue. It keeps one UploadArg per content id and starts it while its
    /// status is StartUpload. The outcome is recorded in the local file table and raised as events.
    /// </summary>
    public class FileUploadProxy : QueueProxy
    {
        /// <summary>
        /// 实例
        /// </summary>
        private static FileUploadProxy instance = null;

        /// <summary>
        /// 锁对象
        /// </summary>
        private object uploadLock = null;

        /// <summary>
        /// 上传参数字典
        /// </summary>
        private Dictionary<string, UploadArg> dictUploadArgs;


        private FileUploadProxy()
        {
            uploadLock = new object();
            dictUploadArgs = new Dictionary<string, UploadArg>();
        }

        public static FileUploadProxy Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FileUploadProxy();
                }
                return instance;
            }
        }

        /// <summary>
        /// 上传进度变化事件
        /// </summary>
        public event FileUploadService.UploadProgressHandel UploadProgress;

        /// <summary>
        /// 上传完成事件
        /// </summary>
        public event FileUploadService.UploadCompletedHandel UploadCompleted;

        /// <summary>
        /// 文件上传状态变化
        /// </summary>
        public event FileUploadStatusChangedHandel FileUploadStatusChanged;

        /// <summary>
        /// 文件上传状态委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        public delegate void FileUploadStatusChangedHandel(object sender, UploadArg arg);

        /// <summary>
        /// 执行文件上传状态变化
        /// </summary>
        /// <param name="arg"></param>
        private void OnFileUploadStatusChanged(UploadArg arg)
        {
            if (FileUploadStatusChanged != null)
            {
                FileUploadStatusChanged(this, arg);
            }
        }

        /// <summary>
        /// 修改上传状态并通知
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="status"></param>
        private void ChangedUploadStatus(UploadArg arg, FileUploadStatus status)
        {
            if (arg == null)
            {
                return;
            }

            // Only the status write happens under the lock. Listeners are notified outside it, on
            // whichever thread made the change.
            lock (uploadLock)
            {
                arg.FileUploadStatus = status;
            }

            this.OnFileUploadStatusChanged(arg);
        }

        /// <summary>
        /// 文件重试上传
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="targetId"></param>
        /// <param name="uploadTime"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public UploadArg RetryUploadFile(string fileName, string targetId, string uploadTime, string id, long fileSize)
        {
            // A retry replaces any earlier argument for the same id with a new one, so an
            // UploadSuccess set on the old argument is not carried over.
            return StartUploadFile(fileName, targetId, uploadTime, id, fileSize);
        }

        /// <summary>
        /// 进行文件上传
        /// </summary>
        /// <param name="fileName">传入）文件路径</param>
        /// <param name="targetId">传入）目标ID</param>
        /// <param name="uploadTime">传入）上传时间</param>
        /// <param name="id">传入）内容索引号</param>
        /// <param name="fileSize">传入）文件大小</param>
        /// <returns>上传参数</returns>
        public UploadArg StartUploadFile(string fileName, string targetId, string uploadTime, string id, long fileSize)
        {
            UploadArg arg = CreateUploadArg(fileName, targetId, uploadTime, id, fileSize);
            // The status must be StartUpload before the argument is enqueued, because CheckIsOpreate
            // only accepts that status.
            ChangedUploadStatus(arg, FileUploadStatus.StartUpload);
            StartOpreate(arg);
            return arg;
        }

        /// <summary>
        /// 清除记录
        /// </summary>
        /// <param name="id"></param>
        public void ClearRecord(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            // Asks a running upload to stop, then deletes the stored record by id, whether or not
            // an upload is known for that id.
            UploadArg arg = GetUploadArg(id);
            if (arg.HttpUpload != null)
            {
                arg.HttpUpload.IsCancelUpload = true;
            }
            WelriLix.proxys.FileProxy.GetInstance().Delete(id);
        }

        /// <summary>
        /// 关闭取消
        /// </summary>
        /// <param name="fileIds"></param>
        public void CloseCancelUpload(params string[] fileIds)
        {
            foreach (string fileId in fileIds)
            {
                // An id with no known upload yields a new argument with no service, so nothing is
                // cancelled for it.
                UploadArg arg = GetUploadArg(fileId);
                if (arg.HttpUpload != null)
                {
                    arg.HttpUpload.IsCancelUpload = true;
                }
            }
        }

        /// <summary>
        /// 获取文件上传参数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private UploadArg GetUploadArg(string id)
        {
            // An unknown id gets a new argument, and that argument is not added to the dictionary.
            UploadArg arg = dictUploadArgs.FirstOrDefault(m => m.Key == id).Value;
            if (arg == null)
            {
                arg = new UploadArg();
                arg.Id = id;
            }
            return arg;
        }

        /// <summary>
        /// 创建上传参数
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="targetId"></param>
        /// <param name="uploadTime"></param>
        private UploadArg CreateUploadArg(string fileName, string targetId, string uploadTime, string id, long fileSize)
        {
            UploadArg arg = new UploadArg();
            arg.Id = id;
            arg.TargetId = targetId;
            arg.UploadTime = uploadTime;
            arg.FileName = fileName;
            arg.FileSize = fileSize;
            // Replaces any earlier entry for the same id.
            dictUploadArgs[arg.Id] = arg;
            return arg;
        }

        /// <summary>
        /// 判断对象是否可以进行队列操作
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override bool CheckIsOpreate(object obj)
        {
            UploadArg arg = obj as UploadArg;
            if (arg == null)
            {
                return false;
            }

            if (arg.FileUploadStatus == FileUploadStatus.StartUpload)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 队列操作
        /// </summary>
        /// <param name="obj"></param>
        protected override void QueueOpreate(object obj)
        {
            UploadArg arg = obj as UploadArg;
            if (arg == null)
            {
                return;
            }
            this.UploadFile(arg);
        }

        #region 上传

        /// <summary>
        /// 进行文件上传
        /// </summary>
        /// <param name="arg">传入）上传参数</param>
        private void UploadFile(UploadArg arg)
        {
            // A fresh service for each upload. Its handlers are detached again in the completion
            // handler.
            FileUploadService httpUpload = SimpleIoc.Default.GetInstanceWithoutCaching<FileUploadService>();
            httpUpload.UploadCompleted += HttpUploadOnUploadCompleted;
            httpUpload.UploadProgress += HttpUploadOnUploadProgress;
            arg.HttpUpload = httpUpload;
            //开始上传状态通知
            this.ChangedUploadStatus(arg, FileUploadStatus.Uploading);
            httpUpload.StartUpload(arg.FileName, arg.Id, true, true);
        }

        /// <summary>
        /// 上传进度变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HttpUploadOnUploadProgress(object sender, UploadProgressEventArgs e)
        {
            if (UploadProgress == null)
            {
                return;
            }
            UploadProgress(this, e);
        }

        /// <summary>
        /// 上传完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HttpUploadOnUploadCompleted(object sender, UploadCompletedEventArgs e)
        {
            // Frees the queue slot first, whatever the outcome.
            AddCount(-1);
            UploadArg arg = GetUploadArg(e.Key);
            // Unhooks and drops the finished service, so it raises no further events into this
            // proxy and ClearRecord no longer tries to cancel it.
            if (arg.HttpUpload != null)
            {
                arg.HttpUpload.UploadCompleted -= HttpUploadOnUploadCompleted;
                arg.HttpUpload.UploadProgress -= HttpUploadOnUploadProgress;
                arg.HttpUpload = null;
            }

            FileUploadStatus uploadStatus = FileUploadStatus.UploadFail;
            // On Success: stores the returned FileId, runs UploadSuccess, then records status 100
            // with the size the service reported. FileNotExists and every other outcome record status 10
            // with the size given at start. Cancel writes no record.
            switch (e.Status)
            {
                case UploadStatus.CancelUpload:
                    uploadStatus = FileUploadStatus.CancelUpload;
                    break;
                case UploadStatus.Success:
                    uploadStatus = FileUploadStatus.UploadSuccess;
                    arg.FileId = e.FileId;
                    if (arg.UploadSuccess != null)
                    {
                        arg.UploadSuccess();
                    }
                    string showName = Path.GetFileName(e.FileName);
                    this.SaveDb(showName, e.FileId, e.FileName, e.FileSize, 100, arg.TargetId, arg.UploadTime);
                    break;
                case UploadStatus.FileNotExists:
                default:
                    uploadStatus = FileUploadStatus.UploadFail;
                    string showName1 = Path.GetFileName(e.FileName);
                    this.SaveDb(showName1, e.FileId, e.FileName, arg.FileSize, 10, arg.TargetId, arg.UploadTime);
                    break;
            }

            // Listeners see the new status before UploadCompleted is raised.
            this.ChangedUploadStatus(arg, uploadStatus);

            if (UploadCompleted != null)
            {
                UploadCompleted(this, e);
            }
        }

        /// <summary>
        /// Unlike the download record, mtime here is the upload time supplied by the caller, not
        /// the current time.
        /// </summary>
        private void SaveDb(string fileName, string fileId, string filePath, long fileSize, int fileStatus, string targetId, string uploadTime)
        {
            var model = new WelriLix.PlainObject.Sqlite.fileInfoModel();
            model.fileId = fileId;
            model.fileType = 0.ToString();
            model.key = targetId;
            model.name = fileName;
            model.size = fileSize.ToString();
            model.sourceUrl = filePath;
            model.mtime = uploadTime;
            model.status = fileStatus.ToString();
            WelriLix.proxys.FileProxy.GetInstance().Insert(model);
        }
        #endregion
    }
}
