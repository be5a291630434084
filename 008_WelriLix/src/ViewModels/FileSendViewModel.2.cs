/*
 * Manages the outgoing file transfers of one chat target as a collection of FileSendControlModel
 * items. SendFile picks online or upload sending, and in online mode small files still go by
 * upload. Handshake replies arrive through the Messenger and are routed to the item whose Key
 * matches, and user status changes can stop items. Completions arrive through the static
 * FileTransferCompleted event. Each one removes the item, restores the window when the list
 * empties, records a status row, and then either saves the transfer record or sends a file chat
 * message.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using WelriLix.Common;
using WelriLix.Common.FileTransfer;
using WelriLix.Common.Receive;
using WelriLix.facd;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels
{
    public class FileSendViewModel : CommonModelBase
    {
        /// <summary>
        /// 目标Id
        /// </summary>
        private string _targetId;

        /// <summary>
        /// 是否为群消息
        /// </summary>
        private bool _isGroup;

        /// <summary>
        /// 聊天窗口
        /// </summary>
        private mediators.ChatMediatorBase _chatBase;

        /// <summary>
        /// 文件接收项目
        /// </summary>
        private ObservableCollection<FileSendControlModel> _fileSendItems;

        /// <summary>
        /// 在线传输最小文件限制，小于这个限制，都以离线传输
        /// </summary>
        private const int MinOnlineFileSize = 1048576*10;

        public ObservableCollection<FileSendControlModel> FileSendItems
        {
            get { return _fileSendItems; }
            set { Set("FileSendItems", ref _fileSendItems, value); }
        }

        public FileSendViewModel(mediators.ChatMediatorBase chatBase, string targetId, bool isGroup)
        {
            _chatBase = chatBase;
            _targetId = targetId;
            _isGroup = isGroup;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The collection is created here, so the sending methods rely on Initialize having
            // run.
            _fileSendItems = new ObservableCollection<FileSendControlModel>();
            // The event is static, so this instance receives every item's completion and filters
            // by target in the handler.
            FileSendControlModel.FileTransferCompleted += FileSendControlModelOnFileTransferCompleted;
            Messenger.Default.Register<OnLineRecevieFileInfo>(this, MessengerTokenEnum.FileReqeustRetrun,
                OnLineFileHandShakeReturn);
            //接收状态切换
            Messenger.Default.Register<State>(this, MessengerTokenEnum.UserStatusChanged, UserStatusChanged);
        }

        /// <summary>
        /// 文件发送状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void FileSendControlModelOnFileTransferCompleted(object sender, FileTransferCompletedEventArgs arg)
        {
            // The sender is always a FileSendControlModel, since a C# event can only be raised by
            // its declaring class.
            var sendModel = sender as FileSendControlModel;
            //不相同不操作
            if (sendModel.TargetId != _targetId)
            {
                return;
            }

            //执行状态移除
            SyncContextPost(() =>
            {
                // Removal is posted through SyncContextPost, while the rest of this handler keeps
                // running on the calling thread.
                _fileSendItems.Remove(sendModel);
                if (!FileSendItems.Any())
                {
                    //无文件传输 窗口还原
                    AppFacde.GetInstance().SendNotification("_changeChatWindowSize", new mediators.ChangeChatWindowSizeArgs() { pageState = PageState.Single, targetId = _targetId });
                }
            });

            // Status code written to the file record: Successed 100, SendFailed 10, Expired 12,
            // RecevieFailed 2, Failed 11; any other value leaves 0.
            int status = 0;

            switch (arg.Status)
            {
                case FileTransferCompletedStatus.Successed:
                    status = 100;
                    break;
                case FileTransferCompletedStatus.SendFailed:
                    status = 10;
                    break;
                case FileTransferCompletedStatus.Expired:
                    status = 12;
                    break;
                case FileTransferCompletedStatus.RecevieFailed:
                    status = 2;
                    break;
                case FileTransferCompletedStatus.Failed:
                    status = 11;
                    break;
            }
            OnLineFileVo onLineInfo;
            //在线发送
            if (arg.IsOnlineSend)
            {

                // The stored request carries the original online Key, and the record is saved with
                // the time computed on the receiver's clock.
                onLineInfo = sendModel.SendFileInfo;
                InsertSendStatus(onLineInfo, status);

                #region 保存数据库
                _chatBase.SaveOnlineFile(onLineInfo, arg.Time);
                #endregion

            }
            //离线发送 成功则发送离线
            else
            {
                // Built from the item's current Key, which is the server file id after a
                // successful upload and the item's offline key otherwise.
                onLineInfo = new OnLineFileVo()
                {
                    Type = FileRequestType.Send,
                    SendInfo = new OnLineSendFileInfo()
                    {
                        FileName = sendModel.FileName,
                        FilePath = sendModel.FilePath,
                        FileSize = sendModel.FileSize,
                        Key = sendModel.Key
                    }
                };

                InsertSendStatus(onLineInfo, status);
                // Only a successful upload is announced to the target as a chat message; any other
                // outcome is saved as a local record with the local time.
                if (status == 100)
                {


                    var vo = ChatProcess2.EncodeFile(sendModel.FilePath, sendModel.Key,
                        UserProxy.Instance.CurrentUser.UserName, "0",
                        status);
                    var data = CopyDataHelper.GetFileDecode(vo, "");
                    //发送消息
                    _chatBase.SendMessage(false, new[] { data });
                }
                else
                {
                    _chatBase.SaveOnlineFile(onLineInfo, DateTime.Now);
                }

                
            }



        }

        #region 插入文件状态

        /// <summary>
        /// Copies key, name, size and path from the request into a file row, with the status stored
        /// as text.
        /// </summary>
        private void InsertSendStatus(OnLineFileVo fileVo, int status)
        {
            var fileModel = new fileInfoModel
            {
                status = status.ToString(),
                fileId = fileVo.SendInfo.Key,
                name = fileVo.SendInfo.FileName,
                size = fileVo.SendInfo.FileSize.ToString(),
                sourceUrl = fileVo.SendInfo.FilePath
            };
            InsertFileStatus(fileModel);
        }

        private void InsertFileStatus(fileInfoModel fileModel)
        {

            try
            {
                // The modification time is stamped at insert; failures are logged and swallowed,
                // so the completion handling carries on.
                fileModel.mtime = DateTime.Now.ToString(DateTimeUtil.DateFormat2);
                FileProxy.GetInstance().Insert(fileModel);
            }
            catch (Exception e)
            {
                Log("写文件状态失败", e);
                return;
            }
        }
        #endregion

        #region 发送文件

        /// <summary>
        /// 发送文件
        /// </summary>
        /// <param name="filePaths"></param>
        /// <param name="isOnline"></param>
        /// <returns></returns>
        public bool SendFile(System.Collections.Generic.List<string> filePaths, bool isOnline)
        {
            return isOnline ? OnLineSendFile(filePaths) : OffLineSendFile(filePaths);
        }

        /// <summary>
        /// 在线发送文件
        /// </summary>
        /// <param name="filePahts">文件路径</param>
        /// <returns></returns>
        public bool OnLineSendFile(System.Collections.Generic.List<string> filePahts)
        {
            if (filePahts == null)
            {
                return false;
            }
            //默认返回否
            bool isTrue = false;
            bool status = false;

            // Returns true if at least one file was queued; an empty list gives false.
            filePahts.ForEach(filePath =>
            {
                var info = new System.IO.FileInfo(filePath);
                // Missing files and files up to 10,485,760 bytes (10 MiB) go by upload, so a 5 MB
                // file is uploaded and a 20 MB file tries peer transfer; a missing path still
                // fails in CreateSendModel with its own message.
                if (!info.Exists || info.Length <= MinOnlineFileSize)
                {
                    //发送文件
                    status = OffLineSendFile(filePath);
                }
                else
                {
                    //在线发送
                    status = OnLineSendFile(filePath);
                }
                if (status)
                {
                    isTrue = true;
                }
            });
            return isTrue;
        }

        /// <summary>
        /// 发送在线文件
        /// </summary>
        /// <param name="filePath"></param>
        public bool OnLineSendFile(string filePath)
        {
            var model = CreateSendModel(filePath);
            if (model == null)
            {
                return false;
            }
            // Added before OnlineSendFile so that a handshake reply can find the item by Key.
            _fileSendItems.Add(model);
            model.OnlineSendFile();
            return true;
        }

        /// <summary>
        /// 发送文件
        /// </summary>
        /// <param name="filePaths"></param>
        public bool OffLineSendFile(System.Collections.Generic.List<string> filePaths)
        {
            if (filePaths == null)
            {
                return false;
            }
            //默认返回否
            var isTrue = false;
            filePaths.ForEach(filePath =>
            {
                if (OffLineSendFile(filePath))
                {
                    isTrue = true;
                }
            });
            return isTrue;
        }

        /// <summary>
        /// 发送文件
        /// </summary>
        /// <param name="filePath"></param>
        public bool OffLineSendFile(string filePath)
        {
            var model = CreateSendModel(filePath);
            if (model == null)
            {
                return false;
            }
            _fileSendItems.Add(model);
            model.OffLineSend();
            return true;
        }

        private FileSendControlModel CreateSendModel(string filePath)
        {
            //文件不存在
            if (!System.IO.File.Exists(filePath))
            {
                var msg = string.Format("您发送的文件:\"{0}\"不存在，请稍后重试。", filePath);
                _chatBase.WriteMessage(msg, ResponseStatus.错误);
                return null;
            }
            //检测文件占用
            try
            {
                // The file is opened and closed at once with read access; an exception, such as
                // when another process holds the file open for writing, is reported as the file
                // being in use.
                using (new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                }
            }
            catch (Exception)
            {
                var msg = string.Format("您发送的文件:\"{0}\"被占用，请稍后重试。", filePath);
                _chatBase.WriteMessage(msg, ResponseStatus.错误);
                return null;

            }

            var model = new FileSendControlModel();
            // Init can still fail after these checks, for example if the file disappears in
            // between.
            if (model.Init(filePath, _targetId, _isGroup))
            {
                return model;
            }
            var tip = string.Format("发送文件:\"{0}\"出错，请稍后重试。", filePath);
            _chatBase.WriteMessage(tip, ResponseStatus.错误);
            return null;
        }
        #endregion

        #region 文件发送

        #region 在线文件发送处理
        private void OnLineFileHandShakeReturn(OnLineRecevieFileInfo receiveInfo)
        {
            if (receiveInfo == null)
            {
                return;
            }
            //查找发送Id
            var key = receiveInfo.Key;

            // Searched on a snapshot copy; a key that matches no item, such as one an item
            // replaced with its offline key after fallback, is ignored.
            var fileModel = _fileSendItems.ToList().FirstOrDefault(m => m.Key == key);
            if (fileModel == null)
            {
                return;
            }
            fileModel.OnLineFileHandShakeReturn(receiveInfo);
        }


        #endregion

        #region 取消传输文件

        /// <summary>
        /// 取消发送
        /// </summary>
        public void CancelSend()
        {
            // A snapshot is iterated, so removals triggered by completions cannot disturb the
            // loop.
            _fileSendItems.ToList().ForEach(item => item.Cancel());
        }

        private void UserStatusChanged(State state)
        {
            // Only the current user or this chat's target count, and only the Leave state; each
            // item then decides by the user number.
            if (state.UserNo != UserProxy.Instance.CurrentUserNo && state.UserNo != _targetId)
            {
                return;
            }
            if (state.UserState != UserState.LUS_Leave)
            {
                return;
            }
            _fileSendItems.ToList().ForEach(item => item.UserOfflineStop(state.UserNo));
        }
        #endregion
        #endregion

        public override void Cleanup()
        {
            base.Cleanup();
            // Needed because the static event otherwise keeps this view model reachable and still
            // handling completions.
            FileSendControlModel.FileTransferCompleted -= FileSendControlModelOnFileTransferCompleted;
        }
    }
}
