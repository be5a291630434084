/*
 * Gets a project's file list for a user as raw JSON text from the server by a form POST through
 * ServiceClientSmesis.
 */
using System.Collections.Generic;
using WelriLix.PlainObject.Common;
using WelriLix.Services.Helper;

namespace WelriLix.Services
{
    public class ProjectService
    {
        private readonly ServiceClientSmesis _service;

        public ProjectService(ServiceClientSmesis service)
        {
            _service = service;
        }

        /// <summary>
        /// 获取项目文件列表
        /// </summary>
        /// <param name="pid">项目id</param>
        /// <param name="uid">用户id</param>
        /// <returns></returns>
        public string GetProjectFiles(string pid, string uid)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["projectId"] = pid;
            dic["userId"] = uid;
            
            string jsondata = string.Empty;
            // The returned object is discarded; the raw response text is captured by the callback,
            // which passes it back unchanged.
            _service.QueryStrPostWebService<Json_ResposeResultDefault>("third/msg/queryMessageMobileProjectFile", dic,
                str =>
                {
                    jsondata = str;
                    return str;
                });

            // If the callback is never invoked, an empty string is returned.
            return jsondata;
        }
    }
}
