/*
 * Represents one local file chosen as an attachment when sending or replying to a message.
 * CreateAttachInfoModel reads the file's size and builds its display name, size text and icon. It
 * flags the file as an error when it exceeds the size limit. The caller supplies a remove
 * callback, which RemoveCommand later invokes with the item. Initialize assigns a random FileKey,
 * and ConvertFileInfo carries that key, the name and the size into a Filevo, so the upload model's
 * FileId equals this item's FileKey.
 */
using System;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Http;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.ViewModels.Common;
using File = WelriLix.PlainObject.MvcModel.Message.Filevo;

namespace WelriLix.ViewModels.Notice
{
    /// <summary>
    /// 附件Model
    ///     用于发送或回复消息时的附件列表上传
    /// </summary>
    public class AttachInfoModel : CommonModelBase
    {
        #region property

        private string _fileName;
        /// <summary>
        ///  文件名字
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { Set(() => FileName, ref _fileName, value); }
        }

        private string _filePath;
        /// <summary>
        /// 文件地址
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set { Set(() => FilePath, ref _filePath, value); }
        }

        private bool _isError;
        /// <summary>
        /// 附件有错（过大），不能发送
        /// </summary>
        public bool IsError
        {
            get { return _isError; }
            set { Set(() => IsError, ref _isError, value); }
        }

        /// <summary>
        /// 错误类型 0:文件不存在 1：文件过大
        /// </summary>
        public int ErrorType
        {
            get;
            set;
        }

        private string _errorHint;
        /// <summary>
        /// 错误提示
        /// </summary>
        public string ErrorHint
        {
            get { return _errorHint; }
            set { Set(() => ErrorHint, ref _errorHint, value); }
        }

        private string _fileSizeStr;
        /// <summary>
        ///  文件大小字符串
        /// </summary>
        public string FileSizeStr
        {
            get { return _fileSizeStr; }
            set { Set(() => FileSizeStr, ref _fileSizeStr, value); }
        }

        private long _fileSize;
        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize
        {
            get { return _fileSize; }
            set { Set(() => FileSize, ref _fileSize, value); }
        }

        /// <summary>
        /// Set in Initialize to a new GUID in "N" format (32 hex digits without hyphens) and copied
        /// into FileId by ConvertFileInfo; setting it raises no change notification.
        /// </summary>
        public string FileKey { get; set; }

        private string _progressStr;
        /// <summary>
        /// 上传进度文字显示
        /// </summary>
        public string ProgressStr
        {
            get { return _progressStr; }
            set { Set(() => ProgressStr, ref _progressStr, value); }
        }

        private BitmapFrame _image;
        /// <summary>
        /// 文件图标
        /// </summary>
        public BitmapFrame Image
        {
            get { return _image; }
            set { Set(() => Image, ref _image, value); }
        }

        private int _uploadStatus;
        /// <summary>
        /// 上传状态
        /// </summary>
        public int UploadStatus
        {
            get { return _uploadStatus; }
            set { Set(() => UploadStatus, ref _uploadStatus, value); }
        }

        /// <summary>
        /// 删除Command
        /// </summary>
        public ICommand RemoveCommand { get; set; }

        #endregion

        #region 事件

        protected override void Initialize()
        {
            base.Initialize();
            this.FileKey = Guid.NewGuid().ToString("N");
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            this.RemoveCommand = new RelayCommand(Remove);
        }

        #endregion

        #region Command

        /// <summary>
        /// 移除状态
        /// </summary>
        private Action<AttachInfoModel> _removeAction;

        /// <summary>
        /// 删除附件
        /// </summary>
        private void Remove()
        {
            // Without a callback from CreateAttachInfoModel the command does nothing; otherwise
            // the callback receives this item itself.
            if(this._removeAction==null)
            {
                return;
            }
            this._removeAction(this);
        }

        #endregion

        #region Public Method

        /// <summary>
        /// 创建一个附件对象
        /// </summary>
        /// <param name="fileName">文件路径</param>
        /// <param name="removeAction">附件删除操作</param>
        /// <returns></returns>
        public static AttachInfoModel CreateAttachInfoModel(string fileName, Action<AttachInfoModel> removeAction)
        {
            var model = new AttachInfoModel();
            // FileInfo.Length throws FileNotFoundException when the path does not exist, so this
            // factory needs an existing file and returns no model in that case.
            var file = new FileInfo(fileName);
            model.FileSize = file.Length;
            model.FileSizeStr = HttpHelper.GetByteSizeStr(file.Length);
            model.FileName = Path.GetFileName(fileName);
            model.FilePath = fileName;
            model.Image = SetFileIcon(fileName);
            model._removeAction = removeAction;
            // The limit is 100 * 1024 * 1024 = 104,857,600 bytes; a file of exactly that size
            // passes, and one byte more sets IsError.
            const int fileMaxSize = 100 * 1024 * 1024;
            model.IsError = model.FileSize > fileMaxSize;
            if (model.IsError)
            {
                // ErrorType 1 marks the oversize case; for files within the limit ErrorHint and
                // ErrorType keep their defaults.
                model.ErrorHint = string.Format("文件超过{0}", HttpHelper.GetByteSizeStr(fileMaxSize));
                model.ErrorType = 1;
            }
            return model;
        }

        /// <summary>
        /// 设置文件图标
        /// </summary>
        /// <param name="fileName"></param>
        public static BitmapFrame SetFileIcon(string fileName)
        {
            // A null or empty name yields no icon.
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            try
            {
                // Only the extension of the given name is kept. An empty file named with a fresh
                // GUID plus that extension is created in the temp folder, so the icon comes from
                // the extension's association even when the named file is not on this machine.
                // NoticeDownloadItemModel relies on this when it passes just a received file name.
                fileName = Path.Combine(Path.GetTempPath(), string.Format("{0}{1}", Guid.NewGuid().ToString("N"), Path.GetExtension(fileName)));
                var directory = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }
                // File.Create returns an open stream; disposing it at once leaves an empty file
                // that ExtractAssociatedIcon can read.
                System.IO.File.Create(fileName).Dispose();
                return BitmapFrame.Create(ImageConvert.BitmapToBitmapSource(System.Drawing.Icon.ExtractAssociatedIcon(fileName).ToBitmap()));
            }
            catch (Exception exp)
            {
                // Any failure in creating the temp file or converting the icon is logged, and the
                // item simply has no image.
                LogHelper.WriteLog(@"设置文件图标出错", exp);
                return null;
            }
        }

        /// <summary>
        /// 转换为公文文件上传model
        /// </summary>
        /// <returns></returns>
        public File ConvertFileInfo()
        {
            // Size is sent as the decimal text of the byte count, e.g. 2048 becomes "2048";
            // NoticeDownloadItemModel.CreateModel parses it back with long.Parse.
            var file = new File()
            {
                FileId = this.FileKey,
                Name = this.FileName,
                Size = this.FileSize.ToString()
            };
            return file;
        }
        #endregion
    }
}
