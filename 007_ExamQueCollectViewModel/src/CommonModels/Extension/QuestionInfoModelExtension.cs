/*
 * Links questions to category tree nodes: a node matches a question when its NodeItemType and
 * NodeItemTypeId equal the question's ItemType and ItemTypeId. GetTreeNodeItem finds the node for
 * one question, optionally fetching the node list from the login service in the IoC container.
 * SearchQuestionModels goes the other way, filtering question models by one node or by the nodes
 * GetAllNodes returns.
 */
using ExamQueCollect.Model.Common;
using System.Collections.Generic;
using System.Linq;
using ExamQueCollect.Extension.Extensions;
using ExamQueCollect.Model.Enum;
using GalaSoft.MvvmLight.Ioc;
using ExamQueCollect.IService;

namespace ExamQueCollect.ViewModel.CommonModels.Extension
{
    public static class QuestionInfoModelExtension
    {
        /// <summary>
        /// 返回当前的树节点
        /// </summary>
        /// <returns></returns>
        public static TreeNodeInfo GetTreeNodeItem(this QuestionInfo model,IEnumerable<TreeNodeInfo> nodeInfos)
        {
            if (model == null)
                return null;
            if (nodeInfos == null)
                return null;

            // Returns the first match in list order, or null when none matches; the null guards
            // above also return null.
            var result = nodeInfos.FirstOrDefault(item => item.NodeItemType == model.ItemType && item.NodeItemTypeId == model.ItemTypeId);
            return result;
        }
        /// <summary>
        /// 得到当前试题的树形节点
        /// </summary>
        /// <returns></returns>
        public static TreeNodeInfo GetTreeNodeItem(this QuestionInfo model)
        {
            if (model == null)
                return null;
            // Requires ILoginService to be registered in SimpleIoc.Default; the node list is
            // fetched again on every call.
            var loginService = SimpleIoc.Default.GetInstance<ILoginService>();
            var nodeInfos = loginService.GetTreeNodeList();
            return GetTreeNodeItem(model, nodeInfos);
        }

        public static QuestionInfoModel CreateQuestionInfoModel(this QuestionInfo info, ViewControlType viewControlType = ViewControlType.EditMode)
        {
            // Edit mode is used when no view control type is given.
            var result = new QuestionInfoModel(info, viewControlType);
            return result;
        }
        /// <summary>
        /// 从绑定的Question里按照树节点搜索试题
        /// </summary>
        /// <param name="nodeInfo">搜索树节点</param>
        /// <param name="isSearchChild">是否搜索的孩子节点</param>
        /// <param name="infoModels">原始ItemSource</param>
        /// <returns>指定树节点的试题数据</returns>
        public static IEnumerable<QuestionInfoModel> SearchQuestionModels(this TreeNodeInfo nodeInfo, bool isSearchChild, IEnumerable<QuestionInfoModel> infoModels)
        {
            var result = new List<QuestionInfoModel>();
            // Always returns a list, never null; a null node or source gives an empty one.
            if (nodeInfo == null || infoModels == null)
                return result;

            if (isSearchChild)
            {
                var child = nodeInfo.GetAllNodes();
                foreach (var item in child)
                {
                    // Each returned node is searched without further recursion, and results are
                    // appended in GetAllNodes order with no de-duplication.
                    result.AddRange(SearchQuestionModels(item, false,infoModels));
                }
            }
            else
            {
                result.AddRange(infoModels.Where(m => m.QuestionInfo.ItemType == nodeInfo.NodeItemType && m.QuestionInfo.ItemTypeId == nodeInfo.NodeItemTypeId));
            }

            return result;
        }
    }
}
