/*
 * Abstract base for nodes of the user and organization tree. Each node has an id, a parent link
 * and an observable child collection, a display name with a cached pinyin list, and online and
 * total counts that subclasses compute. Subclasses supply the user/group flag, the node item
 * factory, the online list and the comparison. They may also override status, icons and the update
 * hooks, which throw UnsupportedException in the base class. Update refreshes the counts and the
 * display name together, and property changes are raised for binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.DirectX.DirectSound;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Receive;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.ViewModels.UserSelectNew.NodeItem;

namespace WelriLix.proxys.vos
{
    /// <summary>
    /// 用户依赖树样式类型
    /// </summary>
    public abstract class PropertyNodeItem : INotifyPropertyChanged,
                                             IComparable, IGetName, IGetId
    {
        #region 字段
        /// <summary>
        /// Stored as a double but starts at int.MinValue. In GroupNodeVO's higher-first ordering, a
        /// node without an order number therefore goes after every node that has one.
        /// </summary>
        public double orderId = int.MinValue;
        public bool IsPhone { get; set; }
        /// <summary>
        /// RemoveSelf uses this link to find the collection to remove from.
        /// </summary>
        public PropertyNodeItem parent;

        #region ------目标汉字分割-----------

        private List<string> displayNamePinYin = null;
        private string _displayName;
        #endregion
        protected List<string> _onlineList;
        protected List<string> _totalList;
        #endregion
        #region 属性
        public Org Org { get; set; }
        public User User { get; set; }
        public PropertyNodeItem()
        {
            Children = new ObservableCollection<PropertyNodeItem>();
        }

        /// <summary>
        /// 是个人或者是群
        /// </summary>
        public abstract bool isUserNode { get;  }

        public void RemoveSelf()
        {
            if (parent==null)
            {
                return;
            }
            // The ObservableCollection change runs through DispatcherHelper.Invoke. A node with no
            // parent is left untouched.
            DispatcherHelper.Invoke(() => parent.Children.Remove(this));
        }

        /// <summary>
        /// 用户头像
        /// </summary>
        public virtual BitmapFrame Icon
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// 用户头像
        /// </summary>
        public virtual BitmapFrame OnOrOffIcon
        {
            get { return null; }
            set { }
        }
        /// <summary>
        /// 全拼汉字
        /// </summary>
        public List<string> DisplayNamePinYin
        {
            get
            {
                // Built once from _displayName and reused until DisplayName changes. It uses
                // _displayName even while DisplayName is falling back to nodeName.
                if (displayNamePinYin == null)
                {
                    displayNamePinYin = new List<string>();
                    displayNamePinYin.AddRange(
                        ChnToPinyinHelper.ConvertToPinYinContainSelf(_displayName)
                        );
                }
                return displayNamePinYin;
            }
        }

        public string nodeName { set; get; }

        public string DisplayName
        {
            get
            {
                // Falls back to nodeName while no display name is set, and again after the name is
                // set back to null.
                if (_displayName == null)
                    return nodeName;
                return _displayName;
            }
            set
            {
                if (_displayName != value)
                {
                    // Clears the pinyin cache so the next read rebuilds it for the new name.
                    displayNamePinYin = null;
                    _displayName = value;
                    FirePropertyChanged("DisplayName");
                }
            }
        }

        public string id { get; set; }
        public string parentId { get; set; }
        public bool IsExpanded { get; set; }

        public ObservableCollection<PropertyNodeItem> Children { get; set; }
        #endregion

        #region 通知
        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public void UpdateHeader()
        {
            FirePropertyChanged("Icon");
        }
        #endregion

        /// <summary>
        /// Base nodes report Hidden and ignore assignments. GroupNodeVO treats Hidden as online.
        /// </summary>
        public virtual UserState Status { set { } get { return UserState.Hidden; } }

        public abstract NodeItemBase CreateNodeItem();
        /// <summary>
        /// Sets TotalCount from GetTotalCount and returns _totalList. GetTotalCount calls back here
        /// only while _totalList is null, so an override has to fill _totalList.
        /// </summary>
        public virtual IEnumerable<string> SetTotalCount()
        {
            TotalCount = GetTotalCount();
            return _totalList;
        }

        public int GetOnlineCount()
        {
            // Lazy: SetOnlineCount runs only when _onlineList is null, and the override must
            // assign _onlineList before Count is read.
            if (_onlineList == null)
            {
                SetOnlineCount();
            }
            return _onlineList.Count;
        }

        public int GetTotalCount()
        {
            if (_totalList == null)
            {
                SetTotalCount();
            }
            return _totalList.Count;
        }

        /// <summary>
        /// 更新用户在线状态
        /// </summary>
        public virtual void UpdateUserStatus()
        {
        }

        public virtual void UpdateOrg(Org org)
        {
            // Unless overridden, UpdateOrg, UpdateUser and UpdateRel all throw.
            throw new UnsupportedException("不支持操作");
        }

        public virtual void UpdateUser(User user)
        {
            throw new UnsupportedException("不支持操作");
        }

        public virtual void UpdateRel(Rel rel)
        {
            throw new UnsupportedException("不支持操作");
        }

        public void Update()
        {
            // Runs in this order: online list, then total list and TotalCount, then display name.
            // Unlike the Get methods, it recomputes even when the lists already exist.
            SetOnlineCount();
            SetTotalCount();
            UpdateDisplayName();
        }

        public abstract IEnumerable<string> SetOnlineCount();

        public virtual void UpdateDisplayName(){ }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Example: id 7, group node Sales, parentId 1 and an unset orderId give
            // "PropertyNodeItem: id=7,isUserNode=False,nodeName=Sales,parentId=1 ,
            // orderId=-2147483648".
            sb.Append("PropertyNodeItem: ")
                .Append("id=" + id)
                .Append(",isUserNode=" + isUserNode.ToString())
                .Append(",nodeName=" + nodeName);
            sb.Append(",parentId=" + parentId)
                .Append(" , orderId=" + orderId.ToString());

            return sb.ToString();

        }

        #region IComparable 成员

        public abstract int CompareTo(object pb);

        #endregion
        //totalCount 绑定
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                // TotalCount is raised only when the value actually changes.
                if (_totalCount == value)
                    return;
                _totalCount = value;
                FirePropertyChanged("TotalCount");
            }
        }
        int _totalCount;

        public abstract string NoticeDisplayName { get; set; }

        public abstract ImageSource NoticeIcon { get; set; }
        #region IGetName 成员

        public string GetId()
        {
            // GetId and GetName return id and nodeName, never DisplayName.
            return id;
        }

        public string GetName()
        {
            return nodeName;
        }
        #endregion
    }
}
