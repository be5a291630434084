/*
 * Backs one file-transfer entry in a chat, covering both files this user sent and files offered to
 * them. InitModel picks the starting state. For a sent file it reads the stored file record and
 * turns its status code into a label and a resend flag. For an offered file it asks over Messenger
 * whether the transfer is still live; if so it keeps the returned receive helper and listens to
 * its progress and completion events. Receive or ReceiveAs then chooses a target path, stores a
 * receiving status and starts the helper. On completion the final status is stored, opening is
 * enabled on success, and status 14 removes the message.
 */
using System;
using System.Linq;
using WelriLix.ViewModels.Common;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WelriLix.Common.Http;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Enum;
using System.IO;
using WelriLix.Common.FileTransfer;
using System.Windows.Media.Imaging;
using WelriLix.Common.Common;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.mvc.proxys.MessageHandel.HandelDir;
using WelriLix.proxys;
using WelriLix.Common.Receive;
using Microsoft.Win32;

namespace WelriLix.ViewModels
{
    /// <summary>
    /// Holds both the display state bound by the view and the transfer context given to the
    /// constructor; nothing is derived until InitModel runs.
    /// </summary>
    public class FileRecordControlModel:CommonModelBase
    {
        /// <summary>
        /// Chat message model returned by the live-transfer lookup; it is only set on the
        /// still-sending receive path and is handed to MessageCatcheProxy.RemoveMessage when status
        /// 14 arrives.
        /// </summary>
        private IChatMessageModel _onLineModel;
        private string _fileName;
        private string _speed;
        private string _fileSizeStr;
        private string _receiveFileSizeStr;
        private bool _isStartReceive;
        private string _status;
        private bool _canReceive = false;
        private bool _canOpenFile = false;
        /// <summary>
        /// Local path used by open, open-folder and resend. For sent files it is the stored
        /// sourceUrl. For received files it is the chosen save path once receiving starts, or the
        /// stored sourceUrl when the record says receipt succeeded.
        /// </summary>
        private string _filePath;
        private OnLineFileVo _fileVo;
        private bool _isSendMsg;
        private string _targetId;
        /// <summary>
        /// Stays null unless InitModel found the transfer still in progress; Receive returns early
        /// while it is null.
        /// </summary>
        private IFileReceiveHelper _receiveHelper;
        /// <summary>
        /// Compared with GetFileReceiveCountParam.Key, so this entry only counts itself for
        /// requests carrying the same key.
        /// </summary>
        private string _fileReceiveKey;
        private bool _canCancel;
        private bool _canReSend;
        private BitmapSource _image;
        private bool _isGroup;

        public BitmapSource Image 
        {
            get { return _image; }
            set { Set("Image", ref _image, value); }
        }

        public bool CanCancel
        {
            get { return _canCancel; }
            set { Set("CanCancel", ref _canCancel, value); }
        }

        public bool CanReSend
        {
            get { return _canReSend; }
            set { Set(() => CanReSend, ref _canReSend, value); }
        }

        /// <summary>
        /// 可以打开
        /// </summary>
        public bool CanOpenFile
        {
            get { return _canOpenFile; }
            set { Set("CanOpenFile", ref _canOpenFile, value); }
        }

        /// <summary>
        /// 可以领取
        /// </summary>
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

        /// <summary>
        /// 是否开始接收
        /// </summary>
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


        public string FileName
        {
            get { return _fileName; }
            // Every rename, including after Save As or duplicate-name numbering, also recomputes
            // Image from the new extension.
            set { Set("FileName", ref _fileName, value);SetFileIcon(); }
        }

        /// <summary>
        /// 删除消息的Action
        /// </summary>
        public Action<string> RemoveMessageAction { get; set; }

        /// <summary>
        /// 接收
        /// </summary>
        public ICommand ReceiveCommand { get; set; }

        /// <summary>
        /// 另存为
        /// </summary>
        public ICommand ReceiveAsCommand { get; set; }

        /// <summary>
        /// 取消接收
        /// </summary>
        public ICommand CancelReceiveCommand { get; set; }

        /// <summary>
        /// 打开文件
        /// </summary>
        public ICommand OpenFileCommand { get; set; }

        /// <summary>
        /// 打开文件夹
        /// </summary>
        public ICommand OpenFileDirCommand { get; set; }


        public ICommand ReSendCommand { get; set; }

        /// <summary>
        /// Only stores its arguments; labels, flags and the receive helper are set later by
        /// InitModel.
        /// </summary>
        public FileRecordControlModel(OnLineFileVo fileVo, bool isSendMsg, string targetId, string fileReceiveKey, bool isGroup)
        {
            _fileVo = fileVo;
            _isSendMsg = isSendMsg;
            _targetId = targetId;
            _fileReceiveKey = fileReceiveKey;
            _isGroup = isGroup;
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // These commands have no CanExecute predicate; which actions are offered is driven by
            // the Can* flags instead.
            ReceiveCommand = new RelayCommand(Receive);
            ReceiveAsCommand = new RelayCommand(ReceiveAs);
            CancelReceiveCommand = new RelayCommand(CancelReceive);
            OpenFileCommand = new RelayCommand(OpenFile);
            OpenFileDirCommand = new RelayCommand(OpenFileDir);
            ReSendCommand = new RelayCommand(ReSend);
        }

        /// <summary>
        /// Sets the initial state from the transfer info and any stored file record. On the receive
        /// side, the stored record is only consulted when no live helper comes back from the
        /// Messenger lookup.
        /// </summary>
        public void InitModel()
        {
            
            FileSizeStr = HttpHelper.GetByteSizeStr(_fileVo.SendInfo.FileSize);
            if (_isSendMsg)
            {
                FileName = _fileVo.SendInfo.FileName;
                CanReceive = false;
                var fileModel = GetFileModel();
                if (fileModel != null)
                {
                    CanOpenFile = true;
                    _filePath = fileModel.sourceUrl;
                    SetSendFileInfo(fileModel.status);
                }
                else
                {
                    //发送记录中没有文件信息时
                    CanOpenFile = false;
                    // Code 10 maps to a failed send with resend allowed, so a sent entry with no
                    // stored record shows as failed.
                    SetSendFileInfo(10);
                }
            }
            else
            {
                var param = new OnLineReceiveParam();
                param.Key = _fileVo.SendInfo.Key;
                // The param object is filled in by whichever recipient handles this token, and the
                // code reads it back right after Send returns.
                Messenger.Default.Send(param, MessengerTokenEnum.OnLineFileTransferReceiveToken); //接收的时候，判断一下该文件是否还在发送，如果在，取出相关需要的参数对象
                if (param.FileReceiveHelper != null)  //如果不为空，说明文件发送未结束
                {
                    _onLineModel = param.ChatMessageModel;
                    //文件发送中
                    FileName = _fileVo.SendInfo.FileName;
                    CanReceive = true;
                    CanOpenFile = false;
                    CanCancel = true;
                    // Code 0 shows the waiting label while the sender is still offering the file.
                    SetReceiveFileInfo(0);
                    _receiveHelper = param.FileReceiveHelper;
                    // Progress and completion events drive the live receive from here on; without
                    // these handlers the entry would never leave the receiving state.
                    _receiveHelper.FileTransferCompleted += ReceiveHelperOnFileTransferCompleted;
                    _receiveHelper.FileTransferProgress += ReceiveHelperOnFileTransferProgress;
                    // Stores status 0, so a later InitModel without a live helper finds a waiting
                    // record and shows it as cancelled.
                    InsertNoReceiveStatus();
                    //用于判断收到撤销文件，退出时发送撤销文件
                    RegistPageSearchMessenger();
                }
                else //文件传输已结束
                {
                    CanReceive = false;
                    var fileModel = GetFileModel();
                    if (fileModel != null) //记录中有文件信息时：
                    {
                        //当状态为文件发送中的时候（数据库中保存的为状态0），如果发送记录中没有对应的文件，替换为文件领取，在窗口初始化的时候设置状态为已取消（可以理解为放弃领取）
                        //在发送记录中找到相对的记录判断文件是否发送成功，如果发送成功，则可以另存为   
                        FileName = fileModel.name;
                        // Passing true turns a stored 0 into 2, because a transfer that is no
                        // longer live can't still be waiting. For example, stored "0" becomes 2,
                        // shows the cancelled label and returns false, so the file can't be
                        // opened. Only 101 returns true.
                        CanOpenFile = SetReceiveFileInfo(fileModel.status,true);
                        if (CanOpenFile)
                        {
                            _filePath = fileModel.sourceUrl;
                        }
                        // A stored 14 removes the message again when the entry is rebuilt from
                        // storage.
                        SetReceiveRemoveMessage(Convert.ToInt32(fileModel.status));
                    }
                    else 
                    {
                        FileName = _fileVo.SendInfo.FileName;
                        FileSizeStr = HttpHelper.GetByteSizeStr(_fileVo.SendInfo.FileSize);
                        CanOpenFile = false;
                        // Code 1 shows the receiving label, since no stored record exists yet for
                        // a transfer that has already ended.
                        SetReceiveFileInfo(1); //文件领取中
                    }
                }
            }
        }

        /// <summary>
        /// Progress values are posted through SyncContextPost so the bound Speed and size text
        /// change on the captured synchronization context.
        /// </summary>
        private void ReceiveHelperOnFileTransferProgress(object sender, FileTransferProgressEventArgs arg)
        {
            SyncContextPost(() =>
            {
                Speed = arg.Speed;
                ReceiveFileSizeStr = arg.TransferSizeStr;
            });
        }

        /// <summary>
        /// The helper's own status is translated into this class's numeric codes by
        /// GetFileReceiveStatus. That code is then stored, shown, and checked for 14.
        /// </summary>
        private void ReceiveHelperOnFileTransferCompleted(object sender, FileTransferCompletedEventArgs arg)
        {
            //在此处取消监听。并移除
            UnregisterPageSearchMessenger();
            IsStartReceive = false;
            CanCancel = false;
            CanReceive = false;
            var status = OnLineFileTransferMessageHandel.GetFileReceiveStatus(arg.Status);
            InsertReceveStatus(status);
            // The code goes through the string overload with isCorrectStatus false, so a 0 here
            // stays "waiting" and is not rewritten to 2.
            if (SetReceiveFileInfo(status.ToString(), false))
            {
                CanOpenFile = true;
            }
            SetReceiveRemoveMessage(status);
        }

        /// <summary>
        /// Acts only on status 14. It removes the offline copy through RemoveMessageAction when an
        /// OfflineKey is present, then drops the online message from the cache.
        /// </summary>
        private void SetReceiveRemoveMessage(int status)
        {
            if (status != 14)
            {
                return;
            }
            var offlineKey = _fileVo?.SendInfo?.OfflineKey;
            if (!string.IsNullOrEmpty(offlineKey))
            {
                RemoveMessageAction?.Invoke(offlineKey);
            }
            MessageCatcheProxy.Instance.RemoveMessage(_onLineModel);
        }
        

        /// <summary>
        /// Looks up stored file records by the transfer key and returns the first; returns null
        /// when the lookup gives null or an empty sequence.
        /// </summary>
        private fileInfoModel GetFileModel()
        {
            var fileInfos = FileProxy.GetInstance().GetFileInfo(_fileVo.SendInfo.Key);
            if (fileInfos != null)
            {
                return fileInfos.FirstOrDefault();
            }
            return null;
        }

        private bool SetReceiveFileInfo(string fileStatus,bool isCorrectStatus=false)
        {
            int status = 0;
            // TryParse leaves status at 0 for a null or unparsable string, so such input is
            // treated as waiting.
            int.TryParse(fileStatus, out status);
            if (isCorrectStatus&&status == 0)
            {
                status = 2;
            }
            return SetReceiveFileInfo(status);
        }

        /// <summary>
        /// Returns true only for 101. A code not listed leaves Status unchanged and returns false.
        /// </summary>
        private bool SetReceiveFileInfo(int status)
        {
            bool result = false;
            switch (status)
            {
                //接收成功
                case 101:
                    Status = "接收成功";
                    result = true;
                    break;
                //接受出错
                case 6:
                    Status = "接收出错了";
                    break;
                //对方已离线
                case 14:
                    Status = "对方已转为离线发送";
                    break;
                //接收中
                case 1:
                    Status = "接收中...";
                    break;
                //等待接收
                case 0:
                    Status = "等待接收";
                    break;
                //发送取消
                case 12:
                    Status = "发送取消";
                    break;
                //接收取消
                case 2:
                    Status = "接收取消";
                    break;
            }
            return result;
        }


        /// <summary>
        /// A null or unparsable string becomes 0, which matches no send case, so Status and
        /// CanReSend stay as they are.
        /// </summary>
        private void SetSendFileInfo(string fileStatus)
        {
            int status = 0;
            int.TryParse(fileStatus, out status);
            SetSendFileInfo(status);
        }

        /// <summary>
        /// Only codes 10, 12 and 11 set CanReSend; no case clears it, and unlisted codes change
        /// nothing.
        /// </summary>
        private void SetSendFileInfo(int status)
        {
            switch (status)
            {
                //发送失败
                case 10:
                    Status = "发送失败";
                    CanReSend = true;
                    break;
                //发送成功
                case 100:
                    Status = "发送成功";
                    break;
                //发送取消
                case 12:
                    Status = "发送取消";
                    CanReSend = true;
                    break;
                //取消接收
                case 2:
                    Status = "接收取消";
                    break;
                //文件发送失败,文件被占用
                case 11:
                    Status = "发送失败,文件被占用";
                    CanReSend = true;
                    break;
            }
        }

        /// <summary>
        /// 设置文件图标
        /// </summary>
        private void SetFileIcon()
        {
            var fileViewName = _fileName;
            if (string.IsNullOrEmpty(fileViewName))
            {
                return;
            }

            //扩展名
            var extension = System.IO.Path.GetExtension(fileViewName);

            // The "N" format yields 32 hex digits without hyphens, so the name holds only the GUID
            // and the original extension.
            fileViewName = Path.Combine(System.IO.Path.GetTempPath(),string.Format("{0}{1}",Guid.NewGuid().ToString("N"),extension));
            var dir = Path.GetDirectoryName(fileViewName);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // Dispose closes the new file's handle at once, so the icon extraction can open it.
            File.Create(fileViewName).Dispose();
            SyncContextPost(() =>
            {
                var bitmap = System.Drawing.Icon.ExtractAssociatedIcon(fileViewName).ToBitmap();
                Image = ImageConvert.BitmapToBitmapSource(bitmap);
            });
        }

        /// <summary>
        /// When the file still exists, Explorer is started with /select so it opens the folder with
        /// the file highlighted; otherwise only the folder is opened. Any failure is logged and
        /// shown as a dialog.
        /// </summary>
        private void OpenFileDir()
        {
            try
            {
                if (string.IsNullOrEmpty(_filePath))
                {
                    ShowDialog("该文件夹已经被删除或者移动到其他位置");
                    return;
                }

                
                var dirPath = Path.GetDirectoryName(_filePath);
                if (!Directory.Exists(dirPath))
                {
                    ShowDialog("该文件夹已经被删除或者移动到其他位置");
                    return;
                }

                if (File.Exists(_filePath))
                {
                    var param = string.Format("/select,\"{0}\"", _filePath);
                    System.Diagnostics.Process.Start("Explorer", param);
                }
                else
                {
                    System.Diagnostics.Process.Start(dirPath);
                }

            }
            catch (Exception e)
            {
                Log("打开文件夹失败",e);
                ShowDialog("打开文件夹失败");
            }
        }

        /// <summary>
        /// Opens the file with its associated program; a missing file gets a dialog instead of an
        /// exception.
        /// </summary>
        private void OpenFile()
        {
            if (!File.Exists(_filePath))
            {
                ShowDialog("该文件已经被删除或者移动到其他位置");
                return;
            }

            try
            {
                System.Diagnostics.Process.Start(_filePath);
            }
            catch (Exception e)
            {
                Log("打开文件失败", e);
                ShowDialog("打开文件失败");
            }
        }

        /// <summary>
        /// Resends the file at the stored path to the same target, keeping the group flag from
        /// construction.
        /// </summary>
        private void ReSend()
        {
            if (!File.Exists(_filePath))
            {
                ShowDialog("该文件已经被删除或者移动到其他位置");
                return;
            }
            ChatProcess2.FileReSend(_targetId, _filePath, _isGroup);
        }

        /// <summary>
        /// Also reached through the SetFileReceiveCancelFlag message via SetFileReceiveCancel.
        /// </summary>
        private void CancelReceive()
        {
            _receiveHelper.Cancel();
        }

        /// <summary>
        /// 另存为
        /// </summary>
        private void ReceiveAs()
        {
            var extension = Path.GetExtension(_fileName);
            // Builds a one-entry filter from the extension, e.g. ".zip" gives ".zip|*.zip".
            var fileType = extension + "|*" + extension;
            var fileDlg = new SaveFileDialog();
            var saveAsPath = AppInitProxy.Instance.FileSaveAsPath;
            if (!string.IsNullOrEmpty(saveAsPath) && Directory.Exists(saveAsPath))
            {
                fileDlg.InitialDirectory = saveAsPath;
            }
            fileDlg.Filter = fileType;
            fileDlg.OverwritePrompt = true;
            //文件名
            fileDlg.FileName = _fileName;
            var flag = fileDlg.ShowDialog();
            // ShowDialog returns a nullable bool, and only true means the user confirmed; false or
            // null leave everything unchanged.
            if (flag == true)
            {
                // SafeFileName is the bare name without folder, so the displayed name follows what
                // the user typed.
                FileName = fileDlg.SafeFileName;
                // Remembers the chosen folder as the default for later Save As and plain receive.
                AppInitProxy.Instance.FileSaveAsPath = Path.GetDirectoryName(fileDlg.FileName);
                Receive(fileDlg.FileName);
            }
        }

        /// <summary>
        /// 领取
        /// </summary>
        private void Receive()
        {
            // Uses the remembered save folder plus the offered file's name; GetFileName strips any
            // folder part carried in _fileName.
            var filePath = Path.Combine(AppInitProxy.Instance.FileSaveAsPath, Path.GetFileName(_fileName));

            var newFilePath = GetNewFileName(filePath);
            FileName = newFilePath.Name;
            Receive(newFilePath.FullName);
        }

        /// <summary>
        /// 获取判断没有重名的一个文件信息
        /// </summary>
        /// <param name="srcFileName"></param>
        /// <returns></returns>
        private FileInfo GetNewFileName(string srcFileName)
        {
            if (!File.Exists(srcFileName))
            {
                return new FileInfo(srcFileName);
            }

            var fileName = Path.GetFileNameWithoutExtension(srcFileName);
            var dirPath = Path.GetDirectoryName(srcFileName);
            var extension = Path.GetExtension(srcFileName);

            int i = 1;
            while (true)
            {
                var fileSrc = Path.Combine(dirPath, string.Format("{0}({1}){2}", fileName, i, extension));
                if (!File.Exists(fileSrc))
                {
                    return new FileInfo(fileSrc);
                }
                i++;
            }


        }

        /// <summary>
        /// Order matters: the path is set before the helper starts, because InsertReceveStatus(101)
        /// on completion saves _filePath as sourceUrl. Progress is reset to zero bytes and status 1
        /// is both shown and stored before Receive is called.
        /// </summary>
        private void Receive(string filePath)
        {
            if (_receiveHelper == null)
            {
                return;
            }
            RegistGetReceiveCountMessenger();
            _filePath = filePath;
            ReceiveFileSizeStr = HttpHelper.GetByteSizeStr(0);
            IsStartReceive = true;
            CanReceive = false;
            SetReceiveFileInfo(1);
            InsertReceivingStatus();
            _receiveHelper.Receive(filePath);
        }




        /// <summary>
        /// Only status 101 stores sourceUrl, and that is what InitModel later reads to allow
        /// opening the received file.
        /// </summary>
        private void InsertReceveStatus(int status)
        {  
            var fileModel = new fileInfoModel()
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
            OnLineFileTransferMessageHandel.InsertOnlineReceiveFileStatus(fileModel);
        }

        /// <summary>
        /// Registered only while a transfer is live, so cancel and offline messages reach only
        /// entries that can still act on them.
        /// </summary>
        private void RegistPageSearchMessenger()
        {
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.SetFileReceiveCancelFlag, SetFileReceiveCancel);
            Messenger.Default.Register<State>(this, MessengerTokenEnum.UserStatusChanged, UserStatusChanged);
        }

        /// <summary>
        /// Registered when receiving starts, so the count request tallies only entries that have
        /// begun receiving.
        /// </summary>
        private void RegistGetReceiveCountMessenger()
        {
            Messenger.Default.Register<GetFileReceiveCountParam>(this,MessengerTokenEnum.GetFileReceiveCount,GetFileReceivingCount);
        }

        /// <summary>
        /// 用户状态变化后，看看是不是离线，如果是离线，将中断文件接收
        /// </summary>
        /// <param name="state"></param>
        private void UserStatusChanged(State state)
        {
            // Reacts only when the change concerns the current user or the peer of this transfer,
            // and only when that user has gone offline.
            if (state.UserNo != UserProxy.Instance.CurrentUserNo && state.UserNo != _targetId)
            {
                return;
            }
            if (state.UserState != PlainObject.Enum.UserState.OffLine)
            {
                return;
            }
            if (_receiveHelper == null)
            {
                return;
            }
            _receiveHelper.UserOfflineStop();
        }
        private void GetFileReceivingCount(GetFileReceiveCountParam param)
        {
            if (param.Key != _fileReceiveKey)
            {
                return;
            }
            // The param is one shared object. Each matching recipient adds one, so the sender
            // reads the total after Send returns.
            param.Count += 1;
        }

        private void UnregisterPageSearchMessenger()
        {
            Messenger.Default.Unregister<bool>(this, MessengerTokenEnum.SetFileReceiveCancelFlag);
            Messenger.Default.Unregister<GetFileReceiveCountParam>(this, MessengerTokenEnum.GetFileReceiveCount);
            Messenger.Default.Unregister<State>(this, MessengerTokenEnum.UserStatusChanged);
        }

        /// <summary>
        /// The flag's value is not checked; any message on this token cancels the receive.
        /// </summary>
        private void SetFileReceiveCancel(bool isCancel)
        {
            CancelReceive();
        }

    }
}
