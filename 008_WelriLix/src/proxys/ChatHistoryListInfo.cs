/*
 * Holds one entry of the recent-chat list: target id, display name, last message, unread count and
 * header icon, with change notifications for data binding. Init stores a chat message model and
 * calls Refresh, which picks the message type and resolves the display name through UserProxy or
 * GroupFactory, setting IsExists by whether the target was found. HeaderIconBig looks the icon up
 * again on every read, and UpdateHeaderIcon only raises the change so bindings read it again.
 * CompareTo orders entries by Time, newest first.
 */
using System;
using agsXMPP.protocol.client;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.mvc.proxys;
using WelriLix.proxys.vos;
using System.Windows.Media;
using System.Windows;
using WelriLix.PlainObject.Sqlite;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Enum;

///@desc
//保存聊天记录信息 

namespace WelriLix.proxys
{
    public class ChatHistoryListInfo : ShowLastMessageVO, IComparable ,IPrompt
	{
        public int DbId;

        public ChatHistoryListInfo():base()
        {
            // Default priority is 255 until a caller sets Index.
            this.Index = 255;
        }

        /// <summary>
        /// Set by Refresh: false when the user or group behind the target id could not be found.
        /// </summary>
        public bool IsExists { get; set; }

        /// <summary>
        /// 优先级
        /// </summary>
        public int Index { get; set; }
        
        private string _targetId;

        /// <summary>
        /// 目标用户ID
        /// </summary>
        public string targetId
        {
            get { return _targetId; }
            // Raises targetId only when the value actually changes; MsgTo reads the same field but
            // raises nothing of its own.
            set { if (_targetId != value)
                {
                    _targetId = value;
                    OnPropertyChanged("targetId");
                }
            }
        }

        /// <summary>
        /// 类型
        /// </summary>
        public MessageType Type { get; set; }

        /// <summary>
        /// 消息接收方，即目标ID
        /// </summary>
        public override string MsgTo
        {
            get
            {
                return this._targetId;
            }
        }

        private string _orderId;

        /// <summary>
        /// 程序内部排序ID,如果没有则为0
        /// </summary>
        public string OrderId
        {
            get
            {
                // A null or empty id reads back as "0", so callers never get null here.
                if (string.IsNullOrEmpty(_orderId))
                {
                    return "0";
                }
                return _orderId;
            }
            set
            {
                _orderId = value;
            }
        }

        /// <summary>
        /// 未读消息数
        /// </summary>
        public int UnReadedMessageCount
        {
            get
            {
                return this._newmessageCount;
            }
            set
            {
                // Raises UnReadedMessageCount on every set, even for the same value, then derives
                // the badge: 3 gives Visible, 0 or a negative count gives Hidden, which in WPF
                // keeps the badge's layout space.
                this._newmessageCount = value;
                OnPropertyChanged("UnReadedMessageCount");
                hasNewMessage = this._newmessageCount > 0 ? Visibility.Visible : Visibility.Hidden;
            }
        }

        private Visibility _hasNewMessage = Visibility.Hidden;
        /// <summary>
        /// 未读消息数字图标的Visibility
        /// </summary>
        public Visibility hasNewMessage
        {
            get { return _hasNewMessage; }
            set
            {
                if (_hasNewMessage != value)
                {
                    _hasNewMessage = value;
                    OnPropertyChanged("hasNewMessage");
                }
            }
        }

        public void Clear()
        {
            // Setting zero through the property also hides the unread badge.
            this.UnReadedMessageCount = 0;
        }

        /// <summary>
        /// 更新列表
        /// </summary>
        /// <param name="message"></param>
        /// <param name="time"></param>
        /// <param name="fromid"></param>
        public void Update(string message, string time, string fromid)
        {
            // Only the last-message fields change; the unread count and target stay as they are.
            this.MsgFromUser = fromid;
            this.Message = message;
            this.Time = time;
        }

        /// <summary>
        /// Direct chat uses the target user's current status and phone flag to pick a 126-size
        /// framed icon; group chat uses the group's Icon, or null when GroupFactory has no such
        /// group; any other type yields null.
        /// </summary>
        public ImageSource GetShowHeaderImgBig(MessageType type)
        {
            ImageSource img = null;
            if (type == agsXMPP.protocol.client.MessageType.chat)
            {
                var state = UserStatusProxy.Instance.GetUserStatus(targetId);//获取目标用户的状态
                img = mvc.proxys.UserIconProxy.Instance.GetUserFrame(this.targetId, state.UserState, WelriLix.PlainObject.Enum.ImageSize.Size126, state.IsPhone);
            }
            else if (type == agsXMPP.protocol.client.MessageType.groupchat)//群聊图标
            {
                var group = GroupFactory.GetGroupModel(this._targetId);
                img = group == null ? null : group.Icon;
            }
            return img;
        }

        public IHasMessage ChatRef { get; set; }

        private ImageSource _headerIconBig;
        public ImageSource HeaderIconBig
        {
            get
            {
                // Recomputed from Type on every read, so a value assigned through the setter only
                // lasts until the next get.
                _headerIconBig = GetShowHeaderImgBig(this.Type);
                return _headerIconBig;
            }
            set
            {
                if (_headerIconBig != value)
                {
                    _headerIconBig = value;
                    OnPropertyChanged("HeaderIconBig");
                }
            }
        }

        /// <summary>
        /// Raising the change makes bindings call the getter again, which fetches a fresh icon.
        /// </summary>
        public void UpdateHeaderIcon()
        {
            OnPropertyChanged("HeaderIconBig");
        }

        /// <summary>
        /// 时间排序：返回两个时间的大小
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // The other entry's time is compared against this one's, which reverses the usual
            // order: if this entry is older, the result is positive and it sorts after the other,
            // so the newest come first.
            string t2 = (obj as ChatHistoryListInfo).Time;
            if (string.IsNullOrEmpty(t2))
            {
                // An empty time becomes DateTime.MaxValue, so entries without a time sort ahead of
                // all dated ones.
                t2 = DateTime.MaxValue.ToString(DateTimeUtil.DateFormatAll);
            }
            string t1 = this.Time;
            if (string.IsNullOrEmpty(t1))
            {
                t1 = DateTime.MaxValue.ToString(DateTimeUtil.DateFormatAll);
            }
            try
            {
                return DateTime.Parse(t2).CompareTo(DateTime.Parse(t1));
            }
            catch (Exception)
            {
                // A time string that DateTime.Parse rejects makes the pair compare as equal
                // instead of throwing.
                return 0;
            }
        }

        public string PromptType
        {
            get;
            set;
        }

        public void Refresh()
        {
            // Nothing to refresh before Init has supplied a model.
            if (_model == null)
            {
                return;
            }
            var Model = _model;
            // Only group models become groupchat; notice and chat models both become chat.
            Type = Model is groupMessageModel ? agsXMPP.protocol.client.MessageType.groupchat : agsXMPP.protocol.client.MessageType.chat;
            if (Model is noticeMessageModel)
            {
                // Notices show their subject and always count as existing.
                UserName = Model.Subject;
                IsExists = true;
            }
            else if (Model is chatMessageModel)
            {
                User user = UserProxy.Instance.GetUserBy(Model.TargetId);
                // Unknown users fall back to showing the raw target id.
                if (user == null)
                {
                    UserName = Model.TargetId;
                    IsExists = false;
                }
                else
                {
                    UserName = user.UserName;
                    IsExists = true;
                }
            }
            else if (Model is groupMessageModel)
            {
                // Groups resolve through GroupFactory, falling back to the target id the same way
                // as users.
                var group = GroupFactory.GetGroupModel(Model.TargetId);
                if (group == null)
                {
                    UserName = Model.TargetId;
                    IsExists = false;
                }
                else
                {
                    UserName = group.NodeName;
                    IsExists = true;
                }
            }
        }

        private IChatMessageModel _model;
        /// <summary>
        /// Refresh can be called again later to re-resolve the name from the same stored model.
        /// </summary>
        public void Init(IChatMessageModel model)
        {
            _model = model;
            Refresh();
        }
    }
}
