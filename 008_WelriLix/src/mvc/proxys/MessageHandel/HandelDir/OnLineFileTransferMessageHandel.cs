/*
 * Handles online peer-to-peer file handshakes. A type-1 message from a sender starts a background
 * bind of a receive helper on a local address and a free port. If binding succeeds, a pending
 * entry is recorded and a type-2 reply with address, port, key and id is sent back. A type-2
 * message is forwarded over Messenger to the sending side. Pending entries live in
 * _onLineReceiveLst under _onlineFileLock and leave it in one of three ways: a bind failure
 * removes the entry; a completed transfer removes it and stores a file status if the sender had
 * connected; or a Messenger request through GetOnLineReceiveInfo takes the entry over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using agsXMPP.protocol.client;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.Common.FileTransfer;
using WelriLix.Common.Http;
using WelriLix.Common.Receive;
using WelriLix.mediators;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;

namespace WelriLix.mvc.proxys.MessageHandel.HandelDir
{
    /// <summary>
    /// 在线文件传输消息处理
    /// </summary>
    public class OnLineFileTransferMessageHandel : IMessageHandel
    {
        /// <summary>
        /// 接收在线文件集合
        /// </summary>
        private readonly List<OnLineReceiveParam> _onLineReceiveLst = new List<OnLineReceiveParam>();

        /// <summary>
        /// 在线文件集合锁
        /// </summary>
        private readonly object _onlineFileLock = new object();

        /// <summary>
        /// The Messenger registration is made once per handler instance, so GetOnLineReceiveInfo
        /// requests are answered from this instance's list.
        /// </summary>
        public OnLineFileTransferMessageHandel()
        {
            RegistMessenger();
        }

        #region interface member

        public void Handel(MessageContext msgContext)
        {
            // IsBreak is set for every online-file handshake message, including unrecognised Type
            // values and handshakes whose bind later fails.
            var isOnlineFileHandShakeMsg = ChatProcess2.IsOnlineFileSend(msgContext.MsgData);
            if (isOnlineFileHandShakeMsg)
            {
                HandelOnLineFileHandShakeMessage(msgContext);
            }

            msgContext.IsBreak = isOnlineFileHandShakeMsg;
        }

        #endregion

        #region messengerRegist

        private void RegistMessenger()
        {
            Messenger.Default.Register<OnLineReceiveParam>(this, MessengerTokenEnum.GetOnLineReceiveInfo, GetOnLineReceiveInfo);
        }

        /// <summary>
        /// Acts as a request/response call: the caller sends a param with only Key filled, and gets
        /// the helper and chat model written back into the same object. An unknown key leaves the
        /// param untouched.
        /// </summary>
        private void GetOnLineReceiveInfo(OnLineReceiveParam param)
        {
            OnLineReceiveParam dealParam = null;
            lock (_onlineFileLock)
            {
                dealParam = GetParam(param.Key);
                if (dealParam == null)
                {
                    return;
                }
                // The entry is removed and its completion handler is detached, so a transfer taken
                // over by the requester never produces a status record here.
                _onLineReceiveLst.Remove(dealParam);
            }

            param.FileReceiveHelper = dealParam.FileReceiveHelper;
            param.ChatMessageModel = dealParam.ChatMessageModel;
            dealParam.FileReceiveHelper.FileTransferCompleted -= ReceiveHelperOnFileTransferCompleted;
        }
        #endregion

        /// <summary>
        /// Returns the first entry with the key; callers hold _onlineFileLock while calling it.
        /// </summary>
        private OnLineReceiveParam GetParam(string key)
        {
            return _onLineReceiveLst.FirstOrDefault(m => m.Key == key);
        }

        private void HandelOnLineFileHandShakeMessage(MessageContext msgContext)
        {
            var data = msgContext.MsgData;
            var model = msgContext.ChatModel;
            // Type 1 is an incoming send request answered with a receive offer, and Type 2 is the
            // receiver's reply; any other type does nothing.
            switch (data.OnLineFile.Type)
            {
                case 1:
                    {
                        var info = data.OnLineFile.SendInfo;

                        //发送文件
                        var address = HttpHelper.GetLocalAddress();
                        // Without a local address or a usable port, the request is dropped and no
                        // reply is sent, so the sender gets no answer.
                        if (string.IsNullOrEmpty(address)) return;
                        var port = GetValidPort();
                        if (port < 0) return;
                        // A random id between 0 and 255 inclusive is sent in the reply next to the
                        // key.
                        var id = GetNoTransferId();
                        // Binding runs on a background task, so Handel returns without waiting for
                        // the bind result.
                        Task.Factory.StartNew(() =>
                        {
                            IFileReceiveHelper receiveHelper = null;
                            // A pending entry is added and a reply is sent only after Bind reports
                            // success; on failure neither happens.
                            if (StartPortBind(address, id, info.Key, port, out receiveHelper))
                            {
                                LogHelper.WriteLog(string.Format("在线文件接口绑定端口成功:Port:{0}", port));

                                lock (_onlineFileLock)
                                {
                                    _onLineReceiveLst.Add(new OnLineReceiveParam()
                                    {
                                        ChatMessageModel = model,
                                        FileReceiveHelper = receiveHelper,
                                        Key = info.Key,
                                        SendFileInfo = info
                                    });
                                }

                                // The type-2 reply goes to the original sender's user number and
                                // tells it where to connect.
                                ChatMediatorBase.SendOnLineFileHandShage(new OnLineFileVo()
                                {
                                    Type = 2,
                                    ReceiveInfo = new OnLineRecevieFileInfo()
                                    {
                                        Key = info.Key,
                                        Id = id,
                                        Address = address,
                                        Port = port
                                    }
                                }, model.FromUserNo);
                            }
                        });
                    }
                    break;
                case 2:
                    {
                        var recvInfo = data.OnLineFile.ReceiveInfo;
                        // The reply's time is taken from the incoming message before forwarding,
                        // so the sending side sees when the answer arrived.
                        recvInfo.Time = model.Mtime;
                        Messenger.Default.Send(recvInfo, MessengerTokenEnum.OnLineFileHandShakeReturn);
                        LogHelper.WriteLog("在线文件发送获取到接收握手消息回执：" + HttpUtility.HtmlDecode(model.Message));
                    }
                    break;
            }
        }

        /// <summary>
        /// Both event handlers are attached before Bind is called, so events raised during or right
        /// after binding are not missed; 2000 is passed to Bind as its last argument.
        /// </summary>
        private bool StartPortBind(string address, int id, string key, int port, out IFileReceiveHelper receiveHelper)
        {
            receiveHelper = FileTransferFactory.CreateP2pReceiveHelper(id, key);
            receiveHelper.FileReceiveBindCompleted += ReceiveHelperOnFileReceiveBindCompleted;
            receiveHelper.FileTransferCompleted += ReceiveHelperOnFileTransferCompleted;
            return receiveHelper.Bind(address, port, 2000);
        }

        /// <summary>
        /// Runs when a transfer ends, with any status; the entry is removed under the lock, so a
        /// second completion for the same key finds nothing and returns.
        /// </summary>
        private void ReceiveHelperOnFileTransferCompleted(object sender, FileTransferCompletedEventArgs arg)
        {
            LogHelper.WriteLog(string.Format("在线文件传输完成:{0}   {1}", arg.Status, DateTime.Now));
            var key = (sender as IFileReceiveHelper).GetKey();
            OnLineReceiveParam dealParam = null;
            lock (_onlineFileLock)
            {
                dealParam = GetParam(key);
                if (dealParam == null)
                {
                    return;
                }
                _onLineReceiveLst.Remove(dealParam);
            }

            //发送连接失败，状态无效
            if (!dealParam.IsFileReceiveBindCompleted)
            {
                return;
            }

            // The status record uses the sender's file key and name, with the code produced by
            // GetFileReceiveStatus written as a string.
            InsertOnlineReceiveFileStatus(new fileInfoModel()
            {
                fileId = dealParam.SendFileInfo.Key,
                name = dealParam.SendFileInfo.FileName,
                status = GetFileReceiveStatus(arg.Status).ToString()
            });
        }

        /// <summary>
        /// The record is stamped with the current time in DateFormat2; insert failures are logged
        /// and not rethrown.
        /// </summary>
        public static void InsertOnlineReceiveFileStatus(fileInfoModel fileModel)
        {
            try
            {
                fileModel.mtime = DateTime.Now.ToString(DateTimeUtil.DateFormat2);
                WelriLix.proxys.FileProxy.GetInstance().Insert(fileModel);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("插入在线文件接收状态失败", ex);
            }
        }

        /// <summary>
        /// Maps each listed completion status to a fixed integer code. For example, CancelSend
        /// gives 12 and HandOffline gives 14; any status not listed gives 0.
        /// </summary>
        public static int GetFileReceiveStatus(FileTransferCompletedStatus completedStatus)
        {
            var result = 0;
            switch (completedStatus)
            {
                case FileTransferCompletedStatus.Success:
                    result = 101;//文件已发出
                    break;

                case FileTransferCompletedStatus.Error:
                    result = 6;//文件接收完成
                    break;

                case FileTransferCompletedStatus.CancelSend:
                    result = 12;//接收取消
                    break;

                case FileTransferCompletedStatus.CancelReceive:
                    result = 2;//接收失败
                    break;

                case FileTransferCompletedStatus.IoException:
                    result = 7;//正在接收，为了防止被过滤
                    break;

                case FileTransferCompletedStatus.HandOffline:
                    result = 14;//发送取消文件
                    break;
            }
            return result;
        }

        /// <summary>
        /// The handler detaches itself on the first call, so it runs at most once per helper.
        /// </summary>
        private void ReceiveHelperOnFileReceiveBindCompleted(object sender, FileReceiveBindEventArgs arg)
        {
            var receiveHelper = sender as IFileReceiveHelper;
            receiveHelper.FileReceiveBindCompleted -= ReceiveHelperOnFileReceiveBindCompleted;
            switch (arg.Status)
            {
                case FileReceiveBindStatus.Success:
                    #region 绑定成功处理
                    LogHelper.WriteLog(string.Format("在线文件传输接收到发送方的连接:{0}", DateTime.Now));
                    OnLineReceiveParam param = null;
                    lock (_onlineFileLock)
                    {
                        param = GetParam(receiveHelper.GetKey());
                        if (param == null)
                        {
                            return;
                        }
                        // Set under the lock as soon as the sender connects, so the completion
                        // handler sees that it connected even when the transfer ends within the
                        // wait below.
                        param.IsFileReceiveBindCompleted = true;
                    }
                    //等待发送发数据输出
                    Task.Factory.StartNew(() =>
                    {
                        // Waits one second for the sender to begin sending before the message is
                        // stored.
                        Thread.Sleep(1000);
                        // The chat message is stored through the param captured under the lock, so
                        // it is still available even if the entry has since been removed from the
                        // list.
                        MessageCatcheProxy.Instance.InCacheReadMessage(param.ChatMessageModel);
                        ChatHistoryHelper.Instance.InsertLocalMessage(param.ChatMessageModel);
                    });
                    #endregion
                    break;

                // A timeout and a start error are handled the same way: every entry with this
                // helper's key is removed, so a later completion event finds nothing and stores no
                // status.
                case FileReceiveBindStatus.TimeOut://端口绑定超时
                case FileReceiveBindStatus.StartError://端口绑定错误
                    {
                        lock (_onlineFileLock)
                        {
                            _onLineReceiveLst.RemoveAll(m => m.Key == receiveHelper.GetKey());
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        private int GetNoTransferId()
        {
            // A new Random is created for each call, and Next(0, 256) returns a value from 0 to
            // 255.
            var random = new Random();
            return random.Next(0, 256);
        }

        private int GetValidPort()
        {
            // The caller treats a negative result as no free port.
            return HttpHelper.GetUnUsedPort();
        }
    }
}
