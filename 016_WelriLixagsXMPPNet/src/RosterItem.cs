/*
 * Holds one roster entry's fields for data binding. Only StrReNickName and StrUrlPath raise
 * PropertyChanged, so bound views refresh on changes to those two alone; the other properties are
 * plain storage.
 */
using System.ComponentModel;
using WelriLix.Common;


namespace WelriLix.agsXMPPNet
{
    /// <summary>
    /// 列表中的元素
    /// </summary>
    public class RosterItem : INotifyPropertyChanged
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string StrUserName { get; set; }

        string sReNickName = string.Empty;
        /// <summary>
        /// 昵称
        /// </summary>
        public string StrReNickName
        {
            get { return sReNickName; }
            set
            {
                sReNickName = value;
                // The name string must match the property name exactly for bindings to refresh.
                OnPropertyChanged(this, "StrReNickName");
            }
        }
        /// <summary>
        /// 资源
        /// </summary>
        public string Resource { get; set; }
        /// <summary>
        /// 服务器地址
        /// </summary>
        public string Server { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Strbody { get; set; }
        /// <summary>
        /// 来自
        /// </summary>
        public string StrFrom { get; set; }
        /// <summary>
        /// 发送给
        /// </summary>
        public string StrTo { get; set; }

        private bool _IsSuccess;

        public bool IsSuccess
        {
            get { return _IsSuccess; }
            set { _IsSuccess = value; }
        }

        public PreType RosterType { get; set; }

        /// <summary>
        /// Default icon, given as an assembly-relative "/name;component/path" resource path.
        /// </summary>
        private string strUrlPath = "/SCADAInfoSys;component/skin/online.bmp";

        /// <summary>
        /// 图片路径
        /// </summary>
        public string StrUrlPath
        {
            get { return strUrlPath; }
            set
            {
                strUrlPath = value;
                OnPropertyChanged(this, "StrUrlPath");
            }
        }
        /// <summary>
        /// 是否有效
        /// </summary>
        public bool IsAvailable { get; set; }

        /// <summary>
        /// 是否分组
        /// </summary>
        public string[] Group { get; set; }



        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check covers the case with no subscribers; the item itself is always passed as
        /// sender.
        /// </summary>
        private void OnPropertyChanged(object sender, string proName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(sender, new PropertyChangedEventArgs(proName));
            }
        }
    }

}
