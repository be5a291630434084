/*
 * Queues file uploads and reports their progress and outcome by file ID. StartUploadFile builds an
 * UploadArg carrying the request JSON, with the registered user's credentials, and the upload URL
 * from local settings. It stores the arg in dictUploadArgs, marks it Waiting and enqueues it for
 * the QueueProxy worker. The worker calls QueueOpreate, which starts an HttpUploadHelper and marks
 * the file Uploading. HttpUploadOnUploadCompleted then frees the queue slot, detaches the helper,
 * records success or failure in the file database and raises the status and completion events.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelriLix.Common;
using WelriLix.Common.Http;
using WelriLix.DataAccess.XMPP;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.File;
using WelriLix.PlainObject.Sqlite;
using WelriLix.Common.Request;
using WelriLix.proxys;

namespace WelriLix.mvc.proxys.FileProxy
{
    public class FileUploadProxy : QueueProxy
    {
        private static FileUploadProxy instance;
        public delegate void FileUploadStatusChangedHandel(object sender, UploadArg arg);

        public event HttpUploadHelper.UploadProgressHandel UploadProgress;

        public event HttpUploadHelper.UploadCompletedHandel UploadCompleted;

        public event FileUploadStatusChangedHandel FileUploadStatusChanged;

        private object uploadLock;
        /// <summary>
        /// Holds the latest UploadArg per file ID; a new upload for the same ID replaces the old
        /// entry.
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

                return FileUploadProxy.instance;
            }
        }

        private void OnFileUploadStatusChanged(UploadArg arg)
        {
            if (null != FileUploadStatusChanged)
            {
                FileUploadStatusChanged(this, arg);
            }
        }

        private UploadArg ChangedUploadStatus(string fileId, FileUploadStatus status)
        {
            var arg = GetUploadArg(fileId);
            ChangedUploadStatus(arg, status);
            return arg;
        }

        private void ChangedUploadStatus(UploadArg arg, FileUploadStatus status)
        {
            // A null arg is ignored; the status is written under the lock and the event is raised
            // after the lock is released.
            if (arg == null)
                return;

            lock (uploadLock)
            {
                arg.FileUploadStatus = status;
            }

            OnFileUploadStatusChanged(arg);
        }

        public void RetryUploadFile(string fileName, string targetId, FileUserType userType, string uploadTime, FileType fileType, string fileId, long fileSize)
        {
            // Repeats the full start path, so a freshly built UploadArg and request replace the
            // old entry for the same file ID.
            StartUploadFile(fileName, targetId, userType, fileType, uploadTime, fileId, fileSize);
        }

        public UploadArg StartUploadFile(string fileName, string targetId, FileUserType userType, FileType fileType, string uploadTime, string fileId, long fileSize)
        {
            var arg = CreateUploadArg(fileName, targetId, userType, fileType, uploadTime, fileId, fileSize);
            //修改状态在队列
            ChangedUploadStatus(arg, FileUploadStatus.Waiting);
            // Waiting is set before enqueuing because CheckIsOpreate only starts Waiting items.
            StartOpreate(arg);
            return arg;
        }

        public void ClearRecord(string fileId)
        {
            // Flags a running upload for cancellation and deletes the file's database record; the
            // status changes only when the helper reports completion. With no running helper, only
            // the record is deleted.
            if (string.IsNullOrEmpty(fileId))
                return;

            var arg = GetUploadArg(fileId);
            if (arg.HttpUpload != null)
            {
                arg.HttpUpload.IsCancelUpload = true;
            }
            WelriLix.proxys.FileProxy.GetInstance().Delete(fileId);
        }


        public void CloseCancelUpload(params string[] fileIds)
        {
            foreach (var fileId in fileIds)
            {
                var arg = GetUploadArg(fileId);
                if (arg.HttpUpload != null)
                    arg.HttpUpload.CloseCancelUpload();
            }
        }

        /// <summary>
        /// Unlike the download cache, an unknown ID yields a new UploadArg that is not stored, so
        /// changes made on it reach the event handlers but not dictUploadArgs.
        /// </summary>
        private UploadArg GetUploadArg(string fileId)
        {
            var arg = dictUploadArgs.Where(m => m.Key == fileId).FirstOrDefault().Value;
            if (arg == null)
            {
                arg = new UploadArg();
                arg.FileId = fileId;
            }
            return arg;
        }


        private UploadArg CreateUploadArg(string fileName, string targetId, FileUserType userType, FileType fileType, string uploadTime, string fileId, long fileSize)
        {
            var jsonFileSendinfo = new JsonFileSendInfo();
            jsonFileSendinfo.Cversion = "100";
            jsonFileSendinfo.UserNo = MyXmppObject.RegisterUser.UserName;
            jsonFileSendinfo.Password = MyXmppObject.RegisterUser.PassWord;
            jsonFileSendinfo.Licensee = targetId;
            jsonFileSendinfo.FileUserType = userType;
            jsonFileSendinfo.FilePath = fileName;
            jsonFileSendinfo.FileType = fileType;
            // Without a given fileId, the ID JsonFileSendInfo already holds becomes the key for
            // dictUploadArgs and for the completion lookup.
            if (!string.IsNullOrEmpty(fileId))
                jsonFileSendinfo.FileId = fileId;

            UploadArg arg = new UploadArg();

            arg.FileId = jsonFileSendinfo.FileId;
            arg.TargetId = targetId;
            arg.UploadTime = uploadTime;
            arg.FileName = jsonFileSendinfo.FilePath;
            arg.FileSize = fileSize;


            var setting = LocalSettingProxy.GetInstance();
            // The upload URL is built from the configured file-transfer address and port and
            // depends on the user type.
            var url = GetFileURL.getUploadFileURL(setting.FileTranslateAddress, setting.FileTranslatePort, userType);
            string json = RequestJsonFileSend.GetJsonValue(jsonFileSendinfo);

            arg.UploadJson = json;
            arg.UploadUrl = url;

            dictUploadArgs[arg.FileId] = arg;
            return arg;
        }

        protected override bool CheckIsOpreate(object obj)
        {
            UploadArg arg = obj as UploadArg;
            if (arg == null)
                return false;
            if (arg.FileUploadStatus == FileUploadStatus.Waiting)
            {
                return true;
            }
            return false;
        }

        protected override void QueueOpreate(object obj)
        {
            UploadArg arg = obj as UploadArg;
            if (arg == null)
                return;
            UploadFile(arg);
        }

        private void UploadFile(UploadArg arg)
        {
            HttpUploadHelper httpUpload = new HttpUploadHelper();

            httpUpload.UploadCompleted += HttpUploadOnUploadCompleted;
            httpUpload.UploadProgress += HttpUploadOnUploadProgress;
            // The helper is stored before the upload starts so ClearRecord and CloseCancelUpload
            // can reach it while it runs.
            arg.HttpUpload = httpUpload;

            ChangedUploadStatus(arg, FileUploadStatus.Uploading);

            httpUpload.StartUpload(arg.FileName, arg.FileId, arg.UploadJson, arg.UploadUrl);

        }

        private void HttpUploadOnUploadProgress(object sender, UploadProgressEventArgs e)
        {
            if (UploadProgress == null)
                return;

            UploadProgress(this, e);
        }

        private void HttpUploadOnUploadCompleted(object sender, UploadCompletedEventArgs e)
        {
            // Returns the slot the worker took before QueueOpreate; without it the queue stops
            // starting uploads after MaxCount completions.
            AddCount(-1);

            var arg = GetUploadArg(e.FileId);


            // Detaching the handlers and clearing HttpUpload means later cancel calls for this
            // file do nothing.
            if (arg.HttpUpload != null)
            {
                arg.HttpUpload.UploadCompleted -= HttpUploadOnUploadCompleted;
                arg.HttpUpload.UploadProgress -= HttpUploadOnUploadProgress;
                arg.HttpUpload = null;
            }

            FileUploadStatus type = FileUploadStatus.Error;

            // Successes and failures are both stored, as UploadSucceed or UploadFail; a success
            // uses the size the helper reports, a failure the size given at start. A cancelled
            // upload is not stored.
            switch (e.Status)
            {
                case UploadStatus.Completed:
                    type = FileUploadStatus.Completed;
                    var fileName = Path.GetFileName(e.FileName);
                    SaveDb(fileName, e.FileId, e.FileName, e.FileSize, (int)fileInfoStatusType.UploadSucceed, arg.TargetId, arg.UploadTime);
                    break;
                case UploadStatus.Cancel:
                    type = FileUploadStatus.CancelUpload;
                    break;
                case UploadStatus.Faild:
                case UploadStatus.Unknow:
                default:
                    type = FileUploadStatus.Error;
                    var name = Path.GetFileName(e.FileName);
                    SaveDb(name, e.FileId, e.FileName, arg.FileSize, (int)fileInfoStatusType.UploadFail, arg.TargetId, arg.UploadTime);
                    break;
            }

            ChangedUploadStatus(arg, type);

            if (null != UploadCompleted)
            {
                UploadCompleted(this, e);
            }

        }

        private void SaveDb(string fileName, string fileId, string filePath, long fileSize, int fileStatus, string targetId, string uploadTime)
        {
            fileInfoModel model = new fileInfoModel();
            model.fileId = fileId;
            model.fileType = ((int)fileInfoType.File).ToString();
            model.key = targetId;
            model.name = fileName;
            model.size = fileSize.ToString();
            model.sourceUrl = filePath;
            // Stores the upload time the caller supplied, not the time of completion.
            model.mtime = uploadTime;
            model.status = fileStatus.ToString();
            WelriLix.proxys.FileProxy.GetInstance().Insert(model);
        }

    }

    /// <summary>
    /// Per-upload state built before queuing; HttpUpload is set while the upload runs and cleared
    /// on completion.
    /// </summary>
    public class UploadArg
    {
        public string ShowName { get; set; }
        public string FileName { get; set; }
        public string FileId { get; set; }
        public long FileSize { get; set; }
        public FileUploadStatus FileUploadStatus { get; set; }
        public HttpUploadHelper HttpUpload { get; set; }
        public string UploadJson { get; set; }
        public string UploadUrl { get; set; }
        public string TargetId { get; set; }
        public string UploadTime { get; set; }
    }
}
