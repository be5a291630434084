// Stand-in for DevComponents AdvTree (AdvTree, Node, NodeCollection, NodeConnector, AdvTreeNodeEventArgs): a stock TreeView of TreeNodes that carry a DataKey.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace DevComponents.AdvTree
{
    public class Node : TreeNode
    {
        public Node()
        {
            Nodes = new NodeCollection(base.Nodes);
        }

        public object DataKey { get; set; }

        public new NodeCollection Nodes { get; private set; }

        public new Node Parent
        {
            get { return base.Parent as Node; }
        }

        public bool HasChildNodes
        {
            get { return Nodes.Count > 0; }
        }

        public bool Expanded
        {
            get { return IsExpanded; }
            set
            {
                if (value)
                {
                    Expand();
                }
                else
                {
                    Collapse();
                }
            }
        }
    }

    public class NodeCollection : IEnumerable<Node>
    {
        private readonly TreeNodeCollection _nodes;

        internal NodeCollection(TreeNodeCollection nodes)
        {
            _nodes = nodes;
        }

        public int Count
        {
            get { return _nodes.Count; }
        }

        public Node this[int index]
        {
            get { return (Node)_nodes[index]; }
        }

        public int Add(Node node)
        {
            return _nodes.Add(node);
        }

        public void Clear()
        {
            _nodes.Clear();
        }

        public IEnumerator<Node> GetEnumerator()
        {
            foreach (TreeNode node in _nodes)
            {
                yield return (Node)node;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class NodeConnector
    {
        public Color LineColor { get; set; }
    }

    public class AdvTreeNodeEventArgs : EventArgs
    {
        public AdvTreeNodeEventArgs(Node node)
        {
            Node = node;
        }

        public Node Node { get; private set; }
    }

    public delegate void AdvTreeNodeEventHandler(object sender, AdvTreeNodeEventArgs e);

    public class AdvTree : TreeView, ISupportInitialize
    {
        public AdvTree()
        {
            Nodes = new NodeCollection(base.Nodes);
            BackgroundStyle = new ElementStyle();
            Styles = new List<ElementStyle>();
            HideSelection = false;
            FullRowSelect = true;
        }

        public event AdvTreeNodeEventHandler AfterNodeSelect;

        public new NodeCollection Nodes { get; private set; }

        public new Node SelectedNode
        {
            get { return base.SelectedNode as Node; }
            set { base.SelectedNode = value; }
        }

        /// <summary>
        /// These properties only hold what is set: the control still draws, selects and drags as a
        /// plain TreeView, while DotNetBar's AdvTree renders its background, node styles, spacing,
        /// connector lines and selection box from them and uses the drag-drop switches.
        /// </summary>
        public ElementStyle BackgroundStyle { get; private set; }
        public List<ElementStyle> Styles { get; private set; }
        public bool AllowExternalDrop { get; set; }
        public bool DragDropEnabled { get; set; }
        public Size ExpandButtonSize { get; set; }
        public NodeConnector NodesConnector { get; set; }
        public int NodeSpacing { get; set; }
        public ElementStyle NodeStyle { get; set; }
        public ElementStyle NodeStyleMouseOver { get; set; }
        public eSelectionStyle SelectionBoxStyle { get; set; }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (AfterNodeSelect != null)
            {
                AfterNodeSelect(this, new AdvTreeNodeEventArgs(e.Node as Node));
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
