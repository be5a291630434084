/*
 * Wraps a TreeNodeInfo as a bindable tree node with question count, expansion and selection state.
 * Children starts as an empty collection. Parent must be set by whoever builds the tree for upward
 * expansion to work. Selecting a node expands every ancestor so the node becomes visible.
 */
using ExamQueCollect.Model.Common;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace ExamQueCollect.ViewModel.CommonModels
{
    public class TreeNodeInfoModel: ViewModelBase
    {
        /// <summary>
        /// 树信息类
        /// </summary>
        private TreeNodeInfo treeNodeInfo;

        /// <summary>
        /// 试题数量
        /// </summary>
        private int questionCount;

        /// <summary>
        /// 是否展开
        /// </summary>
        private bool isExpanded;

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isSelect;

        /// <summary>
        /// 子节点
        /// </summary>
        private ObservableCollection<TreeNodeInfoModel> children;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="nodeInfo"></param>
        public TreeNodeInfoModel(TreeNodeInfo nodeInfo)
        {
            treeNodeInfo = nodeInfo;
            children = new ObservableCollection<TreeNodeInfoModel>();
        }

        /// <summary>
        /// 节点信息
        /// </summary>
        public TreeNodeInfo TreeNodeInfo
        {
            get { return treeNodeInfo; }
        }

        /// <summary>
        /// 节点名称
        /// </summary>
        public string Name
        {
            get { return treeNodeInfo.Name; }
        }

        /// <summary>
        /// 试题数量
        /// </summary>
        public int QuestionCount
        {
            get { return questionCount; }
            set { Set("QuestionCount", ref questionCount, value); }
        }

        /// <summary>
        /// 是否展开
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set { Set("IsExpanded",ref isExpanded,value); }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelect
        {
            get { return isSelect; }
            set 
            { 
                // Set returns true only when the value changed, so ancestors expand only on a
                // change to true; deselecting or re-setting true does nothing more. Selecting a
                // grandchild expands its parent, then the grandparent, stopping at the root whose
                // Parent is null; the selected node's own expansion is left as is.
                if(Set("IsSelect",ref isSelect,value) && value)
                {
                    //父节点展开
                    var parent = Parent;
                    while(parent != null)
                    {
                        parent.IsExpanded = true;
                        parent = parent.Parent;
                    }
                }    
            }
        }

        /// <summary>
        /// 父节点
        /// </summary>
        [JsonIgnore]
        public TreeNodeInfoModel Parent { get; set; }

        /// <summary>
        /// 子节点
        /// </summary>
        public ObservableCollection<TreeNodeInfoModel> Children
        {
            get { return children; }
            set { Set("Children", ref children, value); }
        }
    }
}
