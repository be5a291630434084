using System.Collections;
using System.Collections.Generic;
using ExamQueCollect.Model.Common;

namespace ExamQueCollect.IService
{
    /// <summary>
    /// 数据获取接口
    /// </summary>
    public interface ISourceService
    {
        /// <summary>
        /// 获取树集合
        /// </summary>
        IEnumerable<TreeNodeInfo> GetTreeNodeInfos(string strTree);

        /// <summary>
        /// 获取没有树结构的资源类型
        /// </summary>
        string GetNoSpecialTreeHint();

        /// <summary>
        /// 动态token参数
        /// </summary>
        Hashtable GetTokenParams();
    }
}
