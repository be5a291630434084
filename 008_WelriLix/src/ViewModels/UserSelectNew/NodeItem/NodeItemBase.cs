/*
 * Tree nodes for a user-selection view: each node holds a display name, an icon, an expanded flag
 * and an observable list of child nodes, and subclasses supply the wrapped object, the node kind
 * and an identifier. The add, remove and select commands on every node pass the node itself to one
 * static handler shared by all nodes. That handler must be registered through RegistOperate, and
 * the commands must be created by RegisterEvent, before clicking does anything.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.ViewModels.Common;
using WelriLix.Services;
using WelriLix.PlainObject.Common;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
     public abstract class NodeItemBase : CommonModelBase, IGetId
    {
        #region commands

        public ICommand AddItemCommand { get; set; }

        public ICommand RemoveItemCommand { get; set; }

        public ICommand SelectItemCommand { get; set; }

        #endregion 

        #region constructors

        protected NodeItemBase()
        {} 

        #endregion

        #region fields

        private string _name;
        private BitmapFrame _icon;
        private bool _isExpanded;

        private ObservableCollection<NodeItemBase> _children =
            new ObservableCollection<NodeItemBase>();

        /// <summary>
        /// One handler serves every node of every subclass. A later RegistOperate call replaces the
        /// earlier one, and while it is null each command does nothing.
        /// </summary>
        private static object _operate;

        #endregion

        #region properties

        /// <summary>
        /// 自身的子节点
        /// </summary>
        public ObservableCollection<NodeItemBase> Children
        {
            get { return _children; }
            set
            {
                // The setter accepts null, which is why GetChildren and Any check for it.
                Set(() => Children, ref _children,value );
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                Set(()=>IsExpanded,ref _isExpanded,value );
            }
        }

        public BitmapFrame Icon
        {
            get { return _icon; }
            set
            {
                Set(()=>Icon,ref _icon,value );
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                Set(()=>Name,ref _name,value );
            }
        }  

        #endregion

        #region methods

        public abstract object GetTarget();
        public abstract NodeItemType ItemType { get; }
        public abstract string GetId();

        /// <summary>
        /// The three commands stay null until this override runs. Each one is bound to a private
        /// method that hands this node to the shared handler.
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            AddItemCommand = new RelayCommand(AddItem);
            RemoveItemCommand = new RelayCommand(RemoveItem);
            SelectItemCommand = new RelayCommand(SelectItem);
        }


        public static void RegistOperate(object opearate)
        {
            _operate =  opearate;
        }


        /// <summary>
        /// Selecting needs the handler to be an ISelectItemOperate, while add and remove need an
        /// INodeItemOperate. One object may fill either role or both, and a role it lacks turns
        /// that command into a no-op.
        /// </summary>
        private void SelectItem()
        {
            (_operate as ISelectItemOperate)?.SelectItem(this);
        }

        /// <summary>
        /// 添加一个选中项
        /// </summary>
        private void AddItem()
        {
            (_operate as INodeItemOperate)?.AddItem(this);
        }

        private void RemoveItem()
        {
            (_operate as INodeItemOperate)?.RemoveItem(this);
        }

        /// <summary>
        /// Unlike GetChildren and Any, this does not check for a null Children, so it throws if the
        /// collection was set to null.
        /// </summary>
        public void AddChild(NodeItemBase item)
        {
            Children.Add(item);
        }

       

        /// <summary>
        /// 获取所有的子节点
        /// </summary>
        /// <returns></returns>
        public IEnumerable<NodeItemBase> GetChildren()
        {
            if (Children == null) yield break;
            // Iterates a copy taken when enumeration starts, so callers may add or remove children
            // of this node inside the loop without the collection throwing.
            foreach (var item in Children.ToList())
            {
                yield return item;
            }
        }

        /// <summary>
        /// 判断自己的子节点是否存在
        /// </summary>
        /// <returns></returns>
        public bool Any()
        {
            // An empty list and a null list both count as having no children.
            if (Children == null)
            {
                return false;
            }
            return Children.Count > 0;
        }

        #endregion
    }
}
