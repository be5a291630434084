/*
 * Backs one file entry in a chat record, for files the user sent and for files offered to them for
 * online receipt. The constructor stores the record data and calls InitModel, which chooses a
 * branch. Sent files take their status from the local file-info store. Incoming files first ask
 * over the messenger for an active receive helper, and without one they fall back to the stored
 * status. With a helper, the model subscribes to its progress and completion events and registers
 * messenger handlers for page-close cancel, receive counting and peer going offline; completion
 * removes those handlers and persists the final status.
 */
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common.Common;
using WelriLix.Common.FileTransfer;
using WelriLix.Common.Receive;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.ViewModels.Common;
using System;
using WelriLix.Common.Http;
using Microsoft.Win32;
using System.Linq;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace WelriLix.ViewModels
{
    public class FileRecordControlModel : CommonModelBase
    {
        #region property
        /// <summary>
        /// Backing field for FileName; the setter also rebuilds the icon from its extension.
        /// </summary>
        private string _fileName;
        private string _speed;
        private string _fileSizeStr;
        private string _receiveFileSizeStr;
        private bool _isStartReceive;
        private string _status;
        private bool _canReceive;
        private bool _canOpenFile;
        /// <summary>
        /// Full local path used by open, open-folder and resend; it comes from the stored sourceUrl
        /// or from the target chosen when receiving.
        /// </summary>
        private string _filePath;
        /// <summary>
        /// SendInfo.Key identifies this file both in the file-info store and in the active-receive
        /// lookup.
        /// </summary>
        private OnLineFileVo _fileVo;
        private bool _isSendMsg;
        private string _targetId;
        /// <summary>
        /// Set only when InitModel finds an active helper for this file; Receive(string) does
        /// nothing while it is null.
        /// </summary>
        private IFileReceiveHelper _receiveHelper;
        /// <summary>
        /// Compared with GetFileReceiveCountParam.Key so that only entries of the matching session
        /// add to the count.
        /// </summary>
        private string _fileReceiveKey;
        private bool _canCancel;
        private BitmapSource _image;
        public BitmapSource Image
        {
            get { return _image; }
            set { Set("Image", ref _image, value); }
        }
        private bool _isGroup;

        public bool CanCancel
        {
            get { return _canCancel; }
            set { Set("CanCancel", ref _canCancel, value); }
        }
        /// <summary>
        /// Set true only by send statuses 10, 11 and 12 in SetSendFileInfo.
        /// </summary>
        private bool _canReSend;
        public bool CanReSend
        {
            get { return _canReSend; }
            set { Set(() => CanReSend, ref _canReSend, value); }
        }
        public bool CanOpenFile
        {
            get { return _canOpenFile; }
            set { Set("CanOpenFile", ref _canOpenFile, value); }
        }

        public bool CanReceive
        {
            get { return _canReceive; }
            set { Set("CanReceive", ref _canReceive, value); }
        }

        public string Status
        {
            get { return _status; }
            set { Set("Status", ref _status, value); }
        }

        public bool IsStartReceive
        {
            get { return _isStartReceive; }
            set { Set("IsStartReceive", ref _isStartReceive, value); }
        }

        public string ReceiveFileSizeStr
        {
            get { return _receiveFileSizeStr; }
            set { Set("ReceiveFileSizeStr", ref _receiveFileSizeStr, value); }
        }

        public string FileSizeStr
        {
            get { return _fileSizeStr; }
            set { Set("FileSizeStr", ref _fileSizeStr, value); }
        }

        public string Speed
        {
            get { return _speed; }
            set { Set("Speed", ref _speed, value); }
        }

        /// <summary>
        /// The setter calls SetFileIcon after Set, so every assignment, even of the same name,
        /// creates a new icon.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                Set("FileName", ref _fileName, value);
                SetFileIcon();
            }
        }
        #endregion


        #region command

        public ICommand ReceiveCommand { get; set; }
        public ICommand ReceiveAsCommand { get; set; }
        public ICommand CancelReceiveCommand { get; set; }
        public ICommand OpenFileCommand { get; set; }
        public ICommand OpenFileDirCommand { get; set; }
        public ICommand ReSendCommand { get; set; }
        #endregion

        /// <summary>
        /// All decisions about which state to show happen in InitModel, so the arguments must be
        /// final when the constructor runs.
        /// </summary>
        public FileRecordControlModel(OnLineFileVo fileVo, bool isSendMsg, string targetId, string fileReceiveKey, bool isGroup)
        {
            _fileVo = fileVo;
            _isSendMsg = isSendMsg;
            _targetId = targetId;
            _fileReceiveKey = fileReceiveKey;
            _isGroup = isGroup;
            InitModel();
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
        }
        /// <summary>
        /// Each command maps directly to a private method; none has a CanExecute predicate, so
        /// enabling is left to the Can* properties.
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            ReceiveCommand = new RelayCommand(Receive);
            ReceiveAsCommand = new RelayCommand(ReceiveAs);
            CancelReceiveCommand = new RelayCommand(CancelReceive);
            OpenFileCommand = new RelayCommand(OpenFile);
            OpenFileDirCommand = new RelayCommand(OpenFileDir);
            ReSendCommand = new RelayCommand(ReSend);
        }

        private void InitModel()
        {
            // Computed before branching, so every branch shows the total size.
            FileSizeStr = HttpHelper.GetByteSizeStr(_fileVo.SendInfo.FileSize);
            if (_isSendMsg)
            {
                FileName = _fileVo.SendInfo.FileName;
                CanReceive = false;
                // A stored record means the send got far enough to be saved, so its sourceUrl is
                // the local file to open or resend.
                var fileModel = GetFileModel();
                if (fileModel != null)
                {
                    CanOpenFile = true;
                    _filePath = fileModel.sourceUrl;
                    SetSendFileInfo(fileModel.status);
                }
                else
                {
                    CanOpenFile = false;
                    // With no stored record the send is shown as failed (status 10), which also
                    // enables resend.
                    SetSendFileInfo(10);
                }
                return;
            }

            // MvvmLight delivers Send synchronously, so any handler has already filled
            // FileReceiveHelper when the next line reads it.
            var param = new OnLineReceiveParam();
            param.Key = _fileVo.SendInfo.Key;
            Messenger.Default.Send(param, MessengerTokenEnum.GetOnLineReceiveInfo);

            if (param.FileReceiveHelper != null)//正在接收
            {
                FileName = _fileVo.SendInfo.FileName;
                CanReceive = true;
                CanOpenFile = false;
                CanCancel = true;
                // Status 0 shows the waiting text until the user starts receiving.
                SetReceiveFileInfo(0);

                _receiveHelper = param.FileReceiveHelper;
                _receiveHelper.FileTransferCompleted += ReceiveHelperOnFileTransferCompleted;
                _receiveHelper.FileTransferProgress += ReceiveHelperOnFileTransferProgress;
                // Persists status 0, so the store reflects a pending offer even before the user
                // acts.
                InsertNoReceiveStatus();
                RegistPageSearchMessenger();
                return;
            }

            // No active helper means this offer cannot be received from here anymore; only the
            // stored outcome is shown.
            CanReceive = false;
            var model = GetFileModel();
            if (model != null)
            {
                FileName = model.name;
                // Opening is allowed only when the stored status parses to 101, and only then is
                // sourceUrl taken as the file path.
                CanOpenFile = SetReceiveFileInfo(model.status);
                if (CanOpenFile)
                {
                    _filePath = model.sourceUrl;
                }
            }
            else
            {
                FileName = _fileVo.SendInfo.FileName;
                FileSizeStr = HttpHelper.GetByteSizeStr(_fileVo.SendInfo.FileSize);
                CanOpenFile = false;
                // With neither a helper nor a stored record, status 1 is shown.
                SetReceiveFileInfo(1);
            }
        }

        /// <summary>
        /// Progress is marshalled through SyncContextPost so the bound Speed and size text change
        /// on the context that owns the view.
        /// </summary>
        private void ReceiveHelperOnFileTransferProgress(object sender, FileTransferProgressEventArgs arg)
        {
            SyncContextPost(() =>
            {
                Speed = arg.Speed;
                ReceiveFileSizeStr = arg.TransferSizeStr;
            });
        }

        private void ReceiveHelperOnFileTransferCompleted(object sender, FileTransferCompletedEventArgs arg)
        {
            // Unregistering first keeps a later page-close cancel, count query or offline notice
            // from reaching a finished transfer.
            UnregisterPageSearchMessenger();
            IsStartReceive = false;
            CanCancel = false;
            CanReceive = false;
            // The helper's completion status is mapped to the stored numeric code before it is
            // persisted and displayed; 101 is the success code.
            int status = XMPPServerProxy.GetFileReceiveStatus(arg.Status);
            InsertReceveStatus(status);

            // Converting back to string goes through the parsing overload and yields the same
            // code; it returns true only for 101.
            if (SetReceiveFileInfo(status.ToString()))
            {
                CanOpenFile = true;
            }
        }

        /// <summary>
        /// Returns the first stored record for this file key, or null when the store returns no
        /// list or an empty one.
        /// </summary>
        private fileInfoModel GetFileModel()
        {
            var list = FileProxy.GetInstance().GetFileInfo(_fileVo.SendInfo.Key);
            if (list != null)
            {
                return list.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// When parsing fails int.TryParse leaves status at 0, so a null or non-numeric stored
        /// status shows the waiting text.
        /// </summary>
        private bool SetReceiveFileInfo(string fileStatus)
        {
            var status = 0;
            int.TryParse(fileStatus, out status);
            return SetReceiveFileInfo(status);
        }

        /// <summary>
        /// Returns true only for 101, the one case where the received file can be opened. Codes not
        /// listed leave Status as it was and return false.
        /// </summary>
        private bool SetReceiveFileInfo(int status)
        {
            var flag = false;
            switch (status)
            {
                case 101:
                    Status = "接收成功";
                    flag = true;
                    break;
                case 6:
                    Status = "接收出错了";
                    break;
                case 14:
                    Status = "对方已转为离线发送";
                    break;
                case 1:
                    Status = "接收中...";
                    break;
                case 0:
                    Status = "等待接收";
                    break;
                case 12:
                    Status = "发送取消";
                    break;
                case 2:
                    Status = "接收取消";
                    break;
            }
            return flag;
        }

        /// <summary>
        /// A non-numeric status becomes 0, which matches no case below, so Status stays unchanged.
        /// </summary>
        private void SetSendFileInfo(string fileStatus)
        {
            var status = 0;
            int.TryParse(fileStatus, out status);
            SetSendFileInfo(status);
        }

        /// <summary>
        /// Codes 10, 11 and 12 enable resend; 2 and 100 only set the text and leave CanReSend as it
        /// was.
        /// </summary>
        private void SetSendFileInfo(int status)
        {
            switch (status)
            {
                case 10:
                    Status = "发送失败";
                    CanReSend = true;
                    break;
                case 12:
                    Status = "发送取消";
                    CanReSend = true;
                    break;
                case 2:
                    Status = "接收取消";
                    break;
                case 11:
                    Status = "发送失败,文件被占用";
                    CanReSend = true;
                    break;
                case 100:
                    Status = "发送成功";
                    break;
            }
        }

        /// <summary>
        /// ExtractAssociatedIcon needs an existing file, so an empty temp file with the same
        /// extension and a GUID name is created; for example "report.pdf" becomes a 32-digit name
        /// ending in ".pdf" under the temp folder. The file is deleted inside the posted callback
        /// only after the icon is extracted, so the delete must stay after the extraction.
        /// </summary>
        private void SetFileIcon()
        {
            var fileName = _fileName;
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            fileName = Path.Combine(Path.GetTempPath(), string.Format("{0}{1}", Guid.NewGuid().ToString("N"), Path.GetExtension(fileName)));
            File.Create(fileName).Dispose();

            SyncContextPost(() =>
            {
                var bitmap = Icon.ExtractAssociatedIcon(fileName).ToBitmap();
                WelriLix.Common.IoHelper.DeleteFile(fileName);
                Image = ImageConvert.BitmapToBitmapSource(bitmap);
            });
        }

        private void OpenFileDir()
        {
            try
            {
                // An empty path means no local file was ever recorded for this entry.
                if (string.IsNullOrEmpty(_filePath))
                {
                    ShowDialog("该文件夹已经被删除或者移动到其他位置", "提示", null);
                    return;
                }
                var dirPath = Path.GetDirectoryName(_filePath);
                if (!Directory.Exists(dirPath))
                {
                    ShowDialog("该文件夹已经被删除或者移动到其他位置", "提示", null);
                    return;
                }
                //选择文件
                if (File.Exists(_filePath))
                {
                    var arg = string.Format("/select,\"{0}\"", _filePath);
                    Process.Start("Explorer", arg);
                }
                else
                {
                    Process.Start(dirPath);
                }
            }
            catch (Exception ex)
            {
                WelriLix.Common.LogHelper.WriteLog("打开文件夹失败", ex);
                ShowDialog("打开文件夹失败", "提示", null);
            }
        }

        private void OpenFile()
        {
            // File.Exists returns false for a null or empty path, so an entry without a recorded
            // file also gets the missing-file message.
            if (!File.Exists(_filePath))
            {
                ShowDialog("该文件已经被删除或者移动到其他位置", "提示", null);
                return;
            }
            try
            {
                // Starting a document path opens it with the program associated with its type.
                Process.Start(_filePath);
            }
            catch (Exception ex)
            {
                WelriLix.Common.LogHelper.WriteLog("打开文件失败", ex);
                ShowDialog("打开文件失败", "提示", null);
            }
        }

        /// <summary>
        /// Resends the local file to the same target, passing the group flag so the same kind of
        /// conversation is used.
        /// </summary>
        private void ReSend()
        {
            if (!File.Exists(_filePath))
            {
                ShowDialog("该文件已经被删除或者移动到其他位置", "提示", null);
                return;
            }
            ChatProcess2.FileReSend(_targetId, _filePath, _isGroup);
        }

        /// <summary>
        /// Assumes a receive helper exists; it is reached from the cancel command and from the
        /// page-close cancel message.
        /// </summary>
        private void CancelReceive()
        {
            _receiveHelper.Cancel();
        }

        /// <summary>
        /// The extension is the text after the last dot, so "a.tar.gz" gives the filter "gz|*.gz".
        /// A name without a dot yields the whole name as the extension.
        /// </summary>
        private void ReceiveAs()
        {
            var ex = string.Empty;
            var sp = Regex.Split(_fileName, @"\.");
            if (sp.Length != 0)
            {
                ex = sp.Last();
            }
            var filter = ex + "|*." + ex;
            var dialog = new SaveFileDialog();

            // The last save-as folder is used as the start folder only while it still exists.
            var savePath = AppInitProxy.Instance.FileSaveAsPath;
            if (!string.IsNullOrEmpty(savePath) && Directory.Exists(savePath))
            {
                dialog.InitialDirectory = savePath;
            }

            dialog.Filter = filter;
            dialog.OverwritePrompt = true;
            dialog.FileName = _fileName;
            if (dialog.ShowDialog() == true)
            {
                // Once confirmed, the shown name becomes the chosen file name, the folder is
                // remembered for the next save-as, and receiving starts to the full path.
                FileName = dialog.SafeFileName;
                AppInitProxy.Instance.FileSaveAsPath = Path.GetDirectoryName(dialog.FileName);
                Receive(dialog.FileName);
            }
        }

        /// <summary>
        /// Saves into the remembered save-as folder, or into ChatProcess2.FileSaveDir when that
        /// folder is unset or gone. Path.GetFileName drops any directory part of the offered name,
        /// and GetNewFileName avoids overwriting an existing file.
        /// </summary>
        private void Receive()
        {
            var savePath = AppInitProxy.Instance.FileSaveAsPath;
            if (string.IsNullOrEmpty(savePath) || !Directory.Exists(savePath))
            {
                savePath = ChatProcess2.FileSaveDir;
            }

            var path = Path.Combine(savePath, Path.GetFileName(_fileName));
            var file = GetNewFileName(path);
            FileName = file.Name;
            Receive(file.FullName);
        }

        /// <summary>
        /// Returns the path unchanged if it is free; otherwise it tries numbered names, for example
        /// "a.txt" gives "a(1).txt", then "a(2).txt", until one does not exist.
        /// </summary>
        private FileInfo GetNewFileName(string srcFileName)
        {
            if (!File.Exists(srcFileName))
            {
                return new FileInfo(srcFileName);
            }

            var name = Path.GetFileNameWithoutExtension(srcFileName);
            var dir = Path.GetDirectoryName(srcFileName);
            var expName = Path.GetExtension(srcFileName);
            var index = 1;
            while (true)
            {
                var destName = Path.Combine(dir, string.Format("{0}({1}){2}", name, index, expName));
                if (!File.Exists(destName))
                {
                    return new FileInfo(destName);
                }
                index++;
            }
        }

        /// <summary>
        /// Does nothing without an active helper. _filePath is set before starting because
        /// completion stores it as sourceUrl when the receive succeeds.
        /// </summary>
        private void Receive(string filePath)
        {
            if (_receiveHelper == null)
            {
                return;
            }
            _filePath = filePath;
            ReceiveFileSizeStr = HttpHelper.GetByteSizeStr(0L);
            IsStartReceive = true;
            CanReceive = false;
            // Status 1 is persisted before the transfer starts, so the store shows receiving even
            // if completion is never reported.
            InsertReceivingStatus();
            _receiveHelper.Receive(filePath);
        }

        /// <summary>
        /// Builds the stored record keyed by the file key. sourceUrl is written only for 101, which
        /// InitModel later relies on to allow opening.
        /// </summary>
        private void InsertReceveStatus(int status)
        {
            var fileModel = new fileInfoModel
            {
                status = status.ToString(),
                fileId = _fileVo.SendInfo.Key,
                name = _fileName
            };
            if (status == 101)
            {
                fileModel.sourceUrl = _filePath;
            }

            InsertFileStatus(fileModel);
        }

        private void InsertNoReceiveStatus()
        {
            InsertReceveStatus(0);
        }

        private void InsertReceivingStatus()
        {
            InsertReceveStatus(1);
        }

        private void InsertFileStatus(fileInfoModel fileModel)
        {
            XMPPServerProxy.InsertOnlineReceiveFileStatus(fileModel);
        }

        /// <summary>
        /// 注册消息关闭页面是取消文件会话
        /// </summary>
        private void RegistPageSearchMessenger()
        {
            // Registered with this instance as recipient; UnregisterPageSearchMessenger removes
            // all three by the same types and tokens when the transfer completes.
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.SetFileReceiveCancel, SetFileReceiveCancel);
            Messenger.Default.Register<GetFileReceiveCountParam>(this, MessengerTokenEnum.GetFileReceivingCount,
                GetFileReceivingCount);
            Messenger.Default.Register<State>(this, MessengerTokenEnum.UserStatusChanged, UserStatusChanged);
        }

        /// <summary>
        /// Reacts only when the current user or the peer goes offline, and then stops the transfer
        /// through the helper.
        /// </summary>
        private void UserStatusChanged(State state)
        {
            if (state.UserNo != UserProxy.Instance.CurrentUserNo && state.UserNo != _targetId)
            {
                return;
            }
            if (state.UserState != UserState.Offline)
            {
                return;
            }
            if (_receiveHelper == null)
            {
                return;
            }
            _receiveHelper.UserOfflineStop();
        }

        /// <summary>
        /// Every registered entry whose session key matches increments the shared param, so the
        /// sender reads the number of receives still in progress.
        /// </summary>
        private void GetFileReceivingCount(GetFileReceiveCountParam param)
        {
            if (param.Key != _fileReceiveKey)
            {
                return;
            }
            param.Count++;
        }

        private void UnregisterPageSearchMessenger()
        {
            Messenger.Default.Unregister<bool>(this, MessengerTokenEnum.SetFileReceiveCancel);
            Messenger.Default.Unregister<GetFileReceiveCountParam>(this, MessengerTokenEnum.GetFileReceivingCount);
            Messenger.Default.Unregister<State>(this, MessengerTokenEnum.UserStatusChanged);
        }

        /// <summary>
        /// The flag is ignored; any message on this token cancels the receive.
        /// </summary>
        private void SetFileReceiveCancel(bool isCancel)
        {
            CancelReceive();
        }
    }
}
