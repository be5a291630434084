/*
 * Sends one file to one chat target. It first tries a direct peer transfer and falls back to an
 * HTTP upload. OnlineSendFile sends a handshake request and starts a background wait, and the view
 * model passes the receiver's reply to OnLineFileHandShakeReturn. OnlineConnect then opens the
 * peer link, and a second handshake attaches the transfer events. OffLineSend can be reached by
 * timeout, by connect or handshake failure, or by the user; it clears IsOnlineSend, which every
 * peer callback checks so that late peer events are ignored. Both paths end by raising the static
 * FileTransferCompleted event with this instance as sender.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.FileTransfer;
using WelriLix.Common.Http;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.Services.FileService;
using WelriLix.ViewModels.Common;
using WelriLix.proxys;
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.ViewModels
{
    public class FileSendControlModel : CommonModelBase
    {

        /// <summary>
        /// Fixed for the life of the instance and sent inside the handshake request, so the
        /// receiver gets both keys; it becomes Key once sending switches to upload.
        /// </summary>
        private readonly string _offlineKey = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Static, so one subscription sees completions from every instance; subscribers tell them
        /// apart by the sender's TargetId.
        /// </summary>
        public static event FileTransferCompletedHandel FileTransferCompleted;

        private string _filePath;
        private string _fileName;
        private string _speed;
        private bool _isSending;
        private long _fileSize;
        private string _fileSizeStr;
        private string _sendFileSizeStr;
        private double _sendProgressValue;

        /// <summary>
        /// 文件传输帮助
        /// </summary>
        private IFileSendHelper _sendHelper;
        /// <summary>
        /// 发送在线文件
        /// </summary>
        private bool _isOnlineSend;
        /// <summary>
        /// 目标Id
        /// </summary>
        private string _targetId;
        /// <summary>
        /// 在线握手是否完成
        /// </summary>
        private bool _isOnlineHandShakeCompleted;
        /// <summary>
        /// 在线传输Id
        /// </summary>
        private int _onLineId;


        /// <summary>
        /// Holds the receiver's time text from the handshake reply, while _stop measures the time
        /// since then; GetCurrentTime combines the two.
        /// </summary>
        private string _time;
        private Stopwatch _stop;
        /// <summary>
        /// 是否为群
        /// </summary>
        private bool _isGroup;

        /// <summary>
        /// http上传
        /// </summary>
        private FileUploadService _httpUpload;
        /// <summary>
        /// 图片
        /// </summary>
        private BitmapFrame _image;
        /// <summary>
        /// 接收信息
        /// </summary>
        private OnLineRecevieFileInfo _receiveInfo;
        /// <summary>
        /// 传输状态
        /// </summary>
        private OnLineFileSendStatus _onLineFileSendStatus;

        public BitmapFrame Image
        {
            get { return _image; }
            set { Set("Image", ref _image, value); }
        }

        /// <summary>
        /// 是否为在线发送
        /// </summary>
        public bool IsOnlineSend
        {
            get { return _isOnlineSend; }

            set { Set("IsOnlineSend", ref _isOnlineSend, value); }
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
        /// 发送数据进度
        /// </summary>
        public double SendProgressValue
        {
            get { return _sendProgressValue; }
            set
            {
                Set("SendProgressValue", ref _sendProgressValue, value);
            }
        }

        /// <summary>
        /// 发送文件大小
        /// </summary>
        public string SendFileSizeStr
        {
            get { return _sendFileSizeStr; }
            set
            {
                Set("SendFileSizeStr", ref _sendFileSizeStr, value);
            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        public string FileSizeStr
        {
            get { return _fileSizeStr; }
            set { Set("FileSizeStr", ref _fileSizeStr, value); }
        }

        /// <summary>
        /// 是否正在接收
        /// </summary>
        public bool IsSending
        {
            get { return _isSending; }
            set
            {
                Set("IsSending", ref _isSending, value);
            }
        }

        /// <summary>
        /// 发送速度
        /// </summary>
        public string Speed
        {
            get { return _speed; }
            set
            {
                Set("Speed", ref _speed, value);
            }
        }

        /// <summary>
        /// 接收文件代码
        /// </summary>
        public string Key { get; private set; } = Guid.NewGuid().ToString("N");

        /// <summary>
        /// 接收文件名
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { Set("FileName", ref _fileName, value); }
        }

        /// <summary>
        /// 目标Id
        /// </summary>
        public string TargetId
        {
            get { return _targetId; }
        }

        /// <summary>
        /// 发送文件的详细信息
        /// </summary>
        public OnLineFileVo SendFileInfo { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand OffLineSendCommand { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public bool Init(string filePath, string targetId, bool isGroup)
        {
            // Any failure, such as FileInfo.Length throwing for a missing file, is logged and
            // returned as false so no item is created for the file.
            try
            {
                _targetId = targetId;
                _isGroup = isGroup;
                // 是否正在接收
                IsSending = false;
                _filePath = filePath;
                var info = new FileInfo(filePath);
                FileName = Path.GetFileName(filePath);
                _fileSize = info.Length;
                FileSizeStr = HttpHelper.GetByteSizeStr(_fileSize);
                SetFileIcon(filePath);
                return true;
            }
            catch (Exception e)
            {
                Log("初始化文件发送失败", e);
                return false;
            }
        }

        /// <summary>
        /// 设置文件图片
        /// </summary>
        /// <param name="fileName"></param>
        private void SetFileIcon(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            //创建文件
            fileName = Path.Combine(Path.GetTempPath(), string.Format("{0}{1}", Guid.NewGuid().ToString("N"), Path.GetExtension(fileName)));
            var directoryPath = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            // An empty temp file with the same extension lets ExtractAssociatedIcon return the
            // icon registered for that type, so the icon depends only on the extension: for
            // "report.pdf" a file "<guid>.pdf" is created in the temp folder, its icon is read,
            // and the file is deleted.
            File.Create(fileName).Dispose();


            //获取文件的图片
            var icon = System.Drawing.Icon.ExtractAssociatedIcon(fileName);
            var bitmap = icon.ToBitmap();
            File.Delete(fileName);
            //设置为BitmapFrame
            Image = BitmapFrame.Create(ImageConvert.BitmapToBitmapSource(bitmap));
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // Cancel and the manual switch to upload are the two user actions this item exposes.
            CancelCommand = new RelayCommand(Cancel);
            OffLineSendCommand = new RelayCommand(HandOffLineSend);
        }

        #region 在线文件发送

        /// <summary>
        /// 在线发送
        /// </summary>
        public void OnlineSendFile()
        {
            Hint = "等待对方接收...";
            IsOnlineSend = true;
            // HandOffLineSend only tells the peer helper to switch when the status later reaches
            // HandShakeCompleted or StartSend.
            _onLineFileSendStatus = OnLineFileSendStatus.Handshake;

            // The request goes out before the wait starts; the reply only sets the flag that the
            // wait polls, so it may arrive at any point during the wait.
            var key = SendHandShakeCheck();
            //第一次握手超时监测
            OnLineSendTimeoutCheck(key);
        }

        private void OnLineSendTimeoutCheck(string key)
        {
            // Runs on a task: it polls the handshake flag up to 2000 times with 1 ms sleeps,
            // giving the receiver roughly two seconds or more to answer before the send falls back
            // to upload.
            Task.Factory.StartNew(() =>
            {
                //等待握手创建监听
                for (var i = 0; i < 2000; i++)
                {
                    //延迟1ms
                    System.Threading.Thread.Sleep(1);
                    if (_isOnlineHandShakeCompleted)
                    {
                        break;
                    }
                }
                //如果没有完成,或者等等握手超时
                if (_isOnlineSend)
                {
                    if (_isOnlineHandShakeCompleted)
                    {
                        // The receiver's time string is kept and a stopwatch started, so the
                        // completion time can later be expressed on the receiver's clock.
                        _time = _receiveInfo.Time;
                        _stop = new Stopwatch();
                        _stop.Start();

                        OnlineConnect(_receiveInfo);
                    }
                    else
                    {
                        OffLineSend();
                        LogHelper.WriteLog(string.Format("在线发送等待握手超时，转为离线:{0}", _fileName));
                    }
                }
            });
        }

        /// <summary>
        /// 发送握手
        /// </summary>
        private string SendHandShakeCheck()
        {
            var onLineInfo = new OnLineFileVo
            {
                Type = FileRequestType.Send,
                SendInfo = new OnLineSendFileInfo()
                {
                    Key = Key,
                    FileName = FileName,
                    FilePath = _filePath,
                    FileSize = _fileSize,
                    OfflineKey = _offlineKey
                }
            };
            // Kept so the view model can store the same record, carrying the online Key, when an
            // online transfer completes.
            SendFileInfo = onLineInfo;
            //清空
            _isOnlineHandShakeCompleted = false;
            //发送握手
            mediators.ChatMediatorBase.SendOnLineFileHandShage(onLineInfo, _targetId);
            // A reply must carry this key for the view model to route it back to this instance.
            return Key;
        }

        /// <summary>
        /// 文件请求消息返回
        /// </summary>
        /// <param name="receiveInfo"></param>
        public void OnLineFileHandShakeReturn(OnLineRecevieFileInfo receiveInfo)
        {
            // The reply is stored before the flag is set, because the polling task reads
            // _receiveInfo as soon as it sees the flag.
            _receiveInfo = receiveInfo;
            _isOnlineHandShakeCompleted = true;
        }

        /// <summary>
        /// 在线连接
        /// </summary>
        private void OnlineConnect(OnLineRecevieFileInfo info)
        {
            Task.Factory.StartNew(() =>
            {
                // Connect blocks, so it runs on its own task; the id and key from the reply
                // identify the session to the peer helper.
                _onLineFileSendStatus = OnLineFileSendStatus.Connect;
                _sendHelper = FileTransferFactory.CreateP2pSendHelper(info.Id, info.Key);

                //连接
                var isConnetOk = _sendHelper.Connect(info.Address, info.Port);

                // The user may have cancelled or switched to upload while Connect was blocking.
                // The new link is closed and dropped without a fallback, since whoever cleared
                // IsOnlineSend has already set the outcome.
                if (!IsOnlineSend)
                {
                    if (isConnetOk)
                    {
                        _sendHelper.Close();
                    }
                    _sendHelper = null;
                    _onLineFileSendStatus = OnLineFileSendStatus.Error;
                    return;
                }

                if (isConnetOk)
                {
                    // Subscribed before HandShake is called, so the handshake's outcome reaches
                    // the handler.
                    _sendHelper.HandshakeCompleted += SendHelperOnHandshakeCompleted;
                    //连接成功
                    _onLineFileSendStatus = OnLineFileSendStatus.ConnectSuccess;
                    //发送握手信息
                    _sendHelper.HandShake(_filePath);
                }
                else
                {
                    // A failed connect falls back to upload without user action.
                    _sendHelper = null;
                    _onLineFileSendStatus = OnLineFileSendStatus.Error;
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
            // Ignored once the send has switched to upload, so peer events cannot overwrite the
            // upload's state.
            if (_isOnlineSend)
            {
                SendFileSizeStr = HttpHelper.GetByteSizeStr(0);
                IsSending = true;
                _onLineFileSendStatus = OnLineFileSendStatus.StartSend;
                Hint = "对方正在接收...";
            }
        }

        /// <summary>
        /// 在线文件发送进度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void SendHelperOnFileTransferProgress(object sender, FileTransferProgressEventArgs arg)
        {
            if (!_isOnlineSend)
            {
                return;
            }
            // Progress values are applied through SyncContextPost rather than directly on the
            // raising thread.
            SyncContextPost(() =>
            {
                SendProgressValue = arg.Percent;
                Speed = arg.Speed;
                SendFileSizeStr = arg.TransferSizeStr;
            });
        }

        /// <summary>
        /// //传输完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void SendHelperOnFileTransferCompleted(object sender, FileTransferCompletedEventArgs arg)
        {
            // Handlers are detached first, so the helper raises no further events into this
            // instance.
            DisposeOnLine();

            //已离线继续传输
            if (!_isOnlineSend)
            {
                // After a switch to upload, HttpUploadOnUploadCompleted reports completion
                // instead, so nothing is raised here.
                return;
            }
            if (FileTransferCompleted != null)
            {
                // IsStartSend tells subscribers whether data had started flowing, which
                // SendHelperOnFileStartSend records; Time is on the receiver's clock.
                arg.IsStartSend = IsSending;
                arg.IsOnlineSend = true;
                arg.Time = GetCurrentTime();
                FileTransferCompleted(this, arg);
            }
        }

        private DateTime GetCurrentTime()
        {
            var time = DateTime.Now;
            // When the receiver's time parses, the stopwatch's elapsed time is added to it: a
            // reply time of 10:00:00 with 95 s elapsed gives 10:01:35.
            if (DateTime.TryParse(_time, out time))
            {
                time = time.Add(_stop.Elapsed);
            }
            return time;
        }

        /// <summary>
        /// 握手完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void SendHelperOnHandshakeCompleted(object sender, HandShakeEventArgs arg)
        {
            // Only Success continues the online transfer; every other status is handled as a
            // failure.
            switch (arg.HandShakeStatus)
            {
                case HandShakeStatus.Success:
                    {
                        //握手成功
                        if (!_isOnlineSend)
                        {
                            //转换为离线消息
                            _sendHelper.HandOfflineSend();
                            // If the handshake succeeds after the user switched to upload, the
                            // helper is told to hand the send over and this instance detaches.
                            DisposeOnLine();
                            return;
                        }
                        // Transfer events are attached only after a successful handshake, and
                        // DisposeOnLine detaches them again.
                        _onLineFileSendStatus = OnLineFileSendStatus.HandShakeCompleted;
                        //添加事件
                        _sendHelper.FileStartSend += SendHelperOnFileStartSend;
                        _sendHelper.FileTransferCompleted += SendHelperOnFileTransferCompleted;
                        _sendHelper.FileTransferProgress += SendHelperOnFileTransferProgress;
                        break;
                    }
                default:
                    {
                        //失败
                        LogHelper.WriteLog("在线连接握手出错：" + arg.HandShakeStatus);
                        //转换为离线发送
                        if (_isOnlineSend)
                        {
                            // Falls back only while still online; if the user already switched or
                            // cancelled, no second upload is started.
                            OffLineSend();
                        }
                        _onLineFileSendStatus = OnLineFileSendStatus.Error;
                        DisposeOnLine();
                        break;
                    }
            }
        }
        #endregion

        #region 离线文件发送

        /// <summary>
        /// //手动转为离线发送
        /// </summary>
        private void HandOffLineSend()
        {
            // The upload starts first. If the peer session already reached HandShakeCompleted or
            // StartSend, the helper is then told the send has moved; in earlier states, the
            // cleared IsOnlineSend flag makes the pending peer steps stand down.
            OffLineSend();
            switch (_onLineFileSendStatus)
            {
                case OnLineFileSendStatus.HandShakeCompleted:
                case OnLineFileSendStatus.StartSend:
                    _sendHelper.HandOfflineSend();
                    break;
            }
        }

        /// <summary>
        /// 取消在线发送
        /// </summary>
        private void CancelOnLine()
        {
            if (_sendHelper == null)
            {
                return;
            }
            _sendHelper.Cancel();
        }

        /// <summary>
        /// 用户离线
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
        /// 销毁发送
        /// </summary>
        private void DisposeOnLine()
        {
            if (_sendHelper == null)
            {
                return;
            }

            _sendHelper.HandshakeCompleted -= SendHelperOnHandshakeCompleted;
            _sendHelper.FileTransferCompleted -= SendHelperOnFileTransferCompleted;
            _sendHelper.FileTransferProgress -= SendHelperOnFileTransferProgress;
            _sendHelper.FileStartSend -= SendHelperOnFileStartSend;

            // CancelOnLine and UserOfflineStopOnLine check this field, so after it is cleared they
            // do nothing.
            _sendHelper = null;
        }

        /// <summary>
        /// 离线发送
        /// </summary>
        public void OffLineSend()
        {
            // Reached from background tasks (timeout, connect or handshake failure) as well as
            // from the UI. Key becomes _offlineKey, so a late handshake reply carrying the first
            // key no longer matches this item in the view model.
            Hint = "已转为离线发送...";
            //改为离线发送 
            Key = _offlineKey;
            //标记为代发送
            IsOnlineSend = false;
            SendFileSizeStr = HttpHelper.GetByteSizeStr(0);
            IsSending = true;
            Speed = "";
            // A fresh FileUploadService instance is taken per send rather than a cached one, so
            // its events belong to this item alone.
            _httpUpload = SimpleIoc.Default.GetInstanceWithoutCaching<FileUploadService>();
            _httpUpload.UploadProgress += HttpUploadOnUploadProgress;
            _httpUpload.UploadCompleted += HttpUploadOnUploadCompleted;
            _httpUpload.StartUpload(_filePath, null, false, true);
        }

        /// <summary>
        /// 上传完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void HttpUploadOnUploadCompleted(object sender, UploadCompletedEventArgs arg)
        {
            if (FileTransferCompleted == null)
            {
                return;
            }
            var completedArgs = new FileTransferCompletedEventArgs
            {
                IsStartSend = IsSending,
                IsOnlineSend = false
            };
            // None, UploadReady and UploadWaiting become Failed; an expired verification becomes
            // Expired; UploadCompleted becomes Successed; any other status becomes SendFailed.
            switch (arg.Status)
            {
                case UploadStatus.None:
                case UploadStatus.UploadReady:
                    {
                        completedArgs.Status = FileTransferCompletedStatus.Failed;
                        break;
                    }
                case UploadStatus.UploadWaiting:
                    {
                        completedArgs.Status = FileTransferCompletedStatus.Failed;
                        break;
                    }
                case UploadStatus.UploadRequestVerifyExpired:
                    {
                        //验证已过期
                        completedArgs.Status = FileTransferCompletedStatus.Expired;
                        break;
                    }
                case UploadStatus.UploadCompleted:
                    {
                        //上传成功
                        Key = arg.FileId;
                        // On success, Key is replaced by the server's file id, which the view
                        // model reads as the file's key when it records the send and builds the
                        // chat message.
                        completedArgs.Status = FileTransferCompletedStatus.Successed;
                        break;
                    }
                default:
                    {
                        completedArgs.Status = FileTransferCompletedStatus.SendFailed;
                        break;
                    }

            }
            FileTransferCompleted(this, completedArgs);

            // Handlers are detached only after subscribers have read Key and the status.
            DisposeOffLine();
        }

        /// <summary>
        /// 文件上传进度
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
        /// 取消离线发送
        /// </summary>
        private void CancelOffLine()
        {
            if (_httpUpload == null)
            {
                return;
            }
            // Only a flag is set here; stopping happens inside the upload service.
            _httpUpload.IsCancelUpload = true;
        }

        /// <summary>
        /// 用户离线停止发送
        /// </summary>
        private void UserOfflineStopOffLine()
        {
            if (_httpUpload == null)
            {
                return;
            }
            //取消上传
            _httpUpload.IsCancelUpload = true;
        }

        /// <summary>
        /// 销毁离线发送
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

        /// <summary>
        /// 取消传输
        /// </summary>
        public void Cancel()
        {
            if (_isOnlineSend)
            {
                if (_sendHelper == null)
                {
                    // No connection yet, so the wait for the handshake reply is abandoned.
                    IsOnlineSend = false;
                }
                // If no helper exists yet, clearing IsOnlineSend above is the whole cancellation,
                // because the timeout wait and OnlineConnect both check it and stand down.
                CancelOnLine();
                return;
            }
            CancelOffLine();
        }

        /// <summary>
        /// 用户离线
        /// </summary>
        public void UserOfflineStop(string userNo)
        {
            //离线取消文件发送
            if (_isOnlineSend)
            {
                // A peer transfer stops whichever of the current user or the target went offline.
                UserOfflineStopOnLine();
                return;
            }
            // An upload stops only when the current user went offline; the target leaving does not
            // affect it.
            if (userNo != UserProxy.Instance.CurrentUserNo)
            {
                return;
            }
            UserOfflineStopOffLine();
        }
    }
}
