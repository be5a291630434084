/*
 * Wraps the platform's work-log routes for plans and summaries behind one shared instance. Reads
 * use GET and writes use POST. The plan, summary and delete-plan posts go through Post, which
 * always adds showDate and adds jsonStr only when one is given. The read methods treat Status 1 as
 * success and return null or an empty rule otherwise, while the post methods and the date list
 * hand the raw response back to the caller.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Ioc;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.MvcModel.PDCA;

namespace WelriLix.Services.PDCA
{
    /// <summary>
    /// 工作计划（PDCA）服务：计划、总结和工作日志设置，通过登录后注册的服务客户端调用平台的 third/workLog 接口。
    /// 成功时 Status 为 1。
    /// </summary>
    public class PDCAService
    {
        private static readonly PDCAService _instance = new PDCAService();

        /// <summary>
        /// Holds the first successful settings read; it is only ever set, never cleared, so it
        /// lasts for the life of the shared instance.
        /// </summary>
        private Json_PDCARule _rule;

        /// <summary>
        /// 单例
        /// </summary>
        public static PDCAService Instance => _instance;

        /// <summary>
        /// Looked up on every access instead of stored, so a client registered after this instance
        /// was created is still used.
        /// </summary>
        private static AbstractService Service => SimpleIoc.Default.GetInstance<AbstractService>();

        /// <summary>
        /// 工作日志设置（计划、总结的时间规则）；读取成功后缓存，失败时返回空规则
        /// </summary>
        public Json_PDCARule FindWorkLogSet()
        {
            // A cached rule skips the request entirely.
            if (_rule != null)
            {
                return _rule;
            }
            var result = Service.QueryStrGetWebService<Json_ResposeResultBase<Json_PDCARule>>("third/workLog/findWorkLogSet.htm");
            // Caching needs both Status 1 and a non-null Result; a failed read is not cached, so
            // the next call asks the server again.
            if (result.Status == 1 && result.Result != null)
            {
                _rule = result.Result;
                return _rule;
            }
            // A fresh rule that is not cached; if its times are empty, PDCAHelper falls back to
            // 00:00 for opening and 23:59:59 for closing.
            return new Json_PDCARule();
        }

        /// <summary>
        /// 当前用户是否需要填写工作计划
        /// </summary>
        public bool CheckUserIsReport()
        {
            var result = Service.QueryStrGetWebService<Json_ResposeResultDefault>("third/workLog/checkUserIsReport.htm");
            // True only when the call succeeded and Result is a boxed bool equal to true; a null,
            // a string or any other type gives false.
            return result.Status == 1 && result.Result is bool isReport && isReport;
        }

        /// <summary>
        /// 工作计划的日期列表
        /// </summary>
        public Json_FindListDateForPC FindListDateForPC()
        {
            // Returned with no status check, so the caller must look at the response itself.
            return Service.QueryStrGetWebService<Json_FindListDateForPC>("third/workLog/findListDateForPC.htm");
        }

        /// <summary>
        /// 某天的计划（或总结）明细；success 表示请求是否成功
        /// </summary>
        public List<JSTXJObRecordDetailDTO> FindJSTXJObRecordDetailDTOByShowDateAndGet(string showDate, ref bool success, bool isSummary = false)
        {
            // The same route serves both plan and summary details, and isSummary picks which.
            var dict = new Dictionary<string, object>
            {
                { "showDate", showDate },
                { "isSummary", isSummary }
            };
            var result = Service.QueryStrGetWebService<Json_ResposeResultBase<List<JSTXJObRecordDetailDTO>>>("third/workLog/findJobRecordDetailByShowDate.htm", dict);
            // The flag reports the request, not the data: a successful call can still return a
            // null or empty list, while a failed one returns null.
            success = result.Status == 1;
            return success ? result.Result : null;
        }

        /// <summary>
        /// 项目中分配给当前用户、在某天进行的任务
        /// </summary>
        public List<JSTXJObRecordDetailDTO> FindTaskFromProject(string showDate)
        {
            var dict = new Dictionary<string, object> { { "showDate", showDate } };
            var result = Service.QueryStrGetWebService<Json_ResposeResultBase<List<JSTXJObRecordDetailDTO>>>("third/workLog/findTaskFromProject.htm", dict);
            // No success flag here, so null means either a failed request or a missing list.
            return result.Status == 1 ? result.Result : null;
        }

        /// <summary>
        /// 新增或修改某天的一条任务，Result 为任务id
        /// </summary>
        public Json_ResponseBase AddAndEditOnPlanByModel(string showDate, string jsonStr)
        {
            return Post("third/workLog/addAndEditOnPlanByModel.htm", showDate, jsonStr);
        }

        /// <summary>
        /// 提交某天的计划
        /// </summary>
        public Json_ResponseBase CreateOrModifyPlan(string showDate, string jsonStr)
        {
            return Post("third/workLog/createOrModifyPlan.htm", showDate, jsonStr);
        }

        /// <summary>
        /// 提交某天的总结
        /// </summary>
        public Json_ResponseBase CommitSummery(string showDate, int summaryState, string jsonStr)
        {
            // summaryState goes in its own dictionary, which Post then extends with showDate and
            // jsonStr.
            return Post("third/workLog/commitSummery.htm", showDate, jsonStr, new Dictionary<string, object> { { "summaryState", summaryState } });
        }

        /// <summary>
        /// 删除某天的计划
        /// </summary>
        public Json_ResponseBase DeletePlanByInfo(string showDate)
        {
            // A null jsonStr makes Post send showDate alone.
            return Post("third/workLog/deletePlanByInfo.htm", showDate, null);
        }

        /// <summary>
        /// 删除一条任务
        /// </summary>
        public Json_ResponseBase DeleteDetailsById(int id)
        {
            var dict = new Dictionary<string, object> { { "id", id } };
            // Bypasses Post because this route takes only the id and no showDate.
            return Service.QueryStrPostWebService<Json_ResponseBase>("third/workLog/deleteDetailsById.htm", dict);
        }

        private static Json_ResponseBase Post(string method, string showDate, string jsonStr, Dictionary<string, object> dict = null)
        {
            // A dictionary passed in is changed in place, not copied.
            dict = dict ?? new Dictionary<string, object>();
            // The indexer is used instead of Add, so a showDate already in the dictionary is
            // overwritten and does not throw.
            dict["showDate"] = showDate;
            if (jsonStr != null)
            {
                dict["jsonStr"] = jsonStr;
            }
            return Service.QueryStrPostWebService<Json_ResponseBase>(method, dict);
        }
    }
}
