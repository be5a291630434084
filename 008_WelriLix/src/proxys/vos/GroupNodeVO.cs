/*
 * View model for one member row in a group member list. It wraps the member's tree node, exposes
 * the header image and a role badge path, and raises change notifications for binding. UserRole
 * chooses the Icon path from three packaged images, while HeaderIcon comes from the wrapped node.
 * CompareTo orders members with the logged-in user first, then online before offline, then by
 * role, order number and name.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using WelriLix.DataAccess.XMPP;
using WelriLix.PlainObject.Enum;
using WelriLix.Common.Common;

namespace WelriLix.proxys.vos
{
    public class GroupNodeVO : INotifyPropertyChanged,
                                          IComparable
    {
        /// <summary>
        /// Pack URIs into the theme assembly. defaultImg serves both as the plain member badge and
        /// as the fallback header image.
        /// </summary>
        private string defaultImg = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/UserGroup/groupUser.png";
        private string creater = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/UserGroup/groupCreater.png";
        private string admin = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/UserGroup/groupAdmin.png";

        #region 字段
        private PropertyNodeItem _user;
        private string _displayName;
        private string _icon;
        #endregion
        #region 属性

        public event PropertyChangedEventHandler PropertyChanged;

        public PropertyNodeItem userNode
        {
            get { 
                // Every read raises a HeaderIcon notification, including the repeated reads inside
                // CompareTo. Sorting a list therefore fires many HeaderIcon notifications.
                FirePropertyChanged("HeaderIcon");
                return _user; 
            }
            set {
                // This is a reference comparison, so assigning the same node again raises nothing.
                if (_user == value)
                {
                    return;
                }
                _user = value;
                FirePropertyChanged("userNode");  
            }
        }

        public void UserHeaderChange()
        {
           FirePropertyChanged("HeaderIcon");
        }

        /// <summary>
        /// 头像
        /// </summary>
        public ImageSource HeaderIcon
        {
            get
            {
                if (_user != null)
                {
                    return _user.Icon;
                }
                // Without a user node, a new BitmapImage is built from defaultImg on every read.
                // The setter discards any value.
                return new System.Windows.Media.Imaging.BitmapImage(new Uri(defaultImg));
            }
            set { }
        }

        /// <summary>
        /// 群昵称
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (value == _displayName)
                {
                    return;
                }
                _displayName = value;
                FirePropertyChanged("DisplayName");
            }
        }

        public bool RefreshContextMenu { get; set; }

        private GroupUserRole _userRole = GroupUserRole.User;

        /// <summary>
        /// 群角色
        /// </summary>
        public GroupUserRole UserRole
        {
            get { return _userRole; }
            set {
                // The role itself raises no notification; only the resulting Icon change does, and
                // only when the path differs. Role values other than the three listed leave Icon
                // as it was.
                _userRole = value;
                switch (value)
                {
                    case GroupUserRole.Create:
                        Icon = creater;
                        break;
                    case GroupUserRole.Administrator:
                        Icon = admin;
                        break;
                    case GroupUserRole.User:
                        Icon = defaultImg;
                        break;
                }
            }
        }
       
        /// <summary>
        /// 用户头像
        /// </summary>
        public string Icon
        {
            get
            {
                // A null or empty path is replaced by defaultImg on read, without raising Icon.
                if (string.IsNullOrEmpty(_icon))
                {
                    _icon = defaultImg;
                }
                return _icon;
            }
            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    FirePropertyChanged("Icon");
                }
            }
        }
        
        #endregion
        #region 通知

        protected void FirePropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        #region IComparable 成员

        public int CompareTo(object obj)
        {
            // A member without a user node compares as equal to anything. The same holds when the
            // other side has none.
            if (userNode == null)
                return 0;
            GroupNodeVO other = obj as GroupNodeVO;
            if (other.userNode == null)
                return 0;
            // The registered user's own node sorts first. This side is checked before the other
            // side, so if both ids match, -1 is returned.
            if (userNode.id == MyXmppObject.RegisterUser.UserName)
            {
                return -1;
            }
            else if (other.userNode.id == MyXmppObject.RegisterUser.UserName)
            {
                return 1;
            }
            else
            {
                //过滤离线好友
                if ((userNode.Status == UserState.Offline && other.userNode.Status == UserState.Offline) || (userNode.Status != UserState.Offline && other.userNode.Status != UserState.Offline))
                {
                    // When both sides share the same online state, the lower numeric GroupUserRole
                    // value sorts first.
                    if ((int)UserRole < (int)other.UserRole)
                    {
                        return -1;
                    }
                    else if ((int)UserRole > (int)other.UserRole)
                    {
                        return 1;
                    }

                    //排序号相等时按名称排序
                    if (userNode.orderId != other.userNode.orderId)
                    {
                        // A higher orderId sorts first. With orderIds 5 and 3, the node with 5
                        // gets -1 and is placed earlier.
                        if (userNode.orderId > other.userNode.orderId)
                            return -1;
                        return 1;
                    }
                    else
                    {
                        // The last tie-breaker is a case-insensitive, culture-aware comparison of
                        // nodeName.
                        return string.Compare(userNode.nodeName, other.userNode.nodeName, true);
                    }
                }
                else if (userNode.Status == UserState.Offline)
                {
                    // Only UserState.Offline counts as offline here. Every other state, Hidden
                    // included, sorts with the online members.
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
        }

        #endregion
    }
}
