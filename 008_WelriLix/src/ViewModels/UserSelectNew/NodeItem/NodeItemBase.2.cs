/*
 * Abstract base for nodes in a selection tree. Each node has a display name, an expand state and
 * an observable child list, while subclasses supply the item type, id, icon and underlying target.
 * The add, remove and select commands hand the node itself to one operate object stored in a
 * static field. RegistOperate must therefore be called before the commands do anything, and one
 * registration serves every node. Subtrees are built with chainable AddChild/AddChildren and read
 * through GetChildren, which walks a copy of the list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using WelriLix.PlainObject.Common;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public abstract class NodeItemBase : CommonModelBase, IGetId
    {
        private string _name;

        private ObservableCollection<NodeItemBase> _children = new ObservableCollection<NodeItemBase>();

        private BitmapFrame _icon;

        private bool _isExpanded;

        /// <summary>
        /// Shared by every node instance. The last object passed to RegistOperate replaces any
        /// earlier one for all trees.
        /// </summary>
        private static object _operate;

        protected NodeItemBase()
        {
        }

        public abstract object GetTarget();

        public abstract NodeItemType ItemType { get; }

        public abstract string GetId();

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(() => IsExpanded, ref _isExpanded, value); }
        }

        public virtual BitmapFrame Icon
        {
            get { return null; }
        }

        public string Name
        {
            get { return _name; }
            set { Set(() => Name, ref _name, value); }
        }

        public ObservableCollection<NodeItemBase> Children
        {
            get { return _children; }
            set
            {
                Set(() => Children, ref _children, value);
            }
        }

        public ICommand AddItemCommand { get; set; }

        public ICommand RemoveItemCommand { get; set; }

        public ICommand SelectItemCommand { get; set; }

        /// <summary>
        /// The commands are created here, not in the constructor, so they stay null until this
        /// override has run.
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            AddItemCommand    = new RelayCommand((AddItem));
            RemoveItemCommand = new RelayCommand(RemoveItem);
            SelectItemCommand = new RelayCommand(SelectItem);
        }

        public static void RegistOperate(object opearate)
        {
            _operate = opearate;
        }


        /// <summary>
        /// If no operate object is registered, or it lacks the matching interface, the command does
        /// nothing. Select needs ISelectItemOperate; add and remove need INodeItemOperate.
        /// </summary>
        private void SelectItem()
        {
            (_operate as ISelectItemOperate)?.SelectItem(this);
        }

        private void RemoveItem()
        {
            (_operate as INodeItemOperate)?.RemoveItem(this);
        }

        private void AddItem()
        {
            (_operate as INodeItemOperate)?.AddItem(this);
        }

        /// <summary>
        /// Returns this node, not the child, so calls can be chained to build a subtree.
        /// </summary>
        public NodeItemBase AddChild(NodeItemBase item)
        {
            Children.Add(item);
            return this;
        }

        public NodeItemBase AddChildren(IEnumerable<NodeItemBase> items)
        {
            foreach (var item in items)
            {
                AddChild(item);
            }
            return this;
        }

        public IEnumerable<NodeItemBase> GetChildren()
        {
            // The Children setter accepts null, so both GetChildren and Any guard against it.
            if (Children == null)
            {
                yield break;
            }

            // Iterating a copy lets callers add or remove children while enumerating without
            // breaking the enumerator.
            foreach (var item in Children.ToList())
            {
                yield return item;
            }
        }

        public bool Any()
        {
            if (Children == null)
            {
                return false;
            }
            return Children.Count > 0;
        }
    }
}
