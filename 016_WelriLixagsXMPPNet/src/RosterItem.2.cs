/*
 * RosterItem is a bindable model for one roster contact or chat message. It holds the account,
 * server, resource, message body, sender and receiver, a receipt flag, a presence type, an online
 * flag, groups and an image path. Only StrReNickName and StrUrlPath raise PropertyChanged, so a
 * bound UI refreshes only when those two change. PreType lists the presence and roster states that
 * RosterType can take.
 */
using System.ComponentModel;
using WelriLix.Common;

namespace WelriLix.agsXMPPNet
{
    /// <summary>
    ///     消息模型
    /// </summary>
    public class RosterItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for IsSuccess; its setter raises no change notification.
        /// </summary>
        private bool _IsSuccess;

        /// <summary>
        ///     用户的账号
        /// </summary>
        public string StrUserName { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null, so readers get "" until a nickname is
        /// assigned.
        /// </summary>
        private string sReNickName = string.Empty;

        public string StrReNickName
        {
            get { return sReNickName; }
            set
            {
                sReNickName = value;
                // The name passed must match the property name exactly, or bindings listening for
                // it will not refresh.
                OnPropertyChanged(this, "StrReNickName");
            }
        }

        /// <summary>
        ///     登录来源
        /// </summary>
        public string Resource { get; set; }

        /// <summary>
        ///     服务器
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        ///     消息内容
        /// </summary>
        public string Strbody { get; set; }

        public string StrFrom { get; set; }

        /// <summary>
        ///     消息接收者账号
        /// </summary>
        public string StrTo { get; set; }

        /// <summary>
        ///     回执
        /// </summary>
        public bool IsSuccess
        {
            get { return _IsSuccess; }
            set
            {
                // No OnPropertyChanged call here, so a bound receipt indicator will not update
                // when this changes.
                _IsSuccess = value;
            }
        }

        public PreType RosterType { get; set; }

        /// <summary>
        ///     是否在线
        /// </summary>
        public bool IsAvailable { get; set; }

        /// <summary>
        ///     分组
        /// </summary>
        public string[] Group { get; set; }

        /// <summary>
        /// Default image, given as a path to a resource inside a component assembly.
        /// </summary>
        private string strUrlPath = "/SCADAInfoSys;component/skin/online.bmp";
        public string StrUrlPath {
            get { return strUrlPath; }
            set 
            { 
                strUrlPath = value;
                OnPropertyChanged(this, "StrUrlPath");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(object sender, string proName)
        {
            // Skips raising when nothing is subscribed, so setting a property before any binding
            // does not throw.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(sender, new PropertyChangedEventArgs(proName));
            }
        }
    }

    public enum PreType
    {
        /// <summary>
        /// Starting at -1 makes subscribe 0, and each later member counts up by one: unsubscribe is
        /// 2, probe 7, Request 10.
        /// </summary>
        available = -1,
        subscribe,
        subscribed,
        unsubscribe,
        unsubscribed,
        unavailable,
        invisible,
        error,
        probe,
        Both,
        ReMove,
        Request
    }
}
