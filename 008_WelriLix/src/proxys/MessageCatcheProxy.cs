using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using agsXMPP;
using agsXMPP.protocol.client;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.facd;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject.XMPP.Json.ChatHistory;

namespace WelriLix.proxys
{
    /// <summary>
    /// 消息缓存：每个会话（用户、群、公告）一个 MessageCacheInfo。
    /// 收到的消息先进缓存，再通知打开的聊天窗口和托盘（ReceiveMessage）以及最近会话列表（MessageCacheUpdate）；
    /// 没有打开窗口时记为未读。
    /// </summary>
    public class MessageCatcheProxy
    {
        /// <summary>
        /// 公告会话的固定目标ID
        /// </summary>
        private const string HeadlineTargetId = "headline_bb";

        private static MessageCatcheProxy _instance;

        private readonly ConcurrentDictionary<string, MessageCacheInfo> _caches = new ConcurrentDictionary<string, MessageCacheInfo>();

        /// <summary>
        /// 读取离线消息期间收到的离线消息（目标ID → 消息，按时间先后）
        /// </summary>
        private ConcurrentDictionary<string, List<IChatMessageModel>> _offlineMessages = new ConcurrentDictionary<string, List<IChatMessageModel>>();

        public static MessageCatcheProxy Instance
        {
            get { return _instance ?? (_instance = new MessageCatcheProxy()); }
        }

        private MessageCatcheProxy()
        {
        }

        #region 静态：消息模型

        /// <summary>
        /// 登录用户所在的XMPP域
        /// </summary>
        private static string GetServer()
        {
            return new Jid(XMPPServerProxy.Instance.GetLoginUser().UserJID).Server;
        }

        /// <summary>
        /// 消息模型对应的消息类型
        /// </summary>
        public static MessageType GetMessageType(IChatMessageModel model)
        {
            if (model is groupMessageModel)
            {
                return MessageType.groupchat;
            }
            if (model is noticeMessageModel)
            {
                return MessageType.headline;
            }
            return MessageType.chat;
        }

        /// <summary>
        /// 是否为收到的消息（不是自己发的）
        /// </summary>
        public static bool GetMessageIsReceive(IChatMessageModel model)
        {
            return model != null && model.MessageType == ChatMesType.ReceiveMeg;
        }

        /// <summary>
        /// 把缓存中的消息标为已撤回
        /// </summary>
        public static void RevokeMessage(IChatMessageModel model)
        {
            model.IsRevoke = true;
        }

        /// <summary>
        /// 由XMPP消息生成消息模型
        /// </summary>
        public static IChatMessageModel GetChatModel(Message msg, MessageType msgType)
        {
            string currentUserNo = UserProxy.Instance.CurrentUserNo;
            IChatMessageModel model;
            switch (msgType)
            {
                case MessageType.groupchat:
                    // 群消息来自 群名@conference/发送人；自己发出的一份（回执后再入队的直播通知）来自自己，发往 群名@conference
                    bool isOwnSent = msg.From != null && msg.From.User == currentUserNo;
                    model = new groupMessageModel()
                    {
                        FromUserNo = msg.From == null ? null : (isOwnSent ? msg.From.User : (msg.From.Resource ?? msg.From.User)),
                        ToUserNo = msg.From == null ? null : (isOwnSent ? msg.To.User : msg.From.User)
                    };
                    break;
                case MessageType.headline:
                    // A notice's ToUserNo holds its recipients' JSON, as the sender stores it; one read back
                    // from the server (unread at login, history) has none, and names no one.
                    model = new noticeMessageModel()
                    {
                        FromUserNo = msg.From == null ? null : msg.From.User,
                        ToUserNo = msg.Recipient ?? "{}"
                    };
                    break;
                default:
                    model = new chatMessageModel()
                    {
                        FromUserNo = msg.From == null ? null : msg.From.User,
                        ToUserNo = msg.To == null ? currentUserNo : msg.To.User
                    };
                    break;
            }
            model.MessageType = model.FromUserNo == currentUserNo ? ChatMesType.SendMeg : ChatMesType.ReceiveMeg;
            model.Message = msg.Body;
            model.Subject = msg.Subject;
            model.MsgId = msg.Id;
            model.Mtime = string.IsNullOrEmpty(msg.SendTime) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : msg.SendTime;
            return model;
        }

        /// <summary>
        /// 把服务器返回的聊天记录还原为XMPP消息
        /// </summary>
        public static IEnumerable<Message> AnalysisMessage(IEnumerable<JsonChatHistoryInfo> historyInfos, MessageType msgType)
        {
            string server = GetServer();
            foreach (JsonChatHistoryInfo info in historyInfos)
            {
                Jid from;
                Jid to;
                if (msgType == MessageType.groupchat)
                {
                    from = new Jid(info.to, "conference." + server, info.from);
                    to = new Jid(UserProxy.Instance.CurrentUserNo, server, null);
                }
                else
                {
                    from = new Jid(info.from, server, null);
                    to = new Jid(info.to, server, null);
                }
                Message msg = new Message(to, from, msgType, info.body);
                msg.Id = info.msgId;
                msg.Subject = info.subject;
                msg.SendTime = info.sendTime;
                if (info.isRevoke)
                {
                    msg.SetAttribute("isRevoke", "true");
                }
                yield return msg;
            }
        }

        /// <summary>
        /// 把服务器的历史消息转为消息模型
        /// </summary>
        public static IEnumerable<IChatMessageModel> AnalysisHistoryMessage(List<Message> messages, MessageType msgType)
        {
            foreach (Message msg in messages)
            {
                IChatMessageModel model = GetChatModel(msg, msgType);
                model.IsServer = true;
                model.ServerMsgId = msg.Id;
                model.IsRevoke = msg.GetAttribute("isRevoke") == "true";
                yield return model;
            }
        }

        #endregion

        #region 缓存

        /// <summary>
        /// 会话的缓存
        /// </summary>
        public MessageCacheInfo GetMessageCache(string targetId)
        {
            MessageCacheInfo info;
            _caches.TryGetValue(targetId, out info);
            return info;
        }

        /// <summary>
        /// 有消息的所有会话
        /// </summary>
        public List<string> GetAllHistoryMessage()
        {
            return _caches.Where(pair => pair.Value.LastModel != null).Select(pair => pair.Key).ToList();
        }

        private static string GetTargetId(IChatMessageModel model)
        {
            return model is noticeMessageModel ? HeadlineTargetId : model.TargetId;
        }

        private MessageCacheInfo GetOrAddCache(IChatMessageModel model)
        {
            return _caches.GetOrAdd(GetTargetId(model), id => new MessageCacheInfo(id, GetMessageType(model)));
        }

        /// <summary>
        /// 会话窗口是否打开（聊天窗口的调停者以目标ID注册）
        /// </summary>
        private static bool IsWindowOpen(string targetId)
        {
            return AppFacde.GetInstance().GetMediator(targetId) != null;
        }

        /// <summary>
        /// 收到的消息进缓存：打开的窗口读取它，否则记为未读（托盘提示）
        /// </summary>
        public void InCacheMessage(IChatMessageModel model)
        {
            string targetId = GetTargetId(model);
            bool isReceive = GetMessageIsReceive(model);
            bool isOpen = IsWindowOpen(targetId);
            GetOrAddCache(model).WriteMessage(model, isReceive && !isOpen);
            Messenger.Default.Send(model, MessengerTokenEnum.ReceiveMessage);
            Messenger.Default.Send(targetId, MessengerTokenEnum.MessageCacheUpdate);
        }

        /// <summary>
        /// 已读消息进缓存（如自己发出的在线文件）
        /// </summary>
        public void InCacheReadMessage(IChatMessageModel model)
        {
            GetOrAddCache(model).WriteMessage(model, false);
            Messenger.Default.Send(model, MessengerTokenEnum.ReceiveMessage);
            Messenger.Default.Send(GetTargetId(model), MessengerTokenEnum.MessageCacheUpdate);
        }

        /// <summary>
        /// 正在发送的消息进缓存，由发送的窗口读取显示
        /// </summary>
        public void InSendMessage(IChatMessageModel model)
        {
            GetOrAddCache(model).WriteMessage(model, false);
            Messenger.Default.Send(model, MessengerTokenEnum.ReceiveMessage);
            Messenger.Default.Send(GetTargetId(model), MessengerTokenEnum.MessageCacheUpdate);
        }

        /// <summary>
        /// 消息发送完成（失败时从缓存中去掉）
        /// </summary>
        public void InSendCompletedMessage(IChatMessageModel model, bool isSuccess, string time)
        {
            MessageCacheInfo info = GetMessageCache(GetTargetId(model));
            if (info == null)
            {
                return;
            }
            info.WriteSendCompleteMessage(model.MsgId, isSuccess, time);
            if (!isSuccess)
            {
                info.RemoveMessage(model);
            }
            Messenger.Default.Send(GetTargetId(model), MessengerTokenEnum.MessageCacheUpdate);
        }

        /// <summary>
        /// 读取会话的未读消息（清零未读）
        /// </summary>
        public List<IChatMessageModel> ReadMessage(string targetId)
        {
            MessageCacheInfo info = GetMessageCache(targetId);
            if (info == null)
            {
                return new List<IChatMessageModel>();
            }
            List<IChatMessageModel> list = info.ReadMessage();
            Messenger.Default.Send(targetId, MessengerTokenEnum.MessageCacheUpdate);
            return list;
        }

        /// <summary>
        /// 撤回会话中的一条消息
        /// </summary>
        public void RevokeMessage(string targetId, string msgId)
        {
            MessageCacheInfo info = GetMessageCache(targetId);
            if (info == null)
            {
                return;
            }
            info.RevokeMessage(msgId);
            Messenger.Default.Send(targetId, MessengerTokenEnum.MessageCacheUpdate);
        }

        /// <summary>
        /// 本账号的其他资源已读了消息：这里的会话也不再未读
        /// </summary>
        public void SetOtherResourceReceipt(string msgId, ReceiveReceiptType type)
        {
            foreach (var pair in _caches.ToList())
            {
                MessageCacheInfo info = pair.Value;
                if (info.UnreadCount > 0 && info.LastModel != null && info.LastModel.MsgId == msgId)
                {
                    ReadMessage(pair.Key);
                }
            }
        }

        /// <summary>
        /// 清空会话的缓存（如屏蔽的用户）
        /// </summary>
        public void ClearMessage(string targetId)
        {
            Remove(targetId);
        }

        /// <summary>
        /// 移除会话缓存（如退出的群）
        /// </summary>
        public void Remove(string targetId)
        {
            MessageCacheInfo info;
            if (_caches.TryRemove(targetId, out info))
            {
                Messenger.Default.Send(targetId, MessengerTokenEnum.MessageCacheUpdate);
            }
        }

        #endregion

        #region 登录时加载

        /// <summary>
        /// 加载最近会话的最后一条消息；返回公告会话最后一条消息的ID（多个以逗号分隔）
        /// </summary>
        public string LoadLastMessage1(IEnumerable<JsonChatHistoryListInfo> chatHistoryInfos)
        {
            List<string> noticeIds = new List<string>();
            string server = GetServer();
            foreach (JsonChatHistoryListInfo info in chatHistoryInfos)
            {
                MessageType msgType;
                Jid from;
                switch (info.chatType)
                {
                    case 1:
                        msgType = MessageType.chat;
                        from = new Jid(info.from, server, null);
                        break;
                    case 2:
                        msgType = MessageType.groupchat;
                        from = new Jid(info.chatId, "conference." + server, info.from);
                        break;
                    default:
                        noticeIds.Add(info.msgId);
                        continue;
                }
                // 单聊的对方：自己发的最后一条时是 chatId
                Jid to = new Jid(info.from == UserProxy.Instance.CurrentUserNo ? info.chatId : UserProxy.Instance.CurrentUserNo, server, null);
                Message msg = new Message(to, from, msgType, info.body);
                msg.Id = info.msgId;
                msg.SendTime = info.sendTime;
                IChatMessageModel model = GetChatModel(msg, msgType);
                GetOrAddCache(model).WriteOfflineMessage(model, 0, model.Mtime);
                Messenger.Default.Send(GetTargetId(model), MessengerTokenEnum.MessageCacheUpdate);
            }
            return string.Join(",", noticeIds);
        }

        /// <summary>
        /// 加载未读的公告
        /// </summary>
        public void LoadUnReadNoticeMessage(IEnumerable<JsonChatHistoryInfo> noticeMessages)
        {
            foreach (Message msg in AnalysisMessage(noticeMessages, MessageType.headline))
            {
                IChatMessageModel model = GetChatModel(msg, MessageType.headline);
                GetOrAddCache(model).WriteMessage(model, GetMessageIsReceive(model));
                Messenger.Default.Send(GetTargetId(model), MessengerTokenEnum.MessageCacheUpdate);
            }
        }

        /// <summary>
        /// 开始读取离线消息
        /// </summary>
        public void InitOffLineMessage()
        {
            _offlineMessages = new ConcurrentDictionary<string, List<IChatMessageModel>>();
        }

        /// <summary>
        /// 一批离线消息存入历史记录；返回本批条数
        /// </summary>
        public int OfflineMessageToOnLine(JsonOfflineMessage offline)
        {
            if (offline == null || offline.MessageList == null)
            {
                return 0;
            }
            string server = GetServer();
            foreach (OfflineMessage item in offline.MessageList)
            {
                MessageType msgType;
                if (!Enum.TryParse(item.Type, out msgType))
                {
                    msgType = MessageType.chat;
                }
                Jid from = msgType == MessageType.groupchat
                    ? new Jid(item.Recipient, "conference." + server, item.from)
                    : new Jid(item.from, server, null);
                Message msg = new Message(new Jid(UserProxy.Instance.CurrentUserNo, server, null), from, msgType, item.Body);
                msg.Subject = item.Subject;
                msg.SendTime = item.SendTime;
                IChatMessageModel model = GetChatModel(msg, msgType);
                if (msgType == MessageType.chat || msgType == MessageType.groupchat)
                {
                    ChatHistoryHelper.Instance.Insert(model);
                }
                _offlineMessages.GetOrAdd(GetTargetId(model), id => new List<IChatMessageModel>()).Add(model);
            }
            return offline.MessageList.Count;
        }

        /// <summary>
        /// 读完离线消息后显示：每个会话的最后一条和未读条数
        /// </summary>
        public void ShowOffLineMessage()
        {
            foreach (var pair in _offlineMessages.ToList())
            {
                List<IChatMessageModel> models = pair.Value;
                IChatMessageModel last = models.Last();
                MessageCacheInfo info = GetOrAddCache(last);
                info.WriteOfflineMessage(last, info.UnreadCount + models.Count(GetMessageIsReceive), last.Mtime);
                Messenger.Default.Send(pair.Key, MessengerTokenEnum.MessageCacheUpdate);
            }
            _offlineMessages.Clear();
        }

        #endregion
    }
}
