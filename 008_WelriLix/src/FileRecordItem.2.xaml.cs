/*
 * Shows one transferred file in a chat list, with its name, type icon, size and a status label,
 * plus open, open-folder, resend, receive, save-as and cancel actions. SetFileInfo has to run
 * first, because refreshing the status and every action read the stored fileInfoModel. Button
 * clicks all go through the static FilePrecessDeglate, which opens files or folders, resends,
 * writes status to the database through FileProxy, or starts a download. During a download,
 * FileDownloadService events update the size label and then set FileStatus. That setter redraws
 * the item and, on success, saves the result and sends a receipt. The messenger registrations last
 * only while a download is running.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelriLix.PlainObject.Sqlite;
using WelriLix.Services;
using WelriLix.Services.FileService;
using WelriLix.PlainObject.Enum;
using System.IO;
using WelriLix.Model.BaseModel;
using WelriLix.ViewModels.Common;
using WelriLix.Common;
using System.Windows.Media;
using System.Drawing;
using WelriLix.Resource;
using WelriLix.HandleMessageModel.ControlWindows;
using GalaSoft.MvvmLight.Messaging;
using System.Runtime.InteropServices;
using WelriLix.proxys;
using GalaSoft.MvvmLight.Ioc;
using System.IO.MemoryMappedFiles;
using Microsoft.Win32;
using WelriLix.Views;
using WelriLix.facd;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.mediators;
using WelriLix.Common.Receive;
using WelriLix.Common.Http;
using Drawing = System.Drawing;
namespace WelriLix
{
    /// <summary>
    /// FileRecordItem.xaml 的交互逻辑
    /// </summary>    
    public partial class FileRecordItem : UserControl, IDisposable
    {

        public FileRecordItem()
        {
            InitializeComponent();
            this.Unloaded += UnloadHandler;
        }




        /// <summary>
        /// The file model is kept on unload, so the status, receive and open actions still work
        /// when the item is shown again.
        /// </summary>
        private void UnloadHandler(object sender, EventArgs e)
        {
            try
            {
                // Removing the handler means this runs at most once per subscription, since the
                // constructor adds it only once.
                this.Unloaded -= UnloadHandler;
            }
            catch { }
        }

        /// <summary>
        /// 是否在未接收箱里
        /// </summary>
        private bool isInUnReadBox = false;

        //文件是否有效天数
        public static uint ValidityDay = 7;
        /// <summary>
        /// Defaults to true, so a record with no usable mtime still counts as within its validity
        /// window and can be received or resent.
        /// </summary>
        private bool isValidityDay = true;

        public Filevo Filevo { get; set; }

        public string FromNo { get; set; }

        public string ToUserNo { get; set; }

        /// <summary>
        /// Compared against GetFileReceiveCountParam.Key so that only count requests for this key
        /// are answered.
        /// </summary>
        public string FileReceiveKey { get; set; }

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

        /// <summary>
        /// Set only by SetFileInfo. RefreshInfoByStatus and FilePrecessDeglate dereference it
        /// without a null check.
        /// </summary>
        private fileInfoModel fileModel = null;

        public fileInfoModel FileRecord
        {
            get
            {
                return fileModel;
            }
        }

        /// <summary>
        /// Write-only. The label and icon update is queued with BeginInvoke on the UI thread, so
        /// the setter can be called from any thread, but the change shows up asynchronously.
        /// </summary>
        public string FileName
        {
            set
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.lblFileName.Text = value;

                    ////替换为获取文件的图标
                    SetFileIcon(value);

                }));
            }
        }

        /// <summary>
        /// ExtractAssociatedIcon needs an existing path, and the shell icon depends only on the
        /// extension. So a zero-byte file with a fresh GUID name and the same extension is created
        /// in the temp folder. For example, "report.pdf" becomes "&lt;temp&gt;\&lt;32 hex
        /// chars&gt;.pdf".
        /// </summary>
        private void SetFileIcon(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return;

            fileName = Path.Combine(Path.GetTempPath(), string.Format("{0}{1}", Guid.NewGuid().ToString("N"), Path.GetExtension(fileName)));
            string path = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // File.Create returns an open stream, and disposing it at once releases the handle
            // before the icon is read.
            File.Create(fileName).Dispose();

            using (Drawing.Icon icon = Drawing.Icon.ExtractAssociatedIcon(fileName))
            {
                using (Drawing.Bitmap bitmap = icon.ToBitmap())
                {
                    this.imgFile.Source = WelriLix.Common.Common.ImageConvert.BitmapToBitmapSource(bitmap);
                }
            }
        }


        private FileDownloadService httpDownload = null;

        /// <summary>
        /// 开始接收文件
        /// </summary>
        /// <param name="fileId">文件id</param>
        /// <param name="filelocalpath">文件存储路径</param>
        public void StartRecvied(string fileId, string filelocalpath)
        {
            // Invoke is synchronous, so the receiving layout (only the cancel button visible) is
            // in place before the download begins.
            Dispatcher.Invoke(new Action(() =>
            {
                this.FileStatus = (int)FileStatusEnum.FILE_RECEIVING;
            }));

            // These registrations are removed in HttpDownloadOnDownloadCompleted, which ties the
            // cancel, count and offline listeners to the life of this download.
            this.RegistMessenger();

            // A service left over from an unfinished download is reused. After completion the
            // field is nulled, so the next receive creates a fresh instance with new event
            // subscriptions.
            if (httpDownload == null)
            {
                httpDownload = SimpleIoc.Default.GetInstanceWithoutCaching<FileDownloadService>();
                httpDownload.DownloadCompleted += HttpDownloadOnDownloadCompleted;
                httpDownload.DownloadProgress += HttpDownloadOnDownloadProgress;
            }

            // The expected byte count comes from fileModel.size, which has to be a numeric string
            // here. The target path is the sourceUrl chosen by the receive or save-as click.
            httpDownload.StartDownload(Convert.ToInt64(fileModel.size), filelocalpath, fileId, null, true);
        }

        /// <summary>
        /// 监听事件
        /// </summary>
        private void RegistMessenger()
        {
            // The bool payload is ignored: any message on this token cancels the active download.
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.SetFileReceiveCancelMessenger, SetFileReceiveCancel);//接受取消文件接收
            Messenger.Default.Register<GetFileReceiveCountParam>(this, MessengerTokenEnum.GetFileRecevingCount, GetFileReceivingCount);//获取正在接收的文件数量
            Messenger.Default.Register<State>(this, MessengerTokenEnum.OnUserStatusChanged, UserStatusChanged);//监听用户状态改变
        }

        /// <summary>
        /// Reacts only when the signed-in user goes offline and a download exists, and it passes
        /// that case to the service through Error().
        /// </summary>
        private void UserStatusChanged(State state)
        {
            if (state.UserNo != UserProxy.Instance.CurrentUserNo) return;
            if (state.UserState != UserState.Offfline) return;
            if (httpDownload == null) return;
            httpDownload.Error();
        }

        /// <summary>
        /// Broadcast counting: each item with a download in progress and a matching key adds one to
        /// the shared param. After the send, Count holds how many matching items are receiving. For
        /// example, two active items give Count 2.
        /// </summary>
        private void GetFileReceivingCount(GetFileReceiveCountParam param)
        {
            if (param.Key != this.FileReceiveKey) return;
            param.Count++;
        }

        /// <summary>
        /// 移除监听事件
        /// </summary>
        private void UnregisterMessenger()
        {
            Messenger.Default.Unregister(this);//取消监控
        }

        /// <summary>
        /// Has no effect when no download is running, because httpDownload is null between
        /// downloads.
        /// </summary>
        private void SetFileReceiveCancel(bool isCancel)
        {
            if(httpDownload==null)return;
            httpDownload.Cancel();
        }

        void HttpDownloadOnDownloadProgress(object sender, Common.Http.DownloadProgressEventArgs arg)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lblSize.Content = string.Format("({0}/{1})", arg.DownloadSizeStr, arg.FileSizeStr);
            }));
        }

        /// <summary>
        /// Unregistering and unhooking before touching the UI stops further cancel, count or
        /// progress callbacks for a finished transfer. Nulling httpDownload makes btnCancel_Click
        /// take its non-download path afterwards.
        /// </summary>
        private void HttpDownloadOnDownloadCompleted(object sender, Common.Http.DownloadCompletedEventArgs arg)
        {
            //取消监控
            UnregisterMessenger();

            httpDownload.DownloadCompleted -= HttpDownloadOnDownloadCompleted;
            httpDownload.DownloadProgress -= HttpDownloadOnDownloadProgress;
            httpDownload = null;

            // Cancel writes the cancelled status to the database itself, then updates the display.
            // Success sets FileStatus, and the setter refreshes with updatedb true, which saves
            // the result and sends the receipt. Error is shown as a file-creation failure, and any
            // other status as a general receive error.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (arg.Status)
                {
                    case DownloadStatus.Cancel://取消时
                        FilePrecessDeglate(this, FileProcessAction.FILE_RECV_CANCEL);
                        FileStatus = (int)FileStatusEnum.FILE_RECV_CANCEL;
                        break;
                    case DownloadStatus.Successed:
                        FileStatus = (int)FileStatusEnum.FILE_RECV_SUCCESS;
                        break;
                    case DownloadStatus.Error:
                        FileStatus = (int)FileStatusEnum.FILE_CREATE_ERROR;
                        break;
                    default:
                        FileStatus = (int)FileStatusEnum.FILE_RECV_ERROR;
                        break;
                }
            }));
        }

        private void DownloadingProessDelgate(string fileid, int type, object value)
        {

        }

        private int fileStatus = 0;

        /// <summary>
        /// Setting the current value again does nothing. A real change redraws the item with
        /// updatedb true, so changing it to FILE_RECV_SUCCESS also saves to the database and sends
        /// a receipt.
        /// </summary>
        public int FileStatus
        {
            get
            {
                return fileStatus;
            }

            set
            {
                if (fileStatus == value) return;
                fileStatus = value;
                this.RefreshInfoByStatus();
            }
        }

        private bool _isPcSend = false;
        private bool _isGroup = false;
        /// <summary>
        /// Only mtime years after 2015 are checked against ValidityDay. For example, with
        /// ValidityDay 7, a file stamped 10 days ago gets TotalDays 10 &gt; 7, so isValidityDay
        /// becomes false and an unreceived file shows as expired. A parse failure leaves the file
        /// valid.
        /// </summary>
        public void SetFileInfo(fileInfoModel data, bool isSelfPhoneSend, bool isGroup)
        {
            if (data == null) return;
            _isGroup = isGroup;
            this.fileModel = data;
            FileName = data.name;
            if (!string.IsNullOrEmpty(data.mtime))
            {
                try
                {
                    DateTime createTime = DateTime.Parse(data.mtime);
                    //接收的文件存在异常情况,服务器传输的时间数据为1601年
                    if (createTime.Year > 2015)
                    {
                        TimeSpan span = DateTime.Now - createTime;
                        isValidityDay = span.TotalDays <= ValidityDay;

                        if (!isValidityDay)
                        {
                            LogHelper.SaveLogInfo(this.GetType(), "#225文件信息异常##" + data.ToString(), LogHelper.LogLevel.ERROR);
                        }
                    }
                }
                catch (Exception ex)
                {
                    isValidityDay = true;
                    LogHelper.SaveLogInfo(this.GetType(), "已处理的异常#224#" + ex.ToString(), LogHelper.LogLevel.ERROR);
                }

            }
            else
            {
                isValidityDay = true;
            }

            // Written to the field rather than the property, and refreshed with updatedb false, so
            // loading a stored success record does not save it again or send another receipt.
            // data.status must be an integer string, or int.Parse throws.
            fileStatus = int.Parse(data.status);

            RefreshInfoByStatus(false);

            if (isSelfPhoneSend == false)
            {
                this.LabelPhone.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The size label shows a formatted byte count when size parses as a long; otherwise it
        /// shows the raw text in parentheses. spRecive is collapsed first so that only the
        /// receive-related branches show it again. Expired files (isValidityDay false) never get
        /// the receive panel back after cancel or error.
        /// </summary>
        private void RefreshInfoByStatus(bool updatedb = true)
        {
            long tempLong = 0;
            if (long.TryParse(fileModel.size, out tempLong))
            {
                lblSize.Content = WelriLix.Common.Http.HttpHelper.GetByteSizeStr(tempLong);
            }
            else
            {
                lblSize.Content = "(" + fileModel.size + ")";
            }
            spRecive.Visibility = Visibility.Collapsed;

            if (fileStatus == (int)FileStatusEnum.FILE_SENDED)
            {
                lblStatus.Content = "发送成功";
                this.spOpen.Visibility = Visibility.Visible;//打开文件
            }
            else if (fileStatus == (int)FileStatusEnum.FILE_ERROR)
            {
                lblStatus.Content = "发送失败";
                this.btnReSend.Visibility = Visibility.Visible;//重新发送
            }
            else if (fileStatus == (int)FileStatusEnum.FILE_OCCUPIED)
            {
                lblStatus.Content = "发送失败,文件被占用";
                this.btnReSend.Visibility = Visibility.Visible;//重新发送
            }
            else if (fileStatus == (int)FileStatusEnum.FILE_CANCLE)
            {
                lblStatus.Content = "发送取消";
                this.btnReSend.Visibility = Visibility.Visible;//重新发送
            }
            else if (fileStatus == (int)FileStatusEnum.FILE_UNRECV)
            {
                if (isValidityDay)
                {
                    spRecive.Visibility = Visibility.Visible;//默认状态允许接收操作
                    lblStatus.Content = "等待接收";
                    SetReceiveStatus(false);
                }
                else
                {
                    spReceiveAndSend.Visibility = Visibility.Collapsed;
                    lblStatus.Content = "文件已失效";
                    LogHelper.SaveLogInfo(this.GetType(), "#280#文件已失效,信息##" + fileModel.ToString(), LogHelper.LogLevel.ERROR);
                }
            }
            else if (fileStatus == (int)FileStatusEnum.FILE_RECV_SUCCESS)
            {
                lblStatus.Content = "接收成功";
                // Re-assigning the name refreshes the label and icon, picking up a name changed by
                // the numbered rename or the save-as dialog.
                this.FileName = fileModel.name;
                this.spOpen.Visibility = Visibility.Visible;//如果已经成功接收了那就打开文件按钮
                if (updatedb)
                {
                    //保存最后结果到数据库
                    FilePrecessDeglate(this, FileProcessAction.FILE_RECV_SUCCESSED);
                }

                SetReceiveStatus(false);
            }
            else if (fileStatus == (int)FileStatusEnum.FILE_RECV_CANCEL)
            {
                lblStatus.Content = "接收取消";
                SetReceiveStatus(false);
                if (isValidityDay)
                {
                    spRecive.Visibility = Visibility.Visible;
                }
            }
            else if (fileStatus == (int)FileStatusEnum.FILE_RECEIVING)
            {
                //接收中                
                lblStatus.Content = "接收中...";
                spRecive.Visibility = Visibility.Visible;
                SetReceiveStatus(true);
            }
            else if (fileStatus == (int)FileStatusEnum.FILE_RECV_ERROR)
            {
                //接收出错了
                lblStatus.Content = "接收出错了";
                if (isValidityDay)
                {
                    spRecive.Visibility = Visibility.Visible;
                }
                SetReceiveStatus(false);
            }
            else if (fileStatus == (int)FileStatusEnum.FILE_CREATE_ERROR)
            {
                //接收出错了
                lblStatus.Content = "接收文件出错，创建文件失败";
                if (isValidityDay)
                {
                    spRecive.Visibility = Visibility.Visible;
                }
                SetReceiveStatus(false);
            }
        }



        #region 文件菜单项和按钮的点击事件

        //打开文件
        //接收
        //保存
        //发送



        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            FilePrecessDeglate(this, FileProcessAction.FILE_OPEN);
        }

        private void btnReSend_Click(object sender, RoutedEventArgs e)
        {
            FilePrecessDeglate(this, FileProcessAction.FILE_RESEND);
        }

        private void btnOpenDir_Click(object sender, RoutedEventArgs e)
        {
            FilePrecessDeglate(this, FileProcessAction.FILE_OPEN_PATH);
        }


        #endregion

        /// <summary>
        /// During a download, cancelling goes through the service, and its completion event does
        /// the database write and status change. Before any download starts, both are done here
        /// directly.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            //cancel file receive
            if (this.httpDownload != null)
            {
                this.httpDownload.Cancel();
                return;
            }
            FilePrecessDeglate(this, FileProcessAction.FILE_RECV_CANCEL);
            this.FileStatus = (int)FileStatusEnum.FILE_RECV_CANCEL;
        }

        /// <summary>
        /// Saves into the default save-as folder under the file's bare name. If that path exists, a
        /// numbered name is used, and both sourceUrl and name are updated so the database and label
        /// match the file on disk.
        /// </summary>
        private void btnReciveFile_Click(object sender, RoutedEventArgs e)
        {
            //保存路径
            fileModel.sourceUrl = Path.Combine(WelriLix.proxys.AppInitProxy.Instance.FileSaveAsPath, Path.GetFileName(fileModel.name));
            if (System.IO.File.Exists(fileModel.sourceUrl))
            {
                FileInfo fileinfo = GetNewFileName(fileModel.sourceUrl);
                fileModel.sourceUrl = fileinfo.FullName;
                fileModel.name = fileinfo.Name;
            }

            //准备开始接收
            FilePrecessDeglate(this, FileProcessAction.FILE_RECV_START);
        }

        /// <summary>
        /// true shows only the cancel button; false shows receive and save-as and hides cancel.
        /// </summary>
        private void SetReceiveStatus(bool isStart)
        {
            var vi = isStart ? Visibility.Collapsed : Visibility.Visible;
            btnReciveFile.Visibility = vi;
            btnSaveFile.Visibility = vi;
            btnCancelDir.Visibility = isStart ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 文件转名,如果在生命周期内收到文件改名还需要进文件处理类中进行统一,日志
        /// </summary>
        /// <param name="srcFileName"></param>
        /// <returns></returns>
        private FileInfo GetNewFileName(string srcFileName)
        {
            // Tries "name(1).ext", "name(2).ext" and so on in the same folder until one is free.
            // For example, if "D:\Save\a.txt" and "D:\Save\a(1).txt" exist, the result is
            // "D:\Save\a(2).txt".
            if (!System.IO.File.Exists(srcFileName))
                return new FileInfo(srcFileName);
            string targetFileName = Path.GetFileNameWithoutExtension(srcFileName);
            FileInfo fileInfo = new FileInfo(srcFileName);
            int num = 1;
            while (true)
            {
                string testname = String.Format("{3}\\{0}({1}){2}", targetFileName, num, fileInfo.Extension, fileInfo.DirectoryName);
                if (!File.Exists(testname))
                    return new FileInfo(testname);
                ++num;
            }
        }

        //新的文件存储路径
        private void btnSaveFile_Click(object sender, RoutedEventArgs e)
        {
            // The text after the last dot becomes the dialog filter. For example,
            // "report.final.pdf" gives "pdf|*.pdf".
            string filevo = string.Empty;
            string[] Ary = System.Text.RegularExpressions.Regex.Split(fileModel.name.Trim(), @"\.");
            if (Ary.Length != 0)
            {
                filevo = Ary.Last();
            }

            string endfilevo = filevo + "|*." + filevo;

            SaveFileDialog saveFileDialog = new SaveFileDialog();

            /////////////保存文件的系统默认路径/////////////
            string initPath = WelriLix.proxys.AppInitProxy.Instance.FileSaveAsPath;

            saveFileDialog.InitialDirectory = initPath;
            saveFileDialog.Filter = endfilevo;
            saveFileDialog.OverwritePrompt = true;
            saveFileDialog.FileName = fileModel.name.Trim();

            bool? isok = saveFileDialog.ShowDialog();

            if (isok == true)
            {
                fileModel.sourceUrl = saveFileDialog.FileName;
                fileModel.name = saveFileDialog.SafeFileName;
                // The chosen folder becomes the new default, so later quick receives and dialogs
                // start there.
                WelriLix.proxys.AppInitProxy.Instance.FileSaveAsPath = Path.GetDirectoryName(saveFileDialog.FileName);

                //准备开始接收
                FilePrecessDeglate(this, FileProcessAction.FILE_RECV_START);
            }
        }


        /// <summary>
        /// 文件控制处理代码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="action"></param>
        public static void FilePrecessDeglate(FileRecordItem sender, FileProcessAction action)
        {
            // FileRecord must not be null here, which means SetFileInfo must have been called.
            string fileName = sender.FileRecord.name;
            string sourceurl = sender.FileRecord.sourceUrl;
            string fileId = sender.FileRecord.fileId;
            // Static dispatcher for every file action, keyed on the FileProcessAction value.
            // Database writes go through FileProxy, resends through ChatProcess2, and user-facing
            // errors through the "_promptMsgByUI" notification.
            switch (action)
            {
                case FileProcessAction.FILE_OPEN:
                    //打开文件
                    //尝试打开文件之前直接判断该路径的文件是否存在,不存在则提示文件被移除
                    if (!IoHelper.Exists(sourceurl.Trim()))
                    {
                        AppFacde.GetInstance().SendNotification("_promptMsgByUI", "该文件已经被删除或者移动到其他位置");
                        return;
                    }

                    // Process.Start with a bare path opens the file in the program Windows has
                    // registered for it.
                    Process.Start(sourceurl.Trim());
                    break;

                // While the file is still within its validity window, it is resent from the stored
                // Filevo. Otherwise it is resent from the local path, which must still exist.
                case FileProcessAction.FILE_RESEND:
                    //重发文件
                    if (sender.isValidityDay)
                    {
                        ChatProcess2.FileReSend(sender.ToUserNo, sender.Filevo, sender._isGroup);
                    }
                    else
                    {
                        if (!IoHelper.Exists(sourceurl.Trim()))
                        {
                            AppFacde.GetInstance().SendNotification("_promptMsgByUI", "该文件已经被删除或者移动到其他位置");
                            return;
                        }
                        ChatProcess2.FileReSend(sender.ToUserNo, sourceurl, sender._isGroup);
                    }
                    break;

                case FileProcessAction.FILE_OPEN_PATH:
                    if (string.IsNullOrEmpty(sourceurl))
                    {
                        AppFacde.GetInstance().SendNotification("_promptMsgByUI", "该文件夹已经被删除或者移动到其他位置");
                        return;
                    }
                    string path = Path.GetDirectoryName(sourceurl.Trim());
                    if (!IoHelper.DirectoryExists(path.Trim()))
                    {
                        AppFacde.GetInstance().SendNotification("_promptMsgByUI", "该文件夹已经被删除或者移动到其他位置");
                        return;
                    }
                    // If the file itself still exists, Explorer opens its folder with the file
                    // highlighted through "/select,". Otherwise only the folder is opened.
                    if (File.Exists(sourceurl))
                    {
                        string param = string.Format("/select,\"{0}\"", sourceurl);
                        Process.Start("Explorer", param);
                        return;
                    }

                    Process.Start(path);
                    break;

                case FileProcessAction.FILE_RECV_CANCEL:
                    //更新数据库状态为：取消
                    FileProxy.GetInstance().UpdateStatus(fileId, ((int)FileStatusEnum.FILE_RECV_CANCEL).ToString(), fileName, sourceurl);
                    break;
                //连接到服务器,同时告诉服务器开始下载文件了
                case FileProcessAction.FILE_RECV_START:
                    // When offline, this returns without a prompt, and the item keeps its current
                    // status and buttons.
                    if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offfline)
                    {
                        return;
                    }
                    sender.StartRecvied(sender.FileRecord.fileId, sourceurl);
                    break;

                case FileProcessAction.FILE_RECV_SUCCESSED:

                    //更新数据库状态为：Success
                    FileProxy.GetInstance().UpdateStatus(fileId, ((int)FileStatusEnum.FILE_RECV_SUCCESS).ToString(), fileName, sourceurl);

                    //发送文件已接收消息回执
                    ChatMediatorBase.SendFileReceiptMessage(sender.Filevo, sender.FromNo, sender.ToUserNo);
                    break;
            }
        }



        #region IDispose响应函数

        public void Dispose()
        {

        }
        #endregion
    }
}
