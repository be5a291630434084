/*
 * Supplies platform-specific data: it turns the JSON course tree returned by the server into tree
 * nodes, picks the hint shown when the user has no courses, and builds the form parameters for a
 * password-grant token request. The methods share no state. The hint and the token parameters read
 * CommonConst settings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExamQueCollect.Extension;
using ExamQueCollect.IService;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.JsonModel;
using ExamQueCollect.Service.Common;
using Newtonsoft.Json;

namespace ExamQueCollect.Service
{
    /// <summary>
    /// 平台数据源：课程树的解析、无课程时的提示、获取Token的参数
    /// </summary>
    public class SourceService : ISourceService
    {
        /// <summary>
        /// 解析专业课程树（getSTTreeByUser的返回），失败时返回空列表
        /// </summary>
        public IEnumerable<TreeNodeInfo> GetTreeNodeInfos(string strTree)
        {
            // Null or empty input returns an empty list without deserializing, which is the same
            // result as an unsuccessful response.
            if (string.IsNullOrEmpty(strTree))
            {
                return new List<TreeNodeInfo>();
            }
            var tree = JsonConvert.DeserializeObject<JsonSpecialtyTree>(strTree);
            // A null parse result, or any status other than Success, is treated as having no
            // courses.
            if (tree == null || tree.Status != JsonMessageStatus.Success)
            {
                return new List<TreeNodeInfo>();
            }
            // ToList materializes the helper's nodes here, so callers receive a finished list.
            return TreeNodeHelper.CreateTreeNode(tree.SpecialtyInfos).ToList();
        }

        public string GetNoSpecialTreeHint()
        {
            // The wording depends only on the configured source server type. SMEsis gets the
            // supervision-platform text, and every other type gets the teaching-platform text.
            return CommonConst.SourceServerType == SourceServerType.SMEsis
                ? "您在监管平台中还没有可以采集试题的专业课程。"
                : "您在网络教学平台中还没有可以采集试题的专业课程。";
        }

        /// <summary>
        /// oauth/token.htm的参数：以启动参数中的工号获取Token
        /// </summary>
        public Hashtable GetTokenParams()
        {
            // Keys are the form field names of the token request. The username is the user number
            // from the startup arguments.
            var param = new Hashtable();
            param["grant_type"] = "password";
            param["username"] = CommonConst.UserNo;
            return param;
        }
    }
}
