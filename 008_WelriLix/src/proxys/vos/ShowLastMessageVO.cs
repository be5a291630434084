using System;
using WelriLix.core;
using WelriLix.PlainObject;

namespace WelriLix.proxys.vos
{
    /// <summary>
    /// One entry in the recent-chat list: the last message, its sender, its time and the unread
    /// count.
    /// </summary>
    public class ShowLastMessageVO : IShowLastMessage, System.ComponentModel.INotifyPropertyChanged
    {
        #region IShowLastMessage 成员

        string _message = null;
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        public string MsgId { get; set; }

        private bool _isRevoke;
        public bool IsRevoke { 
            get
            {
                return _isRevoke;
            }
            set
            {
                if (_isRevoke != value)
                {
                    _isRevoke = value;
                    OnPropertyChanged("IsRevoke");
                }
            }
        }

        private string msgFromUser;

        public string MsgFromUser
        {
            get { return msgFromUser; }
            set
            {
                if (msgFromUser != value)
                {
                    msgFromUser = value;
                    OnPropertyChanged("MsgFromUser");
                }
            }
        }

        public virtual string MsgTo { get; set; }

        protected int _newmessageCount;
        public int UnReadedMessageCount
        {
            get
            {
                return _newmessageCount;
            }
            set
            {
                if (_newmessageCount != value)
                {
                    _newmessageCount = value;
                    OnPropertyChanged("UnReadedMessageCount");
                }
            }
        }

        private string userName;
        public string UserName
        {
            get
            {
                // A null user name is shown as "未知".
                if (userName == null)
                    return "未知";
                return userName;
            }
            set
            {
                if (userName != value)
                {
                    userName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        public string HeaderIcon { get; set; }
        protected string _time;
        public string Time
        {
            get
            {
                return _time;
            }
            set
            {
                if (_time != value)
                {
                    _time = value;
                    OnPropertyChanged("Time");
                    // TimeGroup is derived from _time, so a change to Time must also notify it.
                    OnPropertyChanged("TimeGroup");
                }
            }
        }

        public string TimeGroup
        {
            get
            {
                if (string.IsNullOrEmpty(_time))
                {
                    return "更早";
                }
               

                DateTime dtNow = DateTime.Now;
                // _time must be at least 19 characters and parse as a date-time, e.g. "yyyy-MM-dd
                // HH:mm:ss". A shorter string throws ArgumentOutOfRangeException, and an
                // unparsable one throws FormatException.
                DateTime dt = DateTime.Parse(_time.Substring(0, 19));
                string strGroup = null;
                // This covers today and the six days before it. If today is day 10, a message from
                // day 4 is recent, but one from day 3 gives day 10, which is not later, so it is
                // earlier.
                if (dt.AddDays(7).Date > dtNow.Date)
                {
                    strGroup = "最近7天";
                }
                else 
                {
                    strGroup = "更早";
                }

                return strGroup;

            }
        }
        public ChatMesType MessageType { get; set; }

        #endregion

        #region 属性通知

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
