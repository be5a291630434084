/*
 * Shows one file transfer record in a chat list and drives its receive download. SetFileInfo loads
 * a fileInfoModel and its status. The FileStatus setter, or SetFileInfo directly, then calls
 * RefreshInfoByStatus, which sets the labels and which of the receive, open, resend and cancel
 * controls are visible. Button handlers and download callbacks all route through the static
 * FilePrecessDeglate. That method persists status through FileProxy, opens files or folders,
 * resends, or starts a download with StartRecvied. While a download runs, the item answers
 * Messenger broadcasts for cancel, receiving count and user status; it unregisters when
 * HttpDownloadHelper reports completion.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.Common;
using WelriLix.Common.Http;
using WelriLix.mediators;
using System.Windows.Media.Imaging;
using WelriLix.PlainObject.Enum;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.ViewModels.Common;
using WelriLix.Common.Receive;
using WelriLix.proxys;
namespace WelriLix
{
    /// <summary>
    /// FileRecordItem.xaml 的交互逻辑
    /// </summary>
    public partial class FileRecordItem : UserControl, IDisposable
    {
        private bool isInUnReadBox = false;
        private fileInfoModel fileModel = null;
        /// <summary>
        /// False when the record's mtime is more than ValidityDay days old. This hides the receive
        /// controls and changes resend to upload the local file instead of the Filevo.
        /// </summary>
        private bool isValidityDay = true;
        private bool _isPcSend = false;
        private HttpDownloadHelper httpDownload;
        /// <summary>
        /// Holds the raw integer status. It is compared against FileStatusEnum values in
        /// RefreshInfoByStatus, and SetFileInfo writes it directly so the setter's side effects are
        /// bypassed on load.
        /// </summary>
        private int fileStatus = 0;
        private bool _isGroup= false;

        public Filevo Filevo { get; set; }
        public string FromNo { get; set; }
        public string ToUserNo { get; set; }
        public string FileReceiveKey { get; set; }

        /// <summary>
        /// Shared by every item. It is the maximum age in days, compared against mtime, for a
        /// record to still be receivable.
        /// </summary>
        public static uint ValidityDay = 7;

        public FileRecordItem()
        {
            InitializeComponent();
            this.Unloaded += UnloadHandler;
        }
        /// <summary>
        /// Detaches itself so it runs only once. The file record is kept for when it is shown again.
        /// </summary>
        private  void UnloadHandler(object sender, EventArgs e)
        {
            try
            {
                this.Unloaded -= UnloadHandler;
            }
            catch { }
        }


        public bool IsInUnReadBox
        {
            get
            {
                return isInUnReadBox;
            }
            set
            {
                isInUnReadBox = value;
            }
        }

        public fileInfoModel FileRecord
        {
            get
            {
                return fileModel;
            }
        }

        public string FileName
        {
            set
            {
                // Posts the update to the UI thread, so the name can be set from any thread. The
                // label and icon change later, not during the call.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    lblFileName.Text = value;
                    SetFileIcon(value);
                }));
            }
        }

        private void SetFileIcon(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            // Creates an empty temporary file that has only the original extension, so the shell
            // supplies the icon associated with that file type. For example, "report.docx" becomes
            // "<guid>.docx" in the temp folder.
            fileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"{Guid.NewGuid().ToString("N")}{System.IO.Path.GetExtension(fileName)}");
            System.IO.File.Create(fileName).Dispose();
            using (var icon = System.Drawing.Icon.ExtractAssociatedIcon(fileName))
            using (var bmp = icon.ToBitmap())
            {
                imgFile.Source = Common.Common.ImageConvert.BitmapToBitmapSource(bmp);
            }
        }

        public void StartRecvied(string fileserverurl, string filelocalpath)
        {
            // Invoke is synchronous, so the Downloading status and the visible cancel button are
            // in place before the download begins.
            this.Dispatcher.Invoke((Action)(()=>
            {
                FileStatus = (int)FileStatusEnum.Downloading;
            }));
            


            RegistMessenger();
            if (httpDownload==null)
            {
                httpDownload = new HttpDownloadHelper();
                httpDownload.DownloadCompleted += HttpDownloadOnDownloadCompleted;
                httpDownload.DownloadProgress += HttpDownloadOnDownloadProgress;
            }
            // SetFileInfo must have run first, because the expected size is read from
            // fileModel.size. The helper is created and hooked only once per download, because the
            // completion handler sets it back to null.
            httpDownload.StartDownload(Convert.ToInt64(fileModel.size), filelocalpath, fileserverurl);
        }

        private void RegistMessenger()
        {
            // These subscriptions exist only while a download is active. They are added here and
            // removed in HttpDownloadOnDownloadCompleted, so idle items ignore these broadcasts.
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.SetFileReceiveCancel, SetFileReceiveCancel);
            Messenger.Default.Register<GetFileReceiveCountParam>(this, MessengerTokenEnum.GetFileReceivingCount, GetFileReceivingCount);
            Messenger.Default.Register<State>(this, MessengerTokenEnum.UserStatusChanged, UserStatusChanged);
        }
        private void UserStatusChanged(State state)
        {
            // Acts only when the current user goes Offline. It then reports the running download
            // as an error through ErrorDownload, which leads to the completion callback.
            if (state.UserNo != UserProxy.Instance.CurrentUserNo)
            {
                return;
            }
            if (state.UserState != UserState.Offline)
            {
                return;
            }

            if (httpDownload == null)
            {
                return;
            }
            httpDownload.ErrorDownload();
        }

        private void GetFileReceivingCount(GetFileReceiveCountParam param)
        {
            if (param.Key!=FileReceiveKey)
            {
                return;
            }
            // The broadcaster passes one shared parameter object, and every downloading item with
            // the same FileReceiveKey adds one. After the send, Count equals the number of active
            // receives for that key.
            param.Count++;
        }
        private void UnregisterMessenger()
        {
            Messenger.Default.Unregister(this);
        }


        private void SetFileReceiveCancel(bool isCancel)
        {
            if (httpDownload == null)
            {
                return;
            }

            // The payload value is not checked. The flag only asks the helper to stop, and the
            // final Cancel status is applied when DownloadCompleted fires.
            httpDownload.IsCancelDownload = true;
        }
        private void HttpDownloadOnDownloadProgress(object sender, WelriLix.Common.Http.DownloadProgressEventArgs arg)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                lblSize.Content = string.Format("({0}/{1})", arg.DownloadSizeStr, arg.FileSizeStr);
            }));
        }

        private void HttpDownloadOnDownloadCompleted(object sender, DownloadCompletedEventArgs arg)
        {
            // Unregisters and detaches before touching the UI. Nulling httpDownload lets a later
            // receive build a fresh helper, and makes btnCancel use its no-download path.
            UnregisterMessenger();
            httpDownload.DownloadCompleted -= HttpDownloadOnDownloadCompleted;
            httpDownload.DownloadProgress -= HttpDownloadOnDownloadProgress;
            httpDownload = null;
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                switch (arg.Status)
                {
                    // A cancelled download first persists the Cancel status through FileProxy,
                    // then shows it locally.
                    case DownloadStatus.CancelDownload:
                        FilePrecessDeglate(this, FileProcessAction.取消接收文件);
                        FileStatus = (int)FileStatusEnum.Cancel;
                        break;
                    case DownloadStatus.Success:
                        FileStatus = 101;
                        break;
                    case DownloadStatus.IoException:
                        FileStatus = (int)FileStatusEnum.DownloadSaveFileFailure;
                        break;
                    default:
                        FileStatus = (int)FileStatusEnum.DownloadFailure;
                        break;
                }
            }));
        }

        private void DownloadingProessDelgate(string fileid, int type, object value)
        {
        }

        public int FileStatus
        {
            get { return fileStatus; }
            set
            {
                // Unchanged values skip the refresh. Otherwise RefreshInfoByStatus runs with
                // updatedb true, so moving to Received updates the record and sends a receipt.
                if (fileStatus == value)
                {
                    return;
                }
                fileStatus = value;
                RefreshInfoByStatus();
            }
        }


        public void SetFileInfo(fileInfoModel data, bool isSelfPhoneSend, bool isGroup)
        {
            if (data == null)
                return;
            _isGroup = isGroup;
            fileModel = data;
            this.FileName = data.name;


            if (!string.IsNullOrEmpty(data.mtime))
            {
                try
                {
                    DateTime dateTime = DateTime.Parse(data.mtime);
                    // Dates in 2015 or earlier skip the age check and keep the current flag. For
                    // example, an mtime 10 days old gives TotalDays of about 10, which is more
                    // than 7, so the file is marked expired and logged. A parse failure marks it
                    // valid.
                    if (dateTime.Year > 2015)
                    {
                        TimeSpan ts1 = DateTime.Now - DateTime.Parse(data.mtime);
                        this.isValidityDay = (ts1.TotalDays <= FileRecordItem.ValidityDay);
                        if (!isValidityDay)
                        {
                            LogHelper.SaveLogInfo(this.GetType(), "#225文件信息异常##" + data.ToString(), LogHelper.LogLevel.ERROR);
                        }
                    }
                }

                catch (Exception ex)
                {
                    this.isValidityDay = true;
                    LogHelper.SaveLogInfo(this.GetType(), "已处理的异常#224#" + ex.ToString(), LogHelper.LogLevel.ERROR);
                }
            }
            else
            {
                this.isValidityDay = true;
            }
            // The status must be an integer string, or int.Parse throws after the name and
            // validity are already applied. Writing the field and refreshing with updatedb false
            // avoids a database update and receipt when a Received record is only being displayed.
            this.fileStatus = int.Parse(data.status);
            RefreshInfoByStatus(false);
            if (!isSelfPhoneSend)
            {
                LabelPhone.Visibility = Visibility.Collapsed;
            }
        }

        private void RefreshInfoByStatus(bool updatedb = true)
        {
            long fileSizeInt = 0;
            // A numeric size is formatted by HttpHelper. Any other text is shown as-is in
            // parentheses, for example "(unknown)".
            if (long.TryParse(fileModel.size, out fileSizeInt))
            {
                lblSize.Content = HttpHelper.GetByteSizeStr(fileSizeInt);
            }
            else
            {
                lblSize.Content = "(" + fileModel.size + ")";
            }

            // The receive panel is collapsed first, and only the branches that allow receiving
            // show it again.
            spRecive.Visibility = System.Windows.Visibility.Collapsed;

            if (fileStatus == (int)FileStatusEnum.Success)
            {
                lblStatus.Content = "发送成功";
                spOpen.Visibility = Visibility.Visible;
            }
            else if (fileStatus == (int)FileStatusEnum.SendFailure)
            {
                lblStatus.Content = "发送失败";
                this.btnReSend.Visibility = Visibility.Visible;
            }
            else if (fileStatus == (int)FileStatusEnum.FileOccupied)
            {
                lblStatus.Content = "发送失败,文件被占用";
                this.btnReSend.Visibility = Visibility.Visible;
            }
            else if (fileStatus == (int)FileStatusEnum.AutoCancel)
            {
                lblStatus.Content = "发送取消";
                this.btnReSend.Visibility = Visibility.Visible;
            }

            else if (fileStatus == (int)FileStatusEnum.Prepare)
            {

                // A waiting file past its validity period cannot be received. The whole
                // receive-and-send panel is collapsed and the state is logged.
                if (isValidityDay)
                {
                    spRecive.Visibility = System.Windows.Visibility.Visible;
                    this.lblStatus.Content = "等待接收";
                    SetReceiveStatus(false);
                }
                else
                {
                    spReceiveAndSend.Visibility = System.Windows.Visibility.Collapsed;
                    this.lblStatus.Content = "文件已失效";
                    LogHelper.SaveLogInfo(this.GetType(), "#280#文件已失效,信息##" + fileModel.ToString(), LogHelper.LogLevel.ERROR);
                }
            }
            else if (fileStatus == (int)FileStatusEnum.Received)
            {
                this.lblStatus.Content = "接收成功";
                this.FileName = fileModel.name;
                spOpen.Visibility = Visibility.Visible;

                // The database update and sender receipt run only for status changes that go
                // through the setter, not when SetFileInfo loads a record.
                if (updatedb)
                {
                    FilePrecessDeglate(this, FileProcessAction.更新文件记录);
                }
                SetReceiveStatus(false);

            }
            else if (fileStatus == (int)FileStatusEnum.Cancel)
            {
                this.lblStatus.Content = "接收取消";
                SetReceiveStatus(false);
                if (isValidityDay)
                {
                    spRecive.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else if (fileStatus == (int)FileStatusEnum.Downloading)
            {
                this.lblStatus.Content = "接收中...";
                spRecive.Visibility = System.Windows.Visibility.Visible;
                SetReceiveStatus(true);
            }
            else if (fileStatus == (int)FileStatusEnum.DownloadFailure)
            {
                this.lblStatus.Content = "接收出错了";
                if (isValidityDay)
                {
                    spRecive.Visibility = System.Windows.Visibility.Visible;
                }
                SetReceiveStatus(false);
            }
            else if (fileStatus == (int)FileStatusEnum.DownloadSaveFileFailure)
            {
                this.lblStatus.Content = "接收文件出错，创建文件失败";
                if (isValidityDay)
                {
                    spRecive.Visibility = System.Windows.Visibility.Visible;
                }
                SetReceiveStatus(false);
            }
        }

        #region 按钮响应事件

        #region  聊天框
        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            FilePrecessDeglate(this, FileProcessAction.打开文件);
        }

        private void btnReSend_Click(object sender, RoutedEventArgs e)
        {
            FilePrecessDeglate(this, FileProcessAction.重新下载);
        }

        private void btnOpenDir_Click(object sender, RoutedEventArgs e)
        {
            FilePrecessDeglate(this, FileProcessAction.打开文件夹);
        }
        #endregion

        #region  取消传送文件

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // While downloading, cancelling only sets the helper's flag, and the completion
            // handler persists Cancel. With no download, the Cancel status is saved and shown
            // immediately.
            if (httpDownload != null)
            {
                httpDownload.IsCancelDownload = true;
                return;
            }
            FilePrecessDeglate(this, FileProcessAction.取消接收文件);
            FileStatus = (int)FileStatusEnum.Cancel;
        }

        #endregion

        #region 接收文件

        private void btnReciveFile_Click(object sender, RoutedEventArgs e)
        {
            // If the target path is already taken, the record is repointed to a numbered free name
            // before receiving. The action used then receives straight to that path without
            // filling in a default location.
            if (System.IO.File.Exists(fileModel.sourceUrl))
            {
                var fi = this.GetNewFileName(fileModel.sourceUrl);
                fileModel.sourceUrl = fi.FullName;
                fileModel.name =fi.Name;
                FilePrecessDeglate(this, FileProcessAction.针对重名的自动接收);
            }
            else
            {
                FilePrecessDeglate(this, FileProcessAction.接收文件);
            }
                
        }

        private void SetReceiveStatus(bool isStart)
        {
            Visibility visibility1 = isStart ? Visibility.Collapsed : Visibility.Visible;
            btnReciveFile.Visibility = btnSaveFile.Visibility = visibility1;
            btnCancelDir.Visibility = isStart ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        private System.IO.FileInfo GetNewFileName(string srcFileName)
        {
            if (!System.IO.File.Exists(srcFileName))
            {
                return new System.IO.FileInfo(srcFileName);
            }
            var fileName = System.IO.Path.GetFileNameWithoutExtension(srcFileName);
            var fi = new System.IO.FileInfo(srcFileName);
            var i = 1;
            while (true)
            {
                // Tries numbered names in the same folder until one does not exist. For example,
                // if both "C:\d\a.txt" and "C:\d\a(1).txt" exist, the method returns
                // "C:\d\a(2).txt".
                var tempFileName = $@"{fi.DirectoryName}\{fileName}({i}){fi.Extension}";
                if (!System.IO.File.Exists(tempFileName))
                {
                    return new System.IO.FileInfo(tempFileName);
                }
                i++;
            }
        }

        private void btnSaveFile_Click(object sender, RoutedEventArgs e)
        {
            string extension = string.Empty;
            // The extension is the text after the last dot. "a.tar.gz" gives "gz", and a name with
            // no dot gives the whole name, so the filter becomes "readme|*.readme".
            string[] tempArray = Regex.Split(fileModel.name.Trim(), "\\.");
            if (tempArray.Length>0)
            {
                extension = tempArray.Last();
            }

            string filter = $"{extension}|*.{extension}";
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();

            //获取另存为时的默认路径
            var defaultPath = AppInitProxy.Instance.FileSaveAsPath;
            // Prefers the last save-as folder if it still exists, and otherwise falls back to the
            // folder of the record's current path.
            if (!string.IsNullOrEmpty(defaultPath)&&System.IO.Directory.Exists(defaultPath))
            {
                dialog.InitialDirectory = defaultPath;
            }
            else
            {
                dialog.InitialDirectory = System.IO.Path.GetDirectoryName(fileModel.sourceUrl);
            }
            dialog.Filter = filter;
            dialog.OverwritePrompt = true;
            dialog.FileName = fileModel.name.Trim();

            
            if (dialog.ShowDialog() == true)
            {
                fileModel.sourceUrl = dialog.FileName;
                fileModel.name = dialog.SafeFileName;
                // Remembers the chosen folder for the next save-as dialog, then receives straight
                // to the chosen path.
                AppInitProxy.Instance.FileSaveAsPath = System.IO.Path.GetDirectoryName(dialog.FileName);
                FilePrecessDeglate(this, FileProcessAction.针对重名的自动接收);
            }
        }
        #endregion

        #endregion

        #region 静态方法

        /// <summary>
        /// Runs one user or download action for the given item. The name, path and id are read at
        /// entry, and the receive case may fill in the path. Missing files or folders produce a UI
        /// prompt instead of an exception. The two receive actions do nothing while the current
        /// user is Offline.
        /// </summary>
        public static void FilePrecessDeglate(FileRecordItem sender, FileProcessAction action)
        {
            string fileName = sender.FileRecord.name;
            string sourceUrl = sender.FileRecord.sourceUrl;
            string fileId = sender.FileRecord.fileId;


            switch (action)
            {
                case FileProcessAction.打开文件:
                    {
                        if (!IoHelper.Exists(sourceUrl.Trim()))
                        {
                            facd.AppFacde.GetInstance().SendNotification("_promptMsgByUI", "该文件已经被删除或者移动到其他位置");
                            return;
                        }
                        System.Diagnostics.Process.Start(sourceUrl.Trim());
                        break;
                    }
                case FileProcessAction.重新下载:
                    {
                        // A file still within its validity period is resent from its Filevo. An
                        // expired one can be resent only from the local file, which must still
                        // exist.
                        if (sender.isValidityDay)
                        {
                            ChatProcess2.FileReSend(sender.ToUserNo, sender.Filevo,sender._isGroup);
                        }
                        else
                        {
                            if (!IoHelper.Exists(sourceUrl.Trim()))
                            {
                                facd.AppFacde.GetInstance().SendNotification("_promptMsgByUI", "该文件已经被删除或者移动到其他位置");
                                return;
                            }
                            ChatProcess2.FileReSend(sender.ToUserNo, sourceUrl,sender._isGroup);
                        }
                        break;
                    }
                case FileProcessAction.打开文件夹:
                    {
                        if (string.IsNullOrEmpty(sourceUrl))
                        {
                            facd.AppFacde.GetInstance().SendNotification("_promptMsgByUI", "该文件夹已经被删除或者移动到其他位置");
                            break;
                        }
                        string dirname = System.IO.Path.GetDirectoryName(sourceUrl.Trim());
                        if (!IoHelper.DirectoryExists(dirname.Trim()))
                        {
                            facd.AppFacde.GetInstance().SendNotification("_promptMsgByUI", "该文件夹已经被删除或者移动到其他位置");
                            break;
                        }
                        // Explorer's /select argument opens the folder with the file highlighted.
                        // If the file is gone but the folder remains, only the folder is opened.
                        if (System.IO.File.Exists(sourceUrl))
                        {
                            String pathandfilename = string.Format("/select,\"{0}\"", sourceUrl);
                            System.Diagnostics.Process.Start("Explorer", pathandfilename);
                        }
                        else
                        {
                            System.Diagnostics.Process.Start(dirname);
                        }
                        break;
                    }
                case FileProcessAction.取消接收文件:
                    proxys.FileProxy.GetInstance().UpdateStatus(fileId, ((int)FileStatusEnum.Cancel).ToString(), fileName, sourceUrl);
                    break;
                case FileProcessAction.接收文件:
                    //判断状态
                    if(proxys.UserStatusProxy.Instance.CurrentUserStatus().UserState != UserState.Offline)
                    {
                        if (string.IsNullOrEmpty(sourceUrl))
                        {
                            // With no stored path, the file is saved under
                            // ChatProcess2.FileSaveDir using the name's file-name part. The path
                            // is also written back to the record, so later actions use it.
                            sourceUrl = ChatProcess2.FileSaveDir + System.IO.Path.GetFileName(sender.FileRecord.name);
                            sender.FileRecord.sourceUrl = sourceUrl;
                        }
                        string urlarg = ChatProcess2.GetImageDownloadUrlArg(sender.FileRecord.fileId);
                        sender.StartRecvied(urlarg,sourceUrl);
                    }
                    break;
                case FileProcessAction.针对重名的自动接收:
                    //判断状态
                    if (proxys.UserStatusProxy.Instance.CurrentUserStatus().UserState != UserState.Offline)
                    {

                        // The save-as and rename paths have already set sourceUrl, so the download
                        // goes straight to that path.
                        var newFileName = sender.FileRecord.sourceUrl;
                        string urlarg = ChatProcess2.GetImageDownloadUrlArg(sender.FileRecord.fileId);
                        sender.StartRecvied(urlarg, newFileName);
                    }
                    break;
                case FileProcessAction.更新文件记录:
                    // Persists Received with the current name and path. It then sends a file
                    // receipt message to the original sender using the item's Filevo, FromNo and
                    // ToUserNo.
                    proxys.FileProxy.GetInstance().UpdateStatus(fileId, ((int)FileStatusEnum.Received).ToString(), fileName, sourceUrl);
                    PlainObject.MvcModel.Message.Filevo vo = sender.Filevo;
                    string fromNo = sender.FromNo;
                    string toUserNo = sender.ToUserNo;
                    ChatMediatorBase.SendFileReceiptMessage(vo, fromNo, toUserNo);
                    break;
                default:
                    break;
            }
        }

        #endregion
        public void Dispose()
        {
        }
    }
}
