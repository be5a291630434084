/*
 * A service client whose third-party URL is cut down to scheme and host before "/smesis" is
 * appended. GetProjectFiles posts a project id with the base parameters and returns the raw reply
 * text captured before parsing.
 */
using System;
using System.Collections;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.MvcModel;

namespace WelriLix.Services
{
    /// <summary>
    /// 通用服务
    /// </summary>
    public class CommonService : V8Service
    {
        /// <summary>
        /// 获取租户下某个项目的所有文件
        /// </summary>
        public string GetProjectFiles(string pid, string uid)
        {
            Hashtable values = GetSubmitBaseParams();
            values["projectId"] = pid;
            string jsondata = string.Empty;
            QueryStrPostWebService<Json_ResposeResultDefault>("third/msg/queryMessageMobileProjectFile", values,
                        (str) => { jsondata = str; return str; });
            return jsondata;
        }

        protected override string GetThirdUrl()
        {
            var url = base.GetThirdUrl();
            url = GetOnlyUrl(url);
            return url + "/smesis";
        }

        private string GetOnlyUrl(string url)
        {
            var index = url.Replace("//", "99").IndexOf('/');
            if (index > 0)
            {
                return url.Substring(0, index);
            }
            return url;
        }
    }

}
