using WelriLix.mvc.Common.ClassInfo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using agsXMPP.protocol.client;
using WelriLix.DataAccess.Sqlite;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Sqlite;
using System.Windows.Data;
using WelriLix.Common;
using System.Windows;
namespace WelriLix.proxys
{
    public class ChatHistoryProxy : ProxyBase
    {
        #region 构造
        public ChatHistoryProxy()
            : base(null)
        {
            instance = this;
        }
        #endregion

        #region 提供对外测试数据（未使用）
        private static ChatHistoryProxy instance;
        public static ChatHistoryProxy Instance { get { return instance; } }
        #endregion

        #region 获取数据
        /// <summary>
        /// 本地存储的历史消息记录
        /// </summary>
        historyMessageDAL _historyDal = new historyMessageDAL();

        ObservableCollection<ChatHistoryListInfo> _historyList = new ObservableCollection<ChatHistoryListInfo>();

        /// <summary>
        /// 左侧列表最多仅显示50个联系人
        /// </summary>
        readonly int maxHistoryCount = 50;

        /// <summary>
        /// 执行对历史记录的重新排序操作
        /// </summary>
        public void SortAndUpdateCollection()
        {
            _historyList.Sort();
            var tmpList = _historyList.ToList();
            if (tmpList.Count <= maxHistoryCount) return;

            for (int i = 0; i < tmpList.Count; i++)
            {
                tmpList[i].Index = i;
            }
            ICollectionView view = CollectionViewSource.GetDefaultView(_historyList);
            if (view.CanFilter)
            {
                view.Filter = o =>
                {
                    var tmpItem = o as ChatHistoryListInfo;
                    if (tmpItem == null) return false;
                    return tmpItem.Index < maxHistoryCount;
                };
            }
        }

        /// <summary>
        /// 获取消息记录
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<ChatHistoryListInfo> GetHistory()
        {
            return _historyList;
        }

        /// <summary>
        /// 获取列表前50位显示的
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<ChatHistoryListInfo> GetShowHistory()
        {
            return _historyList;
        }
        /// <summary>
        /// 获取消息
        /// </summary>
        /// <param name="count">保存数量</param>
        /// <returns></returns>
        public ObservableCollection<ChatHistoryListInfo> GetHistory(int count)
        {
            ObservableCollection<ChatHistoryListInfo> temphistory = new ObservableCollection<ChatHistoryListInfo>();
            var query = from chatinfo in _historyList
                        orderby DateTime.Parse(chatinfo.Time) descending
                        select chatinfo;
            int countnum = _historyList.Count;
            countnum = countnum > count ? count : countnum;
            for (int i = 0; i < countnum; i++)
            {
                temphistory.Add(_historyList[i]);
            }
            return temphistory;
        }
        /// <summary>
        /// 是否存在当前用户的消息记录
        /// </summary>
        /// <param name="from">UserNo</param>
        /// <returns></returns>
        public bool Exit(string from)
        {
            ChatHistoryListInfo item = GetHistoryChatItem(from);
            if (item == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 对应当前消息记录的UnReadCount更新
        /// </summary>
        /// <param name="from"></param>
        /// <param name="count"></param>
        public void SetUnReadCount(string from, int count)
        {
            foreach (var item in _historyList)
            {
                if (item.Type == MessageType.chat)
                {
                    if ((item.MsgFromUser != from) && (item.MsgTo != from)) continue;

                    item.UnReadedMessageCount = count;
                    break;
                }
                if (item.MsgTo == from)
                {
                    item.UnReadedMessageCount = count;
                    break;
                }
            }
        }
        /// <summary>
        /// 根据NO获取对应的历史消息
        /// </summary>
        /// <param name="from"></param>
        /// <returns></returns>
        public ChatHistoryListInfo GetHistoryChatItem(string from)
        {
            var query = _historyList.FirstOrDefault(item => item.Type != MessageType.groupchat ?
                item.MsgFromUser == from || item.MsgTo == from : item.MsgTo == from);

            return query;
        }
        /// <summary>
        /// 用户列表头像状态改变
        /// </summary>
        public void UpdateUserStatus(string targetId = null)
        {
            try
            {
                foreach (var item in _historyList)
                {
                    if (string.IsNullOrEmpty(targetId))
                        item.UpdateHeaderIcon();
                    else
                        if (item.targetId == targetId)
                            item.UpdateHeaderIcon();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(GetType(), "UpdateUserStatus Error" + ex.ToString());
            }
        }
        /// <summary>
        /// 添加新记录至Collection
        /// </summary>
        /// <param name="item"></param>
        public void AddHistory(IChatMessageModel model, int updateCount)
        {
            bool update = true;
            historyMessageModel historyModel = GetModel(model);
            ChatHistoryListInfo his = GetHistoryChatItem(model.TargetId);
            if (his == null)
            {
                int id = _historyDal.Insert(historyModel);
                his = new ChatHistoryListInfo
                {
                    DbId = id,
                    Message = model.Message,
                    targetId = model.TargetId,
                    UserName = GetFromName(model),
                    Time = model.Mtime,
                    MsgFromUser = model.FromUserNo
                };
                if (model is groupMessageModel)
                {
                    his.Type = MessageType.groupchat;
                }
                else
                {
                    his.Type = MessageType.chat;
                }
                if (updateCount >= 0)
                {
                    his.UnReadedMessageCount = updateCount;
                }
                DispatcherHelper.Invoke(() =>
                    {
                        _historyList.Add(his);
                    });
                System.Threading.Thread.Sleep(50);
            }
            else
            {
                DateTime msgTime = Convert.ToDateTime(model.Mtime);
                DateTime hisTime = Convert.ToDateTime(his.Time);
                if (msgTime < hisTime)
                {
                    //因为通过DB获取的历史记录已经考虑过消息更新的问题，但是添加信息仍然需要执行更改，
                    //如果执行到这个位置，则说明收到的消息是一条老消息，应为LOG4NET记录以便后期排查
                    //因未知原因出现过时间乱顺序的问题
                    update = false;

                }
                else
                {
                    historyModel.id = his.DbId;
                    _historyDal.Update(historyModel);

                    DispatcherHelper.Invoke(() =>
                    {
                        his.MsgFromUser = model.FromUserNo;
                        his.Message = model.Message;
                        his.Time = model.Mtime;
                        if (updateCount >= 0)
                        {
                            if (updateCount == 0)
                            {
                                his.UnReadedMessageCount = 0;
                            }
                            else
                            {
                                his.UnReadedMessageCount = his.UnReadedMessageCount + updateCount;
                            }
                        }
                    });
                }
            }
            //添加群信息
            if (model is groupMessageModel)
            {
                if (update)
                {
                    var groupInfo = GroupProxy.GetWhichGroupItem(model.TargetId);
                    if (groupInfo != null)
                    {
                        DispatcherHelper.Invoke(() =>
                        {
                            groupInfo.UnReadedMessageCount = his.UnReadedMessageCount;
                            groupInfo.hasMessage = his.UnReadedMessageCount > 0 ? true : false;
                            groupInfo.MsgFromUser = model.FromUserNo;
                            groupInfo.Message = model.Message;
                            groupInfo.Time = model.Mtime;
                        });
                    }
                }

            }
        }
        //获取中文名称
        string GetFromName(IChatMessageModel msg)
        {
            string result = string.Empty;
            if (msg is noticeMessageModel)
            {
                result = msg.Subject;
            }
            else if (msg is chatMessageModel)
            {
                try
                {
                    result = UserProxy.Instance.GetUserBy(msg.TargetId).UserName;
                }
                catch (Exception Ex)
                {
                    LogHelper.WriteLog(GetType(), msg.TargetId);
                    LogHelper.WriteLog(GetType(), Ex);
                    result = msg.FromUserNo;
                }
            }
            else if (msg is groupMessageModel)
            {
                var group = GroupProxy.GetWhichGroupItem(msg.TargetId);
                result = group != null ? group.nodeName : msg.TargetId;
            }
            if (result == string.Empty)
                WelriLix.Common.LogHelper.SaveLogInfo(GetType(),
                    "MessageReive::GetFromName 294#获取未读消息来源为空#" + msg.FromUserNo, WelriLix.Common.LogHelper.LogLevel.Error);
            return result;
        }
        //Model转换
        historyMessageModel GetModel(IChatMessageModel model)
        {
            var mess = new historyMessageModel
                {
                    MessageType = model.MessageType,
                    ToNo = model.TargetId,
                    FromNo = model.FromUserNo,
                    Message = model.Message,
                    Mtime = model.Mtime,
                };
            mess.FromName = GetFromName(model);
            if (model is groupMessageModel)
            {
                mess.ToNo += "@conference";
            }
            return mess;
        }
        /// <summary>
        /// 添加新记录至Collection
        /// </summary>
        /// <param name="item"></param>
        public ChatHistoryListInfo AddHistory(string targetId, ChatMesType megType, string message, string from, string fname, string mtime, MessageType type, bool isUpdateNotReadCount)
        {
            historyMessageModel historyModel = new historyMessageModel
                {
                    MessageType = megType,
                    ToNo = targetId,
                    FromName = fname,
                    FromNo = from,
                    Message = message,
                    Mtime = mtime
                };

            string from2 = from;
            switch (type)
            {
                case MessageType.chat:
                    if (megType == ChatMesType.FileMeg)
                    {
                        from2 = targetId;
                    }
                    break;
                case MessageType.groupchat:
                    historyModel.ToNo += "@conference";
                    from2 = targetId;
                    break;
            }

            ChatHistoryListInfo his;
            if (Exit(from2))
            {
                his = GetHistoryChatItem(from2);
                historyModel.id = his.DbId;
                _historyDal.Update(historyModel);
                his.MsgFromUser = from;
                his.Message = message;
                his.Time = mtime;
            }
            else
            {
                int id = _historyDal.Insert(historyModel);
                his = new ChatHistoryListInfo
                {
                    DbId = id,
                    Message = message,
                    targetId = targetId,
                    UserName = fname.Trim(),
                    Time = mtime,
                    MsgFromUser = from,
                    Type = type
                };
                _historyList.Add(his);
            }
            if (isUpdateNotReadCount)//刷新未读数消息
            {
                his.UnReadedMessageCount = his.UnReadedMessageCount + 1;
            }
            SortAndUpdateCollection();
            return his;
        }

        /// <summary>
        /// 清空当前用户所收到的所有消息
        /// </summary>
        /// <param name="userNo">当前用户no</param>
        public void ClearHistory(IChatMessageModel model)
        {
            var chatinfo = GetHistoryChatItem(model.TargetId);
            if (chatinfo != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    chatinfo.Clear();
                }));

            }
            if (model is groupMessageModel)
            {
                GroupListInfo groupinfo = GroupProxy.GetWhichGroupItem(model.TargetId);
                if (groupinfo != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        groupinfo.hasMessage = false;
                        groupinfo.UnReadedMessageCount = 0;
                    }));
                }
            }
        }
        /// <summary>
        /// 从历史会话中移除元素
        /// </summary>
        /// <param name="targetId"></param>
        public void RemoveHistory(string targetId)
        {
            try
            {
                ChatHistoryListInfo getinfo = _historyList.FirstOrDefault(p => p.targetId == targetId);
                if (getinfo != null)
                {
                    DispatcherHelper.Invoke(() =>
                    {
                        _historyList.Remove(getinfo);
                        SortAndUpdateCollection();
                    });
                    _historyDal.Delete(targetId);
                }
            }
            catch { }
        }


        /// <summary>
        /// 置顶个人列表
        /// </summary>
        /// <param name="targetId"></param>
        public void TopHistory(string targetId)
        {
            ChatHistoryListInfo getinfo = null;
            int count = _historyList.Count;
            for (int i = 0; i < count; i++)
            {
                getinfo = _historyList[i];
                if (getinfo.targetId == targetId)
                {
                    _historyList.Move(i, 0);
                    _historyDal.Update(targetId);
                    break;
                }
            }
        }

        /// <summary>
        /// 在历史消息中更改用户名称
        /// </summary>
        /// <param name="userno"></param>
        /// <param name="userName"></param>
        public void ChangeName(string targetid, string fname)
        {
            if (string.IsNullOrEmpty(fname))
                return;
            try
            {
                ChatHistoryListInfo getinfo = _historyList.FirstOrDefault(m => m.targetId == targetid);
                if (getinfo != null)
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            getinfo.UserName = fname;
                        }));
                bool isGroup = _historyDal.Update(string.Format("{0}@{1}", targetid, "conference"), fname);
                if (!isGroup)
                {
                    _historyDal.Update(targetid, fname);
                }
            }
            catch { }
        }
        /// <summary>
        /// 记录未读消息数
        /// </summary>
        public void ReadedMessage(string targetid)
        {
            if (!Exit(targetid)) return;
            ChatHistoryListInfo getInfo = GetHistoryChatItem(targetid);
            getInfo.Clear();
        }
        /// <summary>
        /// 使用每次启动之前的数据加载历史聊天记录
        /// 
        /// 在登录之前从数据库中读取改机器所保存的历史聊天记录
        /// </summary>
        public void LoadHistoryData(List<ChatHistoryListInfo> historyData)
        {
            _historyList.Clear();
            if (historyData != null && historyData.Count > 0)
            {
                historyData.ForEach(m => _historyList.Add(m));
            }
            //历史数据排序
            SortAndUpdateCollection();
        }
        /// <summary>
        /// 读取数据库中的历史数据
        /// </summary>
        /// <returns></returns>
        public List<ChatHistoryListInfo> ReadHistoryData()
        {
            List<ChatHistoryListInfo> result = new List<ChatHistoryListInfo>();
            List<historyMessageModel> temphistory = _historyDal.GetList();
            if (temphistory != null && temphistory.Count > 0)
            {
                foreach (var hisModel in temphistory)
                {
                    try
                    {
                        ChatHistoryListInfo chinfo = new ChatHistoryListInfo();
                        chinfo.DbId = hisModel.id;
                        chinfo.targetId = hisModel.ToNo;
                        chinfo.Time = hisModel.Mtime;
                        chinfo.UserName = hisModel.FromName;
                        chinfo.OrderId = hisModel.OrderId;
                        chinfo.MessageType = hisModel.MessageType;
                        chinfo.MsgFromUser = hisModel.FromNo;
                        chinfo.Message = hisModel.Message;
                        chinfo.Type = MessageType.chat;

                        //如果是群，则需要去掉conference字段
                        if (hisModel.ToNo.Contains("conference"))
                        {
                            chinfo.targetId = hisModel.ToNo.Split('@')[0];
                            chinfo.Type = MessageType.groupchat;
                            var group = GroupProxy.GetWhichGroupItem(chinfo.targetId);
                            if (group == null) continue;
                        }
                        else
                        {
                            UserProxy _UserProxy = (facde.GetProxy("UserProxy") as UserProxy);
                            var user = _UserProxy.GetUserBy(chinfo.targetId);
                            if (user == null) continue;
                        }

                        //历史数据添加
                        result.Add(chinfo);
                    }
                    catch (Exception e)
                    {
                        //程序放弃处理任意一条数据出现的所有异常，直接跳过，并记录日志
                        LogHelper.WriteLog(GetType(), "ReadHistoryData,error:" + e);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 从数据库中加载聊天记录
        /// </summary>
        public void LoadData()
        {
            _historyList.Clear();
            List<historyMessageModel> temphistory = _historyDal.GetList();
            foreach (var hisModel in temphistory)
            {
                ChatHistoryListInfo chinfo = new ChatHistoryListInfo();
                chinfo.DbId = hisModel.id;
                chinfo.targetId = hisModel.ToNo;
                chinfo.Time = hisModel.Mtime;
                chinfo.UserName = hisModel.FromName;
                chinfo.OrderId = hisModel.OrderId;
                chinfo.MessageType = hisModel.MessageType;
                chinfo.MsgFromUser = hisModel.FromNo;
                chinfo.Message = hisModel.Message;
                chinfo.Type = MessageType.chat;
                if (hisModel.ToNo.Contains("conference"))
                {
                    chinfo.targetId = hisModel.ToNo.Split('@')[0];
                    chinfo.Type = MessageType.groupchat;
                }
                switch (chinfo.Type)
                {
                    case MessageType.groupchat:
                        GroupListInfo group = GroupProxy.GetWhichGroupItem(chinfo.targetId);
                        //这里正常处理逻辑是，没有obj是隔离不予加载，（上面为什么不加？），目前暂定为，加载同时验证附属对象信息，并更新对象中的所属历史消息对应，以便后续对象信息连带加载显示并对外服务
                        if (group == null) continue;
                        chinfo.ChatRef = group;
                        break;
                    default:
                        UserProxy _UserProxy = (facde.GetProxy("UserProxy") as UserProxy);
                        if (_UserProxy.GetUserBy(chinfo.targetId) == null || _UserProxy.GetUserBy(chinfo.MsgFromUser) == null) continue;
                        break;
                }
                _historyList.Add(chinfo);
            }
            //加载完成以后，对历史数据重新排序
            SortAndUpdateCollection();
        }

        #endregion

        #region Override
        protected override void Init()
        {

        }
        #endregion

    }
}
