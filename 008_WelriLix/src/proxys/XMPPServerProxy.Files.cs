/*
 * Receives online peer-to-peer files. A type 1 handshake request makes this side pick a local
 * address, an unused port and a random id, bind a P2P receive helper on a background task and,
 * once bound, answer with a type 2 handshake carrying those values; a type 2 reply is forwarded
 * through Messenger to the sending side. Pending receives sit in _onLineReceiveLst keyed by file
 * key until the bind fails, the transfer completes, or a GetOnLineReceiveInfo request takes them
 * over. Completion statuses are mapped to numeric codes and stored through FileProxy.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AgsXmpp.protocol.extensions.revoke;
using agsXMPP;
using agsXMPP.protocol.Base;
using agsXMPP.protocol.client;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.agsXMPPNet;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.FileTransfer;
using WelriLix.Common.Http;
using WelriLix.Common.Login;
using WelriLix.Common.Receive;
using WelriLix.Common.Receive.msginfo;
using WelriLix.Common.Request;
using WelriLix.core;
using WelriLix.DataAccess.XMPP;
using WelriLix.facd;
using WelriLix.mediators;
using WelriLix.mvc.Common.Dialog;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject.XMPP;
using WelriLix.PlainObject.XMPP.Json.Group;
using Message = agsXMPP.protocol.client.Message;
using STATE =agsXMPP.XmppConnectionState;

namespace WelriLix.proxys
{
    public partial class XMPPServerProxy
    {
        /// <summary>
        /// 初始化注册事件
        /// </summary>
        partial void RegistMessenger()
        {
            // A sender of an OnLineReceiveParam under this token gets its helper and chat model
            // filled in by key.
            Messenger.Default.Register<OnLineReceiveParam>(this, MessengerTokenEnum.GetOnLineReceiveInfo,
                GetOnLineReceiveInfo);
        }

        /// <summary>
        /// Fills the caller's param with the pending helper and chat model for the same key and
        /// takes that entry out of the pending list; if no entry matches, the param is left
        /// unchanged.
        /// </summary>
        private void GetOnLineReceiveInfo(OnLineReceiveParam param)
        {
            var rParam = GetParam(param.Key);
            if (rParam == null)
            {
                return;
            }
            _onLineReceiveLst.Remove(rParam);
            param.FileReceiveHelper = rParam.FileReceiveHelper;
            param.ChatMessageModel = rParam.ChatMessageModel;
            // After the handover this class records no completion status for the transfer, because
            // its completion handler is detached; the bind handler stays attached until it fires.
            rParam.FileReceiveHelper.FileTransferCompleted -= ReceiveHelperOnFileTransferCompleted;
        }

        private OnLineReceiveParam GetParam(string key)
        {
            // Searches a ToList snapshot and returns the first entry with this key, or null.
            return _onLineReceiveLst.ToList().FirstOrDefault(m => m.Key == key);
        }

        /// <summary>
        /// 处理在线文件握手消息
        /// </summary>
        /// <param name="model"></param>
        private void HandelOnLineFileHandShakeMessage(IChatMessageModel model)
        {
            var data = ChatProcess2.GetMessageData(model.Message);
            // Type 1 is a peer's request to send us a file; type 2 is the peer's reply to our own
            // request. Other values are ignored.
            var type = data.OnLineFile.Type;
            switch (type)
            {
                case 1: //请求.
                    var sendInfo = data.OnLineFile.SendInfo;
                    var address = HttpHelper.GetLocalAddress();
                    // Without a local address or a free port (a negative value), the request is
                    // dropped and no reply goes back to the sender.
                    if (string.IsNullOrEmpty(address))
                    {
                        return;
                    }
                    var port = GetValidPort();
                    if (port < 0)
                    {
                        return;
                    }
                    // A random value from 0 to 255, since the upper bound of Random.Next is
                    // exclusive.
                    var id = GetNoTransferId();

                    //通知对方，监听IP地址与端口

                    Task.Factory.StartNew(() =>
                    {
                        IFileReceiveHelper receiveHelper = null;
                        // The entry is added and the type 2 reply sent only when Bind returns
                        // true; otherwise the background task ends without replying.
                        if (StartPortBind(address, id, sendInfo.Key, port, out receiveHelper))
                        {
                            // Keyed by sendInfo.Key; the completion handlers and
                            // GetOnLineReceiveInfo find the entry by this key.
                            _onLineReceiveLst.Add(new OnLineReceiveParam
                            {
                                ChatMessageModel = model,
                                FileReceiveHelper = receiveHelper,
                                Key = sendInfo.Key,
                                SendFileInfo = sendInfo
                            });
                            //发送握手消息
                            ChatMediatorBase.SendOnLineFileHandShage(new OnLineFileVo()
                            {
                                Type = 2,
                                ReceiveInfo = new OnLineRecevieFileInfo()
                                {
                                    Key = sendInfo.Key,
                                    Id = id,
                                    Address = address,
                                    Port = port
                                }
                            }, model.FromUserNo);//请求发送给了对方
                        }
                    });
                    break;
                case 2: //回执
                    var receiveInfo = data.OnLineFile.ReceiveInfo;
                    // The reply's message time is copied onto the receive info before it is
                    // broadcast to the waiting sender.
                    receiveInfo.Time = model.Mtime;

                    //通知端口监听
                    Messenger.Default.Send(receiveInfo, MessengerTokenEnum.OnLineFileHandShakeReturn);
                    LogHelper.WriteLog("在线文件发送获取到接收握手消息回执：" + System.Web.HttpUtility.HtmlDecode(model.Message));
                    break;
            }
        }

        /// <summary>
        /// Creates the P2P receive helper, attaches both completion handlers before binding so
        /// events raised during Bind reach them, and returns Bind's result; 2000 is passed as the
        /// bind timeout argument.
        /// </summary>
        private bool StartPortBind(string address, int id, string key, int port, out IFileReceiveHelper receiveHelper)
        {
            receiveHelper = FileTransferFactory.CreateP2pReceiveHelper(id, key);
            receiveHelper.FileReceiveBindCompleted += ReceiveHelperOnFileReceiveBindCompleted;
            receiveHelper.FileTransferCompleted += ReceiveHelperOnFileTransferCompleted;
            return receiveHelper.Bind(address, port, 2000);
        }

        /// <summary>
        /// Drops the pending entry and stores a file status row with the file key as fileId, the
        /// sent file name and the mapped numeric status; keys no longer pending are ignored.
        /// </summary>
        private void ReceiveHelperOnFileTransferCompleted(object sender, FileTransferCompletedEventArgs arg)
        {
            var key = (sender as IFileReceiveHelper).GetKey();
            var param = GetParam(key);
            if (param == null)
            {
                return;
            }
            _onLineReceiveLst.Remove(param);
            InsertOnlineReceiveFileStatus(new fileInfoModel()
            {
                fileId = param.SendFileInfo.Key,
                name = param.SendFileInfo.FileName,
                status = GetFileReceiveStatus(arg.Status).ToString(),
            });
        }

        public static void InsertOnlineReceiveFileStatus(fileInfoModel fileModel)
        {
            try
            {
                // mtime is overwritten with the current local time in DateFormat2; insert failures
                // are logged and not rethrown.
                fileModel.mtime = DateTime.Now.ToString(DateTimeUtil.DateFormat2);
                FileProxy.GetInstance().Insert(fileModel);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("插入在线文件接收状态失败", ex);
            }
        }

        /// <summary>
        /// Success maps to 101, Error 6, CancelSend 12, CancelReceive 2, IoException 7, HandOffline
        /// 14, anything else 0; for example an Error completion is stored as status "6".
        /// </summary>
        public static int GetFileReceiveStatus(FileTransferCompletedStatus completedStatus)
        {
            int status = 0;
            switch (completedStatus)
            {
                case FileTransferCompletedStatus.Success: status = 101;
                    break;
                case FileTransferCompletedStatus.Error: status = 6;
                    break;

                case FileTransferCompletedStatus.CancelSend: status = 12;
                    break;

                case FileTransferCompletedStatus.CancelReceive: status = 2;
                    break;

                case FileTransferCompletedStatus.IoException: status = 7;
                    break;

                case FileTransferCompletedStatus.HandOffline: status = 14;
                    break;
            }
            return status;
        }

        private void ReceiveHelperOnFileReceiveBindCompleted(object sender, FileReceiveBindEventArgs arg)
        {
            var receiveHelper = sender as IFileReceiveHelper;
            // Detached on first call, so each helper reports its bind result to this handler once.
            receiveHelper.FileReceiveBindCompleted -= ReceiveHelperOnFileReceiveBindCompleted;
            switch (arg.Status)
            {
                case FileReceiveBindStatus.Success:
                    // On success the handshake chat message is put into the message cache and
                    // local history as the starting state of the received file; if no entry with
                    // this key is pending, nothing is recorded.
                    var param =
                        _onLineReceiveLst.ToList().FirstOrDefault(m => m.Key == receiveHelper.GetKey());
                    if (param == null)
                    {
                        return;
                    }
                    //设置本地文件发送初始状态
                    MessageCatcheProxy.Instance.InCacheMessage(param.ChatMessageModel);
                    ChatHistoryHelper.Instance.InsertLocalMessage(param.ChatMessageModel);
                    break;
                case FileReceiveBindStatus.TimeOut:
                case FileReceiveBindStatus.StartError:
                    //2秒超时权限，
                    _onLineReceiveLst.RemoveAll(m => m.Key == receiveHelper.GetKey());
                    break;
            }
        }

        private int GetNoTransferId()
        {
            Random ran = new Random();
            int id = ran.Next(0, 256);
            return id;
        }

        private int GetValidPort()
        {
            // A negative result is taken by the caller as no port available.
            return HttpHelper.GetUnUsedPort();
        }
    }
}
