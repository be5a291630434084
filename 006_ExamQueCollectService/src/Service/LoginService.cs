/*
 * Holds the login state parsed from the command line, and the user's course tree. Init writes the
 * address, user number and platform type into shared CommonConst values, and keeps the company
 * code and token on the instance; it must run before anything reads those values. The tree is
 * fetched from the platform once, parsed by the registered ISourceService and cached for later
 * calls. GetTreeNodeList flattens the tree into a list of all its nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Extension;
using ExamQueCollect.IService;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Service.Common;
using ExamQueCollect.ServiceClient;
using GalaSoft.MvvmLight.Ioc;

namespace ExamQueCollect.Service
{
    /// <summary>
    /// 登录信息：启动参数与用户的课程树。
    /// 启动参数依次为：平台地址 工号 单位编码 [平台类型 V8|SMEsis] [长效Token]
    /// </summary>
    public class LoginService : ILoginService
    {
        private IEnumerable<TreeNodeInfo> treeNodeInfos;
        private readonly object lockTree = new object();

        public string CompanyCode { get; private set; }

        public string LongToken { get; private set; }

        public SourceServerType Init(string[] args)
        {
            CommonConst.LoginParams = args;
            // Null args act like an empty array, and missing trailing arguments leave their values
            // null: two arguments set only the address and the user number.
            args = args ?? new string[0];
            CommonConst.ServiceAddress = args.Length > 0 ? args[0] : null;
            CommonConst.UserNo = args.Length > 1 ? args[1] : null;
            CompanyCode = args.Length > 2 ? args[2] : null;
            SourceServerType serverType;
            // Case is ignored, so "smesis" parses; absent or unknown values fall back to V8.
            if (args.Length > 3 && Enum.TryParse(args[3], true, out serverType))
            {
                CommonConst.SourceServerType = serverType;
            }
            else
            {
                CommonConst.SourceServerType = SourceServerType.V8;
            }
            LongToken = args.Length > 4 ? args[4] : null;
            return CommonConst.SourceServerType;
        }

        /// <summary>
        /// 课程树（第一次从平台获取，之后用缓存）
        /// </summary>
        public IEnumerable<TreeNodeInfo> GetTreeNodeInfo()
        {
            IEnumerable<TreeNodeInfo> nodeInfos = null;
            GetTreeNodeInfo(ref nodeInfos);
            return nodeInfos ?? new List<TreeNodeInfo>();
        }

        /// <summary>
        /// 从平台获取课程树，成功返回true
        /// </summary>
        public bool GetTreeNodeInfo(ref IEnumerable<TreeNodeInfo> nodeInfos)
        {
            lock (lockTree)
            {
                // The lock stops concurrent first calls from fetching twice. Only a successful
                // fetch fills the cache, so a failed fetch is retried on the next call.
                if (treeNodeInfos != null)
                {
                    nodeInfos = treeNodeInfos;
                    return true;
                }
                try
                {
                    var strTree = ServiceV8.GetTree();
                    var sourceService = SimpleIoc.Default.GetInstance<ISourceService>();
                    // ToList stores a materialised list, so the tree is parsed only once.
                    treeNodeInfos = sourceService.GetTreeNodeInfos(strTree).ToList();
                    nodeInfos = treeNodeInfos;
                    return true;
                }
                catch (Exception ex)
                {
                    LogHelper.Error("获取课程树失败", ex);
                    // On failure the ref list is an empty list rather than null.
                    nodeInfos = new List<TreeNodeInfo>();
                    return false;
                }
            }
        }

        /// <summary>
        /// 课程树的所有节点（平铺）
        /// </summary>
        public IEnumerable<TreeNodeInfo> GetTreeNodeList()
        {
            return TreeNodeHelper.GetTreeNodeList(GetTreeNodeInfo()).ToList();
        }
    }
}
