/*
 * Sends one file to a chat target, either peer-to-peer after a handshake or by HTTP upload, and
 * exposes its name, size, icon, progress and speed for binding. Init must run first.
 * OnlineSendFile then sends a handshake keyed by _key and polls until OnLineFileHandShakeReturn
 * sets the completion flag. On a reply a P2P helper connects and shakes hands. On timeout, a
 * failed connect or a failed handshake, OffLineSend replaces _key and starts an upload. Background
 * callbacks check IsOnlineSend to see whether the online path still owns the send, and each path
 * ends by raising the static FileTransferCompleted.
 */
using WelriLix.ViewModels.Common;
using System;
using System.IO;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.FileTransfer;
using System.Threading.Tasks;
using System.Threading;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.File;
using Messenger = GalaSoft.MvvmLight.Messaging.Messenger;
using WelriLix.Common.Http;
using System.Diagnostics;
using WelriLix.PlainObject.Enum;


namespace WelriLix.ViewModels
{
    /// <summary>
    /// One instance per file being sent. The owner keeps it in a list, routes handshake replies to
    /// it by Key and removes it when FileTransferCompleted names it as sender.
    /// </summary>
    public class FileSendControlModel : CommonModelBase
    {
        private string _filePath;
        private string _fileName;
        private string _speed;
        private bool _isSending;
        private long _fileSize;
        private string _fileSizeStr;
        private string _sendFileSizeStr;
        private double _sendProgressValue;
        private IFileSendHelper _sendHelper;
        private bool _isOnlineSend;
        /// <summary>
        /// Serves as the handshake key that replies are matched against. OffLineSend replaces it
        /// with a fresh value used as the upload file id, so a handshake reply that arrives after
        /// the switch to offline no longer matches this instance.
        /// </summary>
        private string _key = Guid.NewGuid().ToString("N");
        private string _targetId;
        /// <summary>
        /// Written by OnLineFileHandShakeReturn on the caller's thread and read in a loop by the
        /// task in OnLineSendTimeoutCheck.
        /// </summary>
        private bool _isOnlineHandShakeCompleted;

        private int _onLineId;
        /// <summary>
        /// Time string taken from the receiver's handshake reply. GetCurrentTime combines it with
        /// the stopwatch started at the same moment.
        /// </summary>
        private string _time;
        private Stopwatch _stop;

        /// <summary>
        /// Static, so every subscriber hears the completions of every instance and has to filter by
        /// the sender it receives.
        /// </summary>
        public static event FileTransferCompletedHandel FileTransferCompleted;

        private bool _isGroup; 

        private HttpUploadHelper _httpUpload;
        private System.Windows.Media.Imaging.BitmapFrame _image;
        private OnLineRecevieFileInfo _receiveInfo;
        /// <summary>
        /// Records how far the P2P path has got. HandOffLineSend reads it to decide whether the
        /// helper must be told directly about a manual switch to offline.
        /// </summary>
        private OnLineFileSendStatus _onLineFileSendStatus;

        /// <summary>
        /// 文件图片
        /// </summary>
        public System.Windows.Media.Imaging.BitmapFrame Image
        {
            get { return _image; }
            set { Set(ref _image, value); }
        }

        /// <summary>
        /// true是在线发送,false离线发送
        /// </summary>
        public bool IsOnlineSend
        {
            get { return _isOnlineSend; }
            set
            {
                Set(ref _isOnlineSend, value);
            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize
        {
            get { return _fileSize; }
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
        }

        /// <summary>
        /// 发送进度
        /// </summary>
        public double SendProgressValue
        {
            get { return _sendProgressValue; }
            set { Set(ref _sendProgressValue, value); }
        }

        /// <summary>
        /// 发送文件大小显示字符串
        /// </summary>
        public string SendFileSizeStr
        {
            get { return _sendFileSizeStr; }
            set { Set(ref _sendFileSizeStr, value); }
        }

        /// <summary>
        /// 文件大小显示字符串
        /// </summary>
        public string FileSizeStr
        {
            get { return _fileSizeStr; }
            set { Set(ref _fileSizeStr, value); }
        }

        /// <summary>
        /// 是否开始发送了
        /// </summary>
        public bool IsSending
        {
            get { return _isSending; }
            set { Set(ref _isSending, value); }
        }

        /// <summary>
        /// 速度
        /// </summary>
        public string Speed
        {
            get { return _speed; }
            set { Set(ref _speed, value); }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { Set(ref _fileName, value); }
        }
        /// <summary>
        /// 对方id
        /// </summary>
        public string TargetId
        {
            get { return _targetId; }
        }

        /// <summary>
        /// 文件的关键字
        /// </summary>
        public string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// 在线的时候发送的文件信息
        /// </summary>
        public OnLineFileVo SendFileInfo { get; set; }

        /// <summary>
        /// 取消发送文件的命令
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// 离线发送的命令
        /// </summary>
        public ICommand OffLineSendCommand { get; set; }

        /// <summary>
        /// 初始化发送的文件控件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="targetId"></param>
        public bool Init(string filePath, string targetId, bool isGroup)
        {
            // Any exception here is logged and turned into false, for example a missing file when
            // Length is read or a failure while extracting the icon. The caller then shows an
            // error message instead of adding the item.
            try
            {
                _targetId = targetId;
                _isGroup = isGroup;
                IsSending = false;
                _filePath = filePath;
                FileInfo info = new FileInfo(filePath);
                FileName = Path.GetFileName(filePath);
                _fileSize = info.Length;
                FileSizeStr = HttpHelper.GetByteSizeStr(_fileSize);
                // Called last, so a failure here still leaves the path, name and size set, but
                // Init returns false.
                SetFileIcon(filePath);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("初始化文件发送失败", ex);
                return false;
            }
        }

        private void SetFileIcon(String fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            // The icon is taken from an empty temporary file that has the same extension, so it
            // shows the icon registered for the file type, not one embedded in the file. For
            // example, "a.pdf" becomes "<new guid>.pdf" in the temp folder.
            fileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), string.Format("{0}{1}", Guid.NewGuid().ToString("N"), Path.GetExtension(fileName)));
            System.IO.File.Create(fileName).Dispose();
            var bitmap = System.Drawing.Icon.ExtractAssociatedIcon(fileName).ToBitmap();
            // The bitmap is already in memory, so the temporary file can be removed before the
            // image is built.
            IoHelper.DeleteFile(fileName);
            Image = System.Windows.Media.Imaging.BitmapFrame.Create(ImageConvert.BitmapToBitmapSource(bitmap));
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            CancelCommand = new RelayCommand(Cancel);
            OffLineSendCommand = new RelayCommand(HandOffLineSend);
        }

        /// <summary>
        /// 发送文件
        /// </summary>
        public void OnlineSendFile()
        {
            // The status starts at DisConnect. HandOffLineSend treats this state as one where no
            // helper has to be notified.
            Hint = "等待对方接收...";
            IsOnlineSend = true;
            _onLineFileSendStatus = OnLineFileSendStatus.DisConnect;
            var key = SendHandShakeCheck();
            // The handshake is sent before the wait starts. A reply that arrives in between has
            // already set the flag, and the loop exits on its first check.
            OnLineSendTimeoutCheck(key);
        }

        private void OnLineSendTimeoutCheck(string key)
        {
            Task.Factory.StartNew(() =>
            {
                // At most 2000 sleeps of 1 ms each, so the wait lasts at least about two seconds.
                // Thread.Sleep can oversleep, so the real wait may be longer. The loop ends early
                // once the reply flag is set.
                for (var i = 0; i < 2000; i++)
                {
                    Thread.Sleep(1);
                    if (_isOnlineHandShakeCompleted)
                    {
                        break;
                    }
                }
                //等待超时切换到离线
                if (_isOnlineSend)
                {
                    if (_isOnlineHandShakeCompleted)
                    {
                        //知道了holing地址握手
                        _time = _receiveInfo.Time;
                        _stop = new Stopwatch();
                        _stop.Start();
                        OnlineConnect(_receiveInfo);
                    }
                    else
                    {
                        OffLineSend();
                        LogHelper.WriteLog("在线发送等待握手超时，转为离线:"+_fileName);
                    }
                }
            });
        }

        /// <summary>
        /// 和接收方进行握手
        /// </summary>
        private string SendHandShakeCheck()
        {
            var fileVo = new OnLineFileVo()
            {
                Type = 1,
                SendInfo = new OnLineSendFileInfo()
                {
                    Key = _key,
                    FileName = FileName,
                    FilePath = _filePath,
                    FileSize = _fileSize
                }
            };
            // Kept so the owner can store this same description with the key, name, path and size
            // once the online send completes.
            SendFileInfo = fileVo;
            // The flag is cleared before the request goes out. Clearing it after the send could
            // erase a reply that arrived in the meantime.
            _isOnlineHandShakeCompleted = false;
            mediators.ChatMediatorBase.SendOnLineFileHandShage(fileVo, _targetId);
            return _key;
        }

        /// <summary>
        /// 接收方发来了发送请求
        /// </summary>
        /// <param name="receiveInfo"></param>
        public void OnLineFileHandShakeReturn(OnLineRecevieFileInfo receiveInfo)
        {
            // The reply info is stored before the flag is raised, so the polling task never sees
            // the flag set while _receiveInfo is still unset.
            _receiveInfo = receiveInfo;
            _isOnlineHandShakeCompleted = true;
        }

        /// <summary>
        /// 得到反馈后开始连接进行发送
        /// </summary>
        /// <param name="info"></param>
        private void OnlineConnect(OnLineRecevieFileInfo info)
        {
            // Runs on a background task because Connect waits for the peer. The status moves to
            // Connecting before the helper exists.
            Task.Factory.StartNew(() =>
            {
                _onLineFileSendStatus = OnLineFileSendStatus.Connecting;
                _sendHelper = FileTransferFactory.CreateP2pSendHelper(info.Id, info.Key);
                var isSucessConnect = _sendHelper.Connect(info.Address, info.Port);
                // IsOnlineSend is checked again after the connect. If the user cancelled or
                // switched to offline during the connect, any open connection is closed and the
                // method stops without starting an upload of its own.
                if (!IsOnlineSend)
                {
                    if (isSucessConnect)
                    {
                        _sendHelper.Close();
                    }
                    _sendHelper = null;
                    _onLineFileSendStatus = OnLineFileSendStatus.Close;
                    return;
                }
                if (isSucessConnect)
                {
                    // The handler is attached before HandShake is called, so a completion raised
                    // during the handshake is not missed.
                    _sendHelper.HandshakeCompleted += SendHelperOnHandshakeCompleted;
                    _onLineFileSendStatus = OnLineFileSendStatus.HandShakeing;
                    _sendHelper.HandShake(_filePath);
                }
                else
                {
                    // A failed connect falls back to the upload path. The helper is dropped first,
                    // so Cancel sees no helper and goes through the upload path.
                    _sendHelper = null;
                    _onLineFileSendStatus = OnLineFileSendStatus.Close;
                    OffLineSend();
                }
            });
        }

        /// <summary>
        /// 文件开始发送
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void SendHelperOnFileStartSend(object sender, FileStartSendEventArgs arg)
        {
            if (_isOnlineSend)
            {
                // Runs only while the send is still online, so a late start event does not
                // overwrite the upload's display.
                SendFileSizeStr = HttpHelper.GetByteSizeStr(0);
                IsSending = true;
                _onLineFileSendStatus = OnLineFileSendStatus.Sending;
                Hint = "对方正在接收...";
            }
        }

        /// <summary>
        /// 发送进度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void SendHelperOnFileTransferProgress(object sender, FileTransferProgressEventArgs arg)
        {
            if (_isOnlineSend == false)
            {
                return;
            }
            // The display properties are updated through SyncContextPost. Events that arrive after
            // a switch to offline are ignored, so they cannot overwrite the upload's progress.
            SyncContextPost(() =>
            {
                SendProgressValue = arg.Percent;
                Speed = arg.Speed;
                SendFileSizeStr = arg.TransferSizeStr;
            });
        }

        /// <summary>
        /// 发送完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void SendHelperOnFileTransferCompleted(object sender, FileTransferCompletedEventArgs arg)
        {
            // Handlers are detached before the online check, so the helper is released even when
            // the send had already switched to offline and the event is then dropped.
            DisposeOnLine();
            if (_isOnlineSend == false)
            {
                return;
            }
            if (FileTransferCompleted != null)
            {
                // The helper's own event args are reused. They are stamped with whether sending
                // had started, the online flag and the derived time.
                arg.IsStartSend = IsSending;
                arg.IsOnlineSend = true;
                arg.Time = GetCurrentTime();
                FileTransferCompleted(this, arg);
            }
        }

        /// <summary>
        /// If _time parses, the result is that time plus the stopwatch's elapsed time. For example,
        /// a reply time of 10:00:00 and 90 s elapsed give 10:01:30. Otherwise the local time is
        /// used.
        /// </summary>
        private DateTime GetCurrentTime()
        {
            var temp = DateTime.Now;
            DateTime parsed;
            if (DateTime.TryParse(_time, out parsed))
            {
                return parsed.Add(_stop.Elapsed);
            }
            return temp;
        }

        /// <summary>
        /// 连接发送端握手完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void SendHelperOnHandshakeCompleted(object sender, HandShakeEventArgs arg)
        {
            switch (arg.HandShakeStatus)
            {
                case HandShakeStatus.Success:
                    // The handshake succeeded but the user has already switched to offline. The
                    // helper is told and then detached, and no transfer handlers are attached.
                    if (_isOnlineSend == false)
                    {
                        _sendHelper.HandOfflineSend();
                        DisposeOnLine();
                        break;
                    }
                    _onLineFileSendStatus = OnLineFileSendStatus.WaitReceive;
                    // The transfer events are attached only after a successful handshake. The
                    // status WaitReceive means the helper is past the handshake, so
                    // HandOffLineSend will notify it.
                    _sendHelper.FileStartSend += SendHelperOnFileStartSend;
                    _sendHelper.FileTransferCompleted += SendHelperOnFileTransferCompleted;
                    _sendHelper.FileTransferProgress += SendHelperOnFileTransferProgress;
                    break;
                case HandShakeStatus.NoResponse:
                case HandShakeStatus.Error:
                default:
                    // Every status other than Success, including NoResponse and Error, is logged.
                    // The send then falls back to upload if it is still online, and the helper is
                    // released.
                    LogHelper.WriteLog("在线连接握手出错：" + arg.HandShakeStatus.ToString());
                    if (_isOnlineSend)
                    {
                        OffLineSend();
                    }
                    _onLineFileSendStatus = OnLineFileSendStatus.Close;
                    DisposeOnLine();
                    break;
            }
        }

        #region 切换方法

        /// <summary>
        /// 手动转为离线发送
        /// </summary>
        private void HandOffLineSend()
        {
            // OffLineSend clears IsOnlineSend first, which makes the pending online callbacks stop
            // on their own checks. Only in WaitReceive and Sending is the helper already past the handshake
            // and has to be told directly.
            OffLineSend();
            switch (_onLineFileSendStatus)
            {
                case OnLineFileSendStatus.DisConnect:
                case OnLineFileSendStatus.Connecting:
                case OnLineFileSendStatus.HandShakeing:
                case OnLineFileSendStatus.Close:
                    break;
                case OnLineFileSendStatus.WaitReceive:
                case OnLineFileSendStatus.Sending:
                    _sendHelper.HandOfflineSend();
                    break;
            }
        }

        #endregion

        #region 取消正在进行的操作

        /// <summary>
        /// 取消正在进行的在线操作
        /// </summary>
        private void CancelOnLine()
        {
            // The helper is null before a connection exists, after a failed connect and after
            // DisposeOnLine. In those cases nothing is cancelled.
            if (_sendHelper == null)
            {
                return;
            }
            _sendHelper.Cancel();
        }

        /// <summary>
        /// 用户离线停止正在进行的在线操作
        /// </summary>
        private void UserOfflineStopOnLine()
        {
            if (_sendHelper == null)
            {
                return;
            }
            _sendHelper.UserOfflineStop();
        }

        /// <summary>
        /// 销毁在线文件发送
        /// </summary>
        private void DisposeOnLine()
        {
            // Removing a handler that was never attached is a no-op for C# events, so all four can
            // be removed whatever stage was reached.
            if (_sendHelper == null)
            {
                return;
            }
            _sendHelper.HandshakeCompleted -= SendHelperOnHandshakeCompleted;
            _sendHelper.FileTransferCompleted -= SendHelperOnFileTransferCompleted;
            _sendHelper.FileTransferProgress -= SendHelperOnFileTransferProgress;
            _sendHelper.FileStartSend -= SendHelperOnFileStartSend;
            _sendHelper = null;
        }

        /// <summary>
        /// 发送
        /// </summary>
        public void OffLineSend()
        {
            // Used for the initial offline send and for every fallback. Each call creates a new
            // upload helper and a new file id.
            Hint = "已转为离线发送...";
            _key = Guid.NewGuid().ToString("N");
            // IsOnlineSend is cleared before the upload starts, so the pending online callbacks
            // and the handshake timeout task stop acting on this send.
            IsOnlineSend = false;
            SendFileSizeStr = HttpHelper.GetByteSizeStr(0);
            // IsSending is set to true right away, so a later completion reports the send as
            // started.
            IsSending = true;
            Speed = "";
            _httpUpload = new HttpUploadHelper();
            _httpUpload.UploadProgress += HttpUploadOnUploadProgress;
            _httpUpload.UploadCompleted += HttpUploadOnUploadCompleted;
            // The upload request carries the current user's credentials, the target as licensee,
            // group or P2P type, and the new key as file id.
            JsonFileSendInfo sendInfo = new JsonFileSendInfo
            {
                Cversion = "100",
                UserNo = DataAccess.XMPP.MyXmppObject.RegisterUser.UserName,
                Password = DataAccess.XMPP.MyXmppObject.RegisterUser.PassWord,
                Licensee = _targetId,
                FileUserType = _isGroup?FileUserType.Group:FileUserType.P2P,
                FileId = _key,
                FilePath = _filePath,
                FileType = WelriLix.PlainObject.Enum.FileType.Default
            };
            var setting = proxys.LocalSettingProxy.GetInstance();
            // The upload URL is built from the file server address and port in the local settings,
            // and it depends on whether the send is to a group or a single user.
            var addressStr = GetFileURL.getUploadFileURL(setting.FileTranslateAddress, setting.FileTranslatePort, sendInfo.FileUserType);
            var json = WelriLix.Common.Request.RequestJsonFileSend.GetJsonValue(sendInfo);
            _httpUpload.StartUpload(_filePath, _key, json, addressStr);
        }

        /// <summary>
        /// 离线发送文件完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void HttpUploadOnUploadCompleted(object sender, UploadCompletedEventArgs arg)
        {
            //以上完成转换成事件发出去
            if (FileTransferCompleted == null)
            {
                return;
            }
            FileTransferCompletedEventArgs args = new FileTransferCompletedEventArgs();
            // IsStartSend is always true on this path because OffLineSend sets IsSending before
            // uploading.
            args.IsStartSend = IsSending;
            args.IsOnlineSend = false;
            // A failed or broken upload is reported as TimeOut, and any unlisted status as Error.
            switch (arg.Status)
            {
                case UploadStatus.Fail:
                case UploadStatus.IoException:
                    args.Status = FileTransferCompletedStatus.TimeOut;
                    break;
                case UploadStatus.CancelUpload:
                    args.Status = FileTransferCompletedStatus.CancelSend;
                    break;
                case UploadStatus.Success:
                    args.Status = FileTransferCompletedStatus.Success;
                    break;
                default:
                    args.Status = FileTransferCompletedStatus.Error;
                    break;
            }
            FileTransferCompleted(this, args);
            // The handlers are detached after the listeners have run. The helper reference is then
            // dropped, so a later Cancel finds no upload to flag.
            DisposeOffLine();
        }

        /// <summary>
        /// 离线文件上传进度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void HttpUploadOnUploadProgress(object sender, UploadProgressEventArgs arg)
        {
            SyncContextPost(() =>
            {
                SendProgressValue = arg.UploadPercent;
                Speed = arg.UploadSpeed;
                SendFileSizeStr = arg.UploadSizeStr;
            });
        }

        /// <summary>
        /// 取消离线
        /// </summary>
        private void CancelOffLine()
        {
            if (_httpUpload == null)
            {
                return;
            }
            // Cancellation is a flag on the upload helper rather than a direct call.
            _httpUpload.IsCancelUpload = true;
        }

        /// <summary>
        /// 对方取消离线
        /// </summary>
        private void UserOfflineStopOffLine()
        {
            if (_httpUpload == null)
            {
                return;
            }
            _httpUpload.OfflineCancelUpload();
        }

        /// <summary>
        /// 销毁离线文件发送
        /// </summary>
        private void DisposeOffLine()
        {
            if (_httpUpload == null)
            {
                return;
            }
            _httpUpload.UploadProgress -= HttpUploadOnUploadProgress;
            _httpUpload.UploadCompleted -= HttpUploadOnUploadCompleted;
            _httpUpload = null;
        }

        #endregion

        #region 外部调用的方法

        /// <summary>
        /// 取消
        /// </summary>
        public void Cancel()
        {
            // Which path gets cancelled depends on IsOnlineSend, not on which helpers exist.
            if (_isOnlineSend)
            {
                if (_sendHelper == null)
                {
                    // No connection yet: the wait for the reply is abandoned, so the timeout does
                    // not start the upload, and the send ends as cancelled.
                    IsOnlineSend = false;
                    if (FileTransferCompleted != null)
                    {
                        FileTransferCompleted(this, new FileTransferCompletedEventArgs { Status = FileTransferCompletedStatus.CancelSend, IsOnlineSend = true, Time = DateTime.Now });
                    }
                    return;
                }
                // Once a helper exists, the cancel is passed to it. Any completion then comes
                // through the helper's events.
                CancelOnLine();
            }
            else
            {
                CancelOffLine();
            }
        }

        /// <summary>
        /// 用户离线停止
        /// </summary>
        /// <param name="userNo"></param>
        public void UserOfflineStop(string userNo)
        {
            // Online sends stop whichever participant went offline.
            if (_isOnlineSend)
            {
                UserOfflineStopOnLine();
            }
            else
            {
                // On the upload path, only the current user going offline stops the upload. The
                // target going offline leaves the upload running.
                if (userNo != proxys.UserProxy.Instance.CurrentUserNo)
                {
                    return;
                }
                UserOfflineStopOffLine();
            }
        }
        #endregion
    }
}
