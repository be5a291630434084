using System.Collections.Generic;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.IService
{
    /// <summary>
    /// Init must run first, since it yields the source server type that the tree calls depend on.
    /// </summary>
    public interface ILoginService
    {
        /// <summary>
        /// 系统初始化操作 主要用于获取授权类型
        /// </summary>
        /// <param name="args">平台参数</param>
        SourceServerType Init(string[] args);
        /// <summary>
        /// 获取数据源树
        /// </summary>
        IEnumerable<TreeNodeInfo> GetTreeNodeInfo();

        /// <summary>
        /// 获取数据源树
        /// </summary>
        /// <param name="treeNodeInfos">数据源集合</param>
        /// <returns>标记是否带有节点</returns>
        bool GetTreeNodeInfo(ref IEnumerable<TreeNodeInfo> treeNodeInfos);

        /// <summary>
        /// 获取数据源类型集合
        /// </summary>
        IEnumerable<TreeNodeInfo> GetTreeNodeList();
    }
}
