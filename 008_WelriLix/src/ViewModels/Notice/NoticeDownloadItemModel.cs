/*
 * Represents one attachment of a received notice that can be saved to disk and opened. CreateModel
 * builds an item from a Filevo and checks the local file records through FileProxy. With a record
 * the item starts as DownloadCompleted at the recorded path; without one it starts as NotDownload.
 * Download asks the user for a target path, then DownloadFile runs a FileDownloadService whose
 * progress and completion events update Progress and DownloadStatus. A successful completion
 * stores a record through SaveDb, which is what a later CreateModel for the same FileId finds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Win32;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Http;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.Services.FileService;
using WelriLix.ViewModels.Common;
using File = WelriLix.PlainObject.MvcModel.Message.Filevo;

namespace WelriLix.ViewModels.Notice
{
    /// <summary>
    /// 公文附件item
    /// </summary>
    public class NoticeDownloadItemModel : CommonModelBase
    {
        #region Property

        /// <summary>
        /// Items start as NotDownload; CreateModel overwrites this from the local file records.
        /// </summary>
        private FileDownloadStatus _downloadStatus= FileDownloadStatus.NotDownload;
        /// <summary>
        /// 下载状态
        /// </summary>
        public FileDownloadStatus DownloadStatus
        {
            get { return _downloadStatus; }
            set { Set(() => DownloadStatus, ref _downloadStatus, value); }
        }


        private int _progress;
        /// <summary>
        /// 下载进度
        /// </summary>
        public int Progress
        {
            get { return _progress; }
            set { Set(() => Progress, ref _progress, value); }
        }



        /// <summary>
        /// 图标
        /// </summary>
        public BitmapFrame Image { get; set; }


        /// <summary>
        /// 文件id
        /// </summary>
        public string FileId { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }


        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 文件大小str
        /// </summary>
        public string FileSizeStr { get; set; }
        /// <summary>
        /// 下载命令
        /// </summary>
        public ICommand DownloadCommand { get; set; }
        /// <summary>
        /// 打开文件
        /// </summary>
        public ICommand OpenFileCommand { get; set; }
        #endregion

        #region Public Method


        public static NoticeDownloadItemModel CreateModel(File file)
        {
            // file.Size must be the decimal text of a long, as ConvertFileInfo produces, or
            // long.Parse throws; a null or empty Name gives a null Image.
            var fm = new NoticeDownloadItemModel()
            {
                FileId = file.FileId,
                FileName = file.Name,
                FileSize = long.Parse(file.Size),
                Image = AttachInfoModel.SetFileIcon(file.Name)
            };
            fm.FileSizeStr = HttpHelper.GetByteSizeStr(fm.FileSize);
            var fileInfo = GetFileStatus(file.FileId);
            if(fileInfo==null)
            {
                // With no local record, FilePath holds only the file name, and OpenFile will not
                // launch it because the status is NotDownload.
                fm.FilePath = fm.FileName;
                fm.DownloadStatus = FileDownloadStatus.NotDownload;
            }
            else
            {
                fm.DownloadStatus = FileDownloadStatus.DownloadCompleted;

                // sourceUrl is the save path written by SaveDb after a successful download.
                fm.FilePath = fileInfo.sourceUrl;
            }
            return fm;
        } 
        /// <summary>
        /// 获取文件状态
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        private static fileInfoModel GetFileStatus(string fileId)
        {
            var files = FileProxy.GetInstance().GetFileInfo(fileId);
            // A null or empty result means the file has never been recorded; when several records
            // share the id, the first is used.
            if(files==null||!files.Any())
            {
                return null;
            }
            return files.FirstOrDefault();
        }
        #endregion

        #region 事件

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            this.DownloadCommand = new RelayCommand(Download);
            this.OpenFileCommand = new RelayCommand(OpenFile);
        }
        /// <summary>
        /// 打开文件
        /// </summary>
        private void OpenFile()
        {
            // Files not marked as downloaded are never launched; the user is told to download
            // first.
            if(this.DownloadStatus!=FileDownloadStatus.DownloadCompleted)
            {
                ShowDialog("请下载文件", "提示");
                return;
            }
            if (System.IO.File.Exists(this.FilePath))
            {
                OpenFile(this.FilePath);
                return;
            }
            // The record points to a file that is gone. The item therefore returns to NotDownload
            // and its record is deleted, so the next successful Download writes a new one.
            ShowDialog("文件不存在，请重新下载", "提示");
            this.FilePath = this.FileName;
            this.DownloadStatus = FileDownloadStatus.NotDownload;
            FileProxy.GetInstance().Delete(this.FileId);
        }
        /// <summary>
        /// 打开附件
        /// </summary>
        /// <param name="filePath"></param>
        private void OpenFile(string filePath)
        {
            try
            {
                // Any exception from starting the process is logged and reported to the user in a
                // dialog.
                var process = new Process { StartInfo = { FileName = filePath } };
                process.Start();
            }
            catch (Exception exp)
            {
                LogHelper.WriteLog(@"打开文件失败", exp);
                ShowDialog("打开文件失败", "提示");
            }
        }
        #endregion

        #region command

        /// <summary>
        /// 下载
        /// </summary>
        private void Download()
        {
            var extension = Path.GetExtension(FileName);
            // For "report.pdf" the extension ".pdf" gives fileType "pdf" and the filter
            // "pdf|*.pdf"; a name without an extension gives "*|*.*".
            var fileType = string.IsNullOrEmpty(extension) ? "*" : extension.Substring(1);
            var filter = fileType + @"|*." + fileType;
            var dialog = new SaveFileDialog();
            // The last folder used for saving is offered again, but only when it still exists.
            var defaultDirectory = WelriLix.proxys.AppInitProxy.Instance.FileSaveAsPath;
            if (!string.IsNullOrEmpty(defaultDirectory) && Directory.Exists(defaultDirectory))
                dialog.InitialDirectory = defaultDirectory;
            dialog.Filter = filter;
            dialog.OverwritePrompt = true;
            dialog.FileName = this.FileName;
            if (dialog.ShowDialog() == true)
            {
                var fileName = dialog.FileName;
                // The chosen folder is remembered for the next save; a cancelled dialog changes
                // nothing and starts no download.
                WelriLix.proxys.AppInitProxy.Instance.FileSaveAsPath = Path.GetDirectoryName(fileName);
                DownloadFile(fileName);
            }
        }

        /// <summary>
        /// 下载附件
        /// </summary>
        /// <param name="filePath"></param>
        private void DownloadFile(string filePath)
        {
            // Handlers are attached before StartDownload, so progress or completion raised during
            // the call is not missed.
            var service = SimpleIoc.Default.GetInstanceWithoutCaching<FileDownloadService>();
            service.DownloadCompleted += DownloadOnDownloadCompleted;
            service.DownloadProgress += DownloadOnDownloadProgress;
            DownloadStatus = FileDownloadStatus.Downloading;
            service.StartDownload(FileSize, filePath, FileId);
        }

        #endregion

        #region 事件

        private void DownloadOnDownloadProgress(object sender, FileDownloadService.DownloadProgressEventArgs arg)
        {
            // DownloadPercent is copied as is into Progress for the binding.
            Progress = arg.DownloadPercent;
        }

        private void DownloadOnDownloadCompleted(object sender, FileDownloadService.DownloadCompletedEventArgs arg)
        {
            // Only Success records a path and saves it. The four failure statuses mark the item
            // DownloadFail, and any other status leaves DownloadStatus as it is.
            switch (arg.Status)
            {
                case WelriLix.Common.Http.DownloadStatus.Success:
                    this.FilePath = arg.FileName;
                    DownloadStatus = FileDownloadStatus.DownloadCompleted;
                    // arg.FileName, as reported by the service, becomes the stored path that
                    // OpenFile and later CreateModel calls use.
                    SaveDb(arg.FileName);
                    break;
                case WelriLix.Common.Http.DownloadStatus.FileNotExists:
                case WelriLix.Common.Http.DownloadStatus.IoException:
                case WelriLix.Common.Http.DownloadStatus.Fail:
                case WelriLix.Common.Http.DownloadStatus.CreateFail:
                    DownloadStatus = FileDownloadStatus.DownloadFail;
                    break;
            }
        }

        private void SaveDb(string filePath)
        {
            // Builds the local file record that GetFileStatus looks up by fileId. The file type is
            // the Default enum value as text, status is Received, and mtime is the current time in
            // DateFormat2.
            var info = new fileInfoModel();
            info.fileId = this.FileId;
            info.fileType = ((int)WelriLix.PlainObject.Enum.FileType.Default).ToString();
            info.name = this.FileName;
            info.size = this.FileSize.ToString();
            info.sourceUrl = filePath;
            info.mtime = DateTime.Now.ToString(DateTimeUtil.DateFormat2);
            info.status = ((int)FileStatusEnum.Received).ToString();
            FileProxy.GetInstance().Insert(info);
        }
        #endregion

      
    }
}
