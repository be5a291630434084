/*
 * Manages the outgoing file sends of one chat target and keeps one FileSendControlModel per file
 * in a bindable list. SendFile picks online or offline for each file. CreateSendModel checks that
 * the file exists and can be opened before it builds and initialises a model. Initialize
 * subscribes to the static completion event and to Messenger messages for handshake replies and
 * user status changes. When a send completes, its model is removed from the list, the chat list is
 * hidden once the list is empty, a numeric status is written to the file table, and the result is
 * either saved locally or sent as a chat message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using WelriLix.mediators;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.FileTransfer;
using WelriLix.Common.Http;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.File;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.ViewModels.Common;
using Messenger = GalaSoft.MvvmLight.Messaging.Messenger;

namespace WelriLix.ViewModels
{
    public class FileSendViewModel : CommonModelBase
    {
        public FileSendViewModel(ChatMediatorBase chatBase, string targetId, bool isGroup)
        {
            _chatBase = chatBase;
            _targetId = targetId;
            _isGroup = isGroup;
        }

        /// <summary>
        /// 目标id 
        /// </summary>
        private string _targetId;

        /// <summary>
        /// 是否是群组聊天
        /// </summary>
        private bool _isGroup;

        /// <summary>
        /// 聊天中介
        /// </summary>
        private ChatMediatorBase _chatBase;

        private ObservableCollection<FileSendControlModel> _fileSendItems;

        /// <summary>
        /// 发送文件集合列表
        /// </summary>
        public ObservableCollection<FileSendControlModel> FileSendItems
        {
            get { return _fileSendItems; }
            set { Set(ref _fileSendItems, value); }
        }

        /// <summary>
        /// 初始化ViewModel
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            _fileSendItems = new ObservableCollection<FileSendControlModel>();
            // The event is static, so this handler hears completions from every view model's
            // items. It filters them by target id, and Cleanup removes it.
            FileSendControlModel.FileTransferCompleted += FileSendControlModelOnFileTransferCompleted;
            // Handshake replies for every file arrive here and are routed to the matching item by
            // Key.
            Messenger.Default.Register<OnLineRecevieFileInfo>(this, MessengerTokenEnum.OnLineFileHandShakeReturn, OnLineFileHandShakeReturn);
            Messenger.Default.Register<WelriLix.Common.Receive.State>(this, MessengerTokenEnum.UserStatusChanged, UserStatusChanged);
        }

        /// <summary>
        /// 文件传输完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void FileSendControlModelOnFileTransferCompleted(object sender, FileTransferCompletedEventArgs arg)
        {
            FileSendControlModel sendModel = sender as FileSendControlModel;
            // Completions for other targets are ignored. A window for a different target receives
            // the same event and handles it there.
            if (sendModel.TargetId != _targetId)
            {
                return;
            }
            // The list change is posted to the UI context. Status mapping and saving carry on
            // without waiting for it.
            SyncContextPost(() =>
            {
                _fileSendItems.Remove(sendModel);
                if (!_fileSendItems.Any())
                {
                    ChangeChatWindowSizeArgs args = new ChangeChatWindowSizeArgs();
                    args.pageState = PageState.隐藏文件发送列表;
                    args.targetId = _targetId;
                    facd.AppFacde.GetInstance().SendNotification("_changeChatWindowSize",args);
                }
                
            });
            // The status stays 0 for any completion status that is not listed below.
            int status = 0;
            switch (arg.Status)
            {
                case FileTransferCompletedStatus.Success:
                    status = 100;//文件发送成功
                    break;
                case FileTransferCompletedStatus.Error:
                    status = 10;//错误的  拒绝接收或者 对方取消接收   
                    break;
                case FileTransferCompletedStatus.CancelSend:
                    status = 12;//已取消  自己点击取消 或者 断网
                    break;
                case FileTransferCompletedStatus.HandOffline:
                    status = 2;//未接收  对方网络问题或者其他
                    break;
                case FileTransferCompletedStatus.TimeOut:
                    status = 11;//已过期
                    break;
                default:
                    break;
            }
            if (arg.IsOnlineSend)
            {
                // SendFileInfo comes from the handshake, so the stored key is the handshake key.
                // The time is the receiver-based time set by GetCurrentTime, or the local time
                // when the send was cancelled before connecting.
                var fileInfo = sendModel.SendFileInfo;
                InsertSendStatus(fileInfo, status);
                _chatBase.SaveOnlineFile(fileInfo, arg.Time);
            }
            else
            {
                // The offline path builds an equivalent description from the model. Its Key is the
                // upload id created by OffLineSend.
                var fileInfo = new OnLineFileVo()
                {
                    Type = 1,
                    SendInfo = new OnLineSendFileInfo()
                    {
                        FileName = sendModel.FileName,
                        FilePath = sendModel.FilePath,
                        FileSize = sendModel.FileSize,
                        Key = sendModel.Key
                    }
                };

                InsertSendStatus(fileInfo, status);
                // Only a successful upload produces a chat message carrying the encoded file.
                // Every other outcome is only saved locally, with the current time.
                if (status == 100)
                {
                    var message = WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetFileDecode(ChatProcess2.EncodeFile(sendModel.FilePath, sendModel.Key, UserProxy.Instance.CurrentUser.UserName, "0", status));
                    _chatBase.SendMessage(false, message);
                }
                else
                {
                    _chatBase.SaveOnlineFile(fileInfo, DateTime.Now);
                }
            }
        }

        /// <summary>
        /// 插入发送状态
        /// </summary>
        /// <param name="fileVo">文件模型</param>
        /// <param name="status">发送状态</param>
        private void InsertSendStatus(OnLineFileVo fileVo, int status)
        {
            fileInfoModel fileModel = new fileInfoModel
            {
                status = status.ToString(),
                fileId = fileVo.SendInfo.Key,
                name = fileVo.SendInfo.FileName,
                size = fileVo.SendInfo.FileSize.ToString(),
                sourceUrl = fileVo.SendInfo.FilePath
            };
            InsertFileStatus(fileModel);
        }

        /// <summary>
        /// 插入文件状态
        /// </summary>
        /// <param name="fileModel">文件模型</param>
        private void InsertFileStatus(fileInfoModel fileModel)
        {
            try
            {
                // The modified time is stamped at insert. Insert failures are logged and
                // swallowed, so the saving or sending that follows still runs.
                fileModel.mtime = DateTime.Now.ToString(DateTimeUtil.DateFormat2);
                FileProxy.GetInstance().Insert(fileModel);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("写文件状态失败", ex);
            }
        }

        /// <summary>
        /// 发送文件 （从Facade调用的）
        /// </summary>
        /// <param name="filePaths"></param>
        public bool SendFile(List<string> filePaths,bool isOnline)
        {
            if (isOnline)
            {
                return OnLineSendFile(filePaths);
            }
            return OffLineSendFile(filePaths);
        }
        //默认大于10M发起在线发送 小于直接发送
        private const int MinOnlineFileSize = 10485760;
        /// <summary>
        /// 在线发送文件 发送前会判断用户是否在线
        /// </summary>
        /// <param name="filePaths"></param>
        public bool OnLineSendFile(List<string> filePahts)
        {
            if (filePahts == null)
            {
                return false;
            }
            var isTrue = false;
            bool temp=false;
            // The result is true if at least one file was queued, and false if none were or if the
            // list is empty.
            filePahts.ForEach((filePath =>
            {
               var info = new FileInfo(filePath);
               // Files at or below MinOnlineFileSize, and missing files, go offline. A missing
               // file is then rejected with a message by CreateSendModel. For example, 10485760
               // bytes goes offline and one byte more goes online.
               if (!info.Exists || info.Length <= MinOnlineFileSize)
               {
                   temp = OffLineSendFile(filePath);
               }
               else
               {
                   temp = OnLineSendFile(filePath); 
               }
               if (temp)
               {
                   isTrue = true;
               }
            }));
            return isTrue;
        }
        /// <summary>
        /// 在线发送文件 发送前会判断用户是否在线
        /// </summary>
        /// <param name="filePath"></param>
        public bool OnLineSendFile(string filePath)
        {
            var sendModel = CreateSendModel(filePath);
            if (sendModel == null)
            {
                return false;
            }
            // The item is added before the handshake is sent, so a reply can always find it by
            // Key.
            _fileSendItems.Add(sendModel);
             sendModel.OnlineSendFile();
            return true;
        }
        /// <summary>
        /// 离线发送文件
        /// </summary>
        /// <param name="filePaths"></param>
        public bool OffLineSendFile(List<string> filePaths)
        {
            if (filePaths == null)
            {
                return false;
            }
            bool isTrue = false;
            filePaths.ForEach(filePath =>
            {
                var result = OffLineSendFile(filePath);
                if (result)
                {
                    isTrue = true;
                }
            });
            return isTrue;
        }

        /// <summary>
        /// 离线发送文件
        /// </summary>
        /// <param name="filePath"></param>
        public bool OffLineSendFile(string filePath)
        {
            var sendModel = CreateSendModel(filePath);
            if (sendModel == null)
            {
                return false;
            }
            // The item is added first, so it shows in the list while the upload starts.
            _fileSendItems.Add(sendModel);
            sendModel.OffLineSend();
            return true;
        }

        /// <summary>
        /// 创建发送
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private FileSendControlModel CreateSendModel(string filePath)
        {
            // There are three checks, each with its own chat message and a null result: the file
            // must exist, it must open for reading, and Init must succeed.
            if (!File.Exists(filePath))
            {
                string message = string.Format("您发送的文件:\"{0}\"不存在，请稍后重试。", filePath);
                _chatBase.WriteMessage(message, ResponseStatus.sys);
                return null;
            }
            try
            {
                // Opening with read access and the default sharing fails when another process
                // holds the file in a conflicting mode. That failure is reported as the file being
                // in use.
                var file = new FileStream(filePath, FileMode.Open, FileAccess.Read);
				//文件没有被占用
				file.Close();
            }
            catch (Exception)
            {
				//文件被占用
                string message = string.Format("您发送的文件:\"{0}\"被占用，请稍后重试。", filePath);
                _chatBase.WriteMessage(message, ResponseStatus.sys);
				return null;
			}
            FileSendControlModel sendModel = new FileSendControlModel();
            bool result = sendModel.Init(filePath, _targetId, _isGroup);
            if (result)
            {
                return sendModel;
            }
            else
            {
                string message = string.Format("发送文件:\"{0}\"出错，请稍后重试。", filePath);
                _chatBase.WriteMessage(message, ResponseStatus.sys);
                return null;
            }
        }

        /// <summary>
        /// 接收对方返回
        /// </summary>
        /// <param name="receiveInfo"></param>
        private void OnLineFileHandShakeReturn(OnLineRecevieFileInfo receiveInfo)
        {
            if (receiveInfo == null)
            {
                return;
            }
            var key = receiveInfo.Key;
            // The key is compared against each item's current Key, which OffLineSend changes, so
            // replies for items that have switched to offline find nothing. A snapshot copy of the
            // list is searched.
            FileSendControlModel sendModel =_fileSendItems.ToList().FirstOrDefault(m => m.Key == key);
            if (sendModel == null)
            {
                return;
            }
            sendModel.OnLineFileHandShakeReturn(receiveInfo);
        }

        /// <summary>
        /// 取消发送
        /// </summary>
        public void CancelSend()
        {
            // Iterates a copy, so completions that remove items do not disturb the loop.
            _fileSendItems.ToList().ForEach(item=>item.Cancel());
        }

        /// <summary>
        /// 获取用户状态最改变
        /// </summary>
        /// <param name="state"></param>
        private void UserStatusChanged(WelriLix.Common.Receive.State state)
        {
            if (state.UserNo != UserProxy.Instance.CurrentUserNo && state.UserNo != _targetId)
            {
                return;//不是收发双方变化
            }
            if (state.UserState != UserState.Offline)
            {
                return;//不是离线
            }
            // The user number is passed on so each item can tell whether the current user or the
            // target went offline.
            _fileSendItems.ToList().ForEach(item => item.UserOfflineStop(state.UserNo));
        }

        /// <summary>
        /// 清空所有资源
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            // Without this the static event would keep this view model reachable and calling back
            // after cleanup.
            FileSendControlModel.FileTransferCompleted -= FileSendControlModelOnFileTransferCompleted;

        }
    }
}
