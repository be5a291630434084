/*
 * Wraps a ServiceClient to read school base data: paged students, grades, organizations and
 * administrative classes, plus a login key. Each method fills a parameter dictionary, sends it to
 * a fixed endpoint path and returns either the whole response or just its Result. Most calls pass
 * their own "version" value in the dictionary.
 */
using System.Collections.Generic;
using CommonJson;
using WelriLix.Common.Extend;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.DrarerenModel;
using WelriLix.Services.Helper;

namespace WelriLix.Services
{
    /// <summary>
    /// DataService的V8版本
    /// </summary>
    public class CommonV8Service
    {
        private ServiceClient _serviceClient;

        public CommonV8Service(ServiceClient serviceClient)
        {
            _serviceClient = serviceClient;
        }

        /// <summary>
        /// 查询所有学生列表，由于用户体量巨大，需要用V8的服务接口分页获取。
        /// </summary>
        public Json_ResposeResultBase<StudentResultInfo> GetAllStudentPageInfo(int pageSize, int pageNumber, IList<string> validGradeList)
        {
            // The paging values are passed straight through; no range check is done here.
            var dic = new Dictionary<string, object>();
            dic["pageNumber"] = pageNumber;
            dic["pageSize"] = pageSize;
            dic["archivesStatus"] = "在读";
            // The grade ids are joined into one string with "#$" as the separator; validGradeList
            // must not be null for this call.
            dic["gradeId"] = validGradeList.JoinIEnumerable("#$");

            // The whole response is returned so the caller can check Status before reading the
            // page.
            return _serviceClient.QueryStrPostWebService<Json_ResposeResultBase<StudentResultInfo>>("third/baseinterface/querySysStuByConditions.htm", dic);
        }

        /// <summary>
        /// 查询所有年级信息
        /// </summary>
        /// <returns></returns>
        public IList<IdNameInfo> GetAllGradeInfo()
        {
            var dic = new Dictionary<string, object>();
            dic["status"] = 1;
            dic["version"] = "V1.1";

            var result = _serviceClient
                .QueryStrPostWebService<Json_ResposeResultBase<IList<IdNameInfo>>>("third/baseinterface/queryGradeInfo.htm", dic);
            // Status is not checked, so on a failed call the caller gets whatever Result the error
            // response holds.
            return result.Result;
        }

        /// <summary>
        /// 查询所有组织信息
        /// </summary>
        /// <returns></returns>
        public IList<DimensionInfo> GetAllOrganInfos()
        {
            var dic = new Dictionary<string, object>()
            {
                { "version", "V1.1" }
            };

            // As with grades, Result is returned without a success check.
            return _serviceClient.QueryStrPostWebService<Json_ResposeResultBase<IList<DimensionInfo>>>("third/baseinterface/queryOrgInfo.htm", dic).Result;
        }

        /// <summary>
        /// 查询所有行政班级，只传入年级id，左右的班级id，包括往届班级
        /// </summary>
        /// <param name="gradeIds">年级id集合</param>
        /// <returns></returns>
        public IList<GradeInfo> GetAllAdmingClassInfo(IEnumerable<string> gradeIds)
        {
            var dic = new Dictionary<string, object>()
            {
                { "version", "V1.1" },
                { "gradeId", gradeIds.JoinIEnumerable("#$") },
                { "isGraduate", "0" }
            };

            return _serviceClient.QueryStrPostWebService<Json_ResposeResultBase<IList<GradeInfo>>>("third/baseinterface/queryAdminClassInfo.htm", dic).Result;
        }

        public string GetWJSLoginKey()
        {
            // A GET with no extra parameters; a missing Result gives null through the ?. operator.
            return _serviceClient.QueryStrGetWebService<Json_ResposeResultDefault>("openApi/user/info.htm").Result?.ToString();
        }
    }
}
